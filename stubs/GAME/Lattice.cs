// Plain stand-in for the engine's FFD lattice of an entity: 8 corner points over the mesh's bounds; while it is
// on, each drawn point moves with the corners by trilinear weights (corner i: bit 0 = max x, bit 1 = max y, bit 2 = max z).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GAME
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct FfdLattice
	{
		public fixed float corners[24];
		public Vec3 min, max;
		public int enabled;

		static readonly Dictionary<IntPtr, IntPtr> lattices = new Dictionary<IntPtr, IntPtr>();

		// The lattice of an entity (made on first use, at rest over min..max).
		public static FfdLattice* Get(IntPtr entity)
		{
			IntPtr p;
			if (!lattices.TryGetValue(entity, out p))
			{
				p = (IntPtr)Memory.New((uint)sizeof(FfdLattice));
				lattices[entity] = p;
			}
			return (FfdLattice*)p;
		}

		// Puts the lattice at rest over new bounds (a newly loaded mesh).
		public static void Reset(IntPtr entity, Vec3 min, Vec3 max)
		{
			FfdLattice* l = Get(entity);
			l->min = min;
			l->max = max;
			for (int i = 0; i < 8; i++)
			{
				Vec3 c = l->Rest(i);
				l->corners[i * 3] = c.x;
				l->corners[i * 3 + 1] = c.y;
				l->corners[i * 3 + 2] = c.z;
			}
		}

		public Vec3 Rest(int i)
		{
			return new Vec3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
		}

		public Vec3 GetCorner(int i)
		{
			return new Vec3(corners[i * 3], corners[i * 3 + 1], corners[i * 3 + 2]);
		}

		public void SetCorner(int i, Vec3 v)
		{
			corners[i * 3] = v.x;
			corners[i * 3 + 1] = v.y;
			corners[i * 3 + 2] = v.z;
		}

		static float Fraction(float v, float lo, float hi)
		{
			return hi - lo < 1e-6f ? 0.5f : (v - lo) / (hi - lo);
		}

		// The point as the lattice deforms it (unchanged while the lattice is off).
		public static Vec3 Deform(IntPtr entity, Vec3 p)
		{
			IntPtr h;
			if (!lattices.TryGetValue(entity, out h) || ((FfdLattice*)h)->enabled == 0)
				return p;
			FfdLattice* l = (FfdLattice*)h;
			float u = Fraction(p.x, l->min.x, l->max.x), v = Fraction(p.y, l->min.y, l->max.y), w = Fraction(p.z, l->min.z, l->max.z);
			Vec3 r = p;
			for (int i = 0; i < 8; i++)
			{
				float k = ((i & 1) != 0 ? u : 1 - u) * ((i & 2) != 0 ? v : 1 - v) * ((i & 4) != 0 ? w : 1 - w);
				Vec3 c = l->GetCorner(i), rest = l->Rest(i);
				r = new Vec3(r.x + (c.x - rest.x) * k, r.y + (c.y - rest.y) * k, r.z + (c.z - rest.z) * k);
			}
			return r;
		}
	}
}
