// Small working replacement for the engine's effect-resource library: the effect definition
// (EffectData: its emitters), the 1572-byte EmitterData with its 24 curves, settings, looping and
// particle values, the calls the editor makes on them, and the effect file writer
// (a plain text form of its own, see CreateRSDKFile).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GAME
{
	[StructLayout(LayoutKind.Explicit, Size = 1572)]
	public unsafe struct EmitterData
	{
		public const int CurveCount = 24, StringSize = 352;
		// The 24 curves, in this order (GAME.Effect reads them by these indices).
		[FieldOffset(0)] public CurveData* sizeCurve0;
		[FieldOffset(4)] public CurveData* stretchCurve;
		[FieldOffset(8)] public CurveData* frictionCurve;
		[FieldOffset(12)] public CurveData* twirlCurve0;
		[FieldOffset(16)] public CurveData* rotationCurve0;
		[FieldOffset(20)] public CurveData* colourCurve0;
		[FieldOffset(24)] public CurveData* colourCurve1;
		[FieldOffset(28)] public CurveData* colourCurve2;
		[FieldOffset(32)] public CurveData* alphaCurve;
		[FieldOffset(36)] public CurveData* gravityCurve;
		[FieldOffset(40)] public CurveData* velCurve;
		[FieldOffset(44)] public CurveData* xOffsetCurve;
		[FieldOffset(48)] public CurveData* yOffsetCurve;
		[FieldOffset(52)] public CurveData* zOffsetCurve;
		[FieldOffset(56)] public CurveData* rateCurve;
		[FieldOffset(60)] public CurveData* xRotCurve;
		[FieldOffset(64)] public CurveData* yRotCurve;
		[FieldOffset(68)] public CurveData* zRotCurve;
		[FieldOffset(72)] public CurveData* emitAngle;
		[FieldOffset(76)] public CurveData* emitScaleCurve;
		[FieldOffset(80)] public CurveData* lightRadiusCurve;
		[FieldOffset(84)] public CurveData* lightColorCurveR;
		[FieldOffset(88)] public CurveData* lightColorCurveG;
		[FieldOffset(92)] public CurveData* lightColorCurveB;
		[FieldOffset(96)] public fixed int ints[2];			// 0 type, 1 frames per second
		[FieldOffset(104)] public fixed bool particleBools[4];	// 3 implode
		[FieldOffset(108)] public bool looping;
		[FieldOffset(112)] public fixed float floats[4];	// 1..3 initial rotation x/y/z
		[FieldOffset(128)] public fixed float particleValues[4];	// 0 particle life span
		[FieldOffset(144)] public fixed bool bools[18];		// 1 emit locally, 2 motion orient, 4 random orient, 5 flatten motion, 6 light enabled,
															// 7 light shadows, 8 off during day, 10 orient vertically, 11 light simple; 16 debug lines, 17 render
		[FieldOffset(164)] public fixed sbyte strings[4 * StringSize];	// 0 name, 1 texture, 2 shader, 3 drop decal
	}

	// The effect: its emitters (EmitterData*), behind a handle.
	public unsafe struct EffectData
	{
		IntPtr handle;

		public class Entry
		{
			public EmitterData* data;
		}

		public static EffectData* Create()
		{
			EffectData* e = (EffectData*)Memory.New((uint)sizeof(EffectData));
			e->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new List<Entry>()));
			return e;
		}

		public static List<Entry> Emitters(EffectData* e)
		{
			return (List<Entry>)GCHandle.FromIntPtr(e->handle).Target;
		}
	}

	public static unsafe class RSDK
	{
		static readonly string[] curveNames = { "size", "stretch", "friction", "twirl", "rotation", "red", "green", "blue", "alpha", "gravity",
			"velocity", "xoffset", "yoffset", "zoffset", "rate", "xrotation", "yrotation", "zrotation", "emitangle", "emitsize",
			"lightradius", "lightred", "lightgreen", "lightblue" };
		// Default curve per index: colour, range, then points (x as a fraction of the domain, y).
		static readonly float[][] curveDefaults = {
			new float[] { 1, 1, 0, 0.1f }, new float[] { 1, 1, 0, 0 }, new float[] { 1, 1, 0, 0 }, new float[] { 1, 1, 0, 0 },
			new float[] { 1, 1, 0, 0 }, new float[] { 5, 1, 0, 1 }, new float[] { 2, 1, 0, 1 }, new float[] { 3, 1, 0, 1 },
			new float[] { 4, 1, 0, 1, 1, 0 }, new float[] { 1, 1, 0, 0.1f }, new float[] { 1, 10, 0, 2 }, new float[] { 1, 1, 0, 0 },
			new float[] { 1, 1, 0, 0 }, new float[] { 1, 1, 0, 0 }, new float[] { 1, 50, 0, 10 }, new float[] { 1, 1, 0, 0 },
			new float[] { 1, 1, 0, 0 }, new float[] { 1, 1, 0, 0 }, new float[] { 1, 180, 0, 30 }, new float[] { 1, 1, 0, 0 },
			new float[] { 1, 10, 0, 1 }, new float[] { 5, 1, 0, 1 }, new float[] { 2, 1, 0, 1 }, new float[] { 3, 1, 0, 1 } };

		public static Game** gameInstance = (Game**)Memory.New(4);

		public static void* allocateStructMemory(int size)
		{
			return Memory.New((uint)size);
		}

		static CurveData** Curves(EmitterData* e)
		{
			return (CurveData**)e;
		}

		// Particle curves (0..9) span the particle life span, the others the emitter's.
		public static EmitterData* CreateEmitterData(EmitterData* e)
		{
			for (int i = 0; i < EmitterData.CurveCount; i++)
			{
				CurveData* c = CurveData.Construct((CurveData*)Memory.New(56));
				float[] d = curveDefaults[i];
				c->color = (PSColor)(int)d[0];
				c->range = d[1];
				for (int p = 2; p < d.Length; p += 2)
					c->AddPoint(d[p], d[p + 1]);
				if (c->count == 1)
					c->AddPoint(1, d[3]);
				Curves(e)[i] = c;
			}
			e->ints[1] = 10;
			e->particleValues[0] = 10;
			e->looping = true;
			e->bools[16] = e->bools[17] = true;	// debug lines (as the editor's box starts) and render
			SetEmitterString(e, 0, "New Emitter");
			return e;
		}

		public static EmitterData* CopyEmitterData(EmitterData* e, EmitterData* source)
		{
			*e = *source;
			for (int i = 0; i < EmitterData.CurveCount; i++)
			{
				CurveData* c = (CurveData*)Memory.New(56);
				CurveData.Construct(c)->SetCurveData(Curves(source)[i]);
				c->color = Curves(source)[i]->color;
				c->domain = Curves(source)[i]->domain;
				c->range = Curves(source)[i]->range;
				Curves(e)[i] = c;
			}
			return e;
		}

		public static void AddEmitterData(EffectData* effect, EmitterData* e)
		{
			EffectData.Emitters(effect).Add(new EffectData.Entry { data = e });
		}

		// The emitter leaves the effect; its memory stays, as open curve windows may still show its curves.
		public static void RemoveEmitterData(EffectData* effect, int index)
		{
			EffectData.Emitters(effect).RemoveAt(index);
		}

		public static int GetNumEmitters(EffectData* effect)
		{
			return EffectData.Emitters(effect).Count;
		}

		public static EmitterData* GetEmitterPointer(EffectData* effect, int index)
		{
			return EffectData.Emitters(effect)[index].data;
		}

		public static void SetEmitterInt(EmitterData* e, int index, int value) { e->ints[index] = value; }
		public static int GetEmitterInt(EmitterData* e, int index) { return e->ints[index]; }
		public static void SetEmitterFloat(EmitterData* e, int index, float value) { e->floats[index] = value; }
		public static float GetEmitterFloat(EmitterData* e, int index) { return e->floats[index]; }
		public static void SetEmitterBool(EmitterData* e, int index, bool value) { e->bools[index] = value; }
		public static bool GetEmitterBool(EmitterData* e, int index) { return e->bools[index]; }
		public static void DebugEmitterData(EmitterData* e, bool value) { e->bools[16] = value; }
		public static void RenderEmitterFX(EmitterData* e, bool value) { e->bools[17] = value; }

		public static void SetEmitterString(EmitterData* e, int index, string value)
		{
			byte[] b = Encoding.UTF8.GetBytes(value);
			int n = Math.Min(b.Length, EmitterData.StringSize - 1);
			sbyte* s = e->strings + index * EmitterData.StringSize;
			for (int i = 0; i < n; i++)
				s[i] = (sbyte)b[i];
			s[n] = 0;
		}

		public static string GetEmitterString(EmitterData* e, int index)
		{
			sbyte* s = e->strings + index * EmitterData.StringSize;
			int n = 0;
			while (n < EmitterData.StringSize && s[n] != 0)
				n++;
			return new string(s, 0, n, Encoding.UTF8);
		}

		public static void SetEmitterLooping(EffectData* effect, int index, bool value) { EffectData.Emitters(effect)[index].data->looping = value; }
		public static bool GetEmitterLooping(EffectData* effect, int index) { return EffectData.Emitters(effect)[index].data->looping; }
		public static void SetParticleValue(EffectData* effect, int index, int which, float value) { EffectData.Emitters(effect)[index].data->particleValues[which] = value; }
		public static float GetParticleValue(EffectData* effect, int index, int which) { return EffectData.Emitters(effect)[index].data->particleValues[which]; }
		public static void SetBoolParticleValue(EffectData* effect, int index, int which, bool value) { EffectData.Emitters(effect)[index].data->particleBools[which] = value; }
		public static bool GetBoolParticleValue(EffectData* effect, int index, int which) { return EffectData.Emitters(effect)[index].data->particleBools[which]; }

		// A curve's domain follows a life span (its points are fractions of it).
		public static void UpdateCurveInt(CurveData* c, float lifeSpan)
		{
			c->domain = lifeSpan;
		}

		public static void AddEmitter(Effect* effect, EmitterData* e)
		{
			Effect.AddEmitter(effect, Curves(e), e->bools, e->strings + 3 * EmitterData.StringSize, e->particleValues, e->particleBools);
		}

		public static void RemoveEmitter(Effect* effect, int index)
		{
			Effect.RemoveEmitter(effect, index);
		}

		public static void SetupEffectEmitters(Effect* effect)
		{
			Effect.Restart(effect);
		}

		// Push the edited definition into the live effect.
		public static void UpdateEmitterData(Effect* effect, EffectData* effectData)
		{
			List<EffectData.Entry> list = EffectData.Emitters(effectData);
			for (int i = 0; i < list.Count; i++)
				Effect.SetEmitterValues(effect, i, list[i].data->looping);
		}

		public static ResourceManager* GetResourceManager(Game* game)
		{
			return game->resources;
		}

		public static void reloadResources(ResourceManager* resources)
		{
			ResourceManager.Reload(resources);
		}

		// Writes the effect as text: per emitter "emitter NAME", then "int I V", "float I V", "bool I 0|1",
		// "looping 0|1", "particle I V", "particlebool I 0|1", "texture|shader|decal PATH" and
		// "curve NAME DOMAIN RANGE COLOR x y x y ..." (x a fraction of the domain); "end" closes it.
		public static bool CreateRSDKFile(EffectData* effect, sbyte* path, FileSystem* fs)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			StringBuilder sb = new StringBuilder("# effect\n");
			foreach (EffectData.Entry entry in EffectData.Emitters(effect))
			{
				EmitterData* e = entry.data;
				sb.Append("emitter ").Append(GetEmitterString(e, 0)).Append('\n');
				for (int i = 0; i < 2; i++)
					sb.AppendFormat(ci, "int {0} {1}\n", i, e->ints[i]);
				for (int i = 1; i < 4; i++)
					sb.AppendFormat(ci, "float {0} {1}\n", i, e->floats[i]);
				for (int i = 0; i < 18; i++)
					sb.AppendFormat(ci, "bool {0} {1}\n", i, e->bools[i] ? 1 : 0);
				sb.AppendFormat(ci, "looping {0}\nparticle 0 {1}\nparticlebool 3 {2}\n", e->looping ? 1 : 0, e->particleValues[0], e->particleBools[3] ? 1 : 0);
				sb.Append("texture ").Append(GetEmitterString(e, 1)).Append("\nshader ").Append(GetEmitterString(e, 2)).Append("\ndecal ").Append(GetEmitterString(e, 3)).Append('\n');
				for (int i = 0; i < EmitterData.CurveCount; i++)
				{
					CurveData* c = Curves(e)[i];
					sb.AppendFormat(ci, "curve {0} {1} {2} {3}", curveNames[i], c->domain, c->range, (int)c->color);
					for (int p = 0; p < c->count; p++)
						sb.AppendFormat(ci, " {0} {1}", c->points[p].x, c->points[p].y);
					sb.Append('\n');
				}
				sb.Append("end\n");
			}
			string file = new string(path);
			File.WriteAllText(fs != null && !Path.IsPathRooted(file) ? fs->GetFullPath(file) : file, sb.ToString());
			return true;
		}
	}
}
