/*
 * Works on native objects laid out with 4-byte pointers, reached only through raw byte offsets. A
 * ViewerBackend keeps its entity pointer at +56, its MIFManager at +60, its FFD manager at +688
 * and scalar view state at fixed offsets from +456 up to the simulation flags at +1888 and +1889;
 * the accessors read or write those slots or forward to entity and manager functions. Each vector
 * is three pointers, first at +0, last at +4 and end of storage at +8, and the tidy helpers
 * destroy the elements, free the whole capacity and null all three. A bit iterator pairs a word
 * pointer with a bit index from 0 to 31.
 */
using System;

using mem;
using std;
using System.Runtime.InteropServices;
using static std.Crt;
using static GAME.ViewerEngine;

// The ViewerBackend's view switches, camera, time and attach point accessors, the FFD manager, vector math, and the
// string, vector, bit vector and tree helpers they use.
internal partial class Module1
{
    /// <summary>
    /// Appends a copy of value. When value lies inside the vector's own elements, its index is
    /// taken before ReserveStrings may move the storage, and the copy is then made from the element
    /// at that index in the current buffer, never from the old address. Elements are 24 bytes, so a
    /// value 72 bytes past first has index 3.
    /// </summary>
    internal static unsafe void PushBackString(StringVector* vector, StdString* value)
    {
        StdString* last = *(StdString**)((byte*)vector + 4);
        // The test for first <= value < last decides whether value is one of the vector's own
        // elements.
        if (value < last && *(StdString**)vector <= value)
        {
            long index = ((byte*)value - *(byte**)vector) / 24;
            // Storage is full when last equals end of storage; only then is ReserveStrings asked
            // for one more slot.
            if (last == *(StdString**)((byte*)vector + 8))
            {
                ReserveStrings(vector, 1u);
            }
            StdString* slot = *(StdString**)((byte*)vector + 4);
            if (slot != null)
            {
                CopyConstructString(slot, (StdString*)(*(byte**)vector + index * 24));
            }
        }
        else
        {
            if (last == *(StdString**)((byte*)vector + 8))
            {
                ReserveStrings(vector, 1u);
            }
            // The copy is built in place at last, with the vector as its allocator; last then
            // moves up one 24-byte slot.
            ConstructString((StringAllocator*)vector, *(StdString**)((byte*)vector + 4), value);
        }
        *(byte**)((byte*)vector + 4) += 24;
    }

    /// <summary>
    /// Assigning a string to itself does nothing; otherwise the whole of source, from position 0
    /// with count uint.MaxValue, replaces the target's text.
    /// </summary>
    internal static unsafe StdString* AssignString(StdString* target, StdString* source)
    {
        if (target != source)
        {
            AssignSubstring(target, source, 0u, uint.MaxValue);
        }
        return target;
    }

