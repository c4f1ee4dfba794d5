/*
 * Stand-in for the Tao.DevIl binding: only the constants and functions the texture viewer calls,
 * handed on to Debian's DevIL (libIL.so.1, package libdevil1c2). Values are those of DevIL's il.h.
 */
using System;
using System.Runtime.InteropServices;

namespace Tao.DevIl
{
	public static class Il
	{
		const string DLL = "libIL.so.1";

		public const int IL_FALSE = 0;
		public const int IL_TRUE = 1;
		public const int IL_UNSIGNED_BYTE = 0x1401;
		public const int IL_BGRA = 0x80E1;
		public const int IL_BMP = 0x0420;
		public const int IL_JPG = 0x0425;
		public const int IL_PNG = 0x042A;
		public const int IL_TGA = 0x042D;
		public const int IL_PSD = 0x0439;
		public const int IL_ORIGIN_SET = 0x0600;
		public const int IL_ORIGIN_UPPER_LEFT = 0x0602;
		public const int IL_ORIGIN_MODE = 0x0603;
		public const int IL_FILE_OVERWRITE = 0x0620;
		public const int IL_JPG_QUALITY = 0x0711;
		public const int IL_TGA_RLE = 0x0713;

		[DllImport(DLL)]
		public static extern void ilInit();

		[DllImport(DLL)]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool ilEnable(int mode);

		[DllImport(DLL, EntryPoint = "ilSetInteger")]
		static extern void SetInteger(int mode, int param);

		[DllImport(DLL)]
		public static extern void ilBindImage(int image);

		[DllImport(DLL)]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool ilSave(int type, [MarshalAs(UnmanagedType.LPStr)] string fileName);

		// ILsizei is a size_t in DevIL's C interface.
		[DllImport(DLL, EntryPoint = "ilGenImages")]
		static extern void GenImages(UIntPtr num, out int images);

		[DllImport(DLL, EntryPoint = "ilDeleteImages")]
		static extern void DeleteImages(UIntPtr num, ref int images);

		[DllImport(DLL, EntryPoint = "ilTexImage")]
		[return: MarshalAs(UnmanagedType.U1)]
		static extern bool TexImage(int width, int height, int depth, byte bpp, int format, int type, byte[] data);

		[DllImport(DLL)]
		[return: MarshalAs(UnmanagedType.U1)]
		static extern bool ilRegisterOrigin(int origin);

		public static void ilSetInteger(int mode, int param)
		{
			// IL_TGA_RLE is left out: the RLE writer of Debian's DevIL (1.7.8) writes broken data,
			// so a TGA is saved uncompressed.
			if (mode != IL_TGA_RLE)
				SetInteger(mode, param);
		}

		public static void ilGenImages(int num, out int images)
		{
			GenImages((UIntPtr)num, out images);
		}

		public static void ilDeleteImages(int num, ref int images)
		{
			DeleteImages((UIntPtr)num, ref images);
		}

		/// <summary>
		/// Fills the bound image with data given top row first. DevIL marks an image made this way as
		/// lower-left origin whatever IL_ORIGIN_MODE says, so it would be saved upside down; the
		/// origin is registered as upper-left here to keep the rows the right way up.
		/// </summary>
		public static bool ilTexImage(int width, int height, int depth, byte bpp, int format, int type, byte[] data)
		{
			if (!TexImage(width, height, depth, bpp, format, type, data))
				return false;
			ilRegisterOrigin(IL_ORIGIN_UPPER_LEFT);
			return true;
		}
	}
}
