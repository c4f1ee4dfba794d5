using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GAME;
using Color = System.Drawing.Color;

namespace PSEditor
{
	/// <summary>
	/// Summary description for ColorPicker.
	/// </summary>
	public class ColorPicker : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PictureBox exactColorBox;
		private System.Windows.Forms.PictureBox displayBox;
		private System.Windows.Forms.PictureBox colorRangeBox;
		private System.Windows.Forms.PictureBox alphaRangeBox;
		private System.Windows.Forms.Button okButton;
		private Color color;
		private Color exactBase;
		private float alpha;
		private System.Windows.Forms.Label redLabel;
		private System.Windows.Forms.Label greenLabel;
		private System.Windows.Forms.Label blueLabel;
		private unsafe float * externalRed;
		private unsafe float * externalGreen;
		private unsafe float * externalBlue;
		private unsafe float * externalAlpha;
		private Point exactPickPoint;
		private CurveDisplay cDisplay;
		private System.ComponentModel.Container components;

		public ColorPicker()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			alpha = 1;
			this.exactBase = Color.FromArgb(255, 255, 255);
			this.color = exactBase;
			this.exactPickPoint.X = -10;
			this.exactPickPoint.Y = -10;
			cDisplay = null;
		}

		private void InitializeComponent()
		{
			this.exactColorBox = new System.Windows.Forms.PictureBox();
			this.displayBox = new System.Windows.Forms.PictureBox();
			this.colorRangeBox = new System.Windows.Forms.PictureBox();
			this.alphaRangeBox = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.redLabel = new System.Windows.Forms.Label();
			this.greenLabel = new System.Windows.Forms.Label();
			this.blueLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// exactColorBox
			// 
			this.exactColorBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.exactColorBox.Location = new System.Drawing.Point(8, 8);
			this.exactColorBox.Name = "exactColorBox";
			this.exactColorBox.Size = new System.Drawing.Size(240, 240);
			this.exactColorBox.TabIndex = 0;
			this.exactColorBox.TabStop = false;
			this.exactColorBox.Paint += new System.Windows.Forms.PaintEventHandler(this.exactColorBox_Paint);
			this.exactColorBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.exactColorBox_MouseDown);
			// 
			// displayBox
			// 
			this.displayBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.displayBox.Location = new System.Drawing.Point(336, 8);
			this.displayBox.Name = "displayBox";
			this.displayBox.Size = new System.Drawing.Size(100, 100);
			this.displayBox.TabIndex = 1;
			this.displayBox.TabStop = false;
			this.displayBox.Paint += new System.Windows.Forms.PaintEventHandler(this.displayBox_Paint);
			// 
			// colorRangeBox
			// 
			this.colorRangeBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.colorRangeBox.Location = new System.Drawing.Point(256, 8);
			this.colorRangeBox.Name = "colorRangeBox";
			this.colorRangeBox.Size = new System.Drawing.Size(32, 240);
			this.colorRangeBox.TabIndex = 2;
			this.colorRangeBox.TabStop = false;
			this.colorRangeBox.Paint += new System.Windows.Forms.PaintEventHandler(this.colorRangeBox_Paint);
			this.colorRangeBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.colorRangeBox_MouseDown);
			// 
			// alphaRangeBox
			// 
			this.alphaRangeBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.alphaRangeBox.Location = new System.Drawing.Point(296, 8);
			this.alphaRangeBox.Name = "alphaRangeBox";
			this.alphaRangeBox.Size = new System.Drawing.Size(32, 240);
			this.alphaRangeBox.TabIndex = 3;
			this.alphaRangeBox.TabStop = false;
			this.alphaRangeBox.Paint += new System.Windows.Forms.PaintEventHandler(this.alphaRangeBox_Paint);
			this.alphaRangeBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.alphaRangeBox_MouseDown);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(344, 128);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Red:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(344, 152);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Green:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(344, 176);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "Blue:";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(344, 208);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 40);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// redLabel
			// 
			this.redLabel.Location = new System.Drawing.Point(384, 128);
			this.redLabel.Name = "redLabel";
			this.redLabel.Size = new System.Drawing.Size(48, 16);
			this.redLabel.TabIndex = 8;
			this.redLabel.Text = "255";
			// 
			// greenLabel
			// 
			this.greenLabel.Location = new System.Drawing.Point(384, 152);
			this.greenLabel.Name = "greenLabel";
			this.greenLabel.Size = new System.Drawing.Size(48, 16);
			this.greenLabel.TabIndex = 9;
			this.greenLabel.Text = "255";
			// 
			// blueLabel
			// 
			this.blueLabel.Location = new System.Drawing.Point(384, 176);
			this.blueLabel.Name = "blueLabel";
			this.blueLabel.Size = new System.Drawing.Size(48, 16);
			this.blueLabel.TabIndex = 10;
			this.blueLabel.Text = "255";
			// 
			// ColorPicker
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 254);
			this.Controls.Add(this.blueLabel);
			this.Controls.Add(this.greenLabel);
			this.Controls.Add(this.redLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.alphaRangeBox);
			this.Controls.Add(this.colorRangeBox);
			this.Controls.Add(this.displayBox);
			this.Controls.Add(this.exactColorBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ColorPicker";
			this.Text = "ColorPicker";
			this.ResumeLayout(false);

		}

		public Brush GetBrush(PSColor c)
		{	// Convert enum PSColor to actual C# color.
			switch (c)
			{
				case PSColor.COLOR_WHITE:	return new SolidBrush(Color.White);
				case PSColor.COLOR_BLACK:	return new SolidBrush(Color.Black);
				case PSColor.COLOR_GREEN:	return new SolidBrush(Color.Green);
				case PSColor.COLOR_BLUE:	return new SolidBrush(Color.Blue);
				case PSColor.COLOR_GRAY:	return new SolidBrush(Color.Gray);
				case PSColor.COLOR_RED:		return new SolidBrush(Color.Red);
				case PSColor.COLOR_LIGHTGRAY: return new SolidBrush(Color.LightGray);
			}
			return new SolidBrush(Color.Cyan);
		}

		private Color PickColorRange(float y, float height)
		{	// Based on the y position with respect to the height of the color range box, we
			// return a color on the spectrum.
			float b = 0, g = 0, r = 0;
			int index = (int)(y / (height / 6.0));
			float fraction = height / 6f;
			float fractionPercent = (float)((y - (index * fraction)) / fraction);
			switch (index)
			{
				case 0:
					r = 1;
					g = 0;
					b = fractionPercent;
					break;
				case 1:
					r = (float)(1 - fractionPercent);
					g = 0;
					b = 1;
					break;
				case 2:
					r = 0;
					g = fractionPercent;
					b = 1;
					break;
				case 3:
					r = 0;
					g = 1;
					b = (float)(1 - fractionPercent);
					break;
				case 4:
					r = fractionPercent;
					g = 1;
					b = 0;
					break;
				case 5:
					r = 1;
					g = (float)(1 - fractionPercent);
					b = 0;
					break;
			}
			if (r > 1)
				r = 1;
			else if (r < 0)
				r = 0;
			if (g > 1)
				g = 1;
			else if (g < 0)
				g = 0;
			if (b > 1)
				b = 1;
			else if (b < 0)
				b = 0;
			return Color.FromArgb((int)(255 * r), (int)(255 * g), (int)(255 * b));
		}

		private float PickAlphaRange(float y, float height)
		{	// Function that returns the percent of the height that y is at.
			return y / height;
		}

		private void colorRangeBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{	// This point generates the color spectrum for choosing basic colors.
			Color newColor;
			float height = colorRangeBox.Height;
			float width = colorRangeBox.Width;
			for (float i = 0; i < height; i ++)
			{
				newColor = PickColorRange(i, height);
				Point p1 = new Point(0, (int)i);
				Point p2 = new Point((int)width, (int)i);
				using (Pen pen = new Pen(newColor))
					e.Graphics.DrawLine(pen,
						p1, p2);
			}
		}

		private void alphaRangeBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{	// This function draws the alpha range bar. It uses 3x3 pixel boxes, and draws
			// 3x3 pixel boxes. Every three pixels, it alternates the color drawn from dark to
			// light. Because we have the extra two pixels on the border, this creates a neat
			// effect.
			float height = alphaRangeBox.Height;
			float width = alphaRangeBox.Width;
			for (float j = 0; j < width; j ++)
			{
				for (float i = 0; i < height; i ++)
				{
					float newAlpha = PickAlphaRange(i, height);
					bool evenPass = (((int)(j / 3)) % 2) == 1;
					bool checker = (((int)(i / 3)) % 2) == 1;
					if (checker ^ evenPass)
					{
						Color newColor = ColorLerp(Color.White, color, newAlpha);
						using (Brush brush = new SolidBrush(newColor))
							e.Graphics.FillRectangle(
								brush, (int)j, (int)i, 1, 1);
					}
					else
					{
						Color newColor = ColorLerp(Color.Black, color, newAlpha);
						using (Brush brush = new SolidBrush(newColor))
							e.Graphics.FillRectangle(
								brush, (int)j, (int)i, 1, 1);
					}
				}
			}
		}

		private Color GetExactColor(float x, float y, float width, float height)
		{	// This function returns the color at a certain location in the exact color box.
			// The color is the base color from the color range box, then lerped to black and white.
			// The lerp is horizontal lerp, with white on the left, then vertical lerp from black
			// to that color.
			Color bottom, finalColor;
			Color startColor = Color.White;
			bottom = ColorLerp(exactBase, startColor, (float)(x / width));
			Color endColor = Color.Black;
			finalColor = ColorLerp(bottom, endColor, (float)(y / height));
			// Return final color.
			return finalColor;
		}

		private void exactColorBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{	// This function fills the exact color box.
			for(float i = 0; i < exactColorBox.Width; i += 2)
			{
				ColorLerp(exactBase, Color.White, (i / exactColorBox.Width));
				for (float j = 0; j < exactColorBox.Height; j += 2)
				{
					// Get the color that we want to draw.
					Color finalColor = GetExactColor(i, j, exactColorBox.Width, exactColorBox.Height);
					// Draw it as a pixel (this has the appearance of 4 pixels).
					using (Brush brush = new SolidBrush(finalColor))
						e.Graphics.FillRectangle(brush, (int)i, (int)j, 2, 2);
				}
				// Draw cross pattern for where the last color was picked.
				Point left = new Point(this.exactPickPoint.X - 5, this.exactPickPoint.Y);
				Point right = new Point(this.exactPickPoint.X + 5, this.exactPickPoint.Y);
				Color color = Color.White;
				using (Pen pen = new Pen(color, 1))
					e.Graphics.DrawLine(pen, left, right);
				Point up = new Point(this.exactPickPoint.X, this.exactPickPoint.Y - 5);
				Point down = new Point(this.exactPickPoint.X, this.exactPickPoint.Y + 5);
				using (Pen pen = new Pen(color, 1))
					e.Graphics.DrawLine(pen, up, down);
			}
		}

		private Color ColorLerp(Color c1, Color c2, float a)
		{	// Break down into RGB and simply lerp components.
			int r = 0;
			int g = 0;
			int b = 0;
			// Calculate difference between colors.
			float rD = c1.R - c2.R;
			float gD = c1.G - c2.G;
			float bD = c1.B - c2.B;
			// Move endpoint color closer (or farther) by a.
			r = (int)(c2.R + (rD * a));
			g = (int)(c2.G + (gD * a));
			b = (int)(c2.B + (bD * a));
			// Clamp result.
			if (r < 0)
				r = 0;
			else if (r > 255)
				r = 255;
			if (g < 0)
				g = 0;
			else if (g > 255)
				g = 255;
			if (b < 0)
				b = 0;
			else if (b > 255)
				b = 255;
			return Color.FromArgb(r, g, b);
		}

		private void displayBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{	// Draw the alpha color over a checker board.
			for (int k = 0; k < 5; k++)
			{
				bool evenPass = ((k % 2) == 1);
				for (int i = 0; i < 5; i++)
				{
					int boxWidth = displayBox.Width / 5;
					bool checker = ((i % 2) == 1);
					if (checker ^ evenPass)
					{
						Color newColor = ColorLerp(color, Color.Black, this.alpha);
						using (Brush brush = new SolidBrush(newColor))
							e.Graphics.FillRectangle(brush, boxWidth * k, boxWidth * i,
								boxWidth, boxWidth);
					}
					else
					{
						Color newColor = ColorLerp(color, Color.White, this.alpha);
						using (Brush brush = new SolidBrush(newColor))
							e.Graphics.FillRectangle(brush, boxWidth * k, boxWidth * i,
								boxWidth, boxWidth);
					}
				}
			}
			SetExternalValues();
		}

		private void colorRangeBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{	// On mouse down, we want to set the color that we are going to be manipulating values on.
			// Make sure that we also keep around the base color that we picked so we can redraw the
			// exact colors box in base color spectrum.
			this.color = PickColorRange(e.Y, colorRangeBox.Height);
			this.exactBase = this.color;
			this.exactPickPoint.X = -10;
			this.exactPickPoint.Y = -10;
			// Invalidate those things which need to draw correct colors.
			this.alphaRangeBox.Invalidate();
			this.exactColorBox.Invalidate();
			this.SetExternalValues();
			this.displayBox.Invalidate();
		}

		private void alphaRangeBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{	// Set the location for the alpha and invalidate the preview.
			this.alpha = 1 - PickAlphaRange(e.Y, alphaRangeBox.Height);
			this.SetExternalValues();
			this.displayBox.Invalidate();
		}

		private void exactColorBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{	// Set the color based on the function and refresh the front display box.
			this.color = GetExactColor(e.X, e.Y, exactColorBox.Width, exactColorBox.Height);
			this.exactPickPoint.X = e.X;
			this.exactPickPoint.Y = e.Y;
			this.exactColorBox.Invalidate();
			this.alphaRangeBox.Invalidate();
			this.displayBox.Invalidate();
		}

		public unsafe void InitializeExternalValues(CurveDisplay _cDisplay, float * r, float * g, float * b, float * a)
		{	// Set the internal values to the values passed in.
			externalRed = r;
			externalGreen = g;
			externalBlue = b;
			externalAlpha = a;
			cDisplay = _cDisplay;
			// Start from the point's colour (the first paint writes the picker's colour back).
			this.color = this.exactBase = Color.FromArgb((int)(Math.Min(Math.Max(*r, 0), 1) * 255), (int)(Math.Min(Math.Max(*g, 0), 1) * 255), (int)(Math.Min(Math.Max(*b, 0), 1) * 255));
			if (a != null)
				alpha = *a;
		}

		private unsafe void SetExternalValues()
		{	// If the external values are valid, we want to set the colors based on our
			// color and alpha members.
			if (externalRed != null)
				*externalRed = ((float)color.R / 255);
			if (externalGreen != null)
				*externalGreen = ((float)color.G / 255);
			if (externalBlue != null)
				*externalBlue = ((float)color.B / 255);
			if (externalAlpha != null)
				*externalAlpha = alpha;
			redLabel.Text = color.R.ToString();
			greenLabel.Text = color.G.ToString();
			blueLabel.Text = color.B.ToString();
			if (cDisplay != null)
				cDisplay.Invalidate();
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
