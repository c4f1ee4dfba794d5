/*
 * Provides a Windows Forms front end that shows a file tree, a 3D setup view and two icon boxes,
 * and passes user input to a native backend through unmanaged pointers. Mouse drags in the setup
 * view zoom, pan or rotate the camera and select pixels. The option controls push their values to
 * the backend. The new icon's pixel size is the width and height cell counts times the cell size,
 * and both icon boxes are centred in 256-pixel panels. The handlers dereference the backend
 * pointer without null checks, so it has to be assigned before any of them fire.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using GAME;

namespace BitmapCreator
{
	public partial class MainForm : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer updateTimer;
        private TreeView fileView;
		private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Button saveLayoutButton;
		private System.Windows.Forms.PictureBox setupDisplay;
		private System.Windows.Forms.Panel iconAreaPanel;
		private System.Windows.Forms.GroupBox SetupOptionsGroup;
		private System.Windows.Forms.Panel iconDisplayPanel;
		private System.Windows.Forms.PictureBox iconDisplay;
		private System.Windows.Forms.Splitter splitter3;

        private System.Windows.Forms.ColorDialog colorPicker;
        private System.Windows.Forms.Button chromaKeyButton;
        private System.Windows.Forms.Button batchButton;
        private System.Windows.Forms.Button saveIconButton;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Button loadLayoutButton;
        private System.Windows.Forms.Button addLightButton;
        private System.Windows.Forms.Button removeLightButton;
        private NumericUpDown iconSizeUpDown;
        private Label label3;
        private Label label2;
        private NumericUpDown iconHeightUpDown;
        private Label label1;
        private NumericUpDown iconWidthUpDown;
        private Button lightColorButton;
        private FolderBrowserDialog folderDialog;
        private Button zoomButton;
        private CheckBox autoZoomBox;
        private CheckBox shadowsBox;
        private System.Windows.Forms.Timer batchUpdateTimer;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private Button copyCameraButton;
        private Button pasteCameraButton;
        private Label label4;
        private Label label5;
        private NumericUpDown backAlphaUpDown;
        private NumericUpDown borderWidthUpDown;
        private Splitter splitter4;
        private System.Windows.Forms.PictureBox previewDisplay;
        private Label label6;
        private Label label7;
        private Panel previewDisplayPanel;
        /// <summary>
        /// Native pointers start null. Dispose hands their release to ReleaseNativeResources.
        /// </summary>
        private unsafe HwndWindow* displayWindow = null;
        private bool panningCamera = false;
        private bool movingCamera = false;
        /// <summary>
        /// Last cursor position, used to turn mouse moves into deltas. It is updated only after a
        /// zoom, pan or rotate step is applied.
        /// </summary>
        private int lastMouseX = -10000;
        private int lastMouseY = -10000;
        private unsafe FileSystem* fileSystem = null;
        private unsafe Backend* backend = null;
        private unsafe GAME.Timer* timer = null;

        /// <summary>
        /// Case-insensitive ordinal-style comparison through string.Compare with ignoreCase true;
        /// returns negative, zero or positive.
        /// </summary>
        private int NameCompareCaseInsensitive(string a, string b)
        {
            return (string.Compare(a, b, true));
        }


        /// <summary>
        /// Builds folder nodes for each slash-separated prefix and caches them in the hashtable
        /// under the full prefix, so files in the same folder share one node. For "a/b/c.msh" it
        /// finds or makes "a" and "a/b", then adds leaf "c.msh" under "b". Adding the same file
        /// twice adds a second leaf.
        /// </summary>
        private void AddFileNameToTreeView(TreeView treeView, Hashtable hashtable, string fileName)
        {
            int index;
            TreeNode node;
            int startIndex = 0;
            TreeNodeCollection nodeCollection = treeView.Nodes;
            // The search starts at 1, so a leading slash stays part of the first folder's text
            // ("/a/b" gives a folder named "/a").
            index = fileName.IndexOf('/', 1);
            if (index != -1)
            {
                do
                {
                    string key = fileName.Substring(0, index);
                    node = hashtable[key] as TreeNode;
                    if (node == null)
                    {
                        if (startIndex == 0)
                        {
                            // First segment: the text is the whole prefix up to the slash.
                            node = new TreeNode(fileName.Substring(0, index), 0, 1);
                        }
                        else
                        {
                            // Later segments: the text lies between the previous slash and this
                            // one. For "a/b/c", startIndex 1 and index 3 give "b".
                            node = new TreeNode(fileName.Substring(startIndex + 1, index - startIndex - 1), 0, 1);
                        }
                        hashtable.Add(key, node);
                        nodeCollection.Add(node);
                    }
                    // Descend so the next segment or the leaf is added under this folder.
                    nodeCollection = node.Nodes;

                    startIndex = index;
                    index = fileName.IndexOf('/', index + 1);
                }
                while (index != -1);
            }

            string lowerFileName = fileName.ToLower();
            int imageIndex;
            // Leaf icon chosen by extension: .msh gives 2, .anm gives 3, anything else 4. Folders
            // use 0, with 1 when selected.
            if (lowerFileName.EndsWith(".msh"))
            {
                imageIndex = 2;
            }
            else if (lowerFileName.EndsWith(".anm"))
            {
                imageIndex = 3;
            }
            else
            {
                imageIndex = 4;
            }
            if (startIndex == 0)
            {
                node = new TreeNode(fileName.Substring(0), imageIndex, imageIndex);
            }
            else
            {
                node = new TreeNode(fileName.Substring(startIndex + 1), imageIndex, imageIndex);
            }
            nodeCollection.Add(node);

            // Only leaves get a Tag. It holds the lower-cased full path, so code comparing against
            // it must lower-case too.
            node.Tag = lowerFileName;
        }

        /// <summary>
        /// Sizes the old-icon box to the backend's icon plus 2 for its single-pixel border, then
        /// centres it on 128, the middle of the 256-pixel panel. A 64x128 icon gives a 66x130 box
        /// at left 95, top 63.
        /// </summary>
        private unsafe void UpdatePreviewSize()
        {
            previewDisplay.Width = backend->GetIconWidth() + 2;
            previewDisplay.Height = backend->GetIconHeight() + 2;
            previewDisplay.Left = 128 - previewDisplay.Width / 2;
            previewDisplay.Top = 128 - previewDisplay.Height / 2;
        }

        /// <summary>
        /// The box is cells times cell size plus 2 for the border. The client size, read after
        /// resizing, excludes the border and is what the backend gets. The defaults (1 wide, 2
        /// high, size 32) give a 34x66 box and SetIcon(32, 64, 32).
        /// </summary>
        private unsafe void ResizeIconSize()
        {
            int newIconWidth = (int)iconWidthUpDown.Value;
            int newIconHeight = (int)iconHeightUpDown.Value;
            int newIconSize = (int)iconSizeUpDown.Value;
            iconDisplay.Width = newIconSize * newIconWidth + 2;
            iconDisplay.Height = newIconSize * newIconHeight + 2;
            int width = iconDisplay.ClientRectangle.Width;
            int height = iconDisplay.ClientRectangle.Height;
            iconDisplay.Left = 128 - iconDisplay.Width / 2;
            iconDisplay.Top = 128 - iconDisplay.Height / 2;

            backend->SetIcon(width, height, newIconSize);
        }

        /// <summary>
        /// Native resources are released only on the disposing path. The finally block makes the
        /// base form dispose even if the release throws. The attribute lets corrupted-state
        /// exceptions from native code pass through this method's handlers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                try
                {
                    ReleaseNativeResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        /// <summary>
        /// Designer layout. The icon panels are 256 wide, which the 128 centring relies on.
        /// batchUpdateTimer ticks every 400 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.fileView = new System.Windows.Forms.TreeView();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.setupDisplay = new System.Windows.Forms.PictureBox();
            this.iconAreaPanel = new System.Windows.Forms.Panel();
            this.SetupOptionsGroup = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.borderWidthUpDown = new System.Windows.Forms.NumericUpDown();
            this.backAlphaUpDown = new System.Windows.Forms.NumericUpDown();
            this.pasteCameraButton = new System.Windows.Forms.Button();
            this.copyCameraButton = new System.Windows.Forms.Button();
            this.shadowsBox = new System.Windows.Forms.CheckBox();
            this.autoZoomBox = new System.Windows.Forms.CheckBox();
            this.zoomButton = new System.Windows.Forms.Button();
            this.lightColorButton = new System.Windows.Forms.Button();
            this.iconSizeUpDown = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.iconHeightUpDown = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.iconWidthUpDown = new System.Windows.Forms.NumericUpDown();
            this.removeLightButton = new System.Windows.Forms.Button();
            this.addLightButton = new System.Windows.Forms.Button();
            this.loadLayoutButton = new System.Windows.Forms.Button();
            this.saveIconButton = new System.Windows.Forms.Button();
            this.batchButton = new System.Windows.Forms.Button();
            this.chromaKeyButton = new System.Windows.Forms.Button();
            this.saveLayoutButton = new System.Windows.Forms.Button();
            this.iconDisplayPanel = new System.Windows.Forms.Panel();
            this.iconDisplay = new System.Windows.Forms.PictureBox();
            this.label7 = new System.Windows.Forms.Label();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.previewDisplayPanel = new System.Windows.Forms.Panel();
            this.previewDisplay = new System.Windows.Forms.PictureBox();
            this.label6 = new System.Windows.Forms.Label();
            this.splitter4 = new System.Windows.Forms.Splitter();
            this.colorPicker = new System.Windows.Forms.ColorDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.batchUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.iconAreaPanel.SuspendLayout();
            this.SetupOptionsGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.borderWidthUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backAlphaUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconSizeUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconHeightUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconWidthUpDown)).BeginInit();
            this.iconDisplayPanel.SuspendLayout();
            this.previewDisplayPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // fileView
            // 
            this.fileView.Dock = System.Windows.Forms.DockStyle.Left;
            this.fileView.HideSelection = false;
            this.fileView.ImageIndex = -1;
            this.fileView.ItemHeight = 16;
            this.fileView.Location = new System.Drawing.Point(0, 0);
            this.fileView.Name = "fileView";
            this.fileView.SelectedImageIndex = -1;
            this.fileView.Size = new System.Drawing.Size(200, 766);
            this.fileView.TabIndex = 7;
            this.fileView.DoubleClick += new System.EventHandler(this.fileView_DoubleClick);
            this.fileView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fileView_KeyDown);
            this.fileView.Enter += new System.EventHandler(this.fileView_Enter);
            // 
            // splitter2
            // 
            this.splitter2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.splitter2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitter2.Location = new System.Drawing.Point(200, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(6, 766);
            this.splitter2.TabIndex = 8;
            this.splitter2.TabStop = false;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(206, 256);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(826, 6);
            this.splitter1.TabIndex = 13;
            this.splitter1.TabStop = false;
            // 
            // setupDisplay
            // 
            this.setupDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.setupDisplay.Location = new System.Drawing.Point(206, 256);
            this.setupDisplay.Name = "setupDisplay";
            this.setupDisplay.Size = new System.Drawing.Size(826, 510);
            this.setupDisplay.TabIndex = 15;
            this.setupDisplay.TabStop = false;
            this.setupDisplay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.setupDisplay_MouseUp);
            this.setupDisplay.MouseMove += new System.Windows.Forms.MouseEventHandler(this.setupDisplay_MouseMove);
            this.setupDisplay.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.setupDisplay_MouseWheel);
            this.setupDisplay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.setupDisplay_MouseDown);
            // 
            // iconAreaPanel
            // 
            this.iconAreaPanel.Controls.Add(this.SetupOptionsGroup);
            this.iconAreaPanel.Controls.Add(this.iconDisplayPanel);
            this.iconAreaPanel.Controls.Add(this.previewDisplayPanel);
            this.iconAreaPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.iconAreaPanel.Location = new System.Drawing.Point(206, 0);
            this.iconAreaPanel.Name = "iconAreaPanel";
            this.iconAreaPanel.Size = new System.Drawing.Size(826, 256);
            this.iconAreaPanel.TabIndex = 17;
            // 
            // SetupOptionsGroup
            // 
            this.SetupOptionsGroup.Controls.Add(this.label5);
            this.SetupOptionsGroup.Controls.Add(this.label4);
            this.SetupOptionsGroup.Controls.Add(this.borderWidthUpDown);
            this.SetupOptionsGroup.Controls.Add(this.backAlphaUpDown);
            this.SetupOptionsGroup.Controls.Add(this.pasteCameraButton);
            this.SetupOptionsGroup.Controls.Add(this.copyCameraButton);
            this.SetupOptionsGroup.Controls.Add(this.shadowsBox);
            this.SetupOptionsGroup.Controls.Add(this.autoZoomBox);
            this.SetupOptionsGroup.Controls.Add(this.zoomButton);
            this.SetupOptionsGroup.Controls.Add(this.lightColorButton);
            this.SetupOptionsGroup.Controls.Add(this.iconSizeUpDown);
            this.SetupOptionsGroup.Controls.Add(this.label3);
            this.SetupOptionsGroup.Controls.Add(this.label2);
            this.SetupOptionsGroup.Controls.Add(this.iconHeightUpDown);
            this.SetupOptionsGroup.Controls.Add(this.label1);
            this.SetupOptionsGroup.Controls.Add(this.iconWidthUpDown);
            this.SetupOptionsGroup.Controls.Add(this.removeLightButton);
            this.SetupOptionsGroup.Controls.Add(this.addLightButton);
            this.SetupOptionsGroup.Controls.Add(this.loadLayoutButton);
            this.SetupOptionsGroup.Controls.Add(this.saveIconButton);
            this.SetupOptionsGroup.Controls.Add(this.batchButton);
            this.SetupOptionsGroup.Controls.Add(this.chromaKeyButton);
            this.SetupOptionsGroup.Controls.Add(this.saveLayoutButton);
            this.SetupOptionsGroup.Location = new System.Drawing.Point(264, 0);
            this.SetupOptionsGroup.Name = "SetupOptionsGroup";
            this.SetupOptionsGroup.Size = new System.Drawing.Size(304, 256);
            this.SetupOptionsGroup.TabIndex = 22;
            this.SetupOptionsGroup.TabStop = false;
            this.SetupOptionsGroup.Text = "Options";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(168, 130);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 16);
            this.label5.TabIndex = 44;
            this.label5.Text = "Back Alpha:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 130);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 16);
            this.label4.TabIndex = 43;
            this.label4.Text = "Border Width:";
            // 
            // borderWidthUpDown
            // 
            this.borderWidthUpDown.Location = new System.Drawing.Point(112, 128);
            this.borderWidthUpDown.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.borderWidthUpDown.Name = "borderWidthUpDown";
            this.borderWidthUpDown.Size = new System.Drawing.Size(48, 20);
            this.borderWidthUpDown.TabIndex = 42;
            this.borderWidthUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.borderWidthUpDown.ValueChanged += new System.EventHandler(this.borderWidthUpDown_ValueChanged);
            // 
            // backAlphaUpDown
            // 
            this.backAlphaUpDown.Location = new System.Drawing.Point(240, 128);
            this.backAlphaUpDown.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.backAlphaUpDown.Name = "backAlphaUpDown";
            this.backAlphaUpDown.Size = new System.Drawing.Size(56, 20);
            this.backAlphaUpDown.TabIndex = 41;
            this.backAlphaUpDown.Value = new decimal(new int[] {
            128,
            0,
            0,
            0});
            this.backAlphaUpDown.ValueChanged += new System.EventHandler(this.backAlphaUpDown_ValueChanged);
            // 
            // pasteCameraButton
            // 
            this.pasteCameraButton.Location = new System.Drawing.Point(208, 192);
            this.pasteCameraButton.Name = "pasteCameraButton";
            this.pasteCameraButton.Size = new System.Drawing.Size(88, 24);
            this.pasteCameraButton.TabIndex = 40;
            this.pasteCameraButton.Text = "Paste Camera";
            this.pasteCameraButton.Click += new System.EventHandler(this.pasteCameraButton_Click);
            // 
            // copyCameraButton
            // 
            this.copyCameraButton.Location = new System.Drawing.Point(112, 192);
            this.copyCameraButton.Name = "copyCameraButton";
            this.copyCameraButton.Size = new System.Drawing.Size(88, 24);
            this.copyCameraButton.TabIndex = 39;
            this.copyCameraButton.Text = "Copy Camera";
            this.copyCameraButton.Click += new System.EventHandler(this.copyCameraButton_Click);
            // 
            // shadowsBox
            // 
            this.shadowsBox.Checked = true;
            this.shadowsBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.shadowsBox.Location = new System.Drawing.Point(16, 224);
            this.shadowsBox.Name = "shadowsBox";
            this.shadowsBox.Size = new System.Drawing.Size(88, 24);
            this.shadowsBox.TabIndex = 38;
            this.shadowsBox.Text = "Shadows";
            this.shadowsBox.CheckedChanged += new System.EventHandler(this.shadowsBox_CheckedChanged);
            // 
            // autoZoomBox
            // 
            this.autoZoomBox.Checked = true;
            this.autoZoomBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoZoomBox.Location = new System.Drawing.Point(16, 192);
            this.autoZoomBox.Name = "autoZoomBox";
            this.autoZoomBox.Size = new System.Drawing.Size(88, 24);
            this.autoZoomBox.TabIndex = 37;
            this.autoZoomBox.Text = "Auto Zoom";
            this.autoZoomBox.CheckedChanged += new System.EventHandler(this.autoZoomBox_CheckedChanged);
            // 
            // zoomButton
            // 
            this.zoomButton.Location = new System.Drawing.Point(112, 96);
            this.zoomButton.Name = "zoomButton";
            this.zoomButton.Size = new System.Drawing.Size(88, 24);
            this.zoomButton.TabIndex = 36;
            this.zoomButton.Text = "Zoom";
            this.zoomButton.Click += new System.EventHandler(this.autoZoomButton_Click);
            // 
            // lightColorButton
            // 
            this.lightColorButton.Location = new System.Drawing.Point(208, 160);
            this.lightColorButton.Name = "lightColorButton";
            this.lightColorButton.Size = new System.Drawing.Size(88, 24);
            this.lightColorButton.TabIndex = 35;
            this.lightColorButton.Text = "Light Color";
            this.lightColorButton.Click += new System.EventHandler(this.lightColorButton_Click);
            // 
            // iconSizeUpDown
            // 
            this.iconSizeUpDown.Increment = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.iconSizeUpDown.Location = new System.Drawing.Point(212, 32);
            this.iconSizeUpDown.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.iconSizeUpDown.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.iconSizeUpDown.Name = "iconSizeUpDown";
            this.iconSizeUpDown.Size = new System.Drawing.Size(40, 20);
            this.iconSizeUpDown.TabIndex = 33;
            this.iconSizeUpDown.Value = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.iconSizeUpDown.ValueChanged += new System.EventHandler(this.iconSizeUpDown_ValueChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(180, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 16);
            this.label3.TabIndex = 34;
            this.label3.Text = "Size:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(92, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 16);
            this.label2.TabIndex = 32;
            this.label2.Text = "Height:";
            // 
            // iconHeightUpDown
            // 
            this.iconHeightUpDown.Location = new System.Drawing.Point(132, 32);
            this.iconHeightUpDown.Maximum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.iconHeightUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.iconHeightUpDown.Name = "iconHeightUpDown";
            this.iconHeightUpDown.Size = new System.Drawing.Size(40, 20);
            this.iconHeightUpDown.TabIndex = 31;
            this.iconHeightUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.iconHeightUpDown.ValueChanged += new System.EventHandler(this.iconHeightUpDown_ValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 30;
            this.label1.Text = "Width:";
            // 
            // iconWidthUpDown
            // 
            this.iconWidthUpDown.Location = new System.Drawing.Point(52, 32);
            this.iconWidthUpDown.Maximum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.iconWidthUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.iconWidthUpDown.Name = "iconWidthUpDown";
            this.iconWidthUpDown.Size = new System.Drawing.Size(40, 20);
            this.iconWidthUpDown.TabIndex = 29;
            this.iconWidthUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.iconWidthUpDown.ValueChanged += new System.EventHandler(this.iconWidthUpDown_ValueChanged);
            // 
            // removeLightButton
            // 
            this.removeLightButton.Location = new System.Drawing.Point(112, 160);
            this.removeLightButton.Name = "removeLightButton";
            this.removeLightButton.Size = new System.Drawing.Size(88, 24);
            this.removeLightButton.TabIndex = 27;
            this.removeLightButton.Text = "Remove Light";
            this.removeLightButton.Click += new System.EventHandler(this.removeLightButton_Click);
            // 
            // addLightButton
            // 
            this.addLightButton.Location = new System.Drawing.Point(16, 160);
            this.addLightButton.Name = "addLightButton";
            this.addLightButton.Size = new System.Drawing.Size(88, 24);
            this.addLightButton.TabIndex = 26;
            this.addLightButton.Text = "Add Light";
            this.addLightButton.Click += new System.EventHandler(this.addLightButton_Click);
            // 
            // loadLayoutButton
            // 
            this.loadLayoutButton.Location = new System.Drawing.Point(112, 64);
            this.loadLayoutButton.Name = "loadLayoutButton";
            this.loadLayoutButton.Size = new System.Drawing.Size(88, 24);
            this.loadLayoutButton.TabIndex = 25;
            this.loadLayoutButton.Text = "Load Layout";
            this.loadLayoutButton.Click += new System.EventHandler(this.loadLayoutButton_Click);
            // 
            // saveIconButton
            // 
            this.saveIconButton.Location = new System.Drawing.Point(16, 96);
            this.saveIconButton.Name = "saveIconButton";
            this.saveIconButton.Size = new System.Drawing.Size(88, 24);
            this.saveIconButton.TabIndex = 24;
            this.saveIconButton.Text = "Save Icon";
            this.saveIconButton.Click += new System.EventHandler(this.saveIconButton_Click);
            // 
            // batchButton
            // 
            this.batchButton.Location = new System.Drawing.Point(208, 64);
            this.batchButton.Name = "batchButton";
            this.batchButton.Size = new System.Drawing.Size(88, 24);
            this.batchButton.TabIndex = 23;
            this.batchButton.Text = "Batch";
            this.batchButton.Click += new System.EventHandler(this.batchButton_Click);
            // 
            // chromaKeyButton
            // 
            this.chromaKeyButton.Location = new System.Drawing.Point(208, 96);
            this.chromaKeyButton.Name = "chromaKeyButton";
            this.chromaKeyButton.Size = new System.Drawing.Size(88, 24);
            this.chromaKeyButton.TabIndex = 22;
            this.chromaKeyButton.Text = "Chroma Key";
            this.chromaKeyButton.Click += new System.EventHandler(this.chromaKeyButton_Click);
            // 
            // saveLayoutButton
            // 
            this.saveLayoutButton.Location = new System.Drawing.Point(16, 64);
            this.saveLayoutButton.Name = "saveLayoutButton";
            this.saveLayoutButton.Size = new System.Drawing.Size(88, 24);
            this.saveLayoutButton.TabIndex = 21;
            this.saveLayoutButton.Text = "Save Layout";
            this.saveLayoutButton.Click += new System.EventHandler(this.saveLayoutButton_Click);
            // 
            // iconDisplayPanel
            // 
            this.iconDisplayPanel.AutoScroll = true;
            this.iconDisplayPanel.Controls.Add(this.iconDisplay);
            this.iconDisplayPanel.Controls.Add(this.label7);
            this.iconDisplayPanel.Controls.Add(this.splitter3);
            this.iconDisplayPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.iconDisplayPanel.Location = new System.Drawing.Point(0, 0);
            this.iconDisplayPanel.Name = "iconDisplayPanel";
            this.iconDisplayPanel.Size = new System.Drawing.Size(256, 256);
            this.iconDisplayPanel.TabIndex = 23;
            // 
            // iconDisplay
            // 
            this.iconDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.iconDisplay.Location = new System.Drawing.Point(104, 56);
            this.iconDisplay.Name = "iconDisplay";
            this.iconDisplay.Size = new System.Drawing.Size(64, 128);
            this.iconDisplay.TabIndex = 18;
            this.iconDisplay.TabStop = false;
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Georgia", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(106, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(64, 16);
            this.label7.TabIndex = 21;
            this.label7.Text = "New Icon";
            // 
            // splitter3
            // 
            this.splitter3.Location = new System.Drawing.Point(0, 0);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(3, 256);
            this.splitter3.TabIndex = 19;
            this.splitter3.TabStop = false;
            // 
            // previewDisplayPanel
            // 
            this.previewDisplayPanel.AutoScroll = true;
            this.previewDisplayPanel.Controls.Add(this.previewDisplay);
            this.previewDisplayPanel.Controls.Add(this.label6);
            this.previewDisplayPanel.Controls.Add(this.splitter4);
            this.previewDisplayPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.previewDisplayPanel.Location = new System.Drawing.Point(570, 0);
            this.previewDisplayPanel.Name = "previewDisplayPanel";
            this.previewDisplayPanel.Size = new System.Drawing.Size(256, 256);
            this.previewDisplayPanel.TabIndex = 24;
            // 
            // previewDisplay
            // 
            this.previewDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.previewDisplay.Location = new System.Drawing.Point(104, 56);
            this.previewDisplay.Name = "previewDisplay";
            this.previewDisplay.Size = new System.Drawing.Size(64, 128);
            this.previewDisplay.TabIndex = 18;
            this.previewDisplay.TabStop = false;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Georgia", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(108, 8);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 16);
            this.label6.TabIndex = 20;
            this.label6.Text = "Old Icon";
            // 
            // splitter4
            // 
            this.splitter4.Location = new System.Drawing.Point(0, 0);
            this.splitter4.Name = "splitter4";
            this.splitter4.Size = new System.Drawing.Size(3, 256);
            this.splitter4.TabIndex = 19;
            this.splitter4.TabStop = false;
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "tga";
            // 
            // batchUpdateTimer
            // 
            this.batchUpdateTimer.Interval = 400;
            this.batchUpdateTimer.Tick += new System.EventHandler(this.batchUpdateTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(1032, 766);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.setupDisplay);
            this.Controls.Add(this.iconAreaPanel);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.fileView);
            this.Icon = new System.Drawing.Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("app.ico"));
            this.Name = "MainForm";
            this.Text = "Bitmap Creator";
            this.Enter += new System.EventHandler(this.MainForm_Enter);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.iconAreaPanel.ResumeLayout(false);
            this.SetupOptionsGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.borderWidthUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backAlphaUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconSizeUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconHeightUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconWidthUpDown)).EndInit();
            this.iconDisplayPanel.ResumeLayout(false);
            this.previewDisplayPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// All three dimension controls go through ResizeIconSize, so box and backend stay
        /// consistent.
        /// </summary>
        private unsafe void iconWidthUpDown_ValueChanged(object sender, EventArgs e)
        {
            ResizeIconSize();
        }

        private unsafe void iconHeightUpDown_ValueChanged(object sender, EventArgs e)
        {
            ResizeIconSize();
        }

        private void iconSizeUpDown_ValueChanged(object sender, EventArgs e)
        {
            ResizeIconSize();
        }

        private unsafe void setupDisplay_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // With both buttons held, a vertical drag zooms: moving up 100 pixels raises the zoom
            // by 1.0.
            if (((e.Button & System.Windows.Forms.MouseButtons.Left) != 0) && ((e.Button & System.Windows.Forms.MouseButtons.Right) != 0))
            {
                backend->SetZoom(backend->GetZoom() - (e.Y - (float)lastMouseY) / 100);
                lastMouseX = e.X;
                lastMouseY = e.Y;
            }
            else
            {
                if ((e.Button & System.Windows.Forms.MouseButtons.Left) != 0)
                {
                    // The left button selects a pixel with coordinates normalised to 0..1 of the
                    // view. This happens alongside panning or rotating.
                    backend->SelectPixel(e.X / (float)setupDisplay.Width, e.Y / (float)setupDisplay.Height);
                }
                if (panningCamera)
                {
                    // Panning uses raw pixel deltas.
                    backend->PanCameraX(e.X - lastMouseX);
                    backend->PanCameraY(e.Y - lastMouseY);
                    lastMouseX = e.X;
                    lastMouseY = e.Y;
                }
                else if (movingCamera)
                {
                    // Each 100 pixels of drag turns the camera by 1 unit. Dragging right lowers
                    // the X rotation, and dragging down raises the Y rotation.
                    backend->SetCameraXrot(backend->GetCameraXrot() - (e.X - lastMouseX) / 100f);
                    backend->SetCameraYrot((e.Y - lastMouseY) / 100f + backend->GetCameraYrot());
                    lastMouseX = e.X;
                    lastMouseY = e.Y;
                }
            }
        }

        private unsafe void setupDisplay_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Delta != 0)
            {
                // One standard wheel notch (Delta 120) changes the zoom by 0.24. Rolling forward
                // lowers it.
                backend->SetZoom(backend->GetZoom() - e.Delta / 500f);
            }
        }

        private unsafe void addLightButton_Click(object sender, EventArgs e)
        {
            backend->AddLight();
        }

        private unsafe void removeLightButton_Click(object sender, EventArgs e)
        {
            backend->RemoveLight();
        }

        private unsafe void autoZoomButton_Click(object sender, EventArgs e)
        {
            backend->AutoZoom();
        }

        private unsafe void autoZoomBox_CheckedChanged(object sender, EventArgs e)
        {
            backend->SetAutoZoom(autoZoomBox.Checked);
        }

        private unsafe void shadowsBox_CheckedChanged(object sender, EventArgs e)
        {
            backend->SetShadows(shadowsBox.Checked);
        }

        private unsafe void batchUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Each tick advances the batch by one step through the backend.
            backend->UpdateBatch();
            previewDisplay.Image = backend->GetOldIcon(); // the batch's mesh load disposed the icon shown before
            // The new old-icon image can differ in size, so the box is re-centred.
            UpdatePreviewSize();
        }

        private unsafe void copyCameraButton_Click(object sender, EventArgs e)
        {
            backend->CopyCamera();
        }

        private unsafe void pasteCameraButton_Click(object sender, EventArgs e)
        {
            backend->PasteCamera();
        }

        private unsafe void borderWidthUpDown_ValueChanged(object sender, EventArgs e)
        {
            // decimal.ToInt32 drops any fraction. The control limits the value to 0..8.
            backend->SetBorderWidth(decimal.ToInt32(borderWidthUpDown.Value));
        }

        private unsafe void backAlphaUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The control limits alpha to 0..255.
            backend->SetBackAlpha(decimal.ToInt32(backAlphaUpDown.Value));
        }

        private void saveLargeImageBox_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void fileView_Enter(object sender, EventArgs e)
        {

        }

        private void MainForm_Enter(object sender, EventArgs e)
        {

        }
	}
}
