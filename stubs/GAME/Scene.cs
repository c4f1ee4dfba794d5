// Plain stand-in for the engine's scene and resources as the particle editor uses them: the game
// instance with its resource manager (meshes loaded from the game file system, dropped on reload),
// a region holding entities (a mesh placed at the origin), a level with its decal set.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// The Win32 module handle type (opaque).
public struct HINSTANCE__ { }

namespace GAME
{
	public unsafe struct ResourceManager
	{
		IntPtr handle;	// GCHandle of the mesh cache
		public FileSystem* fileSystem;

		public static ResourceManager* Create(FileSystem* fs)
		{
			ResourceManager* r = (ResourceManager*)Memory.New((uint)sizeof(ResourceManager));
			r->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new Dictionary<string, MeshFile>()));
			r->fileSystem = fs;
			return r;
		}

		static Dictionary<string, MeshFile> Cache(ResourceManager* r)
		{
			return (Dictionary<string, MeshFile>)GCHandle.FromIntPtr(r->handle).Target;
		}

		// The mesh of that name (a path under the file system's root), loaded once; null if it can't be read.
		public static MeshFile GetMesh(ResourceManager* r, string name)
		{
			MeshFile m;
			if (!Cache(r).TryGetValue(name, out m))
				Cache(r)[name] = m = MeshFile.Load(r->fileSystem->GetFullPath(name));
			return m;
		}

		// Drops every loaded resource: each is read again from disk when next used.
		public static void Reload(ResourceManager* r)
		{
			Cache(r).Clear();
		}
	}

	public unsafe struct Game
	{
		public ResourceManager* resources;

		public static Game* Create(FileSystem* fs)
		{
			Game* g = (Game*)Memory.New((uint)sizeof(Game));
			g->resources = ResourceManager.Create(fs);
			return g;
		}
	}

	public unsafe struct Entity
	{
		IntPtr mesh;	// GCHandle of the mesh name
		public int ticks;	// time of its last update (ms)

		public string GetMeshName()
		{
			return (string)GCHandle.FromIntPtr(mesh).Target;
		}

		public static void Destroy(Entity* e)
		{
			GCHandle.FromIntPtr(e->mesh).Free();
			Memory.Delete(e, (uint)sizeof(Entity));
		}

		public static void Update(Entity* e, int ticks)
		{
			e->ticks = ticks;
		}

		internal static Entity* Create(string meshName)
		{
			Entity* e = (Entity*)Memory.New((uint)sizeof(Entity));
			e->mesh = GCHandle.ToIntPtr(GCHandle.Alloc(meshName));
			return e;
		}
	}

	public unsafe struct Region
	{
		IntPtr handle;	// GCHandle of the entity list
		public ResourceManager* resources;

		public static Region* Create(ResourceManager* resources)
		{
			Region* r = (Region*)Memory.New((uint)sizeof(Region));
			r->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new List<IntPtr>()));
			r->resources = resources;
			return r;
		}

		public static List<IntPtr> Entities(Region* r)
		{
			return (List<IntPtr>)GCHandle.FromIntPtr(r->handle).Target;
		}

		// Places the mesh in the region; null if the mesh can't be loaded.
		public static Entity* AddEntity(Region* r, string meshName)
		{
			if (ResourceManager.GetMesh(r->resources, meshName) == null)
				return null;
			Entity* e = Entity.Create(meshName);
			Entities(r).Add((IntPtr)e);
			return e;
		}

		public static void RemoveEntity(Region* r, Entity* e)
		{
			Entities(r).Remove((IntPtr)e);
			Entity.Destroy(e);
		}
	}

	public struct Decal
	{
		public Vec3 Position;
		public System.Drawing.Color Color;
	}

	public unsafe struct DecalSet
	{
		IntPtr handle;	// GCHandle of the decal list

		public static List<Decal> Decals(DecalSet* d)
		{
			return (List<Decal>)GCHandle.FromIntPtr(d->handle).Target;
		}

		public static void Clear(DecalSet* d)
		{
			Decals(d).Clear();
		}

		internal static DecalSet* Create()
		{
			DecalSet* d = (DecalSet*)Memory.New((uint)sizeof(DecalSet));
			d->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new List<Decal>()));
			return d;
		}
	}

	public unsafe struct Level
	{
		public DecalSet* decals;

		public static Level* Create()
		{
			Level* l = (Level*)Memory.New((uint)sizeof(Level));
			l->decals = DecalSet.Create();
			return l;
		}
	}
}
