/*
 * A custom control that draws one cell per animation frame, fills the current frame, marks
 * callback frames in red and writes "Frame n / count" along the bottom. Changing CurrentFrame
 * wraps the value into range, repaints and raises FrameChanged only when the frame actually
 * changes; SetFrames resets to frame 0 without raising it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Viewer
{
	// The animation's frames as a bar: a tick per frame, the callbacks' frames marked, the current frame highlighted.
	// Clicking or dragging on it picks a frame; frames wrap around the animation's ends.
	public class KeyFrameBar : Control
	{
		private int frameCount;
		private int currentFrame;
		private List<int> callbacks = new List<int>();

		public event EventHandler FrameChanged;

		public KeyFrameBar()
		{
			this.Height = 28;
			this.DoubleBuffered = true;
			this.ResizeRedraw = true;
		}

		public int FrameCount
		{
			get { return this.frameCount; }
		}

		public int CurrentFrame
		{
			get { return this.currentFrame; }
			set
			{
				// The double modulo wraps negative values too: with 10 frames, −1 gives 9 and 12
				// gives 2. With no frames the value is always 0.
				int frame = this.frameCount > 0 ? ((value % this.frameCount) + this.frameCount) % this.frameCount : 0;
				if (frame != this.currentFrame)
				{
					this.currentFrame = frame;
					this.Invalidate();
					if (this.FrameChanged != null)
						this.FrameChanged(this, EventArgs.Empty);
				}
			}
		}

		public void SetFrames(int frameCount, List<int> callbackFrames)
		{
			this.frameCount = frameCount;
			// The caller's list is kept by reference, so RemoveCallback also removes from it.
			this.callbacks = callbackFrames;
			this.currentFrame = 0;
			this.Invalidate();
		}

		public void RemoveCallback(int frame)
		{
			this.callbacks.RemoveAll(f => f == frame);
			this.Invalidate();
		}

		private float FrameWidth
		{
			// One pixel is held back so the last cell's right border stays visible; Max(1, …)
			// avoids dividing by zero when there are no frames.
			get { return (this.ClientSize.Width - 1) / (float)Math.Max(1, this.frameCount); }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A click is handled as a move, so pressing alone picks a frame.
			this.OnMouseMove(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left && this.frameCount > 0)
				this.CurrentFrame = Math.Max(0, Math.Min(this.frameCount - 1, (int)(e.X / this.FrameWidth)));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(SystemColors.Control);
			float w = this.FrameWidth;
			// The bottom 12 pixels are left for the frame text.
			int h = this.ClientSize.Height - 12;
			for (int frame = 0; frame < this.frameCount; frame++)
			{
				RectangleF cell = new RectangleF(frame * w, 0, w, h);
				if (frame == this.currentFrame)
					g.FillRectangle(Brushes.SteelBlue, cell);
				if (this.callbacks.Contains(frame))
					g.FillRectangle(Brushes.Red, cell.X + w / 4, h / 2, Math.Max(2, w / 2), h / 2);
				g.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
			}
			using (Font font = new Font(FontFamily.GenericSansSerif, 7))
				g.DrawString(this.frameCount > 0 ? "Frame " + this.currentFrame + " / " + this.frameCount : "No animation", font, Brushes.Black, 2, h);
		}
	}
}
