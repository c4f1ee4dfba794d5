/*
 * Camera, input, picking, animation callback and resource helpers that the Viewer forms call,
 * mostly reading the backend at fixed byte offsets. UpdateCameraOrbit copies yaw, pitch and
 * distance into the camera and writes a 12-float block from camera->eye: the right axis (m[0..2]),
 * the up axis (m[3..5]), the back direction (m[6..8]) and the eye position (m[9..11]). The pan
 * functions read that block, so the orbit must have been computed at least once before panning,
 * and they recompute it afterwards. Mouse movement and button presses reach the FFD gizmos only
 * while the byte at +484 is set, and always reach the transform gizmo held at MIF manager +104.
 */
using System;
using System.Runtime.InteropServices;

using GAME;
using static GAME.ViewerEngine;

// The Viewer's own camera, frame, file and engine functions that ViewerForm calls through Module1.
internal partial class Module1
{
    internal const double PitchMargin = 0.001;

    // The engine's game instance (resources); set by ViewerForm_Load.
    internal static unsafe GAME.Game** Engine = (GAME.Game**)GAME.Memory.New(4u);

    internal static unsafe void delete(void* _Ptr)
    {
        std.Crt.delete(_Ptr);
    }

    /// <summary>
    /// Only first, last and dest are used; the allocator and both tag arguments are ignored.
    /// </summary>
    internal static unsafe JointDescription* UninitializedCopyTagged(JointDescription* first, JointDescription* last, JointDescription* dest, std.JointDescriptionAllocator* allocator, std._General_ptr_iterator_tag iteratorTag, std._Any_tag anyTag)
    {
        return CopyJointDescriptions(first, last, dest);
    }

    /// <summary>
    /// For example, 180 gives π (about 3.1416) and 90 gives π/2.
    /// </summary>
    internal static float DegreesToRadians(float degrees)
    {
        return (float)(degrees * Math.PI / 180.0);
    }

    // Puts the camera on its orbit: yaw, pitch and distance about the target.
    internal static unsafe void UpdateCameraOrbit(Viewer.ViewerBackend* backend)
    {
        Camera* camera = GetCamera(backend);
        camera->yaw = GetCameraYaw(backend);
        camera->pitch = GetCameraPitch(backend);
        camera->distance = GetCameraDistance(backend);
        Vec3 back = Render.CameraDirection(camera->yaw, camera->pitch);
        float* m = (float*)&camera->eye;
        // The right axis comes from yaw alone: yaw 0 gives (1, ?, 0), with only the x and z parts
        // written here.
        m[0] = (float)Math.Cos(camera->yaw);
        m[2] = -(float)Math.Sin(camera->yaw);
        // Up is back × right, taken with right's y part as zero: (b.y·r.z, b.z·r.x − b.x·r.z,
        // −b.y·r.x).
        m[3] = back.y * m[2];
        m[4] = back.z * m[0] - back.x * m[2];
        m[5] = -back.y * m[0];
        m[6] = back.x;
        m[7] = back.y;
        m[8] = back.z;
        // The eye sits distance units from the target along the back direction, e.g. target at the
        // origin, back (0,0,1) and distance 10 give an eye at (0,0,10).
        m[9] = camera->target.x + back.x * camera->distance;
        m[10] = camera->target.y + back.y * camera->distance;
        m[11] = camera->target.z + back.z * camera->distance;
    }

    // Moves the target along the camera's right (x) or up (y) axis, by mouse pixels scaled with the distance.
    internal static unsafe void PanCameraX(Viewer.ViewerBackend* backend, float x)
    {
        Camera* camera = GetCamera(backend);
        float* m = (float*)&camera->eye;
        // Distance 10 and x = 50 pixels give d = −1, so the target moves one unit against the
        // right axis; the further the camera, the larger the step.
        float d = -(float)(GetCameraDistance(backend) / 500d * x);
        camera->target = new Vec3(camera->target.x + m[0] * d, camera->target.y + m[1] * d, camera->target.z + m[2] * d);
        // The target has moved, so the eye and axes are recomputed around it.
        UpdateCameraOrbit(backend);
    }

    internal static unsafe void PanCameraY(Viewer.ViewerBackend* backend, float y)
    {
        Camera* camera = GetCamera(backend);
        float* m = (float*)&camera->eye;
        // Same scale as PanCameraX but with a positive sign, moving along the up axis m[3..5].
        float d = (float)(GetCameraDistance(backend) / 500d * y);
        camera->target = new Vec3(camera->target.x + m[3] * d, camera->target.y + m[4] * d, camera->target.z + m[5] * d);
        UpdateCameraOrbit(backend);
    }

