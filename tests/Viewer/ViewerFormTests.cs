/*
 * Drives ViewerForm as the program starts it, in a new temporary folder holding a three-bone mesh,
 * a 10 fps animation with 20 frames and a callback at frame 5, an animation with fps 0 and a text
 * file. Tests raise the form's private event handlers through FormTestHelper, in place of real
 * clicks, tree double-clicks and mouse events, and then check the backend through Module1 calls,
 * raw flag offsets or rendered frames. Frame renders the current state with a new frontend each
 * time, so two frames can be compared before and after an action. Dispose closes the form before
 * deleting the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Viewer;
using Xunit;

namespace Tests.Viewer
{
	// The Viewer's view jobs through ViewerForm as the program starts it, in a folder of hand-made files.
	public unsafe class ViewerFormTests : IDisposable
	{
		/// <summary>
		/// A unique folder name lets tests run one after another without reading one another's
		/// files.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "vw" + Guid.NewGuid().ToString("N"));
		readonly ViewerForm form;

		public ViewerFormTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "Chars"));
			File.WriteAllText(Path.Combine(dir, "Chars", "Man.msh"), "bounds -1 0 -1 1 3 1\nbone hips -1 0 1.5 0\nbone head 0 0 2.8 0\nbone hand 0 1 2 0\nhitbox 1 -0.3 -0.3 -0.3 0.3 0.3 0.3\n");
			// At 10 fps each frame lasts 100 ms, which is where the times 100, 500 and 1900 in the
			// frame test come from.
			File.WriteAllText(Path.Combine(dir, "Chars", "wave.anm"), "fps 10\nframes 20\nkey 0 2 0 0 0\nkey 10 2 0 1 0\nkey 0 0 0 0 0\nkey 10 0 1 0 0\ncallback 5 step\n");
			File.WriteAllText(Path.Combine(dir, "Chars", "zero.anm"), "fps 0\nframes 4\n");
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "");
			// The files have to exist before Start, because the form builds its file tree from the
			// folder when it starts.
			form = FormTestHelper.Start<ViewerForm>(dir);
		}

		public void Dispose()
		{
			form.Dispose();
			Directory.Delete(dir, true);
		}

		T Get<T>(string name)
		{
			return FormTestHelper.Get<T>(form, name);
		}

		void Call(string name, params object[] args)
		{
			FormTestHelper.Call(form, name, args);
		}

		ViewerBackend* Backend
		{
			get { return form.Backend; }
		}

		byte Flag(int offset)
		{
			return *((byte*)Backend + offset);
		}

		void Open(int file)
		{
			TreeView tree = Get<TreeView>("fileView");
			// The Chars folder is the first node, and its files are sorted Man.msh 0, wave.anm 1
			// and zero.anm 2.
			tree.SelectedNode = tree.Nodes[0].Nodes[file];
			Call("fileView_DoubleClick", form, EventArgs.Empty);
		}

		void Click(string menuItem)
		{
			Call(menuItem + "_Click", form, EventArgs.Empty);
		}

		void Button(string button, bool pushed)
		{
			ToolBarButton b = Get<ToolBarButton>(button);
			// Setting Pushed first hands the handler the button state it would have after a real
			// toolbar click.
			b.Pushed = pushed;
			Call("toolBar_ButtonClick", form, new ToolBarButtonClickEventArgs(b));
		}

		void Mouse(string handler, MouseButtons button, int x, int y, int delta = 0)
		{
			Call("displayPane_" + handler, form, new MouseEventArgs(button, 1, x, y, delta));
		}

		// A copy of the frame the view draws now.
		int[] Frame()
		{
			// The rendered bitmap is copied into a new Bitmap before its pixels are read, and the
			// pixels are stored row by row, at index y * width + x.
			Bitmap frame = new Bitmap(ViewerFrontend.Render(ViewerFrontend.Create(GAME.HwndWindow.Create(Get<Panel>("displayPane"))), Backend));
			int[] pixels = new int[frame.Width * frame.Height];
			for (int y = 0; y < frame.Height; y++)
				for (int x = 0; x < frame.Width; x++)
					pixels[y * frame.Width + x] = frame.GetPixel(x, y).ToArgb();
			return pixels;
		}

		void OpenBoth()
		{
			Open(0);
			Open(1);
		}

		[Fact]
		public void StartFillsTheTreeAndDoubleClickLoadsMeshThenAnimation()
		{
			TreeView tree = Get<TreeView>("fileView");
			Assert.Equal(new[] { "Chars", "notes.txt" }, new[] { tree.Nodes[0].Text, tree.Nodes[1].Text });
			Assert.Equal("chars/man.msh", tree.Nodes[0].Nodes[0].Tag);
			// The tree tag is the path relative to the folder, in lower case, and the same
			// lower-case path appears in the window title.
			Assert.Equal(2, tree.Nodes[0].Nodes[0].ImageIndex);
			int[] empty = Frame();
			OpenBoth();
			Assert.Equal("Viewer - chars/man.msh : chars/wave.anm", form.Text);
			Assert.Equal(3, Module1.GetMesh(Backend)->GetFile().Bones.Count);
			Assert.Equal(20, Get<KeyFrameBar>("keyFrameBar").FrameCount);
			Assert.NotEqual(empty, Frame());
		}

		[Fact]
		public void OtherFilesAreNotLoadedAsAnimations()
		{
			Open(0);
			TreeView tree = Get<TreeView>("fileView");
			tree.SelectedNode = tree.Nodes[1];
			Call("fileView_DoubleClick", form, EventArgs.Empty);
			Assert.Equal("Viewer - chars/man.msh", form.Text);
			Assert.True(Module1.GetAnimation(Backend) == null);
		}

		[Fact]
		public void AnAnimationWithFpsZeroIsRefused()
		{
			Open(0);
			Open(2);
			Button("toolBarButtonNextFrame", false);
			// Opening zero.anm loads no animation, and the frame step after it must not fail
			// without one.
			Assert.Equal("Viewer - chars/man.msh", form.Text);
			Assert.True(Module1.GetAnimation(Backend) == null);
		}

		[Fact]
		public void MouseOrbitsPansAndZoomsAndInGameViewLocksPitchAndZoom()
		{
			OpenBoth();
			float yaw = Module1.GetCameraYaw(Backend), pitch = Module1.GetCameraPitch(Backend), distance = Module1.GetCameraDistance(Backend);
			Mouse("MouseDown", MouseButtons.Left, 100, 100);
			Mouse("MouseMove", MouseButtons.Left, 150, 120);
			Mouse("MouseUp", MouseButtons.Left, 150, 120);
			// Dragging 50 px right and 20 px down changes yaw by -0.5 and pitch by +0.2, so 0.01
			// radian per pixel; one wheel notch of 120 brings the camera 0.6 closer.
			Assert.Equal(yaw - 0.5f, Module1.GetCameraYaw(Backend), 4);
			Assert.Equal(pitch + 0.2f, Module1.GetCameraPitch(Backend), 4);
			GAME.Vec3 target = Module1.GetCamera(Backend)->target;
			Mouse("MouseDown", MouseButtons.Right, 100, 100);
			Mouse("MouseMove", MouseButtons.Right, 140, 100);
			Mouse("MouseUp", MouseButtons.Right, 140, 100);
			Assert.NotEqual(target.x, Module1.GetCamera(Backend)->target.x);
			Mouse("MouseWheel", MouseButtons.None, 0, 0, 120);
			Assert.Equal(distance - 0.6f, Module1.GetCameraDistance(Backend), 4);

			Button("toolBarButtonDefaultView", true);
			// The game view sets pitch to 40 degrees and distance to 28; the drag and the wheel
			// turn after it must leave both as they are.
			Assert.Equal(40 * Math.PI / 180, Module1.GetCameraPitch(Backend), 4);
			Assert.Equal(28f, Module1.GetCameraDistance(Backend));
			Mouse("MouseDown", MouseButtons.Left, 100, 100);
			Mouse("MouseMove", MouseButtons.Left, 100, 200);
			Mouse("MouseWheel", MouseButtons.None, 0, 0, -600);
			Assert.Equal(40 * Math.PI / 180, Module1.GetCameraPitch(Backend), 4);
			Assert.Equal(28f, Module1.GetCameraDistance(Backend));
		}

		[Fact]
		public void CameraPitchAndDistanceStayInTheirLimits()
		{
			Module1.SetCameraPitch(Backend, 5f);
			// Pitch is clamped 0.001 short of straight up or down, and distance to the range 0.1
			// to 50.
			Assert.Equal(Math.PI / 2 - 0.001, Module1.GetCameraPitch(Backend), 4);
			Module1.SetCameraPitch(Backend, -5f);
			Assert.Equal(-Math.PI / 2 + 0.001, Module1.GetCameraPitch(Backend), 4);
			Module1.SetCameraDistance(Backend, 0f);
			Assert.Equal(0.1f, Module1.GetCameraDistance(Backend));
			Module1.SetCameraDistance(Backend, 500f);
			Assert.Equal(50f, Module1.GetCameraDistance(Backend));
		}

		[Fact]
		public void ViewMenuTogglesChangeTheFrame()
		{
			OpenBoth();
			// After loading, only the flag at 460 is set among these six backend flags; the
			// attachments menu sets the one at 481.
			Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0 }, new[] { Flag(460), Flag(480), Flag(481), Flag(482), Flag(483), Flag(485) });
			string[] items = { "menuItemViewMesh", "menuItemViewHitBoxes", "menuItemViewWireframe", "menuItemViewJoints", "menuItemViewGroundPlane" };
			foreach (string item in items)
			{
				int[] before = Frame();
				Click(item);
				// Clicking each toggle a second time restores it, so every item is compared
				// against the same starting state.
				Assert.NotEqual(before, Frame());
				Click(item);
			}
			Click("menuItemViewAttachments");
			Assert.Equal(1, Flag(481));
			GAME.ViewerEntity* entity = *(GAME.ViewerEntity**)((byte*)Backend + 56);
			Click("menuItemViewAnimation");
			Click("lockRootBone");
			Assert.False(entity->animate || entity->lockRootBone);

			ViewerBackend.SetClearColor(Backend, Color.FromArgb(255, 10, 200, 30));
			// Pixel 0 is the top-left corner, which the model doesn't cover, so it shows the clear
			// colour.
			Assert.Equal(Color.FromArgb(255, 10, 200, 30).ToArgb(), Frame()[0]);

			ViewBonesForm bones = new ViewBonesForm(Backend);
			// hips is the root, and its first child is labelled with the bone index and name, here
			// head at index 1.
			Assert.Equal("1: head", bones.BoneTree.Nodes[0].Nodes[0].Text);
			PropertiesForm properties = new PropertiesForm(Module1.GetMesh(Backend), Module1.GetAnimation(Backend));
			Assert.Contains(properties.List.Items.Cast<ListViewItem>(), i => i.Text == "Bones" && i.SubItems[1].Text == "3");
			Assert.Contains(properties.List.Items.Cast<ListViewItem>(), i => i.Text == "Frames per second" && i.SubItems[1].Text == "10");
		}

		[Fact]
		public void FramesStepWrapPlayAndLoseTheirCallbacks()
		{
			OpenBoth();
			// One tick before stepping lets the form bring the key frame bar up to date with the
			// loaded animation.
			Call("updateTimer_Tick", form, EventArgs.Empty);
			KeyFrameBar bar = Get<KeyFrameBar>("keyFrameBar");
			ToolBarButton remove = Get<ToolBarButton>("toolBarButtonDeleteFrame");
			Button("toolBarButtonNextFrame", false);
			Assert.Equal(1, bar.CurrentFrame);
			Assert.Equal(100, Module1.GetTime(Backend));
			Button("toolBarButtonLastFrame", false);
			Button("toolBarButtonLastFrame", false);
			// The animation's 20 frames run from 0 to 19, so the last one is at 1900 ms.
			Assert.Equal(19, bar.CurrentFrame);
			Assert.Equal(1900, Module1.GetTime(Backend));

			bar.CurrentFrame = 5;
			Assert.Equal(500, Module1.GetTime(Backend));
			Assert.True(remove.Enabled);
			Button("toolBarButtonDeleteFrame", false);
			Assert.False(Module1.HasCallback(Backend, 5));
			// Deleting removes the callback that wave.anm puts at frame 5, and the button is
			// disabled because the current frame no longer has one.
			Assert.False(remove.Enabled);

			Button("toolBarButtonPlay", true);
			System.Threading.Thread.Sleep(150);
			Call("updateTimer_Tick", form, EventArgs.Empty);
			Assert.True(Module1.GetTime(Backend) > 500);
			// After playing, the bar shows the frame of the current time, with time / 100 rounded
			// down at 10 fps.
			Assert.Equal(Module1.GetTime(Backend) / 100, bar.CurrentFrame);
		}

		[Fact]
		public void TranslateAndRotateSetTheGizmoMode()
		{
			// The gizmo lies at byte 104 of the MIF manager, and its mode is the int 48 bytes into
			// it.
			byte* gizmo = (byte*)Module1.GetMifManager(Backend) + 104;
			Button("toolBarButtonRotate", false);
			// Only one of the two buttons stays pushed at a time.
			Assert.Equal((int)GAME.TransformGizmo.Mode.kRotate, *(int*)(gizmo + 48));
			Assert.True(Get<ToolBarButton>("toolBarButtonRotate").Pushed && !Get<ToolBarButton>("toolBarButtonTranslate").Pushed);
			Button("toolBarButtonTranslate", false);
			Assert.Equal((int)GAME.TransformGizmo.Mode.kTranslate, *(int*)(gizmo + 48));
		}

		[Fact]
		public void ReloadReadsTheFilesAgainAndLightingFilesAreChecked()
		{
			OpenBoth();
			File.AppendAllText(Path.Combine(dir, "Chars", "Man.msh"), "bone foot 0 0 0 0\n");
			File.WriteAllText(Path.Combine(dir, "Chars", "wave.anm"), "fps 25\nframes 4\n");
			Click("menuItemFileReloadResources");
			// The reload reads the changed files, so the bone appended to the mesh gives 4 bones
			// and the animation now shows 25 fps.
			Assert.Equal(4, Module1.GetMesh(Backend)->GetFile().Bones.Count);
			Assert.Equal(25, Module1.GetFramesPerSecond(Module1.GetAnimation(Backend)));

			string good = Path.Combine(dir, "sun.lighting"), bad = Path.Combine(dir, "bad.lighting");
			File.WriteAllText(good, "# sun\nlight -1 -1 0 255 200 100\n");
			File.WriteAllText(bad, "light 1 2\n");
			int[] before = Frame();
			Assert.False(LoadLighting(bad));
			// A light line with too few fields, or one with a number too large to fit, is refused
			// and leaves the frame as it was.
			Assert.Equal(before, Frame());
			File.WriteAllText(bad, "light 1 2 3 99999999999 0 0\n");
			Assert.False(LoadLighting(bad));
			Assert.Equal(before, Frame());
			Assert.True(LoadLighting(good));
			Assert.NotEqual(before, Frame());
		}

		bool LoadLighting(string path)
		{
			// Module1.LoadLighting takes an ANSI path, and the finally frees that memory even if
			// the load throws.
			IntPtr name = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(path);
			try
			{
				return Module1.LoadLighting(Backend, (sbyte*)name);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(name);
			}
		}

		[Fact]
		public void TheViewFollowsThePaneAndExitFreesEverything()
		{
			Panel pane = Get<Panel>("displayPane");
			Call("ViewerForm_ResizeBegin", form, EventArgs.Empty);
			// The display pane is hidden while the form is being resized and shown again when the
			// resize ends.
			Assert.False(pane.Visible);
			form.Size = new Size(900, 700);
			Call("ViewerForm_ResizeEnd", form, EventArgs.Empty);
			Assert.True(pane.Visible);
			// The rendered frame has one pixel per pixel of the pane's client area, after a resize
			// and after the splitter moves.
			Assert.Equal(pane.ClientSize.Width * pane.ClientSize.Height, Frame().Length);
			Get<TreeView>("fileView").Width += 50;
			Call("splitter_SplitterMoved", form, new SplitterEventArgs(0, 0, 0, 0));
			Assert.Equal(pane.ClientSize.Width * pane.ClientSize.Height, Frame().Length);

			Click("menuItemFileExit");
			Assert.True(form.IsDisposed);
			// Exiting disposes the form, and the form's backend pointer is null afterwards.
			Assert.True(Backend == null);
		}
	}
}
