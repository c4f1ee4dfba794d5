/*
 * Low-level helpers that work on raw 32-bit memory layouts by fixed byte offsets. Allocate and
 * Deallocate form a matched pair that aligns large blocks to 32 bytes and hides the real block
 * address just before the pointer it returns. Byte-string compare, swap and move primitives work
 * on 24-byte string records and feed a three-way quicksort partition and heap sift routines. Float
 * vector and 12-float transform math sit alongside accessors and container helpers for MIFManager.
 * Every container here is three words (begin, end, capacity end), so a count is (end - begin) /
 * element size and clearing sets end back to begin.
 */
using System.Runtime.InteropServices;

using GAME;
using static std.Crt;
using static GAME.ViewerEngine;


internal partial class Module1
{

    /// <summary>
    /// Returns storage for _Count items of _Sz bytes, or null when _Count is zero (that check comes
    /// first, so a zero count never reaches the overflow test). Blocks of 4096 bytes or more, when
    /// alignment is requested, come back 32-byte aligned with the underlying block address stored
    /// in the 4 bytes just below the result.
    /// </summary>
    internal static unsafe void* Allocate(uint _Count, uint _Sz, [MarshalAs(UnmanagedType.U1)] bool _Try_aligned_allocation)
    {
        if (_Count == 0u)
            return null;

        // Rejects counts whose byte total cannot fit in 32 bits, e.g. _Sz 8 with _Count
        // 0x20000001, before the multiplication below can wrap.
        if (uint.MaxValue / _Sz < _Count)
            ThrowBadArrayNewLength();

        void* _Ptr;
        var _Bytes = _Count * _Sz;
        if (_Try_aligned_allocation && 4096u <= _Bytes)
        {
            // 35 extra bytes is 31 bytes of slack, enough to reach any 32-byte boundary, plus 4
            // bytes so there is always room for the stored block address below the aligned
            // pointer.
            var _Overflow = _Bytes + 35u;
            // The padded size can only be smaller than or equal to _Bytes if the addition wrapped
            // past uint.MaxValue.
            if (_Overflow <= _Bytes)
                ThrowBadArrayNewLength();

            var _Block = (uint)@new(_Overflow);
            if (_Block == 0)
                _invalid_parameter_noinfo_noreturn();

            // Adding 35 and clearing the low five bits gives the first 32-byte boundary at least 4
            // bytes past the block. For example, a block at 0x1000 gives 0x1023 & ~31 = 0x1020,
            // and 0x1000 is then stored at 0x101C.
            _Ptr = (void*)((_Block + 35u) & 0xFFFFFFE0u);
            *((int*)_Ptr - 1) = (int)_Block;
        }
        else
        {
            _Ptr = @new(_Bytes);
            if (_Ptr == null)
                _invalid_parameter_noinfo_noreturn();
        }

        return _Ptr;
    }

    /// <summary>
    /// Counterpart of Allocate; _Count and _Sz must match the allocation. Any total of 4096 bytes
    /// or more is taken to have come from the aligned path, so such blocks must have been allocated
    /// with _Try_aligned_allocation set.
    /// </summary>
    internal static unsafe void Deallocate(void* _Ptr, uint _Count, uint _Sz)
    {
        if (_Count > uint.MaxValue / _Sz)
            _invalid_parameter_noinfo_noreturn();

        if (4096u <= _Count * _Sz)
        {
            // An aligned pointer from Allocate always has its low five bits clear.
            if (((uint)_Ptr & 31u) != 0)
                _invalid_parameter_noinfo_noreturn();

            // Reads back the block address Allocate stored just below the pointer; it must lie
            // below the pointer.
            var _Ptr_user = (uint)*((int*)_Ptr - 1);
            if (!(_Ptr_user < (uint)_Ptr))
                _invalid_parameter_noinfo_noreturn();

            // Allocate's rounding always leaves the pointer between 4 and 35 bytes past the block
            // (32 in the 0x1000 example), so any other distance means the header is not one
            // Allocate wrote.
            var _Offset = (uint)_Ptr - _Ptr_user;
            if (4u > _Offset)
                _invalid_parameter_noinfo_noreturn();

            if (_Offset > 35u)
                _invalid_parameter_noinfo_noreturn();

            _Ptr = (void*)_Ptr_user;
        }

        // Frees the underlying block: the original for large allocations, the pointer itself
        // otherwise.
        delete(_Ptr);
    }

    /// <summary>
    /// Works because the holder is treated as a string vector starting at its first byte.
    /// </summary>
    internal static unsafe void DestroyStringListHolder(mem.StringVectorHolder* self)
    {
        TidyStringVector((std.StringVector*)self);
    }

    /// <summary>
    /// An iterator here is a single word; the end iterator copies the vector's second word (offset
    /// 4) and the begin iterator its first.
    /// </summary>
    internal static unsafe std.StringVectorIterator* StringVectorEnd(std.StringVector* self, std.StringVectorIterator* result)
    {
        *(int*)result = *(int*)((uint)self + 4);
        return result;
    }

