// Plain stand-in for the game engine's file system: a folder on disk, listed and read as it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace GAME
{
	public unsafe struct FileSystem
	{
		IntPtr handle;	// GCHandle of the root folder (string)

		public static FileSystem* Create(string rootFolder)
		{
			FileSystem* fs = (FileSystem*)Marshal.AllocHGlobal(sizeof(FileSystem));
			fs->handle = GCHandle.ToIntPtr(GCHandle.Alloc(Path.GetFullPath(rootFolder)));
			return fs;
		}

		public static void Destroy(FileSystem* fs)
		{
			if (fs == null)
				return;
			GCHandle.FromIntPtr(fs->handle).Free();
			Marshal.FreeHGlobal((IntPtr)fs);
		}

		public string GetRoot()
		{
			return (string)GCHandle.FromIntPtr(handle).Target;
		}

		// Every file under the root, as '/'-separated paths relative to it.
		public List<string> GetFileNames()
		{
			string root = GetRoot();
			List<string> names = new List<string>();
			foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				names.Add(file.Substring(root.Length).TrimStart('/', '\\').Replace('\\', '/'));
			return names;
		}

		// Like the engine's, names are matched without regard to case.
		public string GetFullPath(string relativePath)
		{
			relativePath = relativePath.Replace('\\', '/').TrimStart('/');
			if (File.Exists(Path.Combine(GetRoot(), relativePath)))
				return Path.Combine(GetRoot(), relativePath);
			foreach (string name in GetFileNames())
				if (string.Compare(name, relativePath, true) == 0)
					return Path.Combine(GetRoot(), name);
			return Path.Combine(GetRoot(), relativePath);
		}

		public bool Exists(string relativePath)
		{
			return File.Exists(GetFullPath(relativePath));
		}

		public byte[] ReadFile(string relativePath)
		{
			return File.ReadAllBytes(GetFullPath(relativePath));
		}
	}
}
