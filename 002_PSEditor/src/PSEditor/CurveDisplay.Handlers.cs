/*
 * Draws and edits the curves of a native curve holder through Module1, one tile per point. Each
 * paint and mouse press first refreshes the domain and the holder's bounds, so a changed life span
 * or display size takes effect at once. A gesture saves undo history at most once, just before its
 * first change: when a point is added, on the first drag move, or before a colour pick or a typed
 * value. Points store x as a fraction of the domain, and GraphY and ValueY convert between values
 * and the graph's vertical scale.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PSEditor
{
	// Painting and mouse editing of the curve display. A click near a curve adds a point, a drag moves
	// one, a point dragged out of the display and let go is removed; in colour-picking mode a click on
	// a point opens the colour picker on the colour of that moment.
	public partial class CurveDisplay
	{
		/// <summary>
		/// -1 means nothing is selected; selectedCurve may still hold the last curve searched.
		/// </summary>
		private int selectedCurve = -1;
		private int selectedPoint = -1;
		private bool dragging;
		/// <summary>
		/// True once this gesture has saved history, which also keeps the colour picker from
		/// opening on release.
		/// </summary>
		private bool moved;
		/// <summary>
		/// Last mouse position of the drag, which may lie outside the display.
		/// </summary>
		private Point dragLocation;

		// A negative graph shows -range..range with zero in the middle.
		private float GraphY(float value)
		{
			// With range 1, value -1 maps to 0, 0 to 0.5 and 1 to 1; ValueY undoes it.
			return negativeGraph ? (value + range) / 2 : value;
		}

		private float ValueY(float graphY)
		{
			return negativeGraph ? graphY * 2 - range : graphY;
		}

		unsafe private PointManager* Curve(int i)
		{
			return PSEditor.Module1.CurveHolderGetCurveData(curveHolder, (uint) i);
		}

		// The domain follows the curves' (life span changes); the handles follow the display's size.
		unsafe private void UpdateBounds()
		{
			domain = PSEditor.Module1.CurveHolderGetDomain(curveHolder);
			PSEditor.Module1.UpdateCurveHolderBounds(curveHolder, Size.Width, Size.Height);
		}

		unsafe private void PaintHandler(object sender, PaintEventArgs e)
		{
			UpdateBounds();
			DrawGrid(e);
			int count = PSEditor.Module1.GetCurveCount(curveHolder);
			// With no positive domain or range, only the grid is drawn.
			if (domain <= 0 || range <= 0)
			{
				return;
			}
			if (colorPicking && count >= 3)
			{
				for (int x = 10; x < Size.Width - 10; x++)
				{
					// Pixels 10 to width-10 cover 0..domain: at width 220, x = 120 is half the
					// domain.
					float t = domain * (x - 10) / (Size.Width - 20);
					Color c = Color.FromArgb(ColorByte(Curve(0), t), ColorByte(Curve(1), t), ColorByte(Curve(2), t));
					if (hasAlpha && count >= 4)
					{
						// A fourth curve blends the strip toward white by its value.
						c = ColorLerp(c, Color.White, PSEditor.Module1.EvaluateCurve(PSEditor.Module1.GetCurveValues(Curve(3)), t));
					}
					using (Pen pen = new Pen(c))
					{
						e.Graphics.DrawLine(pen, x, Size.Height - 18, x, Size.Height - 4);
					}
				}
			}
			for (int i = 0; i < count; i++)
			{
				GAME.CurveData* curve = PSEditor.Module1.GetCurveValues(Curve(i));
				Point last = ScaleToViewport(0, GraphY(PSEditor.Module1.EvaluateCurve(curve, 0)));
				for (int x = 12; x <= Size.Width - 10; x += 2)
				{
					float t = domain * (x - 10) / (Size.Width - 20);
					Point next = ScaleToViewport(t, GraphY(PSEditor.Module1.EvaluateCurve(curve, t)));
					DrawLine(e, last, next, curve->color, 2.0f);
					last = next;
				}
				for (int j = 0; j < curve->count; j++)
				{
					bool selected = i == selectedCurve && j == selectedPoint;
					Point p = ScaleToViewport(curve->points[j].x * curve->domain, GraphY(curve->points[j].y));
					// A point dragged outside is drawn under the cursor, since MouseMove only
					// moves points inside the display.
					if (selected && dragging && !ClientRectangle.Contains(dragLocation))
					{
						float X, Y;
						ScaleFromViewport(dragLocation, &X, &Y);
						p = ScaleToViewportNoBoundsCheck(X, Y);
					}
					DrawTile(e, p, selected ? GAME.PSColor.ELEMENT_RED : curve->color);
				}
			}
		}

		unsafe private int ColorByte(PointManager* curve, float t)
		{
			float v = PSEditor.Module1.EvaluateCurve(PSEditor.Module1.GetCurveValues(curve), t);
			// Values are clamped to 0..1 and scaled to a byte, so 0.5 gives 127.
			return (int) (Math.Min(Math.Max(v, 0), 1) * 255);
		}

		unsafe private void MouseDownHandler(object sender, MouseEventArgs e)
		{
			if (!editable || e.Button != MouseButtons.Left)
			{
				return;
			}
			UpdateBounds();
			float X, Y;
			ScaleFromViewport(e.Location, &X, &Y);
			Y = ValueY(Y);
			int count = PSEditor.Module1.GetCurveCount(curveHolder);
			selectedPoint = -1;
			moved = false;
			// Curves are searched from the last one, and the first point hit wins.
			for (int i = count - 1; i >= 0 && selectedPoint < 0; i--)
			{
				selectedCurve = i;
				selectedPoint = PSEditor.Module1.FindCurvePoint(Curve(i), X, Y);
			}
			// A point is added only when no point was hit, at the curve's present value so its
			// shape is kept, with x stored as X/domain.
			for (int i = count - 1; i >= 0 && selectedPoint < 0; i--)
			{
				if (X >= 0 && X <= domain && PSEditor.Module1.IsNearCurve(Curve(i), X, Y))
				{
					PSEditor.Module1.SaveCurveHolderHistory(curveHolder);
					selectedCurve = i;
					selectedPoint = PSEditor.Module1.AddCurvePoint(Curve(i), X / domain, PSEditor.Module1.EvaluateCurve(PSEditor.Module1.GetCurveValues(Curve(i)), X));
					moved = true;
				}
			}
			dragging = selectedPoint >= 0;
			dragLocation = e.Location;
			ShowSelectedValue();
			Invalidate();
		}

		unsafe private void MouseMoveHandler(object sender, MouseEventArgs e)
		{
			if (!dragging)
			{
				return;
			}
			if (!moved)
			{
				PSEditor.Module1.SaveCurveHolderHistory(curveHolder);
				moved = true;
			}
			dragLocation = e.Location;
			if (ClientRectangle.Contains(e.Location))
			{
				float X, Y;
				ScaleFromViewport(e.Location, &X, &Y);
				X = Math.Min(Math.Max(X, 0), domain);
				// The position is clamped to the graph before conversion, so the point stays
				// within 0..domain.
				Y = Math.Min(Math.Max(Y, 0), range);
				PSEditor.Module1.MoveCurvePoint(Curve(selectedCurve), selectedPoint, X / domain, ValueY(Y));
				ShowSelectedValue();
			}
			Invalidate();
		}

		unsafe private void MouseUpHandler(object sender, MouseEventArgs e)
		{
			if (!dragging)
			{
				return;
			}
			dragging = false;
			GAME.CurveData* curve = PSEditor.Module1.GetCurveValues(Curve(selectedCurve));
			// Only a moved point released outside is removed, and never a curve's last point.
			if (moved && !ClientRectangle.Contains(e.Location) && curve->count > 1)
			{
				PSEditor.Module1.RemoveCurvePoint(Curve(selectedCurve), selectedPoint);
				selectedPoint = -1;
			}
			else if (!moved && colorPicking)
			{
				ColorPicker picker = CreateColorPicker(curve->points[selectedPoint].x);
				picker.ShowDialog(this.FindForm());
				picker.Dispose();
			}
			Invalidate();
		}

		// The colour picker writes straight into the point at u of each colour curve (added where missing).
		unsafe internal ColorPicker CreateColorPicker(float u)
		{
			PSEditor.Module1.SaveCurveHolderHistory(curveHolder);
			int count = Math.Min(PSEditor.Module1.GetCurveCount(curveHolder), hasAlpha ? 4 : 3);
			float*[] values = new float*[4];
			for (int i = 0; i < count; i++)
			{
				GAME.CurveData* curve = PSEditor.Module1.GetCurveValues(Curve(i));
				int j = 0;
				// A point within 0.0001 of u counts as the same one; otherwise one is added at the
				// curve's value, so the colour is kept.
				while (j < curve->count && Math.Abs(curve->points[j].x - u) > 0.0001f)
				{
					j++;
				}
				if (j == curve->count)
				{
					j = PSEditor.Module1.AddCurvePoint(Curve(i), u, PSEditor.Module1.EvaluateCurve(curve, u * curve->domain));
				}
				// The picker writes through these pointers, and values[3] stays null without
				// alpha.
				values[i] = &curve->points[j].y;
			}
			ColorPicker picker = new ColorPicker();
			picker.InitializeExternalValues(this, values[0], values[1], values[2], values[3]);
			return picker;
		}

		unsafe private void ShowSelectedValue()
		{
			if (selectedPoint >= 0)
			{
				yValBox.Text = PSEditor.Module1.GetCurveValues(Curve(selectedCurve))->points[selectedPoint].y.ToString("0.###");
			}
		}

		unsafe private void YSetButtonClick(object sender, EventArgs e)
		{
			float value;
			if (selectedPoint < 0 || !float.TryParse(yValBox.Text, out value))
			{
				return;
			}
			GAME.CurveData* curve = PSEditor.Module1.GetCurveValues(Curve(selectedCurve));
			// Guards against a selection left past the end of the curve.
			if (selectedPoint >= curve->count)
			{
				return;
			}
			PSEditor.Module1.SaveCurveHolderHistory(curveHolder);
			PSEditor.Module1.MoveCurvePoint(Curve(selectedCurve), selectedPoint, curve->points[selectedPoint].x, value);
			Invalidate();
		}
	}
}
