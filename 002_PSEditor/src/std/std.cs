// The MSVC x86 standard-library layouts this editor's native structures hold (4-byte pointers).
using System.Runtime.InteropServices;

namespace std
{
	// vector<GAME.Vec2>: a curve's point list.
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal unsafe struct PointList
	{
		public GAME.Vec2* begin;
		public GAME.Vec2* end;
		public GAME.Vec2* capacityEnd;
	}

	// vector<PointList>: a curve's history of point lists.
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal unsafe struct PointListVector
	{
		public PointList* begin;
		public PointList* end;
		public PointList* capacityEnd;
	}

	// string: the text sits in buf while capacity < 16, else at strptr.
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	internal unsafe struct String
	{
		[FieldOffset(0)] public sbyte buf;
		[FieldOffset(0)] public sbyte* strptr;
		[FieldOffset(16)] public int length;
		[FieldOffset(20)] public int capacity;
	}
}
