using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Viewer
{
	// The Viewer's state, laid out as Module1 reads it: +0 FileSystem*, +4 GAME.Game*, +12 std::string current mesh name,
	// +36 vector<string>, +52 Region*, +56 ViewerEntity*, +60 MIFManager, +456 time (ms), +460 view mesh, +464 and +488
	// vector<bool> (rigid bodies enabled, spare), +480 hit boxes, +481 attachments, +482 joints, +483 ground plane,
	// +484 FFD, +485 wireframe, +504 clear Color, +520 yaw, +524 pitch, +528 distance, +532 Camera, +684 selected joint,
	// +688 FFDManager, +1872 mouse Vec2 (0..1), +1880 Viewport, +1888 ragdoll simulation on, +1889 joint breaking.
	[StructLayout(LayoutKind.Explicit, Size = 1892)]
	public unsafe struct ViewerBackend
	{
		[FieldOffset(0)] internal GAME.FileSystem* fileSystem;
		[FieldOffset(4)] internal GAME.Game* game;

		internal static ViewerBackend* Create(GAME.FileSystem* fileSystem)
		{
			ViewerBackend* backend = (ViewerBackend*)GAME.Memory.New((uint)sizeof(ViewerBackend));
			backend->fileSystem = fileSystem;
			backend->game = GAME.Game.Create(fileSystem);
			*Module1.Engine = backend->game;
			GAME.ViewerEntity* entity = GAME.ViewerEngine.CreateEntity();
			*(GAME.ViewerEntity**)((byte*)backend + 56) = entity;
			Module1.ConstructMifManager(Module1.GetMifManager(backend));
			Module1.SetEntity(Module1.GetMifManager(backend), (GAME.Entity*)entity);
			Module1.ConstructFfdManager((FFDManager*)((byte*)backend + 688));
			Module1.SetViewMesh(backend, true);
			Module1.SetSelectedJoint(backend, uint.MaxValue);
			*((byte*)backend + 1889) = 1;
			float* clear = (float*)((byte*)backend + 504);
			clear[0] = 0.3f;
			clear[1] = 0.35f;
			clear[2] = 0.45f;
			clear[3] = 1f;
			*(float*)((byte*)backend + 520) = 0.6f;
			*(float*)((byte*)backend + 524) = 0.3f;
			*(float*)((byte*)backend + 528) = 10f;
			Module1.UpdateCameraOrbit(backend);
			return backend;
		}

		internal static void Destroy(ViewerBackend* backend)
		{
			GAME.ViewerEntity* entity = *(GAME.ViewerEntity**)((byte*)backend + 56);
			GAME.ViewerEngine.StopSimulation(entity);
			Module1.DestroyMifManager(Module1.GetMifManager(backend));
			Module1.DestroyBitVector((std.BitVector*)((byte*)backend + 464));
			Module1.DestroyBitVector((std.BitVector*)((byte*)backend + 488));
			std.Crt.TidyString(Module1.GetCurrentName(backend), true, 0);
			GAME.ViewerEngine.DestroyEntity(entity);
			GAME.Memory.Delete(backend, (uint)sizeof(ViewerBackend));
		}

		// Loads the mesh (.msh) or animation (.anm) of that name under the file system onto the entity;
		// false when it can't be read or is neither. A new mesh gets the camera fitted to it and its MIF data read.
		internal static bool Load(ViewerBackend* backend, string name)
		{
			GAME.ViewerEntity* entity = *(GAME.ViewerEntity**)((byte*)backend + 56);
			GAME.ResourceManager* resources = backend->game->resources;
			if (name.EndsWith(".msh"))
			{
				GAME.GraphicsMesh* mesh = GAME.GraphicsMesh.Load(resources, name);
				if (mesh == null)
					return false;
				GAME.GraphicsMesh.Destroy(entity->mesh);
				entity->mesh = mesh;
				GAME.MeshFile file = mesh->GetFile();
				Module1.GetCamera(backend)->target = GAME.Render.Center(file);
				Module1.SetCameraDistance(backend, GAME.Render.FitDistance(file, Module1.GetCameraYaw(backend), Module1.GetCameraPitch(backend), 400, 300));
				Module1.WriteString(Module1.GetCurrentName(backend), name);
			}
			else
			{
				GAME.GraphicsAnim* anim = name.EndsWith(".anm") ? GAME.GraphicsAnim.Load(resources, name) : null;
				if (anim == null)
					return false;
				GAME.GraphicsAnim.Destroy(entity->anim);
				entity->anim = anim;
			}
			Module1.SetTime(backend, 0);
			Update(backend);
			if (name.EndsWith(".msh"))
				Module1.LoadMif(backend);
			return true;
		}

		// One step: the entity posed at the current time, the editing data following the pose.
		internal static void Update(ViewerBackend* backend)
		{
			GAME.ViewerEntity* entity = *(GAME.ViewerEntity**)((byte*)backend + 56);
			GAME.ViewerEngine.SetEntityTime(entity, Module1.GetTime(backend));
			Module1.SetPose(Module1.GetMifManager(backend), GAME.ViewerEngine.GetEntityPose(entity));
			Module1.UpdateMifManager(backend);
		}

		internal static void SetClearColor(ViewerBackend* backend, Color color)
		{
			float* clear = (float*)((byte*)backend + 504);
			clear[0] = color.R / 255f;
			clear[1] = color.G / 255f;
			clear[2] = color.B / 255f;
			clear[3] = color.A / 255f;
		}
	}

	// Draws the backend's view into the display window.
	public unsafe struct ViewerFrontend
	{
		GAME.HwndWindow* window;

		internal static ViewerFrontend* Create(GAME.HwndWindow* window)
		{
			ViewerFrontend* frontend = (ViewerFrontend*)GAME.Memory.New((uint)sizeof(ViewerFrontend));
			frontend->window = window;
			return frontend;
		}

		internal static void Destroy(ViewerFrontend* frontend)
		{
			GAME.Memory.Delete(frontend, (uint)sizeof(ViewerFrontend));
		}

		static int Channel(float c)
		{
			return Math.Max(0, Math.Min(255, (int)(c * 255f + 0.5f)));
		}

		// The frame: the clear colour, the entity with the overlays the View menu switches, the rigid bodies (the
		// highlighted ones brighter) and ragdoll joints (the selected one in the highlight colour) with the joints, the
		// attach points (with their attached entities), the FFD gizmos and the attach point gizmo.
		internal static Bitmap Render(ViewerFrontend* frontend, ViewerBackend* backend)
		{
			byte* b = (byte*)backend;
			GAME.Viewport* viewport = (GAME.Viewport*)(b + 1880);
			viewport->width = frontend->window->GetWidth();
			viewport->height = frontend->window->GetHeight();
			GAME.Camera* camera = Module1.GetCamera(backend);
			GAME.MIFManager* mif = Module1.GetMifManager(backend);
			Bitmap frame = new Bitmap(viewport->width, viewport->height);
			using (Graphics g = Graphics.FromImage(frame))
			{
				GAME.Color clear;
				float* c = (float*)Module1.GetClearColor(backend, &clear);
				g.Clear(Color.FromArgb(Channel(c[3]), Channel(c[0]), Channel(c[1]), Channel(c[2])));
				GAME.GraphicsCanvas canvas = GAME.GraphicsCanvas.Create(g);
				GAME.ViewerEngine.Draw(*(GAME.ViewerEntity**)(b + 56), &canvas, camera, viewport, b[460] != 0, b[485] != 0, b[480] != 0, b[482] != 0, b[483] != 0);
				for (uint i = 0; i < Module1.GetRigidBodyCount(mif); i++)
				{
					byte* body = (byte*)Module1.GetRigidBody(mif, i);
					if (b[482] != 0 || body[201] != 0)
						DrawBox(g, camera, viewport, Module1.GetRigidBodyPosition(backend, i), *(GAME.Vec3*)(body + 108), body[201] != 0 ? Color.Magenta : !Module1.IsRigidBodyEnabled(backend, (int)i) ? Color.DimGray : Color.Silver);
				}
				for (uint i = 0; b[482] != 0 && i < Module1.GetJointCount(mif); i++)
				{
					int* joint = (int*)Module1.GetJoint(mif, i);
					PointF p = GAME.ViewerEngine.Project(camera, viewport, Module1.GetRigidBodyPosition(backend, (uint)joint[1]));
					g.DrawEllipse(i == *(uint*)(b + 684) ? Pens.Magenta : Pens.Orange, p.X - 5, p.Y - 5, 10, 10);
				}
				using (Font font = new Font(FontFamily.GenericSansSerif, 8))
					for (uint i = 0; i < (uint)Module1.GetAttachPointCount(mif); i++)
					{
						GAME.AttachPoint* point = Module1.GetAttachPoint(mif, i);
						PointF p = GAME.ViewerEngine.Project(camera, viewport, Module1.GetAttachPointPosition(mif, point));
						g.FillRectangle(i == Module1.GetSelectedAttachPoint(mif) ? Brushes.Yellow : Brushes.Cyan, p.X - 3, p.Y - 3, 6, 6);
						string label = Module1.ReadString((std.StdString*)((byte*)point + 56));
						for (int e = 0; b[481] != 0 && e < Module1.GetAttachPointEntryCount(mif, (int)i); e++)
						{
							byte* entry = *(byte**)((byte*)point + 104) + e * 28;
							if (*(int*)(entry + 24) == 1)
							{
								g.DrawRectangle(Pens.Cyan, p.X - 8, p.Y - 8, 16, 16);
								label += " [" + Module1.ReadString((std.StdString*)entry) + "]";
							}
						}
						g.DrawString(label, font, Brushes.Cyan, p.X + 5, p.Y - 6);
					}
				if (b[484] != 0)
					Module1.DrawFfdManager((FFDManager*)(b + 688), &canvas, camera, viewport);
				Module1.DrawTransformGizmo((GAME.TransformGizmo*)((byte*)mif + 104), &canvas, camera, viewport);
				canvas.Destroy();
			}
			frontend->window->Present(frame);
			return frame;
		}

		static void DrawBox(Graphics g, GAME.Camera* camera, GAME.Viewport* viewport, GAME.Vec3 o, GAME.Vec3 extents, Color color)
		{
			PointF[] p = new PointF[8];
			for (int i = 0; i < 8; i++)
				p[i] = GAME.ViewerEngine.Project(camera, viewport, new GAME.Vec3(o.x + ((i & 1) == 0 ? -extents.x : extents.x), o.y + ((i & 2) == 0 ? -extents.y : extents.y), o.z + ((i & 4) == 0 ? -extents.z : extents.z)));
			using (Pen pen = new Pen(color))
				for (int i = 0; i < 8; i++)
					for (int bit = 1; bit < 8; bit <<= 1)
						if ((i & bit) == 0)
							g.DrawLine(pen, p[i], p[i | bit]);
		}
	}
}
