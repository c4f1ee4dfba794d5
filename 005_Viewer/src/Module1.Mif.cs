/*
 * Edits a skeletal mesh's attach points, drives a translate or rotate gizmo with the mouse, places
 * the FFD gizmos on lattice corners, and reads and writes the text file that holds attach points,
 * rigid bodies and joints. Everything works on native memory through byte offsets: std::string
 * headers (inline buffer or pointer, length at +16, capacity at +20), three-pointer vectors
 * (begin, end, capacity end), and a manager with the pose at +60, editor attach points at +84 and
 * the gizmo at +104. An attach point's world position is its bone's position plus the translation
 * stored in its floats 9..11, and SyncAttachPointGizmo copies between point and gizmo in a
 * direction set by whether a drag is active. Loading checks body and joint lines before clearing
 * anything, then rebuilds, and once that check has started the ragdoll is refreshed whatever the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

using GAME;
using std;
using static std.Crt;
using static GAME.ViewerEngine;

// The attach point, transform gizmo and FFD halves of the MIF manager (layouts in src/GAME/MIFManager.cs), and the
// MIF file: the mesh's attach points, rigid bodies and joints as lines of text next to the mesh (NAME.mif).
internal partial class Module1
{
    // ---- strings (x86 std::string) ----

    internal static unsafe string ReadString(StdString* s)
    {
        // Characters live inline while the capacity at +20 is below 16, otherwise behind the
        // pointer at +0; the length at +16 bounds the copy, so no terminator is read.
        sbyte* chars = *(uint*)((byte*)s + 20) >= 16 ? *(sbyte**)s : (sbyte*)s;
        return new string(chars, 0, *(int*)((byte*)s + 16));
    }

    /// <summary>
    /// Sets up an empty small-buffer string (length 0, capacity 15, zero first byte); raw zeroed or
    /// stack memory needs this before WriteString or AssignCString touch it.
    /// </summary>
    internal static unsafe void InitString(StdString* s)
    {
        *(int*)((byte*)s + 16) = 0;
        *(int*)((byte*)s + 20) = 15;
        *(byte*)s = 0;
    }

    internal static unsafe void WriteString(StdString* s, string value)
    {
        // null is written as an empty string; the ANSI buffer in unmanaged memory is freed as soon
        // as the assignment returns.
        IntPtr text = Marshal.StringToHGlobalAnsi(value ?? "");
        AssignCString(s, (sbyte*)text);
        Marshal.FreeHGlobal(text);
    }

    // Room for one more element at the end of a vector of elementSize-byte items; returns the (raw) new slot.
    internal static unsafe byte* VectorAppend(void* vector, uint elementSize)
    {
        // v[0] is begin, v[1] end and v[2] capacity end, each held as a 32-bit int, so pointers
        // must fit in 32 bits.
        int* v = (int*)vector;
        // Full when end meets capacity end, which is also the case for a never-allocated all-zero
        // vector.
        if (v[1] == v[2])
        {
            uint size = (uint)(v[1] - v[0]) / elementSize;
            // Fewer than 4 elements grow straight to 8, larger vectors double: 3 items give room
            // for 8, 10 items give room for 20.
            uint capacity = size < 4 ? 8u : size * 2;
            byte* block = (byte*)Allocate(capacity, elementSize, true);
            if (size != 0)
                memmove(block, (void*)v[0], size * elementSize);
            if (v[0] != 0)
                Deallocate((void*)v[0], (uint)(v[2] - v[0]) / elementSize, elementSize);
            v[0] = (int)block;
            v[1] = (int)(block + size * elementSize);
            v[2] = (int)(block + capacity * elementSize);
        }
        // The returned slot is uninitialised, yet end has already moved past it, so the caller
        // must construct it at once (as InitString does at the option and name strings).
        byte* slot = (byte*)v[1];
        v[1] += (int)elementSize;
        return slot;
    }

    // Drops element index (already destroyed) and closes the gap.
    internal static unsafe void VectorErase(void* vector, uint elementSize, uint index)
    {
        // No bounds check: index must be below the element count, and the element must already be
        // destroyed.
        int* v = (int*)vector;
        byte* item = (byte*)v[0] + index * elementSize;
        // The byte count is everything after the erased element; with 3 elements of 120 bytes and
        // index 0 that is 240 bytes.
        memmove(item, item + elementSize, (uint)((byte*)v[1] - item) - elementSize);
        v[1] -= (int)elementSize;
    }

    /// <summary>
    /// Only the buffer is freed; the elements must be destroyed first. Zeroing the three pointers
    /// leaves an empty vector that VectorAppend can grow again.
    /// </summary>
    internal static unsafe void FreeVector(void* vector, uint elementSize)
    {
        int* v = (int*)vector;
        if (v[0] != 0)
            Deallocate((void*)v[0], (uint)(v[2] - v[0]) / elementSize, elementSize);
        v[0] = v[1] = v[2] = 0;
    }

    // ---- the MIF manager ----

    internal static unsafe void ConstructMifManager(MIFManager* self)
    {
        // The whole 316-byte manager is wiped before the int at +96 is set to -1 and the embedded
        // gizmo at +104 gets its own construction.
        for (int i = 0; i < 316; i++)
            ((byte*)self)[i] = 0;
        *(int*)((uint)self + 96) = -1;
        ConstructTransformGizmo((TransformGizmo*)((uint)self + 104));
    }

    internal static unsafe void DestroyMifManager(MIFManager* self)
    {
        // Clears the contents first, then tears down the body list, joint list and the editor
        // attach point vector at +84.
        ClearAll(self);
        DestroyRigidBodyList(GetRigidBodies(self));
        DestroyJointList(GetJoints(self));
        DestroyEditorAttachPointVector((EditorAttachPointVector*)((uint)self + 84));
    }

    // The skeleton comes from the mesh of the entity at +4, the bones' positions from the pose at +60.
    internal static unsafe MeshFile GetMeshFile(MIFManager* self)
    {
        // A missing entity or an entity without a mesh yields null, which every caller here checks
        // through GetBoneCount or a null test.
        ViewerEntity* entity = *(ViewerEntity**)((uint)self + 4);
        return entity == null || entity->mesh == null ? null : entity->mesh->GetFile();
    }

    internal static unsafe int GetBoneCount(MIFManager* self)
    {
        MeshFile mesh = GetMeshFile(self);
        // With no mesh the count is 0, so FindBone gives -1 and GetBonePosition gives the origin.
        return mesh == null ? 0 : mesh.Bones.Count;
    }

    internal static unsafe int FindBone(MIFManager* self, string name)
    {
        // Case-insensitive; with duplicate names the lowest index wins.
        for (int i = 0; i < GetBoneCount(self); i++)
            if (string.Compare(GetMeshFile(self).Bones[i].Name, name, true) == 0)
                return i;
        return -1;
    }

    internal static unsafe Vec3 GetBonePosition(MIFManager* self, int bone)
    {
        SkeletalPose* pose = (SkeletalPose*)((uint)self + 60);
        // Any out-of-range index, including -1 for no bone, gives the origin, so a boneless point
        // sits at its raw offset.
        if (bone < 0 || bone >= GetBoneCount(self))
            return new Vec3();
        // The posed position is used when the pose covers that bone; otherwise the mesh's rest
        // position stands in.
        return bone < pose->count ? SkeletalPose.GetBonePosition(pose, bone) : GetMeshFile(self).Bones[bone].Position;
    }

    // Where an attach point sits in the model: its bone's position plus its own offset.
    internal static unsafe Vec3 GetAttachPointPosition(MIFManager* self, AttachPoint* point)
    {
        // The point starts with a 3x4 coords block whose floats 9..11 hold the offset; the bone
        // index is the int at +48, and the rotation floats 0..8 play no part here.
        Vec3 bone = GetBonePosition(self, *(int*)((byte*)point + 48));
        float* m = (float*)point;
        // Bone at (1, 2, 3) and offset (0, 0.5, 0) give (1, 2.5, 3).
        return new Vec3(bone.x + m[9], bone.y + m[10], bone.z + m[11]);
    }

    // rename
    internal static unsafe void RenameAttachPoint(MIFManager* self, int index, sbyte* name)
    {
        AttachPoint* point = GetAttachPoint(self, (uint)index);
        if (point != null)
            AssignCString((StdString*)((byte*)point + 56), name);
    }

    // bone, by name (the point keeps its offset)
    internal static unsafe void SetAttachPointBone(MIFManager* self, int index, sbyte* bone)
    {
        AttachPoint* point = GetAttachPoint(self, (uint)index);
        if (point != null)
            *(int*)((byte*)point + 48) = FindBone(self, new string(bone));
        // Runs even when the index matched no point, so the gizmo is always brought back in line
        // with the selection.
        SyncAttachPointGizmo(self);
    }

    // record: its options are the comma-separated entity names it holds; the first one is chosen
    internal static unsafe void SetAttachPointRecord(MIFManager* self, int index, StdString* record)
    {
        AttachPoint* point = GetAttachPoint(self, (uint)index);
        if (point == null)
            return;
        // The raw record text is stored at +80; the options at +104 are 28-byte entries, a string
        // followed by a chosen flag at +24.
        AssignString((StdString*)((byte*)point + 80), record);
        AttachedEntityVector* options = (AttachedEntityVector*)((byte*)point + 104);
        // The previous options are tidied away before the list is rebuilt from the new record.
        TidyAttachedEntities(options);
        // "a, ,b " yields two options, "a" and "b": pieces are trimmed and blank ones skipped.
        foreach (string option in ReadString(record).Split(','))
        {
            if (option.Trim().Length == 0)
                continue;
            // The entry count is read after this append, so it equals 1 only for the first option,
            // which is the one flagged as chosen.
            byte* entity = VectorAppend(options, 28);
            InitString((StdString*)entity);
            WriteString((StdString*)entity, option.Trim());
            *(int*)(entity + 24) = GetAttachPointEntryCount(self, index) == 1 ? 1 : 0;
        }
    }

    // chooses option i (the entity drawn at the point)
    internal static unsafe void ChooseAttachPointOption(MIFManager* self, int index, int option)
    {
        AttachPoint* point = GetAttachPoint(self, (uint)index);
        if (point == null)
            return;
        byte* entities = *(byte**)((byte*)point + 104);
        // Exactly the entry at index option gets the flag; -1 or any out-of-range value clears
        // every flag, and such a point saves with option -1.
        for (int i = 0; i < GetAttachPointEntryCount(self, index); i++)
            *(int*)(entities + i * 28 + 24) = i == option ? 1 : 0;
    }

    // name of option i
    internal static unsafe StdString* GetAttachPointOption(MIFManager* self, int index, int option)
    {
        AttachPoint* point = GetAttachPoint(self, (uint)index);
        // The returned pointer points into the options buffer, so it goes stale when
        // SetAttachPointRecord rebuilds that list.
        if (point == null || option < 0 || option >= GetAttachPointEntryCount(self, index))
            return null;
        return (StdString*)(*(byte**)((byte*)point + 104) + option * 28);
    }

    // refresh: the gizmo follows the (changed) selected point
    internal static unsafe void RefreshGizmo(MIFManager* self)
    {
        SyncAttachPointGizmo(self);
    }

    // per update: the physics steps and the gizmo follows the selected point
    internal static unsafe void UpdateSimulationAndGizmo(MIFManager* self)
    {
        // Physics steps first, so the gizmo is placed from the pose that step produced.
        Simulation.Update();
        SyncAttachPointGizmo(self);
    }

    // after a new pose: the gizmo sits on the selected attach point; while it is dragged the point follows it
    internal static unsafe void SyncAttachPointGizmo(MIFManager* self)
    {
        TransformGizmo* gizmo = (TransformGizmo*)((uint)self + 104);
        int selected = GetSelectedAttachPoint(self);
        // The gizmo's shown flag at +64 follows whether a point is selected; with no selection the
        // gizmo is hidden and left where it was.
        AttachPoint* point = GetAttachPoint(self, (uint)selected);
        *(int*)((byte*)gizmo + 64) = point != null ? 1 : 0;
        if (point == null)
            return;
        Vec3 bone = GetBonePosition(self, *(int*)((byte*)point + 48));
        float* m = (float*)gizmo;
        float* offset = (float*)point;
        // During a drag (axis at +52 not -1) the gizmo leads: its 36 rotation bytes go to the
        // point and the offset becomes gizmo position minus bone position, e.g. gizmo (2, 3, 4)
        // over bone (1, 1, 1) stores (1, 2, 3). The first byte of the selected editor entry is
        // then set to 1.
        if (*(int*)((byte*)gizmo + 52) != -1)
        {
            memmove(point, gizmo, 36);
            offset[9] = m[9] - bone.x;
            offset[10] = m[10] - bone.y;
            offset[11] = m[11] - bone.z;
            *((byte*)GetEditorAttachPoint((EditorAttachPointVector*)((uint)self + 84), (uint)selected)) = 1;
            return;
        }
        // Otherwise the point leads: the gizmo takes its rotation and sits at bone position plus
        // offset.
        memmove(gizmo, point, 36);
        m[9] = bone.x + offset[9];
        m[10] = bone.y + offset[10];
        m[11] = bone.z + offset[11];
    }

    // copy-construct, assign, destroy
    internal static unsafe void CopyConstructAttachPoint(AttachPoint* self, AttachPoint* source)
    {
        // The first 56 bytes (coords, bone index and the next int) copy as raw bytes; the two
        // strings are copy-constructed so the copies own separate buffers.
        memmove(self, source, 56);
        CopyConstructString((StdString*)((byte*)self + 56), (StdString*)((byte*)source + 56));
        CopyConstructString((StdString*)((byte*)self + 80), (StdString*)((byte*)source + 80));
        int* options = (int*)((byte*)self + 104);
        // The options vector starts empty so VectorAppend allocates a fresh buffer instead of
        // writing into the source's.
        options[0] = options[1] = options[2] = 0;
        for (byte* entity = *(byte**)((byte*)source + 104); entity != *(byte**)((byte*)source + 108); entity += 28)
        {
            byte* copy = VectorAppend(options, 28);
            CopyConstructString((StdString*)copy, (StdString*)entity);
            *(int*)(copy + 24) = *(int*)(entity + 24);
        }
    }

    internal static unsafe void AssignAttachPoint(AttachPoint* self, AttachPoint* source)
    {
        // Without this guard, assigning a point to itself would destroy the very data it then
        // copies from.
        if (self != source)
        {
            DestroyAttachPoint(self);
            CopyConstructAttachPoint(self, source);
        }
    }

    internal static unsafe void DestroyAttachPoint(AttachPoint* self)
    {
        // Only the two strings and the options own memory; the leading 56 bytes need no cleanup.
        TidyString((StdString*)((byte*)self + 56), true, 0u);
        TidyString((StdString*)((byte*)self + 80), true, 0u);
        TidyAttachedEntities((AttachedEntityVector*)((byte*)self + 104));
    }

    internal static unsafe void NewAttachPoint(Viewer.ViewerBackend* backend)
    {
        MIFManager* self = GetMifManager(backend);
        // A 120-byte editor entry whose attach point starts at +4; it is built on the stack and
        // pushed into the vector at +84.
        byte* point = stackalloc byte[120];
        for (int i = 0; i < 120; i++)
            point[i] = 0;
        SetIdentity((Coords*)(point + 4));
        *(int*)(point + 4 + 48) = GetBoneCount(self) > 0 ? 0 : -1;
        InitString((StdString*)(point + 4 + 56));
        InitString((StdString*)(point + 4 + 80));
        // Names start at count + 1 and move up past any taken name: with three points, one of them
        // already named AttachPoint4, the new one is AttachPoint5.
        int number = GetAttachPointCount(self) + 1;
        while (FindAttachPoint(self, "AttachPoint" + number) != -1)
            number++;
        WriteString((StdString*)(point + 4 + 56), "AttachPoint" + number);
        PushBackEditorAttachPoint((EditorAttachPointVector*)((uint)self + 84), (MIFManager.EditorAttachPoint*)point);
        // The stack temporary is destroyed after the push, freeing its own strings.
        DestroyAttachPoint((AttachPoint*)(point + 4));
        // The new point is the last entry; selecting it and syncing puts the gizmo on it.
        SetSelectedAttachPoint(self, GetAttachPointCount(self) - 1);
        SyncAttachPointGizmo(self);
    }

    internal static unsafe void DeleteAttachPoint(Viewer.ViewerBackend* backend)
    {
        MIFManager* self = GetMifManager(backend);
        int selected = GetSelectedAttachPoint(self);
        AttachPoint* point = GetAttachPoint(self, (uint)selected);
        if (point == null)
            return;
        // The point is destroyed before its bytes are closed over by VectorErase, which frees
        // nothing itself.
        DestroyAttachPoint(point);
        VectorErase((EditorAttachPointVector*)((uint)self + 84), 120, (uint)selected);
        // The selection is cleared, so the following sync hides the gizmo.
        SetSelectedAttachPoint(self, -1);
        SyncAttachPointGizmo(self);
    }

    internal static unsafe int FindAttachPoint(MIFManager* self, string name)
    {
        // Exact, case-sensitive match, unlike FindBone; the first match wins.
        for (int i = 0; i < GetAttachPointCount(self); i++)
            if (ReadString((StdString*)((byte*)GetAttachPoint(self, (uint)i) + 56)) == name)
                return i;
        return -1;
    }

    // ---- transform gizmo: +0 Coords, +48 mode, +52 dragged axis (-1 none), +56 Vec2 last mouse, +64 int shown ----

    const float GizmoPixels = 60f;

    internal static unsafe TransformGizmo* ConstructTransformGizmo(TransformGizmo* self)
    {
        // The gizmo is 148 bytes; after the wipe it holds identity coords, no dragged axis and the
        // shown flag set.
        for (int i = 0; i < 148; i++)
            ((byte*)self)[i] = 0;
        SetIdentity((Coords*)self);
        *(int*)((byte*)self + 52) = -1;
        *(int*)((byte*)self + 64) = 1;
        return self;
    }

    internal static unsafe void SetTransformGizmoMode(TransformGizmo* self, TransformGizmo.Mode mode)
    {
        *(int*)((byte*)self + 48) = (int)mode;
    }

    internal static unsafe Coords* GetTransformGizmoCoords(TransformGizmo* self)
    {
        return (Coords*)self;
    }

    // The gizmo's centre and the ends of its three arms, in pixels.
    static unsafe System.Drawing.PointF[] GizmoHandles(TransformGizmo* self, Camera* camera, Viewport* viewport)
    {
        // The gizmo's centre is the translation stored as floats 9..11 (bytes 36..47).
        Vec3 c = *(Vec3*)((byte*)self + 36);
        System.Drawing.PointF centre = ViewerEngine.Project(camera, viewport, c);
        System.Drawing.PointF[] handles = new System.Drawing.PointF[4];
        handles[0] = centre;
        for (int axis = 0; axis < 3; axis++)
        {
            Vec3 d = AxisOf(self, axis);
            // A point 0.01 units along the axis is projected only for the arm's screen direction;
            // the arm is then scaled to exactly GizmoPixels. An arm pointing at the camera has
            // near-zero length and collapses onto the centre.
            System.Drawing.PointF end = ViewerEngine.Project(camera, viewport, new Vec3(c.x + d.x * 0.01f, c.y + d.y * 0.01f, c.z + d.z * 0.01f));
            float dx = end.X - centre.X, dy = end.Y - centre.Y, l = (float)Math.Sqrt(dx * dx + dy * dy);
            handles[axis + 1] = l < 1e-4f ? centre : new System.Drawing.PointF(centre.X + dx / l * GizmoPixels, centre.Y + dy / l * GizmoPixels);
        }
        return handles;
    }

    // Translate mode moves along world axes; rotate mode turns about the gizmo's own axes.
    static unsafe Vec3 AxisOf(TransformGizmo* self, int axis)
    {
        // In rotate mode the axis is the consecutive float triple for that axis within the 3x3
        // part.
        if (*(int*)((byte*)self + 48) == (int)TransformGizmo.Mode.kTranslate)
            return new Vec3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0);
        float* m = (float*)self + axis * 3;
        return new Vec3(m[0], m[1], m[2]);
    }

    internal static unsafe void DrawTransformGizmo(TransformGizmo* self, GraphicsCanvas* canvas, Camera* camera, Viewport* viewport)
    {
        // A hidden gizmo draws nothing.
        if (*(int*)((byte*)self + 64) == 0)
            return;
        System.Drawing.PointF[] h = GizmoHandles(self, camera, viewport);
        System.Drawing.Color[] colors = { System.Drawing.Color.Red, System.Drawing.Color.Lime, System.Drawing.Color.Blue };
        int dragged = *(int*)((byte*)self + 52);
        for (int axis = 0; axis < 3; axis++)
        {
            // The dragged arm is drawn yellow; a new 2-pixel pen is created and disposed for each
            // arm.
            System.Drawing.Color color = axis == dragged ? System.Drawing.Color.Yellow : colors[axis];
            using (System.Drawing.Pen pen = new System.Drawing.Pen(color, 2f))
            {
                canvas->GetGraphics().DrawLine(pen, h[0], h[axis + 1]);
                // Rotate mode adds a 10-pixel circle at each arm's end.
                if (*(int*)((byte*)self + 48) == (int)TransformGizmo.Mode.kRotate)
                    canvas->GetGraphics().DrawEllipse(pen, h[axis + 1].X - 5f, h[axis + 1].Y - 5f, 10f, 10f);
            }
        }
    }

    // Mouse button (0 = left; state 1 = down, 0 = up) at a position 0..1 across and down the view; true when a handle was grabbed.
    internal static unsafe bool HandleTransformGizmoMouseButton(TransformGizmo* self, Camera* camera, Viewport* viewport, int button, int state, Vec2* position)
    {
        // A release, or any button other than the left, ends the drag; true is returned only when
        // a drag was in progress.
        if (state == 0 || button != 0)
        {
            bool wasDragging = *(int*)((byte*)self + 52) != -1;
            *(int*)((byte*)self + 52) = -1;
            return wasDragging;
        }
        // A hidden gizmo cannot be grabbed.
        if (*(int*)((byte*)self + 64) == 0)
            return false;
        System.Drawing.PointF[] h = GizmoHandles(self, camera, viewport);
        System.Drawing.PointF p = ToPixels(viewport, *position);
        for (int axis = 0; axis < 3; axis++)
        {
            // An arm counts as hit within 6 pixels of its segment; arms are tested x, y, z in
            // order, so where they overlap near the centre the earlier axis wins. The axis and
            // starting mouse position are stored for the moves that follow.
            if (DistanceToSegment(p, h[0], h[axis + 1]) <= 6f)
            {
                *(int*)((byte*)self + 52) = axis;
                *(Vec2*)((byte*)self + 56) = *position;
                return true;
            }
        }
        return false;
    }

    // Mouse move while a handle is held: along the arm in translate mode, about it in rotate mode.
    internal static unsafe bool HandleTransformGizmoMouseMove(TransformGizmo* self, Camera* camera, Viewport* viewport, Vec2* position)
    {
        int axis = *(int*)((byte*)self + 52);
        if (axis == -1)
            return false;
        System.Drawing.PointF[] h = GizmoHandles(self, camera, viewport);
        // The stored mouse position is replaced on every move, so each call applies only the step
        // since the last one.
        System.Drawing.PointF now = ToPixels(viewport, *position), last = ToPixels(viewport, *(Vec2*)((byte*)self + 56));
        *(Vec2*)((byte*)self + 56) = *position;
        float ax = h[axis + 1].X - h[0].X, ay = h[axis + 1].Y - h[0].Y;
        // The mouse step is projected onto the arm and divided by the arm's squared length, giving
        // a fraction of the arm: 30 pixels along a 60-pixel arm gives 0.5.
        float along = ((now.X - last.X) * ax + (now.Y - last.Y) * ay) / Math.Max(1e-4f, ax * ax + ay * ay);
        float* m = (float*)self;
        if (*(int*)((byte*)self + 48) == (int)TransformGizmo.Mode.kTranslate)
        {
            // GizmoPixels along the arm are 0.01 world units times the projection's scale
            Vec3 c = *(Vec3*)((byte*)self + 36);
            // Projecting one world unit along the axis measures pixels per unit; moving 0.5 of the
            // arm with 120 pixels per unit shifts the gizmo 0.5 * 60 / 120 = 0.25 units.
            System.Drawing.PointF unit = ViewerEngine.Project(camera, viewport, new Vec3(c.x + (axis == 0 ? 1 : 0), c.y + (axis == 1 ? 1 : 0), c.z + (axis == 2 ? 1 : 0)));
            float pixelsPerUnit = (float)Math.Sqrt((unit.X - h[0].X) * (unit.X - h[0].X) + (unit.Y - h[0].Y) * (unit.Y - h[0].Y));
            // Only that axis's translation component changes, since translate mode uses world
            // axes.
            m[9 + axis] += along * GizmoPixels / Math.Max(1e-4f, pixelsPerUnit);
        }
        else
        {
            // The step across the arm (along its perpendicular -ay, ax) is turned into radians,
            // with one arm length sideways giving 2 radians.
            float angle = ((now.X - last.X) * -ay + (now.Y - last.Y) * ax) / Math.Max(1e-4f, ax * ax + ay * ay) * 2f;
            Vec3 k = AxisOf(self, axis);
            float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
            // Rodrigues' rotation formula turns the other two axis triples about k; the axis being
            // turned about is skipped because rotation leaves it fixed.
            for (int column = 0; column < 3; column++)
            {
                if (column == axis)
                    continue;
                Vec3 v = new Vec3(m[column * 3], m[column * 3 + 1], m[column * 3 + 2]);
                float d = k.x * v.x + k.y * v.y + k.z * v.z;
                Vec3 cross = new Vec3(k.y * v.z - k.z * v.y, k.z * v.x - k.x * v.z, k.x * v.y - k.y * v.x);
                m[column * 3] = v.x * cos + cross.x * sin + k.x * d * (1 - cos);
                m[column * 3 + 1] = v.y * cos + cross.y * sin + k.y * d * (1 - cos);
                m[column * 3 + 2] = v.z * cos + cross.z * sin + k.z * d * (1 - cos);
            }
        }
        return true;
    }

    // A mouse position (0..1 across and down the view) in pixels.
    static unsafe System.Drawing.PointF ToPixels(Viewport* viewport, Vec2 position)
    {
        // Scales the 0..1 position by the viewport's size in pixels.
        return new System.Drawing.PointF(position.x * viewport->width, position.y * viewport->height);
    }

    static float DistanceToSegment(System.Drawing.PointF p, System.Drawing.PointF a, System.Drawing.PointF b)
    {
        float dx = b.X - a.X, dy = b.Y - a.Y, l = dx * dx + dy * dy;
        // t is the closest point's fraction along the segment, clamped to 0..1; a near-zero
        // segment measures to a. For a (0, 0), b (60, 0) and p (30, 5): t = 0.5, distance 5.
        float t = l < 1e-6f ? 0f : Math.Max(0f, Math.Min(1f, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / l));
        float x = a.X + dx * t - p.X, y = a.Y + dy * t - p.Y;
        return (float)Math.Sqrt(x * x + y * y);
    }

    // ---- FFD: the lattice of the entity, moved by the 8 gizmos ----

    // FFD switched on: the gizmos start on the lattice's corners.
    internal static unsafe void PlaceFfdGizmos(Viewer.FFDManager* manager, ViewerEntity* entity)
    {
        // The 8 gizmos sit back to back, 148 bytes apart, from the start of the manager; gizmo i
        // takes corner i, and only its position is set.
        FfdLattice* lattice = GetEntityLattice(entity);
        byte* gizmo = (byte*)manager;
        for (int index = 0; index < 8; index++)
        {
            *(Vec3*)((byte*)GetTransformGizmoCoords((TransformGizmo*)gizmo) + 36) = lattice->GetCorner(index);
            gizmo += 148;
        }
    }

    // ---- a mesh was loaded: its attach points and physics data come from its MIF file, if it has one ----

    internal static unsafe string GetMifPath(Viewer.ViewerBackend* backend)
    {
        GraphicsMesh* mesh = GetMesh(backend);
        // The mesh's full path with its extension swapped, so NAME.x becomes NAME.mif; null when
        // no mesh is loaded.
        return mesh == null ? null : Path.ChangeExtension(mesh->resources->fileSystem->GetFullPath(mesh->GetName()), ".mif");
    }

    internal static unsafe void LoadMif(Viewer.ViewerBackend* backend)
    {
        MIFManager* self = GetMifManager(backend);
        // The entity is read from +56 of the backend.
        ViewerEntity* entity = *(ViewerEntity**)((byte*)backend + 56);
        SetEntity(self, (Entity*)entity);
        SetPose(self, GetSkeletalPose(backend));
        // The manager is pointed at the new entity and pose, then emptied: bodies, joints, editor
        // attach points and selection.
        ClearAll(self);
        ClearEditorAttachPoints((EditorAttachPointVector*)((uint)self + 84));
        SetSelectedAttachPoint(self, -1);
        MeshFile mesh = GetMeshFile(self);
        if (mesh != null)
            FfdLattice.Reset((IntPtr)entity, mesh.BoundsMin, mesh.BoundsMax);
        string path = GetMifPath(backend);
        // Only this fallback refreshes here; once LoadMifFile gets past reading the file, its own
        // finally block does the refresh.
        if (path == null || !File.Exists(path) || !LoadMifFile(backend, path, true))
            RefreshRagdoll(backend);
    }

    // ---- the MIF file ----
    //   attach NAME BONE "RECORD" OPTION x y z  r0 .. r8     (OPTION = chosen option index, -1 none)
    //   body BONE PARENT SHAPE ex ey ez COLLIDES MASS FRICTION RESTITUTION POSADJ FALLSOUND x y z [FUSEDBONE ...]
    //   joint PARENTBODY CHILDBODY x y z SWING TWIST BREAKFORCE
    // Names are quoted when they hold spaces; '#' starts a comment.

    static string Quote(string s)
    {
        // Empty words, and words holding a space, tab, '#' or '"', are quoted; inner '"' becomes
        // '\'' because the reader has no escape. Empty text saves as "" so the word is not lost.
        return s.Length == 0 || s.IndexOfAny(new char[] { ' ', '\t', '#', '"' }) >= 0 ? "\"" + s.Replace("\"", "'") + "\"" : s;
    }

    static string FormatFloat(float f)
    {
        // The "R" format in the invariant culture lets ParseFloat read back the same float.
        return f.ToString("R", CultureInfo.InvariantCulture);
    }

    internal static List<string[]> ReadMifLines(string path)
    {
        List<string[]> lines = new List<string[]>();
        foreach (string line in File.ReadAllLines(path))
        {
            List<string> words = new List<string>();
            // Each match is a quoted run (contents in group 1), a comment (group 2) or a run of
            // non-space characters. '#' begins a comment only at the start of a word, so abc#def
            // stays one word.
            foreach (Match word in Regex.Matches(line, "\"([^\"]*)\"|(#.*)|(\\S+)"))
            {
                if (word.Groups[2].Success)
                    break;
                words.Add(word.Groups[1].Success ? word.Groups[1].Value : word.Value);
            }
            // Blank and comment-only lines are dropped, so every kept line has a w[0].
            if (words.Count > 0)
                lines.Add(words.ToArray());
        }
        return lines;
    }

    static float ParseFloat(string s)
    {
        // Bad text throws FormatException, which LoadMifFile catches.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    internal static unsafe void SaveMifFile(MIFManager* self, string path, bool attachPoints)
    {
        StringBuilder text = new StringBuilder();
        // With attachPoints false, no attach lines are written.
        for (int i = 0; attachPoints && i < GetAttachPointCount(self); i++)
        {
            byte* point = (byte*)GetAttachPoint(self, (uint)i);
            int bone = *(int*)(point + 48), option = -1;
            // The last flagged option wins; with none flagged, -1 is written.
            for (int o = 0; o < GetAttachPointEntryCount(self, i); o++)
                if (*(int*)(*(byte**)(point + 104) + o * 28 + 24) != 0)
                    option = o;
            // An out-of-range bone is written as "-", which reads back as -1 unless a bone has
            // that name.
            text.Append("attach " + Quote(ReadString((StdString*)(point + 56))) + " " + Quote(bone >= 0 && bone < GetBoneCount(self) ? GetMeshFile(self).Bones[bone].Name : "-")
                + " " + Quote(ReadString((StdString*)(point + 80))) + " " + option);
            // k % 12 writes floats 9, 10, 11 and then 0..8, matching the "x y z r0 .. r8" order.
            for (int k = 9; k < 21; k++)
                text.Append(" " + FormatFloat(((float*)point)[k % 12]));
            text.AppendLine();
        }
        for (uint i = 0; i < GetRigidBodyCount(self); i++)
        {
            byte* body = (byte*)GetRigidBody(self, i);
            // The field order follows the body line above: name at +0, parent at +28, shape at
            // +104, then extents, the collide flag byte, four floats, the fall-sound flag byte,
            // the position at +44 and the fused bones held as 76-byte entries.
            text.Append("body " + Quote(ReadString((StdString*)body)) + " " + *(int*)(body + 28) + " " + *(int*)(body + 104));
            foreach (int offset in new int[] { 108, 112, 116 })
                text.Append(" " + FormatFloat(*(float*)(body + offset)));
            text.Append(" " + body[120] + " " + FormatFloat(*(float*)(body + 124)) + " " + FormatFloat(*(float*)(body + 128)) + " " + FormatFloat(*(float*)(body + 132))
                + " " + FormatFloat(*(float*)(body + 136)) + " " + body[200] + " " + FormatFloat(*(float*)(body + 44)) + " " + FormatFloat(*(float*)(body + 48)) + " " + FormatFloat(*(float*)(body + 52)));
            for (byte* fused = *(byte**)(body + 32); fused != *(byte**)(body + 36); fused += 76)
                text.Append(" " + Quote(ReadString((StdString*)fused)));
            text.AppendLine();
        }
        for (uint i = 0; i < GetJointCount(self); i++)
        {
            byte* joint = (byte*)GetJoint(self, i);
            // Two body indices, then six floats from +8 to +28; the rest of the 52-byte joint is
            // not saved.
            text.Append("joint " + *(int*)joint + " " + *(int*)(joint + 4));
            for (int offset = 8; offset < 32; offset += 4)
                text.Append(" " + FormatFloat(*(float*)(joint + offset)));
            text.AppendLine();
        }
        File.WriteAllText(path, text.ToString());
    }

    // Reads a MIF (or physics data) file; false when it can't be read. Physics data replaces the bodies and
    // joints; attach points are replaced only when the file is read with attachPoints.
    internal static unsafe bool LoadMifFile(Viewer.ViewerBackend* backend, string path, bool attachPoints)
    {
        MIFManager* self = GetMifManager(backend);
        List<string[]> lines;
        try
        {
            // Only IOException turns into false here, before anything has changed; other
            // exceptions from reading propagate.
            lines = ReadMifLines(path);
        }
        catch (IOException)
        {
            return false;
        }
        try
        {
            // Before anything is cleared, the bodies' and joints' numbers are read and their body indices checked against
            // the file's bodies: a file refused for them changes nothing.
            int count = lines.FindAll(w => w[0] == "body" && w.Length >= 16).Count;
            foreach (string[] w in lines)
            {
                bool body = w[0] == "body" && w.Length >= 16;
                if (!body && (w[0] != "joint" || w.Length < 9))
                    continue;
                // Body words 4..15 are parsed except 7 and 12, the flags compared with "0"; joint
                // words 3..8 likewise. The results are thrown away, as parsing here only raises
                // errors early.
                for (int k = body ? 4 : 3; k < (body ? 16 : 9); k++)
                    if (!body || k != 7 && k != 12)
                        ParseFloat(w[k]);
                // For a body, b is the parent and must lie in -1..count-1 while a (the shape) must
                // only parse; for a joint, both indices must lie in 0..count-1. With 3 body lines,
                // parent 2 passes and a joint "0 3" is refused.
                int a = int.Parse(w[body ? 3 : 1], CultureInfo.InvariantCulture), b = int.Parse(w[2], CultureInfo.InvariantCulture);
                if (b < (body ? -1 : 0) || b >= count || !body && (a < 0 || a >= count))
                    throw new FormatException();
            }
            // Bodies and joints are replaced on every load that passes the check; attach points
            // only when attachPoints is set.
            ClearAll(self);
            if (attachPoints)
            {
                ClearEditorAttachPoints((EditorAttachPointVector*)((uint)self + 84));
                SetSelectedAttachPoint(self, -1);
            }
            foreach (string[] w in lines)
            {
                if (w[0] == "attach" && w.Length >= 17 && attachPoints)
                {
                    // NewAttachPoint appends a default, selected point; its name, bone, record,
                    // option and coords are then overwritten from words 1..16, which is why 17
                    // words are required.
                    NewAttachPoint(backend);
                    int index = GetAttachPointCount(self) - 1;
                    byte* point = (byte*)GetAttachPoint(self, (uint)index);
                    WriteString((StdString*)(point + 56), w[1]);
                    *(int*)(point + 48) = FindBone(self, w[2]);
                    // The record goes through a temporary stack string so SetAttachPointRecord can
                    // split it; the string is tidied straight after.
                    StdString record;
                    InitString(&record);
                    WriteString(&record, w[3]);
                    SetAttachPointRecord(self, index, &record);
                    TidyString(&record, true, 0u);
                    // The option is applied after the options exist; -1 clears the first-option
                    // default.
                    ChooseAttachPointOption(self, index, int.Parse(w[4], CultureInfo.InvariantCulture));
                    // Mirrors the save order: words 5..16 land in floats 9, 10, 11, 0..8.
                    for (int k = 9; k < 21; k++)
                        ((float*)point)[k % 12] = ParseFloat(w[k - 4]);
                }
                else if (w[0] == "body" && w.Length >= 16)
                {
                    // The 204-byte description is built on the stack; its bone is looked up from
                    // the name's part before any '+'.
                    byte* body = stackalloc byte[204];
                    InitRigidBody(body, w[1], FindBone(self, w[1].Split('+')[0]), int.Parse(w[2], CultureInfo.InvariantCulture));
                    *(int*)(body + 104) = int.Parse(w[3], CultureInfo.InvariantCulture);
                    *(float*)(body + 108) = ParseFloat(w[4]);
                    *(float*)(body + 112) = ParseFloat(w[5]);
                    *(float*)(body + 116) = ParseFloat(w[6]);
                    // Any flag word other than "0" counts as set.
                    body[120] = (byte)(w[7] != "0" ? 1 : 0);
                    *(float*)(body + 124) = ParseFloat(w[8]);
                    *(float*)(body + 128) = ParseFloat(w[9]);
                    *(float*)(body + 132) = ParseFloat(w[10]);
                    *(float*)(body + 136) = ParseFloat(w[11]);
                    body[200] = (byte)(w[12] != "0" ? 1 : 0);
                    *(Vec3*)(body + 44) = new Vec3(ParseFloat(w[13]), ParseFloat(w[14]), ParseFloat(w[15]));
                    // Each word after the sixteenth names a fused bone, looked up by name.
                    for (int k = 16; k < w.Length; k++)
                        AddFusedBone(body, w[k], FindBone(self, w[k]));
                    AddRigidBody(self, (RigidBodyDescription*)body);
                    // The stack description is destroyed after AddRigidBody, freeing its own data.
                    DestroyRigidBody((RigidBodyDescription*)body);
                }
                else if (w[0] == "joint" && w.Length >= 9)
                {
                    byte* joint = stackalloc byte[52];
                    // Zeroing first leaves the bytes past the six floats (32..51) at 0.
                    for (int k = 0; k < 52; k++)
                        joint[k] = 0;
                    *(int*)joint = int.Parse(w[1], CultureInfo.InvariantCulture);
                    *(int*)(joint + 4) = int.Parse(w[2], CultureInfo.InvariantCulture);
                    for (int k = 3; k < 9; k++)
                        *(float*)(joint + 8 + (k - 3) * 4) = ParseFloat(w[k]);
                    AddJoint(self, (JointDescription*)joint);
                }
            }
        }
        catch (Exception e) when (e is FormatException || e is OverflowException)
        {
            // Bad numbers and out-of-range indices from the check above land here as false.
            return false;
        }
        finally
        {
            // NewAttachPoint selected each point as it was read, so the selection is cleared
            // again; the ragdoll is refreshed even when the file was refused.
            if (attachPoints)
                SetSelectedAttachPoint(self, -1);
            RefreshRagdoll(backend);
        }
        return true;
    }
}
