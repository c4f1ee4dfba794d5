/*
 * Turns a DDS file already read into a byte buffer, plus its parsed DDSInfo header, into GDI+
 * bitmaps grouped by face and mip level. The constructor works out each mip's size by halving and
 * reads pixel data starting at offset 128. It checks each mip against the buffer, then either
 * decompresses DXT blocks through Squish or copies uncompressed bytes, and hands each mip to
 * AddMipMap. For four-byte pixels, AddMipMap builds a color bitmap and a separate grayscale bitmap
 * of the alpha channel, then stores the pair in the face's mip list. GetFaces and IsCubemap expose
 * the result after construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace TexViewer
{
	public class DDSBitmapCollection
	{
		// Color bitmap + alpha bitmap
		// If there's no alpha channel, the alpha will be null
		// If there's no color, both members will be null
		public class BitmapPair
		{
			public Bitmap color;
			public Bitmap alpha;
		}

		// A face is just a list of mipmaps
		public class Face
		{
			public List<BitmapPair> mips = new List<BitmapPair>();
		}

		bool cubemap;
		/// <summary>
		/// One entry per face: six for a cube map, otherwise one. Each face lists its mips largest
		/// first, whichever order the file stores them in.
		/// </summary>
		List<Face> faces = new List<Face>();

		// Add a uncompressed mipmap to the face
		private void AddMipMap(Face face, int width, int height, int bytesPerPixel, byte[] data, bool first, bool swizzle)
		{ 
			BitmapPair bitmap = new BitmapPair();
			byte[] newData = data;
			
			byte[] datargba = null;

			if(bytesPerPixel == 4)
			{
				// Swaps bytes 0 and 2 of each pixel, turning RGBA order into the B,G,R,A byte
				// order that Format32bppArgb keeps in memory.
				if(swizzle)
				{
					byte[] swizzled = new byte[width * height * 4];
					for(int y = 0; y < height; y++)
					{
						for(int x = 0; x < width; x++)
						{
							int offset = (y * width + x) * 4;
							swizzled[offset + 0] = data[offset + 2];
							swizzled[offset + 1] = data[offset + 1];
							swizzled[offset + 2] = data[offset + 0];
							swizzled[offset + 3] = data[offset + 3];
						}
					}
					newData = swizzled;
				}

				// Builds the alpha view: each pixel's alpha becomes a gray value with full
				// opacity, and the color copy is made opaque too. When no swizzle ran, newData is
				// the caller's array, so its alpha bytes are overwritten in place.
				datargba = new byte[width * height * 4];

				for(int y = 0; y < height; y++)
				{
					for(int x = 0; x < width; x++)
					{
						int offset = (y * width + x) * 4;
						datargba[offset + 0] = newData[offset + 3];
						datargba[offset + 1] = newData[offset + 3];
						datargba[offset + 2] = newData[offset + 3];
						datargba[offset + 3] = 0xff;
						newData[offset + 3] = 0xff;
					}
				}
			}

			if(bytesPerPixel == 4)
			{
				// A 32bpp row is exactly width*4 bytes with no padding, so the whole buffer is
				// copied in one call.
				bitmap.color = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				BitmapData bd = bitmap.color.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				Marshal.Copy(newData, 0, bd.Scan0, width * height * 4);
				bitmap.color.UnlockBits(bd);
				bitmap.alpha = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				bd = bitmap.alpha.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				Marshal.Copy(datargba, 0, bd.Scan0, width * height * 4);
				bitmap.alpha.UnlockBits(bd);
			}
			else if(bytesPerPixel == 3)
			{
				if(swizzle)
				{
					byte[] swizzled = new byte[width * height * 3];
					for(int y = 0; y < height; y++)
					{
						for(int x = 0; x < width; x++)
						{
							int offset = (y * width + x) * 3;
							swizzled[offset + 0] = data[offset + 2];
							swizzled[offset + 1] = data[offset + 1];
							swizzled[offset + 2] = data[offset + 0];
						}
					}
					newData = swizzled;
				}

				bitmap.color = new Bitmap(width, height, PixelFormat.Format24bppRgb);
				BitmapData bd = bitmap.color.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
				IntPtr bufPtr = bd.Scan0;

				// 24bpp rows are padded to a multiple of four bytes, so rows are copied one at a
				// time and the pointer steps by Stride. For example, width 5 gives 15 data bytes
				// per row but a stride of 16.
				int bufStart = 0;
				int bufLen = width * 3;
				for(int i = 0; i < height; i++)
				{
					Marshal.Copy(newData, bufStart, bufPtr, bufLen);
					bufStart += bufLen;
					bufPtr = new IntPtr(bufPtr.ToInt64() + bd.Stride);
				}

				bitmap.color.UnlockBits(bd);
				bitmap.alpha = null;
			}
			else if(bytesPerPixel == 1)
			{
				// Single-channel data is spread to equal B, G and R bytes so it shows as gray. The
				// swizzle flag is not applied here.
				byte[] colors = new byte[width * height * 3];
				for(int i = 0; i < width * height; i++)
				{
					colors[i * 3 + 0] = newData[i];
					colors[i * 3 + 1] = newData[i];
					colors[i * 3 + 2] = newData[i];
				}

				bitmap.color = new Bitmap(width, height, PixelFormat.Format24bppRgb);
				BitmapData bd = bitmap.color.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
				IntPtr bufPtr = bd.Scan0;

				int bufStart = 0;
				int bufLen = width * 3;
				for(int i = 0; i < height; i++)
				{
					Marshal.Copy(colors, bufStart, bufPtr, bufLen);
					bufStart += bufLen;
					bufPtr = new IntPtr(bufPtr.ToInt64() + bd.Stride);
				}

				bitmap.color.UnlockBits(bd);
				bitmap.alpha = null;
			}
			else
			{
				bitmap.color = null;
				bitmap.alpha = null;
			}

			// In reversed files the smallest mip arrives first, so inserting at the front leaves
			// the largest mip at index 0, as in the forward case.
			if(first)
				face.mips.Insert(0, bitmap);
			else
				face.mips.Add(bitmap);
		}

		/// <summary>
		/// Anything other than DXT3 or DXT5 maps to DXT1.
		/// </summary>
		Squish.Flag GetSquishFlag(DDSInfo.Compression compression)
		{
			switch(compression)
			{
			case DDSInfo.Compression.DXT3:
				return Squish.Flag.DXT3;
			case DDSInfo.Compression.DXT5:
				return Squish.Flag.DXT5;
			default:
				return Squish.Flag.DXT1;
			}
		}

		/// <summary>
		/// Returns the byte length of one mip in the file. It returns 0 for Unknown, which leaves
		/// the read position where it was.
		/// </summary>
		int CalculateSize(int width, int height, int bytesPerPixel, DDSInfo.Compression compression)
		{
			switch(compression)
			{
			case DDSInfo.Compression.Uncompressed:
				return width * height * bytesPerPixel;
			case DDSInfo.Compression.DXT1:
			case DDSInfo.Compression.DXT3:
			case DDSInfo.Compression.DXT5:
				return Squish.GetCompressedSize(width, height, GetSquishFlag(compression));
			}

			return 0;
		}

		public DDSBitmapCollection(DDSInfo info, byte[] buffer, bool reversed)
		{
			// Start of bitmap data
			int ptr = 128;

			DDSInfo.Compression compression = info.GetCompression();
			// Dimensions above int.MaxValue are rejected before the casts below.
			if(info.width == 0 || info.height == 0 || info.width > int.MaxValue || info.height > int.MaxValue)
				throw new InvalidDataException("Invalid texture dimensions.");
			int width = (int)info.width;
			int height = (int)info.height;
			List<Size> mipSizes = new List<Size>();

			// Calculate mipmap sizes from width + height, the files dont contain this info
			while(width >= 1 || height >= 1)
			{
				// Halves each side independently, stopping at 1, until 1x1 is reached; e.g. 8x2
				// gives 8x2, 4x1, 2x1, 1x1.
				mipSizes.Add(new Size(width, height));
				if(width == 1 && height == 1)
					break;
				if(width > 1) width = width >> 1;
				if(height > 1) height = height >> 1;
			}

			// Cubemap?
			int faceCount;
			if(info.IsCubeMap())
			{
				faceCount = 6;
				cubemap = true;
			}
			else
			{
				faceCount = 1;
				cubemap = false;
			}

			// Only meaningful for uncompressed data. A 24-bit format flagged with alpha is treated
			// as four bytes per pixel.
			int bytesPerPixel = (int)info.pixelFormat.rgbBitCount / 8;
			// We want alpha as well so compensate for 3 bpp formats
			if((info.pixelFormat.flags & DDSInfo.DDPF_ALPHAPIXELS) != 0 && bytesPerPixel == 3)
				bytesPerPixel++;

			// For every face
			for(int i = 0; i < faceCount; i++)
			{
				Face newFace = new Face();
				UInt32 mmc = info.mipmapCount;
				// May be 0
				if(mmc == 0)
					mmc = 1;
				// A header asking for more mips than the halving chain holds would index past the
				// end of mipSizes.
				if(mmc > mipSizes.Count)
					throw new InvalidDataException("Invalid mipmap count.");

				// When reversed, data is in smaller->larger order
				for(int j = 0; j < mmc; j++)
				{
					int mipIndex;
					if(reversed)
						mipIndex = (int)mmc - 1 - j;
					else
						mipIndex = j;

					// Make sure the mipmap fits in memory and in the remaining file data
					long mipWidth = mipSizes[mipIndex].Width;
					long mipHeight = mipSizes[mipIndex].Height;
					long required;
					// DXT stores 4x4 blocks of 8 bytes for DXT1 and 16 otherwise, rounding each
					// side up; e.g. a 6x6 DXT5 mip needs 2*2*16 = 64 bytes.
					if(compression == DDSInfo.Compression.Uncompressed)
						required = mipWidth * mipHeight * bytesPerPixel;
					else
						required = ((mipWidth + 3) / 4) * ((mipHeight + 3) / 4) * (GetSquishFlag(compression) == Squish.Flag.DXT1 ? 8 : 16);
					// The width*height*4 bound keeps the decoded RGBA array and the int arithmetic
					// below within range.
					if(mipWidth * mipHeight * 4 > int.MaxValue || required > (long)buffer.Length - ptr)
						throw new InvalidDataException("Texture data is truncated or too large.");

					// Calculate size for this mipmap
					int size = CalculateSize(mipSizes[mipIndex].Width, mipSizes[mipIndex].Height, bytesPerPixel, compression);

					byte[] rawData;

					if(compression == DDSInfo.Compression.Uncompressed)
					{
						// Just copy over the data for uncompressed data
						rawData = new byte[mipSizes[mipIndex].Width * mipSizes[mipIndex].Height * bytesPerPixel];
						Buffer.BlockCopy(buffer, ptr, rawData, 0, mipSizes[mipIndex].Width * mipSizes[mipIndex].Height * bytesPerPixel);
					}
					else
					{
						// Use squish to decompress
						rawData = Squish.DecompressImage(mipSizes[mipIndex].Width, mipSizes[mipIndex].Height, buffer, ptr, GetSquishFlag(compression));
						// Squish output is four bytes per pixel. The value then stays 4 for later
						// mips and faces, which are compressed the same way.
						bytesPerPixel = 4;
					}

					// The reversed flag doubles as AddMipMap's insert-at-front flag. Swizzle is
					// requested only for decompressed data.
					AddMipMap(newFace, mipSizes[mipIndex].Width, mipSizes[mipIndex].Height, bytesPerPixel, rawData, reversed, compression != DDSInfo.Compression.Uncompressed);
					// Advances past this mip. Faces follow one another in the buffer, each with
					// its full mip chain.
					ptr += size;
				}

				faces.Add(newFace);
			}
		}

		/// <summary>
		/// Returns the internal list itself, so any changes the caller makes affect this
		/// collection.
		/// </summary>
		public List<Face> GetFaces()
		{
			return faces;
		}
		public bool IsCubemap()
		{
			return cubemap;
		}
	}
}
