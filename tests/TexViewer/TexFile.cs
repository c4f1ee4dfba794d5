using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tests.TexViewer
{
	// Builds small .tex files: a header in one of the three layouts, then blocks of a DDS header and
	// its data, each padded to the block size.
	static class TexFile
	{
		public enum Fmt { Rgba32, Rgb24, Dxt1, Dxt5 }

		// Colour of mip m, or of face m in a cubemap (B, G, R)
		public static readonly byte[][] Colors = { new byte[] { 0, 0, 255 }, new byte[] { 0, 255, 0 }, new byte[] { 255, 0, 0 },
			new byte[] { 0, 255, 255 }, new byte[] { 255, 255, 0 }, new byte[] { 255, 0, 255 } };

		// Uncompressed mips: top half the mip's colour, bottom half white, alpha rising from 0 at x=0 to
		// 255 at the right edge. Compressed ones are one colour with full alpha.
		public static byte[] Dds(int w, int h, int mips, Fmt fmt, bool cube = false, bool reversed = false)
		{
			var o = new MemoryStream();
			var b = new BinaryWriter(o);
			b.Write(Encoding.ASCII.GetBytes(reversed ? "DDSR" : "DDS "));
			b.Write(124); b.Write(0x1007); b.Write(h); b.Write(w); b.Write(0); b.Write(0); b.Write(mips);
			b.Write(new byte[44]);
			bool dxt = fmt == Fmt.Dxt1 || fmt == Fmt.Dxt5;
			b.Write(32); b.Write(dxt ? 4 : fmt == Fmt.Rgba32 ? 0x41 : 0x40);
			b.Write(dxt ? Encoding.ASCII.GetBytes(fmt == Fmt.Dxt1 ? "DXT1" : "DXT5") : new byte[4]);
			b.Write(fmt == Fmt.Rgba32 ? 32 : dxt ? 0 : 24);
			b.Write(0xff0000); b.Write(0xff00); b.Write(0xff); b.Write(unchecked((int)0xff000000));
			b.Write(0x1000); b.Write(cube ? 0xFE00 : 0); b.Write(new byte[12]);
			for (int f = 0; f < (cube ? 6 : 1); f++)
				for (int j = 0; j < mips; j++)
				{
					int m = reversed ? mips - 1 - j : j;
					int mw = Math.Max(1, w >> m), mh = Math.Max(1, h >> m);
					byte[] c = Colors[cube ? f : m];
					if (dxt)
						for (int i = 0; i < ((mw + 3) / 4) * ((mh + 3) / 4); i++)
						{
							if (fmt == Fmt.Dxt5) { b.Write((byte)255); b.Write(new byte[7]); }
							b.Write((ushort)(((c[2] >> 3) << 11) | ((c[1] >> 2) << 5) | (c[0] >> 3)));
							b.Write((ushort)0); b.Write(0);
						}
					else
						for (int y = 0; y < mh; y++)
							for (int x = 0; x < mw; x++)
							{
								b.Write(y < mh / 2 || mh == 1 ? c : new byte[] { 255, 255, 255 });
								if (fmt == Fmt.Rgba32) b.Write((byte)(x * 255 / Math.Max(1, mw - 1)));
							}
				}
			return o.ToArray();
		}

		// layout 1 or 2: fps and block size; 0x58: version, fps, block size, flags, and a skipped run
		public static string Write(string name, int layout, int fps, params byte[][] blocks)
		{
			int size = 0;
			foreach (var block in blocks) size = Math.Max(size, block.Length);
			var o = new MemoryStream();
			var b = new BinaryWriter(o);
			b.Write(Encoding.ASCII.GetBytes("TEX")); b.Write((byte)layout);
			if (layout == 0x58) { b.Write(3); b.Write(fps); b.Write(size); b.Write(1); b.Write(5); b.Write(new byte[5]); }
			else { b.Write(fps); b.Write(size); }
			foreach (var block in blocks) { b.Write(block); b.Write(new byte[size - block.Length]); }
			string dir = Path.Combine(Path.GetTempPath(), "texviewer-tests");
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, name);
			File.WriteAllBytes(path, o.ToArray());
			return path;
		}
	}
}
