using System;
using BCnEncoder.Decoder;
using BCnEncoder.Shared;

namespace TexViewer
{
	// DXT1/3/5 block decoding for DDSBitmapCollection, handed on to the BCnEncoder.Net package
	// (BC1, BC2 and BC3 are the same block formats).
	public static class Squish
	{
		public enum Flag
		{
			DXT1,
			DXT3,
			DXT5
		}

		// 8 bytes per 4x4 block for DXT1, 16 for DXT3/5; partial blocks at the edges count whole
		public static int GetCompressedSize(int width, int height, Flag flag)
		{
			return ((width + 3) / 4) * ((height + 3) / 4) * (flag == Flag.DXT1 ? 8 : 16);
		}

		// Returns width * height pixels as R, G, B, A bytes, top row first
		public static byte[] DecompressImage(int width, int height, byte[] data, int offset, Flag flag)
		{
			byte[] blocks = new byte[GetCompressedSize(width, height, flag)];
			Buffer.BlockCopy(data, offset, blocks, 0, blocks.Length);

			CompressionFormat format = CompressionFormat.Bc1WithAlpha;
			if(flag == Flag.DXT3)
				format = CompressionFormat.Bc2;
			else if(flag == Flag.DXT5)
				format = CompressionFormat.Bc3;

			ColorRgba32[] pixels = new BcDecoder().DecodeRaw(blocks, width, height, format);
			byte[] rgba = new byte[width * height * 4];
			for(int i = 0; i < width * height; i++)
			{
				rgba[i * 4 + 0] = pixels[i].r;
				rgba[i * 4 + 1] = pixels[i].g;
				rgba[i * 4 + 2] = pixels[i].b;
				rgba[i * 4 + 3] = pixels[i].a;
			}
			return rgba;
		}
	}
}
