// Plain stand-in for the game engine's render window: shows rendered GDI+ frames in a WinForms control.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GAME
{
	public unsafe struct HwndWindow
	{
		IntPtr handle;	// GCHandle of the Control

		public static HwndWindow* Create(Control c)
		{
			HwndWindow* w = (HwndWindow*)Marshal.AllocHGlobal(sizeof(HwndWindow));
			w->handle = GCHandle.ToIntPtr(GCHandle.Alloc(c));
			return w;
		}

		public static void Destroy(HwndWindow* w)
		{
			if (w == null)
				return;
			GCHandle.FromIntPtr(w->handle).Free();
			Marshal.FreeHGlobal((IntPtr)w);
		}

		public Control GetControl()
		{
			return (Control)GCHandle.FromIntPtr(handle).Target;
		}

		public int GetWidth()
		{
			return Math.Max(1, GetControl().ClientSize.Width);
		}

		public int GetHeight()
		{
			return Math.Max(1, GetControl().ClientSize.Height);
		}

		// Shows the frame in the control; the window owns it from then on (the previous frame is disposed).
		public void Present(Bitmap frame)
		{
			Control c = GetControl();
			PictureBox box = c as PictureBox;
			Image old = box != null ? box.Image : c.BackgroundImage;
			if (box != null)
				box.Image = frame;
			else
				c.BackgroundImage = frame;
			if (old != null && old != frame)
				old.Dispose();
		}
	}
}
