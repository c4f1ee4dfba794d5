using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BrightIdeasSoftware;

namespace QuestEditor
{
	partial class FormMain
	{
        static string historyPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/my games/grim dawn/questeditor.history";
        static string configPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/my games/grim dawn/questeditor.config";
        static string dictionaryPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/my games/grim dawn/conversationeditor.dictionary";
		
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private IContainer components;

        private string resourcePath = "";

        private Utility.SpellChecker spellChecker = new Utility.SpellChecker();

        private Utility.History history = new Utility.History(10);
        private Utility.UndoList<UndoState> undoList = new Utility.UndoList<UndoState>();
        private Common.ColorManager colorManager = new Common.ColorManager();

        private StatusStrip statusStrip;
        private ToolStripStatusLabel labelStatus;
        private MenuStrip menuStrip;
        private ToolStripMenuItem miFile;
        private ToolStripMenuItem miFileNew;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem miFileQuestWizard;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem miFileOpen;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem miFileSave;
        private ToolStripMenuItem miFileSaveAs;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem miFileClose;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem miFileExit;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem miEditUndo;
        private ToolStripMenuItem miEditRedo;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripMenuItem miEditCut;
        private ToolStripMenuItem miEditCopy;
        private ToolStripMenuItem miEditPaste;
        private ToolStripMenuItem miHelp;
        private ToolStripMenuItem miHelpAbout;
        private ToolStrip toolStrip;
        private ToolStripButton tbNew;
        private ToolStripButton tbOpen;
        private ToolStripButton toolStripButton3;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton tbSave;
        private ToolStripButton tbSaveAs;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton tbUndo;
        private ToolStripButton tbRedo;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton tbMoveUp;
        private ToolStripButton tbMoveDown;
        private ToolStripButton tbAdd;
        private ToolStripButton tbDeleteSelected;
        private ToolStripSeparator toolStripSeparator4;

        private TreeListView treeQuest;
        private OLVColumn columnDescription;
        private ToolStripMenuItem miTools;
        private ToolStripMenuItem miToolsLocalizationManager;
        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;

