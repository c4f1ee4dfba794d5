using System;
using System.IO;
using System.Runtime.InteropServices;

namespace TexViewer
{
	public class DDSInfo
	{
		public enum Compression
		{
			Unknown,
			Uncompressed,
			DXT1,
			DXT3,
			DXT5
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DDSPixelFormat
		{
			public uint size;
			public uint flags;
			public uint fourCC;
			public uint rgbBitCount;
			public uint rBitMask;
			public uint gBitMask;
			public uint bBitMask;
			public uint aBitMask;
		}
		
		/// <summary>
		/// Texture contains alpha data; dwRGBAlphaBitMask contains valid data.
		/// </summary>
		public const UInt32 DDPF_ALPHAPIXELS    = 0x00000001;

		/// <summary>
		/// Texture contains compressed RGB data; dwFourCC contains valid data.
		/// </summary>
		public const UInt32 DDPF_FOURCC         = 0x00000004;

		/// <summary>
		/// Texture contains uncompressed RGB data; dwRGBBitCount and the RGB masks (dwRBitMask, dwRBitMask, dwRBitMask) contain valid data.
		/// </summary>
		public const UInt32 DDPF_RGB            = 0x00000040;

		/// <summary>
		/// Optional; must be used on any file that contains more than one surface (a mipmap, a cubic environment map, or mipmapped volume texture).
		/// </summary>
		public const UInt32 DDSCAPS_COMPLEX         = 0x00000008;

		/// <summary>
		/// Optional: Required for a cube map.
		/// </summary>
		public const UInt32 DDSCAPS2_CUBEMAP        = 0x00000200;

		/// <summary>
		/// Cubemap Positive X.
		/// </summary>
		public const UInt32 DDSCAPS2_CUBEMAP_POSITIVEX  = 0x00000400;

		/// <summary>
		/// Cubemap Negative X.
		/// </summary>
		public const UInt32 DDSCAPS2_CUBEMAP_NEGATIVEX  = 0x00000800;

		/// <summary>
		/// Cubemap Positive Y.
		/// </summary>
		public const UInt32 DDSCAPS2_CUBEMAP_POSITIVEY  = 0x00001000;

		/// <summary>
		/// Cubemap Negative Y.
		/// </summary>
		public const UInt32 DDSCAPS2_CUBEMAP_NEGATIVEY  = 0x00002000;

		/// <summary>
		/// Cubemap Positive Z.
		/// </summary>
		public const UInt32 DDSCAPS2_CUBEMAP_POSITIVEZ  = 0x00004000;

		/// <summary>
		/// Cubemap Negative Z.
		/// </summary>
		public const UInt32 DDSCAPS2_CUBEMAP_NEGATIVEZ  = 0x00008000;

		/// <summary>
		/// Used to easier check if all 6 faces are supplied.
		/// That makes it easier in the renderer to support uncomplete sets.
		/// </summary>
		public const UInt32 DDSCAPS2_CUBEMAP_ALLFACES = (DDSCAPS2_CUBEMAP_POSITIVEX | DDSCAPS2_CUBEMAP_NEGATIVEX |
																							DDSCAPS2_CUBEMAP_POSITIVEY | DDSCAPS2_CUBEMAP_NEGATIVEY |
																							DDSCAPS2_CUBEMAP_POSITIVEZ | DDSCAPS2_CUBEMAP_NEGATIVEZ);
		public UInt32 magic;

		public UInt32 size;
		public UInt32 flags;
		public UInt32 height;
		public UInt32 width;
		public UInt32 pitch;
		public UInt32 depth;
		public UInt32 mipmapCount;
		public UInt32[] reserved1 = new UInt32[11];
		public DDSPixelFormat pixelFormat;
		public UInt32 caps;
		public UInt32 caps2;
		public UInt32[] reserved2 = new UInt32[3];

		public DDSInfo(byte[] buffer)
		{
			MemoryStream ms = new MemoryStream(buffer);
			if(ms.Length >= 128)
			{
				BinaryReader br = new BinaryReader(ms);
				magic = br.ReadUInt32();
				size = br.ReadUInt32();
				flags = br.ReadUInt32();
				height = br.ReadUInt32();
				width = br.ReadUInt32();
				pitch = br.ReadUInt32();
				depth = br.ReadUInt32();
				mipmapCount = br.ReadUInt32();

				for(int i = 0; i < 11; i++)
					reserved1[i] = br.ReadUInt32();

				pixelFormat.size = br.ReadUInt32();
				pixelFormat.flags = br.ReadUInt32();
				pixelFormat.fourCC = br.ReadUInt32();
				pixelFormat.rgbBitCount = br.ReadUInt32();
				pixelFormat.rBitMask = br.ReadUInt32();
				pixelFormat.gBitMask = br.ReadUInt32();
				pixelFormat.bBitMask = br.ReadUInt32();
				pixelFormat.aBitMask = br.ReadUInt32();

				caps = br.ReadUInt32();
				caps2 = br.ReadUInt32();

				for(int i = 0; i < 3; i++)
					reserved2[i] = br.ReadUInt32();
			}
		}

		public bool IsDDS()
		{
			return magic == 0x20534444;
		}

		public Compression GetCompression()
		{
			if((pixelFormat.flags & DDPF_RGB) != 0)
				return Compression.Uncompressed;

			if(pixelFormat.fourCC == Utility.Utils.PackMagic('D', 'X', 'T', '1'))
				return Compression.DXT1;
			else if(pixelFormat.fourCC == Utility.Utils.PackMagic('D', 'X', 'T', '3'))
				return Compression.DXT3;
			else if(pixelFormat.fourCC == Utility.Utils.PackMagic('D', 'X', 'T', '5'))
				return Compression.DXT5;

			return Compression.Unknown;
		}

		public bool IsCubeMap()
		{
			if((caps2 & DDSCAPS2_CUBEMAP) == 0)
				return false;

			if((caps2 & DDSCAPS2_CUBEMAP_ALLFACES) == 0)
				return false;

			return true;
		}
	}
}
