namespace TexViewer
{
    using System;
	using System.Drawing;
	using System.Windows.Forms;

	public partial class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)  {
				components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.dialogOpen = new System.Windows.Forms.OpenFileDialog();
            this.dialogSaveAs = new System.Windows.Forms.SaveFileDialog();
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.miFileReload = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.miClose = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.miFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.miFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewAlpha = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.miViewInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miToolsSetFileAssociation = new System.Windows.Forms.ToolStripMenuItem();
            this.installShellExtensionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.miHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolbarMain = new System.Windows.Forms.ToolStrip();
            this.tbOpen = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tbSaveAs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tbcFrame = new System.Windows.Forms.ToolStripComboBox();
            this.tbbAnimate = new System.Windows.Forms.ToolStripButton();
            this.tbcSubImage = new System.Windows.Forms.ToolStripComboBox();
            this.tbcMipMap = new System.Windows.Forms.ToolStripComboBox();
            this.imageTexture = new System.Windows.Forms.PictureBox();
            this.statusbarMain = new System.Windows.Forms.StatusStrip();
            this.labelStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuMain.SuspendLayout();
            this.toolbarMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageTexture)).BeginInit();
            this.statusbarMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // dialogOpen
            // 
            this.dialogOpen.Filter = "Tex Files|*.tex|All Files|*.*";
            this.dialogOpen.Title = "Open Texture...";
            // 
            // dialogSaveAs
            // 
            this.dialogSaveAs.DefaultExt = "psd";
            this.dialogSaveAs.Filter = "Psd|*.psd|Bmp|*.bmp|Jpg|*.jpg|Tga|*.tga|Png|*.png";
            this.dialogSaveAs.Title = "Save As...";
            // 
            // menuMain
            // 
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.miHelp});
            this.menuMain.Location = new System.Drawing.Point(0, 0);
            this.menuMain.Name = "menuMain";
            this.menuMain.Size = new System.Drawing.Size(604, 24);
            this.menuMain.TabIndex = 0;
            this.menuMain.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFileOpen,
            this.miFileReload,
            this.toolStripMenuItem4,
            this.miClose,
            this.toolStripMenuItem1,
            this.miFileSaveAs,
            this.toolStripMenuItem2,
            this.miFileExit});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // miFileOpen
            // 
            this.miFileOpen.Image = ((System.Drawing.Image)(resources.GetObject("miFileOpen.Image")));
            this.miFileOpen.Name = "miFileOpen";
            this.miFileOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.miFileOpen.Size = new System.Drawing.Size(163, 22);
            this.miFileOpen.Text = "Open...";
            this.miFileOpen.Click += new System.EventHandler(this.miFileOpen_Click);
            // 
            // miFileReload
            // 
            this.miFileReload.Name = "miFileReload";
            this.miFileReload.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.miFileReload.Size = new System.Drawing.Size(163, 22);
            this.miFileReload.Text = "Reload";
            this.miFileReload.Click += new System.EventHandler(this.miFileReload_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(160, 6);
            // 
            // miClose
            // 
            this.miClose.Enabled = false;
            this.miClose.Name = "miClose";
            this.miClose.Size = new System.Drawing.Size(163, 22);
            this.miClose.Text = "Close";
            this.miClose.Click += new System.EventHandler(this.miClose_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(160, 6);
            // 
            // miFileSaveAs
            // 
            this.miFileSaveAs.Enabled = false;
            this.miFileSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("miFileSaveAs.Image")));
            this.miFileSaveAs.Name = "miFileSaveAs";
            this.miFileSaveAs.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.miFileSaveAs.Size = new System.Drawing.Size(163, 22);
            this.miFileSaveAs.Text = "Save As...";
            this.miFileSaveAs.Click += new System.EventHandler(this.miFileSaveAs_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(160, 6);
            // 
            // miFileExit
            // 
            this.miFileExit.Name = "miFileExit";
            this.miFileExit.Size = new System.Drawing.Size(163, 22);
            this.miFileExit.Text = "Exit";
            this.miFileExit.Click += new System.EventHandler(this.miFileExit_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miViewAlpha,
            this.toolStripMenuItem3,
            this.miViewInfo});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // miViewAlpha
            // 
            this.miViewAlpha.CheckOnClick = true;
            this.miViewAlpha.Enabled = false;
            this.miViewAlpha.Name = "miViewAlpha";
            this.miViewAlpha.Size = new System.Drawing.Size(105, 22);
            this.miViewAlpha.Text = "Alpha";
            this.miViewAlpha.Click += new System.EventHandler(this.miViewAlpha_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(102, 6);
            // 
            // miViewInfo
            // 
            this.miViewInfo.Enabled = false;
            this.miViewInfo.Name = "miViewInfo";
            this.miViewInfo.Size = new System.Drawing.Size(105, 22);
            this.miViewInfo.Text = "Info";
            this.miViewInfo.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miToolsSetFileAssociation,
            this.installShellExtensionToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // miToolsSetFileAssociation
            // 
            this.miToolsSetFileAssociation.Name = "miToolsSetFileAssociation";
            this.miToolsSetFileAssociation.Size = new System.Drawing.Size(186, 22);
            this.miToolsSetFileAssociation.Text = "Set File Association";
            this.miToolsSetFileAssociation.Click += new System.EventHandler(this.setFileAssociationToolStripMenuItem_Click);
            // 
            // installShellExtensionToolStripMenuItem
            // 
            this.installShellExtensionToolStripMenuItem.Name = "installShellExtensionToolStripMenuItem";
            this.installShellExtensionToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.installShellExtensionToolStripMenuItem.Text = "Install Shell Extension";
            this.installShellExtensionToolStripMenuItem.Visible = false;
            this.installShellExtensionToolStripMenuItem.Click += new System.EventHandler(this.installShellExtensionToolStripMenuItem_Click);
            // 
            // miHelp
            // 
            this.miHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miHelpAbout});
            this.miHelp.Name = "miHelp";
            this.miHelp.Size = new System.Drawing.Size(44, 20);
            this.miHelp.Text = "Help";
            // 
            // miHelpAbout
            // 
            this.miHelpAbout.Name = "miHelpAbout";
            this.miHelpAbout.Size = new System.Drawing.Size(107, 22);
            this.miHelpAbout.Text = "About";
            this.miHelpAbout.Click += new System.EventHandler(this.miHelpAbout_Click);
            // 
            // toolbarMain
            // 
            this.toolbarMain.AllowMerge = false;
            this.toolbarMain.AutoSize = false;
            this.toolbarMain.CanOverflow = false;
            this.toolbarMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbOpen,
            this.toolStripSeparator1,
            this.tbSaveAs,
            this.toolStripSeparator2,
            this.tbcFrame,
            this.tbbAnimate,
            this.tbcSubImage,
            this.tbcMipMap});
            this.toolbarMain.Location = new System.Drawing.Point(0, 24);
            this.toolbarMain.Name = "toolbarMain";
            this.toolbarMain.Size = new System.Drawing.Size(604, 30);
            this.toolbarMain.TabIndex = 1;
            this.toolbarMain.Text = "toolStrip1";
            // 
            // tbOpen
            // 
            this.tbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbOpen.Image = ((System.Drawing.Image)(resources.GetObject("tbOpen.Image")));
            this.tbOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbOpen.Name = "tbOpen";
            this.tbOpen.Size = new System.Drawing.Size(23, 27);
            this.tbOpen.Text = "Open File...";
            this.tbOpen.Click += new System.EventHandler(this.miFileOpen_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 30);
            // 
            // tbSaveAs
            // 
            this.tbSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbSaveAs.Enabled = false;
            this.tbSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("tbSaveAs.Image")));
            this.tbSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbSaveAs.Name = "tbSaveAs";
            this.tbSaveAs.Size = new System.Drawing.Size(23, 27);
            this.tbSaveAs.Text = "Save As...";
            this.tbSaveAs.Click += new System.EventHandler(this.miFileSaveAs_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 30);
            this.toolStripSeparator2.Visible = false;
            // 
            // tbcFrame
            // 
            this.tbcFrame.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tbcFrame.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.tbcFrame.Name = "tbcFrame";
            this.tbcFrame.Size = new System.Drawing.Size(121, 30);
            this.tbcFrame.Visible = false;
            this.tbcFrame.SelectedIndexChanged += new System.EventHandler(this.tbcFrame_SelectedIndexChanged);
            // 
            // tbbAnimate
            // 
            this.tbbAnimate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbbAnimate.Enabled = false;
            this.tbbAnimate.Image = ((System.Drawing.Image)(resources.GetObject("tbbAnimate.Image")));
            this.tbbAnimate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbbAnimate.Name = "tbbAnimate";
            this.tbbAnimate.Size = new System.Drawing.Size(23, 27);
            this.tbbAnimate.Text = "toolStripButton1";
            this.tbbAnimate.Visible = false;
            // 
            // tbcSubImage
            // 
            this.tbcSubImage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tbcSubImage.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.tbcSubImage.Items.AddRange(new object[] {
            "+X",
            "-X",
            "+Y",
            "-Y",
            "+Z",
            "-Z"});
            this.tbcSubImage.Name = "tbcSubImage";
            this.tbcSubImage.Size = new System.Drawing.Size(121, 30);
            this.tbcSubImage.ToolTipText = "Sub Image";
            this.tbcSubImage.Visible = false;
            this.tbcSubImage.SelectedIndexChanged += new System.EventHandler(this.tbcSubImage_SelectedIndexChanged);
            // 
            // tbcMipMap
            // 
            this.tbcMipMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tbcMipMap.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.tbcMipMap.Name = "tbcMipMap";
            this.tbcMipMap.Size = new System.Drawing.Size(121, 30);
            this.tbcMipMap.ToolTipText = "Mipmap Level";
            this.tbcMipMap.Visible = false;
            this.tbcMipMap.SelectedIndexChanged += new System.EventHandler(this.tbComboMipMap_SelectedIndexChanged);
            // 
            // imageTexture
            // 
            this.imageTexture.Location = new System.Drawing.Point(0, 52);
            this.imageTexture.Name = "imageTexture";
            this.imageTexture.Size = new System.Drawing.Size(202, 185);
            this.imageTexture.TabIndex = 5;
            this.imageTexture.TabStop = false;
            // 
            // statusbarMain
            // 
            this.statusbarMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelStatus});
            this.statusbarMain.Location = new System.Drawing.Point(0, 358);
            this.statusbarMain.Name = "statusbarMain";
            this.statusbarMain.Size = new System.Drawing.Size(604, 22);
            this.statusbarMain.TabIndex = 6;
            this.statusbarMain.Text = "barStatus";
            // 
            // labelStatus
            // 
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(65, 17);
            this.labelStatus.Text = "No Texture";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 380);
            this.Controls.Add(this.statusbarMain);
            this.Controls.Add(this.imageTexture);
            this.Controls.Add(this.toolbarMain);
            this.Controls.Add(this.menuMain);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuMain;
            this.MinimumSize = new System.Drawing.Size(256, 256);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Texture Viewer";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Resize += new System.EventHandler(this.FormMain_Resize);
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
            this.toolbarMain.ResumeLayout(false);
            this.toolbarMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageTexture)).EndInit();
            this.statusbarMain.ResumeLayout(false);
            this.statusbarMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private OpenFileDialog dialogOpen;
        private SaveFileDialog dialogSaveAs;
        private MenuStrip menuMain;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem miFileOpen;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem miFileSaveAs;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem miFileExit;
        private ToolStrip toolbarMain;
        private ToolStripButton tbOpen;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tbSaveAs;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripComboBox tbcSubImage;
        private ToolStripComboBox tbcMipMap;
        private ToolStripMenuItem miHelp;
        private ToolStripMenuItem miHelpAbout;
        private ToolStripMenuItem miClose;
        private PictureBox imageTexture;
        private StatusStrip statusbarMain;
        private ToolStripStatusLabel labelStatus;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem miViewAlpha;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem miViewInfo;
        private ToolStripButton tbbAnimate;
        private ToolStripComboBox tbcFrame;
        private ToolStripMenuItem miFileReload;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem miToolsSetFileAssociation;
        private ToolStripMenuItem installShellExtensionToolStripMenuItem;
    }
}