    /// <summary>
    /// Destroys each 48-byte element from first to last, then frees the allocation, whose element
    /// count comes from end of storage rather than last so unused capacity is included. Nulling all
    /// three pointers leaves an empty vector, and with first null a tidy does nothing.
    /// </summary>
    internal static unsafe void TidyCreateEntities(CreateEntityVector* vector)
    {
        byte* first = *(byte**)vector;
        if (first != null)
        {
            byte* last = *(byte**)((byte*)vector + 4);
            for (byte* item = first; item != last; item += 48)
            {
                DestroyCreateEntity((GAME.CreateEntity*)item, 0u);
            }
            first = *(byte**)vector;
            Deallocate(first, (uint)((*(byte**)((byte*)vector + 8) - first) / 48), 48u);
            *(byte**)vector = null;
            *(byte**)((byte*)vector + 4) = null;
            *(byte**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// The same tidy for 120-byte elements: each element's AttachPoint starts 4 bytes in, after its
    /// flag byte, and only that part has a destructor to run.
    /// </summary>
    internal static unsafe void TidyEditorAttachPoints(EditorAttachPointVector* vector)
    {
        byte* first = *(byte**)vector;
        if (first != null)
        {
            byte* last = *(byte**)((byte*)vector + 4);
            for (byte* item = first; item != last; item += 120)
            {
                DestroyAttachPoint((GAME.AttachPoint*)(item + 4));
            }
            first = *(byte**)vector;
            Deallocate(first, (uint)((*(byte**)((byte*)vector + 8) - first) / 120), 120u);
            *(byte**)vector = null;
            *(byte**)((byte*)vector + 4) = null;
            *(byte**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Shrinks the vector by count elements from the end: the last count attach points are
    /// destroyed in place and last moves back count * 120 bytes, while the storage stays allocated.
    /// count must not exceed the element count; with 3 elements and count 1, only the third is
    /// destroyed and 2 remain.
    /// </summary>
    internal static unsafe void DestroyLastEditorAttachPoints(EditorAttachPointVector* vector, uint count)
    {
        byte* last = *(byte**)((byte*)vector + 4);
        byte* newLast = last - count * 120u;
        for (byte* item = newLast; item != last; item += 120)
        {
            DestroyAttachPoint((GAME.AttachPoint*)(item + 4));
        }
        *(byte**)((byte*)vector + 4) = newLast;
    }

    /// <summary>
    /// Pointer elements have nothing to destroy, so only the storage is freed; its element count is
    /// the byte span to end of storage shifted right by 2, one 4-byte pointer each.
    /// </summary>
    internal static unsafe void TidyPointerVector(PointerVector* vector)
    {
        byte* first = *(byte**)vector;
        if (first != null)
        {
            Deallocate(first, (uint)((*(byte**)((byte*)vector + 8) - first) >> 2), 4u);
            *(byte**)vector = null;
            *(byte**)((byte*)vector + 4) = null;
            *(byte**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Joint descriptions are freed with no per-element destruction, 52 bytes each.
    /// </summary>
    internal static unsafe void TidyJointDescriptions(JointDescriptionVector* vector)
    {
        byte* first = *(byte**)vector;
        if (first != null)
        {
            Deallocate(first, (uint)((*(byte**)((byte*)vector + 8) - first) / 52), 52u);
            *(byte**)vector = null;
            *(byte**)((byte*)vector + 4) = null;
            *(byte**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Rigid body descriptions, 204 bytes each, are each destroyed before the storage is freed.
    /// </summary>
    internal static unsafe void TidyRigidBodyDescriptions(RigidBodyDescriptionVector* vector)
    {
        byte* first = *(byte**)vector;
        if (first != null)
        {
            byte* last = *(byte**)((byte*)vector + 4);
            for (byte* item = first; item != last; item += 204)
            {
                DestroyRigidBody((GAME.RigidBodyDescription*)item);
            }
            first = *(byte**)vector;
            Deallocate(first, (uint)((*(byte**)((byte*)vector + 8) - first) / 204), 204u);
            *(byte**)vector = null;
            *(byte**)((byte*)vector + 4) = null;
            *(byte**)((byte*)vector + 8) = null;
        }
    }

    internal static unsafe void TrivialDestructorA(dq* value)
    {
    }

    internal static unsafe void TrivialDestructorB(dr* value)
    {
    }

    /// <summary>
    /// Frees the one 8-byte block the holder points to and nulls the pointer so the holder no
    /// longer refers to it.
    /// </summary>
    internal static unsafe void ReleaseSingleNode(SingleNodeHolder* holder)
    {
        Deallocate(*(void**)holder, 1u, 8u);
        *(void**)holder = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringEquals(StdString* left, StdString* right)
    {
        // True only when CompareStrings reports 0, that is, equal contents.
        return CompareStrings(left, right) == 0;
    }

    /// <summary>
    /// Copy-assigns first..last onto already constructed elements at dest, 120 bytes at a time:
    /// only the flag byte at +0 is copied directly, since bytes 1 to 3 hold no field, then the
    /// AttachPoint at +4 is assigned. Returns the end of the written range.
    /// </summary>
    internal static unsafe GAME.MIFManager.EditorAttachPoint* CopyEditorAttachPoints(GAME.MIFManager.EditorAttachPoint* first, GAME.MIFManager.EditorAttachPoint* last, GAME.MIFManager.EditorAttachPoint* dest)
    {
        byte* target = (byte*)dest;
        for (byte* source = (byte*)first; source != (byte*)last; source += 120, target += 120)
        {
            *target = *source;
            AssignAttachPoint((GAME.AttachPoint*)(target + 4), (GAME.AttachPoint*)(source + 4));
        }
        return (GAME.MIFManager.EditorAttachPoint*)target;
    }

    /// <summary>
    /// Move-assigns each 28-byte entry: the name string at +0 is moved and the chosen value at +24
    /// copied. Returns dest advanced by as many entries, so two entries give dest + 56 bytes.
    /// </summary>
    internal static unsafe GAME.AttachedEntity* MoveAttachedEntities(GAME.AttachedEntity* first, GAME.AttachedEntity* last, GAME.AttachedEntity* dest)
    {
        byte* target = (byte*)dest;
        for (byte* source = (byte*)first; source != (byte*)last; source += 28, target += 28)
        {
            MoveAssignString((StdString*)target, (StdString*)source);
            *(int*)(target + 24) = *(int*)(source + 24);
        }
        return (GAME.AttachedEntity*)target;
    }

    /// <summary>
    /// The same walk as MoveAttachedEntities, but the names are copied and the source entries keep
    /// theirs.
    /// </summary>
    internal static unsafe GAME.AttachedEntity* CopyAttachedEntities(GAME.AttachedEntity* first, GAME.AttachedEntity* last, GAME.AttachedEntity* dest)
    {
        byte* target = (byte*)dest;
        for (byte* source = (byte*)first; source != (byte*)last; source += 28, target += 28)
        {
            AssignString((StdString*)target, (StdString*)source);
            *(int*)(target + 24) = *(int*)(source + 24);
        }
        return (GAME.AttachedEntity*)target;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSeparatorPunctuation(GAME.Tokenizer* tokenizer, sbyte c)
    {
        // A character ends a token when it is punctuation other than '-', '.' and '_', so a name
        // such as bone_01.L stays one token while a comma splits one. The c > 0 test keeps bytes
        // above 127, which arrive negative, away from ispunct and counts them as token characters.
        return c > 0 && c != '-' && c != '.' && c != '_' && ispunct(c) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsDelimiter(GAME.Tokenizer* tokenizer, sbyte c)
    {
        // Whitespace means isspace or an explicit newline or carriage return, again only for
        // positive chars.
        bool whitespace = c > 0 && (isspace(c) != 0 || c == '\n' || c == '\r');
        return whitespace || IsSeparatorPunctuation(tokenizer, c);
    }

    /// <summary>
    /// Move-assigns: the target's own elements and storage are released first, then it takes the
    /// source's three pointers and the source is zeroed, so destroying the source later frees
    /// nothing the target now owns. A vector moved onto itself is left alone, since tidying first
    /// would lose its elements.
    /// </summary>
    internal static unsafe AttachedEntityVector* MoveAssignVector(AttachedEntityVector* target, AttachedEntityVector* source)
    {
        if (target != source)
        {
            TidyAttachedEntities(target);
            *(int*)target = *(int*)source;
            *(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
            *(int*)((byte*)target + 8) = *(int*)((byte*)source + 8);
            *(int*)source = 0;
            *(int*)((byte*)source + 4) = 0;
            *(int*)((byte*)source + 8) = 0;
        }
        return target;
    }

    /// <summary>
    /// Copies joint descriptions as raw bytes with memmove, which allows overlapping ranges; a
    /// joint description is plain ints and floats with nothing to construct. Returns dest plus the
    /// byte size, so 2 joints give dest + 104 bytes.
    /// </summary>
    internal static unsafe GAME.JointDescription* CopyJointDescriptions(GAME.JointDescription* first, GAME.JointDescription* last, GAME.JointDescription* dest)
    {
        uint size = (uint)((byte*)last - (byte*)first);
        memmove(dest, first, size);
        return (GAME.JointDescription*)((byte*)dest + size);
    }

    internal static unsafe GAME.JointDescription* UninitializedCopyJointDescriptions(GAME.JointDescription* first, GAME.JointDescription* last, GAME.JointDescription* dest, JointDescriptionAllocator* allocator)
    {
        // The two tag values carry no data; they only select which UninitializedCopyTagged
        // overload runs.
        _Any_tag anyTag = default(_Any_tag);
        _General_ptr_iterator_tag iteratorTag = default(_General_ptr_iterator_tag);
        return UninitializedCopyTagged(first, last, dest, allocator, iteratorTag, anyTag);
    }

    /// <summary>
    /// These iterators are a single element pointer: End copies last from +4 and Begin copies first
    /// from +0, for string, rigid body and attached entity vectors alike.
    /// </summary>
    internal static unsafe StringVectorConstIterator* End(StringVector* vector, StringVectorConstIterator* result)
    {
        *(int*)result = *(int*)((byte*)vector + 4);
        return result;
    }

    internal static unsafe StringVectorConstIterator* Begin(StringVector* vector, StringVectorConstIterator* result)
    {
        *(int*)result = *(int*)vector;
        return result;
    }

    internal static unsafe RigidBodyDescriptionConstIterator* End(RigidBodyDescriptionVector* vector, RigidBodyDescriptionConstIterator* result)
    {
        *(int*)result = *(int*)((byte*)vector + 4);
        return result;
    }

    internal static unsafe RigidBodyDescriptionConstIterator* Begin(RigidBodyDescriptionVector* vector, RigidBodyDescriptionConstIterator* result)
    {
        *(int*)result = *(int*)vector;
        return result;
    }

    internal static unsafe AttachedEntityConstIterator* End(AttachedEntityVector* vector, AttachedEntityConstIterator* result)
    {
        *(int*)result = *(int*)((byte*)vector + 4);
        return result;
    }

    internal static unsafe AttachedEntityConstIterator* Begin(AttachedEntityVector* vector, AttachedEntityConstIterator* result)
    {
        *(int*)result = *(int*)vector;
        return result;
    }

    /// <summary>
    /// Moves the pointers only, with memmove; the RigidBodyUndo objects they point to are neither
    /// copied nor freed.
    /// </summary>
    internal static unsafe GAME.MIFManager.RigidBodyUndo** CopyRigidBodyUndoPointers(GAME.MIFManager.RigidBodyUndo** first, GAME.MIFManager.RigidBodyUndo** last, GAME.MIFManager.RigidBodyUndo** dest)
    {
        uint size = (uint)((byte*)last - (byte*)first);
        memmove(dest, first, size);
        return (GAME.MIFManager.RigidBodyUndo**)((byte*)dest + size);
    }

    /// <summary>
    /// Unlike MoveAssignVector, the target's fields are overwritten without being tidied, so the
    /// target must not own storage yet; the source is zeroed and left empty.
    /// </summary>
    internal static unsafe AttachedEntityVector* MoveConstructVector(AttachedEntityVector* target, AttachedEntityVector* source)
    {
        *(int*)target = *(int*)source;
        *(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
        *(int*)((byte*)target + 8) = *(int*)((byte*)source + 8);
        *(int*)source = 0;
        *(int*)((byte*)source + 4) = 0;
        *(int*)((byte*)source + 8) = 0;
        return target;
    }

    /// <summary>
    /// Builds the eight corner gizmos in place, 148 bytes apart, which fills the manager's 1184
    /// bytes exactly (8 * 148).
    /// </summary>
    internal static unsafe Viewer.FFDManager* ConstructFfdManager(Viewer.FFDManager* manager)
    {
        byte* gizmo = (byte*)manager;
        for (int i = 0; i < 8; i++)
        {
            ConstructTransformGizmo((GAME.TransformGizmo*)gizmo);
            gizmo += 148;
        }
        return manager;
    }

    internal static unsafe void DestroyFfdManager(Viewer.FFDManager* manager)
    {
    }

    /// <summary>
    /// Every corner gizmo is drawn with the same canvas, camera and viewport.
    /// </summary>
    internal static unsafe void DrawFfdManager(Viewer.FFDManager* manager, GAME.GraphicsCanvas* canvas, GAME.Camera* camera, GAME.Viewport* viewport)
    {
        byte* gizmo = (byte*)manager;
        for (int i = 0; i < 8; i++)
        {
            DrawTransformGizmo((GAME.TransformGizmo*)gizmo, canvas, camera, viewport);
            gizmo += 148;
        }
    }

    /// <summary>
    /// Copies each gizmo's position into the lattice corner with the same index, 0 to 7; the Vec3
    /// read is the fourth of the gizmo's Coords, 36 bytes in. The lattice is looked up again for
    /// every corner.
    /// </summary>
    internal static unsafe void ApplyFfdControlPoints(Viewer.FFDManager* manager, GAME.ViewerEntity* entity)
    {
        byte* gizmo = (byte*)manager;
        for (int index = 0; index < 8; index++)
        {
            SetLatticeCorner(GetEntityLattice(entity), index, (GAME.Vec3*)((byte*)GetTransformGizmoCoords((GAME.TransformGizmo*)gizmo) + 36));
            gizmo += 148;
        }
    }

    /// <summary>
    /// Every gizmo receives the button event, whatever the others do with it, and the return value
    /// is true in every case.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HandleFfdMouseButton(Viewer.FFDManager* manager, GAME.Camera* camera, GAME.Viewport* viewport, int button, int state, GAME.Vec2* position)
    {
        byte* gizmo = (byte*)manager;
        for (int i = 0; i < 8; i++)
        {
            HandleTransformGizmoMouseButton((GAME.TransformGizmo*)gizmo, camera, viewport, button, state, position);
            gizmo += 148;
        }
        return true;
    }

    /// <summary>
    /// Mouse moves go to all eight gizmos in the same way, again returning true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HandleFfdMouseMove(Viewer.FFDManager* manager, GAME.Camera* camera, GAME.Viewport* viewport, GAME.Vec2* position)
    {
        byte* gizmo = (byte*)manager;
        for (int i = 0; i < 8; i++)
        {
            HandleTransformGizmoMouseMove((GAME.TransformGizmo*)gizmo, camera, viewport, position);
            gizmo += 148;
        }
        return true;
    }

    /// <summary>
    /// 32-bit FNV-1a: start from the offset basis 2166136261, then for each byte XOR it in and
    /// multiply by 16777619 with uint wraparound. A count of 0 returns the basis unchanged.
    /// </summary>
    internal static unsafe uint HashBytes(byte* first, uint count)
    {
        uint hash = 2166136261u;
        for (uint i = 0u; i < count; i++)
        {
            hash = (first[i] ^ hash) * 16777619u;
        }
        return hash;
    }

    /// <summary>
    /// Wraps x into [min, max) by whole multiples of max - min. With min 0 and max 10, x = -3 gives
    /// floor(13 / 10) = 1 and 10 - 3 = 7, and x = 23 gives 23 - 2 * 10 = 3. The second test is not
    /// an else: x = -10 first becomes 10 and only the second step brings it to 0.
    /// </summary>
    internal static float WrapRange(float x, float min, float max)
    {
        float range = max - min;
        if (x < min)
        {
            x = (float)Math.Floor((max - x) / range) * range + x;
        }
        if (x >= max)
        {
            x = x - (float)Math.Floor((x - min) / range) * range;
        }
        return x;
    }

    /// <summary>
    /// Each component is read just before it is written, so result may be v itself.
    /// </summary>
    internal static unsafe GAME.Vec3* ScaleVec3(GAME.Vec3* result, float x, GAME.Vec3* v)
    {
        *(float*)result = *(float*)v * x;
        *(float*)((byte*)result + 4) = *(float*)((byte*)v + 4) * x;
        *(float*)((byte*)result + 8) = *(float*)((byte*)v + 8) * x;
        return result;
    }

    /// <summary>
    /// Dot product of the floats at 0, 4 and 8; (1, 2, 3) and (4, 5, 6) give 10 + 4 + 18 = 32.
    /// </summary>
    internal static unsafe float DotVec3(GAME.Vec3* v, GAME.Vec3* w)
    {
        return *(float*)((byte*)v + 4) * *(float*)((byte*)w + 4)
            + *(float*)v * *(float*)w
            + *(float*)((byte*)v + 8) * *(float*)((byte*)w + 8);
    }

    /// <summary>
    /// Reads four Vec3s in order into offsets 0, 12, 24 and 36, the 48 bytes of a Coords.
    /// </summary>
    internal static unsafe void ReadCoords(GAME.BinaryReader* reader, GAME.Coords* value)
    {
        ReadVec3(reader, (GAME.Vec3*)value);
        ReadVec3(reader, (GAME.Vec3*)((byte*)value + 12));
        ReadVec3(reader, (GAME.Vec3*)((byte*)value + 24));
        ReadVec3(reader, (GAME.Vec3*)((byte*)value + 36));
    }

    /// <summary>
    /// Resets every field it writes to zero, except the byte at +4 set to 1 and the float at +80
    /// set to 1f, with an identity Coords in the 48 bytes from +12 to +60.
    /// </summary>
    internal static unsafe GAME.PhysicsRigidBody2.CreateParams* InitRigidBodyCreateParams(GAME.PhysicsRigidBody2.CreateParams* createParams)
    {
        byte* p = (byte*)createParams;
        *(int*)p = 0;
        *(sbyte*)(p + 4) = 1;
        *(int*)(p + 8) = 0;
        SetIdentity((GAME.Coords*)(p + 12));
        *(float*)(p + 60) = 0f;
        *(float*)(p + 64) = 0f;
        *(float*)(p + 68) = 0f;
        *(int*)(p + 72) = 0;
        *(float*)(p + 76) = 0f;
        *(float*)(p + 80) = 1f;
        *(float*)(p + 84) = 0f;
        *(short*)(p + 88) = 0;
        *(short*)(p + 90) = 0;
        *(float*)(p + 92) = 0f;
        *(float*)(p + 96) = 0f;
        *(float*)(p + 100) = 0f;
        *(float*)(p + 104) = 0f;
        *(float*)(p + 108) = 0f;
        *(sbyte*)(p + 112) = 0;
        *(int*)(p + 116) = 0;
        *(int*)(p + 120) = 0;
        return createParams;
    }

    /// <summary>
    /// The view switches are single bytes of the backend: 460 here and 480 to 485 in the setters
    /// below; writing one has no other effect.
    /// </summary>
    internal static unsafe void SetViewMesh(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool viewMesh)
    {
        *(bool*)((byte*)backend + 460) = viewMesh;
    }

    /// <summary>
    /// Turning FFD on first places the gizmos on the entity, then enables the lattice, then records
    /// the flag at +484; turning it off leaves the gizmos where they are.
    /// </summary>
    internal static unsafe void SetFfdMode(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool ffdMode)
    {
        GAME.ViewerEntity* entity = *(GAME.ViewerEntity**)((byte*)backend + 56);
        if (ffdMode)
        {
            PlaceFfdGizmos((Viewer.FFDManager*)((byte*)backend + 688), entity);
        }
        SetEntityFfd(entity, ffdMode);
        *(bool*)((byte*)backend + 484) = ffdMode;
    }

    internal static unsafe void SetViewHitBoxes(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool viewHitBoxes)
    {
        *(bool*)((byte*)backend + 480) = viewHitBoxes;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRigidBodyEnabled(Viewer.ViewerBackend* backend, int i)
    {
        // Reads bit i of the bit vector at +464; IsSecondaryMaskBitSet reads the one at +488 the
        // same way.
        return BitVectorAt((BitVector*)((byte*)backend + 464), (uint)i);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSecondaryMaskBitSet(Viewer.ViewerBackend* backend, int i)
    {
        return BitVectorAt((BitVector*)((byte*)backend + 488), (uint)i);
    }

    internal static unsafe void SetViewAnimation(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool viewAnimation)
    {
        // The animation switch is not kept in the backend; it goes straight to the entity.
        SetEntityAnimate(*(GAME.ViewerEntity**)((byte*)backend + 56), viewAnimation);
    }

    internal static unsafe void SetViewAttachments(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool viewAttachments)
    {
        *(bool*)((byte*)backend + 481) = viewAttachments;
    }

    internal static unsafe void SetViewJoints(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool state)
    {
        *(bool*)((byte*)backend + 482) = state;
    }

    /// <summary>
    /// The count returned is the mesh's bone count, or 0 when the entity has no mesh.
    /// </summary>
    internal static unsafe int GetMeshElementCount(Viewer.ViewerBackend* backend)
    {
        GAME.GraphicsMesh* mesh = GetEntityMesh(*(GAME.ViewerEntity**)((byte*)backend + 56));
        if (mesh != null)
        {
            return (int)GetMeshBoneCount(mesh);
        }
        return 0;
    }

    /// <summary>
    /// The attach point accessors below all work on the MIFManager embedded at +60.
    /// </summary>
    internal static unsafe int GetAttachPointCount(Viewer.ViewerBackend* backend)
    {
        return GetAttachPointCount((GAME.MIFManager*)((byte*)backend + 60));
    }

    internal static unsafe GAME.AttachPoint* GetAttachPoint(Viewer.ViewerBackend* backend, uint i)
    {
        return GetAttachPoint((GAME.MIFManager*)((byte*)backend + 60), i);
    }

    internal static unsafe void SelectAttachPoint(Viewer.ViewerBackend* backend, int i)
    {
        SetSelectedAttachPoint((GAME.MIFManager*)((byte*)backend + 60), i);
    }

    /// <summary>
    /// Null when no attach point is selected (index -1); otherwise the selected point.
    /// </summary>
    internal static unsafe GAME.AttachPoint* GetSelectedAttachPoint(Viewer.ViewerBackend* backend)
    {
        GAME.MIFManager* manager = (GAME.MIFManager*)((byte*)backend + 60);
        int selected = GetSelectedAttachPoint(manager);
        if (selected == -1)
        {
            return null;
        }
        return GetAttachPoint(manager, (uint)selected);
    }

    /// <summary>
    /// The selected index goes on as read, -1 included, so what renaming with nothing selected does
    /// is left to RenameAttachPoint; the other Selected setters and getters below pass it the same
    /// way.
    /// </summary>
    internal static unsafe void RenameSelectedAttachPoint(Viewer.ViewerBackend* backend, sbyte* newName)
    {
        GAME.MIFManager* manager = (GAME.MIFManager*)((byte*)backend + 60);
        int selected = GetSelectedAttachPoint(manager);
        RenameAttachPoint(manager, selected, newName);
    }

    internal static unsafe void SetSelectedAttachPointBone(Viewer.ViewerBackend* backend, sbyte* newBone)
    {
        GAME.MIFManager* manager = (GAME.MIFManager*)((byte*)backend + 60);
        int selected = GetSelectedAttachPoint(manager);
        SetAttachPointBone(manager, selected, newBone);
    }

    internal static unsafe void SetSelectedAttachPointRecord(Viewer.ViewerBackend* backend, StdString* recordName)
    {
        GAME.MIFManager* manager = (GAME.MIFManager*)((byte*)backend + 60);
        int selected = GetSelectedAttachPoint(manager);
        SetAttachPointRecord(manager, selected, recordName);
    }

    internal static unsafe void RefreshAttachPoints(Viewer.ViewerBackend* backend)
    {
        RefreshGizmo((GAME.MIFManager*)((byte*)backend + 60));
    }

    internal static unsafe void SetSelectedAttachPointOption(Viewer.ViewerBackend* backend, int i)
    {
        GAME.MIFManager* manager = (GAME.MIFManager*)((byte*)backend + 60);
        int selected = GetSelectedAttachPoint(manager);
        ChooseAttachPointOption(manager, selected, i);
    }

    internal static unsafe int GetSelectedAttachPointOptionCount(Viewer.ViewerBackend* backend)
    {
        GAME.MIFManager* manager = (GAME.MIFManager*)((byte*)backend + 60);
        int selected = GetSelectedAttachPoint(manager);
        return GetAttachPointEntryCount(manager, selected);
    }

    internal static unsafe StdString* GetSelectedAttachPointOption(Viewer.ViewerBackend* backend, int i)
    {
        GAME.MIFManager* manager = (GAME.MIFManager*)((byte*)backend + 60);
        int selected = GetSelectedAttachPoint(manager);
        return GetAttachPointOption(manager, selected, i);
    }

    /// <summary>
    /// Returns a pointer to the string inside the backend, not a copy.
    /// </summary>
    internal static unsafe StdString* GetCurrentName(Viewer.ViewerBackend* backend)
    {
        return (StdString*)((byte*)backend + 12);
    }

    internal static unsafe mem.StringVectorHolder* GetHandle(Viewer.ViewerBackend* backend)
    {
        return (mem.StringVectorHolder*)((byte*)backend + 36);
    }

    internal static unsafe void SetGizmoMode(Viewer.ViewerBackend* backend, GAME.TransformGizmo.Mode mode)
    {
        SetGizmoMode((GAME.MIFManager*)((byte*)backend + 60), mode);
    }

    internal static unsafe GAME.MIFManager* GetMifManager(Viewer.ViewerBackend* backend)
    {
        return (GAME.MIFManager*)((byte*)backend + 60);
    }

    internal static unsafe void SetLockRootBone(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        SetEntityLockRootBone(*(GAME.ViewerEntity**)((byte*)backend + 56), value);
    }

    /// <summary>
    /// Stores the flag, rewinds the entity to time 0 and, only when a mesh is loaded, starts or
    /// stops the simulation. Starting passes the joint breaking byte at +1889, so that flag is
    /// taken as it stands at start.
    /// </summary>
    internal static unsafe void SetSimulationEnabled(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool state)
    {
        *(bool*)((byte*)backend + 1888) = state;
        GAME.ViewerEntity* entity = *(GAME.ViewerEntity**)((byte*)backend + 56);
        SetEntityTime(entity, 0);
        if (GetEntityMesh(entity) != null)
        {
            if (state)
            {
                StartSimulation(entity, *((byte*)backend + 1889) != 0);
            }
            else
            {
                StopSimulation(entity);
            }
        }
    }

    /// <summary>
    /// StartSimulation receives the flag as an argument, so a running simulation is stopped and
    /// started again, which also rewinds time to 0, for the new value to apply.
    /// </summary>
    internal static unsafe void SetJointBreaking(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool state)
    {
        *(bool*)((byte*)backend + 1889) = state;
        if (*((byte*)backend + 1888) != 0)
        {
            SetSimulationEnabled(backend, false);
            SetSimulationEnabled(backend, true);
        }
    }

    /// <summary>
    /// Yaw is stored unclamped and the orbit camera is rebuilt from the stored values.
    /// </summary>
    internal static unsafe void SetCameraYaw(Viewer.ViewerBackend* backend, float cameraYaw)
    {
        *(float*)((byte*)backend + 520) = cameraYaw;
        UpdateCameraOrbit(backend);
    }

    /// <summary>
    /// Clamps pitch to between -limit and limit, where limit is PitchMargin short of pi/2, so the
    /// stored pitch stays short of straight up or down; any value beyond the limit is stored as the
    /// limit itself.
    /// </summary>
    internal static unsafe void SetCameraPitch(Viewer.ViewerBackend* backend, float cameraPitch)
    {
        float limit = (float)(Math.PI * 0.5 - PitchMargin);
        float pitch = cameraPitch > -limit ? cameraPitch : -limit;
        *(float*)((byte*)backend + 524) = pitch < limit ? pitch : limit;
        UpdateCameraOrbit(backend);
    }

    /// <summary>
    /// Clamps distance to [0.1, 50]: 0.05 becomes 0.1 and 80 becomes 50.
    /// </summary>
    internal static unsafe void SetCameraDistance(Viewer.ViewerBackend* backend, float cameraDistance)
    {
        float distance = cameraDistance > 0.1f ? cameraDistance : 0.1f;
        *(float*)((byte*)backend + 528) = distance < 50f ? distance : 50f;
        UpdateCameraOrbit(backend);
    }

    /// <summary>
    /// The clip length in milliseconds is (frames - 1) * 1000 / fps, rounded to the nearest whole,
    /// and time is wrapped into [0, length + 1). With 31 frames at 30 fps the length is 1000, so
    /// 1500 becomes 499 and -1 becomes 1000. Without an animation the time is 0.
    /// </summary>
    internal static unsafe void SetTime(Viewer.ViewerBackend* backend, int time)
    {
        GAME.GraphicsAnim* animation = GetEntityAnimation(*(GAME.ViewerEntity**)((byte*)backend + 56));
        if (animation != null)
        {
            double duration = (float)(GetAnimationFrameCount(animation) - 1u) * 1000d;
            float length = (float)Math.Floor((float)(duration / (float)GetAnimationFps(animation)) + 0.5f);
            *(int*)((byte*)backend + 456) = (int)WrapRange(time, 0f, length + 1f);
        }
        else
        {
            *(int*)((byte*)backend + 456) = 0;
        }
    }

    internal static unsafe void SetWireframe(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool wireframe)
    {
        *(bool*)((byte*)backend + 485) = wireframe;
    }

    internal static unsafe void SetViewGroundPlane(Viewer.ViewerBackend* backend, [MarshalAs(UnmanagedType.U1)] bool enable)
    {
        *(bool*)((byte*)backend + 483) = enable;
    }

    internal static unsafe int GetTime(Viewer.ViewerBackend* backend)
    {
        return *(int*)((byte*)backend + 456);
    }

    internal static unsafe float GetCameraYaw(Viewer.ViewerBackend* backend)
    {
        return *(float*)((byte*)backend + 520);
    }

    internal static unsafe float GetCameraPitch(Viewer.ViewerBackend* backend)
    {
        return *(float*)((byte*)backend + 524);
    }

    internal static unsafe float GetCameraDistance(Viewer.ViewerBackend* backend)
    {
        return *(float*)((byte*)backend + 528);
    }

    /// <summary>
    /// Returns the camera embedded at +532, not a copy.
    /// </summary>
    internal static unsafe GAME.Camera* GetCamera(Viewer.ViewerBackend* backend)
    {
        return (GAME.Camera*)((byte*)backend + 532);
    }

    /// <summary>
    /// Unlike the camera, the region is held by pointer at +52, and that pointer is returned.
    /// </summary>
    internal static unsafe GAME.Region* GetRegion(Viewer.ViewerBackend* backend)
    {
        return *(GAME.Region**)((byte*)backend + 52);
    }

    /// <summary>
    /// Copies the four floats from +504 to +516 into result in order.
    /// </summary>
    internal static unsafe GAME.Color* GetClearColor(Viewer.ViewerBackend* backend, GAME.Color* result)
    {
        *(float*)result = *(float*)((byte*)backend + 504);
        *(float*)((byte*)result + 4) = *(float*)((byte*)backend + 508);
        *(float*)((byte*)result + 8) = *(float*)((byte*)backend + 512);
        *(float*)((byte*)result + 12) = *(float*)((byte*)backend + 516);
        return result;
    }

    internal static unsafe GAME.GraphicsMesh* GetMesh(Viewer.ViewerBackend* backend)
    {
        return GetEntityMesh(*(GAME.ViewerEntity**)((byte*)backend + 56));
    }

    internal static unsafe GAME.GraphicsAnim* GetAnimation(Viewer.ViewerBackend* backend)
    {
        return GetEntityAnimation(*(GAME.ViewerEntity**)((byte*)backend + 56));
    }

    internal static unsafe void UpdateMifManager(Viewer.ViewerBackend* backend)
    {
        UpdateSimulationAndGizmo((GAME.MIFManager*)((byte*)backend + 60));
    }

    internal static unsafe void DestroyVector48Holder(mem.Vector48Holder* value)
    {
        Tidy48ByteVector((Vector48*)value);
    }

    /// <summary>
    /// Only the descriptor at +4 of the entry has a destructor to run.
    /// </summary>
    internal static unsafe void DestroySoundEntry(SoundEntry* entry)
    {
        DestroySoundDescriptor((GAME.SoundDescriptor*)((byte*)entry + 4));
    }

    internal static unsafe GAME.SkeletalPose* GetSkeletalPose(Viewer.ViewerBackend* backend)
    {
        return GetEntityPose(*(GAME.ViewerEntity**)((byte*)backend + 56));
    }

    /// <summary>
    /// Stores j at +684 without a range check.
    /// </summary>
    internal static unsafe void SetSelectedJoint(Viewer.ViewerBackend* backend, uint j)
    {
        *(uint*)((byte*)backend + 684) = j;
    }

    /// <summary>
    /// A tree's end is its head node, the pointer at +0, for both iterator kinds.
    /// </summary>
    internal static unsafe SoundTreeIterator* End(SoundTree* tree, SoundTreeIterator* result)
    {
        *(int*)result = *(int*)tree;
        return result;
    }

    internal static unsafe SoundTreeConstIterator* End(SoundTree* tree, SoundTreeConstIterator* result)
    {
        *(int*)result = *(int*)tree;
        return result;
    }

    /// <summary>
    /// Head and size are cleared before NewTreeHeadNode is called with the tree, then the new head
    /// is stored; an empty tree is a head node and size 0.
    /// </summary>
    internal static unsafe SoundTreeHolder* ConstructTree(SoundTreeHolder* tree)
    {
        *(void**)tree = null;
        *(int*)((byte*)tree + 4) = 0;
        *(void**)tree = NewTreeHeadNode((SoundTreeValue*)tree);
        return tree;
    }

    internal static unsafe void DestroyBitVector(BitVector* bits)
    {
        TidyBitVectorWords((BitVectorWords*)bits);
    }

    /// <summary>
    /// Counts characters up to the terminating zero, then assigns exactly that many; an empty C
    /// string assigns length 0.
    /// </summary>
    internal static unsafe StdString* AssignCString(StdString* text, sbyte* source)
    {
        sbyte* end = source;
        while (*end != 0)
        {
            end++;
        }
        return AssignChars(text, source, (uint)(end - source));
    }

    /// <summary>
    /// Frees the 104-byte node the pointer at +0 refers to; the pointer itself is left as is.
    /// </summary>
    internal static unsafe void FreeTreeHead(SoundTreeValue* tree)
    {
        Deallocate(*(void**)tree, 1u, 104u);
    }

    /// <summary>
    /// Frees a subtree by recursing into the child at +8 and looping along the child at +0, so the
    /// recursion follows only one side. A node whose byte at +13 is nonzero ends the walk and is
    /// not freed; each freed node first has its descriptor at +20 destroyed, then its 104 bytes
    /// released.
    /// </summary>
    internal static unsafe void EraseSubtree(SoundTree* tree, SoundTreeNode* node)
    {
        while (*((sbyte*)node + 13) == 0)
        {
            EraseSubtree(tree, *(SoundTreeNode**)((byte*)node + 8));
            // The next node is read before this one is freed.
            SoundTreeNode* next = *(SoundTreeNode**)node;
            DestroySoundDescriptor((GAME.SoundDescriptor*)((byte*)node + 20));
            Deallocate(node, 1u, 104u);
            node = next;
        }
    }

    /// <summary>
    /// Frees a vector of 48-byte elements without destroying them, then nulls its three pointers.
    /// </summary>
    internal static unsafe void Tidy48ByteVector(Vector48* vector)
    {
        byte* first = *(byte**)vector;
        if (first != null)
        {
            Deallocate(first, (uint)((*(byte**)((byte*)vector + 8) - first) / 48), 48u);
            *(byte**)vector = null;
            *(byte**)((byte*)vector + 4) = null;
            *(byte**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Starts at word 0, bit 0 and advances by the bit count stored at +12; with 0 bits End equals
    /// Begin.
    /// </summary>
    internal static unsafe BitConstIterator* End(BitVector* bits, BitConstIterator* result)
    {
        Begin(bits, result);
        uint size = *(uint*)((byte*)bits + 12);
        if (size > 0u)
        {
            AdvanceBitIterator((BitIterator*)result, (int)size);
        }
        return result;
    }

    /// <summary>
    /// A bit iterator is a word pointer at +0 and a bit index from 0 to 31 at +4.
    /// </summary>
    internal static unsafe BitIterator* Begin(BitVector* bits, BitIterator* result)
    {
        *(int*)result = *(int*)bits;
        *(int*)((byte*)result + 4) = 0;
        return result;
    }

    internal static unsafe BitConstIterator* Begin(BitVector* bits, BitConstIterator* result)
    {
        *(int*)result = *(int*)bits;
        *(int*)((byte*)result + 4) = 0;
        return result;
    }

    internal static unsafe void DestroyBitStorage(BitVectorWords* storage)
    {
        TidyBitVectorWords(storage);
    }

    /// <summary>
    /// Moves by offset bits: the new position is offset plus the current bit, each whole 32-bit
    /// word steps the pointer by 4 bytes, and the bit index keeps the low 5 bits. From bit 30, +5
    /// gives position 35: one word on, bit 3.
    /// </summary>
    internal static unsafe BitIterator* AdvanceBitIterator(BitIterator* iterator, int offset)
    {
        int position = offset + *(int*)((byte*)iterator + 4);
        // When the position falls below 0, the word step is computed from -1 - position so the
        // shift sees a non-negative value. From bit 2, -5 gives position -3, which moves back 4
        // bytes to bit 29, and -40 gives -38, which moves back 8 bytes to bit 26.
        if (offset < 0 && *(uint*)((byte*)iterator + 4) < (uint)(-offset))
        {
            *(byte**)iterator += -4 - ((-1 - position) >> 5 << 2);
        }
        else
        {
            *(byte**)iterator += position >> 5 << 2;
        }
        *(int*)((byte*)iterator + 4) = position & 31;
        return iterator;
    }
}
