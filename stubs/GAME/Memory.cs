// Plain stand-in for the engine's operator new/delete: zeroed blocks of unmanaged memory.
using System;
using System.Runtime.InteropServices;

namespace GAME
{
	public static unsafe class Memory
	{
		public static void* New(uint size)
		{
			byte* p = (byte*)Marshal.AllocHGlobal((int)size);
			for (uint i = 0; i < size; i++)
				p[i] = 0;
			return p;
		}

		public static void Delete(void* p, uint size)
		{
			if (p != null)
				Marshal.FreeHGlobal((IntPtr)p);
		}
	}
}
