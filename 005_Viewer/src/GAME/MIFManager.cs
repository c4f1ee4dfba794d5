// The Viewer's own editing data (attach points, transform gizmo, rigid bodies, joints, undo lists), laid out
// as the x86 structures Module1 reads at fixed byte offsets. The functions working on them are in
// Module1.Mif.cs and Module1.Ragdoll.cs.
using System.Runtime.InteropServices;

namespace GAME
{
	// +4 Entity*, +60 SkeletalPose, +84 vector<EditorAttachPoint>, +96 int selected (-1 = none), +104 TransformGizmo, +252 vector<RigidBodyDescription>,
	// +264 vector<JointDescription>, +276 undo deque (size +292), +296 redo deque (size +312)
	[StructLayout(LayoutKind.Explicit, Size = 316)]
	public struct MIFManager
	{
		// +0 byte "moved by the gizmo" flag, +4 AttachPoint
		[StructLayout(LayoutKind.Explicit, Size = 120)]
		public struct EditorAttachPoint
		{
		}

		// vector<RigidBodyDescription> at +0
		[StructLayout(LayoutKind.Explicit, Size = 12)]
		public struct RigidBodyUndo
		{
		}
	}

	// +0 Coords (bone-relative transform), +48 int bone, +52 int spare, +56 std::string name, +80 std::string record,
	// +104 vector<AttachedEntity> (the record's options)
	[StructLayout(LayoutKind.Explicit, Size = 116)]
	public struct AttachPoint
	{
	}

	// +0 std::string entity name, +24 int chosen (1 = the one drawn)
	[StructLayout(LayoutKind.Explicit, Size = 28)]
	public struct AttachedEntity
	{
	}

	// +0 Coords, +48 int mode, +52 int dragged axis (-1 = none), +56 Vec2 last mouse position, +64 float size
	[StructLayout(LayoutKind.Explicit, Size = 148)]
	public struct TransformGizmo
	{
		public enum Mode
		{
			kTranslate,
			kRotate
		}
	}

	// +0 std::string bone name, +24 int bone, +28 int parent body (-1 = root), +32 vector<FusedBone>, +44 Vec3 centre
	// (model space), +104 int shape, +108/+112/+116 extents, +120 bool collides, +124 mass, +128 friction,
	// +132 restitution, +136 position adjustment, +200 bool fall sound, +201 byte highlighted
	[StructLayout(LayoutKind.Explicit, Size = 204)]
	public struct RigidBodyDescription
	{
	}

	// +0 int parent body, +4 int child body, +8 Vec3 pivot (model space), +20 float swing limit, +24 float twist
	// limit, +28 float break force
	[StructLayout(LayoutKind.Explicit, Size = 52)]
	public struct JointDescription
	{
	}

	// +0 std::string bone name, +24 int bone, +28 Coords
	[StructLayout(LayoutKind.Explicit, Size = 76)]
	public struct FusedBone
	{
	}
}

namespace Viewer
{
	// 8 TransformGizmos, the corners of the FFD lattice
	[StructLayout(LayoutKind.Explicit, Size = 1184)]
	public struct FFDManager
	{
	}
}
