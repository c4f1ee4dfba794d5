// Plain stand-in for the game engine's renderer: a small GDI+ helper (orbit camera projection and a
// mesh drawn as shaded bones lit by directional lights, with a shadow on the ground).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GAME
{
	public static class Render
	{
		const float TanHalfFov = 0.41421356f;	// 45 degree vertical field of view

		static Vec3 Add(Vec3 a, Vec3 b, float s) { return new Vec3(a.x + b.x * s, a.y + b.y * s, a.z + b.z * s); }
		static float Dot(Vec3 a, Vec3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		static Vec3 Cross(Vec3 a, Vec3 b) { return new Vec3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

		public static Vec3 Normalize(Vec3 v)
		{
			float l = (float)Math.Sqrt(Dot(v, v));
			return l < 1e-6f ? new Vec3() : new Vec3(v.x / l, v.y / l, v.z / l);
		}

		// Unit vector from the target toward the camera.
		public static Vec3 CameraDirection(float yaw, float pitch)
		{
			return new Vec3((float)(Math.Cos(pitch) * Math.Sin(yaw)), (float)Math.Sin(pitch), (float)(Math.Cos(pitch) * Math.Cos(yaw)));
		}

		// Camera space: x right, y up, z toward the camera (the camera sits at z = distance).
		static Vec3 ToView(Vec3 p, Vec3 target, float yaw, float pitch)
		{
			float x = p.x - target.x, y = p.y - target.y, z = p.z - target.z;
			float cy = (float)Math.Cos(yaw), sy = (float)Math.Sin(yaw), cp = (float)Math.Cos(pitch), sp = (float)Math.Sin(pitch);
			float z1 = x * sy + z * cy;
			return new Vec3(x * cy - z * sy, y * cp - z1 * sp, y * sp + z1 * cp);
		}

		public static PointF Project(Vec3 p, Vec3 target, float yaw, float pitch, float distance, int width, int height)
		{
			Vec3 v = ToView(p, target, yaw, pitch);
			float f = height * 0.5f / TanHalfFov / Math.Max(0.01f, distance - v.z);
			return new PointF(width * 0.5f + v.x * f, height * 0.5f - v.y * f);
		}

		public static Vec3 Center(MeshFile mesh)
		{
			return new Vec3((mesh.BoundsMin.x + mesh.BoundsMax.x) / 2, (mesh.BoundsMin.y + mesh.BoundsMax.y) / 2, (mesh.BoundsMin.z + mesh.BoundsMax.z) / 2);
		}

		static float Size(MeshFile mesh)
		{
			Vec3 d = Add(mesh.BoundsMax, mesh.BoundsMin, -1);
			return Math.Max(0.001f, (float)Math.Sqrt(Dot(d, d)));
		}

		// Camera distance at which the mesh's bounds (and the bones' thickness) fit a width x height view.
		public static float FitDistance(MeshFile mesh, float yaw, float pitch, int width, int height)
		{
			float f = height * 0.5f / TanHalfFov, pad = Size(mesh) * 0.06f, distance = 0.05f;
			Vec3 a = mesh.BoundsMin, b = mesh.BoundsMax;
			for (int i = 0; i < 8; i++)
			{
				Vec3 v = ToView(new Vec3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, (i & 4) == 0 ? a.z : b.z), Center(mesh), yaw, pitch);
				distance = Math.Max(distance, v.z + (Math.Abs(v.x) + pad) * f / (width * 0.45f));
				distance = Math.Max(distance, v.z + (Math.Abs(v.y) + pad) * f / (height * 0.45f));
			}
			return distance;
		}

		static System.Drawing.Color Shade(Vec3 n, IList<Vec3> lightDirections, IList<System.Drawing.Color> lightColors)
		{
			float r = 0.25f, g = 0.25f, b = 0.25f;
			for (int i = 0; i < lightDirections.Count; i++)
			{
				float k = Math.Max(0, -Dot(n, Normalize(lightDirections[i])));
				r += k * lightColors[i].R / 255f;
				g += k * lightColors[i].G / 255f;
				b += k * lightColors[i].B / 255f;
			}
			return System.Drawing.Color.FromArgb(Math.Min(255, (int)(190 * r)), Math.Min(255, (int)(190 * g)), Math.Min(255, (int)(190 * b)));
		}

		// A brush shaded across a round part: normal side at a, facing the camera in the middle, -side at b.
		static Brush SideBrush(PointF a, PointF b, Vec3 side, Vec3 facing, IList<Vec3> dirs, IList<System.Drawing.Color> colors)
		{
			System.Drawing.Color mid = Shade(facing, dirs, colors);
			if (Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y) < 1)
				return new SolidBrush(mid);
			// libgdiplus fails (and spoils the Graphics) on a nearly but not exactly vertical or horizontal gradient.
			if (Math.Abs(a.X - b.X) < 0.01f) b.X = a.X;
			if (Math.Abs(a.Y - b.Y) < 0.01f) b.Y = a.Y;
			LinearGradientBrush brush = new LinearGradientBrush(a, b, mid, mid);
			ColorBlend blend = new ColorBlend(3);
			blend.Colors = new System.Drawing.Color[] { Shade(Normalize(Add(facing, side, 1)), dirs, colors), mid, Shade(Normalize(Add(facing, side, -1)), dirs, colors) };
			blend.Positions = new float[] { 0, 0.5f, 1 };
			brush.InterpolationColors = blend;
			brush.WrapMode = WrapMode.TileFlipX;
			return brush;
		}

		public static void DrawMesh(Graphics g, MeshFile mesh, AnimFile anim, float frame, Vec3 target, float yaw, float pitch, float distance, int width, int height,
			IList<Vec3> lightDirections, IList<System.Drawing.Color> lightColors, bool shadow, bool wireframe)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			Vec3 cam = CameraDirection(yaw, pitch);
			Vec3 camPos = Add(target, cam, distance);
			float radius = Size(mesh) * 0.05f;
			float ground = mesh.BoundsMin.y;
			Vec3 down = new Vec3(0, -1, 0);
			foreach (Vec3 l in lightDirections)
				if (Normalize(l).y < -0.2f) { down = Normalize(l); break; }
			Func<Vec3, PointF> project = p => Project(p, target, yaw, pitch, distance, width, height);
			Func<Vec3, PointF> shadowOf = p => project(Add(p, down, (p.y - ground) / -down.y));
			Func<Vec3, float> pixels = p => radius * height * 0.5f / TanHalfFov / Math.Max(0.01f, distance - ToView(p, target, yaw, pitch).z);
			int n = mesh.Bones.Count;
			if (n == 0)
			{
				// No bones: the bounds as a box.
				Vec3 a = mesh.BoundsMin, b = mesh.BoundsMax;
				Vec3[] c = new Vec3[8];
				for (int i = 0; i < 8; i++)
					c[i] = new Vec3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, (i & 4) == 0 ? a.z : b.z);
				int[][] faces = { new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }, new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 } };
				Vec3[] normals = { new Vec3(-1, 0, 0), new Vec3(1, 0, 0), new Vec3(0, -1, 0), new Vec3(0, 1, 0), new Vec3(0, 0, -1), new Vec3(0, 0, 1) };
				if (shadow)
					using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
					using (Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(90, 0, 0, 0)))
					{
						path.AddPolygon(Array.ConvertAll(faces[2], i => shadowOf(c[i])));
						path.AddPolygon(Array.ConvertAll(faces[3], i => shadowOf(c[i])));
						g.FillPath(brush, path);
					}
				for (int f = 0; f < 6; f++)
				{
					PointF[] poly = Array.ConvertAll(faces[f], i => project(c[i]));
					using (Pen pen = new Pen(Shade(normals[f], lightDirections, lightColors)))
					using (Brush brush = new SolidBrush(Shade(normals[f], lightDirections, lightColors)))
					{
						if (wireframe)
							g.DrawPolygon(pen, poly);
						else if (Dot(normals[f], Add(camPos, c[faces[f][0]], -1)) > 0)
							g.FillPolygon(brush, poly);
					}
				}
				return;
			}
			Vec3[] pos = new Vec3[n];
			for (int i = 0; i < n; i++)
				pos[i] = anim == null ? mesh.Bones[i].Position : Add(mesh.Bones[i].Position, anim.GetOffset(i, frame), 1);
			if (shadow)
				using (Pen pen = new Pen(System.Drawing.Color.FromArgb(90, 0, 0, 0)))
				using (Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(90, 0, 0, 0)))
					for (int i = 0; i < n; i++)
					{
						PointF p = shadowOf(pos[i]);
						float r = pixels(pos[i]);
						g.FillEllipse(brush, p.X - r, p.Y - r / 2, 2 * r, r);
						int parent = mesh.Bones[i].Parent;
						if (parent >= 0)
						{
							pen.Width = Math.Max(1, 2 * r);
							g.DrawLine(pen, p, shadowOf(pos[parent]));
						}
					}
			// Bones (parent to child) and joints, far ones first.
			List<int> order = new List<int>();
			for (int i = 0; i < 2 * n; i++)
				if (i < n || mesh.Bones[i - n].Parent >= 0)
					order.Add(i);
			Func<int, Vec3> middle = i => i < n ? pos[i] : Add(pos[i - n], Add(pos[mesh.Bones[i - n].Parent], pos[i - n], -1), 0.5f);
			order.Sort((i, j) => ToView(middle(i), target, yaw, pitch).z.CompareTo(ToView(middle(j), target, yaw, pitch).z));
			foreach (int i in order)
			{
				Vec3 m = middle(i);
				Vec3 along = i < n ? Normalize(Cross(cam, down)) : Normalize(Add(pos[i - n], pos[mesh.Bones[i - n].Parent], -1));
				Vec3 side = Normalize(Cross(along, cam));
				float r = pixels(m);
				Vec3 facing = Normalize(Add(cam, along, -Dot(cam, along)));
				using (Brush brush = SideBrush(project(Add(m, side, radius)), project(Add(m, side, -radius)), side, facing, lightDirections, lightColors))
				using (Pen pen = new Pen(brush, wireframe ? 1 : Math.Max(1, 2 * r)))
				{
					pen.StartCap = pen.EndCap = LineCap.Round;
					PointF p = project(m);
					if (i >= n)
						g.DrawLine(pen, project(pos[i - n]), project(pos[mesh.Bones[i - n].Parent]));
					else if (wireframe)
						g.DrawEllipse(pen, p.X - r, p.Y - r, 2 * r, 2 * r);
					else
						g.FillEllipse(brush, p.X - r * 1.2f, p.Y - r * 1.2f, 2.4f * r, 2.4f * r);
				}
			}
		}
	}
}
