using System.Runtime.InteropServices;

namespace PSEditor
{
	// The curves one curve display edits: +4 a vector<PointManager*> (begin +4, end +8, capacity +12).
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct CurveHolder
	{
	}
}
