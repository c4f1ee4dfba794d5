/*
 * Builds a curve from a typed equation in a modal dialog, previewing it in a CurveDisplay docked
 * inside curvePanel. The constructor allocates a separate CurveData for editing and keeps the
 * caller's pointer in originalCurveData. CurveForm calls the color, domain and range setters
 * before ShowDialog, so the curve already has them when the load handler gives it to the display.
 * Equation edits and presets both go through UpdateCurve.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GAME;

namespace PSEditor
{
	/// <summary>
	/// Summary description for GenerateCurveForm.
	/// </summary>
	public partial class GenerateCurveForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel curvePanel;
		private CurveDisplay curveDisplay;
		unsafe private CurveData * curveData;
		unsafe private CurveData * originalCurveData;
		private System.Windows.Forms.TextBox equationTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button presetButton;
		private System.Windows.Forms.ContextMenu presetMenu;
		private System.Windows.Forms.MenuItem menuItemFlicker;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.ComponentModel.Container components;

		unsafe public GenerateCurveForm(CurveData * _originalCurveData)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.originalCurveData = _originalCurveData;
			curveDisplay = new CurveDisplay(false);
			curveDisplay.Dock = DockStyle.Fill;
			curvePanel.Controls.Add(curveDisplay);
			// The size 56 is passed to both Memory.New and Memory.Delete, so the two values must
			// stay equal.
			CurveData * temp = (CurveData *)Memory.New(56);
			bool constructed = false;
			try
			{
				if (temp != null)
					curveData = CurveData.Construct(temp);
				else
					curveData = null;
				// constructed becomes true only after Construct returns, so if it throws, the
				// finally block frees the raw block.
				constructed = true;
			}
			finally
			{
				if (!constructed)
					Memory.Delete(temp, 56);
			}
		}

		unsafe public void SetCurveColor(PSColor color)
		{
			this.curveData->color = color;
		}

		unsafe public void SetCurveDomain(float domain)
		{
			this.curveData->domain = domain;
		}

		unsafe public void SetCurveRange(float range)
		{
			this.curveData->range = range;
		}

		unsafe public CurveData * GetCurve()
		{	// Return the generated curve.
			// This is the form's own allocation; CurveForm passes it to SetCurveData on the
			// original curve after OK.
			return this.curveData;
		}

		private void InitializeComponent()
		{
			this.equationTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.curvePanel = new System.Windows.Forms.Panel();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.presetButton = new System.Windows.Forms.Button();
			this.presetMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemFlicker = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// equationTextBox
			// 
			this.equationTextBox.Location = new System.Drawing.Point(72, 16);
			this.equationTextBox.Name = "equationTextBox";
			this.equationTextBox.Size = new System.Drawing.Size(360, 20);
			this.equationTextBox.TabIndex = 0;
			this.equationTextBox.Text = "";
			this.equationTextBox.TextChanged += new System.EventHandler(this.equationTextBox_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Equation:";
			// 
			// curvePanel
			// 
			this.curvePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.curvePanel.Location = new System.Drawing.Point(8, 48);
			this.curvePanel.Name = "curvePanel";
			this.curvePanel.Size = new System.Drawing.Size(504, 168);
			this.curvePanel.TabIndex = 2;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(344, 224);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 24);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "&Ok";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(432, 224);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "&Cancel";
			// 
			// presetButton
			// 
			this.presetButton.ContextMenu = this.presetMenu;
			this.presetButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.presetButton.Location = new System.Drawing.Point(440, 16);
			this.presetButton.Name = "presetButton";
			this.presetButton.Size = new System.Drawing.Size(72, 24);
			this.presetButton.TabIndex = 5;
			this.presetButton.Text = "Preset >";
			this.presetButton.Click += new System.EventHandler(this.presetButton_Click);
			// 
			// presetMenu
			// 
			this.presetMenu.MenuItems.Add(this.menuItemFlicker);
			this.presetMenu.MenuItems.Add(this.menuItem1);
			this.presetMenu.MenuItems.Add(this.menuItem2);
			// 
			// menuItemFlicker
			// 
			this.menuItemFlicker.Index = 0;
			this.menuItemFlicker.Text = "Flicker";
			this.menuItemFlicker.Click += new System.EventHandler(this.menuItemFlicker_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "Sine Wave";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 2;
			this.menuItem2.Text = "Cosine Wave";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// GenerateCurveForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(522, 256);
			this.Controls.Add(this.presetButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.curvePanel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.equationTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GenerateCurveForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Generate Curve";
			this.Load += new System.EventHandler(this.GenerateCurveForm_Load);
			this.ResumeLayout(false);
		}

		private void equationTextBox_TextChanged(object sender, System.EventArgs e)
		{
			UpdateCurve();
		}

		unsafe private void GenerateCurveForm_Load(object sender, System.EventArgs e)
		{
			// The preview shows the curve being edited, not originalCurveData.
			this.curveDisplay.AddCurveData(this.curveData);
			this.curveDisplay.FinalizeLoad();
		}

		private void presetButton_Click(object sender, System.EventArgs e)
		{
			// The x offset equals the button's width, so the menu opens at the button's top-right
			// corner.
			Point location = new Point(presetButton.Right - presetButton.Left, 0);
			this.presetMenu.Show(presetButton, location);
		}

		private void menuItemFlicker_Click(object sender, System.EventArgs e)
		{
			// Assigning Text also raises TextChanged, which calls UpdateCurve as well.
			equationTextBox.Text = "noise(t * 10) * 0.25 + (noise(t + pi) + 1) / 2 + 0.5";
			UpdateCurve();
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			equationTextBox.Text = "(sin(t) + 1) / 2";
			UpdateCurve();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			equationTextBox.Text = "(cos(t) + 1) / 2";
			UpdateCurve();
		}
	}
}
