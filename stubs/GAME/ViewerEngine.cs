// Plain stand-in for the game engine's pieces the Viewer uses: the shown entity (a mesh and an animation in the
// text forms of MeshFile.cs, its pose, animation and root-bone switches), its camera and viewport, a GDI+ canvas,
// the lighting file, and the engine entry points the Viewer's Module1 calls (imported there with
// "using static GAME.ViewerEngine"). Drawing is Render.cs's, with the overlays the View menu switches.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace GAME
{
	// A loaded mesh: its name under the file system, read through the resource manager (so a reload reads it again).
	public unsafe struct GraphicsMesh
	{
		IntPtr name;
		public ResourceManager* resources;

		public string GetName() { return (string)GCHandle.FromIntPtr(name).Target; }
		public MeshFile GetFile() { fixed (GraphicsMesh* m = &this) return ResourceManager.GetMesh(m->resources, GetName()); }

		public static GraphicsMesh* Load(ResourceManager* resources, string name)
		{
			if (ResourceManager.GetMesh(resources, name) == null)
				return null;
			GraphicsMesh* m = (GraphicsMesh*)Memory.New((uint)sizeof(GraphicsMesh));
			m->name = GCHandle.ToIntPtr(GCHandle.Alloc(name));
			m->resources = resources;
			return m;
		}

		public static void Destroy(GraphicsMesh* m)
		{
			if (m == null)
				return;
			GCHandle.FromIntPtr(m->name).Free();
			Memory.Delete(m, (uint)sizeof(GraphicsMesh));
		}
	}

	// A loaded animation: its name, read once into a cache that a resource reload empties.
	public unsafe struct GraphicsAnim
	{
		IntPtr name;
		public ResourceManager* resources;
		static readonly Dictionary<string, AnimFile> cache = new Dictionary<string, AnimFile>();

		public string GetName() { return (string)GCHandle.FromIntPtr(name).Target; }

		public AnimFile GetFile()
		{
			AnimFile a;
			if (!cache.TryGetValue(GetName(), out a))
				fixed (GraphicsAnim* p = &this)
					cache[GetName()] = a = AnimFile.Load(p->resources->fileSystem->GetFullPath(GetName())) ?? new AnimFile();
			return a;
		}

		public static void Reload() { cache.Clear(); }

		public static GraphicsAnim* Load(ResourceManager* resources, string name)
		{
			cache.Remove(name);
			AnimFile a = AnimFile.Load(resources->fileSystem->GetFullPath(name));
			if (a == null)
				return null;
			cache[name] = a;
			GraphicsAnim* p = (GraphicsAnim*)Memory.New((uint)sizeof(GraphicsAnim));
			p->name = GCHandle.ToIntPtr(GCHandle.Alloc(name));
			p->resources = resources;
			return p;
		}

		public static void Destroy(GraphicsAnim* a)
		{
			if (a == null)
				return;
			GCHandle.FromIntPtr(a->name).Free();
			Memory.Delete(a, (uint)sizeof(GraphicsAnim));
		}
	}

	// The bones' model-space transforms (Coords, translation at +36) at the entity's current time, and the mesh
	// they belong to (for the bones' names and parents).
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	public unsafe struct SkeletalPose
	{
		public Coords* bones;
		public int count;
		public GraphicsMesh* mesh;

		public static int GetBoneCount(SkeletalPose* pose) { return pose->count; }
		public static string GetBoneName(SkeletalPose* pose, int bone) { return pose->mesh->GetFile().Bones[bone].Name; }
		public static int GetBoneParent(SkeletalPose* pose, int bone) { return pose->mesh->GetFile().Bones[bone].Parent; }

		public static Vec3 GetBonePosition(SkeletalPose* pose, int bone)
		{
			return *(Vec3*)((byte*)(pose->bones + bone) + 36);
		}
	}

	// +0 target, +12 yaw, +16 pitch, +20 distance (the orbit the Viewer sets), +24 Coords of the eye
	[StructLayout(LayoutKind.Explicit, Size = 152)]
	public struct Camera
	{
		[FieldOffset(0)] public Vec3 target;
		[FieldOffset(12)] public float yaw;
		[FieldOffset(16)] public float pitch;
		[FieldOffset(20)] public float distance;
		[FieldOffset(24)] public Coords eye;
	}

	public struct Viewport
	{
		public int width, height;
	}

	// The surface a frame is drawn on.
	public unsafe struct GraphicsCanvas
	{
		IntPtr graphics;

		public Graphics GetGraphics() { return (Graphics)GCHandle.FromIntPtr(graphics).Target; }

		public static GraphicsCanvas Create(Graphics g) { return new GraphicsCanvas { graphics = GCHandle.ToIntPtr(GCHandle.Alloc(g)) }; }

		public void Destroy() { GCHandle.FromIntPtr(graphics).Free(); }
	}

	public unsafe struct ViewerEntity
	{
		public GraphicsMesh* mesh;
		public GraphicsAnim* anim;
		public int time;	// ms
		public bool animate, lockRootBone;
		public SkeletalPose pose;
	}

	public unsafe struct BinaryReader
	{
		IntPtr reader;	// GCHandle of a System.IO.BinaryReader

		public System.IO.BinaryReader Get() { return (System.IO.BinaryReader)GCHandle.FromIntPtr(reader).Target; }
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct Tokenizer { }	// tokeniser: vector<string> at +0
	[StructLayout(LayoutKind.Sequential, Size = 48)] public struct CreateEntity { }
	[StructLayout(LayoutKind.Sequential, Size = 84)] public struct SoundDescriptor { }

	public static unsafe class ViewerEngine
	{
		static List<Vec3> lightDirections = new List<Vec3> { new Vec3(-0.5f, -1f, -0.7f) };
		static List<System.Drawing.Color> lightColors = new List<System.Drawing.Color> { System.Drawing.Color.White };

		public static ViewerEntity* CreateEntity()
		{
			ViewerEntity* e = (ViewerEntity*)Memory.New((uint)sizeof(ViewerEntity));
			e->animate = e->lockRootBone = true;
			return e;
		}

		public static void DestroyEntity(ViewerEntity* e)
		{
			GraphicsMesh.Destroy(e->mesh);
			GraphicsAnim.Destroy(e->anim);
			Memory.Delete(e->pose.bones, 0);
			Memory.Delete(e, (uint)sizeof(ViewerEntity));
		}

		public static GraphicsMesh* GetEntityMesh(ViewerEntity* e) { return e->mesh; }
		public static GraphicsAnim* GetEntityAnimation(ViewerEntity* e) { return e->anim; }
		public static void SetEntityAnimate(ViewerEntity* e, bool animate) { e->animate = animate; SetEntityTime(e, e->time); }
		public static void SetEntityLockRootBone(ViewerEntity* e, bool lockRootBone) { e->lockRootBone = lockRootBone; SetEntityTime(e, e->time); }
		public static void SetEntityFfd(ViewerEntity* e, bool ffd) { FfdLattice.Get((IntPtr)e)->enabled = ffd ? 1 : 0; }
		public static FfdLattice* GetEntityLattice(ViewerEntity* e) { return FfdLattice.Get((IntPtr)e); }
		public static void SetLatticeCorner(FfdLattice* lattice, int index, Vec3* point) { lattice->SetCorner(index, *point); }
		public static SkeletalPose* GetEntityPose(ViewerEntity* e) { return &e->pose; }
		public static void StartSimulation(ViewerEntity* e, bool jointBreaking) { Simulation.Start((IntPtr)e, jointBreaking); }
		public static void StopSimulation(ViewerEntity* e) { Simulation.Stop((IntPtr)e); }
		public static uint GetMeshBoneCount(GraphicsMesh* m) { return (uint)m->GetFile().Bones.Count; }
		public static uint GetAnimationFps(GraphicsAnim* a) { return (uint)a->GetFile().Fps; }
		public static uint GetAnimationFrameCount(GraphicsAnim* a) { return (uint)a->GetFile().Frames; }

		// Sets the entity's time (ms) and poses its bones: bind pose plus the animation's offsets at that time
		// (the root bone's own offset taken out while it is locked), or where a running ragdoll holds them (a bone
		// without a body of its own follows the body of its nearest ancestor that has one).
		public static void SetEntityTime(ViewerEntity* e, int time)
		{
			e->time = time;
			e->pose.mesh = e->mesh;
			MeshFile mesh = e->mesh == null ? null : e->mesh->GetFile();
			int n = mesh == null ? 0 : mesh.Bones.Count;
			if (e->pose.count != n)
			{
				Memory.Delete(e->pose.bones, 0);
				e->pose.bones = n == 0 ? null : (Coords*)Memory.New((uint)(n * sizeof(Coords)));
				e->pose.count = n;
			}
			AnimFile anim = e->anim != null && e->animate ? e->anim->GetFile() : null;
			float frame = anim == null ? 0 : time * anim.Fps / 1000f;
			Vec3 root = anim != null && e->lockRootBone && n > 0 ? anim.GetOffset(0, frame) : new Vec3();
			for (int i = 0; i < n; i++)
			{
				Vec3 p = mesh.Bones[i].Position, d = anim == null ? new Vec3() : anim.GetOffset(i, frame);
				p = new Vec3(p.x + d.x - root.x, p.y + d.y - root.y, p.z + d.z - root.z);
				Vec3 held;
				for (int a = i; a >= 0; a = mesh.Bones[a].Parent)
					if (Simulation.TryGetBonePosition((IntPtr)e, a, out held))
					{
						p = new Vec3(held.x + mesh.Bones[i].Position.x - mesh.Bones[a].Position.x, held.y + mesh.Bones[i].Position.y - mesh.Bones[a].Position.y, held.z + mesh.Bones[i].Position.z - mesh.Bones[a].Position.z);
						break;
					}
				SetIdentity(e->pose.bones + i);
				*(Vec3*)((byte*)(e->pose.bones + i) + 36) = p;
			}
		}

		public static void SetIdentity(Coords* c)
		{
			float* m = (float*)c;
			for (int i = 0; i < 12; i++)
				m[i] = i == 0 || i == 4 || i == 8 ? 1 : 0;
		}

		// SkeletalPose assignment
		public static void AssignPose(SkeletalPose* target, SkeletalPose* source)
		{
			if (target->count != source->count)
			{
				Memory.Delete(target->bones, 0);
				target->bones = source->count == 0 ? null : (Coords*)Memory.New((uint)(source->count * sizeof(Coords)));
				target->count = source->count;
			}
			target->mesh = source->mesh;
			Buffer.MemoryCopy(source->bones, target->bones, source->count * sizeof(Coords), source->count * sizeof(Coords));
		}

		public static void ReadVec3(BinaryReader* reader, Vec3* v)
		{
			System.IO.BinaryReader r = reader->Get();
			v->x = r.ReadSingle();
			v->y = r.ReadSingle();
			v->z = r.ReadSingle();
		}

		public static void DestroyCreateEntity(CreateEntity* e, uint flags) { }
		public static void DestroySoundDescriptor(SoundDescriptor* s) { }

		// A lighting file: lines "light DX DY DZ R G B" (direction the light shines, colour 0-255), '#' comments.
		// At least one light; false (and the lights unchanged) when a line can't be read.
		public static bool LoadLighting(string path)
		{
			List<string[]> lines = MeshFile.ReadLines(path);
			List<Vec3> directions = new List<Vec3>();
			List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
			try
			{
				foreach (string[] w in lines ?? new List<string[]>())
				{
					if (w[0] != "light" || w.Length < 7)
						return false;
					directions.Add(MeshFile.ParseVec(w, 1));
					colors.Add(System.Drawing.Color.FromArgb(int.Parse(w[4], CultureInfo.InvariantCulture), int.Parse(w[5], CultureInfo.InvariantCulture), int.Parse(w[6], CultureInfo.InvariantCulture)));
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
			{
				return false;
			}
			if (directions.Count == 0)
				return false;
			lightDirections = directions;
			lightColors = colors;
			return true;
		}

		public static PointF Project(Camera* c, Viewport* v, Vec3 p)
		{
			return Render.Project(p, c->target, c->yaw, c->pitch, c->distance, v->width, v->height);
		}

		// The posed bones, moved by the FFD lattice when it is on.
		static List<Vec3> Bones(ViewerEntity* e)
		{
			List<Vec3> list = new List<Vec3>();
			for (int i = 0; i < e->pose.count; i++)
				list.Add(FfdLattice.Deform((IntPtr)e, SkeletalPose.GetBonePosition(&e->pose, i)));
			return list;
		}

		// Draws the entity over the cleared canvas: the ground plane (a grid at y = 0, with the mesh's shadow), the
		// mesh (bones and bounds, filled or wireframe), its hit boxes (boxes about their bones) and joints (crosses
		// at the bones, with their names).
		public static void Draw(ViewerEntity* e, GraphicsCanvas* canvas, Camera* c, Viewport* v, bool mesh, bool wireframe, bool hitBoxes, bool joints, bool groundPlane)
		{
			Graphics g = canvas->GetGraphics();
			MeshFile file = e->mesh == null ? null : e->mesh->GetFile();
			if (groundPlane)
				using (Pen pen = new Pen(System.Drawing.Color.FromArgb(128, 128, 128)))
					for (int i = -10; i <= 10; i++)
					{
						g.DrawLine(pen, Project(c, v, new Vec3(i, 0, -10)), Project(c, v, new Vec3(i, 0, 10)));
						g.DrawLine(pen, Project(c, v, new Vec3(-10, 0, i)), Project(c, v, new Vec3(10, 0, i)));
					}
			if (file == null)
				return;
			List<Vec3> bones = Bones(e);
			// The mesh is left out of a frame where a bone is at or behind the camera (no near-plane clipping here).
			Vec3 back = Render.CameraDirection(c->yaw, c->pitch), t = c->target;
			if (mesh && bones.TrueForAll(p => (p.x - t.x) * back.x + (p.y - t.y) * back.y + (p.z - t.z) * back.z < c->distance - 0.5f))
			{
				MeshFile posed = new MeshFile { BoundsMin = FfdLattice.Deform((IntPtr)e, file.BoundsMin), BoundsMax = FfdLattice.Deform((IntPtr)e, file.BoundsMax) };
				for (int i = 0; i < bones.Count; i++)
					posed.Bones.Add(new MeshBone { Name = file.Bones[i].Name, Parent = file.Bones[i].Parent, Position = bones[i] });
				Render.DrawMesh(g, posed, null, 0, c->target, c->yaw, c->pitch, c->distance, v->width, v->height, lightDirections, lightColors, groundPlane, wireframe);
			}
			if (hitBoxes)
				using (Pen pen = new Pen(System.Drawing.Color.Red))
					foreach (MeshHitBox h in file.HitBoxes)
					{
						Vec3 o = h.Bone >= 0 && h.Bone < bones.Count ? bones[h.Bone] : new Vec3();
						PointF[] p = new PointF[8];
						for (int i = 0; i < 8; i++)
							p[i] = Project(c, v, new Vec3(o.x + ((i & 1) == 0 ? h.Min.x : h.Max.x), o.y + ((i & 2) == 0 ? h.Min.y : h.Max.y), o.z + ((i & 4) == 0 ? h.Min.z : h.Max.z)));
						for (int i = 0; i < 8; i++)
							for (int bit = 1; bit < 8; bit <<= 1)
								if ((i & bit) == 0)
									g.DrawLine(pen, p[i], p[i | bit]);
					}
			if (joints)
				using (Pen pen = new Pen(System.Drawing.Color.Yellow))
				using (Font font = new Font(FontFamily.GenericSansSerif, 7))
					for (int i = 0; i < bones.Count; i++)
					{
						PointF p = Project(c, v, bones[i]);
						g.DrawLine(pen, p.X - 4, p.Y, p.X + 4, p.Y);
						g.DrawLine(pen, p.X, p.Y - 4, p.X, p.Y + 4);
						g.DrawString(file.Bones[i].Name, font, Brushes.Yellow, p.X + 4, p.Y + 2);
					}
		}
	}
}
