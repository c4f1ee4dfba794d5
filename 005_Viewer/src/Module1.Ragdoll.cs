/*
 * Builds and edits a ragdoll description held as raw byte layouts inside the MIF manager. Each
 * rigid body is 204 bytes: a name string at 0, bone at +24, parent body at +28, a vector of
 * 76-byte fused bones at +32, centre at +44 and half extents at +108. Each joint is 52 bytes,
 * naming a parent body and a child body. Default bodies come from the skeleton, and default joints
 * link each body to its parent. Removal and fusion renumber parents and joints so body indices
 * stay dense. After any change, RefreshRagdoll must run to resize the per-body enabled bits and
 * hand the converted bodies and joints to the simulation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using GAME;
using std;
using static std.Crt;
using static GAME.ViewerEngine;

// The ragdoll half of the MIF manager: rigid bodies (one per bone by default), joints between a body and its
// parent's, fusion, the enabled bits and handing the ragdoll to the engine's physics (stubs/GAME/Physics.cs).
internal partial class Module1
{
    // A new body: name, bone and parent body; the rest at the defaults the editor starts from.
    internal static unsafe void InitRigidBody(byte* body, string name, int bone, int parent)
    {
        // Zeroing all 204 bytes first gives every field not set below a zero value, including an
        // empty fused-bone vector at +32. The buffer is not freed first, so a reused buffer must
        // have been destroyed beforehand.
        for (int i = 0; i < 204; i++)
            body[i] = 0;
        InitString((StdString*)body);
        WriteString((StdString*)body, name);
        *(int*)(body + 24) = bone;
        *(int*)(body + 28) = parent;
        *(float*)(body + 108) = *(float*)(body + 112) = *(float*)(body + 116) = 0.1f;
        body[120] = 1;
        *(float*)(body + 124) = 1f;
        *(float*)(body + 128) = 0.5f;
        *(float*)(body + 132) = 0.2f;
    }

    /// <summary>
    /// Builds a temporary 76-byte fused bone on the stack with a name, a bone at +24 and identity
    /// coords at +28, and pushes it onto the body's vector at +32. The temporary's own string is
    /// tidied once the push is done.
    /// </summary>
    internal static unsafe void AddFusedBone(byte* body, string name, int bone)
    {
        byte* fused = stackalloc byte[76];
        InitString((StdString*)fused);
        WriteString((StdString*)fused, name);
        *(int*)(fused + 24) = bone;
        SetIdentity((Coords*)(fused + 28));
        PushBackFusedBone((FusedBoneVector*)(body + 32), (FusedBone*)fused);
        TidyString((StdString*)fused, true, 0u);
    }

    // RigidBodyDescription copy-construct and destroy; FusedBone copy-construct; joint push_back
    internal static unsafe void CopyConstructRigidBody(RigidBodyDescription* self, RigidBodyDescription* source)
    {
        // The raw 204-byte copy is only a starting point: the name and the fused-bone vector are
        // then rebuilt, because copied bytes would point at the source's storage.
        memmove(self, source, 204);
        CopyConstructString((StdString*)self, (StdString*)source);
        int* fused = (int*)((byte*)self + 32);
        // The copy's vector is reset to empty, then each 76-byte source entry is appended and
        // copy-constructed in turn.
        fused[0] = fused[1] = fused[2] = 0;
        for (byte* item = *(byte**)((byte*)source + 32); item != *(byte**)((byte*)source + 36); item += 76)
            CopyConstructFusedBone((FusedBone*)VectorAppend(fused, 76), (FusedBone*)item);
    }

    internal static unsafe void DestroyRigidBody(RigidBodyDescription* self)
    {
        // Only the name, each fused bone's name and the vector storage are owned. All other fields
        // are plain data.
        TidyString((StdString*)self, true, 0u);
        for (byte* item = *(byte**)((byte*)self + 32); item != *(byte**)((byte*)self + 36); item += 76)
            TidyString((StdString*)item, true, 0u);
        FreeVector((byte*)self + 32, 76);
    }

    internal static unsafe void CopyConstructFusedBone(FusedBone* self, FusedBone* source)
    {
        // Coords and bone are plain bytes, so only the name at offset 0 needs a real copy.
        memmove(self, source, 76);
        CopyConstructString((StdString*)self, (StdString*)source);
    }

    internal static unsafe void PushBackJoint(JointDescriptionVector* self, JointDescription* joint)
    {
        // A joint holds no owned storage, so a byte copy into the appended slot is enough.
        memmove(VectorAppend(self, 52), joint, 52);
    }

    internal static unsafe Vec3 GetBindPosition(MIFManager* self, int bone)
    {
        // An out-of-range bone such as -1 yields the zero vector.
        return bone >= 0 && bone < GetBoneCount(self) ? GetMeshFile(self).Bones[bone].Position : new Vec3();
    }

    // One body per bone of the skeleton, centred between the bone and its first child, parented as the bones are.
    internal static unsafe void BuildDefaultRigidBodies(MIFManager* self)
    {
        MeshFile mesh = GetMeshFile(self);
        int count = GetBoneCount(self);
        byte* body = stackalloc byte[204];
        for (int bone = 0; bone < count; bone++)
        {
            // `to` starts at `from`, so a bone with no child found gets zero length.
            Vec3 from = GetBindPosition(self, bone), to = from;
            // Only later bones are searched, and the first child found wins.
            for (int child = bone + 1; child < count; child++)
            {
                if (mesh.Bones[child].Parent == bone)
                {
                    to = GetBindPosition(self, child);
                    break;
                }
            }
            // The body's parent is the bone's parent bone index. It matches a body index only
            // because exactly one body is added per bone, in bone order.
            InitRigidBody(body, mesh.Bones[bone].Name, bone, mesh.Bones[bone].Parent);
            float dx = Math.Abs(to.x - from.x), dy = Math.Abs(to.y - from.y), dz = Math.Abs(to.z - from.z);
            // The radius is 20% of the bone length but at least 0.05. Example: a bone from (0,0,0)
            // to (0,1,0) gives radius 0.2, half extents (0.2, 0.7, 0.2) and centre (0, 0.5, 0). A
            // leaf bone gets 0.05 on every axis.
            float radius = Math.Max(0.05f, (float)Math.Sqrt(dx * dx + dy * dy + dz * dz) * 0.2f);
            *(float*)(body + 108) = dx / 2 + radius;
            *(float*)(body + 112) = dy / 2 + radius;
            *(float*)(body + 116) = dz / 2 + radius;
            *(Vec3*)(body + 44) = new Vec3((from.x + to.x) / 2, (from.y + to.y) / 2, (from.z + to.z) / 2);
            AddRigidBody(self, (RigidBodyDescription*)body);
            // The stack buffer is destroyed after each add so that the next InitRigidBody, which
            // zeroes without freeing, starts clean.
            DestroyRigidBody((RigidBodyDescription*)body);
        }
    }

    // A joint at the child's bone between every body and its parent body.
    internal static unsafe void BuildDefaultJoints(MIFManager* self)
    {
        *(int*)((uint)self + 268) = *(int*)((uint)self + 264);
        // The line above empties the joint vector by setting its end (+268) to its begin (+264).
        // Each joint is then built in this buffer.
        byte* joint = stackalloc byte[52];
        for (uint i = 0; i < GetRigidBodyCount(self); i++)
        {
            byte* body = (byte*)GetRigidBody(self, i);
            // Root bodies, whose parent is negative, get no joint.
            if (*(int*)(body + 28) < 0)
                continue;
            for (int k = 0; k < 52; k++)
                joint[k] = 0;
            *(int*)joint = *(int*)(body + 28);
            *(int*)(joint + 4) = (int)i;
            *(Vec3*)(joint + 8) = GetBindPosition(self, *(int*)(body + 24));
            *(float*)(joint + 20) = 45f;
            *(float*)(joint + 24) = 30f;
            *(float*)(joint + 28) = 5f;
            // A default joint is anchored at the child body's bone and stores 45, 30 and 5 at +20,
            // +24 and +28. RefreshRagdoll reads +28 as BreakForce.
            AddJoint(self, (JointDescription*)joint);
        }
    }

    // Removes a body; with leafOnly a body that has children stays and false comes back. Children go to the
    // removed body's parent, and so do its joints to them; its joint to its parent goes.
    internal static unsafe bool RemoveRigidBody(MIFManager* self, uint index, [MarshalAs(UnmanagedType.U1)] bool leafOnly)
    {
        // The parent is read before any renumbering touches it.
        int parent = *(int*)((byte*)GetRigidBody(self, index) + 28);
        // A separate first pass lets leafOnly refuse before anything has changed.
        for (uint i = 0; i < GetRigidBodyCount(self); i++)
            if (*(int*)((byte*)GetRigidBody(self, i) + 28) == (int)index && leafOnly)
                return false;
        // Children of the removed body take its parent, then indices above it drop by one.
        // Example: removing body 2 with parent 0 turns parent 2 into 0 and parent 4 into 3.
        for (uint i = 0; i < GetRigidBodyCount(self); i++)
        {
            int* bodyParent = (int*)((byte*)GetRigidBody(self, i) + 28);
            *bodyParent = *bodyParent == (int)index ? parent : *bodyParent;
            *bodyParent -= *bodyParent > (int)index ? 1 : 0;
        }
        // Walking from the last joint down means an erase never shifts a joint not yet visited.
        for (uint j = GetJointCount(self); j-- > 0;)
        {
            int* ends = (int*)GetJoint(self, j);
            ends[0] = ends[0] == (int)index ? parent : ends[0];
            // A joint goes if its child end is the removed body, or if its parent end is now
            // negative because the removed body was a root.
            if (ends[1] == (int)index || ends[0] < 0)
            {
                VectorErase((JointDescriptionVector*)((uint)self + 264), 52, j);
                continue;
            }
            ends[0] -= ends[0] > (int)index ? 1 : 0;
            ends[1] -= ends[1] > (int)index ? 1 : 0;
        }
        // The body's owned storage is freed before its slot is erased from the vector at +252.
        DestroyRigidBody(GetRigidBody(self, index));
        VectorErase((RigidBodyDescriptionVector*)((uint)self + 252), 204, index);
        return true;
    }

    // Fuses the chosen bodies into the first of them: its bones list the others', its box spans them all, their
    // children and joints go to it.
    internal static unsafe void FuseRigidBodies(Viewer.ViewerBackend* backend, List<int> bodies)
    {
        MIFManager* self = GetMifManager(backend);
        // With fewer than two bodies there is nothing to fuse.
        if (bodies.Count < 2)
            return;
        // Sorting the caller's list makes the lowest index the target. Removing from the highest
        // index down then never shifts the target or any body still waiting to be removed.
        bodies.Sort();
        byte* target = (byte*)GetRigidBody(self, (uint)bodies[0]);
        // Boxes are merged as min/max corners of centre ± half extents. Example: (0,0,0)±(1,1,1)
        // with (3,0,0)±(1,1,1) gives centre (1.5,0,0) and extents (2.5,1,1).
        Vec3 c = *(Vec3*)(target + 44), e = *(Vec3*)(target + 108);
        Vec3 min = new Vec3(c.x - e.x, c.y - e.y, c.z - e.z), max = new Vec3(c.x + e.x, c.y + e.y, c.z + e.z);
        string name = ReadString((StdString*)target);
        for (int i = 1; i < bodies.Count; i++)
        {
            byte* body = (byte*)GetRigidBody(self, (uint)bodies[i]);
            c = *(Vec3*)(body + 44);
            e = *(Vec3*)(body + 108);
            min = new Vec3(Math.Min(min.x, c.x - e.x), Math.Min(min.y, c.y - e.y), Math.Min(min.z, c.z - e.z));
            max = new Vec3(Math.Max(max.x, c.x + e.x), Math.Max(max.y, c.y + e.y), Math.Max(max.z, c.z + e.z));
            name += "+" + ReadString((StdString*)body);
            // Each merged body's own bone and all of its fused bones are appended to the target.
            AddFusedBone(target, ReadString((StdString*)body), *(int*)(body + 24));
            for (byte* fused = *(byte**)(body + 32); fused != *(byte**)(body + 36); fused += 76)
                AddFusedBone(target, ReadString((StdString*)fused), *(int*)(fused + 24));
        }
        WriteString((StdString*)target, name);
        *(Vec3*)(target + 44) = new Vec3((min.x + max.x) / 2, (min.y + max.y) / 2, (min.z + max.z) / 2);
        *(Vec3*)(target + 108) = new Vec3((max.x - min.x) / 2, (max.y - min.y) / 2, (max.z - min.z) / 2);
        // Parenting each merged body to the target first makes RemoveRigidBody hand its children
        // and joints to the target.
        for (int i = bodies.Count - 1; i > 0; i--)
        {
            *(int*)((byte*)GetRigidBody(self, (uint)bodies[i]) + 28) = bodies[0];
            RemoveRigidBody(self, (uint)bodies[i], false);
        }
        RefreshRagdoll(backend);
    }

    // ---- enabled bits: the vector<bool> at backend+464, one per body ----

    internal static unsafe void SetRigidBodyEnabled(Viewer.ViewerBackend* backend, int index, [MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        // Bit index>>5 picks the word and index&31 the bit. Example: index 37 is bit 5 of word 1.
        uint* words = *(uint**)((byte*)backend + 464);
        if (enabled)
            words[index >> 5] |= 1u << (index & 31);
        else
            words[index >> 5] &= ~(1u << (index & 31));
        // A running simulation with that body gets the flag immediately as well.
        List<RagdollBody> bodies = Simulation.GetBodies((IntPtr)(*(int*)((byte*)backend + 56)));
        if (bodies != null && index < bodies.Count)
            bodies[index].Enabled = enabled;
    }

    // Sizes the bits to count; new bodies start enabled.
    internal static unsafe void ResizeBits(BitVector* bits, uint count)
    {
        // The vector's words are v[0] begin, v[1] end, v[2] capacity end and v[3] bit count.
        int* v = (int*)bits;
        uint size = (uint)v[3], words = (count + 31) / 32;
        // A new block is allocated only when capacity is too small. Old words are carried over and
        // the rest are zero-filled.
        if (words > (uint)(v[2] - v[0]) / 4)
        {
            uint* block = (uint*)Allocate(words, 4, true);
            for (uint i = 0; i < words; i++)
                block[i] = i < (uint)(v[1] - v[0]) / 4 ? ((uint*)v[0])[i] : 0u;
            FreeVector(bits, 4);
            v[0] = (int)block;
            v[2] = (int)(block + words);
        }
        v[1] = v[0] + (int)words * 4;
        v[3] = (int)count;
        // Only bits from the old size up to count are set. Example: going from 3 to 40 uses 2
        // words and sets bits 3 to 39.
        for (uint i = size; i < count; i++)
            ((uint*)v[0])[i >> 5] |= 1u << (int)(i & 31);
    }

    // The bodies and joints changed: the bits follow and the engine gets the new ragdoll (restarted if it runs).
    internal static unsafe void RefreshRagdoll(Viewer.ViewerBackend* backend)
    {
        MIFManager* self = GetMifManager(backend);
        // The bits are resized before the loop so that IsRigidBodyEnabled covers any new bodies.
        ResizeBits((BitVector*)((byte*)backend + 464), GetRigidBodyCount(self));
        List<RagdollBody> bodies = new List<RagdollBody>();
        for (uint i = 0; i < GetRigidBodyCount(self); i++)
        {
            byte* body = (byte*)GetRigidBody(self, i);
            Vec3 c = *(Vec3*)(body + 44), bone = GetBindPosition(self, *(int*)(body + 24));
            // The rest centre is raised by the position adjustment at +136, and BoneOffset is
            // taken from that raised centre.
            c.y += *(float*)(body + 136);
            bodies.Add(new RagdollBody { Bone = *(int*)(body + 24), Rest = c, BoneOffset = new Vec3(bone.x - c.x, bone.y - c.y, bone.z - c.z), Extents = *(Vec3*)(body + 108), Mass = *(float*)(body + 124), Enabled = IsRigidBodyEnabled(backend, (int)i) });
        }
        List<RagdollJoint> joints = new List<RagdollJoint>();
        for (uint j = 0; j < GetJointCount(self); j++)
        {
            int* joint = (int*)GetJoint(self, j);
            // Joints with an end outside the body list are left out.
            if (joint[0] < 0 || joint[1] < 0 || joint[0] >= bodies.Count || joint[1] >= bodies.Count)
                continue;
            Vec3 a = bodies[joint[0]].Rest, b = bodies[joint[1]].Rest;
            // Length is the rest distance between the two bodies' raised centres.
            joints.Add(new RagdollJoint { BodyA = joint[0], BodyB = joint[1], BreakForce = ((float*)joint)[7], Length = (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z)) });
        }
        IntPtr entity = (IntPtr)(*(int*)((byte*)backend + 56));
        Simulation.SetRagdoll(entity, bodies, joints);
        // The simulation restarts only when the byte at 1888 is set, and the byte at 1889 is
        // passed to Start.
        if (*((byte*)backend + 1888) != 0)
            Simulation.Start(entity, *((byte*)backend + 1889) != 0);
    }

    // Where a body is: its centre raised by its position adjustment, or where the running ragdoll holds it.
    internal static unsafe Vec3 GetRigidBodyPosition(Viewer.ViewerBackend* backend, uint index)
    {
        // A running ragdoll's positions take priority over the stored description.
        List<RagdollBody> running = Simulation.GetBodies((IntPtr)(*(int*)((byte*)backend + 56)));
        if (running != null && index < running.Count)
            return running[(int)index].Position;
        byte* body = (byte*)GetRigidBody(GetMifManager(backend), index);
        Vec3 c = *(Vec3*)(body + 44);
        return new Vec3(c.x, c.y + *(float*)(body + 136), c.z);
    }
}