        private ToolStripMenuItem miQuest;
        private ToolStripMenuItem miQuestAddTask;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripMenuItem miQuestDeleteSelected;
        private SplitContainer splitContainer1;
        private ImageList imageList;
        private ToolStripSeparator toolStripMenuItem9;
        private ToolStripMenuItem miQuestAdd;
        private ToolStripButton tbAddTask;
        private ToolStripSeparator toolStripMenuItem10;
        private ToolStripMenuItem miQuestMoveUp;
        private ToolStripMenuItem miQuestMoveDown;
        private ContextMenuStrip menuNode;
        private ToolStripMenuItem cmiNodeAdd;
        private ToolStripSeparator toolStripMenuItem11;
        private ToolStripSeparator toolStripMenuItem12;
        private ToolStripMenuItem cmiNodeMoveUp;
        private ToolStripMenuItem cmiNodeMoveDown;
        private ToolStripMenuItem cmiBlockerTask;
        private ToolStripMenuItem cmiDontPropagate;
        private ToolStripMenuItem cmiNodeDelete;
        private OLVColumn columnAction;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private RichTextBox boxText;
        private TabPage tabPage3;
        private RichTextBox boxScriptFunction;
        private ComboBox comboScriptFunction;
        private ToolStripMenuItem miToolsSetWorkingDirectory;
        private ToolStripSeparator toolStripMenuItem13;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem miToolsCustomDictionary;
        private ToolStripMenuItem miFileOpenRecent;
        private FolderBrowserDialog dialogResourcePath;
        private ContextMenuStrip menuAction;
        private ToolStripMenuItem cmiActionEdit;
        private ToolStripMenuItem cmiActionRemove;
        private ToolStripSeparator toolStripMenuItem19;
        private ToolStripMenuItem cmiActionClear;
        private OLVColumn columnCondition;
        private ContextMenuStrip menuTest;
        private ToolStripMenuItem cmiTestEdit;
        private ToolStripMenuItem cmiTestRemove;
        private ToolStripSeparator toolStripMenuItem14;
        private ToolStripMenuItem cmiTestClearAll;
        private ToolStripSeparator toolStripMenuItem15;
        private ToolStripMenuItem cmiTestSetOperator;
        private ToolStripMenuItem cmiTestSetOperatorAnd;
        private ToolStripMenuItem cmiTestSetOperatorOr;
        private ToolStripSeparator toolStripMenuItem16;
        private ToolStripMenuItem miToolsSetFileAssociation;
        private ToolTip toolTip;
        private ToolStripMenuItem miView;
        private ToolStripMenuItem miViewHints;
        private ToolStripSeparator toolStripMenuItem17;
        private ToolStripMenuItem miQuestRegenerateIDs;
        private ToolStripMenuItem cmiPrimaryQuest;
        private ToolStripMenuItem cmiSecondaryQuest;
        private ToolStripMenuItem cmiRepeatable;
        private ToolStripSeparator cmiQuestFlagsSeparator;
        private ToolStripMenuItem miOptions;
        private ToolStripMenuItem miOptionsCheckSpelling;
        private ToolStripSeparator cmiCopyIdSep;
        private ToolStripMenuItem cmiCopyId;
        private ToolStripComboBox tbMod;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.labelStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.miFile = new System.Windows.Forms.ToolStripMenuItem();
			this.miFileNew = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.miFileQuestWizard = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.miFileOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.miFileOpenRecent = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.miFileSave = new System.Windows.Forms.ToolStripMenuItem();
			this.miFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miFileClose = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.miFileExit = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditUndo = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditRedo = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
			this.miEditCut = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.miView = new System.Windows.Forms.ToolStripMenuItem();
			this.miViewHints = new System.Windows.Forms.ToolStripMenuItem();
			this.miQuest = new System.Windows.Forms.ToolStripMenuItem();
			this.miQuestAddTask = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
			this.miQuestAdd = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
			this.miQuestDeleteSelected = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
			this.miQuestMoveUp = new System.Windows.Forms.ToolStripMenuItem();
			this.miQuestMoveDown = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem17 = new System.Windows.Forms.ToolStripSeparator();
			this.miQuestRegenerateIDs = new System.Windows.Forms.ToolStripMenuItem();
			this.miOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.miOptionsCheckSpelling = new System.Windows.Forms.ToolStripMenuItem();
			this.miTools = new System.Windows.Forms.ToolStripMenuItem();
			this.miToolsSetWorkingDirectory = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripSeparator();
			this.miToolsLocalizationManager = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
			this.miToolsCustomDictionary = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem16 = new System.Windows.Forms.ToolStripSeparator();
			this.miToolsSetFileAssociation = new System.Windows.Forms.ToolStripMenuItem();
			this.miHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.miHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.tbNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tbOpen = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tbSave = new System.Windows.Forms.ToolStripButton();
			this.tbSaveAs = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tbUndo = new System.Windows.Forms.ToolStripButton();
			this.tbRedo = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.tbAddTask = new System.Windows.Forms.ToolStripButton();
			this.tbAdd = new System.Windows.Forms.ToolStripButton();
			this.tbDeleteSelected = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.tbMoveUp = new System.Windows.Forms.ToolStripButton();
			this.tbMoveDown = new System.Windows.Forms.ToolStripButton();
			this.treeQuest = new BrightIdeasSoftware.TreeListView();
			this.columnDescription = new BrightIdeasSoftware.OLVColumn();
			this.columnCondition = new BrightIdeasSoftware.OLVColumn();
			this.columnAction = new BrightIdeasSoftware.OLVColumn();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.saveDialog = new System.Windows.Forms.SaveFileDialog();
			this.openDialog = new System.Windows.Forms.OpenFileDialog();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.boxText = new System.Windows.Forms.RichTextBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.boxScriptFunction = new System.Windows.Forms.RichTextBox();
			this.comboScriptFunction = new System.Windows.Forms.ComboBox();
			this.menuNode = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmiPrimaryQuest = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiSecondaryQuest = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiRepeatable = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiQuestFlagsSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.cmiNodeAdd = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
			this.cmiNodeDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
			this.cmiNodeMoveUp = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiNodeMoveDown = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiBlockerTask = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiDontPropagate = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiCopyIdSep = new System.Windows.Forms.ToolStripSeparator();
			this.cmiCopyId = new System.Windows.Forms.ToolStripMenuItem();
			this.dialogResourcePath = new System.Windows.Forms.FolderBrowserDialog();
			this.menuAction = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmiActionEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiActionRemove = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem19 = new System.Windows.Forms.ToolStripSeparator();
			this.cmiActionClear = new System.Windows.Forms.ToolStripMenuItem();
			this.menuTest = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmiTestEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiTestRemove = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem14 = new System.Windows.Forms.ToolStripSeparator();
			this.cmiTestClearAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem15 = new System.Windows.Forms.ToolStripSeparator();
			this.cmiTestSetOperator = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiTestSetOperatorAnd = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiTestSetOperatorOr = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tbMod = new System.Windows.Forms.ToolStripComboBox();
			this.statusStrip.SuspendLayout();
			this.menuStrip.SuspendLayout();
			this.toolStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeQuest)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.menuNode.SuspendLayout();
			this.menuAction.SuspendLayout();
			this.menuTest.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelStatus});
			this.statusStrip.Location = new System.Drawing.Point(0, 598);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(857, 22);
			this.statusStrip.TabIndex = 0;
			this.statusStrip.Text = "statusStrip1";
			// 
			// labelStatus
			// 
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(0, 17);
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFile,
            this.editToolStripMenuItem,
            this.miView,
            this.miQuest,
            this.miOptions,
            this.miTools,
            this.miHelp});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.Size = new System.Drawing.Size(857, 24);
			this.menuStrip.TabIndex = 1;
			this.menuStrip.Text = "menuStrip1";
			// 
			// miFile
			// 
			this.miFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFileNew,
            this.toolStripMenuItem3,
            this.miFileQuestWizard,
            this.toolStripMenuItem4,
            this.miFileOpen,
            this.miFileOpenRecent,
            this.toolStripMenuItem5,
            this.miFileSave,
            this.miFileSaveAs,
            this.toolStripMenuItem1,
            this.miFileClose,
            this.toolStripMenuItem2,
            this.miFileExit});
			this.miFile.Name = "miFile";
			this.miFile.Size = new System.Drawing.Size(37, 20);
			this.miFile.Text = "File";
			// 
			// miFileNew
			// 
			this.miFileNew.Image = ((System.Drawing.Image)(resources.GetObject("miFileNew.Image")));
			this.miFileNew.Name = "miFileNew";
			this.miFileNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
			this.miFileNew.Size = new System.Drawing.Size(189, 22);
			this.miFileNew.Text = "New";
			this.miFileNew.Click += new System.EventHandler(this.miFileNew_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(186, 6);
			// 
			// miFileQuestWizard
			// 
			this.miFileQuestWizard.Enabled = false;
			this.miFileQuestWizard.Image = ((System.Drawing.Image)(resources.GetObject("miFileQuestWizard.Image")));
			this.miFileQuestWizard.Name = "miFileQuestWizard";
			this.miFileQuestWizard.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
			this.miFileQuestWizard.Size = new System.Drawing.Size(189, 22);
			this.miFileQuestWizard.Text = "Quest Wizard";
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(186, 6);
			// 
			// miFileOpen
			// 
			this.miFileOpen.Image = ((System.Drawing.Image)(resources.GetObject("miFileOpen.Image")));
			this.miFileOpen.Name = "miFileOpen";
			this.miFileOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
			this.miFileOpen.Size = new System.Drawing.Size(189, 22);
			this.miFileOpen.Text = "Open...";
			this.miFileOpen.Click += new System.EventHandler(this.miFileOpen_Click);
			// 
			// miFileOpenRecent
			// 
			this.miFileOpenRecent.Enabled = false;
			this.miFileOpenRecent.Name = "miFileOpenRecent";
			this.miFileOpenRecent.Size = new System.Drawing.Size(189, 22);
			this.miFileOpenRecent.Text = "Open Recent";
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			this.toolStripMenuItem5.Size = new System.Drawing.Size(186, 6);
			// 
			// miFileSave
			// 
			this.miFileSave.Enabled = false;
			this.miFileSave.Image = ((System.Drawing.Image)(resources.GetObject("miFileSave.Image")));
			this.miFileSave.Name = "miFileSave";
			this.miFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.miFileSave.Size = new System.Drawing.Size(189, 22);
			this.miFileSave.Text = "Save";
			this.miFileSave.Click += new System.EventHandler(this.miFileSave_Click);
			// 
			// miFileSaveAs
			// 
			this.miFileSaveAs.Enabled = false;
			this.miFileSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("miFileSaveAs.Image")));
			this.miFileSaveAs.Name = "miFileSaveAs";
			this.miFileSaveAs.Size = new System.Drawing.Size(189, 22);
			this.miFileSaveAs.Text = "Save As...";
			this.miFileSaveAs.Click += new System.EventHandler(this.miFileSaveAs_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(186, 6);
			// 
			// miFileClose
			// 
			this.miFileClose.Enabled = false;
			this.miFileClose.Name = "miFileClose";
			this.miFileClose.Size = new System.Drawing.Size(189, 22);
			this.miFileClose.Text = "Close";
			this.miFileClose.Click += new System.EventHandler(this.miFileClose_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(186, 6);
			// 
			// miFileExit
			// 
			this.miFileExit.Name = "miFileExit";
			this.miFileExit.Size = new System.Drawing.Size(189, 22);
			this.miFileExit.Text = "Exit";
			this.miFileExit.Click += new System.EventHandler(this.miFileExit_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miEditUndo,
            this.miEditRedo,
            this.toolStripMenuItem7,
            this.miEditCut,
            this.miEditCopy,
            this.miEditPaste});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.editToolStripMenuItem.Text = "Edit";
			// 
			// miEditUndo
			// 
			this.miEditUndo.Enabled = false;
			this.miEditUndo.Image = ((System.Drawing.Image)(resources.GetObject("miEditUndo.Image")));
			this.miEditUndo.Name = "miEditUndo";
			this.miEditUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
			this.miEditUndo.Size = new System.Drawing.Size(144, 22);
			this.miEditUndo.Text = "Undo";
			// 
			// miEditRedo
			// 
			this.miEditRedo.Enabled = false;
			this.miEditRedo.Image = ((System.Drawing.Image)(resources.GetObject("miEditRedo.Image")));
			this.miEditRedo.Name = "miEditRedo";
			this.miEditRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
			this.miEditRedo.Size = new System.Drawing.Size(144, 22);
			this.miEditRedo.Text = "Redo";
			// 
			// toolStripMenuItem7
			// 
			this.toolStripMenuItem7.Name = "toolStripMenuItem7";
			this.toolStripMenuItem7.Size = new System.Drawing.Size(141, 6);
			// 
			// miEditCut
			// 
			this.miEditCut.Enabled = false;
			this.miEditCut.Image = ((System.Drawing.Image)(resources.GetObject("miEditCut.Image")));
			this.miEditCut.Name = "miEditCut";
			this.miEditCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.miEditCut.Size = new System.Drawing.Size(144, 22);
			this.miEditCut.Text = "Cut";
			this.miEditCut.Click += new System.EventHandler(this.miEditCut_Click);
			// 
			// miEditCopy
			// 
			this.miEditCopy.Enabled = false;
			this.miEditCopy.Image = ((System.Drawing.Image)(resources.GetObject("miEditCopy.Image")));
			this.miEditCopy.Name = "miEditCopy";
			this.miEditCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.miEditCopy.Size = new System.Drawing.Size(144, 22);
			this.miEditCopy.Text = "Copy";
			this.miEditCopy.Click += new System.EventHandler(this.miEditCopy_Click);
			// 
			// miEditPaste
			// 
			this.miEditPaste.Enabled = false;
			this.miEditPaste.Image = ((System.Drawing.Image)(resources.GetObject("miEditPaste.Image")));
			this.miEditPaste.Name = "miEditPaste";
			this.miEditPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			this.miEditPaste.Size = new System.Drawing.Size(144, 22);
			this.miEditPaste.Text = "Paste";
			this.miEditPaste.Click += new System.EventHandler(this.miEditPaste_Click);
			// 
			// miView
			// 
			this.miView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miViewHints});
			this.miView.Name = "miView";
			this.miView.Size = new System.Drawing.Size(44, 20);
			this.miView.Text = "View";
			// 
			// miViewHints
			// 
			this.miViewHints.Name = "miViewHints";
			this.miViewHints.Size = new System.Drawing.Size(102, 22);
			this.miViewHints.Text = "Hints";
			this.miViewHints.Click += new System.EventHandler(this.miViewHints_Click);
			// 
			// miQuest
			// 
			this.miQuest.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miQuestAddTask,
            this.toolStripMenuItem9,
            this.miQuestAdd,
            this.toolStripMenuItem8,
            this.miQuestDeleteSelected,
            this.toolStripMenuItem10,
            this.miQuestMoveUp,
            this.miQuestMoveDown,
            this.toolStripMenuItem17,
            this.miQuestRegenerateIDs});
			this.miQuest.Name = "miQuest";
			this.miQuest.Size = new System.Drawing.Size(50, 20);
			this.miQuest.Text = "Quest";
			// 
			// miQuestAddTask
			// 
			this.miQuestAddTask.Enabled = false;
			this.miQuestAddTask.Name = "miQuestAddTask";
			this.miQuestAddTask.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
			this.miQuestAddTask.Size = new System.Drawing.Size(196, 22);
			this.miQuestAddTask.Text = "Add Task";
			this.miQuestAddTask.Click += new System.EventHandler(this.miQuestAddTask_Click);
			// 
			// toolStripMenuItem9
			// 
			this.toolStripMenuItem9.Name = "toolStripMenuItem9";
			this.toolStripMenuItem9.Size = new System.Drawing.Size(193, 6);
			// 
			// miQuestAdd
			// 
			this.miQuestAdd.Enabled = false;
			this.miQuestAdd.Name = "miQuestAdd";
			this.miQuestAdd.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
			this.miQuestAdd.Size = new System.Drawing.Size(196, 22);
			this.miQuestAdd.Text = "Add";
			this.miQuestAdd.Click += new System.EventHandler(this.miQuestAdd_Click);
			// 
			// toolStripMenuItem8
			// 
			this.toolStripMenuItem8.Name = "toolStripMenuItem8";
			this.toolStripMenuItem8.Size = new System.Drawing.Size(193, 6);
			// 
			// miQuestDeleteSelected
			// 
			this.miQuestDeleteSelected.Enabled = false;
			this.miQuestDeleteSelected.Name = "miQuestDeleteSelected";
			this.miQuestDeleteSelected.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
			this.miQuestDeleteSelected.Size = new System.Drawing.Size(196, 22);
			this.miQuestDeleteSelected.Text = "Delete Selected";
			this.miQuestDeleteSelected.Click += new System.EventHandler(this.miQuestDeleteSelected_Click);
			// 
			// toolStripMenuItem10
			// 
			this.toolStripMenuItem10.Name = "toolStripMenuItem10";
			this.toolStripMenuItem10.Size = new System.Drawing.Size(193, 6);
			// 
			// miQuestMoveUp
			// 
			this.miQuestMoveUp.Enabled = false;
			this.miQuestMoveUp.Name = "miQuestMoveUp";
			this.miQuestMoveUp.Size = new System.Drawing.Size(196, 22);
			this.miQuestMoveUp.Text = "Move Up";
			this.miQuestMoveUp.Click += new System.EventHandler(this.miQuestMoveUp_Click);
			// 
			// miQuestMoveDown
			// 
			this.miQuestMoveDown.Enabled = false;
			this.miQuestMoveDown.Name = "miQuestMoveDown";
			this.miQuestMoveDown.Size = new System.Drawing.Size(196, 22);
			this.miQuestMoveDown.Text = "Move Down";
			this.miQuestMoveDown.Click += new System.EventHandler(this.miQuestMoveDown_Click);
			// 
			// toolStripMenuItem17
			// 
			this.toolStripMenuItem17.Name = "toolStripMenuItem17";
			this.toolStripMenuItem17.Size = new System.Drawing.Size(193, 6);
			// 
			// miQuestRegenerateIDs
			// 
			this.miQuestRegenerateIDs.Enabled = false;
			this.miQuestRegenerateIDs.Name = "miQuestRegenerateIDs";
			this.miQuestRegenerateIDs.Size = new System.Drawing.Size(196, 22);
			this.miQuestRegenerateIDs.Text = "Regenerate Quest ID";
			this.miQuestRegenerateIDs.Click += new System.EventHandler(this.miQuestRegenerateIDs_Click);
			// 
			// miOptions
			// 
			this.miOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miOptionsCheckSpelling});
			this.miOptions.Name = "miOptions";
			this.miOptions.Size = new System.Drawing.Size(61, 20);
			this.miOptions.Text = "Options";
			// 
			// miOptionsCheckSpelling
			// 
			this.miOptionsCheckSpelling.Checked = true;
			this.miOptionsCheckSpelling.CheckOnClick = true;
			this.miOptionsCheckSpelling.CheckState = System.Windows.Forms.CheckState.Checked;
			this.miOptionsCheckSpelling.Name = "miOptionsCheckSpelling";
			this.miOptionsCheckSpelling.Size = new System.Drawing.Size(152, 22);
			this.miOptionsCheckSpelling.Text = "Check Spelling";
			this.miOptionsCheckSpelling.CheckedChanged += new System.EventHandler(this.miOptionsCheckSpelling_CheckedChanged);
			// 
			// miTools
			// 
			this.miTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miToolsSetWorkingDirectory,
            this.toolStripMenuItem13,
            this.miToolsLocalizationManager,
            this.toolStripMenuItem6,
            this.miToolsCustomDictionary,
            this.toolStripMenuItem16,
            this.miToolsSetFileAssociation});
			this.miTools.Name = "miTools";
			this.miTools.Size = new System.Drawing.Size(48, 20);
			this.miTools.Text = "Tools";
			// 
			// miToolsSetWorkingDirectory
			// 
			this.miToolsSetWorkingDirectory.Name = "miToolsSetWorkingDirectory";
			this.miToolsSetWorkingDirectory.Size = new System.Drawing.Size(187, 22);
			this.miToolsSetWorkingDirectory.Text = "Set Build Directory...";
			this.miToolsSetWorkingDirectory.Click += new System.EventHandler(this.miToolsSetWorkingDirectory_Click);
			// 
			// toolStripMenuItem13
			// 
			this.toolStripMenuItem13.Name = "toolStripMenuItem13";
			this.toolStripMenuItem13.Size = new System.Drawing.Size(184, 6);
			// 
			// miToolsLocalizationManager
			// 
			this.miToolsLocalizationManager.Enabled = false;
			this.miToolsLocalizationManager.Name = "miToolsLocalizationManager";
			this.miToolsLocalizationManager.Size = new System.Drawing.Size(187, 22);
			this.miToolsLocalizationManager.Text = "Localization Manager";
			this.miToolsLocalizationManager.Click += new System.EventHandler(this.miToolsLocalizationManager_Click);
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			this.toolStripMenuItem6.Size = new System.Drawing.Size(184, 6);
			// 
			// miToolsCustomDictionary
			// 
			this.miToolsCustomDictionary.Name = "miToolsCustomDictionary";
			this.miToolsCustomDictionary.Size = new System.Drawing.Size(187, 22);
			this.miToolsCustomDictionary.Text = "Custom Dictionary";
			this.miToolsCustomDictionary.Click += new System.EventHandler(this.miToolsCustomDictionary_Click);
			// 
			// toolStripMenuItem16
			// 
			this.toolStripMenuItem16.Name = "toolStripMenuItem16";
			this.toolStripMenuItem16.Size = new System.Drawing.Size(184, 6);
			// 
			// miToolsSetFileAssociation
			// 
			this.miToolsSetFileAssociation.Name = "miToolsSetFileAssociation";
			this.miToolsSetFileAssociation.Size = new System.Drawing.Size(187, 22);
			this.miToolsSetFileAssociation.Text = "Set File Association";
			this.miToolsSetFileAssociation.Click += new System.EventHandler(this.miToolsSetFileAssociation_Click);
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
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbNew,
            this.toolStripSeparator6,
            this.toolStripButton3,
            this.toolStripSeparator2,
            this.tbOpen,
            this.toolStripSeparator1,
            this.tbSave,
            this.tbSaveAs,
            this.toolStripSeparator3,
            this.tbUndo,
            this.tbRedo,
            this.toolStripSeparator5,
            this.tbAddTask,
            this.tbAdd,
            this.tbDeleteSelected,
            this.toolStripSeparator4,
            this.tbMoveUp,
            this.tbMoveDown,
            this.tbMod});
			this.toolStrip.Location = new System.Drawing.Point(0, 24);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(857, 25);
			this.toolStrip.TabIndex = 2;
			// 
			// tbNew
			// 
			this.tbNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbNew.Image = ((System.Drawing.Image)(resources.GetObject("tbNew.Image")));
			this.tbNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbNew.Name = "tbNew";
			this.tbNew.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tbNew.Size = new System.Drawing.Size(23, 22);
			this.tbNew.Text = "New";
			this.tbNew.Click += new System.EventHandler(this.miFileNew_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton3.Enabled = false;
			this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
			this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.toolStripButton3.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton3.Text = "Quest Wizard";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// tbOpen
			// 
			this.tbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbOpen.Image = ((System.Drawing.Image)(resources.GetObject("tbOpen.Image")));
			this.tbOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbOpen.Name = "tbOpen";
			this.tbOpen.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tbOpen.Size = new System.Drawing.Size(23, 22);
			this.tbOpen.Text = "Open...";
			this.tbOpen.Click += new System.EventHandler(this.miFileOpen_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// tbSave
			// 
			this.tbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbSave.Enabled = false;
			this.tbSave.Image = ((System.Drawing.Image)(resources.GetObject("tbSave.Image")));
			this.tbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbSave.Name = "tbSave";
			this.tbSave.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tbSave.Size = new System.Drawing.Size(23, 22);
			this.tbSave.Text = "Save";
			this.tbSave.Click += new System.EventHandler(this.miFileSave_Click);
			// 
			// tbSaveAs
			// 
			this.tbSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbSaveAs.Enabled = false;
			this.tbSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("tbSaveAs.Image")));
			this.tbSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbSaveAs.Name = "tbSaveAs";
			this.tbSaveAs.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tbSaveAs.Size = new System.Drawing.Size(23, 22);
			this.tbSaveAs.Text = "Save As...";
			this.tbSaveAs.Click += new System.EventHandler(this.miFileSaveAs_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// tbUndo
			// 
			this.tbUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbUndo.Enabled = false;
			this.tbUndo.Image = ((System.Drawing.Image)(resources.GetObject("tbUndo.Image")));
			this.tbUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbUndo.Name = "tbUndo";
			this.tbUndo.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tbUndo.Size = new System.Drawing.Size(23, 22);
			this.tbUndo.Text = "Undo";
			// 
			// tbRedo
			// 
			this.tbRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbRedo.Enabled = false;
			this.tbRedo.Image = ((System.Drawing.Image)(resources.GetObject("tbRedo.Image")));
			this.tbRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbRedo.Name = "tbRedo";
			this.tbRedo.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tbRedo.Size = new System.Drawing.Size(23, 22);
			this.tbRedo.Text = "Redo";
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
			// 
			// tbAddTask
			// 
			this.tbAddTask.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbAddTask.Enabled = false;
			this.tbAddTask.Image = ((System.Drawing.Image)(resources.GetObject("tbAddTask.Image")));
			this.tbAddTask.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbAddTask.Name = "tbAddTask";
			this.tbAddTask.Size = new System.Drawing.Size(23, 22);
			this.tbAddTask.Text = "Add Task";
			this.tbAddTask.Click += new System.EventHandler(this.miQuestAddTask_Click);
			// 
			// tbAdd
			// 
			this.tbAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbAdd.Enabled = false;
			this.tbAdd.Image = ((System.Drawing.Image)(resources.GetObject("tbAdd.Image")));
			this.tbAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbAdd.Name = "tbAdd";
			this.tbAdd.Size = new System.Drawing.Size(23, 22);
			this.tbAdd.Text = "Add";
			this.tbAdd.Click += new System.EventHandler(this.miQuestAdd_Click);
			// 
			// tbDeleteSelected
			// 
			this.tbDeleteSelected.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbDeleteSelected.Enabled = false;
			this.tbDeleteSelected.Image = ((System.Drawing.Image)(resources.GetObject("tbDeleteSelected.Image")));
			this.tbDeleteSelected.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbDeleteSelected.Name = "tbDeleteSelected";
			this.tbDeleteSelected.Size = new System.Drawing.Size(23, 22);
			this.tbDeleteSelected.Text = "Delete Selected";
			this.tbDeleteSelected.Click += new System.EventHandler(this.miQuestDeleteSelected_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// tbMoveUp
			// 
			this.tbMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbMoveUp.Enabled = false;
			this.tbMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("tbMoveUp.Image")));
			this.tbMoveUp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbMoveUp.Name = "tbMoveUp";
			this.tbMoveUp.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tbMoveUp.Size = new System.Drawing.Size(23, 22);
			this.tbMoveUp.Text = "Move Up";
			this.tbMoveUp.Click += new System.EventHandler(this.miQuestMoveUp_Click);
			// 
			// tbMoveDown
			// 
			this.tbMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tbMoveDown.Enabled = false;
			this.tbMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("tbMoveDown.Image")));
			this.tbMoveDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tbMoveDown.Name = "tbMoveDown";
			this.tbMoveDown.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tbMoveDown.Size = new System.Drawing.Size(23, 22);
			this.tbMoveDown.Text = "Move Down";
			this.tbMoveDown.Click += new System.EventHandler(this.miQuestMoveDown_Click);
			// 
			// treeQuest
			// 
			this.treeQuest.AlternateRowBackColor = System.Drawing.SystemColors.ButtonFace;
			this.treeQuest.CellEditActivation = BrightIdeasSoftware.ObjectListView.CellEditActivateMode.SingleClick;
			this.treeQuest.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnDescription,
            this.columnCondition,
            this.columnAction});
			this.treeQuest.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeQuest.Enabled = false;
			this.treeQuest.FullRowSelect = true;
			this.treeQuest.GridLines = true;
			this.treeQuest.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.treeQuest.HideSelection = false;
			this.treeQuest.IsSearchOnSortColumn = false;
			this.treeQuest.IsSimpleDragSource = true;
			this.treeQuest.IsSimpleDropSink = true;
			this.treeQuest.LabelWrap = false;
			this.treeQuest.Location = new System.Drawing.Point(0, 0);
			this.treeQuest.MultiSelect = false;
			this.treeQuest.Name = "treeQuest";
			this.treeQuest.OwnerDraw = true;
			this.treeQuest.ShowGroups = false;
			this.treeQuest.ShowItemToolTips = true;
			this.treeQuest.Size = new System.Drawing.Size(857, 313);
			this.treeQuest.SmallImageList = this.imageList;
			this.treeQuest.StateImageList = this.imageList;
			this.treeQuest.TabIndex = 3;
			this.treeQuest.UseAlternatingBackColors = true;
			this.treeQuest.UseCellFormatEvents = true;
			this.treeQuest.UseCompatibleStateImageBehavior = false;
			this.treeQuest.UseTranslucentSelection = true;
			this.treeQuest.View = System.Windows.Forms.View.Details;
			this.treeQuest.VirtualMode = true;
			this.treeQuest.BeforeSorting += new System.EventHandler<BrightIdeasSoftware.BeforeSortingEventArgs>(this.treeQuest_BeforeSorting);
			this.treeQuest.CellEditFinishing += new BrightIdeasSoftware.CellEditEventHandler(this.treeQuest_CellEditFinishing);
			this.treeQuest.CellEditStarting += new BrightIdeasSoftware.CellEditEventHandler(this.treeQuest_CellEditStarting);
			this.treeQuest.CellRightClick += new System.EventHandler<BrightIdeasSoftware.CellRightClickEventArgs>(this.treeQuest_CellRightClick);
			this.treeQuest.CellToolTipShowing += new System.EventHandler<BrightIdeasSoftware.ToolTipShowingEventArgs>(this.treeQuest_CellToolTipShowing);
			this.treeQuest.FormatRow += new System.EventHandler<BrightIdeasSoftware.FormatRowEventArgs>(this.treeQuest_FormatRow);
			this.treeQuest.SelectedIndexChanged += new System.EventHandler(this.treeQuest_SelectedIndexChanged);
			this.treeQuest.DoubleClick += new System.EventHandler(this.treeQuest_DoubleClick);
			this.treeQuest.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeQuest_KeyDown);
			// 
			// columnDescription
			// 
			this.columnDescription.Text = "";
			this.columnDescription.Width = 175;
			// 
			// columnCondition
			// 
			this.columnCondition.Text = "Condition";
			this.columnCondition.Width = 150;
			// 
			// columnAction
			// 
			this.columnAction.Text = "Action";
			this.columnAction.Width = 150;
			// 
			// imageList
			// 
			this.imageList.Images.AddStrip(((System.Drawing.Image)(resources.GetObject("imageList.Strip")))); // one 128x16 strip of the 8 images: Mono can't produce an ImageListStreamer
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "quest.ico");
			this.imageList.Images.SetKeyName(1, "task.png");
			this.imageList.Images.SetKeyName(2, "accessories-text-editor.png");
			this.imageList.Images.SetKeyName(3, "objectivecontainer.png");
			this.imageList.Images.SetKeyName(4, "actioncontainer.png");
			this.imageList.Images.SetKeyName(5, "condition2.ico");
			this.imageList.Images.SetKeyName(6, "action2.ico");
			this.imageList.Images.SetKeyName(7, "group.png");
			// 
			// saveDialog
			// 
			this.saveDialog.DefaultExt = "qst";
			this.saveDialog.Filter = "Quest Files|*.qst|All Files|*.*";
			this.saveDialog.Title = "Save Quest As...";
			// 
			// openDialog
			// 
			this.openDialog.DefaultExt = "qst";
			this.openDialog.Filter = "Quest Files|*.qst|All Files|*.*";
			this.openDialog.Title = "Open Quest...";
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 49);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.treeQuest);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
			this.splitContainer1.Size = new System.Drawing.Size(857, 549);
			this.splitContainer1.SplitterDistance = 313;
			this.splitContainer1.TabIndex = 4;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(857, 232);
			this.tabControl1.TabIndex = 6;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.boxText);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(849, 206);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Text Editor";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// boxText
			// 
			this.boxText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.boxText.Enabled = false;
			this.boxText.Location = new System.Drawing.Point(3, 3);
			this.boxText.Name = "boxText";
			this.boxText.Size = new System.Drawing.Size(843, 200);
			this.boxText.TabIndex = 6;
			this.boxText.Text = "";
			this.boxText.TextChanged += new System.EventHandler(this.boxText_TextChanged);
			this.boxText.Enter += new System.EventHandler(this.boxText_Enter);
			this.boxText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.boxText_KeyDown);
			this.boxText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.boxText_KeyPress);
			this.boxText.Leave += new System.EventHandler(this.boxText_Leave);
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.boxScriptFunction);
			this.tabPage3.Controls.Add(this.comboScriptFunction);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(616, 129);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Script Viewer";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// boxScriptFunction
			// 
			this.boxScriptFunction.DetectUrls = false;
			this.boxScriptFunction.Dock = System.Windows.Forms.DockStyle.Fill;
			this.boxScriptFunction.Location = new System.Drawing.Point(3, 24);
			this.boxScriptFunction.Name = "boxScriptFunction";
			this.boxScriptFunction.ReadOnly = true;
			this.boxScriptFunction.Size = new System.Drawing.Size(610, 102);
			this.boxScriptFunction.TabIndex = 2;
			this.boxScriptFunction.Text = "";
			// 
			// comboScriptFunction
			// 
			this.comboScriptFunction.Dock = System.Windows.Forms.DockStyle.Top;
			this.comboScriptFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboScriptFunction.FormattingEnabled = true;
			this.comboScriptFunction.Location = new System.Drawing.Point(3, 3);
			this.comboScriptFunction.Name = "comboScriptFunction";
			this.comboScriptFunction.Size = new System.Drawing.Size(610, 21);
			this.comboScriptFunction.TabIndex = 1;
			this.comboScriptFunction.SelectedIndexChanged += new System.EventHandler(this.comboScriptFunction_SelectedIndexChanged);
			// 
			// menuNode
			// 
			this.menuNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiPrimaryQuest,
            this.cmiSecondaryQuest,
            this.cmiRepeatable,
            this.cmiQuestFlagsSeparator,
            this.cmiNodeAdd,
            this.toolStripMenuItem11,
            this.cmiNodeDelete,
            this.toolStripMenuItem12,
            this.cmiNodeMoveUp,
            this.cmiNodeMoveDown,
            this.cmiBlockerTask,
            this.cmiDontPropagate,
            this.cmiCopyIdSep,
            this.cmiCopyId});
			this.menuNode.Name = "contextMenuStrip1";
			this.menuNode.Size = new System.Drawing.Size(164, 248);
			this.menuNode.Opening += new System.ComponentModel.CancelEventHandler(this.menuNode_Opening);
			// 
			// cmiPrimaryQuest
			// 
			this.cmiPrimaryQuest.Name = "cmiPrimaryQuest";
			this.cmiPrimaryQuest.Size = new System.Drawing.Size(163, 22);
			this.cmiPrimaryQuest.Text = "Main Quest";
			this.cmiPrimaryQuest.Visible = false;
			this.cmiPrimaryQuest.Click += new System.EventHandler(this.cmiPrimaryQuest_Click);
			// 
			// cmiSecondaryQuest
			// 
			this.cmiSecondaryQuest.Name = "cmiSecondaryQuest";
			this.cmiSecondaryQuest.Size = new System.Drawing.Size(163, 22);
			this.cmiSecondaryQuest.Text = "Secondary Quest";
			this.cmiSecondaryQuest.Visible = false;
			this.cmiSecondaryQuest.Click += new System.EventHandler(this.cmiSecondaryQuest_Click);
			// 
			// cmiRepeatable
			// 
			this.cmiRepeatable.Name = "cmiRepeatable";
			this.cmiRepeatable.Size = new System.Drawing.Size(163, 22);
			this.cmiRepeatable.Text = "Repeatable";
			this.cmiRepeatable.Visible = false;
			this.cmiRepeatable.Click += new System.EventHandler(this.cmiRepeatable_Click);
			// 
			// cmiQuestFlagsSeparator
			// 
			this.cmiQuestFlagsSeparator.Name = "cmiQuestFlagsSeparator";
			this.cmiQuestFlagsSeparator.Size = new System.Drawing.Size(160, 6);
			this.cmiQuestFlagsSeparator.Visible = false;
			// 
			// cmiNodeAdd
			// 
			this.cmiNodeAdd.Image = ((System.Drawing.Image)(resources.GetObject("cmiNodeAdd.Image")));
			this.cmiNodeAdd.Name = "cmiNodeAdd";
			this.cmiNodeAdd.Size = new System.Drawing.Size(163, 22);
			this.cmiNodeAdd.Text = "Add";
			this.cmiNodeAdd.Click += new System.EventHandler(this.miQuestAdd_Click);
			// 
			// toolStripMenuItem11
			// 
			this.toolStripMenuItem11.Name = "toolStripMenuItem11";
			this.toolStripMenuItem11.Size = new System.Drawing.Size(160, 6);
			// 
			// cmiNodeDelete
			// 
			this.cmiNodeDelete.Image = ((System.Drawing.Image)(resources.GetObject("cmiNodeDelete.Image")));
			this.cmiNodeDelete.Name = "cmiNodeDelete";
			this.cmiNodeDelete.Size = new System.Drawing.Size(163, 22);
			this.cmiNodeDelete.Text = "Delete";
			this.cmiNodeDelete.Click += new System.EventHandler(this.miQuestDeleteSelected_Click);
			// 
			// toolStripMenuItem12
			// 
			this.toolStripMenuItem12.Name = "toolStripMenuItem12";
			this.toolStripMenuItem12.Size = new System.Drawing.Size(160, 6);
			// 
			// cmiNodeMoveUp
			// 
			this.cmiNodeMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("cmiNodeMoveUp.Image")));
			this.cmiNodeMoveUp.Name = "cmiNodeMoveUp";
			this.cmiNodeMoveUp.Size = new System.Drawing.Size(163, 22);
			this.cmiNodeMoveUp.Text = "Move Up";
			this.cmiNodeMoveUp.Click += new System.EventHandler(this.miQuestMoveUp_Click);
			// 
			// cmiNodeMoveDown
			// 
			this.cmiNodeMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("cmiNodeMoveDown.Image")));
			this.cmiNodeMoveDown.Name = "cmiNodeMoveDown";
			this.cmiNodeMoveDown.Size = new System.Drawing.Size(163, 22);
			this.cmiNodeMoveDown.Text = "Move Down";
			this.cmiNodeMoveDown.Click += new System.EventHandler(this.miQuestMoveDown_Click);
			// 
			// cmiBlockerTask
			// 
			this.cmiBlockerTask.Name = "cmiBlockerTask";
			this.cmiBlockerTask.Size = new System.Drawing.Size(163, 22);
			this.cmiBlockerTask.Text = "Blocker Task";
			this.cmiBlockerTask.ToolTipText = "Check this to make this task a blocker";
			this.cmiBlockerTask.Visible = false;
			this.cmiBlockerTask.Click += new System.EventHandler(this.miQuestBlockerTask_Click);
			// 
			// cmiDontPropagate
			// 
			this.cmiDontPropagate.Name = "cmiDontPropagate";
			this.cmiDontPropagate.Size = new System.Drawing.Size(163, 22);
			this.cmiDontPropagate.Text = "Don\'t Propagate";
			this.cmiDontPropagate.ToolTipText = "Check this to prevent this task from propagating";
			this.cmiDontPropagate.Visible = false;
			this.cmiDontPropagate.Click += new System.EventHandler(this.miQuestDontPropagate_Click);
			// 
			// cmiCopyIdSep
			// 
			this.cmiCopyIdSep.Name = "cmiCopyIdSep";
			this.cmiCopyIdSep.Size = new System.Drawing.Size(160, 6);
			// 
			// cmiCopyId
			// 
			this.cmiCopyId.Name = "cmiCopyId";
			this.cmiCopyId.Size = new System.Drawing.Size(163, 22);
			this.cmiCopyId.Text = "Copy ID";
			this.cmiCopyId.Click += new System.EventHandler(this.cmiCopyId_Click);
			// 
			// dialogResourcePath
			// 
			this.dialogResourcePath.Description = "Select Working Directory...";
			this.dialogResourcePath.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.dialogResourcePath.ShowNewFolderButton = false;
			// 
			// menuAction
			// 
			this.menuAction.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiActionEdit,
            this.cmiActionRemove,
            this.toolStripMenuItem19,
            this.cmiActionClear});
			this.menuAction.Name = "contextMenuStrip2";
			this.menuAction.Size = new System.Drawing.Size(162, 76);
			// 
			// cmiActionEdit
			// 
			this.cmiActionEdit.Name = "cmiActionEdit";
			this.cmiActionEdit.Size = new System.Drawing.Size(161, 22);
			this.cmiActionEdit.Text = "Edit Action";
			this.cmiActionEdit.Click += new System.EventHandler(this.cmiActionEdit_Click);
			// 
			// cmiActionRemove
			// 
			this.cmiActionRemove.Name = "cmiActionRemove";
			this.cmiActionRemove.Size = new System.Drawing.Size(161, 22);
			this.cmiActionRemove.Text = "Remove Action";
			this.cmiActionRemove.Click += new System.EventHandler(this.cmiActionRemove_Click);
			// 
			// toolStripMenuItem19
			// 
			this.toolStripMenuItem19.Name = "toolStripMenuItem19";
			this.toolStripMenuItem19.Size = new System.Drawing.Size(158, 6);
			// 
			// cmiActionClear
			// 
			this.cmiActionClear.Name = "cmiActionClear";
			this.cmiActionClear.Size = new System.Drawing.Size(161, 22);
			this.cmiActionClear.Text = "Clear All Actions";
			this.cmiActionClear.Click += new System.EventHandler(this.cmiActionClear_Click);
			// 
			// menuTest
			// 
			this.menuTest.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiTestEdit,
            this.cmiTestRemove,
            this.toolStripMenuItem14,
            this.cmiTestClearAll,
            this.toolStripMenuItem15,
            this.cmiTestSetOperator});
			this.menuTest.Name = "menuTest";
			this.menuTest.Size = new System.Drawing.Size(180, 104);
			// 
			// cmiTestEdit
			// 
			this.cmiTestEdit.Name = "cmiTestEdit";
			this.cmiTestEdit.Size = new System.Drawing.Size(179, 22);
			this.cmiTestEdit.Text = "Edit Condition";
			this.cmiTestEdit.Click += new System.EventHandler(this.cmiTestEdit_Click);
			// 
			// cmiTestRemove
			// 
			this.cmiTestRemove.Name = "cmiTestRemove";
			this.cmiTestRemove.Size = new System.Drawing.Size(179, 22);
			this.cmiTestRemove.Text = "Remove Condition";
			this.cmiTestRemove.Click += new System.EventHandler(this.cmiTestRemove_Click);
			// 
			// toolStripMenuItem14
			// 
			this.toolStripMenuItem14.Name = "toolStripMenuItem14";
			this.toolStripMenuItem14.Size = new System.Drawing.Size(176, 6);
			// 
			// cmiTestClearAll
			// 
			this.cmiTestClearAll.Name = "cmiTestClearAll";
			this.cmiTestClearAll.Size = new System.Drawing.Size(179, 22);
			this.cmiTestClearAll.Text = "Clear All Conditions";
			this.cmiTestClearAll.Click += new System.EventHandler(this.cmiTestClearAll_Click);
			// 
			// toolStripMenuItem15
			// 
			this.toolStripMenuItem15.Name = "toolStripMenuItem15";
			this.toolStripMenuItem15.Size = new System.Drawing.Size(176, 6);
			// 
			// cmiTestSetOperator
			// 
			this.cmiTestSetOperator.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiTestSetOperatorAnd,
            this.cmiTestSetOperatorOr});
			this.cmiTestSetOperator.Name = "cmiTestSetOperator";
			this.cmiTestSetOperator.Size = new System.Drawing.Size(179, 22);
			this.cmiTestSetOperator.Text = "Set Operator";
			// 
			// cmiTestSetOperatorAnd
			// 
			this.cmiTestSetOperatorAnd.Name = "cmiTestSetOperatorAnd";
			this.cmiTestSetOperatorAnd.Size = new System.Drawing.Size(99, 22);
			this.cmiTestSetOperatorAnd.Text = "AND";
			this.cmiTestSetOperatorAnd.Click += new System.EventHandler(this.cmiTestSetOperatorAnd_Click);
			// 
			// cmiTestSetOperatorOr
			// 
			this.cmiTestSetOperatorOr.Name = "cmiTestSetOperatorOr";
			this.cmiTestSetOperatorOr.Size = new System.Drawing.Size(99, 22);
			this.cmiTestSetOperatorOr.Text = "OR";
			this.cmiTestSetOperatorOr.Click += new System.EventHandler(this.cmiTestSetOperatorOr_Click);
			// 
			// toolTip
			// 
			this.toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.toolTip.ToolTipTitle = "Shortcut";
			// 
			// tbMod
			// 
			this.tbMod.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tbMod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tbMod.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
			this.tbMod.Name = "tbMod";
			this.tbMod.Size = new System.Drawing.Size(121, 25);
			this.tbMod.SelectedIndexChanged += new System.EventHandler(this.tbMod_SelectedIndexChanged);
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(857, 620);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "QuestEditor";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.Shown += new System.EventHandler(this.FormMain_Shown);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeQuest)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.menuNode.ResumeLayout(false);
			this.menuAction.ResumeLayout(false);
			this.menuTest.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
