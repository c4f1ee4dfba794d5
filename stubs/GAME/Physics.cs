// Plain stand-in for the game engine's physics: a point-mass ragdoll per entity (one point per rigid body at its
// centre, joints as distance links, gravity along -y, the ground plane y = 0), stepped with Verlet integration.
// A joint carrying more than its break force tears (when breaking is on). Enough that ragdoll mode, pausing and joint breaking each visibly change the frame; no real rigid-body solver.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GAME
{
	// 3x3 rotation (x axis at [0..2], y axis [3..5], z axis [6..8]) and the translation at [9..11] (+36)
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	public unsafe struct Coords
	{
		public fixed float m[12];
	}

	public struct PhysicsRigidBody2
	{
		// +0 int shape, +4 sbyte collides, +8 int bone, +12 Coords (centre at +48), +60/+64/+68 extents,
		// +72 int parent body, +76 float position adjustment, +80 mass, +84 friction, +88/+90 short collision
		// group/mask, +92 restitution, +96..+108 unused, +112 sbyte enabled, +116 int, +120 int
		[StructLayout(LayoutKind.Explicit, Size = 124)]
		public struct CreateParams
		{
		}
	}

	public class RagdollBody
	{
		public int Bone;
		public Vec3 Rest, Position, Previous, Extents, BoneOffset;
		public float Mass;
		public bool Enabled;
	}

	public class RagdollJoint
	{
		public int BodyA, BodyB;
		public float Length, BreakForce;
		public bool Broken;
	}

	// The physics world. One per engine; +0 int paused.
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct Simulation
	{
		public int paused;

		const float Gravity = 9.8f, Step = 1f / 60f;
		static Simulation* world;
		static readonly Dictionary<IntPtr, Ragdoll> ragdolls = new Dictionary<IntPtr, Ragdoll>();

		class Ragdoll
		{
			public List<RagdollBody> Bodies = new List<RagdollBody>();
			public List<RagdollJoint> Joints = new List<RagdollJoint>();
			public bool Running, Breaking;
			public DateTime Last;
		}

		public static Simulation* Get()
		{
			if (world == null)
				world = (Simulation*)Memory.New((uint)sizeof(Simulation));
			return world;
		}

		// Bodies and joints as the editor describes them (bind pose); replaces a running ragdoll.
		public static void SetRagdoll(IntPtr entity, List<RagdollBody> bodies, List<RagdollJoint> joints)
		{
			ragdolls[entity] = new Ragdoll { Bodies = bodies, Joints = joints };
		}

		public static void Start(IntPtr entity, bool breaking)
		{
			Ragdoll r;
			if (!ragdolls.TryGetValue(entity, out r))
				return;
			foreach (RagdollBody b in r.Bodies)
				b.Position = b.Previous = b.Rest;
			foreach (RagdollJoint j in r.Joints)
				j.Broken = false;
			r.Running = true;
			r.Breaking = breaking;
			r.Last = DateTime.Now;
		}

		public static void Stop(IntPtr entity)
		{
			Ragdoll r;
			if (ragdolls.TryGetValue(entity, out r))
				r.Running = false;
		}

		public static bool IsRunning(IntPtr entity)
		{
			Ragdoll r;
			return ragdolls.TryGetValue(entity, out r) && r.Running;
		}

		public static List<RagdollBody> GetBodies(IntPtr entity)
		{
			Ragdoll r;
			return ragdolls.TryGetValue(entity, out r) && r.Running ? r.Bodies : null;
		}

		public static List<RagdollJoint> GetJoints(IntPtr entity)
		{
			Ragdoll r;
			return ragdolls.TryGetValue(entity, out r) && r.Running ? r.Joints : null;
		}

		// Where the simulation holds a bone while the ragdoll runs.
		public static bool TryGetBonePosition(IntPtr entity, int bone, out Vec3 position)
		{
			position = new Vec3();
			List<RagdollBody> bodies = GetBodies(entity);
			if (bodies != null)
				foreach (RagdollBody b in bodies)
					if (b.Bone == bone)
					{
						position = new Vec3(b.Position.x + b.BoneOffset.x, b.Position.y + b.BoneOffset.y, b.Position.z + b.BoneOffset.z);
						return true;
					}
			return false;
		}

		// Advances every running ragdoll by the time passed since its last update (none while paused).
		public static void Update()
		{
			DateTime now = DateTime.Now;
			foreach (Ragdoll r in ragdolls.Values)
			{
				if (!r.Running)
					continue;
				int steps = Math.Min(10, (int)((now - r.Last).TotalSeconds / Step));
				if (steps <= 0)
					continue;
				r.Last = now;
				if (world == null || world->paused == 0)
					for (int i = 0; i < steps; i++)
						Advance(r, Step);
			}
		}

		public static void Advance(IntPtr entity, float dt)
		{
			Ragdoll r;
			if (ragdolls.TryGetValue(entity, out r) && r.Running)
				Advance(r, dt);
		}

		static void Advance(Ragdoll r, float dt)
		{
			foreach (RagdollBody b in r.Bodies)
			{
				if (!b.Enabled)
					continue;
				Vec3 p = b.Position;
				b.Position = new Vec3(2 * p.x - b.Previous.x, 2 * p.y - b.Previous.y - Gravity * dt * dt, 2 * p.z - b.Previous.z);
				b.Previous = p;
			}
			float[] load = new float[r.Joints.Count];
			for (int iteration = 0; iteration < 8; iteration++)
			{
				for (int n = 0; n < r.Joints.Count; n++)
				{
					RagdollJoint j = r.Joints[n];
					if (j.Broken || j.BodyA < 0 || j.BodyB < 0 || j.BodyA >= r.Bodies.Count || j.BodyB >= r.Bodies.Count)
						continue;
					RagdollBody a = r.Bodies[j.BodyA], b = r.Bodies[j.BodyB];
					float dx = b.Position.x - a.Position.x, dy = b.Position.y - a.Position.y, dz = b.Position.z - a.Position.z;
					float l = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (l < 1e-6f)
						continue;
					float wa = a.Enabled ? 1f / Math.Max(0.001f, a.Mass) : 0f, wb = b.Enabled ? 1f / Math.Max(0.001f, b.Mass) : 0f;
					if (wa + wb == 0)
						continue;
					load[n] += Math.Abs(l - j.Length) / (wa + wb);
					float k = (l - j.Length) / l / (wa + wb);
					a.Position = new Vec3(a.Position.x + dx * k * wa, a.Position.y + dy * k * wa, a.Position.z + dz * k * wa);
					b.Position = new Vec3(b.Position.x - dx * k * wb, b.Position.y - dy * k * wb, b.Position.z - dz * k * wb);
				}
				foreach (RagdollBody b in r.Bodies)
				{
					// The ground stops a body at its half height and holds it there (friction: no sliding).
					float floor = Math.Max(0.01f, b.Extents.y);
					if (b.Enabled && b.Position.y < floor)
					{
						b.Position = new Vec3(b.Position.x, floor, b.Position.z);
						b.Previous = new Vec3(b.Position.x, floor, b.Position.z);
					}
				}
			}
			// With breaking on, a joint tears when the force it carried this step (mass x correction / dt^2) passes its break force.
			for (int n = 0; r.Breaking && n < r.Joints.Count; n++)
				if (load[n] / (dt * dt) > r.Joints[n].BreakForce)
					r.Joints[n].Broken = true;
		}
	}
}
