using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using GAME;
using System.Runtime.Remoting.Messaging;

namespace PSEditor
{
	/// <summary>
	/// Summary description for CurveForm.
	/// </summary>
	public class CurveForm : System.Windows.Forms.Form
	{
		public CurveForm next;
		private CurveDisplay cDisplay;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemCurve;
		private System.ComponentModel.IContainer components;

		public CurveForm()
		{
			next = null;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void SetNegativeGraph()
		{
			cDisplay.negativeGraph = true;
		}

		private void InitializeComponent()
		{
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemCurve = new MenuItem();
			this.mainMenu.MenuItems.Add(this.menuItemCurve);
			// 
			// menuItemCurve
			// 
			this.menuItemCurve.Index = 0;
			this.menuItemCurve.Text = "&Curve";
			// 
			// CurveForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(694, 198);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Menu = this.mainMenu;
			this.Name = "CurveForm";
			this.Text = "CurveForm";
			this.Load += new System.EventHandler(this.CurveForm_Load);
		}

		/// Refresh Curve
		public override void Refresh()
		{	// To refresh, we want to invalidate the curve display that we have.
			this.cDisplay.Invalidate();
			this.Invalidate();
			base.Refresh();
		}

		/// Color Picking
		public void ActivateColorPicking()
		{	// Tell curve to show alpha spector.
			if (cDisplay != null)
				cDisplay.ActivateColorPicking();
		}

		public void SetHasAlpha([MarshalAs(UnmanagedType.U1)] bool value)
		{
			if (cDisplay != null)
				cDisplay.SetHasAlpha(value);
		}

		public void FinalizeLoad()
		{
			cDisplay.FinalizeLoad();
		}

		private void CurveForm_Load(object sender, System.EventArgs e)
		{	// Initialize other controls.
			cDisplay = new CurveDisplay(true);
			// 
			// cDisplay
			// 
			this.SuspendLayout();
			this.cDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(this.cDisplay);
			this.ResumeLayout(false);
		}

		unsafe public void AddCurveData(CurveData * cData)
		{	// For each data we add, add it to the menu items for easy manipulation.
			cDisplay.AddCurveData(cData);
			// Add the editing menu items.
			String colorName = null;
			MenuItem curveMenu = new MenuItem();
			switch (cData->color)
			{
				case PSColor.COLOR_WHITE: colorName = "&White"; break;
				case PSColor.COLOR_BLACK: colorName = "&Black"; break;
				case PSColor.COLOR_GREEN: colorName = "&Green"; break;
				case PSColor.COLOR_BLUE: colorName = "&Blue"; break;
				case PSColor.COLOR_GRAY: colorName = "&Gray"; break;
				case PSColor.COLOR_RED: colorName = "&Red"; break;
				case PSColor.COLOR_LIGHTGRAY: colorName = "&Light Gray"; break;
			}
			curveMenu.Text = colorName;
			MenuItem generate = new MenuItem();
			generate.Text = "&Generate...";
			generate.Click += new System.EventHandler(menuItemGenerate_Click);
			curveMenu.MenuItems.Add(generate);
			menuItemCurve.MenuItems.Add(curveMenu);
			// Mono keeps the MDI menu it merged when the window was shown: add the item there too.
			foreach (MenuItem merged in (this.MergedMenu ?? mainMenu).MenuItems)
				if (merged != menuItemCurve && merged.Text == menuItemCurve.Text && merged.MenuItems.Count < menuItemCurve.MenuItems.Count)
					merged.MenuItems.Add(curveMenu.CloneMenu());
		}

		private void timer1_Tick_1(object sender, System.EventArgs e)
		{	// On every timer tick, we need to redraw the curve display.
			cDisplay.Invalidate();
		}

		unsafe private void menuItemGenerate_Click(object sender, System.EventArgs e)
		{	// Get the information about which menu item this was.
			MenuItem mItem = sender as MenuItem;
			if (mItem != null)
			{	// Get the parent to get the index.
				mItem = mItem.Parent as MenuItem;
				if (mItem != null)
				{	// We have the curve data now.
					int curveIndex = mItem.Index;
					// Create our prompt to allow curve generation.
					CurveData * tempCurveData = this.cDisplay.GetCurveData((UInt32)curveIndex);
					GenerateCurveForm gen = new GenerateCurveForm(tempCurveData);
					gen.SetCurveColor(tempCurveData->color);
					gen.SetCurveDomain(tempCurveData->domain);
					gen.SetCurveRange(tempCurveData->range);
					if (gen.ShowDialog() == DialogResult.OK)
					{	// Set the curve data to this new curve data.
						tempCurveData->SetCurveData(gen.GetCurve());
						this.cDisplay.Invalidate();
					}
					gen.Dispose();
				}
			}
		}
	}
}
