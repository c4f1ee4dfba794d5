// Plain stand-in for the engine's curve (56 bytes, as the editor allocates it): a list of points
// (x as a fraction 0..1 of the domain, y the value), the domain (time span), the graph's range
// and the colour it is drawn in. EvaluateCurve is linear between points, constant past the ends.
using System.Runtime.InteropServices;

namespace GAME
{
	// One colour enum; the editor's files name its seven values in three ways.
	public enum PSColor
	{
		COLOR_WHITE, COLOR_BLACK, COLOR_GREEN, COLOR_BLUE, COLOR_GRAY, COLOR_RED, COLOR_LIGHTGRAY,
		ELEMENT_WHITE = COLOR_WHITE, ELEMENT_BLACK = COLOR_BLACK, ELEMENT_GREEN = COLOR_GREEN, ELEMENT_BLUE = COLOR_BLUE,
		ELEMENT_GRAY = COLOR_GRAY, ELEMENT_RED = COLOR_RED, ELEMENT_LIGHTGRAY = COLOR_LIGHTGRAY,
		White = COLOR_WHITE, Black = COLOR_BLACK, Green = COLOR_GREEN, Blue = COLOR_BLUE,
		Grey = COLOR_GRAY, Red = COLOR_RED, LightGrey = COLOR_LIGHTGRAY
	}

	[StructLayout(LayoutKind.Sequential, Size = 56)]
	public unsafe struct CurveData
	{
		public PSColor color;
		public float domain;
		public float range;
		public int count;
		public Vec2* points;
		public int capacity;

		public static CurveData* Construct(CurveData* c)
		{
			c->color = PSColor.COLOR_BLACK;
			c->domain = 10;
			c->range = 1;
			c->count = 0;
			c->points = null;
			c->capacity = 0;
			return c;
		}

		// Replace the points with n points copied from p.
		public void SetPoints(Vec2* p, int n)
		{
			if (n > capacity)
			{
				Memory.Delete(points, (uint)(capacity * sizeof(Vec2)));
				points = (Vec2*)Memory.New((uint)(n * sizeof(Vec2)));
				capacity = n;
			}
			for (int i = 0; i < n; i++)
				points[i] = p[i];
			count = n;
		}

		// Append a point (points are kept in x order by whoever adds them).
		public void AddPoint(float x, float y)
		{
			Vec2* p = stackalloc Vec2[count + 1];
			for (int i = 0; i < count; i++)
				p[i] = points[i];
			p[count].x = x;
			p[count].y = y;
			SetPoints(p, count + 1);
		}

		// Take the other curve's points.
		public void SetCurveData(CurveData* source)
		{
			SetPoints(source->points, source->count);
		}

		// Value at time t (0..domain).
		public static float EvaluateCurve(CurveData* c, float t)
		{
			if (c->count == 0)
				return 0;
			float u = c->domain != 0 ? t / c->domain : 0;
			Vec2* p = c->points;
			if (u <= p[0].x)
				return p[0].y;
			for (int i = 1; i < c->count; i++)
			{
				if (u <= p[i].x)
				{
					float w = p[i].x - p[i - 1].x;
					return w > 0 ? p[i - 1].y + (p[i].y - p[i - 1].y) * (u - p[i - 1].x) / w : p[i].y;
				}
			}
			return p[c->count - 1].y;
		}
	}
}
