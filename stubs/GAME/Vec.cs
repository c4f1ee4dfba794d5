// Plain stand-in for the game engine's vectors (read at byte offsets: x +0, y +4, z +8).
using System.Runtime.InteropServices;

namespace GAME
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct Vec2
	{
		public float x, y;
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)]
	public struct Vec3
	{
		public float x, y, z;

		public Vec3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