    // The mouse in the view (0..1 across and down); a dragged gizmo follows it.
    internal static unsafe void SetMousePosition(Viewer.ViewerBackend* backend, float x, float y)
    {
        Viewport* viewport = (Viewport*)((byte*)backend + 1880);
        Vec2* position = (Vec2*)((byte*)backend + 1872);
        position->x = x;
        position->y = y;
        if (*((byte*)backend + 484) != 0)
        {
            // The dragged control points are written back onto the entity at +56 right after the
            // FFD has handled the move.
            HandleFfdMouseMove((Viewer.FFDManager*)((byte*)backend + 688), GetCamera(backend), viewport, position);
            ApplyFfdControlPoints((Viewer.FFDManager*)((byte*)backend + 688), *(ViewerEntity**)((byte*)backend + 56));
        }
        HandleTransformGizmoMouseMove((TransformGizmo*)((byte*)GetMifManager(backend) + 104), GetCamera(backend), viewport, position);
    }

    // A mouse button over the view (state 1 = down, 0 = up) for the FFD and attach point gizmos; true when one took it.
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HandleMouseButton(Viewer.ViewerBackend* backend, int button, int state)
    {
        Viewport* viewport = (Viewport*)((byte*)backend + 1880);
        Vec2* position = (Vec2*)((byte*)backend + 1872);
        bool taken = false;
        if (*((byte*)backend + 484) != 0)
        {
            HandleFfdMouseButton((Viewer.FFDManager*)((byte*)backend + 688), GetCamera(backend), viewport, button, state, position);
            // Eight FFD entries spaced 148 bytes apart; an entry whose int at +52 is not −1 counts
            // as holding the mouse.
            for (int i = 0; i < 8; i++)
            {
                taken |= *(int*)((byte*)backend + 688 + i * 148 + 52) != -1;
            }
        }
        // The gizmo call is the left operand of ||, so it runs on every button event, whether or
        // not an FFD took it.
        return HandleTransformGizmoMouseButton((TransformGizmo*)((byte*)GetMifManager(backend) + 104), GetCamera(backend), viewport, button, state, position) || taken;
    }

    // The rigid body whose centre is drawn nearest the mouse (within 8 pixels), or -1.
    internal static unsafe int PickRigidBody(Viewer.ViewerBackend* backend)
    {
        Viewport* viewport = (Viewport*)((byte*)backend + 1880);
        Vec2* position = (Vec2*)((byte*)backend + 1872);
        MIFManager* manager = GetMifManager(backend);
        int picked = -1;
        // Only bodies strictly closer than 8 pixels can win, and on equal distances the earlier
        // body is kept.
        float best = 8f;
        for (uint i = 0; i < GetRigidBodyCount(manager); i++)
        {
            System.Drawing.PointF p = ViewerEngine.Project(GetCamera(backend), viewport, GetRigidBodyPosition(backend, i));
            // The mouse is stored as 0..1, so it is scaled to pixels first: (0.5, 0.5) in a
            // 200×200 view is (100, 100), and a body projected at (103, 104) is 5 pixels away and
            // gets picked.
            float distance = (float)Math.Sqrt((p.X - position->x * viewport->width) * (p.X - position->x * viewport->width) + (p.Y - position->y * viewport->height) * (p.Y - position->y * viewport->height));
            if (distance < best)
            {
                best = distance;
                picked = (int)i;
            }
        }
        return picked;
    }

    // The animation's frames per second (frame * 1000 / GetFramesPerSecond = ms).
    internal static unsafe int GetFramesPerSecond(GraphicsAnim* anim)
    {
        // The engine's rate is truncated to an int, so 29.97 becomes 29.
        return (int)GetAnimationFps(anim);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasCallback(Viewer.ViewerBackend* backend, int frame)
    {
        GraphicsAnim* anim = GetAnimation(backend);
        // False when no animation is shown.
        return anim != null && anim->GetFile().Callbacks.Exists(c => c.Frame == frame);
    }

    internal static unsafe void RemoveCallback(Viewer.ViewerBackend* backend, int frame)
    {
        GraphicsAnim* anim = GetAnimation(backend);
        if (anim != null)
        {
            // Removes every callback on that frame; it does nothing when no animation is shown.
            anim->GetFile().Callbacks.RemoveAll(c => c.Frame == frame);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LoadLighting(Viewer.ViewerBackend* backend, sbyte* fileName)
    {
        // The backend is not used; the null-terminated name is turned into a managed string.
        return ViewerEngine.LoadLighting(new string(fileName));
    }

    internal static unsafe ResourceManager* GetResourceManager(Game* engine)
    {
        return engine->resources;
    }

    // Drops the loaded meshes and animations: the shown ones are read again from disk.
    internal static unsafe void ReloadResources(ResourceManager* resources)
    {
        ResourceManager.Reload(resources);
        GraphicsAnim.Reload();
    }

    internal static unsafe Simulation* GetSimulation(Game* engine)
    {
        // The engine argument is ignored; the simulation comes from Simulation.Get.
        return Simulation.Get();
    }

    internal static unsafe void SetSimulationPaused(Simulation* simulation, [MarshalAs(UnmanagedType.U1)] bool paused)
    {
        simulation->paused = paused ? 1 : 0;
    }
}
