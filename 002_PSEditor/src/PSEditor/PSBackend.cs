/*
 * Lays out the editor's native state at fixed offsets and creates, steps and draws it. Create
 * allocates the block with Memory.New and sets the region, level, effect, timer and background
 * colour. Destroy releases the background image before freeing the block. RenderFrame steps the
 * effect by the timer's elapsed time. It then paints a bitmap projected from the camera fields
 * that Module1 keeps current, and hands that bitmap to the window.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using GAME;

namespace PSEditor
{
	// The editor's native side: the scene, camera, live effect and frame timer, laid out as
	// Module1 reads it.
	[StructLayout(LayoutKind.Explicit, Size = 308)]
	internal unsafe struct PSBackend
	{
		[FieldOffset(8)] public GAME.Region* region;
		[FieldOffset(12)] public Level* level;
		[FieldOffset(16)] public bool simulateFlight;
		[FieldOffset(17)] public bool paused;
		/// <summary>
		/// The orbit point, written by UpdateCamera from the yaw and pan values.
		/// </summary>
		[FieldOffset(20)] public Vec3 target;
		/// <summary>
		/// The effect origin's x position while flight is simulated, kept within -10 to 10.
		/// </summary>
		[FieldOffset(32)] public float flight;
		[FieldOffset(44)] public GAME.Color background;	// r, g, b, a
		[FieldOffset(96)] public Entity* entity;
		[FieldOffset(100)] public IntPtr backgroundImage;	// GCHandle of the Image, or zero
		[FieldOffset(104)] public float yaw;
		[FieldOffset(108)] public float pitch;
		[FieldOffset(112)] public float panX;
		[FieldOffset(116)] public float panY;
		[FieldOffset(120)] public float distance;
		[FieldOffset(124)] public GAME.Effect* effect;
		/// <summary>
		/// The timer is embedded by value, so Module1 reaches it at offset 132 directly instead of
		/// through a pointer.
		/// </summary>
		[FieldOffset(132)] public GAME.Timer timer;

		public static PSBackend* Create(GAME.Effect* effect, ResourceManager* resources)
		{
			PSBackend* backend = (PSBackend*)Memory.New((uint)sizeof(PSBackend));
			backend->region = GAME.Region.Create(resources);
			backend->level = Level.Create();
			backend->effect = effect;
			backend->timer.Init();
			setBackgroundColor(backend, System.Drawing.Color.FromArgb(48, 48, 56));
			return backend;
		}

		public static void Destroy(PSBackend* backend)
		{
			setBackgroundImage(backend, null);
			Memory.Delete(backend, (uint)sizeof(PSBackend));
		}

		public static void resetEffect(PSBackend* backend)
		{
			GAME.Effect.Reset(backend->effect);
			Module1.ResetPeakParticleCount(backend);
		}

		// Places the mesh (a path under the game folder) in the scene in place of the last one; false if it can't be loaded.
		public static bool insertEntity(PSBackend* backend, string meshName)
		{
			Entity* entity = GAME.Region.AddEntity(Module1.GetRegion(backend), meshName);
			// The old entity is removed only after the new one was added, so a mesh that fails to
			// load leaves the current entity in place.
			if (entity == null)
				return false;
			removeEntity(backend);
			backend->entity = entity;
			return true;
		}

		public static void removeEntity(PSBackend* backend)
		{
			if (backend->entity != null)
				GAME.Region.RemoveEntity(backend->region, backend->entity);
			backend->entity = null;
		}

		public static void setBackgroundColor(PSBackend* backend, System.Drawing.Color c)
		{
			float* rgba = stackalloc float[4];
			rgba[0] = c.R / 255f;
			rgba[1] = c.G / 255f;
			rgba[2] = c.B / 255f;
			rgba[3] = c.A / 255f;
			GAME.Color.Assign(&backend->background, (GAME.Color*)rgba);
		}

		public static void setBackgroundImage(PSBackend* backend, Image image)
		{
			// The previous image is disposed and its handle freed, so the backend owns each image
			// it is given; passing null just clears it.
			if (backend->backgroundImage != IntPtr.Zero)
			{
				GCHandle h = GCHandle.FromIntPtr(backend->backgroundImage);
				((Image)h.Target).Dispose();
				h.Free();
			}
			backend->backgroundImage = image != null ? GCHandle.ToIntPtr(GCHandle.Alloc(image)) : IntPtr.Zero;
		}

		// Steps the effect by the frame time (its origin flying along x from -10 to 10 and jumping back to -10 when simulating flight)
		// and draws the frame: background, ground grid, decals, entity, particles.
		public static void RenderFrame(PSBackend* backend, HwndWindow* window)
		{
			// The elapsed time is converted to seconds and capped at 0.1, so a stall advances the
			// effect by at most a tenth of a second.
			float dt = Math.Min(0.1f, backend->timer.GetElapsedMilliseconds() / 1000f);
			// The origin moves 8 units per second: from 9.5 with dt 0.1, the sum 20.3 wraps to
			// 0.3, giving -9.7.
			backend->flight = backend->simulateFlight ? (backend->flight + dt * 8 + 10) % 20 - 10 : 0;
			GAME.Effect.Update(backend->effect, dt, new Vec3(backend->flight, 0, 0), Module1.GetLevelDecalSet(backend->level));

			int w = window->GetWidth(), h = window->GetHeight();
			Vec3 target = backend->target;
			float yaw = backend->yaw, pitch = backend->pitch, distance = backend->distance;
			Func<Vec3, PointF> project = p => Render.Project(p, target, yaw, pitch, distance, w, h);
			Bitmap frame = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(frame))
			{
				float* c = (float*)&backend->background;
				// Each stored float is turned back into 0..255 by truncation, with alpha passed
				// first as FromArgb expects.
				g.Clear(System.Drawing.Color.FromArgb((int)(c[3] * 255), (int)(c[0] * 255), (int)(c[1] * 255), (int)(c[2] * 255)));
				if (backend->backgroundImage != IntPtr.Zero)
					g.DrawImage((Image)GCHandle.FromIntPtr(backend->backgroundImage).Target, 0, 0, w, h);
				// Draws 21 lines each way, one unit apart, covering -10 to 10 on the ground plane.
				for (int i = -10; i <= 10; i++)
				{
					g.DrawLine(Pens.DimGray, project(new Vec3(i, 0, -10)), project(new Vec3(i, 0, 10)));
					g.DrawLine(Pens.DimGray, project(new Vec3(-10, 0, i)), project(new Vec3(10, 0, i)));
				}
				foreach (Decal d in DecalSet.Decals(Module1.GetLevelDecalSet(backend->level)))
				{
					PointF p = project(d.Position), q = project(new Vec3(d.Position.x + 0.3f, 0, d.Position.z));
					// The radius is the projected length of 0.3 units, but never less than 2
					// pixels; the ellipse is half as tall as it is wide.
					float r = Math.Max(2, Math.Abs(q.X - p.X));
					using (Brush brush = new SolidBrush(d.Color))
						g.FillEllipse(brush, p.X - r, p.Y - r / 2, 2 * r, r);
				}
				foreach (IntPtr e in GAME.Region.Entities(backend->region))
				{
					MeshFile mesh = ResourceManager.GetMesh(backend->region->resources, ((Entity*)e)->GetMeshName());
					if (mesh != null)
						Render.DrawMesh(g, mesh, null, 0, target, yaw, pitch, distance, w, h, new[] { new Vec3(-0.4f, -1, -0.6f) },
							new[] { System.Drawing.Color.White }, true, false);
				}
				// The particles are drawn last, on top of the grid, decals and meshes.
				GAME.Effect.Draw(backend->effect, g, project);
			}
			window->Present(frame);
		}
	}
}
