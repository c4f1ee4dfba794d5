using System.Runtime.InteropServices;

namespace PSEditor
{
	// One curve being edited: handle width +48 / height +52 (curve units), point count +64,
	// point list +68 (std.PointList), history of point lists +80 (std.PointListVector), the GAME.CurveData* +92.
	[StructLayout(LayoutKind.Sequential, Size = 96)]
	internal struct PointManager
	{
	}
}
