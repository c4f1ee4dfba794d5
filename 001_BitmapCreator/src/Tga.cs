/*
 * Save writes an 18-byte header and then the bitmap's rows as locked, 4 bytes per pixel, which is
 * already the blue, green, red, alpha order the format stores. Load checks the header, expands raw
 * or run-length packets of 24- or 32-bit pixels into one buffer, sets missing alpha to 255, and
 * then copies rows into a new bitmap, reversing them unless the header says top row first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace BitmapCreator
{
	// The tool's own TGA writer (32-bit with alpha, top row first) and reader (true colour, raw or RLE); GDI+ has none.
	public static class Tga
	{
		public static void Save(Bitmap bitmap, string path)
		{
			int w = bitmap.Width, h = bitmap.Height;
			byte[] file = new byte[18 + w * h * 4];
			file[2] = 2;
			file[12] = (byte)w;
			file[13] = (byte)(w >> 8);
			file[14] = (byte)h;
			file[15] = (byte)(h >> 8);
			file[16] = 32;
			file[17] = 0x28;	// 8 alpha bits, top-left origin
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < h; y++)
				Marshal.Copy(data.Scan0 + y * data.Stride, file, 18 + y * w * 4, w * 4);
			bitmap.UnlockBits(data);
			File.WriteAllBytes(path, file);
		}

		// The image, or null when there is no such file or it isn't a true-colour TGA.
		public static Bitmap Load(string path)
		{
			if (!File.Exists(path))
				return null;
			byte[] file = File.ReadAllBytes(path);
			// Files with a colour map, another image type or another depth are refused.
			if (file.Length < 18 || (file[2] != 2 && file[2] != 10) || (file[16] != 24 && file[16] != 32) || file[1] != 0)
				return null;
			// pos skips the ID field, whose length is byte 0.
			int w = file[12] | file[13] << 8, h = file[14] | file[15] << 8, bpp = file[16] / 8, pos = 18 + file[0];
			if (w == 0 || h == 0)
				return null;
			byte[] pixels = new byte[w * h * 4];
			try
			{
				for (int i = 0; i < w * h; )
				{
					int count = 1;
					bool run = false;
					if (file[2] == 10)
					{
						// In an RLE packet the low 7 bits are count minus 1 and the top bit marks
						// a run: 0x83 repeats one pixel 4 times, while 0x03 is 4 raw pixels.
						count = (file[pos] & 0x7F) + 1;
						run = (file[pos++] & 0x80) != 0;
					}
					for (int k = 0; k < count && i < w * h; k++, i++)
					{
						int src = run ? pos : pos + k * bpp;
						pixels[i * 4] = file[src];
						pixels[i * 4 + 1] = file[src + 1];
						pixels[i * 4 + 2] = file[src + 2];
						pixels[i * 4 + 3] = bpp == 4 ? file[src + 3] : (byte)255;
					}
					pos += run ? bpp : count * bpp;
				}
			}
			catch (IndexOutOfRangeException)
			{
				return null;
			}
			Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			bool topFirst = (file[17] & 0x20) != 0;
			for (int y = 0; y < h; y++)
				Marshal.Copy(pixels, (topFirst ? y : h - 1 - y) * w * 4, data.Scan0 + y * data.Stride, w * 4);
			bitmap.UnlockBits(data);
			return bitmap;
		}
	}
}
