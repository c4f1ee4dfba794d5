/*
 * Runs the icon tool's form around the backend. On load it creates the file system, display
 * window, timer and backend, builds the file tree, pushes the designer's control values into the
 * backend and starts a 40 ms update timer. Each tick advances the timer and lets the backend
 * redraw, and after a redraw it swaps in a freshly made icon preview. Tree and mouse handlers load
 * meshes or animations and steer camera and lights, dialogs save icons and layouts, and a batch
 * timer runs while the backend's queue has meshes. ReleaseNativeResources stops both timers before
 * it destroys the objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GAME;

namespace BitmapCreator
{
	// The other half of MainForm: start and close, the render loop, and the handlers InitializeComponent wires.
	public partial class MainForm
	{
		public MainForm()
		{
			InitializeComponent();
		}

		// The file system is the folder the program is started in.
		private unsafe void MainForm_Load(object sender, EventArgs e)
		{
			fileSystem = FileSystem.Create(Environment.CurrentDirectory);
			displayWindow = HwndWindow.Create(setupDisplay);
			timer = GAME.Timer.Create();
			backend = Backend.Create(displayWindow);

			// Tree images: closed folder, open folder, mesh, animation, other (plain coloured placeholders).
			ImageList images = new ImageList(components);
			// Each colour becomes a 16 by 16 image with a filled rectangle, added in list order.
			foreach (System.Drawing.Color c in new System.Drawing.Color[] { System.Drawing.Color.Goldenrod, System.Drawing.Color.Gold, System.Drawing.Color.SteelBlue, System.Drawing.Color.SeaGreen, System.Drawing.Color.Gray })
			{
				Bitmap image = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(image))
				using (Brush brush = new SolidBrush(c))
					g.FillRectangle(brush, 2, 3, 12, 10);
				images.Images.Add(image);
			}
			fileView.ImageList = images;

			List<string> names = fileSystem->GetFileNames();
			// Names are sorted case-insensitively before the tree is built, and the same folders
			// table goes to every AddFileNameToTreeView call.
			names.Sort(NameCompareCaseInsensitive);
			Hashtable folders = new Hashtable();
			// BeginUpdate and EndUpdate keep the tree from repainting for each added node.
			fileView.BeginUpdate();
			foreach (string name in names)
				AddFileNameToTreeView(fileView, folders, name);
			fileView.EndUpdate();

			// The designer sets these before it wires their handlers, so the backend hears them here.
			backend->SetBorderWidth((int)borderWidthUpDown.Value);
			backend->SetBackAlpha((int)backAlphaUpDown.Value);
			backend->SetShadows(shadowsBox.Checked);
			backend->SetAutoZoom(autoZoomBox.Checked);
			ResizeIconSize();

			timer->Init();
			// 40 ms gives about 25 ticks a second; the measured elapsed time, not the interval,
			// drives the animation.
			updateTimer.Interval = 40;
			updateTimer.Start();
		}

		private unsafe void ReleaseNativeResources()
		{
			// The timers stop first so that no tick reaches a freed backend; each pointer is
			// nulled once its object is destroyed.
			updateTimer.Stop();
			batchUpdateTimer.Stop();
			Backend.Destroy(backend);
			backend = null;
			HwndWindow.Destroy(displayWindow);
			displayWindow = null;
			GAME.Timer.Destroy(timer);
			timer = null;
			FileSystem.Destroy(fileSystem);
			fileSystem = null;
		}

		private unsafe void updateTimer_Tick(object sender, EventArgs e)
		{
			// The batch timer is stopped here once the backend's queue is empty.
			if (batchUpdateTimer.Enabled && !backend->IsBatchRunning())
				batchUpdateTimer.Stop();
			timer->Update();
			// A redraw means the view changed, so the icon preview is made again.
			if (backend->Update(timer->GetElapsedMilliseconds()))
			{
				Image old = iconDisplay.Image;
				iconDisplay.Image = backend->MakeIcon();
				// The old image is disposed only after the new one is shown.
				if (old != null)
					old.Dispose();
			}
		}

		// Loads the file of a tree node: a mesh (with its old icon) or an animation for the loaded mesh.
		public unsafe bool LoadNode(TreeNode node)
		{
			// Nodes without a string tag give false.
			string name = node == null ? null : node.Tag as string;
			if (name == null)
				return false;
			string path = fileSystem->GetFullPath(name);
			// Both extension checks are case-sensitive, and an animation leaves the preview alone.
			if (name.EndsWith(".anm"))
				return backend->LoadAnimation(path);
			if (!name.EndsWith(".msh") || !backend->LoadMesh(path))
				return false;
			// The preview shows the backend's own old icon, or nothing when it is null; the
			// backend disposes it on the next mesh load.
			previewDisplay.Image = backend->GetOldIcon();
			UpdatePreviewSize();
			return true;
		}

		private void LoadSelectedNode()
		{
			TreeNode node = fileView.SelectedNode;
			// Nodes with no tag are ignored without a message.
			if (node != null && node.Tag != null && !LoadNode(node))
				MessageBox.Show(this, "Can't load " + node.Tag, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void fileView_DoubleClick(object sender, EventArgs e)
		{
			LoadSelectedNode();
		}

		private void fileView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				LoadSelectedNode();
				e.Handled = true;
			}
		}

		// Right button rotates, middle pans (see setupDisplay_MouseMove); left moves the current light.
		private unsafe void setupDisplay_MouseDown(object sender, MouseEventArgs e)
		{
			setupDisplay.Focus();
			// The press position is the starting point for the deltas of later moves.
			lastMouseX = e.X;
			lastMouseY = e.Y;
			if (e.Button == MouseButtons.Right)
				movingCamera = true;
			else if (e.Button == MouseButtons.Middle)
				panningCamera = true;
			else if (e.Button == MouseButtons.Left)
				backend->SelectPixel(e.X / (float)setupDisplay.Width, e.Y / (float)setupDisplay.Height);
		}

		private void setupDisplay_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				movingCamera = false;
			else if (e.Button == MouseButtons.Middle)
				panningCamera = false;
		}

		private unsafe void lightColorButton_Click(object sender, EventArgs e)
		{
			// The picker starts at the current colour and a cancel changes nothing; the same
			// picker serves the chroma key.
			colorPicker.Color = backend->GetLightColor();
			if (colorPicker.ShowDialog(this) == DialogResult.OK)
				backend->SetLightColor(colorPicker.Color);
		}

		private unsafe void chromaKeyButton_Click(object sender, EventArgs e)
		{
			colorPicker.Color = backend->GetChromaKey();
			if (colorPicker.ShowDialog(this) == DialogResult.OK)
				backend->SetChromaKey(colorPicker.Color);
		}

		private unsafe void saveIconButton_Click(object sender, EventArgs e)
		{
			saveFileDialog.Filter = "Targa images (*.tga)|*.tga|All files (*.*)|*.*";
			saveFileDialog.DefaultExt = "tga";
			// The suggested name is the selected file node's name with .tga, or empty.
			saveFileDialog.FileName = fileView.SelectedNode != null && fileView.SelectedNode.Tag != null ? Path.GetFileNameWithoutExtension(fileView.SelectedNode.Text) + ".tga" : "";
			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
				backend->SaveIcon(saveFileDialog.FileName);
		}

		private unsafe void saveLayoutButton_Click(object sender, EventArgs e)
		{
			saveFileDialog.Filter = "Layouts (*.layout)|*.layout|All files (*.*)|*.*";
			saveFileDialog.DefaultExt = "layout";
			saveFileDialog.FileName = "";
			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
				backend->SaveLayout(saveFileDialog.FileName);
		}

		private void loadLayoutButton_Click(object sender, EventArgs e)
		{
			openFileDialog.Filter = "Layouts (*.layout)|*.layout|All files (*.*)|*.*";
			if (openFileDialog.ShowDialog(this) == DialogResult.OK && !LoadLayout(openFileDialog.FileName))
				MessageBox.Show(this, "Can't load " + openFileDialog.FileName, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		// Loads a layout into the backend and sets the controls to its values.
		public unsafe bool LoadLayout(string path)
		{
			if (!backend->LoadLayout(path))
				return false;
			// The backend keeps pixels and the controls take cells, so both sizes are divided by
			// the cell size.
			int size = backend->GetCellSize();
			int width = backend->GetNewIconWidth() / size, height = backend->GetNewIconHeight() / size;
			int border = backend->GetBorderWidth(), alpha = backend->GetBackAlpha();
			bool shadows = backend->GetShadows(), autoZoom = backend->GetAutoZoom();
			// Each value is clamped to its control's range, since NumericUpDown throws when Value
			// is set outside Minimum..Maximum.
			iconSizeUpDown.Value = Math.Max(iconSizeUpDown.Minimum, Math.Min(iconSizeUpDown.Maximum, size));
			iconWidthUpDown.Value = Math.Max(iconWidthUpDown.Minimum, Math.Min(iconWidthUpDown.Maximum, width));
			iconHeightUpDown.Value = Math.Max(iconHeightUpDown.Minimum, Math.Min(iconHeightUpDown.Maximum, height));
			borderWidthUpDown.Value = Math.Max(borderWidthUpDown.Minimum, Math.Min(borderWidthUpDown.Maximum, border));
			backAlphaUpDown.Value = Math.Max(backAlphaUpDown.Minimum, Math.Min(backAlphaUpDown.Maximum, alpha));
			shadowsBox.Checked = shadows;
			autoZoomBox.Checked = autoZoom;
			ResizeIconSize();
			return true;
		}

		private unsafe void batchButton_Click(object sender, EventArgs e)
		{
			// The first time, the folder dialog starts at the file system's root.
			if (folderDialog.SelectedPath == "")
				folderDialog.SelectedPath = fileSystem->GetRoot();
			// The batch timer is started only when the folder held at least one mesh.
			if (folderDialog.ShowDialog(this) == DialogResult.OK && backend->StartBatch(folderDialog.SelectedPath) > 0)
				batchUpdateTimer.Start();
		}
	}
}
