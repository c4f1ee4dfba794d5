using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GAME;
using PSEditor;
using Xunit;
using static Tests.FormTestHelper;
using Color = System.Drawing.Color;

namespace Tests.PSEditor
{
	// The curve windows, opened by EditorForm's curve buttons on a new emitter.
	public unsafe class CurveTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "psc" + Guid.NewGuid().ToString("N"));
		readonly EditorForm editor;

		public CurveTests()
		{
			Directory.CreateDirectory(dir);
			editor = Start<EditorForm>(dir);
			Call(editor, "createButton_Click_1", editor, EventArgs.Empty);
			Get<ListView>(editor, "emitterList").Items[0].Selected = true;
			Call(editor, "emitterList_SelectedIndexChanged", editor, EventArgs.Empty);
		}

		public void Dispose()
		{
			for (CurveForm f = Get<CurveForm>(editor, "cFormList"); f != null; f = f.next)
				f.Dispose();
			editor.Dispose();
			Directory.Delete(dir, true);
		}

		// The selected emitter.
		EmitterData* Emitter
		{
			get { return RSDK.GetEmitterPointer((EffectData*)Pointer(editor, "effectData"), 0); }
		}

		// Press a curve button of the editor; the curve window's display.
		CurveDisplay Open(string button)
		{
			Call(editor, button, editor, EventArgs.Empty);
			return Get<CurveDisplay>(Get<CurveForm>(editor, "cFormList"), "cDisplay");
		}

		static Point At(CurveDisplay d, float x, float y)
		{
			return (Point)Call(d, "ScaleToViewport", x, y);
		}

		static void Mouse(CurveDisplay d, string handler, Point p)
		{
			Call(d, handler, d, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
		}

		static void Drag(CurveDisplay d, Point from, Point to)
		{
			Mouse(d, "MouseDownHandler", from);
			Mouse(d, "MouseMoveHandler", to);
			Mouse(d, "MouseUpHandler", to);
		}

		static void Line(CurveData* c, float from, float to)
		{
			Vec2* p = stackalloc Vec2[2];
			p[0].y = from;
			p[1].x = 1;
			p[1].y = to;
			c->SetPoints(p, 2);
		}

		[Fact]
		public void ColourWindowShowsCurvesHandlesAndColourStrip()
		{
			Line(Emitter->colourCurve1, 0, 0);
			Line(Emitter->alphaCurve, 1, 0);
			CurveDisplay d = Open("particleColorButton_Click");
			using (Bitmap b = new Bitmap(d.Width, d.Height))
			{
				using (Graphics g = Graphics.FromImage(b))
					Call(d, "PaintHandler", d, new PaintEventArgs(g, d.ClientRectangle));
				Point green = At(d, 0, 0);
				Assert.Equal(Color.Green.ToArgb(), b.GetPixel(green.X + 2, green.Y + 2).ToArgb());
				Assert.Equal(Color.FromArgb(255, 127, 255).ToArgb(), b.GetPixel(d.Width / 2, d.Height - 10).ToArgb());
			}
		}

		// The window spans the widest domain and range of its curves, whichever comes last
		[Fact]
		public void WindowKeepsTheWidestDomainAndRangeOfItsCurves()
		{
			Emitter->colourCurve0->domain = 12;
			Emitter->colourCurve0->range = 2;
			CurveDisplay d = Open("particleColorButton_Click");
			Assert.Equal(12f, Get<float>(d, "domain"));
			Assert.Equal(2f, Get<float>(d, "range"));
			Assert.Equal("2", Get<TextBox>(d, "rangeBox").Text);
		}

		[Fact]
		public void MouseAddsMovesAndRemovesPointsOfTheSavedCurve()
		{
			CurveDisplay d = Open("particleSizeButton_Click");
			CurveData* c = Emitter->sizeCurve0;
			Line(c, 0.2f, 0.2f);
			Drag(d, At(d, 5, 0.2f), At(d, 5, 0.6f));
			Assert.Equal(3, c->count);
			Assert.Equal(0.5, c->points[1].x, 0.02);
			Assert.Equal(0.6, c->points[1].y, 0.02);
			editor.SaveAs(Path.Combine(dir, "a.fx"));
			Assert.Equal(11, File.ReadAllLines(Path.Combine(dir, "a.fx")).First(l => l.StartsWith("curve size ")).Split(' ').Length);
			Drag(d, At(d, 5, 0.6f), new Point(-40, -40));
			Assert.Equal(2, c->count);
		}

		[Fact]
		public void NegativeGraphEditsValuesBelowZero()
		{
			CurveDisplay d = Open("twirlSpeedButton_Click");
			Drag(d, At(d, 5, 0.5f), At(d, 5, 0));
			Assert.Equal(-1, Emitter->twirlCurve0->points[1].y, 0.02);
		}

		[Fact]
		public void UndoSetRangeAndSetY()
		{
			CurveDisplay d = Open("velocityStretchButton_Click");
			CurveData* c = Emitter->stretchCurve;
			Drag(d, At(d, 5, 0), At(d, 5, 0));
			Get<TextBox>(d, "yValBox").Text = "0.25";
			Call(d, "YSetButtonClick", d, EventArgs.Empty);
			Assert.Equal(0.25f, c->points[1].y);
			Get<TextBox>(d, "rangeBox").Text = "2";
			d.SetButtonClick(d, EventArgs.Empty);
			Assert.Equal(2f, c->range);
			d.UndoButtonClick(d, EventArgs.Empty);
			Assert.Equal(0, c->points[1].y, 0.02);
			d.UndoButtonClick(d, EventArgs.Empty);
			Assert.Equal(2, c->count);
		}

		[Fact]
		public void UndoPastTheFirstEditKeepsTheCurve()
		{
			CurveDisplay d = Open("frictionButton_Click");
			CurveData* c = Emitter->frictionCurve;
			Line(c, 0, 1);
			Drag(d, At(d, 10, 1), At(d, 10, 0.5f));
			d.UndoButtonClick(d, EventArgs.Empty);
			d.UndoButtonClick(d, EventArgs.Empty);
			Assert.Equal(2, c->count);
			Assert.Equal(1f, c->points[1].y);
		}

		[Fact]
		public void ColourPickerWritesThePointColour()
		{
			CurveDisplay d = Open("particleColorButton_Click");
			using (ColorPicker picker = (ColorPicker)Call(d, "CreateColorPicker", 0.5f))
			{
				Call(picker, "colorRangeBox_MouseDown", picker, new MouseEventArgs(MouseButtons.Left, 1, 5, 0, 0));
				Call(picker, "alphaRangeBox_MouseDown", picker, new MouseEventArgs(MouseButtons.Left, 1, 5, 120, 0));
				Assert.Equal(new[] { "255", "0", "0" }, new[] { "redLabel", "greenLabel", "blueLabel" }.Select(l => Get<Label>(picker, l).Text).ToArray());
			}
			EmitterData* e = Emitter;
			Assert.Equal(3, e->colourCurve0->count);
			Assert.Equal(new[] { 1f, 0f, 0f, 0.5f }, new[] { e->colourCurve0->points[1].y, e->colourCurve1->points[1].y, e->colourCurve2->points[1].y, e->alphaCurve->points[1].y });
		}

		[Fact]
		public void LifeSpanChangeUpdatesTheOpenWindowsDomain()
		{
			CurveDisplay d = Open("lightRadiusButton_Click");
			Get<NumericUpDown>(editor, "emitterLifeSpanUpDown").Value = 3;
			Application.DoEvents();
			Assert.Equal(3f, Get<float>(d, "domain"));
		}
	}

	public unsafe class CurveEquationTests
	{
		static double Eval(GenerateCurveForm gen, string equation, double t)
		{
			return (double)Call(gen, "Evaluate", equation, t);
		}

		[Fact]
		public void GenerateFillsTheCurveFromThePreset()
		{
			CurveData* c = CurveData.Construct((CurveData*)Memory.New(56));
			using (GenerateCurveForm gen = new GenerateCurveForm(c))
			{
				gen.SetCurveDomain(4);
				Call(gen, "menuItem1_Click", gen, EventArgs.Empty);
				c->SetCurveData(gen.GetCurve());
			}
			c->domain = 4;
			Assert.Equal(101, c->count);
			Assert.Equal((Math.Sin(1) + 1) / 2, CurveData.EvaluateCurve(c, 1), 0.001);
		}

		[Fact]
		public void EquationParsing()
		{
			CurveData* c = CurveData.Construct((CurveData*)Memory.New(56));
			using (GenerateCurveForm gen = new GenerateCurveForm(c))
			{
				Assert.Equal(7.0, Eval(gen, "1 + 2 * 3", 0));
				Assert.Equal(-0.5, Eval(gen, "-(t + 1) / 4", 1));
				Assert.Equal(1.0, Eval(gen, "sin(pi / 2)", 0), 6);
				Assert.InRange(Eval(gen, "noise(t * 10)", 0.37), -1, 1);
				Assert.Throws<FormatException>(() => Eval(gen, "sin(t", 0));
				Assert.Throws<FormatException>(() => Eval(gen, "tan(t)", 0));
				Get<TextBox>(gen, "equationTextBox").Text = "(cos(t) + 1) / 2 *";
				Assert.Equal(0, gen.GetCurve()->count);
			}
		}
	}
}
