// Plain stand-in for the engine's live particle effect: each emitter emits particles at its rate
// curve over its life (the rate curve's domain, restarting when looping), in a cone (emit angle) from
// a ball (emitter size) at its offsets; each particle lives the particle life span, is moved by its
// velocity, gravity and friction curves and drawn as a dot in its colour, alpha and size. Particles
// of an emitter with a drop decal leave a decal where they reach the ground (y = 0).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GAME
{
	public unsafe struct Effect
	{
		IntPtr handle;	// GCHandle of the State

		// Indices in an emitter's curve table.
		const int Size = 0, Friction = 2, Red = 5, Green = 6, Blue = 7, Alpha = 8, Gravity = 9, Velocity = 10,
			XOffset = 11, Rate = 14, EmitAngle = 18, EmitSize = 19;
		// Indices in an emitter's flags.
		const int EmitLocally = 1, Debug = 16, RenderFx = 17;
		// Indices in an emitter's particle values and particle flags.
		const int Life = 0, Implode = 3;

		class Particle
		{
			public Vec3 Position, Velocity;
			public float Age;
		}

		class Emitter
		{
			public CurveData** Curves;
			public bool* Flags, ParticleFlags;
			public sbyte* Decal;
			public float* ParticleValues;
			public bool Looping = true;
			public float Age, Pending;
			public Vec3 Center;
			public List<Particle> Particles = new List<Particle>();

			public float Value(int curve, float t)
			{
				return CurveData.EvaluateCurve(Curves[curve], t);
			}
		}

		class State
		{
			public List<Emitter> Emitters = new List<Emitter>();
			public bool Paused;
			public Random Random = new Random();
		}

		static State Get(Effect* e)
		{
			return (State)GCHandle.FromIntPtr(e->handle).Target;
		}

		public static Effect* Create()
		{
			Effect* e = (Effect*)Memory.New((uint)sizeof(Effect));
			e->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new State()));
			return e;
		}

		public static void Destroy(Effect* e)
		{
			GCHandle.FromIntPtr(e->handle).Free();
			Memory.Delete(e, (uint)sizeof(Effect));
		}

		// The emitter reads its curves, flags, drop decal name and particle values live from the emitter data.
		public static void AddEmitter(Effect* e, CurveData** curves, bool* flags, sbyte* decal, float* particleValues, bool* particleFlags)
		{
			Get(e).Emitters.Add(new Emitter { Curves = curves, Flags = flags, Decal = decal, ParticleValues = particleValues, ParticleFlags = particleFlags });
		}

		public static void RemoveEmitter(Effect* e, int index)
		{
			Get(e).Emitters.RemoveAt(index);
		}

		public static void SetEmitterValues(Effect* e, int index, bool looping)
		{
			Get(e).Emitters[index].Looping = looping;
		}

		// Every emitter starts its life again.
		public static void Restart(Effect* e)
		{
			foreach (Emitter em in Get(e).Emitters)
				em.Age = em.Pending = 0;
		}

		// Starts over with no particles.
		public static void Reset(Effect* e)
		{
			foreach (Emitter em in Get(e).Emitters)
				em.Particles.Clear();
			Restart(e);
		}

		public static void SetPaused(Effect* e, bool paused)
		{
			Get(e).Paused = paused;
		}

		public static int GetParticleCount(Effect* e)
		{
			int n = 0;
			foreach (Emitter em in Get(e).Emitters)
				n += em.Particles.Count;
			return n;
		}

		static Vec3 Add(Vec3 a, Vec3 b, float s)
		{
			return new Vec3(a.x + b.x * s, a.y + b.y * s, a.z + b.z * s);
		}

		// Advances the effect by dt seconds with its origin at the given point.
		public static void Update(Effect* e, float dt, Vec3 origin, DecalSet* decals)
		{
			State s = Get(e);
			if (s.Paused)
				return;
			foreach (Emitter em in s.Emitters)
			{
				float emitterLife = em.Curves[Rate]->domain;
				em.Age += dt;
				if (em.Looping && em.Age > emitterLife)
					em.Age = emitterLife > 0 ? em.Age % emitterLife : 0;
				em.Center = new Vec3(origin.x + em.Value(XOffset, em.Age), origin.y + em.Value(XOffset + 1, em.Age), origin.z + em.Value(XOffset + 2, em.Age));
				bool local = em.Flags[EmitLocally];
				if (em.Age <= emitterLife)
					for (em.Pending += em.Value(Rate, em.Age) * dt; em.Pending >= 1; em.Pending--)
						em.Particles.Add(Emit(em, s.Random, local));
				for (int i = em.Particles.Count - 1; i >= 0; i--)
				{
					Particle p = em.Particles[i];
					p.Age += dt;
					p.Velocity.y -= 9.8f * em.Value(Gravity, p.Age) * dt;
					float keep = Math.Max(0, 1 - em.Value(Friction, p.Age) * dt);
					p.Velocity = new Vec3(p.Velocity.x * keep, p.Velocity.y * keep, p.Velocity.z * keep);
					p.Position = Add(p.Position, p.Velocity, dt);
					Vec3 world = local ? Add(p.Position, em.Center, 1) : p.Position;
					if (p.Age > em.ParticleValues[Life])
						em.Particles.RemoveAt(i);
					else if (world.y < 0 && p.Velocity.y < 0 && em.Decal[0] != 0 && decals != null)
					{
						DecalSet.Decals(decals).Add(new Decal { Position = new Vec3(world.x, 0, world.z), Color = ColorOf(em, p.Age) });
						em.Particles.RemoveAt(i);
					}
				}
			}
		}

		static Particle Emit(Emitter em, Random r, bool local)
		{
			double angle = em.Value(EmitAngle, em.Age) * Math.PI / 180 * r.NextDouble(), around = 2 * Math.PI * r.NextDouble();
			Vec3 dir = new Vec3((float)(Math.Sin(angle) * Math.Cos(around)), (float)Math.Cos(angle), (float)(Math.Sin(angle) * Math.Sin(around)));
			float speed = em.Value(Velocity, em.Age), radius = em.Value(EmitSize, em.Age) * (float)Math.Pow(r.NextDouble(), 1 / 3.0);
			Vec3 start = Add(local ? new Vec3() : em.Center, dir, radius);
			if (em.ParticleFlags[Implode])
				return new Particle { Position = Add(start, dir, speed * em.ParticleValues[Life]), Velocity = Add(new Vec3(), dir, -speed) };
			return new Particle { Position = start, Velocity = Add(new Vec3(), dir, speed) };
		}

		static System.Drawing.Color ColorOf(Emitter em, float age)
		{
			Func<int, int> c = i => Math.Max(0, Math.Min(255, (int)(em.Value(i, age) * 255)));
			return System.Drawing.Color.FromArgb(c(Alpha), c(Red), c(Green), c(Blue));
		}

		// Draws the particles as dots (and, for emitters with debug lines, their axes and emission cone).
		public static void Draw(Effect* e, Graphics g, Func<Vec3, PointF> project)
		{
			foreach (Emitter em in Get(e).Emitters)
			{
				bool local = em.Flags[EmitLocally];
				if (em.Flags[RenderFx])
					foreach (Particle p in em.Particles)
					{
						Vec3 world = local ? Add(p.Position, em.Center, 1) : p.Position;
						PointF a = project(world), b = project(Add(world, new Vec3(0, 1, 0), em.Value(Size, p.Age)));
						float r = Math.Max(1, Math.Abs(b.Y - a.Y));
						using (Brush brush = new SolidBrush(ColorOf(em, p.Age)))
							g.FillEllipse(brush, a.X - r, a.Y - r, 2 * r, 2 * r);
					}
				if (em.Flags[Debug])
				{
					PointF o = project(em.Center);
					g.DrawLine(Pens.Red, o, project(Add(em.Center, new Vec3(1, 0, 0), 1)));
					g.DrawLine(Pens.Lime, o, project(Add(em.Center, new Vec3(0, 1, 0), 1)));
					g.DrawLine(Pens.Blue, o, project(Add(em.Center, new Vec3(0, 0, 1), 1)));
					double angle = em.Value(EmitAngle, em.Age) * Math.PI / 180;
					for (int i = 0; i < 8; i++)
						g.DrawLine(Pens.Yellow, o, project(Add(em.Center, new Vec3((float)(Math.Sin(angle) * Math.Cos(i * Math.PI / 4)), (float)Math.Cos(angle), (float)(Math.Sin(angle) * Math.Sin(i * Math.PI / 4))), 2)));
				}
			}
		}
	}
}
