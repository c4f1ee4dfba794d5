// Small replacement for the MSVC runtime pieces the Viewer's Module1 calls: operator new/delete, memmove,
// <cctype>, and the std::string / std::vector / std::deque / std::_Tree helpers, working in raw memory on the
// 32-bit layouts the code reads (string: 16-byte buffer or pointer, size +16, capacity +20, inline below 16;
// vector: first +0, last +4, end +8; deque: map +4, map size +8, offset +12, size +16; vector<bool>: words +0, size +12).
using System;
using System.Runtime.InteropServices;

namespace std
{
	[StructLayout(LayoutKind.Sequential, Size = 24)] public struct StdString { }	// string
	[StructLayout(LayoutKind.Sequential, Size = 24)] public struct StringValue { }	// string value
	public struct StringStorage { [StructLayout(LayoutKind.Sequential, Size = 16)] public struct _Bxty { } }	// string buffer union
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct StringVector { }	// vector<string>
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct StringVectorIterator { }	// vector<string> iterator
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct StringVectorConstIterator { }	// vector<string> iterator
	public struct StringAllocator { }	// allocator<string>
	public struct StringLess { }	// less<string>
	[StructLayout(LayoutKind.Sequential, Size = 8)] public struct StringPointerPair { }	// iterator pair
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct CreateEntityVector { }	// vector of 48-byte CreateEntity
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct EditorAttachPointVector { }	// vector of 120-byte EditorAttachPoint
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct EditorAttachPointIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct PointerVector { }	// vector<T*>
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct JointDescriptionVector { }	// vector of 52-byte JointDescription
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct JointDescriptionIterator { }
	public struct JointDescriptionAllocator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct RigidBodyDescriptionVector { }	// vector of 204-byte RigidBodyDescription
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct RigidBodyDescriptionIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct RigidBodyDescriptionConstIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct AttachedEntityVector { }	// vector of 28-byte AttachedEntity
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct AttachedEntityIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct AttachedEntityConstIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct FusedBoneVector { }	// vector of 76-byte FusedBone
	[StructLayout(LayoutKind.Sequential, Size = 20)] public struct PointerDeque { }	// deque<T*>
	[StructLayout(LayoutKind.Sequential, Size = 16)] public struct BitVector { }	// vector<bool>
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct BitVectorWords { }	// its vector<unsigned int>
	[StructLayout(LayoutKind.Sequential, Size = 8)] public struct BitIterator { }	// bit iterators
	[StructLayout(LayoutKind.Sequential, Size = 8)] public struct BitConstIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] public struct SoundTree { }	// tree: head +0, size +4
	[StructLayout(LayoutKind.Sequential, Size = 8)] public struct SoundTreeHolder { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] public struct SoundTreeValue { }
	[StructLayout(LayoutKind.Sequential, Size = 104)] public struct SoundTreeNode { }	// tree node
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct SoundTreeIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct SoundTreeConstIterator { }
	[StructLayout(LayoutKind.Sequential, Size = 88)] public struct SoundEntry { }	// tree value pair
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct SingleNodeHolder { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct Vector48 { }	// vector of 48-byte items
	public struct dq { }
	public struct dr { }
	public struct _Container_base12 { }
	public struct _Iterator_base12 { }
	public struct _Any_tag { }
	public struct _General_ptr_iterator_tag { }

	public static unsafe class Crt
	{
		public static void* @new(uint size)
		{
			return (void*)Marshal.AllocHGlobal((int)size);
		}

		public static void delete(void* p)
		{
			if (p != null)
				Marshal.FreeHGlobal((IntPtr)p);
		}

		public static void* memmove(void* dest, void* source, uint count)
		{
			Buffer.MemoryCopy(source, dest, count, count);
			return dest;
		}

		public static void _invalid_parameter_noinfo_noreturn()
		{
			throw new InvalidOperationException("invalid parameter");
		}

		public static void ThrowBadArrayNewLength()
		{
			throw new OutOfMemoryException("bad array new length");
		}

		public static int ispunct(int c)
		{
			return c > 32 && c < 127 && !char.IsLetterOrDigit((char)c) ? 1 : 0;
		}

		public static int isspace(int c)
		{
			return c == ' ' || (c >= 9 && c <= 13) ? 1 : 0;
		}

		// The allocator: blocks of 4096 bytes and more are 32-byte aligned with the real block just before them.
		static void* Allocate(uint bytes)
		{
			if (bytes < 4096)
				return bytes == 0 ? null : @new(bytes);
			uint block = (uint)@new(bytes + 35);
			void* p = (void*)((block + 35) & 0xFFFFFFE0u);
			*((int*)p - 1) = (int)block;
			return p;
		}

		static void Deallocate(void* p, uint bytes)
		{
			if (p != null && bytes >= 4096)
				p = (void*)(uint)*((int*)p - 1);
			delete(p);
		}

		// --- string ---
		static uint Size(StdString* s) { return *(uint*)((byte*)s + 16); }
		static uint Capacity(StdString* s) { return *(uint*)((byte*)s + 20); }
		static sbyte* Chars(StdString* s) { return Capacity(s) >= 16 ? *(sbyte**)s : (sbyte*)s; }

		// _Tidy: frees a heap buffer (keeping the first newSize chars inline) and leaves a short string.
		public static void TidyString(StdString* s, bool built, uint newSize)
		{
			if (built && Capacity(s) >= 16)
			{
				sbyte* p = *(sbyte**)s;
				if (newSize > 0)
					memmove(s, p, newSize);
				Deallocate(p, Capacity(s) + 1);
			}
			*(uint*)((byte*)s + 20) = 15;
			*(uint*)((byte*)s + 16) = newSize;
			*((sbyte*)s + newSize) = 0;
		}

		// assign(const char*, size)
		public static StdString* AssignChars(StdString* s, sbyte* source, uint count)
		{
			uint capacity = Capacity(s) < 16 ? 15 : Capacity(s);
			if (count > capacity)
			{
				uint newCapacity = count | 15;
				sbyte* p = (sbyte*)Allocate(newCapacity + 1);
				memmove(p, source, count);
				TidyString(s, true, 0);
				*(sbyte**)s = p;
				*(uint*)((byte*)s + 20) = newCapacity;
			}
			else
				memmove(Chars(s), source, count);
			*(uint*)((byte*)s + 16) = count;
			Chars(s)[count] = 0;
			return s;
		}

		// assign(const string&, offset, count)
		public static StdString* AssignSubstring(StdString* s, StdString* source, uint offset, uint count)
		{
			uint size = Size(source);
			if (offset > size)
				throw new ArgumentOutOfRangeException("offset");
			return AssignChars(s, Chars(source) + offset, Math.Min(count, size - offset));
		}

		// copy constructor
		public static void CopyConstructString(StdString* s, StdString* source)
		{
			*(uint*)((byte*)s + 20) = 15;
			*(uint*)((byte*)s + 16) = 0;
			*(sbyte*)s = 0;
			AssignChars(s, Chars(source), Size(source));
		}

		public static int CompareStrings(StdString* left, StdString* right)
		{
			uint l = Size(left), r = Size(right);
			byte* a = (byte*)Chars(left), b = (byte*)Chars(right);
			for (uint i = 0; i < l && i < r; i++)
				if (a[i] != b[i])
					return a[i] < b[i] ? -1 : 1;
			return l < r ? -1 : (l > r ? 1 : 0);
		}

		// swaps the 16-byte buffer unions
		public static void SwapStringBuffers(StdString* left, StdString* right)
		{
			for (int i = 0; i < 16; i++)
			{
				byte t = ((byte*)left)[i];
				((byte*)left)[i] = ((byte*)right)[i];
				((byte*)right)[i] = t;
			}
		}

		// allocator<string>::construct(where, value)
		public static void ConstructString(StringAllocator* allocator, StdString* where, StdString* value)
		{
			CopyConstructString(where, value);
		}

		// --- vectors ---
		// Makes room for count more elements of elementSize bytes (the elements are moved bytewise: none of these
		// layouts points into itself).
		static void Reserve(void* vector, uint count, uint elementSize)
		{
			int* v = (int*)vector;
			uint size = (uint)(v[1] - v[0]) / elementSize, capacity = (uint)(v[2] - v[0]) / elementSize;
			if (capacity - size >= count)
				return;
			uint newCapacity = Math.Max(size + count, capacity + capacity / 2);
			byte* block = (byte*)Allocate(newCapacity * elementSize);
			if (size > 0)
				memmove(block, (void*)v[0], size * elementSize);
			Deallocate((void*)v[0], capacity * elementSize);
			v[0] = (int)block;
			v[1] = (int)(block + size * elementSize);
			v[2] = (int)(block + newCapacity * elementSize);
		}

		static void Tidy(void* vector, uint elementSize)
		{
			int* v = (int*)vector;
			Deallocate((void*)v[0], (uint)(v[2] - v[0]));
			v[0] = v[1] = v[2] = 0;
		}

		public static void ReserveStrings(StringVector* vector, uint count) { Reserve(vector, count, 24); }
		public static void ReserveEditorAttachPoints(EditorAttachPointVector* vector, uint count) { Reserve(vector, count, 120); }
		public static void ReserveRigidBodyDescriptions(RigidBodyDescriptionVector* vector, uint count) { Reserve(vector, count, 204); }
		public static void ReserveFusedBones(FusedBoneVector* vector, uint count) { Reserve(vector, count, 76); }

		// vector<string> tidy
		public static void TidyStringVector(StringVector* vector)
		{
			for (int s = *(int*)vector; s != *((int*)vector + 1); s += 24)
				TidyString((StdString*)s, true, 0);
			Tidy(vector, 24);
		}

		// vector of 28-byte entries that begin with a string
		public static void TidyAttachedEntities(AttachedEntityVector* vector)
		{
			for (int s = *(int*)vector; s != *((int*)vector + 1); s += 28)
				TidyString((StdString*)s, true, 0);
			Tidy(vector, 28);
		}

		// vector<unsigned int> tidy (vector<bool> storage)
		public static void TidyBitVectorWords(BitVectorWords* storage)
		{
			Tidy(storage, 4);
		}

		// vector<bool>::at
		public static bool BitVectorAt(BitVector* bits, uint index)
		{
			if (index >= *(uint*)((byte*)bits + 12))
				throw new ArgumentOutOfRangeException("index", "invalid vector<bool> subscript");
			return ((*(uint**)bits)[index >> 5] >> (int)(index & 31) & 1) != 0;
		}

		// deque<T*>::pop_back
		public static void PopBackDeque(PointerDeque* deque)
		{
			int* d = (int*)deque;
			if (--d[4] == 0)
				d[3] = 0;
		}

		// tree: a new head node (left, parent, right point to itself; black; nil)
		public static void* NewTreeHeadNode(SoundTreeValue* tree)
		{
			byte* node = (byte*)Allocate(104);
			*(int*)node = *(int*)(node + 4) = *(int*)(node + 8) = (int)node;
			node[12] = 1;
			node[13] = 1;
			return node;
		}
	}
}

namespace mem
{
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct StringVectorHolder { }	// vector<string> holder
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct RigidBodyList { }	// vector of RigidBodyDescription
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct JointList { }	// vector of JointDescription
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct PointerVectorHolder { }	// vector<T*>
	[StructLayout(LayoutKind.Sequential, Size = 12)] public struct Vector48Holder { }	// vector of 48-byte items
}
