// The game engine's colour (16 bytes: four floats), moved here from PSEditor so that the engine stand-in and the tools share it.
using System.Runtime.InteropServices;

namespace GAME
{
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct Color
	{
		public static unsafe void Assign(Color* destination, Color* source)
		{
			*(float*)destination = *(float*)source;
			*(float*)((byte*)destination + 4) = *(float*)((byte*)source + 4);
			*(float*)((byte*)destination + 8) = *(float*)((byte*)source + 8);
			*(float*)((byte*)destination + 12) = *(float*)((byte*)source + 12);
		}
	}
}
