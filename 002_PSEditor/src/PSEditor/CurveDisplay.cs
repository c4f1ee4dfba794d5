/*
 * Draws an editable plot of curve data kept in a native curve holder: a grid, a border and a red
 * baseline, with text boxes and buttons along the top strip. The constructor allocates the holder
 * and wires the event handlers. Curves are then added through AddCurveData, which adjusts domain
 * and range, and FinalizeLoad hands the holder to FinalizePopCurveHolder. Curve coordinates map to
 * pixels through ScaleToViewport and back through ScaleFromViewport. Both use domain, range and
 * the current size, with 10-pixel margins left and right and 22-pixel margins top and bottom. The
 * drawing helpers create a brush on each call and dispose of it at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PSEditor
{
	public partial class CurveDisplay : Control
	{
        public string title;
		private TextBox rangeBox;
		private Button setButton;
		private TextBox yValBox;
		private Button ySetButton;
		private Button undoButton;
		private bool colorPicking;
		private bool hasAlpha;
		private bool editable;
		/// <summary>
		/// Largest curve X, mapped across the plot width; it starts at 10 and follows the curves
		/// that are added.
		/// </summary>
		private float domain;
		public bool negativeGraph;
		/// <summary>
		/// Curve Y that maps to the top border; it starts at 1 and is shown in rangeBox.
		/// </summary>
		private float range;

		/// <summary>
		/// Native holder allocated by the constructor; it stays null if the 16-byte allocation
		/// returned null.
		/// </summary>
		unsafe private CurveHolder* curveHolder;

		public CurveDisplay(bool _editable)
		{
			this.editable = _editable;
			hasAlpha = true;
			colorPicking = false;

			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			this.Size = new Size(200, 75);
			this.domain = 10.0f;
			this.range = 1.0f;

			unsafe
			{
				// The block from @new goes to CurveHolderConstruct, and its result becomes the
				// holder; a null block skips construction.
				CurveHolder* holder = (CurveHolder*) PSEditor.Module1.@new(16u);
				this.curveHolder = holder != null ? PSEditor.Module1.CurveHolderConstruct(holder) : null;
			}

			// always initialize the text boxes after the SetStyle on the forms smooths updating
			rangeBox = new TextBox();
			setButton = new Button();
			yValBox = new TextBox();
			ySetButton = new Button();
			undoButton = new Button();
			negativeGraph = false;

			yValBox.Visible = true;
			ySetButton.Visible = true;
			undoButton.Visible = true;
			setButton.Visible = true;
			rangeBox.Visible = true;

			// position them
			undoButton.Text = "Undo";
			ySetButton.Text = "Set";
			setButton.Text = "Set";

			// Mono draws no text on a 20-pixel button in the default font.
			undoButton.Font = ySetButton.Font = setButton.Font = new Font(Font.FontFamily, 6.75f);
			undoButton.Width = 60;
			undoButton.Height = 20;
			ySetButton.Width = 40;
			ySetButton.Height = 20;
			yValBox.Width = 40;
			ySetButton.Height = 20;
			setButton.Width = 40;
			setButton.Height = 20;
			rangeBox.Width = 40;
			rangeBox.Height = 20;

			// From left to right the strip holds rangeBox at 160, setButton at 210, yValBox at
			// 320, ySetButton at 370 and undoButton at 420, all at y 1 inside the 22-pixel top
			// margin.
			yValBox.Location = new Point(320, 1);
			ySetButton.Location = new Point(370, 1);
			undoButton.Location = new Point(420, 1);

			setButton.Location = new Point(210, 1);
			rangeBox.Location = new Point(160, 1);

			this.Controls.Add(yValBox);
			this.Controls.Add(ySetButton);
			this.Controls.Add(undoButton);
			this.Controls.Add(rangeBox);
			this.Controls.Add(setButton);

			// init the control
			InitializeControl();
		}


		public void FinalizeLoad() // needs to be called every time a new curve display is loaded
		{
			unsafe
			{
				PSEditor.Module1.FinalizePopCurveHolder(curveHolder);
			}
		}

		public void SetHasAlpha(bool value)
		{
			hasAlpha = value;
		}

		public void ActivateColorPicking()
		{
			colorPicking = true;
		}

		unsafe public void AddCurveData(GAME.CurveData* curveData)
		{
			// Domain and range only grow, except while GetCurveCount reports zero, when a smaller
			// value replaces the default. With domain 10, a first curve of domain 4 sets it to 4,
			// and a second curve of domain 6 raises it to 6.
			if(PSEditor.Module1.GetCurveDomain(curveData) > domain)
			{
				domain = PSEditor.Module1.GetCurveDomain(curveData);
			}

			// The count is read before CurveHolderAddCurveData below, so this shrink applies only
			// to a curve added while the count is zero.
			if(PSEditor.Module1.GetCurveCount(curveHolder) == 0 && PSEditor.Module1.GetCurveDomain(curveData) < domain)
			{
				domain = PSEditor.Module1.GetCurveDomain(curveData);
			}

			if(PSEditor.Module1.GetCurveRange(curveData) > range)
			{
				range = PSEditor.Module1.GetCurveRange(curveData);
			}

			if(PSEditor.Module1.GetCurveCount(curveHolder) == 0 && PSEditor.Module1.GetCurveRange(curveData) < range)
			{
				range = PSEditor.Module1.GetCurveRange(curveData);
			}

			PSEditor.Module1.CurveHolderAddCurveData(curveHolder, curveData);
			// Shows the updated range so the Set box starts from the current value.
			rangeBox.Text = ((double) range).ToString();
		}

		unsafe public GAME.CurveData* GetCurveData(uint i)
		{
			// Index i goes to CurveHolderGetCurveData, and that result goes to GetCurveValues,
			// whose pointer is returned.
			return PSEditor.Module1.GetCurveValues(PSEditor.Module1.CurveHolderGetCurveData(curveHolder, i));
		}

		unsafe public void UndoButtonClick(object sender, EventArgs e)
		{
			// Invalidate repaints the control so the result of the holder call shows on screen.
			PSEditor.Module1.CurveHolderUndoCurve(curveHolder);
			Invalidate();
		}

		unsafe public void SetButtonClick(object sender, EventArgs e)
		{
			double parsedRange;
			// Text that doesn't parse as a double in the current culture leaves range and the
			// holder unchanged.
			if(!double.TryParse(rangeBox.Text, out parsedRange))
			{
				return;
			}
			float newRange = (float) parsedRange;
			range = newRange;

			// The holder's own domain is passed back with the new range; the bounds are then
			// recomputed from the pixel size before the repaint.
			PSEditor.Module1.CurveHolderSetValue(curveHolder, PSEditor.Module1.CurveHolderGetDomain(curveHolder), newRange);

			PSEditor.Module1.UpdateCurveHolderBounds(curveHolder, Size.Width, Size.Height);
			Invalidate();
		}

		public void InitializeControl()
		{
			// Called from the constructor; another call would attach every handler again, so each
			// would run twice.
			this.Paint += new PaintEventHandler(this.PaintHandler);
			this.MouseDown += new MouseEventHandler(this.MouseDownHandler);
			this.MouseUp += new MouseEventHandler(this.MouseUpHandler);
			this.MouseMove += new MouseEventHandler(this.MouseMoveHandler);
			setButton.Click += new EventHandler(SetButtonClick);
			ySetButton.Click += new EventHandler(YSetButtonClick);
			undoButton.Click += new EventHandler(UndoButtonClick);
		}

		// Colors
		public Brush GetBrush(GAME.PSColor c)
		{
			// Each call returns a new brush, which the caller must dispose; any colour not listed
			// comes back as cyan.
			switch(c)
			{
				case GAME.PSColor.ELEMENT_WHITE:
				{
					return new SolidBrush(Color.White);
				}
				case GAME.PSColor.ELEMENT_BLACK:
				{
					return new SolidBrush(Color.Black);
				}
				case GAME.PSColor.ELEMENT_GREEN:
				{
					return new SolidBrush(Color.Green);
				}
				case GAME.PSColor.ELEMENT_BLUE:
				{
					return new SolidBrush(Color.Blue);
				}
				case GAME.PSColor.ELEMENT_GRAY:
				{
					return new SolidBrush(Color.Gray);
				}
				case GAME.PSColor.ELEMENT_RED:
				{
					return new SolidBrush(Color.Red);
				}
				case GAME.PSColor.ELEMENT_LIGHTGRAY:
				{
					return new SolidBrush(Color.LightGray);
				}
				default:
				{
					return new SolidBrush(Color.Cyan);
				}
			}
		}

		#region DrawingFunctions

		// Drawing Functions
		public void DrawLine(PaintEventArgs e, Point p1, Point p2, GAME.PSColor c, float width)
		{
			using (Brush brush = GetBrush(c))
			using (Pen pen = new Pen(brush, width))
				e.Graphics.DrawLine(pen, p1, p2);
		}

		public void BoxFill(PaintEventArgs e, Point p1, Point p2, GAME.PSColor c)
		{
			// p2 is the width and height, not a second corner, so DrawGrid passes the control size
			// to clear the whole area.
			using (Brush brush = GetBrush(c))
				e.Graphics.FillRectangle(brush, p1.X, p1.Y, p2.X, p2.Y);
		}

		// Line box with width
		public void Box(PaintEventArgs e, Point p1, Point p2, GAME.PSColor c, float width)
		{
			// A negative width or height becomes positive by moving the origin: p1 (50,50) with p2
			// (-20,10) becomes p1 (30,50) with size (20,10).
			if(p2.X < 0)
			{
				p1.X = p1.X + p2.X;
				p2.X = -p2.X;
			}

			if(p2.Y < 0)
			{
				p1.Y = p1.Y + p2.Y;
				p2.Y = -p2.Y;
			}

			using (Brush brush = GetBrush(c))
			using (Pen pen = new Pen(brush, width))
				e.Graphics.DrawRectangle(pen, p1.X, p1.Y, p2.X, p2.Y);
		}

		public void DrawTile(PaintEventArgs e, Point p1, GAME.PSColor fillColor)
		{
			// Centres an 8-by-8 tile on p1: for (100,37) the fill starts at (96,33) and the far
			// corner is (104,41).
			p1.X = (int) (p1.X - 4.0);
			p1.Y = (int) (p1.Y - 4.0);

			Point tileSize = new Point(8, 8);
			BoxFill(e, p1, tileSize, fillColor);

			// get opposite corner for tile outline
			Point oppositeCorner = new Point((int)(p1.X + 8.0), (int)(p1.Y + 8.0));

			//draw outline
			DrawLine(e, p1, new Point((int)(p1.X + 8.0), (p1.Y)), GAME.PSColor.ELEMENT_LIGHTGRAY, 1.0f);
			// The top and left edges are light gray and the bottom and right edges black, each 8
			// pixels long from its corner.
			DrawLine(e, p1, new Point((p1.X), (int) (p1.Y + 8.0)), GAME.PSColor.ELEMENT_LIGHTGRAY, 1.0f);
			DrawLine(e, oppositeCorner, new Point((int) (oppositeCorner.X - 8.0), (oppositeCorner.Y)), GAME.PSColor.ELEMENT_BLACK, 1.0f);
			DrawLine(e, oppositeCorner, new Point((oppositeCorner.X), (int) (oppositeCorner.Y - 8.0)), GAME.PSColor.ELEMENT_BLACK, 1.0f);
		}
		#endregion

		#region ScaleFunctions
		// Scale to View port
		// draw with X,Y curve inputs
		private Point ScaleToViewport(float X, float Y)
		{
			// Inputs are first clamped to 0..domain and 0..range so the point stays inside the
			// border. At the default 200x75 size, with domain 10 and range 1, the plot is 180 by
			// 31 pixels. X 5 maps to 180/10*5+10 = 100, and Y 0.5 maps to 53-15.5, which truncates
			// to 37. Y 0 lands on the bottom border at 53 and Y 1 on the top border at 22.
			if(X < 0.0f)
			{
				X = 0;
			}

			if(X > domain)
			{
				X = domain;
			}

			if(Y < 0.0f)
			{
				Y = 0.0f;
			}

			if(Y > range)
			{
				Y = range;
			}

			Point shape = new Point(Size.Width - (int)20.0, Size.Height - (int)44.0);
			Point newPoint = new Point();
			newPoint.X = (int)(((float)(shape.X) / (domain)) * X + 10);
			newPoint.Y = (int)(((float)(Size.Height) - 22.0) - (((float)(shape.Y)) / (range)) * (Y));
			return newPoint;
		}

		private Point ScaleToViewportNoBoundsCheck(float X, float Y)
		{
			// Same mapping without clamping, so negative values or values past domain or range
			// land outside the plot.
			Point shape = new Point(Size.Width - (int)20.0, Size.Height - (int)44.0);
			Point newPoint = new Point();
			newPoint.X = (int)(((float)(shape.X) / (domain)) * X + 10);
			newPoint.Y = (int)(((float)(Size.Height) - 22.0) - (((float)(shape.Y)) / (range)) * (Y));
			return newPoint;
		}

		unsafe void ScaleFromViewport(Point vP, float* X, float* Y)
		{
			// Inverse of ScaleToViewport, with results written through the two pointers. Pixel
			// (100,37) at the default size gives X = 10*90/180 = 5 and Y = 1 - 15/31 ≈ 0.516; the
			// gap from 0.5 comes from the truncation when mapping to pixels.
			float scaledX = (vP.X - (float)(10.0)) / ((Size.Width - (float)(20.0)));
			*X = (float)(domain * scaledX);
			float scaledY = ((vP.Y - (float)22.0) / ((Size.Height) - (float)(44.0)));
			*Y = (float)(range - range * scaledY);
		}
		#endregion


		public void DrawGrid(PaintEventArgs e)
		{
			// clear the screen
			Point bgPoint0 = new Point(0, 0);
			Point bgPoint1 = new Point(Size.Width, Size.Height);
			BoxFill(e, bgPoint0, bgPoint1, GAME.PSColor.ELEMENT_WHITE);

			// Draw 11 evenly spaced tick lines across the horizon
			float curve_xAxis_nPoint = ((float)(Size.Width - (float)(20.0))) / 10.0f;

			int index = 0;
			for(float i = (float)10.0; i <= Size.Width - (float)(10.0); i += curve_xAxis_nPoint)
			{
				if(index == 5.0f) // draw cross line on the 5th
				{
					DrawLine(e, new Point((int) i, 22), new Point((int)i, (int)(Size.Height - (float)22.0)), GAME.PSColor.ELEMENT_GRAY, 1.0f);
				}
				else // draw the rest of the lines
				{
					DrawLine(e, new Point((int) i, 22), new Point((int)i, (int)(Size.Height - (float)22.0)), GAME.PSColor.ELEMENT_LIGHTGRAY, 1.0f);
				}
				index++;
			}

			// half horizon line
			Point half_r = new Point((int) (Size.Width - (float) (10.0)), (int) (((Size.Height) - (float)(44.0)) / 2.0f) + 22);
			Point half_l = new Point(10 , (int) (((Size.Height) - (float)(44.0)) / 2.0f) + 22);
			DrawLine(e, half_l, half_r, GAME.PSColor.ELEMENT_GRAY, 1.0f);

			// quarter horizon lines
			Point quart_l = new Point(10 , (int) (((Size.Height) - (float)(44.0)) * 0.25f + 22));
			Point quart_r = new Point((int) (Size.Width - (float) (10.0)), (int) (((Size.Height) - (float)(44.0)) * 0.25f + 22));
			DrawLine(e, quart_l, quart_r, GAME.PSColor.ELEMENT_LIGHTGRAY, 1.0f);

			// three quarter horizon lines
			Point three_quart_l = new Point(10 , (int) (((Size.Height) - (float)(44.0)) * 3 * 0.25f + 22));
			Point three_quart_r = new Point((int) (Size.Width - (float) (10.0)), (int) (((Size.Height) - (float)(44.0)) * 3 * 0.25f + 22));
			DrawLine(e, three_quart_l, three_quart_r, GAME.PSColor.ELEMENT_LIGHTGRAY, 1.0f);

			// top and left border lines
			Point upper = new Point((int)(Size.Width - (float)(10.0)), 22);
			Point upper_l = new Point(10, 22);
			DrawLine(e, upper_l, upper, GAME.PSColor.ELEMENT_BLACK, 2.0f);

			Point lower = new Point(10, (int)(Size.Height - (float)(22.0)));
			Point lower_l = new Point(10, 22);
			DrawLine(e, lower_l, lower, GAME.PSColor.ELEMENT_BLACK, 2.0f);

			// right and bottom border lines
			Point front = new Point((int) (Size.Width - (float)(10.0)), (int) (Size.Height - (float)(22.0)));
			Point f_up = new Point((int) (Size.Width - (float)(10.0)), 22);
			DrawLine(e, f_up, front, GAME.PSColor.ELEMENT_BLACK, 2.0f);

			Point back = new Point(10, (int) (Size.Height - (float)(22.0)));
			DrawLine(e, back, front, GAME.PSColor.ELEMENT_BLACK, 2.0f);

			// Draw the line that indicates where the actual value is
			if(negativeGraph)
			{
				// With negativeGraph set, the red line lies on the middle horizontal; otherwise it
				// lies on the bottom border at Height - 22.
				DrawLine(e, new Point(10,  (int)((float)(Size.Height - (float)(44.0)) / 2.0f + 22)), new Point(Size.Width - (int) 10.0, (int)((float)(Size.Height - (float)(44.0)) / 2.0f + 22)), GAME.PSColor.ELEMENT_RED, 2.0f);
			}
			else
			{
				DrawLine(e, new Point(10,  (int) (Size.Height - (float) (22.0))), new Point(Size.Width - (int) 10.0, (int) (Size.Height - (float) (22.0))), GAME.PSColor.ELEMENT_RED, 2.0f);
			}
		}

		// Mixing colors
		public Color ColorLerp(Color c1, Color c2, float a)
		{
			// a = 1 gives c1 and a = 0 gives c2; red 255 blended toward 0 with a = 0.25 gives 63.
			// Channels are clamped to 0..255 when a is outside 0..1. Alpha is dropped, so the
			// result is opaque.
			int r = (int)((float)(c1.R - c2.R) * a + c2.R);
			int g = (int)((float)(c1.G - c2.G) * a + c2.G);
			int b = (int)((float)(c1.B - c2.B) * a + c2.B);

			if(r < 0)
				r = 0;
			else
				r = r > 255 ? 255 : r;

			if(g < 0)
				g = 0;
			else
				g = g > 255 ? 255 : g;

			if(b < 0)
				b = 0;
			else
				b = b > 255 ? 255 : b;

			return Color.FromArgb(r, g, b);
		}

		unsafe private void UpdateDomain()
		{
			// Rereads domain from the holder so that later scaling uses the holder's value.
			this.domain = PSEditor.Module1.CurveHolderGetDomain(curveHolder);
			double* doublePtr = (double*) PSEditor.Module1.@new(8u);
			if(doublePtr != null)
			{
				*doublePtr = domain;
				GAME.Memory.Delete(doublePtr, 8u);
			}
		}
	}
}
