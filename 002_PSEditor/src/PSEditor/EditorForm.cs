/*
 * Windows Forms editor for particle effects. It drives native engine objects through raw pointers:
 * effectData holds the emitter descriptions, effect is the running instance, and backend owns the
 * camera and scene. Each row of emitterList maps by its index to an emitter, and most per-emitter
 * handlers fetch it with RSDK.GetEmitterPointer(effectData, selectedEmitterItem.Index) and then
 * write a curve or a numbered int, float or bool slot. Some of them then call UpdateEmitterData so
 * the running effect picks up the change. Curve buttons open CurveForm windows, chained through
 * cFormList so that lifespan edits can redraw every open curve.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using GAME;


namespace PSEditor
{
	public partial class EditorForm : System.Windows.Forms.Form
	{	
		private System.Windows.Forms.Button particleColorButton;
		private System.Windows.Forms.Button rotationSpeedButton;
		private System.Windows.Forms.Button particleSizeButton;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button texturePickButton;
		private System.Windows.Forms.PictureBox renderBox;
		private System.Windows.Forms.Button runSystemButton;
		private System.Windows.Forms.Button createButton;
		private System.Windows.Forms.ListView emitterList;
		private System.Windows.Forms.TextBox emitterNameBox;
		private System.Windows.Forms.Button emissionSpeedButton;
		/// <summary>
		/// Not wired up in InitializeComponent; the 25 ms tick handler is attached to timer1
		/// instead.
		/// </summary>
		private System.Windows.Forms.Timer renderTimer;
		private System.Windows.Forms.Button deleteEmittorButton;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Raw native pointers are not tracked by the garbage collector, so these stay null until
        /// assigned and nothing here frees them.
        /// </summary>
        unsafe HINSTANCE__* gameModule = null;
        unsafe GAME.HwndWindow* renderWindow = null;

        /// <summary>
        /// Description side of the effect. Emitters are read from it by list index, and Save
        /// serializes it.
        /// </summary>
        unsafe EffectData* effectData = null;
        /// <summary>
        /// Running instance built from effectData. Handlers that call UpdateEmitterData(effect,
        /// effectData) copy edits from the description into it.
        /// </summary>
        unsafe GAME.Effect* effect = null;
        /// <summary>
        /// Owns camera, pause, flight simulation, decals and entities. All mouse camera control
        /// goes through this pointer.
        /// </summary>
        unsafe PSBackend* backend = null;
        unsafe FileSystem* fileSystem = null;

		/// <summary>
		/// Row whose Index selects the emitter for every per-emitter handler. Those handlers
		/// dereference it without a null check, so they rely on the buttons being disabled while
		/// nothing is selected.
		/// </summary>
		ListViewItem selectedEmitterItem;
		/// <summary>
		/// Last mouse position over renderBox. Camera moves use the difference from it, so it is
		/// refreshed on every press and every move.
		/// </summary>
		int oldMouseX;
		int oldMouseY;
		private System.Windows.Forms.Button gravityButton;
		private System.Windows.Forms.Button forceButton;
		private System.Windows.Forms.Button xOffsetButton;
		private System.Windows.Forms.Button yOffsetButton;
		private System.Windows.Forms.Button zOffsetButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveEffectDialog;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ComboBox emitterTypeBox;
		private System.Windows.Forms.Label label4;

        /// <summary>
        /// File system that Save passes to CreateRSDKFile when writing the effect.
        /// </summary>
        unsafe FileSystem* sourceFileSystem = null;
        unsafe FileSystem* databaseFileSystem = null;
        private System.Windows.Forms.Button angleButton;
		private System.Windows.Forms.Button emitterSizeButton;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox loopingBox;

        /// <summary>
        /// Native string holding the save path. An empty string makes Save fall back to SaveAs.
        /// </summary>
        unsafe std.String* currentFile = null;

		/// <summary>
		/// Head of a singly linked list of opened curve windows. Each new CurveForm is pushed on
		/// the front through its next field, and the lifespan handlers walk the list to refresh
		/// them.
		/// </summary>
		CurveForm cFormList = null;

		String sourceDirectory;
		private System.Windows.Forms.CheckBox renderCheckBox;
		private System.Windows.Forms.CheckBox debugLinesBox;
		private System.Windows.Forms.Button cloneButton;
		private System.Windows.Forms.Label textureLabel;
		private System.Windows.Forms.CheckBox emitLocallyBox;
		private System.Windows.Forms.Button twirlSpeedButton;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Button velocityStretchButton;
		/// <summary>
		/// Ticks every 25 ms, which is about 40 times a second, through the handler stored in ev.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Tick delegate kept as a field instead of being created inline, so the same instance is
		/// reachable from elsewhere in the class.
		/// </summary>
		EventHandler ev; 
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox motionOrientBox;
		private System.Windows.Forms.CheckBox simFlightBox;
		private System.Windows.Forms.Button xRotButton;
		private System.Windows.Forms.Button yRotButton;
		private System.Windows.Forms.Button zRotButton;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.NumericUpDown emitterLifeSpanUpDown;
		private System.Windows.Forms.NumericUpDown particleLifeSpanUpDown;
		private System.Windows.Forms.GroupBox GlobalOptions;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.CheckBox pauseCheckBox;
		private System.Windows.Forms.CheckBox randomOrientationBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown FPSUpDown;
		private System.Windows.Forms.CheckBox flattenMotionBox;
		private System.Windows.Forms.Button frictionButton;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown initialXRotUpDown;
		private System.Windows.Forms.NumericUpDown initialYRotUpDown;
		private System.Windows.Forms.NumericUpDown initialZRotUpDown;
		private System.Windows.Forms.GroupBox lightOptionsBox;
		private System.Windows.Forms.CheckBox lightEnabledCheckBox;
		private System.Windows.Forms.Button lightColorButton;
		private System.Windows.Forms.Button lightRadiusButton;
		private System.Windows.Forms.CheckBox lightShadowsCheckBox;
		private System.Windows.Forms.Button shaderPickButton;
		private System.Windows.Forms.Label shaderLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button dropDecalPickButton;
		private System.Windows.Forms.Button dropDecalClearButton;
		private System.Windows.Forms.Label dropDecalLabel;
		private System.Windows.Forms.Label numParticlesLabel;
		private System.Windows.Forms.MenuItem removeEntityItem;
		private System.Windows.Forms.CheckBox offDuringDayCheckbox;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label maxParticlesLabel;
		/// <summary>
		/// True while the right button is held over renderBox. The mouse is then turning the
		/// camera.
		/// </summary>
		private bool rotatingCamera = false;
		private System.Windows.Forms.Button resetCameraButton;
		private System.Windows.Forms.CheckBox orientVerticallyBox;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.CheckBox lightSimpleCheckBox;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.NotifyIcon notifyIcon2;
		/// <summary>
		/// True while the left button is held over renderBox. The mouse is then panning the camera.
		/// Both flags can be set at once if both buttons are down.
		/// </summary>
		private bool movingCamera = false;

        /// <summary>
        /// Writes effectData to the path in currentFile through sourceFileSystem. currentFile must
        /// already point to a string before this is called.
        /// </summary>
        public unsafe void Save()
        {
            // When capacity is 16 or more, the characters live in the block that strptr points to;
            // below that they sit inline in buf. Either branch therefore passes the start of the
            // path text.
            if (currentFile->length < 1)
                SaveAs();
            else
                RSDK.CreateRSDKFile(effectData, currentFile->capacity >= 16 ? currentFile->strptr : &currentFile->buf, sourceFileSystem);
        }
		/// <summary>
		/// Builds and lays out every control. NumericUpDown values use Decimal's four-int form,
		/// where 65536 in the last int sets a scale of one decimal place: {1,0,0,65536} is 0.1 and
		/// {100,0,0,65536} is 10.0. Each ValueChanged handler is attached after its Value is set,
		/// so this setup fires none of them while effectData is still unset.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.deleteEmittorButton = new System.Windows.Forms.Button();
            this.createButton = new System.Windows.Forms.Button();
            this.emitterList = new System.Windows.Forms.ListView();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.orientVerticallyBox = new System.Windows.Forms.CheckBox();
            this.motionOrientBox = new System.Windows.Forms.CheckBox();
            this.frictionButton = new System.Windows.Forms.Button();
            this.randomOrientationBox = new System.Windows.Forms.CheckBox();
            this.velocityStretchButton = new System.Windows.Forms.Button();
            this.twirlSpeedButton = new System.Windows.Forms.Button();
            this.particleSizeButton = new System.Windows.Forms.Button();
            this.gravityButton = new System.Windows.Forms.Button();
            this.particleColorButton = new System.Windows.Forms.Button();
            this.rotationSpeedButton = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.particleLifeSpanUpDown = new System.Windows.Forms.NumericUpDown();
            this.emitLocallyBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.shaderLabel = new System.Windows.Forms.Label();
            this.shaderPickButton = new System.Windows.Forms.Button();
            this.initialZRotUpDown = new System.Windows.Forms.NumericUpDown();
            this.initialYRotUpDown = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.initialXRotUpDown = new System.Windows.Forms.NumericUpDown();
            this.flattenMotionBox = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.textureLabel = new System.Windows.Forms.Label();
            this.renderCheckBox = new System.Windows.Forms.CheckBox();
            this.loopingBox = new System.Windows.Forms.CheckBox();
            this.emitterSizeButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.emitterTypeBox = new System.Windows.Forms.ComboBox();
            this.forceButton = new System.Windows.Forms.Button();
            this.emissionSpeedButton = new System.Windows.Forms.Button();
            this.emitterNameBox = new System.Windows.Forms.TextBox();
            this.texturePickButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.angleButton = new System.Windows.Forms.Button();
            this.xOffsetButton = new System.Windows.Forms.Button();
            this.yOffsetButton = new System.Windows.Forms.Button();
            this.zOffsetButton = new System.Windows.Forms.Button();
            this.zRotButton = new System.Windows.Forms.Button();
            this.yRotButton = new System.Windows.Forms.Button();
            this.xRotButton = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.emitterLifeSpanUpDown = new System.Windows.Forms.NumericUpDown();
            this.FPSUpDown = new System.Windows.Forms.NumericUpDown();
            this.simFlightBox = new System.Windows.Forms.CheckBox();
            this.debugLinesBox = new System.Windows.Forms.CheckBox();
            this.renderBox = new System.Windows.Forms.PictureBox();
            this.runSystemButton = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cloneButton = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.removeEntityItem = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.GlobalOptions = new System.Windows.Forms.GroupBox();
            this.resetCameraButton = new System.Windows.Forms.Button();
            this.maxParticlesLabel = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.numParticlesLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pauseCheckBox = new System.Windows.Forms.CheckBox();
            this.lightOptionsBox = new System.Windows.Forms.GroupBox();
            this.lightSimpleCheckBox = new System.Windows.Forms.CheckBox();
            this.offDuringDayCheckbox = new System.Windows.Forms.CheckBox();
            this.lightShadowsCheckBox = new System.Windows.Forms.CheckBox();
            this.lightRadiusButton = new System.Windows.Forms.Button();
            this.lightColorButton = new System.Windows.Forms.Button();
            this.lightEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.notifyIcon2 = new System.Windows.Forms.NotifyIcon(this.components);
            this.dropDecalLabel = new System.Windows.Forms.Label();
            this.dropDecalPickButton = new System.Windows.Forms.Button();
            this.dropDecalClearButton = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.particleLifeSpanUpDown)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.initialZRotUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.initialYRotUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.initialXRotUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emitterLifeSpanUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FPSUpDown)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.GlobalOptions.SuspendLayout();
            this.lightOptionsBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // deleteEmittorButton
            // 
            this.deleteEmittorButton.Location = new System.Drawing.Point(112, 416);
            this.deleteEmittorButton.Name = "deleteEmittorButton";
            this.deleteEmittorButton.Size = new System.Drawing.Size(88, 24);
            this.deleteEmittorButton.TabIndex = 18;
            this.deleteEmittorButton.Text = "Delete";
            this.deleteEmittorButton.Click += new System.EventHandler(this.deleteEmittorButton_Click);
            // 
            // createButton
            // 
            this.createButton.Location = new System.Drawing.Point(16, 384);
            this.createButton.Name = "createButton";
            this.createButton.Size = new System.Drawing.Size(184, 24);
            this.createButton.TabIndex = 17;
            this.createButton.Text = "Create New";
            this.createButton.Click += new System.EventHandler(this.createButton_Click_1);
            // 
            // emitterList
            // 
            this.emitterList.AutoArrange = false;
            this.emitterList.FullRowSelect = true;
            this.emitterList.GridLines = true;
            this.emitterList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.emitterList.HideSelection = false;
            this.emitterList.Location = new System.Drawing.Point(8, 16);
            this.emitterList.MultiSelect = false;
            this.emitterList.Name = "emitterList";
            this.emitterList.Size = new System.Drawing.Size(192, 360);
            this.emitterList.TabIndex = 0;
            this.emitterList.View = System.Windows.Forms.View.List;
            this.emitterList.SelectedIndexChanged += new System.EventHandler(this.emitterList_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.orientVerticallyBox);
            this.groupBox2.Controls.Add(this.motionOrientBox);
            this.groupBox2.Controls.Add(this.frictionButton);
            this.groupBox2.Controls.Add(this.randomOrientationBox);
            this.groupBox2.Controls.Add(this.velocityStretchButton);
            this.groupBox2.Controls.Add(this.twirlSpeedButton);
            this.groupBox2.Controls.Add(this.particleSizeButton);
            this.groupBox2.Controls.Add(this.gravityButton);
            this.groupBox2.Controls.Add(this.particleColorButton);
            this.groupBox2.Controls.Add(this.rotationSpeedButton);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.particleLifeSpanUpDown);
            this.groupBox2.Location = new System.Drawing.Point(568, 456);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(328, 136);
            this.groupBox2.TabIndex = 23;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Particle Options";
            // 
            // orientVerticallyBox
            // 
            this.orientVerticallyBox.Location = new System.Drawing.Point(232, 16);
            this.orientVerticallyBox.Name = "orientVerticallyBox";
            this.orientVerticallyBox.Size = new System.Drawing.Size(104, 22);
            this.orientVerticallyBox.TabIndex = 53;
            this.orientVerticallyBox.Text = "Orient Vertically";
            this.orientVerticallyBox.CheckedChanged += new System.EventHandler(this.orientVerticallyBox_CheckedChanged);
            // 
            // motionOrientBox
            // 
            this.motionOrientBox.Enabled = false;
            this.motionOrientBox.Location = new System.Drawing.Point(224, 104);
            this.motionOrientBox.Name = "motionOrientBox";
            this.motionOrientBox.Size = new System.Drawing.Size(92, 24);
            this.motionOrientBox.TabIndex = 50;
            this.motionOrientBox.Text = "Motion Orient";
            this.motionOrientBox.CheckedChanged += new System.EventHandler(this.motionOrientBox_CheckedChanged);
            // 
            // frictionButton
            // 
            this.frictionButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.frictionButton.Enabled = false;
            this.frictionButton.Location = new System.Drawing.Point(8, 104);
            this.frictionButton.Name = "frictionButton";
            this.frictionButton.Size = new System.Drawing.Size(88, 24);
            this.frictionButton.TabIndex = 52;
            this.frictionButton.Text = "Friction";
            this.frictionButton.Click += new System.EventHandler(this.frictionButton_Click);
            // 
            // randomOrientationBox
            // 
            this.randomOrientationBox.Enabled = false;
            this.randomOrientationBox.Location = new System.Drawing.Point(104, 104);
            this.randomOrientationBox.Name = "randomOrientationBox";
            this.randomOrientationBox.Size = new System.Drawing.Size(128, 24);
            this.randomOrientationBox.TabIndex = 51;
            this.randomOrientationBox.Text = "Random Orientation";
            this.randomOrientationBox.CheckedChanged += new System.EventHandler(this.randomOrientationBox_CheckedChanged);
            // 
            // velocityStretchButton
            // 
            this.velocityStretchButton.Enabled = false;
            this.velocityStretchButton.Location = new System.Drawing.Point(232, 72);
            this.velocityStretchButton.Name = "velocityStretchButton";
            this.velocityStretchButton.Size = new System.Drawing.Size(88, 24);
            this.velocityStretchButton.TabIndex = 28;
            this.velocityStretchButton.Text = "Stretch";
            this.velocityStretchButton.Click += new System.EventHandler(this.velocityStretchButton_Click);
            // 
            // twirlSpeedButton
            // 
            this.twirlSpeedButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.twirlSpeedButton.Enabled = false;
            this.twirlSpeedButton.Location = new System.Drawing.Point(232, 40);
            this.twirlSpeedButton.Name = "twirlSpeedButton";
            this.twirlSpeedButton.Size = new System.Drawing.Size(88, 24);
            this.twirlSpeedButton.TabIndex = 27;
            this.twirlSpeedButton.Text = "Twirl";
            this.twirlSpeedButton.Click += new System.EventHandler(this.twirlSpeedButton_Click);
            // 
            // particleSizeButton
            // 
            this.particleSizeButton.Location = new System.Drawing.Point(8, 40);
            this.particleSizeButton.Name = "particleSizeButton";
            this.particleSizeButton.Size = new System.Drawing.Size(88, 24);
            this.particleSizeButton.TabIndex = 13;
            this.particleSizeButton.Text = "Size";
            this.particleSizeButton.Click += new System.EventHandler(this.particleSizeButton_Click);
            // 
            // gravityButton
            // 
            this.gravityButton.Location = new System.Drawing.Point(120, 72);
            this.gravityButton.Name = "gravityButton";
            this.gravityButton.Size = new System.Drawing.Size(88, 24);
            this.gravityButton.TabIndex = 18;
            this.gravityButton.Text = "Gravity ";
            this.gravityButton.Click += new System.EventHandler(this.gravityButton_Click);
            // 
            // particleColorButton
            // 
            this.particleColorButton.Location = new System.Drawing.Point(8, 72);
            this.particleColorButton.Name = "particleColorButton";
            this.particleColorButton.Size = new System.Drawing.Size(88, 24);
            this.particleColorButton.TabIndex = 15;
            this.particleColorButton.Text = "Color/Alpha";
            this.particleColorButton.Click += new System.EventHandler(this.particleColorButton_Click);
            // 
            // rotationSpeedButton
            // 
            this.rotationSpeedButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.rotationSpeedButton.Enabled = false;
            this.rotationSpeedButton.Location = new System.Drawing.Point(120, 40);
            this.rotationSpeedButton.Name = "rotationSpeedButton";
            this.rotationSpeedButton.Size = new System.Drawing.Size(88, 24);
            this.rotationSpeedButton.TabIndex = 14;
            this.rotationSpeedButton.Text = "Rotation";
            this.rotationSpeedButton.Click += new System.EventHandler(this.rotationSpeedButton_Click);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 16);
            this.label5.TabIndex = 20;
            this.label5.Text = "Particle Life Span:";
            // 
            // particleLifeSpanUpDown
            // 
            this.particleLifeSpanUpDown.DecimalPlaces = 1;
            this.particleLifeSpanUpDown.Increment = new System.Decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.particleLifeSpanUpDown.Location = new System.Drawing.Point(120, 16);
            this.particleLifeSpanUpDown.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.particleLifeSpanUpDown.Name = "particleLifeSpanUpDown";
            this.particleLifeSpanUpDown.Size = new System.Drawing.Size(64, 20);
            this.particleLifeSpanUpDown.TabIndex = 31;
            this.particleLifeSpanUpDown.Value = new System.Decimal(new int[] {
            100,
            0,
            0,
            65536});
            this.particleLifeSpanUpDown.ValueChanged += new System.EventHandler(this.particleLifeSpanUpDown_ValueChanged);
            // 
            // emitLocallyBox
            // 
            this.emitLocallyBox.Location = new System.Drawing.Point(232, 200);
            this.emitLocallyBox.Name = "emitLocallyBox";
            this.emitLocallyBox.Size = new System.Drawing.Size(88, 24);
            this.emitLocallyBox.TabIndex = 27;
            this.emitLocallyBox.Text = "Emit Locally";
            this.emitLocallyBox.CheckedChanged += new System.EventHandler(this.emitLocallyBox_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.shaderLabel);
            this.groupBox1.Controls.Add(this.shaderPickButton);
            this.groupBox1.Controls.Add(this.dropDecalLabel);
            this.groupBox1.Controls.Add(this.dropDecalPickButton);
            this.groupBox1.Controls.Add(this.dropDecalClearButton);
            this.groupBox1.Controls.Add(this.initialZRotUpDown);
            this.groupBox1.Controls.Add(this.initialYRotUpDown);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.initialXRotUpDown);
            this.groupBox1.Controls.Add(this.flattenMotionBox);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.textureLabel);
            this.groupBox1.Controls.Add(this.renderCheckBox);
            this.groupBox1.Controls.Add(this.loopingBox);
            this.groupBox1.Controls.Add(this.emitterSizeButton);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.emitterTypeBox);
            this.groupBox1.Controls.Add(this.forceButton);
            this.groupBox1.Controls.Add(this.emissionSpeedButton);
            this.groupBox1.Controls.Add(this.emitterNameBox);
            this.groupBox1.Controls.Add(this.texturePickButton);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.emitLocallyBox);
            this.groupBox1.Controls.Add(this.angleButton);
            this.groupBox1.Controls.Add(this.xOffsetButton);
            this.groupBox1.Controls.Add(this.yOffsetButton);
            this.groupBox1.Controls.Add(this.zOffsetButton);
            this.groupBox1.Controls.Add(this.zRotButton);
            this.groupBox1.Controls.Add(this.yRotButton);
            this.groupBox1.Controls.Add(this.xRotButton);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.emitterLifeSpanUpDown);
            this.groupBox1.Controls.Add(this.FPSUpDown);
            this.groupBox1.Location = new System.Drawing.Point(568, 104);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(328, 352);
            this.groupBox1.TabIndex = 22;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Emitter Options";
            // 
            // shaderLabel
            // 
            this.shaderLabel.Location = new System.Drawing.Point(8, 116);
            this.shaderLabel.Name = "shaderLabel";
            this.shaderLabel.Size = new System.Drawing.Size(304, 16);
            this.shaderLabel.TabIndex = 62;
            this.shaderLabel.Text = "[No Shader]";
            // 
            // shaderPickButton
            // 
            this.shaderPickButton.Location = new System.Drawing.Point(8, 88);
            this.shaderPickButton.Name = "shaderPickButton";
            this.shaderPickButton.Size = new System.Drawing.Size(80, 24);
            this.shaderPickButton.TabIndex = 61;
            this.shaderPickButton.Text = "Pick Shader";
            this.shaderPickButton.Click += new System.EventHandler(this.shaderPickButton_Click);
            // 
            // dropDecalLabel
            // 
            this.dropDecalLabel.Location = new System.Drawing.Point(8, 131);
            this.dropDecalLabel.Name = "dropDecalLabel";
            this.dropDecalLabel.Size = new System.Drawing.Size(304, 16);
            this.dropDecalLabel.TabIndex = 62;
            this.dropDecalLabel.Text = "[No Drop Decal]";
            // 
            // dropDecalPickButton
            // 
            this.dropDecalPickButton.Location = new System.Drawing.Point(120, 88);
            this.dropDecalPickButton.Name = "dropDecalPickButton";
            this.dropDecalPickButton.Size = new System.Drawing.Size(140, 24);
            this.dropDecalPickButton.TabIndex = 61;
            this.dropDecalPickButton.Text = "Pick Drop Decal";
            this.dropDecalPickButton.Click += new System.EventHandler(this.dropDecalPickButton_Click);
            // 
            // dropDecalClearButton
            // 
            this.dropDecalClearButton.Location = new System.Drawing.Point(270, 88);
            this.dropDecalClearButton.Name = "dropDecalClearButton";
            this.dropDecalClearButton.Size = new System.Drawing.Size(40, 24);
            this.dropDecalClearButton.TabIndex = 61;
            this.dropDecalClearButton.Text = "Clear";
            this.dropDecalClearButton.Click += new System.EventHandler(this.dropDecalClearButton_Click);
            // 
            // initialZRotUpDown
            // 
            this.initialZRotUpDown.Location = new System.Drawing.Point(232, 328);
            this.initialZRotUpDown.Maximum = new System.Decimal(new int[] {
            360,
            0,
            0,
            0});
            this.initialZRotUpDown.Name = "initialZRotUpDown";
            this.initialZRotUpDown.Size = new System.Drawing.Size(48, 20);
            this.initialZRotUpDown.TabIndex = 60;
            this.initialZRotUpDown.ValueChanged += new System.EventHandler(this.initialZRotUpDown_ValueChanged);
            // 
            // initialYRotUpDown
            // 
            this.initialYRotUpDown.Location = new System.Drawing.Point(176, 328);
            this.initialYRotUpDown.Maximum = new System.Decimal(new int[] {
            360,
            0,
            0,
            0});
            this.initialYRotUpDown.Name = "initialYRotUpDown";
            this.initialYRotUpDown.Size = new System.Drawing.Size(48, 20);
            this.initialYRotUpDown.TabIndex = 58;
            this.initialYRotUpDown.ValueChanged += new System.EventHandler(this.initialYRotUpDown_ValueChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(32, 328);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(80, 16);
            this.label6.TabIndex = 55;
            this.label6.Text = "Initial Rotation:";
            // 
            // initialXRotUpDown
            // 
            this.initialXRotUpDown.Location = new System.Drawing.Point(120, 328);
            this.initialXRotUpDown.Maximum = new System.Decimal(new int[] {
            360,
            0,
            0,
            0});
            this.initialXRotUpDown.Name = "initialXRotUpDown";
            this.initialXRotUpDown.Size = new System.Drawing.Size(48, 20);
            this.initialXRotUpDown.TabIndex = 56;
            this.initialXRotUpDown.ValueChanged += new System.EventHandler(this.initialXRotUpDown_ValueChanged);
            // 
            // flattenMotionBox
            // 
            this.flattenMotionBox.Enabled = false;
            this.flattenMotionBox.Location = new System.Drawing.Point(120, 176);
            this.flattenMotionBox.Name = "flattenMotionBox";
            this.flattenMotionBox.Size = new System.Drawing.Size(96, 24);
            this.flattenMotionBox.TabIndex = 54;
            this.flattenMotionBox.Text = "Flatten Motion";
            this.flattenMotionBox.CheckedChanged += new System.EventHandler(this.flattenMotionBox_CheckedChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(112, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(112, 18);
            this.label3.TabIndex = 53;
            this.label3.Text = "Frames Per Second:";
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(16, 200);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(72, 24);
            this.checkBox1.TabIndex = 50;
            this.checkBox1.Text = "Implode";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // textureLabel
            // 
            this.textureLabel.Location = new System.Drawing.Point(8, 68);
            this.textureLabel.Name = "textureLabel";
            this.textureLabel.Size = new System.Drawing.Size(312, 16);
            this.textureLabel.TabIndex = 49;
            this.textureLabel.Text = "[No Texture]";
            // 
            // renderCheckBox
            // 
            this.renderCheckBox.Checked = true;
            this.renderCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.renderCheckBox.Location = new System.Drawing.Point(232, 176);
            this.renderCheckBox.Name = "renderCheckBox";
            this.renderCheckBox.Size = new System.Drawing.Size(72, 24);
            this.renderCheckBox.TabIndex = 40;
            this.renderCheckBox.Text = "Render";
            this.renderCheckBox.CheckedChanged += new System.EventHandler(this.renderCheckBox_CheckedChanged);
            // 
            // loopingBox
            // 
            this.loopingBox.Location = new System.Drawing.Point(16, 176);
            this.loopingBox.Name = "loopingBox";
            this.loopingBox.Size = new System.Drawing.Size(88, 22);
            this.loopingBox.TabIndex = 34;
            this.loopingBox.Text = "Looping";
            this.loopingBox.CheckedChanged += new System.EventHandler(this.loopingBox_CheckedChanged);
            // 
            // emitterSizeButton
            // 
            this.emitterSizeButton.Location = new System.Drawing.Point(8, 232);
            this.emitterSizeButton.Name = "emitterSizeButton";
            this.emitterSizeButton.Size = new System.Drawing.Size(88, 24);
            this.emitterSizeButton.TabIndex = 33;
            this.emitterSizeButton.Text = "Emitter Size";
            this.emitterSizeButton.Click += new System.EventHandler(this.emitterSizeButton_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 152);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 16);
            this.label4.TabIndex = 29;
            this.label4.Text = "Type:";
            // 
            // emitterTypeBox
            // 
            this.emitterTypeBox.Items.AddRange(new object[] {
            "Sphere",
            "Plane",
            "Circle",
            "Line",
            "Shell",
            "Skeleton"});
            this.emitterTypeBox.Location = new System.Drawing.Point(56, 152);
            this.emitterTypeBox.Name = "emitterTypeBox";
            this.emitterTypeBox.Size = new System.Drawing.Size(80, 21);
            this.emitterTypeBox.TabIndex = 27;
            this.emitterTypeBox.Text = "Sphere";
            this.emitterTypeBox.SelectedIndexChanged += new System.EventHandler(this.emitterTypeBox_SelectedIndexChanged);
            // 
            // forceButton
            // 
            this.forceButton.Location = new System.Drawing.Point(120, 200);
            this.forceButton.Name = "forceButton";
            this.forceButton.Size = new System.Drawing.Size(88, 24);
            this.forceButton.TabIndex = 17;
            this.forceButton.Text = "Velocity";
            this.forceButton.Click += new System.EventHandler(this.forceButton_Click);
            // 
            // emissionSpeedButton
            // 
            this.emissionSpeedButton.Location = new System.Drawing.Point(232, 232);
            this.emissionSpeedButton.Name = "emissionSpeedButton";
            this.emissionSpeedButton.Size = new System.Drawing.Size(88, 24);
            this.emissionSpeedButton.TabIndex = 16;
            this.emissionSpeedButton.Text = "Emit Rate";
            this.emissionSpeedButton.Click += new System.EventHandler(this.emissionSpeedButton_Click);
            // 
            // emitterNameBox
            // 
            this.emitterNameBox.Location = new System.Drawing.Point(56, 16);
            this.emitterNameBox.Name = "emitterNameBox";
            this.emitterNameBox.Size = new System.Drawing.Size(256, 20);
            this.emitterNameBox.TabIndex = 10;
            this.emitterNameBox.Text = "";
            this.emitterNameBox.TextChanged += new System.EventHandler(this.emitterNameBox_TextChanged);
            // 
            // texturePickButton
            // 
            this.texturePickButton.Location = new System.Drawing.Point(8, 40);
            this.texturePickButton.Name = "texturePickButton";
            this.texturePickButton.Size = new System.Drawing.Size(80, 24);
            this.texturePickButton.TabIndex = 8;
            this.texturePickButton.Text = "Pick Texture";
            this.texturePickButton.Click += new System.EventHandler(this.texturePickButton_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 24);
            this.label2.TabIndex = 12;
            this.label2.Text = "Name:";
            // 
            // angleButton
            // 
            this.angleButton.Location = new System.Drawing.Point(120, 232);
            this.angleButton.Name = "angleButton";
            this.angleButton.Size = new System.Drawing.Size(88, 24);
            this.angleButton.TabIndex = 34;
            this.angleButton.Text = "Emit Angle";
            this.angleButton.Click += new System.EventHandler(this.angleButton_Click);
            // 
            // xOffsetButton
            // 
            this.xOffsetButton.Location = new System.Drawing.Point(8, 264);
            this.xOffsetButton.Name = "xOffsetButton";
            this.xOffsetButton.Size = new System.Drawing.Size(88, 24);
            this.xOffsetButton.TabIndex = 19;
            this.xOffsetButton.Text = "X Offset";
            this.xOffsetButton.Click += new System.EventHandler(this.xOffsetButton_Click);
            // 
            // yOffsetButton
            // 
            this.yOffsetButton.Location = new System.Drawing.Point(120, 264);
            this.yOffsetButton.Name = "yOffsetButton";
            this.yOffsetButton.Size = new System.Drawing.Size(88, 24);
            this.yOffsetButton.TabIndex = 20;
            this.yOffsetButton.Text = "Y Offset";
            this.yOffsetButton.Click += new System.EventHandler(this.yOffsetButton_Click);
            // 
            // zOffsetButton
            // 
            this.zOffsetButton.Location = new System.Drawing.Point(232, 264);
            this.zOffsetButton.Name = "zOffsetButton";
            this.zOffsetButton.Size = new System.Drawing.Size(88, 24);
            this.zOffsetButton.TabIndex = 21;
            this.zOffsetButton.Text = "Z Offset";
            this.zOffsetButton.Click += new System.EventHandler(this.zOffsetButton_Click);
            // 
            // zRotButton
            // 
            this.zRotButton.Enabled = false;
            this.zRotButton.Location = new System.Drawing.Point(232, 296);
            this.zRotButton.Name = "zRotButton";
            this.zRotButton.Size = new System.Drawing.Size(88, 24);
            this.zRotButton.TabIndex = 24;
            this.zRotButton.Text = "Z Rotation";
            this.zRotButton.Click += new System.EventHandler(this.zRotButton_Click);
            // 
            // yRotButton
            // 
            this.yRotButton.Enabled = false;
            this.yRotButton.Location = new System.Drawing.Point(120, 296);
            this.yRotButton.Name = "yRotButton";
            this.yRotButton.Size = new System.Drawing.Size(88, 24);
            this.yRotButton.TabIndex = 23;
            this.yRotButton.Text = "Y Rotation";
            this.yRotButton.Click += new System.EventHandler(this.yRotButton_Click);
            // 
            // xRotButton
            // 
            this.xRotButton.Enabled = false;
            this.xRotButton.Location = new System.Drawing.Point(8, 296);
            this.xRotButton.Name = "xRotButton";
            this.xRotButton.Size = new System.Drawing.Size(88, 24);
            this.xRotButton.TabIndex = 22;
            this.xRotButton.Text = "X Rotation";
            this.xRotButton.Click += new System.EventHandler(this.xRotButton_Click);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(136, 152);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(96, 18);
            this.label7.TabIndex = 29;
            this.label7.Text = "Emitter Life Span:";
            // 
            // emitterLifeSpanUpDown
            // 
            this.emitterLifeSpanUpDown.DecimalPlaces = 1;
            this.emitterLifeSpanUpDown.Increment = new System.Decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.emitterLifeSpanUpDown.Location = new System.Drawing.Point(248, 152);
            this.emitterLifeSpanUpDown.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.emitterLifeSpanUpDown.Name = "emitterLifeSpanUpDown";
            this.emitterLifeSpanUpDown.Size = new System.Drawing.Size(64, 20);
            this.emitterLifeSpanUpDown.TabIndex = 30;
            this.emitterLifeSpanUpDown.Value = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
            this.emitterLifeSpanUpDown.ValueChanged += new System.EventHandler(this.emitterLifeSpanUpDown_ValueChanged);
            // 
            // FPSUpDown
            // 
            this.FPSUpDown.DecimalPlaces = 1;
            this.FPSUpDown.Increment = new System.Decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.FPSUpDown.Location = new System.Drawing.Point(240, 42);
            this.FPSUpDown.Name = "FPSUpDown";
            this.FPSUpDown.Size = new System.Drawing.Size(64, 20);
            this.FPSUpDown.TabIndex = 52;
            this.FPSUpDown.Value = new System.Decimal(new int[] {
            100,
            0,
            0,
            65536});
            this.FPSUpDown.ValueChanged += new System.EventHandler(this.FPSUpDown_ValueChanged);
            // 
            // simFlightBox
            // 
            this.simFlightBox.Location = new System.Drawing.Point(112, 16);
            this.simFlightBox.Name = "simFlightBox";
            this.simFlightBox.TabIndex = 51;
            this.simFlightBox.Text = "Simulate Flight";
            this.simFlightBox.CheckedChanged += new System.EventHandler(this.simFlightBox_CheckedChanged);
            // 
            // debugLinesBox
            // 
            this.debugLinesBox.Checked = true;
            this.debugLinesBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.debugLinesBox.Location = new System.Drawing.Point(16, 16);
            this.debugLinesBox.Name = "debugLinesBox";
            this.debugLinesBox.Size = new System.Drawing.Size(88, 22);
            this.debugLinesBox.TabIndex = 47;
            this.debugLinesBox.Text = "Debug Lines";
            this.debugLinesBox.CheckedChanged += new System.EventHandler(this.debugLinesBox_CheckedChanged);
            // 
            // renderBox
            // 
            this.renderBox.Location = new System.Drawing.Point(8, 8);
            this.renderBox.Name = "renderBox";
            this.renderBox.Size = new System.Drawing.Size(550, 580);
            this.renderBox.TabIndex = 2;
            this.renderBox.TabStop = false;
            this.renderBox.Click += new System.EventHandler(this.renderBox_Click);
            this.renderBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.renderBox_MouseUp);
            this.renderBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.renderBox_MouseMove);
            this.renderBox.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.renderBox_MouseWheel);
            this.renderBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.renderBox_MouseDown);
            // 
            // runSystemButton
            // 
            this.runSystemButton.Font = new System.Drawing.Font("Sylfaen", 11.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.runSystemButton.Location = new System.Drawing.Point(224, 40);
            this.runSystemButton.Name = "runSystemButton";
            this.runSystemButton.Size = new System.Drawing.Size(96, 40);
            this.runSystemButton.TabIndex = 4;
            this.runSystemButton.Text = "Run System";
            this.runSystemButton.Click += new System.EventHandler(this.runSystemButton_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cloneButton);
            this.groupBox3.Controls.Add(this.emitterList);
            this.groupBox3.Controls.Add(this.deleteEmittorButton);
            this.groupBox3.Controls.Add(this.createButton);
            this.groupBox3.Location = new System.Drawing.Point(904, 8);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(208, 448);
            this.groupBox3.TabIndex = 27;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Effect Options";
            // 
            // cloneButton
            // 
            this.cloneButton.Enabled = false;
            this.cloneButton.Location = new System.Drawing.Point(16, 416);
            this.cloneButton.Name = "cloneButton";
            this.cloneButton.Size = new System.Drawing.Size(88, 24);
            this.cloneButton.TabIndex = 19;
            this.cloneButton.Text = "Clone";
            this.cloneButton.Click += new System.EventHandler(this.cloneButton_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.removeEntityItem,
            this.menuItem3,
            this.menuItem4,
            this.menuItem5});
            this.menuItem1.Text = "Options";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "Insert Entity";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // removeEntityItem
            // 
            this.removeEntityItem.Index = 1;
            this.removeEntityItem.Text = "Remove Entity";
            this.removeEntityItem.Click += new System.EventHandler(this.removeEntityItem_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "Background Color";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "Reload Resources";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 25;
            ev = new EventHandler(this.timer1_Tick_1);
            this.timer1.Tick += ev;
            // 
            // GlobalOptions
            // 
            this.GlobalOptions.Controls.Add(this.resetCameraButton);
            this.GlobalOptions.Controls.Add(this.maxParticlesLabel);
            this.GlobalOptions.Controls.Add(this.label9);
            this.GlobalOptions.Controls.Add(this.numParticlesLabel);
            this.GlobalOptions.Controls.Add(this.label1);
            this.GlobalOptions.Controls.Add(this.pauseCheckBox);
            this.GlobalOptions.Controls.Add(this.debugLinesBox);
            this.GlobalOptions.Controls.Add(this.simFlightBox);
            this.GlobalOptions.Controls.Add(this.runSystemButton);
            this.GlobalOptions.Location = new System.Drawing.Point(568, 8);
            this.GlobalOptions.Name = "GlobalOptions";
            this.GlobalOptions.Size = new System.Drawing.Size(328, 88);
            this.GlobalOptions.TabIndex = 31;
            this.GlobalOptions.TabStop = false;
            this.GlobalOptions.Text = "Global Options";
            // 
            // resetCameraButton
            // 
            this.resetCameraButton.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.resetCameraButton.Location = new System.Drawing.Point(136, 40);
            this.resetCameraButton.Name = "resetCameraButton";
            this.resetCameraButton.Size = new System.Drawing.Size(72, 40);
            this.resetCameraButton.TabIndex = 60;
            this.resetCameraButton.Text = "Reset Camera";
            this.resetCameraButton.Click += new System.EventHandler(this.resetCameraButton_Click);
            // 
            // maxParticlesLabel
            // 
            this.maxParticlesLabel.Location = new System.Drawing.Point(80, 56);
            this.maxParticlesLabel.Name = "maxParticlesLabel";
            this.maxParticlesLabel.Size = new System.Drawing.Size(48, 16);
            this.maxParticlesLabel.TabIndex = 59;
            this.maxParticlesLabel.Text = "0";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 56);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(80, 24);
            this.label9.TabIndex = 58;
            this.label9.Text = "Max Particles:";
            // 
            // numParticlesLabel
            // 
            this.numParticlesLabel.Location = new System.Drawing.Point(80, 40);
            this.numParticlesLabel.Name = "numParticlesLabel";
            this.numParticlesLabel.Size = new System.Drawing.Size(48, 16);
            this.numParticlesLabel.TabIndex = 57;
            this.numParticlesLabel.Text = "999999";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 24);
            this.label1.TabIndex = 55;
            this.label1.Text = "Num Particles:";
            // 
            // pauseCheckBox
            // 
            this.pauseCheckBox.Location = new System.Drawing.Point(224, 16);
            this.pauseCheckBox.Name = "pauseCheckBox";
            this.pauseCheckBox.Size = new System.Drawing.Size(96, 24);
            this.pauseCheckBox.TabIndex = 54;
            this.pauseCheckBox.Text = "Pause";
            this.pauseCheckBox.CheckedChanged += new System.EventHandler(this.pauseCheckBox_CheckedChanged);
            // 
            // lightOptionsBox
            // 
            this.lightOptionsBox.Controls.Add(this.lightSimpleCheckBox);
            this.lightOptionsBox.Controls.Add(this.offDuringDayCheckbox);
            this.lightOptionsBox.Controls.Add(this.lightShadowsCheckBox);
            this.lightOptionsBox.Controls.Add(this.lightRadiusButton);
            this.lightOptionsBox.Controls.Add(this.lightColorButton);
            this.lightOptionsBox.Controls.Add(this.lightEnabledCheckBox);
            this.lightOptionsBox.Location = new System.Drawing.Point(904, 456);
            this.lightOptionsBox.Name = "lightOptionsBox";
            this.lightOptionsBox.Size = new System.Drawing.Size(208, 136);
            this.lightOptionsBox.TabIndex = 32;
            this.lightOptionsBox.TabStop = false;
            this.lightOptionsBox.Text = "Light Options";
            // 
            // lightSimpleCheckBox
            // 
            this.lightSimpleCheckBox.Location = new System.Drawing.Point(120, 40);
            this.lightSimpleCheckBox.Name = "lightSimpleCheckBox";
            this.lightSimpleCheckBox.Size = new System.Drawing.Size(80, 24);
            this.lightSimpleCheckBox.TabIndex = 32;
            this.lightSimpleCheckBox.Text = "Simple";
            this.lightSimpleCheckBox.CheckedChanged += new System.EventHandler(this.lightSimpleCheckBox_CheckedChanged);
            // 
            // offDuringDayCheckbox
            // 
            this.offDuringDayCheckbox.Enabled = false;
            this.offDuringDayCheckbox.Location = new System.Drawing.Point(16, 44);
            this.offDuringDayCheckbox.Name = "offDuringDayCheckbox";
            this.offDuringDayCheckbox.Size = new System.Drawing.Size(104, 16);
            this.offDuringDayCheckbox.TabIndex = 31;
            this.offDuringDayCheckbox.Text = "Off During Day";
            this.offDuringDayCheckbox.CheckedChanged += new System.EventHandler(this.offDuringDayCheckBox_CheckedChanged);
            // 
            // lightShadowsCheckBox
            // 
            this.lightShadowsCheckBox.Location = new System.Drawing.Point(120, 16);
            this.lightShadowsCheckBox.Name = "lightShadowsCheckBox";
            this.lightShadowsCheckBox.Size = new System.Drawing.Size(72, 16);
            this.lightShadowsCheckBox.TabIndex = 30;
            this.lightShadowsCheckBox.Text = "Shadows";
            this.lightShadowsCheckBox.CheckedChanged += new System.EventHandler(this.lightShadowsCheckBox_CheckedChanged);
            // 
            // lightRadiusButton
            // 
            this.lightRadiusButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.lightRadiusButton.Enabled = false;
            this.lightRadiusButton.Location = new System.Drawing.Point(112, 104);
            this.lightRadiusButton.Name = "lightRadiusButton";
            this.lightRadiusButton.Size = new System.Drawing.Size(88, 24);
            this.lightRadiusButton.TabIndex = 29;
            this.lightRadiusButton.Text = "Radius";
            this.lightRadiusButton.Click += new System.EventHandler(this.lightRadiusButton_Click);
            // 
            // lightColorButton
            // 
            this.lightColorButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.lightColorButton.Enabled = false;
            this.lightColorButton.Location = new System.Drawing.Point(8, 104);
            this.lightColorButton.Name = "lightColorButton";
            this.lightColorButton.Size = new System.Drawing.Size(88, 24);
            this.lightColorButton.TabIndex = 28;
            this.lightColorButton.Text = "Color";
            this.lightColorButton.Click += new System.EventHandler(this.lightColorButton_Click);
            // 
            // lightEnabledCheckBox
            // 
            this.lightEnabledCheckBox.Location = new System.Drawing.Point(16, 16);
            this.lightEnabledCheckBox.Name = "lightEnabledCheckBox";
            this.lightEnabledCheckBox.Size = new System.Drawing.Size(80, 16);
            this.lightEnabledCheckBox.TabIndex = 0;
            this.lightEnabledCheckBox.Text = "Enabled";
            this.lightEnabledCheckBox.CheckedChanged += new System.EventHandler(this.lightEnabledCheckBox_CheckedChanged);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 4;
            this.menuItem5.Text = "Insert Background Image";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // notifyIcon2
            // 
            this.notifyIcon2.Text = "notifyIcon2";
            this.notifyIcon2.Visible = true;
            // 
            // EditorForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(1114, 595);
            this.ControlBox = false;
            this.Controls.Add(this.lightOptionsBox);
            this.Controls.Add(this.GlobalOptions);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.renderBox);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "EditorForm";
            this.Text = "Editor";
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.particleLifeSpanUpDown)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.initialZRotUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.initialYRotUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.initialXRotUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emitterLifeSpanUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FPSUpDown)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.GlobalOptions.ResumeLayout(false);
            this.lightOptionsBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		private void renderBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Focus is needed because MouseWheel events go to the focused control. Without it,
			// renderBox_MouseWheel would not fire.
			renderBox.Focus();
			// Capturing keeps MouseMove and MouseUp coming to renderBox even after the cursor
			// leaves it. A release outside the box still clears the camera flags.
			renderBox.Capture = true;
			if(e.Button == MouseButtons.Right)
				rotatingCamera = true;
			if(e.Button == MouseButtons.Left)
				movingCamera = true;

			// Seeds the previous position at the press point, so the first move measures from
			// there and not from a stale position.
			oldMouseX = e.X;
			oldMouseY = e.Y;
		}

		private void renderBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Clears only the flag for the released button. With both buttons held, releasing one
			// leaves the other mode running.
			renderBox.Capture = false;
			if(e.Button == MouseButtons.Right)
				rotatingCamera = false;
			if(e.Button == MouseButtons.Left)
				movingCamera = false;
			
		}

        private unsafe void renderBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (rotatingCamera)
            {
                // Each pixel of movement is passed through DegreesToRadians, so it counts as one
                // degree. Moving 10 pixels down pitches by the radian value of 10 degrees, and
                // vertical motion drives pitch while horizontal motion drives yaw.
                Module1.RotatePitch(backend, Module1.DegreesToRadians(e.Y - oldMouseY));
                Module1.RotateYaw(backend, Module1.DegreesToRadians(e.X - oldMouseX));
            }
            if (movingCamera)
            {
                // Panning passes the raw pixel deltas. A 5-pixel drag to the left sends -5 to
                // PanHorizontal.
                Module1.PanVertical(backend, (e.Y - oldMouseY));
                Module1.PanHorizontal(backend, (e.X - oldMouseX));
            }


            // Updated even when no button is held, so the next drag starts from the current point.
            oldMouseY = e.Y;
            oldMouseX = e.X;
        }

        private unsafe void renderBox_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Delta is passed unscaled. A standard wheel notch reports 120, or -120 when rolled
            // the other way.
            Module1.Zoom(backend, e.Delta);
        }

        private unsafe void particleSizeButton_Click(object sender, System.EventArgs e)
        {
            // Every curve button follows the same pattern: create a CurveForm, push it on
            // cFormList, give it this form's MDI parent, show it, add the curves from the selected
            // emitter, then call FinalizeLoad.
            CurveForm cf = new CurveForm();
            // Pushing onto the list head lets the lifespan handlers refresh this window later when
            // the curve time ranges change.
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Particle Size Curve";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            // Curves are added before FinalizeLoad, which comes last in every handler.
            cf.AddCurveData(data->sizeCurve0);
            cf.FinalizeLoad();
        }

        private unsafe void velocityStretchButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Velocity Stretch";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->stretchCurve);
            cf.FinalizeLoad();
        }

        private unsafe void frictionButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Particle Friction";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->frictionCurve);
            cf.FinalizeLoad();
        }

        private unsafe void twirlSpeedButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Twirl Speed Curve (Only works with locally emitted particles)";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->twirlCurve0);
            // SetNegativeGraph is applied to signed quantities such as twirl, rotation, gravity,
            // offsets and axis rotations. Size, colour, rate, force and angle curves leave it off.
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void rotationSpeedButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Rotation Speed Curve";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->rotationCurve0);
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void particleColorButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Particle Color/Alpha Curve";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            // Color picking is switched on before the curves are added. The four curves go in as
            // the three colour channels in order, then alpha.
            cf.ActivateColorPicking();
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->colourCurve0);
            cf.AddCurveData(data->colourCurve1);
            cf.AddCurveData(data->colourCurve2);
            cf.AddCurveData(data->alphaCurve);
            cf.FinalizeLoad();
        }

		/// <summary>
		/// Passing true disables the per-emitter controls and false enables them. The create
		/// button, the emitter list and the global options are not touched, so a new emitter can
		/// still be made with nothing selected.
		/// </summary>
		private void DisableButtons(bool disable)
		{
			this.lightShadowsCheckBox.Enabled = !disable;
			this.lightEnabledCheckBox.Enabled = !disable;
			this.offDuringDayCheckbox.Enabled = !disable;
			this.lightSimpleCheckBox.Enabled = !disable;
			this.lightColorButton.Enabled = !disable;
			this.lightRadiusButton.Enabled = !disable;
			this.frictionButton.Enabled = !disable;
			this.emitLocallyBox.Enabled = !disable;
			this.twirlSpeedButton.Enabled = !disable;
			this.velocityStretchButton.Enabled = !disable;
			this.emitterLifeSpanUpDown.Enabled = !disable;
			this.FPSUpDown.Enabled = !disable;
			this.motionOrientBox.Enabled = !disable;
			this.flattenMotionBox.Enabled = !disable;
			this.xRotButton.Enabled = !disable;
			this.yRotButton.Enabled = !disable;
			this.zRotButton.Enabled = !disable;
			this.texturePickButton.Enabled = !disable;
			this.shaderPickButton.Enabled = !disable;
			this.dropDecalPickButton.Enabled = !disable;
			this.emissionSpeedButton.Enabled = !disable;
			this.particleColorButton.Enabled = !disable;
			this.rotationSpeedButton.Enabled = !disable;
			this.emissionSpeedButton.Enabled = !disable;
			this.particleSizeButton.Enabled = !disable;
			this.deleteEmittorButton.Enabled = !disable;
			this.emitterNameBox.Enabled = !disable;
			this.forceButton.Enabled = !disable;
			this.gravityButton.Enabled = !disable;
			this.xOffsetButton.Enabled = !disable;
			this.yOffsetButton.Enabled = !disable;
			this.zOffsetButton.Enabled = !disable;
			this.emitterSizeButton.Enabled = !disable;
			this.emitterTypeBox.Enabled = !disable;
			this.cloneButton.Enabled = !disable;
			this.renderCheckBox.Enabled = !disable;
			this.angleButton.Enabled = !disable;
			this.particleLifeSpanUpDown.Enabled = !disable;
			this.loopingBox.Enabled = !disable;
			this.checkBox1.Enabled = !disable;
			this.randomOrientationBox.Enabled = !disable;
			this.orientVerticallyBox.Enabled = !disable;
			this.initialXRotUpDown.Enabled = !disable;
			this.initialYRotUpDown.Enabled = !disable;
			this.initialZRotUpDown.Enabled = !disable;
		}

        private unsafe void gravityButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Gravity Modifier";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->gravityCurve);
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void forceButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Emission Force";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->velCurve);
            cf.FinalizeLoad();
        }

        private unsafe void xOffsetButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "X Offset";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);

            cf.AddCurveData(data->xOffsetCurve);
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void yOffsetButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Y Offset";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->yOffsetCurve);
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void zOffsetButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Z Offset";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->zOffsetCurve);
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void emissionSpeedButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Emmision Rate";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->rateCurve);
            cf.FinalizeLoad();
        }

        private unsafe void zRotButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Z Rotation";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->zRotCurve);
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void yRotButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Y Rotation";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->yRotCurve);
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void xRotButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "X Rotation";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->xRotCurve);
            cf.SetNegativeGraph();
            cf.FinalizeLoad();
        }

        private unsafe void angleButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Emmision Angle";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->emitAngle);
            cf.FinalizeLoad();
        }

        private unsafe void emitterSizeButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Emitter Size";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->emitScaleCurve);
            cf.FinalizeLoad();
        }

        private unsafe void emitterTypeBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterInt(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 0, this.emitterTypeBox.SelectedIndex);
        }

        private unsafe void cloneButton_Click(object sender, System.EventArgs e)
        {
            EmitterData* newemitter;
            // A fixed 1572-byte native block is allocated, and the selected emitter is copied into
            // it.
            EmitterData* memptr = (EmitterData*)RSDK.allocateStructMemory(1572);
            if (memptr != null)
                newemitter = RSDK.CopyEmitterData(memptr, RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index));
            else
                newemitter = null;
            // The same emitter pointer is added to both the description and the running effect,
            // which keeps their emitter counts in step with the list rows.
            RSDK.AddEmitterData(effectData, newemitter);
            RSDK.AddEmitter(effect, newemitter);
            // Derives the clone's name from the source row. Cloning a row named "Smoke" gives "New
            // Smoke", and the name is stored in string slot 0 and in the list.
            String name = "New " + this.selectedEmitterItem.Text;
            RSDK.SetEmitterString(newemitter, 0, name);
            emitterList.Items.Add(name);
            // Rebuilds the effect's emitters and then copies the data across, so the clone runs
            // straight away.
            RSDK.SetupEffectEmitters(effect);
            RSDK.UpdateEmitterData(effect, effectData);
        }

        private unsafe void createButton_Click_1(object sender, System.EventArgs e)
        {
            EmitterData* newemitter;
            // Same 1572-byte block as in cloning, but filled by CreateEmitterData with fresh
            // values. The new row is named "New Emitter", and no name string is written to the
            // emitter itself.
            EmitterData* memptr = (EmitterData*)RSDK.allocateStructMemory(1572);
            if (memptr != null)
                newemitter = RSDK.CreateEmitterData(memptr);
            else
                newemitter = null;
            RSDK.AddEmitterData(effectData, newemitter);
            RSDK.AddEmitter(effect, newemitter);
            emitterList.Items.Add("New Emitter");
            RSDK.SetupEffectEmitters(effect);
        }

		private void emitterNameSetButton_Click(object sender, System.EventArgs e)
		{
			
		}

        private unsafe void runSystemButton_Click(object sender, System.EventArgs e)
        {
            // Restarts the effect, then pushes the current descriptions into it so that the rerun
            // reflects every edit.
            PSBackend.resetEffect(backend);
            RSDK.UpdateEmitterData(effect, effectData);
        }

		private void moveUpButton_Click(object sender, System.EventArgs e)
		{
            
		}

        private unsafe void deleteEmittorButton_Click(object sender, System.EventArgs e)
        {
            if (selectedEmitterItem != null)
            {
                // The description, the running effect and the list are all trimmed at the same
                // index so rows keep matching emitters. The list removal comes last because after
                // RemoveAt the item's Index reads -1.
                RSDK.RemoveEmitterData(effectData, this.selectedEmitterItem.Index);
                RSDK.RemoveEmitter(effect, this.selectedEmitterItem.Index);
                emitterList.Items.RemoveAt(this.selectedEmitterItem.Index); //Remove selected item.

            }
            // Runs even when nothing was selected, leaving the per-emitter controls disabled until
            // another row is chosen.
            DisableButtons(true);
        }

        private unsafe void emitterLifeSpanUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Stretches every curve measured over the emitter's life (shape, force, rate, offsets,
            // angle, light and axis rotation) to the new span. A value of 2.5 is passed as 2.5f.
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            decimal dvalue = emitterLifeSpanUpDown.Value;
            RSDK.UpdateCurveInt(data->emitScaleCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->velCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->rateCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->xOffsetCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->yOffsetCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->zOffsetCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->emitAngle, (float)dvalue);
            RSDK.UpdateCurveInt(data->lightRadiusCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->lightColorCurveR, (float)dvalue);
            RSDK.UpdateCurveInt(data->lightColorCurveG, (float)dvalue);
            RSDK.UpdateCurveInt(data->lightColorCurveB, (float)dvalue);
            RSDK.UpdateCurveInt(data->xRotCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->yRotCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->zRotCurve, (float)dvalue);
            // Walks the whole chain of opened curve windows, including ones for other emitters, so
            // that each one redraws against the updated time range.
            CurveForm f = this.cFormList;
            while (f != null)
            {
                f.Refresh();
                f = f.next;
            }
        }

        private unsafe void FPSUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            decimal value = FPSUpDown.Value;
            // Casting to int truncates, so a displayed 12.7 is stored as 12 and anything below 1.0
            // becomes 0 in int slot 1.
            RSDK.SetEmitterInt(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 1, (int)value);
        }

        private unsafe void particleLifeSpanUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Rescales the per-particle curves (size, rotation, twirl, stretch, friction, gravity,
            // colour and alpha) to the new particle lifetime.
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            decimal dvalue = particleLifeSpanUpDown.Value;
            RSDK.UpdateCurveInt(data->sizeCurve0, (float)dvalue);
            RSDK.UpdateCurveInt(data->rotationCurve0, (float)dvalue);
            RSDK.UpdateCurveInt(data->twirlCurve0, (float)dvalue);
            RSDK.UpdateCurveInt(data->stretchCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->frictionCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->gravityCurve, (float)dvalue);
            RSDK.UpdateCurveInt(data->colourCurve0, (float)dvalue);
            RSDK.UpdateCurveInt(data->colourCurve1, (float)dvalue);
            RSDK.UpdateCurveInt(data->colourCurve2, (float)dvalue);
            RSDK.UpdateCurveInt(data->alphaCurve, (float)dvalue);
            CurveForm f = this.cFormList;
            while (f != null)
            {
                f.Refresh();
                f = f.next;
            }
            // The lifetime is also stored as particle value 0, converted through double to float.
            RSDK.SetParticleValue(effectData, this.selectedEmitterItem.Index, 0, (float)decimal.ToDouble(dvalue));
        }

        private unsafe void debugLinesBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Applies to every emitter, not just the selected one. GetNumEmitters is re-read on
            // each pass.
            for (int i = 0; i < RSDK.GetNumEmitters(effectData); i++)
            {
                RSDK.DebugEmitterData(RSDK.GetEmitterPointer(effectData, i), debugLinesBox.Checked);
            }
        }

        private unsafe void renderCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Affects only the selected emitter, and does not push data to the running effect.
            RSDK.RenderEmitterFX(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), renderCheckBox.Checked);
        }

        private unsafe void loopingBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Looping is set on the description and then copied into the running effect, so it
            // takes hold without pressing Run System.
            RSDK.SetEmitterLooping(effectData, this.selectedEmitterItem.Index, loopingBox.Checked);
            RSDK.UpdateEmitterData(effect, effectData);
        }

        private unsafe void checkBox1_CheckedChanged(object sender, System.EventArgs e)
        {
            // The "Implode" box writes particle bool slot 3.
            RSDK.SetBoolParticleValue(effectData, this.selectedEmitterItem.Index, 3, checkBox1.Checked);
        }

        /// <summary>
        /// Maps each PSColor to a new SolidBrush, and any unlisted value falls back to Cyan. A new
        /// brush is allocated on every call and belongs to the caller; Brush is IDisposable.
        /// </summary>
        public System.Drawing.Brush GetBrush(PSColor c)
        {
            switch (c)
            {
                case PSColor.White:
                    return new SolidBrush(System.Drawing.Color.White);
                case PSColor.Black:
                    return new SolidBrush(System.Drawing.Color.Black);
                case PSColor.Green:
                    return new SolidBrush(System.Drawing.Color.Green);
                case PSColor.Blue:
                    return new SolidBrush(System.Drawing.Color.Blue);
                case PSColor.Grey:
                    return new SolidBrush(System.Drawing.Color.Gray);
                case PSColor.Red:
                    return new SolidBrush(System.Drawing.Color.Red);
                case PSColor.LightGrey:
                    return new SolidBrush(System.Drawing.Color.LightGray);
                default:
                    return new SolidBrush(System.Drawing.Color.Cyan);
            }
        }

        private unsafe void emitLocallyBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // The emitter bool slots set by these boxes are: 1 emit locally, 2 motion orient, 4
            // random orientation, 5 flatten motion, 6 light enabled, 7 light shadows, 8 off during
            // day, 10 orient vertically, 11 simple light. None of them calls UpdateEmitterData.
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 1, emitLocallyBox.Checked);
        }

        private unsafe void motionOrientBox_CheckedChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 2, motionOrientBox.Checked);
        }

        private unsafe void simFlightBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Flight simulation and pause are backend-wide and ignore the selected emitter.
            Module1.SetSimulateFlight(backend, simFlightBox.Checked);
        }

        private unsafe void menuItem4_Click(object sender, System.EventArgs e)
        {
            // Dereferences the game instance pointer to reach its resource manager, then reloads
            // resources from it.
            RSDK.reloadResources(RSDK.GetResourceManager(*RSDK.gameInstance));
        }

        private unsafe void pauseCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            Module1.SetPaused(backend, pauseCheckBox.Checked);
        }

        private unsafe void randomOrientationBox_CheckedChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 4, randomOrientationBox.Checked);
        }

        private unsafe void flattenMotionBox_CheckedChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 5, flattenMotionBox.Checked);
        }

        private unsafe void initialZRotUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            decimal value = initialZRotUpDown.Value;
            // Initial rotation goes into float slots 1, 2 and 3 for X, Y and Z, in degrees limited
            // to 0–360 by the control's Maximum. Each change is pushed to the running effect
            // straight away.
            RSDK.SetEmitterFloat(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 3, (float)value);
            RSDK.UpdateEmitterData(effect, effectData);
        }

        private unsafe void initialYRotUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            decimal value = initialYRotUpDown.Value;
            RSDK.SetEmitterFloat(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 2, (float)value);
            RSDK.UpdateEmitterData(effect, effectData);
        }

        private unsafe void initialXRotUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            decimal value = initialXRotUpDown.Value;
            RSDK.SetEmitterFloat(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 1, (float)value);
            RSDK.UpdateEmitterData(effect, effectData);
        }

        private unsafe void dropDecalClearButton_Click(object sender, System.EventArgs e)
        {
            // Clears decals held by the backend. The drop-decal label is not changed here.
            Module1.ClearDecals(backend);
        }

        private unsafe void lightColorButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Light Color";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            // Alpha is turned off before color picking is activated. Only three channel curves are
            // added here, where the particle colour form adds a fourth for alpha.
            cf.SetHasAlpha(false);
            cf.ActivateColorPicking();
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->lightColorCurveR);
            cf.AddCurveData(data->lightColorCurveG);
            cf.AddCurveData(data->lightColorCurveB);
            cf.FinalizeLoad();
        }

        private unsafe void lightRadiusButton_Click(object sender, System.EventArgs e)
        {
            CurveForm cf = new CurveForm();
            cf.next = cFormList; cFormList = cf;
            cf.Text = "Light Radius";
            cf.MdiParent = this.MdiParent;
            cf.Show();
            cf.Visible = true;
            cf.Enabled = true;
            EmitterData* data = RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index);
            cf.AddCurveData(data->lightRadiusCurve);
            cf.FinalizeLoad();
        }

        private unsafe void lightEnabledCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 6, lightEnabledCheckBox.Checked);
        }

        private unsafe void lightShadowsCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 7, lightShadowsCheckBox.Checked);
        }

        private void renderBox_Click(object sender, System.EventArgs e)
        {

        }

        private unsafe void removeEntityItem_Click(object sender, System.EventArgs e)
        {
            // Removes the entity through the backend; the effect and emitter data are left as they
            // are.
            PSBackend.removeEntity(backend);
        }

        private unsafe void offDuringDayCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 8, offDuringDayCheckbox.Checked);
        }

        private unsafe void resetCameraButton_Click(object sender, System.EventArgs e)
        {
            Module1.ResetCamera(backend);
        }

        private unsafe void orientVerticallyBox_CheckedChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 10, orientVerticallyBox.Checked);
        }

        private unsafe void lightSimpleCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            RSDK.SetEmitterBool(RSDK.GetEmitterPointer(effectData, this.selectedEmitterItem.Index), 11, lightSimpleCheckBox.Checked);
        }

        /// <summary>
        /// Lets this method's finally block see corrupted-state exceptions, such as an access
        /// violation thrown from native teardown, so base.Dispose still runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // PreDispose runs only on explicit disposal. The finalizer path goes straight
                    // to base.Dispose(false) without touching other objects.
                    PreDispose();
                }
                finally
                {
                    // Runs even if PreDispose throws, so the form's own components are released
                    // before the exception carries on upward.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