    internal static unsafe std.StringVectorIterator* StringVectorBegin(std.StringVector* self, std.StringVectorIterator* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    internal static unsafe void DestroyStringVector(std.StringVector* self)
    {
        TidyStringVector(self);
    }

    internal static unsafe void DestroyStringValue(std.StringValue* self)
    {
    }

    internal static unsafe void DestroyStringBuffer(std.StringStorage._Bxty* self)
    {
    }

    /// <summary>
    /// Three-way lexicographic compare of two byte runs with bytes taken as unsigned. It returns
    /// -1, 0 or +1, and a shorter run that is a prefix of the longer one sorts first. For example,
    /// "abc" vs "abd" gives -1 at the third byte, and "ab" vs "abc" gives -1 on length.
    /// </summary>
    internal static unsafe int CompareChars(sbyte* _Left, uint _Left_size, sbyte* _Right, uint _Right_size)
    {
        int _Trim;
        if (_Left_size >= _Right_size)
        {
            _Trim = (int)_Right_size;
        }
        else
        {
            _Trim = (int)_Left_size;
        }

        uint _Count = (uint)_Trim;
        if (_Count != 0)
        {
            uint _Nx;
            var _Right_ptr = _Right;
            var _Ans = 0;
            // The first byte is compared outside the loop so a difference there returns without
            // setting up the walk.
            var _Ac_0 = *(byte*)_Left;
            var _Bc_0 = *(byte*)_Right_ptr;
            if (_Ac_0 < _Bc_0)
            {
                _Ans = -1;
            }
            else if (_Bc_0 < _Ac_0)
            {
                _Ans = +1;
            }
            else
            {
                // The loop advances only the right pointer and reaches the matching left byte
                // through this fixed distance between the two buffers.
                var _Diff = (int)(_Left - _Right);
                for (_Nx = _Count;;)
                {
                    if (_Nx == 1)
                    {
                        // All common bytes matched; a shorter left side gives -1, otherwise 0
                        // falls through to the length test below, which returns +1 when left is
                        // longer.
                        _Ans = (_Left_size < _Right_size) ? -1 : 0;
                        break;
                    }
                    else
                    {
                        _Nx--;
                        ++_Right_ptr;
                        var _Ac = *(byte*)(_Diff + _Right_ptr);
                        var _Bc = *(byte*)_Right_ptr;
                        if (_Ac < _Bc)
                        {
                            _Ans = -1;
                            break;
                        }

                        if (_Bc < _Ac)
                        {
                            _Ans = +1;
                            break;
                        }
                    }
                }
            }
            if (_Ans != 0)
            {
                return _Ans;
            }
        }

        // Reached when there are no common bytes to compare or the common prefix is equal, so
        // length alone decides.
        return _Left_size < _Right_size ? -1 : (_Left_size > _Right_size ? 1 : 0);
    }

    /// <summary>
    /// Exchanges two string records: the buffers go through SwapStringBuffers, then the words at
    /// offsets 16 and 20 (size and capacity) are swapped by hand. Swapping a record with itself is
    /// skipped.
    /// </summary>
    internal static unsafe void SwapStrings(std.StdString* self, std.StdString* _Right)
    {
        if (self != _Right)
        {
            SwapStringBuffers(self, _Right);
            uint _Tsize = *(uint*)((uint)self + 16);
            *(uint*)((uint)self + 16) = *(uint*)((uint)_Right + 16);
            *(uint*)((uint)_Right + 16) = _Tsize;
            uint _Tres = *(uint*)((uint)self + 20);
            *(uint*)((uint)self + 20) = *(uint*)((uint)_Right + 20);
            *(uint*)((uint)_Right + 20) = _Tres;
        }
    }

    /// <summary>
    /// Moves _Right's text into self and leaves _Right reset through TidyString. self's old
    /// contents are not released here, so callers such as MoveAssignString tidy self first.
    /// </summary>
    internal static unsafe void TakeStringContents(std.StdString* self, std.StdString* _Right)
    {
        // A capacity word below 16 means the text sits inline in the record, so its bytes are
        // copied; otherwise only the heap pointer is taken over.
        if (*(uint*)((uint)_Right + 20) < 16)
        {
            // Copies size + 1 bytes so the terminator comes too; the copy is skipped only if that
            // sum wrapped to zero.
            var _Len = *(uint*)((uint)_Right + 16) + 1;
            if (_Len != 0)
            {
                memmove(self, _Right, _Len);
            }
        }
        else
        {
            if (self != null)
            {
                *(int*)self = *(int*)_Right;
            }
            *(int*)_Right = 0;
        }
        *(int*)((uint)self + 16) = *(int*)((uint)_Right + 16);
        *(int*)((uint)self + 20) = *(int*)((uint)_Right + 20);
        TidyString(_Right, false, 0u);
    }

    /// <summary>
    /// Three-way partition of 24-byte string records in [_First, _Last) around a median guess. It
    /// writes into self the bounds [begin, end) of the block of records equal to the pivot, with
    /// smaller records before it and larger after. All comparisons go through CompareStrings.
    /// </summary>
    internal static unsafe std.StringPointerPair* PartitionByMedianGuess(std.StringPointerPair* self, std.StdString* _First, std.StdString* _Last, std.StringLess* _Pred)
    {
        // Middle record by whole-record index: 10 records span 240 bytes, giving index 5 and First
        // + 120.
        var _Mid = (std.StdString*)(((uint)_Last - (uint)_First) / 24 / 2 * 24 + (uint)_First);
        // _Last - 24 is the final record, since _Last is one past the end.
        GuessMedian(_First, _Mid, (std.StdString*)((uint)_Last - 24), _Pred);

        var _Pfirst = _Mid;
        var _Plast = (std.StdString*)((uint)_Pfirst + 24);

        if ((uint)_First < (uint)_Pfirst)
        {
            // Widens the equal block leftward while the neighbour compares equal both ways to the
            // pivot, stopping at _First.
            while (CompareStrings((std.StdString*)((uint)_Pfirst - 24), _Pfirst) >= 0 && CompareStrings(_Pfirst, (std.StdString*)((uint)_Pfirst - 24)) >= 0)
            {
                _Pfirst = (std.StdString*)((uint)_Pfirst - 24);
                if ((uint)_First >= (uint)_Pfirst)
                    break;
            }
        }

        if ((uint)_Plast < (uint)_Last)
        {
            // Widens the equal block rightward over records equal to the pivot, stopping at _Last.
            while (CompareStrings(_Plast, _Pfirst) >= 0 && CompareStrings(_Pfirst, _Plast) >= 0)
            {
                _Plast = (std.StdString*)((uint)_Plast + 24);
                if ((uint)_Plast >= (uint)_Last)
                    break;
            }
        }

        var _Mid2 = _Plast;
        var _Mid1 = _Pfirst;

        // Invariant: [_Pfirst, _Plast) holds pivot-equal records, [_Plast, _Mid2) holds larger
        // ones, and [_Mid1, _Pfirst) holds smaller ones; the loop ends when both scans reach the
        // ends.
        for (;;)
        {
            if ((uint)_Mid2 < (uint)_Last)
            {
                do
                {
                    // Right scan: larger records are skipped, an equal record is swapped onto the
                    // end of the equal block, and a smaller record stops the scan because it must
                    // cross to the left.
                    if (CompareStrings(_Pfirst, _Mid2) >= 0)
                    {
                        if (CompareStrings(_Mid2, _Pfirst) < 0)
                            break;

                        var _Prev = _Plast;
                        _Plast = (std.StdString*)((uint)_Plast + 24);
                        if (_Prev != _Mid2)
                        {
                            SwapStrings((std.StdString*)((uint)_Plast - 24), _Mid2);
                        }
                    }
                    _Mid2 = (std.StdString*)((uint)_Mid2 + 24);
                }
                while ((uint)_Mid2 < (uint)_Last);
            }

            if ((uint)_First < (uint)_Mid1)
            {
                var _Prev = (std.StdString*)((uint)_Mid1 - 24);
                do
                {
                    // Left scan mirrors the right: smaller records are skipped, equal ones join
                    // the front of the equal block, and a larger record stops the scan.
                    if (CompareStrings(_Prev, _Pfirst) >= 0)
                    {
                        if (CompareStrings(_Pfirst, _Prev) < 0)
                            break;

                        _Pfirst = (std.StdString*)((uint)_Pfirst - 24);
                        if (_Pfirst != _Prev)
                        {
                            SwapStrings(_Pfirst, _Prev);
                        }
                    }
                    _Mid1 = (std.StdString*)((uint)_Mid1 - 24);
                    _Prev = (std.StdString*)((uint)_Prev - 24);
                }
                while ((uint)_First < (uint)_Mid1);
            }

            // Left side finished, so a smaller record found on the right is moved across by
            // shifting the equal block one slot right with two swaps.
            if (_Mid1 == _First)
            {
                if (_Mid2 == _Last)
                    break;

                if (_Plast != _Mid2)
                {
                    SwapStrings(_Pfirst, _Plast);
                }

                _Plast = (std.StdString*)((uint)_Plast + 24);
                var _Plast_0 = _Mid2;
                var _Pfirst_0 = _Pfirst;
                _Pfirst = (std.StdString*)((uint)_Pfirst + 24);
                _Mid2 = (std.StdString*)((uint)_Mid2 + 24);
                SwapStrings(_Pfirst_0, _Plast_0);
            }
            else if (_Mid2 == _Last)
            {
                // Right side finished, so a larger record found on the left is moved across by
                // shifting the equal block one slot left.
                _Mid1 = (std.StdString*)((uint)_Mid1 - 24);
                _Pfirst = (std.StdString*)((uint)_Pfirst - 24);
                if (_Mid1 != _Pfirst)
                {
                    SwapStrings(_Mid1, _Pfirst);
                }

                _Plast = (std.StdString*)((uint)_Plast - 24);
                SwapStrings(_Pfirst, _Plast);
            }
            else
            {
                // Both scans stopped on misplaced records, so they are swapped and each scan steps
                // past its slot.
                _Mid1 = (std.StdString*)((uint)_Mid1 - 24);
                SwapStrings(_Mid2, _Mid1);
                _Mid2 = (std.StdString*)((uint)_Mid2 + 24);
            }
        }

        *(int*)self = (int)_Pfirst;
        *(int*)((uint)self + 4) = (int)_Plast;
        // Returns the caller-provided pair with the equal block's bounds in its two words.
        return self;
    }

    /// <summary>
    /// Self-assignment is skipped because tidying self first would destroy the text being moved.
    /// </summary>
    internal static unsafe std.StdString* MoveAssignString(std.StdString* self, std.StdString* _Right)
    {
        if (self != _Right)
        {
            TidyString(self, true, 0u);
            TakeStringContents(self, _Right);
        }
        return self;
    }

    /// <summary>
    /// Places median guesses for the partition; _Last here is the final record itself. Above 40
    /// records it takes medians of three spread triples and then the median of those three medians.
    /// </summary>
    internal static unsafe void GuessMedian(std.StdString* _First, std.StdString* _Mid, std.StdString* _Last, std.StringLess* _Pred)
    {
        var _Size = (int)(((uint)_Last - (uint)_First) / 24);
        if (40 < _Size)
        {
            // Example: 100 records give _Size 99 and _Delta 12, so _Deltahi spans 12 records and
            // _Deltalo 24. The triples are (0, 12, 24), (mid-12, mid, mid+12) and (last-24,
            // last-12, last), then the final median is taken of (12, mid, last-12).
            var _Delta = (uint)((_Size + 1) / 8);
            var _Deltalo = (int)_Delta * 48;
            var _Deltahi = (int)_Delta * 24;
            MedianOfThree(_First, (std.StdString*)((uint)_First + _Deltahi), (std.StdString*)(_Deltalo + (uint)_First), _Pred);
            MedianOfThree((std.StdString*)((uint)_Mid - _Deltahi), _Mid, (std.StdString*)(_Deltahi + (uint)_Mid), _Pred);
            var _Plast = (std.StdString*)((uint)_Last - _Deltahi);
            MedianOfThree((std.StdString*)((uint)_Last - _Deltalo), _Plast, _Last, _Pred);
            MedianOfThree((std.StdString*)((uint)_First + _Deltahi), _Mid, _Plast, _Pred);
        }
        else
        {
            MedianOfThree(_First, _Mid, _Last, _Pred);
        }
    }

    /// <summary>
    /// Heap pop step on 24-byte strings: the hole is walked down to the bottom by always moving the
    /// larger child up, then _Val is pushed back up from there. The range is [0, _Bottom) and _Idx
    /// is the top bound passed to PushHeap.
    /// </summary>
    internal static unsafe void PopHeapHole(std.StdString* _First, int _Hole, int _Bottom, std.StdString* _Val, std.StringLess* _Pred)
    {
        var _Idx = _Hole;
        var _Bottom0 = _Hole;
        int _Idx0;
        for (_Idx0 = (_Bottom - 1) / 2; _Hole < _Idx0;)
        {
            // Right child is 2h+2; the left child at 2h+1 is taken when the right one is smaller.
            // Example: with _Bottom 6 and the hole at 0, the loop stops at index 2 if record 2 is
            // chosen.
            _Bottom0 = _Bottom0 * 2 + 2;
            if (CompareStrings((std.StdString*)((uint)_First + _Bottom0 * 24), (std.StdString*)((uint)_First + _Bottom0 * 24 - 24)) < 0)
                --_Bottom0;

            MoveAssignString((std.StdString*)((uint)_First + _Hole * 24), (std.StdString*)((uint)_First + _Bottom0 * 24));
            _Hole = _Bottom0;
        }

        // With an even _Bottom the last parent has only a left child. In the example, 2 equals
        // (6-1)/2, so record 5 moves into the hole and the hole becomes 5.
        if (_Bottom0 == _Idx0 && _Bottom % 2 == 0)
        {
            MoveAssignString((std.StdString*)((uint)_First + _Hole * 24), (std.StdString*)((uint)_First + _Bottom * 24 - 24));
            _Hole = _Bottom - 1;
        }

        // Sifts _Val back up from the bottom hole to its place.
        PushHeap(_First, _Hole, _Idx, _Val, _Pred);
    }

    /// <summary>
    /// Orders three records in place so _Mid ends as the median. Example: (c, a, b) becomes (a, c,
    /// b) after the first swap, then (a, b, c) after the second, with no third swap.
    /// </summary>
    internal static unsafe void MedianOfThree(std.StdString* _First, std.StdString* _Mid, std.StdString* _Last, std.StringLess* _Pred)
    {
        if (CompareStrings(_Mid, _First) < 0)
        {
            SwapStrings(_Mid, _First);
        }

        if (CompareStrings(_Last, _Mid) < 0)
        {
            SwapStrings(_Last, _Mid);
            if (CompareStrings(_Mid, _First) < 0)
                SwapStrings(_Mid, _First);
        }
    }

    /// <summary>
    /// Moves the hole at _Hole upward while its parent is smaller than _Val, never above _Top, then
    /// moves _Val into the final hole. This makes a max-heap under CompareStrings, and _Val's
    /// contents are taken over by the last move.
    /// </summary>
    internal static unsafe void PushHeap(std.StdString* _First, int _Hole, int _Top, std.StdString* _Val, std.StringLess* _Pred)
    {
        for (var _Idx = (_Hole - 1) / 2; _Top < _Hole;)
        {
            var _Newval = (std.StdString*)((uint)_First + _Idx * 24);
            // Stops once the parent is not smaller, so equal keys stay below their parent.
            if (CompareStrings(_Newval, _Val) >= 0)
                break;

            MoveAssignString((std.StdString*)((uint)_First + _Hole * 24), _Newval);
            _Hole = _Idx;
            _Idx = (_Idx - 1) / 2;
        }

        MoveAssignString((std.StdString*)((uint)_First + _Hole * 24), _Val);
    }

    internal static unsafe void delete(void* _Ptr, void* _Place)
    {
    }


    internal static unsafe void DestroyContainerBase(std._Container_base12* self)
    {
    }

    internal static unsafe void DestroyIteratorBase(std._Iterator_base12* self)
    {
    }


    /// <summary>
    /// Each component is computed in double and rounded to float. Every component reads only its
    /// own index before writing it, so self may be the same record as v or w.
    /// </summary>
    internal static unsafe GAME.Vec3* AddVectors(Vec3* self, Vec3* v, Vec3* w)
    {
        var r = (float*)self;
        var a = (float*)v;
        var b = (float*)w;
        r[0] = (float)((double)a[0] + (double)b[0]);
        r[1] = (float)((double)a[1] + (double)b[1]);
        r[2] = (float)((double)a[2] + (double)b[2]);
        return self;
    }

    internal static unsafe GAME.Vec3* SubtractVectors(Vec3* self, Vec3* v, Vec3* w)
    {
        var r = (float*)self;
        var a = (float*)v;
        var b = (float*)w;
        r[0] = (float)((double)a[0] - (double)b[0]);
        r[1] = (float)((double)a[1] - (double)b[1]);
        r[2] = (float)((double)a[2] - (double)b[2]);
        return self;
    }

    internal static unsafe GAME.Vec3* ScaleVector(Vec3* self, Vec3* v, float x)
    {
        var r = (float*)self;
        var a = (float*)v;
        r[0] = (float)((double)a[0] * (double)x);
        r[1] = (float)((double)a[1] * (double)x);
        r[2] = (float)((double)a[2] * (double)x);
        return self;
    }

    /// <summary>
    /// Composes two transforms of 12 floats each: a column-major 3x3 in slots 0-8 and a translation
    /// in slots 9-11. Applying the result equals applying c2 and then c1.
    /// </summary>
    internal static unsafe GAME.Coords* MultiplyCoords(Coords* self, Coords* c1, Coords* c2)
    {
        SetIdentity(self);
        var r = (float*)self;
        var a = (float*)c1;
        var b = (float*)c2;
        // Each of the first nine slots is c1's 3x3 times the matching column of c2's 3x3.
        r[0] = (float)((double)a[0] * (double)b[0] + (double)a[3] * (double)b[1] + (double)a[6] * (double)b[2]);
        r[1] = (float)((double)a[1] * (double)b[0] + (double)a[4] * (double)b[1] + (double)b[2] * (double)a[7]);
        r[2] = (float)((double)a[2] * (double)b[0] + (double)a[5] * (double)b[1] + (double)b[2] * (double)a[8]);
        r[3] = (float)((double)b[4] * (double)a[3] + (double)b[3] * (double)a[0] + (double)a[6] * (double)b[5]);
        r[4] = (float)((double)a[4] * (double)b[4] + (double)a[1] * (double)b[3] + (double)a[7] * (double)b[5]);
        r[5] = (float)((double)a[5] * (double)b[4] + (double)a[2] * (double)b[3] + (double)a[8] * (double)b[5]);
        r[6] = (float)((double)b[7] * (double)a[3] + (double)b[6] * (double)a[0] + (double)a[6] * (double)b[8]);
        r[7] = (float)((double)a[4] * (double)b[7] + (double)b[6] * (double)a[1] + (double)a[7] * (double)b[8]);
        r[8] = (float)((double)a[5] * (double)b[7] + (double)a[2] * (double)b[6] + (double)a[8] * (double)b[8]);
        // Translation is c1 applied to c2's translation as a point: c1's 3x3 times it plus c1's
        // translation.
        r[9] = (float)((double)b[10] * (double)a[3] + (double)b[9] * (double)a[0] + (double)a[6] * (double)b[11] + (double)a[9]);
        r[10] = (float)((double)b[10] * (double)a[4] + (double)b[9] * (double)a[1] + (double)a[7] * (double)b[11] + (double)a[10]);
        r[11] = (float)((double)b[10] * (double)a[5] + (double)b[9] * (double)a[2] + (double)a[8] * (double)b[11] + (double)a[11]);
        return self;
    }

    /// <summary>
    /// Returns M*v + t using the same layout as MultiplyCoords. v is read into locals first, so
    /// result may be v. Example: an identity 3x3 with translation (1, 2, 3) maps (4, 5, 6) to (5,
    /// 7, 9).
    /// </summary>
    internal static unsafe GAME.Vec3* TransformPoint(Coords* self, Vec3* result, Vec3* v)
    {
        var m = (float*)self;
        var r = (float*)result;
        var _Y = ((float*)v)[1];
        var _X = ((float*)v)[0];
        var _Z = ((float*)v)[2];
        r[0] = (float)((double)m[3] * (double)_Y + (double)_X * (double)m[0] + (double)m[6] * (double)_Z + (double)m[9]);
        r[1] = (float)((double)m[1] * (double)_X + (double)m[4] * (double)_Y + (double)m[7] * (double)_Z + (double)m[10]);
        r[2] = (float)((double)m[2] * (double)_X + (double)m[5] * (double)_Y + (double)m[8] * (double)_Z + (double)m[11]);
        return result;
    }


    internal static unsafe void DestroyRigidBodyList(mem.RigidBodyList* self)
    {
        TidyRigidBodyDescriptions((std.RigidBodyDescriptionVector*)self);
    }

    internal static unsafe void DestroyJointList(mem.JointList* self)
    {
        TidyJointDescriptions((std.JointDescriptionVector*)self);
    }

    /// <summary>
    /// Stores the entity pointer in the word at offset 4 of the manager.
    /// </summary>
    internal static unsafe void SetEntity(MIFManager* self, Entity* entity)
    {
        *(int*)((uint)self + 4) = (int)entity;
    }

    internal static unsafe void DestroyPointerVectorHolder(mem.PointerVectorHolder* self)
    {
        TidyPointerVector((std.PointerVector*)self);
    }

    /// <summary>
    /// Copies the pose into the manager at offset 60, then calls SyncAttachPointGizmo so it runs
    /// against the pose just stored.
    /// </summary>
    internal static unsafe void SetPose(MIFManager* self, SkeletalPose* pose)
    {
        AssignPose((SkeletalPose*)((uint)self + 60), pose);
        SyncAttachPointGizmo(self);
    }

    /// <summary>
    /// Attach point records are 120 bytes, held in the vector whose begin and end words sit at
    /// offsets 84 and 88.
    /// </summary>
    internal static unsafe int GetAttachPointCount(MIFManager* self)
    {
        return (*(int*)((uint)self + 88) - *(int*)((uint)self + 84)) / 120;
    }

    /// <summary>
    /// Bounds-checked lookup that returns null when index is past the end. Example: begin 1000 and
    /// end 1360 hold 3 records, so index 3 gives null and index 1 gives 1124.
    /// </summary>
    internal static unsafe GAME.AttachPoint* GetAttachPoint(MIFManager* self, uint index)
    {
        var points = (std.EditorAttachPointVector*)((uint)self + 84);
        if (index >= (uint)((*(int*)((uint)points + 4) - *(int*)points) / 120))
            return null;

        // The AttachPoint sits 4 bytes into each 120-byte record, after a leading byte that the
        // push-back helper copies separately.
        return (AttachPoint*)(*(int*)points + (int)(index * 120u) + 4);
    }

    internal static unsafe int GetSelectedAttachPoint(MIFManager* self)
    {
        return *(int*)((uint)self + 96);
    }

    internal static unsafe void SetSelectedAttachPoint(MIFManager* self, int index)
    {
        *(int*)((uint)self + 96) = index;
    }

    /// <summary>
    /// No bounds check on attachPoint; the caller must pass a valid index. Each record's entry
    /// vector sits at offset 108 and its entries are 28 bytes.
    /// </summary>
    internal static unsafe int GetAttachPointEntryCount(MIFManager* self, int attachPoint)
    {
        var attachedEntities = (std.AttachedEntityVector*)(*(int*)((uint)self + 84) + attachPoint * 120 + 108);
        return (*(int*)((uint)attachedEntities + 4) - *(int*)attachedEntities) / 28;
    }

    internal static unsafe void DestroyEditorAttachPoint(MIFManager.EditorAttachPoint* self)
    {
        DestroyAttachPoint((AttachPoint*)((uint)self + 4));
    }

    internal static unsafe void SetGizmoMode(MIFManager* self, TransformGizmo.Mode mode)
    {
        // The transform gizmo is embedded in the manager at offset 104.
        SetTransformGizmoMode((TransformGizmo*)((uint)self + 104), mode);
    }

    internal static unsafe void DestroyTokenizer(GAME.Tokenizer* self)
    {
        TidyStringVector((std.StringVector*)self);
    }

    internal static unsafe void ClearAll(MIFManager* self)
    {
        // Rigid bodies are cleared element by element. Joints are truncated only by setting their
        // end word (268) back to begin (264), with no per-element calls.
        ClearRigidBodies((std.RigidBodyDescriptionVector*)((uint)self + 252));

        *(int*)((uint)self + 268) = *(int*)((uint)self + 264);
        // Pops both deques until their count words reach zero; these are the counts GetUndoCount
        // (292) and GetRedoCount (312) return.
        while (*(int*)((uint)self + 292) != 0)
        {
            PopBackDeque((std.PointerDeque*)((uint)self + 276));
        }

        while (*(int*)((uint)self + 312) != 0)
        {
            PopBackDeque((std.PointerDeque*)((uint)self + 296));
        }
    }

    internal static unsafe void DestroyRigidBodyUndo(MIFManager.RigidBodyUndo* self)
    {
        TidyRigidBodyDescriptions((std.RigidBodyDescriptionVector*)self);
    }

    internal static unsafe uint GetUndoCount(MIFManager* self)
    {
        return (uint)*(int*)((uint)self + 292);
    }

    internal static unsafe uint GetRedoCount(MIFManager* self)
    {
        return (uint)*(int*)((uint)self + 312);
    }

    internal static unsafe uint GetRigidBodyCount(MIFManager* self)
    {
        // Rigid body descriptions are 204 bytes in the vector at offset 252.
        return (uint)((*(int*)((uint)self + 256) - *(int*)((uint)self + 252)) / 204);
    }

    /// <summary>
    /// No bounds check: _Pos must be below GetRigidBodyCount. The read-only variant below computes
    /// the same address.
    /// </summary>
    internal static unsafe GAME.RigidBodyDescription* GetRigidBody(GAME.MIFManager* self, uint _Pos)
    {
        return (RigidBodyDescription*)((int)(_Pos * 204u) + *(int*)((uint)self + 252));
    }

    internal static unsafe GAME.RigidBodyDescription* GetRigidBodyReadOnly(GAME.MIFManager* self, uint _Pos)
    {
        return (RigidBodyDescription*)((int)(_Pos * 204u) + *(int*)((uint)self + 252));
    }

    internal static unsafe mem.RigidBodyList* GetRigidBodies(MIFManager* self)
    {
        return (mem.RigidBodyList*)((uint)self + 252);
    }

    internal static unsafe void AddRigidBody(MIFManager* self, RigidBodyDescription* rigidBody)
    {
        PushBackRigidBody((std.RigidBodyDescriptionVector*)((uint)self + 252), rigidBody);
    }

    internal static unsafe uint GetJointCount(MIFManager* self)
    {
        // Joint descriptions are 52 bytes in the vector at offset 264; the getters below do no
        // bounds check.
        return (uint)((*(int*)((uint)self + 268) - *(int*)((uint)self + 264)) / 52);
    }

    internal static unsafe GAME.JointDescription* GetJoint(MIFManager* self, uint _Pos)
    {
        return (GAME.JointDescription*)((int)(_Pos * 52u) + *(int*)((uint)self + 264));
    }

    internal static unsafe GAME.JointDescription* GetJointReadOnly(MIFManager* self, uint _Pos)
    {
        return (GAME.JointDescription*)((int)(_Pos * 52u) + *(int*)((uint)self + 264));
    }

    internal static unsafe mem.JointList* GetJoints(MIFManager* self)
    {
        return (mem.JointList*)((uint)self + 264);
    }

    internal static unsafe void AddJoint(MIFManager* self, JointDescription* joint)
    {
        PushBackJoint((std.JointDescriptionVector*)((uint)self + 264), joint);
    }

    /// <summary>
    /// Create-entity records are 48 bytes; no bounds check on _Pos.
    /// </summary>
    internal static unsafe CreateEntity* GetCreateEntity(std.CreateEntityVector* self, uint _Pos)
    {
        return (CreateEntity*)((int)(_Pos * 48u) + *(int*)self);
    }

    internal static unsafe uint GetCreateEntityCount(std.CreateEntityVector* self)
    {
        return (uint)((*(int*)((uint)self + 4) - *(int*)self) / 48);
    }

    internal static unsafe void DestroyCreateEntityVector(std.CreateEntityVector* self)
    {
        TidyCreateEntities(self);
    }

    /// <summary>
    /// Destroys each record's AttachPoint, then sets end to begin, so the storage is kept for
    /// reuse.
    /// </summary>
    internal static unsafe void ClearEditorAttachPoints(std.EditorAttachPointVector* self)
    {
        var _First = *(int*)self;
        var _Last = *(int*)((uint)self + 4);
        if (_First != _Last)
        {
            do
            {
                DestroyAttachPoint((GAME.AttachPoint*)(_First + 4));
                _First += 120;
            }
            while (_First != _Last);
        }
        *(int*)((uint)self + 4) = *(int*)self;
    }

    /// <summary>
    /// Appends a copy of _Val; the same pattern is used for rigid bodies (204 bytes) and fused
    /// bones (76 bytes) below. When the end word equals the capacity word (offset 8),
    /// ReserveEditorAttachPoints is called first.
    /// </summary>
    internal static unsafe void PushBackEditorAttachPoint(std.EditorAttachPointVector* self, GAME.MIFManager.EditorAttachPoint* _Val)
    {
        var _Myptr = *(int*)((uint)self + 4);
        // Detects a _Val that lies inside this vector's own [begin, end).
        if ((uint)_Val < (uint)_Myptr && !((uint)(*(int*)self) > (uint)_Val))
        {
            var _Lo = (*(int*)self);
            // The index is kept so that the source can be found again after the reserve call,
            // which may move the storage.
            var _Off = ((uint)_Val - (uint)_Lo) / 120;
            if (_Myptr == *(int*)((uint)self + 8))
            {
                ReserveEditorAttachPoints(self, 1u);
            }

            var _First = (MIFManager.EditorAttachPoint*)(*(int*)((uint)self + 4));
            _Lo = (*(int*)self);
            // Rebuilds the source pointer from the begin word read after the reserve call.
            var _Ptr = (MIFManager.EditorAttachPoint*)(_Off * 120 + (uint)_Lo);
            var _Constructed = false;
            try
            {
                // The leading byte is copied directly and the AttachPoint at offset 4 is
                // copy-constructed into the end slot.
                if (_First != null)
                {
                    *(byte*)_First = *(byte*)_Ptr;
                    CopyConstructAttachPoint((GAME.AttachPoint*)((uint)_First + 4), (GAME.AttachPoint*)((uint)_Ptr + 4));
                }
                _Constructed = true;
            }
            finally
            {
                // Runs only when the copy did not complete; end is not advanced in that case
                // because an exception is already leaving the method.
                if (!_Constructed)
                {
                    delete(_First, _First);
                }
            }

            *(int*)((uint)self + 4) = *(int*)((uint)self + 4) + 120;
        }
        else
        {
            // _Val lies outside the vector, so its pointer stays valid across the reserve call and
            // is used directly.
            if (_Myptr == *(int*)((uint)self + 8))
            {
                ReserveEditorAttachPoints(self, 1u);
            }

            var _First = (MIFManager.EditorAttachPoint*)(*(int*)((uint)self + 4));
            var _Constructed = false;
            try
            {
                if (_First != null)
                {
                    *(byte*)_First = *(byte*)_Val;
                    CopyConstructAttachPoint((GAME.AttachPoint*)((uint)_First + 4), (GAME.AttachPoint*)((uint)_Val + 4));
                }
                _Constructed = true;
            }
            finally
            {
                if (!_Constructed)
                {
                    delete(_First, _First);
                }
            }

            *(int*)((uint)self + 4) = *(int*)((uint)self + 4) + 120;
        }
    }

    internal static unsafe MIFManager.EditorAttachPoint* GetEditorAttachPoint(std.EditorAttachPointVector* self, uint _Pos)
    {
        return (MIFManager.EditorAttachPoint*)((int)(_Pos * 120u) + *(int*)self);
    }

    internal static unsafe uint GetEditorAttachPointCount(std.EditorAttachPointVector* self)
    {
        return (uint)((*(int*)((uint)self + 4) - *(int*)self) / 120);
    }

    internal static unsafe std.EditorAttachPointIterator* EditorAttachPointsEnd(std.EditorAttachPointVector* self, std.EditorAttachPointIterator* result)
    {
        *(int*)result = *(int*)((uint)self + 4);
        return result;
    }

    internal static unsafe std.EditorAttachPointIterator* EditorAttachPointsBegin(std.EditorAttachPointVector* self, std.EditorAttachPointIterator* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    internal static unsafe void DestroyEditorAttachPointVector(std.EditorAttachPointVector* self)
    {
        TidyEditorAttachPoints(self);
    }

    internal static unsafe std.JointDescriptionIterator* JointsEnd(std.JointDescriptionVector* self, std.JointDescriptionIterator* result)
    {
        *(int*)result = *(int*)((uint)self + 4);
        return result;
    }

    internal static unsafe std.JointDescriptionIterator* JointsBegin(std.JointDescriptionVector* self, std.JointDescriptionIterator* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    /// <summary>
    /// Destroys each 204-byte description in order, then sets end to begin, keeping the capacity.
    /// </summary>
    internal static unsafe void ClearRigidBodies(std.RigidBodyDescriptionVector* self)
    {
        var _First = *(int*)self;
        var _Last = *(int*)((uint)self + 4);
        if (_First != _Last)
        {
            do
            {
                DestroyRigidBody((RigidBodyDescription*)_First);
                _First += 204;
            }
            while (_First != _Last);
        }
        *(int*)((uint)self + 4) = *(int*)self;
    }

    internal static unsafe void PushBackRigidBody(std.RigidBodyDescriptionVector* self, RigidBodyDescription* _Val)
    {
        var _Myptr = *(int*)((uint)self + 4);
        // Same in-vector check as for attach points: the index is taken before
        // ReserveRigidBodyDescriptions and the pointer rebuilt from the begin word read after it.
        if ((uint)_Val < (uint)_Myptr && !((uint)(*(int*)self) > (uint)_Val))
        {
            var _Lo = (*(int*)self);
            var _Off = ((uint)_Val - (uint)_Lo) / 204;
            if (_Myptr == *(int*)((uint)self + 8))
            {
                ReserveRigidBodyDescriptions(self, 1u);
            }

            var _First = (RigidBodyDescription*)(*(int*)((uint)self + 4));
            _Lo = (*(int*)self);
            var _Ptr = (RigidBodyDescription*)(_Off * 204 + (uint)_Lo);
            var _Constructed = false;
            try
            {
                if (_First != null)
                {
                    CopyConstructRigidBody(_First, _Ptr);
                }
                _Constructed = true;
            }
            finally
            {
                if (!_Constructed)
                {
                    delete(_First, _First);
                }
            }
            *(int*)((uint)self + 4) = *(int*)((uint)self + 4) + 204;
        }
        else
        {
            if (_Myptr == *(int*)((uint)self + 8))
            {
                ReserveRigidBodyDescriptions(self, 1u);
            }

            // Outside source: it is copy-constructed straight into the end slot.
            var _First = (RigidBodyDescription*)(*(int*)((uint)self + 4));
            var _Constructed = false;
            try
            {
                if (_First != null)
                {
                    CopyConstructRigidBody(_First, _Val);
                }
                _Constructed = true;
            }
            finally
            {
                if (!_Constructed)
                {
                    delete(_First, _First);
                }
            }
            *(int*)((uint)self + 4) = *(int*)((uint)self + 4) + 204;
        }
    }

    internal static unsafe std.RigidBodyDescriptionIterator* RigidBodiesBegin(std.RigidBodyDescriptionVector* self, std.RigidBodyDescriptionIterator* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    internal static unsafe std.AttachedEntityIterator* AttachPointEntriesBegin(std.AttachedEntityVector* self, std.AttachedEntityIterator* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    /// <summary>
    /// Same append pattern for 76-byte fused bones, keeping the source's index across
    /// ReserveFusedBones when it lies inside the vector.
    /// </summary>
    internal static unsafe void PushBackFusedBone(std.FusedBoneVector* self, FusedBone* _Val)
    {
        var _Myptr = *(int*)((uint)self + 4);
        if ((uint)_Val < (uint)_Myptr && !((uint)(*(int*)self) > (uint)_Val))
        {
            var _Lo = (*(int*)self);
            var _Off = ((uint)_Val - (uint)_Lo) / 76;
            if (_Myptr == *(int*)((uint)self + 8))
            {
                ReserveFusedBones(self, 1u);
            }

            var _First = (FusedBone*)(*(int*)((uint)self + 4));
            _Lo = (*(int*)self);
            var _Ptr = (FusedBone*)(_Off * 76 + (uint)_Lo);
            var _Constructed = false;
            try
            {
                if (_First != null)
                {
                    CopyConstructFusedBone(_First, _Ptr);
                }
                _Constructed = true;
            }
            finally
            {
                if (!_Constructed)
                {
                    delete(_First, _First);
                }
            }
            *(int*)((uint)self + 4) = *(int*)((uint)self + 4) + 76;
        }
        else
        {
            if (_Myptr == *(int*)((uint)self + 8))
            {
                ReserveFusedBones(self, 1u);
            }

            // Outside source: it is copied straight into the end slot, and end advances by 76 once
            // the copy finishes.
            var _First = (FusedBone*)(*(int*)((uint)self + 4));
            var _Constructed = false;
            try
            {
                if (_First != null)
                {
                    CopyConstructFusedBone(_First, _Val);
                }
                _Constructed = true;
            }
            finally
            {
                if (!_Constructed)
                {
                    delete(_First, _First);
                }
            }
            *(int*)((uint)self + 4) = *(int*)((uint)self + 4) + 76;
        }
    }
}
