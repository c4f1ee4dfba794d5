// Plain stand-in for the game engine's mesh (.msh) and animation (.anm) files: a tiny text form.
//   .msh: "bounds minx miny minz maxx maxy maxz", "bone NAME PARENT x y z", "hitbox BONE minx miny minz maxx maxy maxz"
//   .anm: "fps N", "frames N", "key FRAME BONE dx dy dz", "callback FRAME NAME"
// '#' starts a comment; unknown keywords are ignored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GAME
{
	public class MeshBone
	{
		public string Name;
		public int Parent;
		public Vec3 Position;
	}

	public class MeshHitBox
	{
		public int Bone;
		public Vec3 Min, Max;
	}

	public class AnimKey
	{
		public int Frame;
		public int Bone;
		public Vec3 Offset;
	}

	public class AnimCallback
	{
		public int Frame;
		public string Name;
	}

	public class MeshFile
	{
		public List<MeshBone> Bones = new List<MeshBone>();
		public Vec3 BoundsMin, BoundsMax;
		public List<MeshHitBox> HitBoxes = new List<MeshHitBox>();

		// The mesh, or null when the file is missing or holds neither bones nor bounds.
		public static MeshFile Load(string path)
		{
			List<string[]> lines = ReadLines(path);
			if (lines == null)
				return null;
			MeshFile mesh = new MeshFile();
			bool hasBounds = false;
			try
			{
				foreach (string[] w in lines)
				{
					if (w[0] == "bounds" && w.Length >= 7)
					{
						mesh.BoundsMin = ParseVec(w, 1);
						mesh.BoundsMax = ParseVec(w, 4);
						hasBounds = true;
					}
					else if (w[0] == "bone" && w.Length >= 6)
					{
						int parent = int.Parse(w[2], CultureInfo.InvariantCulture);
						if (parent >= mesh.Bones.Count)
							return null;
						mesh.Bones.Add(new MeshBone { Name = w[1], Parent = parent, Position = ParseVec(w, 3) });
					}
					else if (w[0] == "hitbox" && w.Length >= 8)
						mesh.HitBoxes.Add(new MeshHitBox { Bone = int.Parse(w[1], CultureInfo.InvariantCulture), Min = ParseVec(w, 2), Max = ParseVec(w, 5) });
				}
			}
			catch (Exception e) when (e is FormatException || e is OverflowException)
			{
				return null;
			}
			if (mesh.Bones.Count == 0 && !hasBounds)
				return null;
			if (!hasBounds)
			{
				mesh.BoundsMin = mesh.BoundsMax = mesh.Bones[0].Position;
				foreach (MeshBone b in mesh.Bones)
				{
					mesh.BoundsMin = new Vec3(Math.Min(mesh.BoundsMin.x, b.Position.x), Math.Min(mesh.BoundsMin.y, b.Position.y), Math.Min(mesh.BoundsMin.z, b.Position.z));
					mesh.BoundsMax = new Vec3(Math.Max(mesh.BoundsMax.x, b.Position.x), Math.Max(mesh.BoundsMax.y, b.Position.y), Math.Max(mesh.BoundsMax.z, b.Position.z));
				}
			}
			return mesh;
		}

		internal static List<string[]> ReadLines(string path)
		{
			if (!File.Exists(path))
				return null;
			List<string[]> lines = new List<string[]>();
			foreach (string line in File.ReadAllLines(path))
			{
				int hash = line.IndexOf('#');
				string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length > 0)
					lines.Add(words);
			}
			return lines;
		}

		internal static Vec3 ParseVec(string[] w, int i)
		{
			return new Vec3(float.Parse(w[i], CultureInfo.InvariantCulture), float.Parse(w[i + 1], CultureInfo.InvariantCulture), float.Parse(w[i + 2], CultureInfo.InvariantCulture));
		}
	}

	public class AnimFile
	{
		public int Fps = 30, Frames = 1;
		public List<AnimKey> Keys = new List<AnimKey>();
		public List<AnimCallback> Callbacks = new List<AnimCallback>();

		// Offset of a bone at a frame: linear between that bone's keys, held before the first and after the last.
		public Vec3 GetOffset(int bone, float frame)
		{
			AnimKey before = null, after = null;
			foreach (AnimKey k in Keys)
			{
				if (k.Bone != bone)
					continue;
				if (k.Frame <= frame && (before == null || k.Frame > before.Frame))
					before = k;
				if (k.Frame >= frame && (after == null || k.Frame < after.Frame))
					after = k;
			}
			if (before == null)
				before = after;
			if (after == null)
				after = before;
			if (before == null)
				return new Vec3();
			float t = after.Frame == before.Frame ? 0 : (frame - before.Frame) / (after.Frame - before.Frame);
			return new Vec3(before.Offset.x + (after.Offset.x - before.Offset.x) * t, before.Offset.y + (after.Offset.y - before.Offset.y) * t, before.Offset.z + (after.Offset.z - before.Offset.z) * t);
		}

		// The animation, or null when the file is missing, a line can't be read or its fps is not above 0.
		public static AnimFile Load(string path)
		{
			List<string[]> lines = MeshFile.ReadLines(path);
			if (lines == null)
				return null;
			AnimFile anim = new AnimFile();
			try
			{
				foreach (string[] w in lines)
				{
					if (w[0] == "fps" && w.Length >= 2)
						anim.Fps = int.Parse(w[1], CultureInfo.InvariantCulture);
					else if (w[0] == "frames" && w.Length >= 2)
						anim.Frames = int.Parse(w[1], CultureInfo.InvariantCulture);
					else if (w[0] == "key" && w.Length >= 6)
						anim.Keys.Add(new AnimKey { Frame = int.Parse(w[1], CultureInfo.InvariantCulture), Bone = int.Parse(w[2], CultureInfo.InvariantCulture), Offset = MeshFile.ParseVec(w, 3) });
					else if (w[0] == "callback" && w.Length >= 3)
						anim.Callbacks.Add(new AnimCallback { Frame = int.Parse(w[1], CultureInfo.InvariantCulture), Name = w[2] });
				}
			}
			catch (Exception e) when (e is FormatException || e is OverflowException)
			{
				return null;
			}
			return anim.Fps > 0 ? anim : null;
		}
	}
}
