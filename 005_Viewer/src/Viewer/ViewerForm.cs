/*
 * Hosts a model viewer window that turns user input into calls on native rendering and physics
 * objects through the Native alias. Mouse events on the display pane drive the camera, while menu
 * items and toolbar buttons flip view flags, step animation frames, edit attach points and build
 * or toggle ragdoll physics data. Most handlers pass the backend pointer field to a Native call,
 * so it must point to a live backend before any event is raised. The mouse fields carry drag state
 * between mouse events, and the two rigid body editor form fields are kept so that at most one of
 * those editors is open at a time.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Native = Module1;
using ProcRagdollObject = GAME.MIFManager;

namespace Viewer
{
	public partial class ViewerForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Raw native pointers held by the form; the garbage collector neither tracks nor frees
		/// what they point to.
		/// </summary>
		private unsafe GAME.HwndWindow        *displayWindow;
        private AttachPointForm               attachPointForm;
        /// <summary>
        /// Backend handle passed to most Native calls in this form.
        /// </summary>
        private unsafe ViewerFrontend         *frontend;
		private unsafe ViewerBackend          *backend;
		private unsafe GAME.FileSystem        *fileSystem;
		private unsafe GAME.Timer             *timer;
		/// <summary>
		/// Pointer position from the previous drag step; camera deltas are measured against these,
		/// in display pane pixels.
		/// </summary>
		private int                           lastMouseX;
		private int                           lastMouseY;
		/// <summary>
		/// Drag mode flags read by displayPane_MouseMove; when both are set, panning wins because
		/// it is tested first.
		/// </summary>
		private bool                          movingCamera;
		private bool                          panningCamera;
		/// <summary>
		/// Modeless rigid body editor; null whenever it is closed, so the next menu click builds a
		/// new one.
		/// </summary>
		private RigidBodyExtentsForm          rigidBodiesExtentsForm;
        /// <summary>
        /// Modeless fusion editor, kept mutually exclusive with rigidBodiesExtentsForm: opening
        /// either one closes the other.
        /// </summary>
        private RigidBodyFusionForm           rigidBodyFusionForm;
		private System.Windows.Forms.FormWindowState lastWindowState;
		private MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItem1;
		private ImageList treeImageList;
		private System.Windows.Forms.TreeView fileView;
		private System.Windows.Forms.Timer updateTimer;
		private MenuItem menuItem2;
		private MenuItem menuItemFileExit;
		private MenuItem menuItemViewMesh;
		private MenuItem menuItemViewBones;
		private MenuItem menuItemViewAnimation;
		private MenuItem menuItem3;
		private MenuItem menuItemViewProperties;
		private MenuItem menuItemViewJoints;
		private System.Windows.Forms.Panel displayPane;
		private KeyFrameBar keyFrameBar;
		private MenuItem menuItemViewBackground;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton toolBarButtonPlay;
		private ImageList toolbarImageList;
		private System.Windows.Forms.ToolBarButton toolBarButtonNextFrame;
		private System.Windows.Forms.ToolBarButton toolBarButtonLastFrame;
		private MenuItem menuItem5;
		private MenuItem menuItemViewWireframe;
		private ToolBarButton toolBarButtonProperties;
		private ToolBarButton toolBarButton2;
		private ToolBarButton toolBarButtonDeleteFrame;
		private ToolBarButton toolBarButton1;
		private ToolBarButton toolBarButtonDefaultView;
		private MenuItem menuItemFileReloadResources;
		private MenuItem menuItem6;
		private MenuItem menuItemLighting;
		private MenuItem menuItemLightingImport;
		private MenuItem menuItemViewHitBoxes;
		private MenuItem createAttachmentMenuItem;
		private MenuItem Bone0MenuItem;
		private MenuItem Bone1MenuItem;
		private MenuItem Bone2MenuItem;
		private MenuItem Bone3MenuItem;
		private MenuItem BoneNoneMenuItem;
		private MenuItem menuItem4;
		private MenuItem menuItem7;
		private MenuItem menuItem8;
		private MenuItem menuItem9;
		private MenuItem menuItemViewAttachments;
        private MenuItem newAttachmentMenu;
        private MenuItem flipXItem;
        private MenuItem flipYItem;
        private MenuItem flipZItem;
        private ImageList treeImageList1;
        private MenuItem menuItemAttachPoint;
        private MenuItem menuItemAttachPointNew;
        private MenuItem menuItemAttachPointDelete;
        private MenuItem menuItemAttachPointProperties;
        private MenuItem menuItem13;
        private MenuItem menuItem10;
        private MenuItem menuItemFileSaveMIF;
        private MenuItem menuItem11;
        private ToolBarButton toolBarButton3;
        private ToolBarButton toolBarButtonTranslate;
        private ToolBarButton toolBarButtonRotate;
        private ToolBarButton toolBarButton4;
        private MenuItem menuItemAttachPointSelect;
        private MenuItem menuItem12;
        private MenuItem menuItemAutoJoints;
        private MenuItem menuItemFixedJoints;
        private MenuItem menuItemRagdollReset;
        private MenuItem menuItemRagdollExtents;
        private MenuItem menuItemViewRigidBodies;
        private MenuItem menuItemViewConstraints;
        private MenuItem menuItem17;
        private MenuItem menuItemRagdoll;
        private MenuItem menuItemDisableBreaking;
        private System.Windows.Forms.MenuItem menuItemPauseSimulation;
        private MenuItem menuItem14;
        private MenuItem menuItem16;
        private MenuItem menuItemBuildDefaultPhysicsData;
        private System.Windows.Forms.MenuItem viewFFDGizmoMenu;
        private MenuItem menuItemFuseRigidBodies;
        private System.Windows.Forms.MenuItem lockRootBoneCheck;
        private MenuItem menuItemViewGroundPlane;
        private MenuItem menuItem15;
        private MenuItem menuItemRagdollImport;
        private MenuItem menuItemRagdollExport;
        private MenuItem menuItem18;
        private MenuItem miActionToggleBodies;
	
		/// <summary>
		/// Owner of the menu, image lists and timer created below, so they are disposed along with
		/// the form.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Builds the menu tree, file tree, toolbar and splitter and wires their events. Controls
		/// dock in reverse order of addition, so fileView takes the left edge first, then the
		/// splitter, then the toolbar along the top, and displayPane fills what remains. Both image
		/// lists are filled with blank images because of the resource limitation noted inline. The
		/// bone and flip items get Index -1 and are never added to a menu. updateTimer gets a 1 ms
		/// interval, so its tick handler runs as often as the message loop allows.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewerForm));
			this.displayPane = new System.Windows.Forms.Panel();
			this.createAttachmentMenuItem = new System.Windows.Forms.MenuItem();
			this.Bone0MenuItem = new System.Windows.Forms.MenuItem();
			this.Bone1MenuItem = new System.Windows.Forms.MenuItem();
			this.Bone2MenuItem = new System.Windows.Forms.MenuItem();
			this.Bone3MenuItem = new System.Windows.Forms.MenuItem();
			this.BoneNoneMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemFileSaveMIF = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItemFileReloadResources = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItemFileExit = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemViewMesh = new System.Windows.Forms.MenuItem();
			this.menuItemViewAnimation = new System.Windows.Forms.MenuItem();
			this.lockRootBoneCheck = new System.Windows.Forms.MenuItem();
			this.viewFFDGizmoMenu = new System.Windows.Forms.MenuItem();
			this.menuItemViewAttachments = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItemViewHitBoxes = new System.Windows.Forms.MenuItem();
			this.menuItemViewBones = new System.Windows.Forms.MenuItem();
			this.menuItemViewWireframe = new System.Windows.Forms.MenuItem();
			this.menuItemViewRigidBodies = new System.Windows.Forms.MenuItem();
			this.menuItemViewJoints = new System.Windows.Forms.MenuItem();
			this.menuItemViewGroundPlane = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemViewBackground = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemViewProperties = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.miActionToggleBodies = new System.Windows.Forms.MenuItem();
			this.menuItemAttachPoint = new System.Windows.Forms.MenuItem();
			this.menuItemAttachPointSelect = new System.Windows.Forms.MenuItem();
			this.menuItemAttachPointProperties = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItemAttachPointNew = new System.Windows.Forms.MenuItem();
			this.menuItemAttachPointDelete = new System.Windows.Forms.MenuItem();
			this.menuItemLighting = new System.Windows.Forms.MenuItem();
			this.menuItemLightingImport = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItemRagdollReset = new System.Windows.Forms.MenuItem();
			this.menuItemBuildDefaultPhysicsData = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItemRagdollExtents = new System.Windows.Forms.MenuItem();
			this.menuItemFuseRigidBodies = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItemAutoJoints = new System.Windows.Forms.MenuItem();
			this.menuItemFixedJoints = new System.Windows.Forms.MenuItem();
			this.menuItemViewConstraints = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItemRagdoll = new System.Windows.Forms.MenuItem();
			this.menuItemPauseSimulation = new System.Windows.Forms.MenuItem();
			this.menuItemDisableBreaking = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItemRagdollImport = new System.Windows.Forms.MenuItem();
			this.menuItemRagdollExport = new System.Windows.Forms.MenuItem();
			this.fileView = new System.Windows.Forms.TreeView();
			this.treeImageList1 = new System.Windows.Forms.ImageList(this.components);
			this.updateTimer = new System.Windows.Forms.Timer(this.components);
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButtonDefaultView = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonProperties = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonLastFrame = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPlay = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonNextFrame = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDeleteFrame = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonTranslate = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonRotate = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.toolbarImageList = new System.Windows.Forms.ImageList(this.components);
			this.splitter = new System.Windows.Forms.Splitter();
			this.newAttachmentMenu = new System.Windows.Forms.MenuItem();
			this.flipXItem = new System.Windows.Forms.MenuItem();
			this.flipYItem = new System.Windows.Forms.MenuItem();
			this.flipZItem = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// displayPane
			// 
			this.displayPane.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.displayPane.Dock = System.Windows.Forms.DockStyle.Fill;
			this.displayPane.Location = new System.Drawing.Point(205, 26);
			this.displayPane.Name = "displayPane";
			this.displayPane.Size = new System.Drawing.Size(459, 448);
			this.displayPane.TabIndex = 0;
			this.displayPane.MouseDown += new System.Windows.Forms.MouseEventHandler(this.displayPane_MouseDown);
			this.displayPane.MouseMove += new System.Windows.Forms.MouseEventHandler(this.displayPane_MouseMove);
			this.displayPane.MouseUp += new System.Windows.Forms.MouseEventHandler(this.displayPane_MouseUp);
			this.displayPane.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.displayPane_MouseWheel);
			// 
			// createAttachmentMenuItem
			// 
			this.createAttachmentMenuItem.Index = -1;
			this.createAttachmentMenuItem.Text = "";
			// 
			// Bone0MenuItem
			// 
			this.Bone0MenuItem.Index = -1;
			this.Bone0MenuItem.Text = "Bone0";
			// 
			// Bone1MenuItem
			// 
			this.Bone1MenuItem.Index = -1;
			this.Bone1MenuItem.Text = "Bone1";
			// 
			// Bone2MenuItem
			// 
			this.Bone2MenuItem.Index = -1;
			this.Bone2MenuItem.Text = "Bone2";
			// 
			// Bone3MenuItem
			// 
			this.Bone3MenuItem.Index = -1;
			this.Bone3MenuItem.Text = "Bone3";
			// 
			// BoneNoneMenuItem
			// 
			this.BoneNoneMenuItem.Index = -1;
			this.BoneNoneMenuItem.Text = "None";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = -1;
			this.menuItem4.Text = "";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = -1;
			this.menuItem7.Text = "Flip Current Attachment: X";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = -1;
			this.menuItem8.Text = "Flip Current Attachment: Y";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = -1;
			this.menuItem9.Text = "Flip Current Attachment: Z";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem2,
            this.menuItem18,
            this.menuItemAttachPoint,
            this.menuItemLighting,
            this.menuItem12});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFileSaveMIF,
            this.menuItem6,
            this.menuItemFileReloadResources,
            this.menuItem11,
            this.menuItemFileExit});
			this.menuItem1.Text = "&File";
			// 
			// menuItemFileSaveMIF
			// 
			this.menuItemFileSaveMIF.Index = 0;
			this.menuItemFileSaveMIF.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItemFileSaveMIF.Text = "Save MIF Data";
			this.menuItemFileSaveMIF.Click += new System.EventHandler(this.menuItemFileSaveMIF_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.Text = "-";
			// 
			// menuItemFileReloadResources
			// 
			this.menuItemFileReloadResources.Index = 2;
			this.menuItemFileReloadResources.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
			this.menuItemFileReloadResources.Text = "&Reload Resource";
			this.menuItemFileReloadResources.Click += new System.EventHandler(this.menuItemFileReloadResources_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 3;
			this.menuItem11.Text = "-";
			// 
			// menuItemFileExit
			// 
			this.menuItemFileExit.Index = 4;
			this.menuItemFileExit.Text = "E&xit";
			this.menuItemFileExit.Click += new System.EventHandler(this.menuItemFileExit_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemViewMesh,
            this.menuItemViewAnimation,
            this.lockRootBoneCheck,
            this.viewFFDGizmoMenu,
            this.menuItemViewAttachments,
            this.menuItem10,
            this.menuItemViewHitBoxes,
            this.menuItemViewBones,
            this.menuItemViewWireframe,
            this.menuItemViewRigidBodies,
            this.menuItemViewJoints,
            this.menuItemViewGroundPlane,
            this.menuItem5,
            this.menuItemViewBackground,
            this.menuItem3,
            this.menuItemViewProperties});
			this.menuItem2.Text = "&View";
			// 
			// menuItemViewMesh
			// 
			this.menuItemViewMesh.Checked = true;
			this.menuItemViewMesh.Index = 0;
			this.menuItemViewMesh.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuItemViewMesh.Text = "&Mesh";
			this.menuItemViewMesh.Click += new System.EventHandler(this.menuItemViewMesh_Click);
			// 
			// menuItemViewAnimation
			// 
			this.menuItemViewAnimation.Checked = true;
			this.menuItemViewAnimation.Index = 1;
			this.menuItemViewAnimation.Text = "&Animation";
			this.menuItemViewAnimation.Click += new System.EventHandler(this.menuItemViewAnimation_Click);
			// 
			// lockRootBoneCheck
			// 
			this.lockRootBoneCheck.Checked = true;
			this.lockRootBoneCheck.Index = 2;
			this.lockRootBoneCheck.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.lockRootBoneCheck.Text = "Lock Root Bone";
			this.lockRootBoneCheck.Click += new System.EventHandler(this.lockRootBone_Click);
			// 
			// viewFFDGizmoMenu
			// 
			this.viewFFDGizmoMenu.Index = 3;
			this.viewFFDGizmoMenu.Text = "FFD Gizmo";
			this.viewFFDGizmoMenu.Click += new System.EventHandler(this.viewFFDGizmoMenu_Click);
			// 
			// menuItemViewAttachments
			// 
			this.menuItemViewAttachments.Index = 4;
			this.menuItemViewAttachments.Shortcut = System.Windows.Forms.Shortcut.F4;
			this.menuItemViewAttachments.Text = "Attachments";
			this.menuItemViewAttachments.Click += new System.EventHandler(this.menuItemViewAttachments_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 5;
			this.menuItem10.Text = "-";
			// 
			// menuItemViewHitBoxes
			// 
			this.menuItemViewHitBoxes.Index = 6;
			this.menuItemViewHitBoxes.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuItemViewHitBoxes.Text = "&Hit Boxes";
			this.menuItemViewHitBoxes.Click += new System.EventHandler(this.menuItemViewHitBoxes_Click);
			// 
			// menuItemViewBones
			// 
			this.menuItemViewBones.Index = 7;
			this.menuItemViewBones.Shortcut = System.Windows.Forms.Shortcut.F6;
			this.menuItemViewBones.Text = "&Bones...";
			this.menuItemViewBones.Click += new System.EventHandler(this.menuItemViewBones_Click);
			// 
			// menuItemViewWireframe
			// 
			this.menuItemViewWireframe.Index = 8;
			this.menuItemViewWireframe.Text = "&Wireframe";
			this.menuItemViewWireframe.Click += new System.EventHandler(this.menuItemViewWireframe_Click);
			// 
			// menuItemViewRigidBodies
			// 
			this.menuItemViewRigidBodies.Index = 9;
			this.menuItemViewRigidBodies.Shortcut = System.Windows.Forms.Shortcut.F7;
			this.menuItemViewRigidBodies.Text = "&Rigid Bodies";
			this.menuItemViewRigidBodies.Click += new System.EventHandler(this.menuItemViewRigidBodies_Click);
			// 
			// menuItemViewJoints
			// 
			this.menuItemViewJoints.Index = 10;
			this.menuItemViewJoints.Shortcut = System.Windows.Forms.Shortcut.F8;
			this.menuItemViewJoints.Text = "&Joints";
			this.menuItemViewJoints.Click += new System.EventHandler(this.menuItemViewJoints_Click);
			// 
			// menuItemViewGroundPlane
			// 
			this.menuItemViewGroundPlane.Index = 11;
			this.menuItemViewGroundPlane.Text = "Ground Plane";
			this.menuItemViewGroundPlane.Click += new System.EventHandler(this.menuItemViewGroundPlane_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 12;
			this.menuItem5.Text = "-";
			// 
			// menuItemViewBackground
			// 
			this.menuItemViewBackground.Index = 13;
			this.menuItemViewBackground.Text = "Bac&kground...";
			this.menuItemViewBackground.Click += new System.EventHandler(this.menuItemViewBackground_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 14;
			this.menuItem3.Text = "-";
			// 
			// menuItemViewProperties
			// 
			this.menuItemViewProperties.Index = 15;
			this.menuItemViewProperties.Text = "&Properties...";
			this.menuItemViewProperties.Click += new System.EventHandler(this.menuItemViewProperties_Click);
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 2;
			this.menuItem18.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miActionToggleBodies});
			this.menuItem18.Text = "Action";
			// 
			// miActionToggleBodies
			// 
			this.miActionToggleBodies.Index = 0;
			this.miActionToggleBodies.Shortcut = System.Windows.Forms.Shortcut.CtrlB;
			this.miActionToggleBodies.Text = "Toggle All Rigid Bodies";
			this.miActionToggleBodies.Click += new System.EventHandler(this.miActionToggleBodies_Click);
			// 
			// menuItemAttachPoint
			// 
			this.menuItemAttachPoint.Index = 3;
			this.menuItemAttachPoint.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAttachPointSelect,
            this.menuItemAttachPointProperties,
            this.menuItem13,
            this.menuItemAttachPointNew,
            this.menuItemAttachPointDelete});
			this.menuItemAttachPoint.Text = "&Attachpoint";
			// 
			// menuItemAttachPointSelect
			// 
			this.menuItemAttachPointSelect.Index = 0;
			this.menuItemAttachPointSelect.Text = "&Select...";
			this.menuItemAttachPointSelect.Click += new System.EventHandler(this.menuItemAttachPointSelect_Click);
			// 
			// menuItemAttachPointProperties
			// 
			this.menuItemAttachPointProperties.Index = 1;
			this.menuItemAttachPointProperties.Text = "&Properties...";
			this.menuItemAttachPointProperties.Click += new System.EventHandler(this.menuItemAttachPointProperties_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 2;
			this.menuItem13.Text = "-";
			// 
			// menuItemAttachPointNew
			// 
			this.menuItemAttachPointNew.Index = 3;
			this.menuItemAttachPointNew.Text = "&New";
			this.menuItemAttachPointNew.Click += new System.EventHandler(this.menuItemAttachPointNew_Click);
			// 
			// menuItemAttachPointDelete
			// 
			this.menuItemAttachPointDelete.Index = 4;
			this.menuItemAttachPointDelete.Text = "&Delete";
			this.menuItemAttachPointDelete.Click += new System.EventHandler(this.menuItemAttachPointDelete_Click);
			// 
			// menuItemLighting
			// 
			this.menuItemLighting.Index = 4;
			this.menuItemLighting.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemLightingImport});
			this.menuItemLighting.Text = "&Lighting";
			// 
			// menuItemLightingImport
			// 
			this.menuItemLightingImport.Index = 0;
			this.menuItemLightingImport.Text = "&Import...";
			this.menuItemLightingImport.Click += new System.EventHandler(this.menuItemLightingImport_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 5;
			this.menuItem12.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemRagdollReset,
            this.menuItemBuildDefaultPhysicsData,
            this.menuItem14,
            this.menuItemRagdollExtents,
            this.menuItemFuseRigidBodies,
            this.menuItem16,
            this.menuItemAutoJoints,
            this.menuItemFixedJoints,
            this.menuItemViewConstraints,
            this.menuItem17,
            this.menuItemRagdoll,
            this.menuItemPauseSimulation,
            this.menuItemDisableBreaking,
            this.menuItem15,
            this.menuItemRagdollImport,
            this.menuItemRagdollExport});
			this.menuItem12.Text = "&Ragdoll";
			// 
			// menuItemRagdollReset
			// 
			this.menuItemRagdollReset.Index = 0;
			this.menuItemRagdollReset.Text = "&Clear Physics Data";
			this.menuItemRagdollReset.Click += new System.EventHandler(this.menuItemRagdollReset_Click);
			// 
			// menuItemBuildDefaultPhysicsData
			// 
			this.menuItemBuildDefaultPhysicsData.Index = 1;
			this.menuItemBuildDefaultPhysicsData.Text = "&Build Default Physics Data";
			this.menuItemBuildDefaultPhysicsData.Click += new System.EventHandler(this.menuItemBuildDefaultPhysicsData_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 2;
			this.menuItem14.Text = "-";
			// 
			// menuItemRagdollExtents
			// 
			this.menuItemRagdollExtents.Index = 3;
			this.menuItemRagdollExtents.Shortcut = System.Windows.Forms.Shortcut.F9;
			this.menuItemRagdollExtents.Text = "Edit &Rigid Bodies";
			this.menuItemRagdollExtents.Click += new System.EventHandler(this.menuItemRagdollExtents_Click);
			// 
			// menuItemFuseRigidBodies
			// 
			this.menuItemFuseRigidBodies.Index = 4;
			this.menuItemFuseRigidBodies.Shortcut = System.Windows.Forms.Shortcut.F10;
			this.menuItemFuseRigidBodies.Text = "&Fuse Rigid Bodies";
			this.menuItemFuseRigidBodies.Click += new System.EventHandler(this.menuItemFuseRigidBodies_Click);
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 5;
			this.menuItem16.Text = "-";
			// 
			// menuItemAutoJoints
			// 
			this.menuItemAutoJoints.Index = 6;
			this.menuItemAutoJoints.Text = "Compute Joints From Animation";
			this.menuItemAutoJoints.Visible = false;
			this.menuItemAutoJoints.Click += new System.EventHandler(this.menuItemSetAutoJoints_Click);
			// 
			// menuItemFixedJoints
			// 
			this.menuItemFixedJoints.Index = 7;
			this.menuItemFixedJoints.Text = "Set Fixed Joints";
			this.menuItemFixedJoints.Click += new System.EventHandler(this.menuItemSetFixedJoints_Click);
			// 
			// menuItemViewConstraints
			// 
			this.menuItemViewConstraints.Index = 8;
			this.menuItemViewConstraints.Shortcut = System.Windows.Forms.Shortcut.F11;
			this.menuItemViewConstraints.Text = "Edit Joints";
			this.menuItemViewConstraints.Click += new System.EventHandler(this.menuItemViewConstraints_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 9;
			this.menuItem17.Text = "-";
			// 
			// menuItemRagdoll
			// 
			this.menuItemRagdoll.Index = 10;
			this.menuItemRagdoll.Shortcut = System.Windows.Forms.Shortcut.F12;
			this.menuItemRagdoll.Text = "Enable Ragdoll Mode";
			this.menuItemRagdoll.Click += new System.EventHandler(this.menuItemRagdoll_Click);
			// 
			// menuItemPauseSimulation
			// 
			this.menuItemPauseSimulation.Index = 11;
			this.menuItemPauseSimulation.Shortcut = System.Windows.Forms.Shortcut.CtrlF12;
			this.menuItemPauseSimulation.Text = "Pause Simulation";
			this.menuItemPauseSimulation.Click += new System.EventHandler(this.menuItemPauseSimulation_Click);
			// 
			// menuItemDisableBreaking
			// 
			this.menuItemDisableBreaking.Index = 12;
			this.menuItemDisableBreaking.Text = "Disable Joint Breaking";
			this.menuItemDisableBreaking.Click += new System.EventHandler(this.menuItemDisableBreaking_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 13;
			this.menuItem15.Text = "-";
			// 
			// menuItemRagdollImport
			// 
			this.menuItemRagdollImport.Index = 14;
			this.menuItemRagdollImport.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
			this.menuItemRagdollImport.Text = "Import Physics Data...";
			this.menuItemRagdollImport.Click += new System.EventHandler(this.menuItemRagdollImport_Click);
			// 
			// menuItemRagdollExport
			// 
			this.menuItemRagdollExport.Index = 15;
			this.menuItemRagdollExport.Shortcut = System.Windows.Forms.Shortcut.CtrlE;
			this.menuItemRagdollExport.Text = "Export Physics Data...";
			this.menuItemRagdollExport.Click += new System.EventHandler(this.menuItemRagdollExport_Click);
			// 
			// fileView
			// 
			this.fileView.Dock = System.Windows.Forms.DockStyle.Left;
			this.fileView.HideSelection = false;
			this.fileView.ImageIndex = 1;
			this.fileView.ImageList = this.treeImageList1;
			this.fileView.ItemHeight = 16;
			this.fileView.Location = new System.Drawing.Point(0, 0);
			this.fileView.Name = "fileView";
			this.fileView.SelectedImageIndex = 1;
			this.fileView.Size = new System.Drawing.Size(200, 474);
			this.fileView.TabIndex = 3;
			this.fileView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.fileView_AfterSelect);
			this.fileView.DoubleClick += new System.EventHandler(this.fileView_DoubleClick);
			// 
			// treeImageList1
			// 
			this.treeImageList1.Images.AddRange(BlankImages(5));	// Mono can neither write nor read an ImageListStreamer resource
			this.treeImageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.treeImageList1.Images.SetKeyName(0, "");
			this.treeImageList1.Images.SetKeyName(1, "");
			this.treeImageList1.Images.SetKeyName(2, "");
			this.treeImageList1.Images.SetKeyName(3, "");
			this.treeImageList1.Images.SetKeyName(4, "");
			// 
			// updateTimer
			// 
			this.updateTimer.Interval = 1;
			this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonDefaultView,
            this.toolBarButtonProperties,
            this.toolBarButton2,
            this.toolBarButtonLastFrame,
            this.toolBarButtonPlay,
            this.toolBarButtonNextFrame,
            this.toolBarButton1,
            this.toolBarButtonDeleteFrame,
            this.toolBarButton3,
            this.toolBarButtonTranslate,
            this.toolBarButtonRotate,
            this.toolBarButton4});
			this.toolBar.ButtonSize = new System.Drawing.Size(23, 24);
			this.toolBar.Divider = false;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.toolbarImageList;
			this.toolBar.Location = new System.Drawing.Point(205, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(459, 26);
			this.toolBar.TabIndex = 4;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// toolBarButtonDefaultView
			// 
			this.toolBarButtonDefaultView.ImageIndex = 7;
			this.toolBarButtonDefaultView.Name = "toolBarButtonDefaultView";
			this.toolBarButtonDefaultView.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButtonDefaultView.ToolTipText = "Lock camera to in-game view";
			// 
			// toolBarButtonProperties
			// 
			this.toolBarButtonProperties.ImageIndex = 2;
			this.toolBarButtonProperties.Name = "toolBarButtonProperties";
			this.toolBarButtonProperties.ToolTipText = "Display properties for the active mesh and animation";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Name = "toolBarButton2";
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonLastFrame
			// 
			this.toolBarButtonLastFrame.ImageIndex = 1;
			this.toolBarButtonLastFrame.Name = "toolBarButtonLastFrame";
			this.toolBarButtonLastFrame.ToolTipText = "Previous frame";
			// 
			// toolBarButtonPlay
			// 
			this.toolBarButtonPlay.ImageIndex = 0;
			this.toolBarButtonPlay.Name = "toolBarButtonPlay";
			this.toolBarButtonPlay.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButtonPlay.ToolTipText = "Play the animation";
			// 
			// toolBarButtonNextFrame
			// 
			this.toolBarButtonNextFrame.ImageIndex = 3;
			this.toolBarButtonNextFrame.Name = "toolBarButtonNextFrame";
			this.toolBarButtonNextFrame.ToolTipText = "Next frame";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Name = "toolBarButton1";
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonDeleteFrame
			// 
			this.toolBarButtonDeleteFrame.ImageIndex = 6;
			this.toolBarButtonDeleteFrame.Name = "toolBarButtonDeleteFrame";
			this.toolBarButtonDeleteFrame.ToolTipText = "Remove the callback at the current frame";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Name = "toolBarButton3";
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonTranslate
			// 
			this.toolBarButtonTranslate.ImageIndex = 10;
			this.toolBarButtonTranslate.Name = "toolBarButtonTranslate";
			this.toolBarButtonTranslate.Pushed = true;
			// 
			// toolBarButtonRotate
			// 
			this.toolBarButtonRotate.ImageIndex = 11;
			this.toolBarButtonRotate.Name = "toolBarButtonRotate";
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Name = "toolBarButton4";
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolbarImageList
			// 
			this.toolbarImageList.Images.AddRange(BlankImages(13));
			this.toolbarImageList.TransparentColor = System.Drawing.Color.Magenta;
			this.toolbarImageList.Images.SetKeyName(0, "");
			this.toolbarImageList.Images.SetKeyName(1, "");
			this.toolbarImageList.Images.SetKeyName(2, "");
			this.toolbarImageList.Images.SetKeyName(3, "");
			this.toolbarImageList.Images.SetKeyName(4, "");
			this.toolbarImageList.Images.SetKeyName(5, "");
			this.toolbarImageList.Images.SetKeyName(6, "");
			this.toolbarImageList.Images.SetKeyName(7, "");
			this.toolbarImageList.Images.SetKeyName(8, "");
			this.toolbarImageList.Images.SetKeyName(9, "");
			this.toolbarImageList.Images.SetKeyName(10, "");
			this.toolbarImageList.Images.SetKeyName(11, "");
			this.toolbarImageList.Images.SetKeyName(12, "");
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(200, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(5, 474);
			this.splitter.TabIndex = 5;
			this.splitter.TabStop = false;
			this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
			// 
			// newAttachmentMenu
			// 
			this.newAttachmentMenu.Index = -1;
			this.newAttachmentMenu.Text = "";
			// 
			// flipXItem
			// 
			this.flipXItem.Index = -1;
			this.flipXItem.Text = "";
			// 
			// flipYItem
			// 
			this.flipYItem.Index = -1;
			this.flipYItem.Text = "";
			// 
			// flipZItem
			// 
			this.flipZItem.Index = -1;
			this.flipZItem.Text = "";
			// 
			// ViewerForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(664, 474);
			this.Controls.Add(this.displayPane);
			this.Controls.Add(this.toolBar);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.fileView);
			this.Menu = this.mainMenu;
			this.Name = "ViewerForm";
			this.Text = "Viewer";
			this.Load += new System.EventHandler(this.ViewerForm_Load);
			this.ResizeBegin += new System.EventHandler(this.ViewerForm_ResizeBegin);
			this.ResizeEnd += new System.EventHandler(this.ViewerForm_ResizeEnd);
			this.Resize += new System.EventHandler(this.ViewerForm_Resize);
			this.ResumeLayout(false);
            this.PerformLayout();
		}
		
		/// <summary>
		/// Adds one slash-separated path to the tree, creating folder nodes on demand. The
		/// hashtable maps each folder prefix to its node, so later paths under the same folder
		/// reuse it; keys keep their case, so differently cased folders become separate nodes.
		/// Example "data/meshes/hero.msh": folder "data" (key "data"), then "meshes" (key
		/// "data/meshes"), then leaf "hero.msh" with image 2.
		/// </summary>
		private void AddFileNameToTreeView(System.Windows.Forms.TreeView treeView, Hashtable hashtable, string fileName)
		{
			int indexOf;
			TreeNode node;
			int start;
			TreeNode fileNode;
			int imageIndex;
			string lowerFileName;
			// Starts at the tree root; after each folder this moves down to that folder's
			// children.
			TreeNodeCollection nodes = treeView.Nodes;

			start = 0;
			// Searching from index 1 means a leading slash does not count as a separator, so
			// "/x.anm" becomes one root leaf with its full text.
			indexOf = fileName.IndexOf('/', 1);
			if(indexOf != -1) 
			{
				do 
				{
					string key = fileName.Substring(0, indexOf);
					node = hashtable[key] as TreeNode;
					if(node == null) 
					{
						if(start == 0) 
						{
							// The first segment runs from index 0 up to the slash, so it is taken
							// without the +1 skip used below.
							node = new TreeNode(fileName.Substring(0, indexOf), 0, 1);
						} 
						else 
						{
							// Text between the previous slash and this one; for
							// "data/meshes/hero.msh", start 4 and indexOf 11 give Substring(5, 6)
							// = "meshes".
							node = new TreeNode(fileName.Substring(start + 1, indexOf - start - 1), 0, 1);
						}
						// Keyed by the whole prefix, not the segment, so equal names under
						// different parents ("a/x" and "b/x") stay distinct.
						hashtable.Add(key, node);
						nodes.Add(node);
					}
					nodes = node.Nodes;
					start = indexOf;
					indexOf = fileName.IndexOf('/', indexOf + 1);
				}	while(indexOf != -1);
			}
			// Extension tests ignore case: ".msh" gets image 2, ".anm" gets 3, and any other file
			// gets 4. Folders use 0, and 1 when selected.
			lowerFileName = fileName.ToLower();
			if(lowerFileName.EndsWith(".msh")) 
			{
				imageIndex = 2;
			} 
			else 
			{
				imageIndex = (lowerFileName.EndsWith(".anm")) ? 3 : 4;
			}
			// With no slash found, start stays 0 and the leaf shows the whole name.
			if(start == 0) 
			{
				fileNode = new TreeNode(fileName.Substring(0), imageIndex, imageIndex);
			} 
			else 
			{
				fileNode = new TreeNode(fileName.Substring(start + 1), imageIndex, imageIndex);
			}
			nodes.Add(fileNode);
			// The lower-cased full path is what handlers read back from a selected node, not its
			// display text.
			fileNode.Tag = lowerFileName;
		}
		
		/// <summary>
		/// Reads the backend's current attach point selection and hands that pointer to the attach
		/// point form; called after every select, new or delete so the form never shows a stale
		/// point. attachPointForm must already exist.
		/// </summary>
		public unsafe void OnAttachPointSelectionChanged() 
		{
            GAME.AttachPoint* attachPoint = Native.GetSelectedAttachPoint(this.backend);
			this.attachPointForm.SetAttachPoint(attachPoint);
		}
		
		private void menuItemFileExit_Click(object sender, System.EventArgs e)
		{
            this.Close();
		}
		
		/// <summary>
		/// Reports the pointer to the backend as fractions of the pane size (X 230 on a 460 wide
		/// pane gives 0.5), then pans or rotates by the pixel change since the last step. The
		/// stored position only advances while a drag is active, so whatever starts a drag has to
		/// seed lastMouseX and lastMouseY first.
		/// </summary>
		private unsafe void displayPane_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            float x;
            float y;
            x = (float)e.X / this.displayPane.Width;
            y = (float)e.Y / this.displayPane.Height;
            Native.SetMousePosition(this.backend, x, y);
            double pitch;
            if (this.panningCamera )
            {
                // Panning passes raw pixel deltas, one axis per call.
                Native.PanCameraX(this.backend, (float)e.X - this.lastMouseX);
                Native.PanCameraY(this.backend, (float)e.Y - this.lastMouseY);
                this.lastMouseX = e.X;
                this.lastMouseY = e.Y;
            }
            else if (this.movingCamera )
            {
                double yaw;
                yaw = Native.GetCameraYaw(this.backend);
                // Moving 50 pixels right lowers yaw by 0.5; moving left raises it.
                Native.SetCameraYaw(this.backend, (float)(yaw - ((e.X - this.lastMouseX) / 100.0)));
                // Pitch stays fixed while the in-game view lock is pushed, so only yaw can change
                // in that mode.
                if (!this.toolBarButtonDefaultView.Pushed )
                {
                    pitch = Native.GetCameraPitch(this.backend);
                    Native.SetCameraPitch(this.backend, (float)(((e.Y - this.lastMouseY) / 100.0) + pitch));
                }
                this.lastMouseX = e.X;
                this.lastMouseY = e.Y;
            }
        }
		
		/// <summary>
		/// One standard wheel notch (delta 120) reduces camera distance by 0.6, and scrolling the
		/// other way increases it. The wheel does nothing while the in-game view lock is pushed.
		/// </summary>
		private unsafe void displayPane_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            double zoom;
            if (e.Delta != 0 && !this.toolBarButtonDefaultView.Pushed )
            {
                zoom = Native.GetCameraDistance(this.backend);
                Native.SetCameraDistance(this.backend, (float)(zoom - (e.Delta / 200.0)));
            }
		}
		
		private unsafe void menuItemViewMesh_Click(object sender, System.EventArgs e)
		{
            this.menuItemViewMesh.Checked = !this.menuItemViewMesh.Checked;
            Native.SetViewMesh(this.backend, this.menuItemViewMesh.Checked);
		}
		
		private unsafe void menuItemViewBones_Click(object sender, System.EventArgs e)
		{
			ViewBonesForm bonesForm = new ViewBonesForm(this.backend);
			bonesForm.ShowDialog();
		}
		
		private unsafe void menuItemViewAnimation_Click(object sender, System.EventArgs e)
		{
            this.menuItemViewAnimation.Checked = !this.menuItemViewAnimation.Checked;
            Native.SetViewAnimation(this.backend, this.menuItemViewAnimation.Checked);
		}
		
		/// <summary>
		/// Moves backend time to the frame picked on the bar, but only when an animation is loaded
		/// and playback is stopped. Time is milliseconds rounded to nearest: frame 7 at 30 fps
		/// gives 233.33, and floor(233.83) = 233. The delete button state is refreshed in every
		/// case.
		/// </summary>
		private unsafe void keyFrameBar_FrameChanged(object sender, System.EventArgs e)
		{
			GAME.GraphicsAnim * anim;
            int fps;
            int frame;
            int time;
            anim = Native.GetAnimation(this.backend);
            if ((anim != null) && !this.toolBarButtonPlay.Pushed )
            {
                frame = this.keyFrameBar.CurrentFrame;
                fps = Native.GetFramesPerSecond(anim);
                time = (int)Math.Floor((float)((float)frame * 1000.0 / (float)fps) + 0.5f);
                Native.SetTime(this.backend, time);
            }
            this.UpdateInterfaceForFrame(this.keyFrameBar.CurrentFrame);
        }
		
		private void menuItemViewProperties_Click(object sender, System.EventArgs e)
		{
            this.ShowPropertiesDialog();
        }
		
		private void displayPane_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

        }
		
		/// <summary>
		/// A single toolbar event, dispatched on which button was clicked.
		/// </summary>
		private unsafe void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
            if (e.Button == this.toolBarButtonNextFrame )
            {
                this.AdvanceAnimation(1);
            }
            else if (e.Button == this.toolBarButtonLastFrame )
            {
                this.AdvanceAnimation(-1);
            }
            else if (e.Button == this.toolBarButtonProperties )
            {
                this.ShowPropertiesDialog();
            }
            else if (e.Button == this.toolBarButtonDeleteFrame )
            {
                // The callback is removed from the backend and from the bar, then the delete
                // button is re-evaluated; afterwards it is normally disabled because that frame
                // has no callback.
                Native.RemoveCallback(this.backend, this.keyFrameBar.CurrentFrame);
                this.keyFrameBar.RemoveCallback(this.keyFrameBar.CurrentFrame);
                this.UpdateInterfaceForFrame(this.keyFrameBar.CurrentFrame);
            }
            else if (e.Button == this.toolBarButtonDefaultView )
            {
                // Pressing the lock snaps the camera to 40 degrees pitch at distance 28. Releasing
                // it leaves the camera where it is and only lifts the restrictions on pitch and
                // zoom.
                if (this.toolBarButtonDefaultView.Pushed )
                {
                    Native.SetCameraPitch(this.backend, Native.DegreesToRadians(40f));
                    Native.SetCameraDistance(this.backend, 28f);
                }
            }
            else if (e.Button == this.toolBarButtonTranslate )
            {
                // Translate and rotate behave as a radio pair: each click pushes its own button
                // and releases the other.
                Native.SetGizmoMode(this.backend, GAME.TransformGizmo.Mode.kTranslate);
                this.toolBarButtonRotate.Pushed = false;
                this.toolBarButtonTranslate.Pushed = true;
            }
            else if (e.Button == this.toolBarButtonRotate )
            {
                Native.SetGizmoMode(this.backend, GAME.TransformGizmo.Mode.kRotate);
                this.toolBarButtonRotate.Pushed = true;
                this.toolBarButtonTranslate.Pushed = false;
            }
        }
		
		/// <summary>
		/// First syncs backend time to the current bar frame, then moves the bar by numFrames (1 or
		/// -1 from the toolbar). This conversion truncates instead of rounding: frame 7 at 30 fps
		/// gives 7000 / 30 = 233. Nothing happens when no animation is loaded.
		/// </summary>
		private unsafe void AdvanceAnimation(int numFrames)
		{
			GAME.GraphicsAnim * anim;
            int time;
            int frame;
            anim = Native.GetAnimation(this.backend);
            if (anim != null)
            {
                frame = this.keyFrameBar.CurrentFrame;
                time = (frame * 1000) / Native.GetFramesPerSecond(anim);
                Native.SetTime(this.backend, time);
                this.SetCurrentFrame(this.keyFrameBar.CurrentFrame + numFrames);
            }
        }
		
		private void SetCurrentFrame(int frame)
		{
            this.keyFrameBar.CurrentFrame = frame;
            this.UpdateInterfaceForFrame(frame);
        }
		
		/// <summary>
		/// The delete frame button is enabled only when the backend has a callback on this frame.
		/// </summary>
		private unsafe void UpdateInterfaceForFrame(int frame)
		{
            this.toolBarButtonDeleteFrame.Enabled = Native.HasCallback(this.backend, frame);
        }
		
		/// <summary>
		/// Opens a modal dialog for the current mesh and animation; either pointer is passed on as
		/// returned, null or not.
		/// </summary>
		private unsafe void ShowPropertiesDialog()
		{
            GAME.GraphicsMesh* mesh;
            GAME.GraphicsAnim* animation;
            mesh = Native.GetMesh(this.backend);
            animation = Native.GetAnimation(this.backend);
            PropertiesForm form = new PropertiesForm(mesh, animation);
            form.ShowDialog();
        }
		
		/// <summary>
		/// The toggle handlers in this form share one pattern: the menu check mark is flipped first
		/// and is the state sent to the backend, so the check mark and the backend setting stay in
		/// step.
		/// </summary>
		private unsafe void menuItemViewWireframe_Click(object sender, System.EventArgs e)
		{
            this.menuItemViewWireframe.Checked = !this.menuItemViewWireframe.Checked;
            Native.SetWireframe(this.backend, this.menuItemViewWireframe.Checked);
		}
		
		private unsafe void menuItemFileReloadResources_Click(object sender, System.EventArgs e)
		{
            // Reloads through the global engine's resource manager rather than through the
            // backend.
            Native.ReloadResources(Native.GetResourceManager(*Native.Engine));
		}
		
		private unsafe void menuItemLightingImport_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			sbyte *     fileName;
			IntPtr      fileNamePtr;
			
			fileDialog.Filter = "Lighting files (*.lighting)|*.lighting|All files (*.*)|*.*";
			
			if(fileDialog.ShowDialog() == DialogResult.OK)
			{
				// The path is copied into unmanaged memory as ANSI, so characters outside the
				// system code page may not survive. The buffer is freed below after the load,
				// whether it succeeded or failed.
				fileNamePtr = Marshal.StringToHGlobalAnsi(fileDialog.FileName);
				fileName    = (sbyte *)fileNamePtr;
				
                // A false return only produces an error box; the previous lighting is not restored
                // here.
                if (!Native.LoadLighting(this.backend, fileName))
                {
                    MessageBox.Show("Error loading lighting file", "Error", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

				Marshal.FreeHGlobal((IntPtr)fileName);
			}
		}
		
		private unsafe void menuItemViewHitBoxes_Click(object sender, System.EventArgs e)
		{
            this.menuItemViewHitBoxes.Checked = !this.menuItemViewHitBoxes.Checked;
            Native.SetViewHitBoxes(this.backend, this.menuItemViewHitBoxes.Checked);
		}
		
		private unsafe void menuItemViewAttachments_Click(object sender, System.EventArgs e)
		{
            this.menuItemViewAttachments.Checked = !this.menuItemViewAttachments.Checked;
            Native.SetViewAttachments(this.backend, this.menuItemViewAttachments.Checked);
		}
		
		private unsafe void viewFFDGizmoMenu_Click(object sender, System.EventArgs e)
		{
            this.viewFFDGizmoMenu.Checked = !this.viewFFDGizmoMenu.Checked;
            Native.SetFfdMode(this.backend, this.viewFFDGizmoMenu.Checked);
		}
		
		/// <summary>
		/// The checked state set in InitializeComponent is on, so the first click turns the root
		/// bone lock off.
		/// </summary>
		private unsafe void lockRootBone_Click(object sender, System.EventArgs e)
		{
            this.lockRootBoneCheck.Checked = !this.lockRootBoneCheck.Checked;
            Native.SetLockRootBone(this.backend, this.lockRootBoneCheck.Checked);
		}
		
		private unsafe void menuItemAttachPointDelete_Click(object sender, System.EventArgs e)
		{
            // Deletes whichever attach point the backend has selected, then refreshes the form so
            // it stops showing the deleted point.
            Native.DeleteAttachPoint(this.backend);
            this.OnAttachPointSelectionChanged();
        }
		
		private void menuItemAttachPointProperties_Click(object sender, System.EventArgs e)
		{
            this.attachPointForm.Show();
        }
		
		private unsafe void menuItemAttachPointNew_Click(object sender, System.EventArgs e)
		{
            // The new point is assumed to become the selection, because the form is refreshed and
            // shown right after creating it.
            Native.NewAttachPoint(this.backend);
            this.OnAttachPointSelectionChanged();
            this.attachPointForm.Show();
        }
		
		/// <summary>
		/// Lists every attach point name in a modal picker and selects the one chosen. Names are
		/// added in index order, which is what lets the picker's selected index be passed straight
		/// back to the backend.
		/// </summary>
		private unsafe void menuItemAttachPointSelect_Click(object sender, System.EventArgs e)
		{
			uint        attachPoint;
			byte *      nameString;
			sbyte *     name;
			
			SelectAttachPointForm   selectForm;
			
			selectForm = new SelectAttachPointForm();
			
			// The count is read again and cast to uint on every pass of the loop.
			for(attachPoint = 0; attachPoint < (uint)Native.GetAttachPointCount(this.backend); ++attachPoint)
			{
				// The name is a std::string: short names live inline, longer ones on the heap.
				nameString = (byte *)Native.GetAttachPoint(this.backend, attachPoint) + 56;
				if(*(uint *)(nameString + 20) >= 16) 
				{
					name = *(sbyte **)nameString;
				} 
				else 
				{
					name = (sbyte *)nameString;
				}
				selectForm.AddName(name);
			}
			
			if(selectForm.ShowDialog() == DialogResult.OK)
			{
				Native.SelectAttachPoint(this.backend, selectForm.GetSelectedIndex());
				this.OnAttachPointSelectionChanged();
			}
		}
		
		/// <summary>
		/// With no rigid bodies this only shows a message. Otherwise it asks for confirmation, and
		/// any answer but Cancel clears all physics data through the MIF manager.
		/// </summary>
		private unsafe void menuItemRagdollReset_Click(object sender, System.EventArgs e)
		{
			ProcRagdollObject *  ragdoll;
			
            if (Native.GetRigidBodyCount(Native.GetMifManager(this.backend)) == 0)
            {
                MessageBox.Show("This object has no physics data to clear.", "Nice one.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (MessageBox.Show("This operation will clear out all physics data that was edited earlier.", "Are you sure?", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.Cancel)
            {
                ragdoll = Native.GetMifManager(this.backend);
                Native.ClearAll(ragdoll);
            }    
		}
		
		/// <summary>
		/// Runs when the extents editor closes, including when the fusion menu closes it. The field
		/// is nulled so the next click rebuilds the editor, then byte 201 of every rigid body is
		/// set to zero. Body count and manager are re-read each iteration.
		/// </summary>
		private unsafe void OnRigidBodyExtentsFormClosed(object sender, System.EventArgs e)
		{
			uint                    body;
			ProcRagdollObject * ragdoll;
			
            this.rigidBodiesExtentsForm = null;
			
			for(body = 0; body < Native.GetRigidBodyCount(Native.GetMifManager(this.backend)); ++body)
			{
                ragdoll = Native.GetMifManager(this.backend);
                ((byte*)Native.GetRigidBody(ragdoll, body))[201] = 0;
			}
		}
		
		/// <summary>
		/// Mirror of the extents handler for the fusion editor: nulls the field and zeroes byte 201
		/// on every rigid body.
		/// </summary>
		private unsafe void OnRigidBodyFusionFormClosed(object sender, System.EventArgs e)
		{
			uint                    body;
			ProcRagdollObject * ragdoll;
			
			this.rigidBodyFusionForm = null;
			
			for(body = 0; body < Native.GetRigidBodyCount(Native.GetMifManager(this.backend)); ++body)
			{
                ragdoll = Native.GetMifManager(this.backend);
                ((byte*)Native.GetRigidBody(ragdoll, body))[201] = 0;
			}
		}
		
		/// <summary>
		/// Reuses the extents editor if it is open and shows it. Closing the fusion editor then
		/// raises its Closed handler, which already nulls the field and resets the bodies; the
		/// explicit null below repeats that.
		/// </summary>
		private unsafe void menuItemRagdollExtents_Click(object sender, System.EventArgs e)
		{
			if(this.rigidBodiesExtentsForm == null) 
			{
				this.rigidBodiesExtentsForm = new RigidBodyExtentsForm(this.backend);
				this.rigidBodiesExtentsForm.Closed +=	new System.EventHandler(this.OnRigidBodyExtentsFormClosed);
			}
			
			this.rigidBodiesExtentsForm.Show();
			
			if(this.rigidBodyFusionForm != null) 
			{
				this.rigidBodyFusionForm.Close();
				this.rigidBodyFusionForm = null;
			}
		}
		
		private unsafe void menuItemViewRigidBodies_Click(object sender, System.EventArgs e)
		{
            // A new modeless window owned by this form opens on every click, so several can be
            // open at once.
            ViewRigidBodiesForm form = new ViewRigidBodiesForm(this.backend);
            form.Show(this);
		}
		
		private unsafe void menuItemViewJoints_Click(object sender, System.EventArgs e)
		{
            this.menuItemViewJoints.Checked = !this.menuItemViewJoints.Checked;
            Native.SetViewJoints(this.backend, this.menuItemViewJoints.Checked);
		}
		
		private unsafe void menuItemSetAutoJoints_Click(object sender, System.EventArgs e)
		{
            if (Native.GetJointCount(Native.GetMifManager(this.backend)) > 0)
            {
                MessageBox.Show("This object already has joint data.  This will clear any data that has already been set.", "Are you sure?", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            }
		}
		
		private unsafe void menuItemSetFixedJoints_Click(object sender, System.EventArgs e)
		{
            if (Native.GetJointCount(Native.GetMifManager(this.backend)) > 0)
            {
                MessageBox.Show("This object already has joint data.  This will clear any data that has already been set.", "Are you sure?", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            }
		}
		
		/// <summary>
		/// If there are no joints, offers to build defaults. Rigid bodies are built first when
		/// there are none, and the ragdoll is refreshed after each build step. The joints editor
		/// opens unless the user cancels.
		/// </summary>
		private unsafe void menuItemViewConstraints_Click(object sender, System.EventArgs e)
		{
            if (Native.GetJointCount(Native.GetMifManager(this.backend)) == 0)
            {
                if (MessageBox.Show("This object does not have joint data.  Do you want to compute default joint data?", "Let me know!", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                {
                    return;
                }
                if (Native.GetRigidBodyCount(Native.GetMifManager(this.backend)) == 0)
                {
                    Native.BuildDefaultRigidBodies(Native.GetMifManager(this.backend));
                    Native.RefreshRagdoll(this.backend);
                }
                Native.BuildDefaultJoints(Native.GetMifManager(this.backend));
                Native.RefreshRagdoll(this.backend);
            }
            ViewJointsForm form = new ViewJointsForm(this.backend);
            form.Show(this);
        }
		
		/// <summary>
		/// Ragdoll simulation can only be toggled when joint data exists; otherwise the check mark
		/// stays unchanged and an error box appears.
		/// </summary>
		private unsafe void menuItemRagdoll_Click(object sender, System.EventArgs e)
		{
            if (Native.GetJointCount(Native.GetMifManager(this.backend)) == 0)
            {
                MessageBox.Show("The current object does not have joint data!", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                this.menuItemRagdoll.Checked = !this.menuItemRagdoll.Checked;
                Native.SetSimulationEnabled(this.backend, this.menuItemRagdoll.Checked);
            }
        }
		
		/// <summary>
		/// The check mark means breaking is off, so the value sent to the backend is its inverse.
		/// </summary>
		private unsafe void menuItemDisableBreaking_Click(object sender, System.EventArgs e)
		{
            this.menuItemDisableBreaking.Checked = !this.menuItemDisableBreaking.Checked;
            bool enable = !this.menuItemDisableBreaking.Checked;
            Native.SetJointBreaking(this.backend, enable);
		}
		
		private unsafe void menuItemPauseSimulation_Click(object sender, System.EventArgs e)
		{
			menuItemPauseSimulation.Checked = !menuItemPauseSimulation.Checked;
			// Pauses the engine-wide simulation, not one owned by the backend.
			Native.SetSimulationPaused(Native.GetSimulation(*Native.Engine), menuItemPauseSimulation.Checked);
		}
		
		private unsafe void menuItemBuildDefaultPhysicsData_Click(object sender, System.EventArgs e)
		{
            ProcRagdollObject* ragdoll;
            ragdoll = Native.GetMifManager(this.backend);
            // With no rigid bodies the condition short-circuits and there is no prompt. Otherwise
            // anything but Cancel overwrites the data. Rigid bodies have to exist before joints
            // are built, and the ragdoll is refreshed once at the end.
            if (Native.GetRigidBodyCount(ragdoll) <= 0 || MessageBox.Show("This object already has physics data. Overwrite?", "Are you sure?", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.Cancel)
            {
                Native.ClearAll(ragdoll);
                Native.BuildDefaultRigidBodies(ragdoll);
                Native.BuildDefaultJoints(ragdoll);
                Native.RefreshRagdoll(this.backend);
            }
        }
		
		/// <summary>
		/// Fusion needs existing rigid bodies. The fusion editor is created or reused like the
		/// extents editor, and then the extents editor is closed.
		/// </summary>
		private unsafe void menuItemFuseRigidBodies_Click(object sender, System.EventArgs e)
		{
			if(Native.GetRigidBodyCount(Native.GetMifManager(this.backend)) == 0) 
			{
				MessageBox.Show("This object doesn't have any rigid bodies (yet).", "Punk.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			} 
			else 
			{
				if(this.rigidBodyFusionForm == null) 
				{
					this.rigidBodyFusionForm = new RigidBodyFusionForm(this.backend);
					this.rigidBodyFusionForm.Closed += new EventHandler(OnRigidBodyFusionFormClosed);
				}
				
				this.rigidBodyFusionForm.Show();
				
				if(this.rigidBodiesExtentsForm != null) 
				{
					this.rigidBodiesExtentsForm.Close();
					this.rigidBodiesExtentsForm = null;
				}
				
			}
		}
		
		private void fileView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{

		}
		
		private unsafe void menuItemViewGroundPlane_Click(object sender, System.EventArgs e)
		{
            this.menuItemViewGroundPlane.Checked = !this.menuItemViewGroundPlane.Checked;
            Native.SetViewGroundPlane(this.backend, this.menuItemViewGroundPlane.Checked);
		}

		private void ViewerForm_ResizeBegin(object sender, System.EventArgs e)
		{
			// The display pane is hidden as soon as the user starts dragging the window edge.
			this.displayPane.Visible = false;
		}
		
		private unsafe void miActionToggleBodies_Click(object sender, System.EventArgs e)
		{
			// The count is read once. Each body's enabled flag is inverted on its own, so a mix of
			// enabled and disabled bodies stays mixed with every state swapped.
			uint count = Native.GetRigidBodyCount(Native.GetMifManager(this.backend));
			uint index;
			for (index = 0; index < count; ++index)
			{
                bool enabled = !Native.IsRigidBodyEnabled(this.backend, (int)index);
                Native.SetRigidBodyEnabled(this.backend, (int)index, enabled);
			}
		}

		/// <summary>
		/// When disposing, ReleaseResources runs first and base disposal follows in finally, so the
		/// managed components are released even if ReleaseResources throws. On the finalizer path
		/// ReleaseResources is skipped.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
