/*
 * Hosts a native viewer in a Windows Forms window. Load creates the native file system, timer,
 * display window, backend and frontend, fills the file tree and starts the update timer. Each tick
 * moves the animation on while Play is pushed, updates the backend and renders. Mouse presses go
 * to the backend before any camera move, and a double-click in the tree loads a file and resets
 * the key-frame bar. ReleaseResources destroys the native objects in the reverse order of their
 * creation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Native = Module1;

namespace Viewer
{
	// The start, the update tick, window and mouse handling and the file tree of ViewerForm.
	public partial class ViewerForm
	{
		/// <summary>
		/// Windows Forms and its common dialogs, such as the colour dialog used here, need a
		/// single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new ViewerForm());
		}

		public ViewerForm()
		{
			this.InitializeComponent();
			this.keyFrameBar = new KeyFrameBar();
			this.keyFrameBar.Dock = DockStyle.Bottom;
			this.keyFrameBar.FrameChanged += new EventHandler(this.keyFrameBar_FrameChanged);
			this.Controls.Add(this.keyFrameBar);
			// The bar's position in the Controls order decides where it docks relative to the
			// other docked controls.
			this.Controls.SetChildIndex(this.keyFrameBar, 1);
			this.attachPointForm = new AttachPointForm(this);
			// The pane takes no focus: the wheel reaches the form once a click in the view has taken the focus from the tree.
			this.MouseWheel += new MouseEventHandler(this.displayPane_MouseWheel);
		}

		// Blank placeholders for the tree and toolbar images (magenta is their transparent colour).
		private static System.Drawing.Image[] BlankImages(int count)
		{
			System.Drawing.Image[] images = new System.Drawing.Image[count];
			for (int i = 0; i < count; i++)
			{
				System.Drawing.Bitmap image = new System.Drawing.Bitmap(16, 16);
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image))
					g.Clear(System.Drawing.Color.Magenta);
				images[i] = image;
			}
			return images;
		}

		private unsafe void ViewerForm_Load(object sender, EventArgs e)
		{
			// The backend needs the file system and the frontend needs the display window, so this
			// creation order must be kept.
			this.fileSystem = GAME.FileSystem.Create(Environment.CurrentDirectory);
			this.timer = GAME.Timer.Create();
			this.displayWindow = GAME.HwndWindow.Create(this.displayPane);
			this.backend = ViewerBackend.Create(this.fileSystem);
			this.frontend = ViewerFrontend.Create(this.displayWindow);
			List<string> names = this.fileSystem->GetFileNames();
			names.Sort(StringComparer.OrdinalIgnoreCase);
			// Every call below gets the same table, so all the calls share it.
			Hashtable folders = new Hashtable();
			foreach (string name in names)
			{
				this.AddFileNameToTreeView(this.fileView, folders, name);
			}
			// Seeding this lets the first Resize tell a real state change from a plain size
			// change.
			this.lastWindowState = this.WindowState;
			this.UpdateInterfaceForFrame(0);
			this.updateTimer.Start();
		}

		private unsafe void ReleaseResources()
		{
			// The timer is stopped first so that no tick runs against objects being destroyed.
			this.updateTimer.Stop();
			// Backend set to null marks everything as released, so a second call, or a call before
			// Load, does nothing.
			if (this.backend != null)
			{
				ViewerFrontend.Destroy(this.frontend);
				ViewerBackend.Destroy(this.backend);
				GAME.HwndWindow.Destroy(this.displayWindow);
				GAME.Timer.Destroy(this.timer);
				GAME.FileSystem.Destroy(this.fileSystem);
				this.frontend = null;
				this.backend = null;
			}
		}

		private unsafe void updateTimer_Tick(object sender, EventArgs e)
		{
			this.timer->Update();
			GAME.GraphicsAnim* anim = Native.GetAnimation(this.backend);
			if (this.toolBarButtonPlay.Pushed && anim != null)
			{
				// The elapsed milliseconds are rounded and added to the backend's time, so time
				// only advances while Play is pushed.
				Native.SetTime(this.backend, Native.GetTime(this.backend) + (int)Math.Round(this.timer->GetElapsedMilliseconds()));
				// Milliseconds are turned into a frame with integer division: 1500 ms at 30 fps
				// gives 1500 * 30 / 1000 = 45.
				this.SetCurrentFrame(Native.GetTime(this.backend) * Native.GetFramesPerSecond(anim) / 1000);
			}
			ViewerBackend.Update(this.backend);
			if (this.WindowState != FormWindowState.Minimized && this.displayPane.Visible)
			{
				ViewerFrontend.Render(this.frontend, this.backend);
			}
		}

		private void ViewerForm_ResizeEnd(object sender, EventArgs e)
		{
			this.displayPane.Visible = true;
		}

		// Maximising, minimising and restoring bring no ResizeEnd.
		private void ViewerForm_Resize(object sender, EventArgs e)
		{
			// Only a change of window state shows the pane again; ordinary size changes in between
			// do not.
			if (this.WindowState != this.lastWindowState)
			{
				this.lastWindowState = this.WindowState;
				this.displayPane.Visible = true;
			}
		}

		private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			this.displayPane.Visible = true;
		}

		// Left: a gizmo when one is under the mouse, else a rigid body for the open extents form, else orbit; other buttons pan.
		private unsafe void displayPane_MouseDown(object sender, MouseEventArgs e)
		{
			this.lastMouseX = e.X;
			this.lastMouseY = e.Y;
			// Clearing the active control is what moves the focus off the file tree.
			this.ActiveControl = null;
			// The position is given as a fraction of the pane: x 200 in a 400-wide pane gives 0.5.
			Native.SetMousePosition(this.backend, (float)e.X / this.displayPane.Width, (float)e.Y / this.displayPane.Height);
			if (e.Button == MouseButtons.Left)
			{
				// A true result means the backend took the press, so the camera stays still.
				this.movingCamera = !Native.HandleMouseButton(this.backend, 0, 1);
				int body = Native.PickRigidBody(this.backend);
				if (this.movingCamera && body != -1 && this.rigidBodiesExtentsForm != null)
				{
					this.rigidBodiesExtentsForm.SelectRigidBody(body);
					this.movingCamera = false;
				}
			}
			else
			{
				this.panningCamera = true;
			}
		}

		// The last moves of a fast drag can come before any tick: the editing data takes them before the gizmo lets go.
		private unsafe void displayPane_MouseUp(object sender, MouseEventArgs e)
		{
			ViewerBackend.Update(this.backend);
			Native.HandleMouseButton(this.backend, 0, 0);
			this.movingCamera = false;
			this.panningCamera = false;
		}

		private unsafe void fileView_DoubleClick(object sender, EventArgs e)
		{
			TreeNode node = this.fileView.SelectedNode;
			// Nodes without a Tag are skipped, and a failed load leaves the title, the bar and the
			// frame as they were.
			if (node == null || node.Tag == null || !ViewerBackend.Load(this.backend, (string)node.Tag))
			{
				return;
			}
			GAME.GraphicsMesh* mesh = Native.GetMesh(this.backend);
			GAME.GraphicsAnim* anim = Native.GetAnimation(this.backend);
			// For a mesh "Knight" with an animation "Walk", the title becomes "Viewer - Knight :
			// Walk".
			this.Text = "Viewer - " + (mesh != null ? mesh->GetName() : "") + (anim != null ? " : " + anim->GetName() : "");
			List<int> callbacks = new List<int>();
			if (anim != null)
			{
				anim->GetFile().Callbacks.ForEach(c => callbacks.Add(c.Frame));
			}
			// With no animation the bar gets zero frames and an empty callback list.
			this.keyFrameBar.SetFrames(anim != null ? anim->GetFile().Frames : 0, callbacks);
			this.SetCurrentFrame(0);
		}

		private unsafe void menuItemViewBackground_Click(object sender, EventArgs e)
		{
			ColorDialog dialog = new ColorDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				ViewerBackend.SetClearColor(this.backend, dialog.Color);
			}
		}
	}
}
