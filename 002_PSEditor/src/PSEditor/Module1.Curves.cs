/*
 * Each curve's editable points live in a point manager: a 96-byte block addressed by byte offsets.
 * A curve holder owns a vector of pointers to these managers. Edits change the manager's point
 * list, and StorePointList then copies that list into the curve; LoadPointList copies the other
 * way. Undo history is a vector of point-list copies: SaveCurveHolderHistory takes one snapshot
 * per curve, and CurveHolderUndoCurve pops one per curve. Every growable array is a
 * begin/end/capacity pointer triple, allocated with @new and released with GAME.Memory.Delete
 * given its byte size.
 */
using System;

namespace PSEditor
{
	// The curve holder and point manager functions the curve display calls.
	internal partial class Module1
	{
		/// <summary>
		/// The vector of manager pointers starts four bytes into the holder; GetCurveCount reads
		/// its begin and end at offsets 4 and 8.
		/// </summary>
		const int HolderCurvesOffset = 4;

		internal static unsafe float SquareRoot(float value)
		{
			return (float) Math.Sqrt(value);
		}

		internal static unsafe float GetCurveWidth(GAME.CurveData* curve)
		{
			return curve->domain;
		}

		internal static unsafe float GetCurveHeight(GAME.CurveData* curve)
		{
			return curve->range;
		}

		internal static unsafe float GetCurveDomain(GAME.CurveData* curve)
		{
			return GetCurveWidth(curve);
		}

		internal static unsafe float GetCurveRange(GAME.CurveData* curve)
		{
			return GetCurveHeight(curve);
		}

		internal static unsafe float EvaluateCurve(GAME.CurveData* curve, float x)
		{
			return GAME.CurveData.EvaluateCurve(curve, x);
		}

		internal static unsafe GAME.CurveData* GetCurveValues(PointManager* manager)
		{
			return GetCurveData(manager);
		}

		// vector push_back of one zeroed element of the given size; vector points at begin/end/capacity.
		static unsafe byte* VectorPush(byte** vector, int size)
		{
			// The vector is full when end meets capacity. The first growth makes room for four
			// elements and later ones double, so 4-byte entries grow through 16, 32 and 64 bytes.
			if (vector[1] == vector[2])
			{
				int used = (int) (vector[1] - vector[0]);
				int capacity = used == 0 ? size * 4 : used * 2;
				byte* storage = (byte*) @new((uint) capacity);
				for (int i = 0; i < used; i++)
				{
					storage[i] = vector[0][i];
				}
				// The old block is released with its full capacity in bytes, since Delete takes a
				// size.
				GAME.Memory.Delete(vector[0], (uint) (vector[2] - vector[0]));
				vector[0] = storage;
				vector[1] = storage + used;
				vector[2] = storage + capacity;
			}
			byte* element = vector[1];
			vector[1] += size;
			for (int i = 0; i < size; i++)
			{
				element[i] = 0;
			}
			return element;
		}

		internal static unsafe void ResizePointList(std.PointList* list, int count)
		{
			int capacity = (int) (list->capacityEnd - list->begin);
			// Storage grows to exactly count and never shrinks; the end pointer moves in both
			// cases.
			if (count > capacity)
			{
				GAME.Vec2* storage = (GAME.Vec2*) @new((uint) (count * sizeof(GAME.Vec2)));
				int used = (int) (list->end - list->begin);
				for (int i = 0; i < used; i++)
				{
					storage[i] = list->begin[i];
				}
				GAME.Memory.Delete(list->begin, (uint) (capacity * sizeof(GAME.Vec2)));
				list->begin = storage;
				list->capacityEnd = storage + count;
			}
			list->end = list->begin + count;
		}

		internal static unsafe void PushPointList(std.PointListVector* history, std.PointList* list)
		{
			// The pushed element comes back zeroed. ResizePointList therefore sees an empty list
			// and allocates separate storage for the copy.
			std.PointList* copy = (std.PointList*) VectorPush((byte**) history, sizeof(std.PointList));
			int count = (int) (list->end - list->begin);
			ResizePointList(copy, count);
			for (int i = 0; i < count; i++)
			{
				copy->begin[i] = list->begin[i];
			}
		}

		internal static unsafe CurveHolder* CurveHolderConstruct(CurveHolder* holder)
		{
			// Clearing 16 bytes covers the begin, end and capacity pointers that sit at offsets 4
			// to 16.
			for (int i = 0; i < 16; i++)
			{
				((byte*) holder)[i] = 0;
			}
			return holder;
		}

		internal static unsafe void CurveHolderAddCurveData(CurveHolder* holder, GAME.CurveData* curve)
		{
			// The block's last four bytes, at offset 92, hold the curve pointer.
			PointManager* manager = (PointManager*) @new(96u);
			*(GAME.CurveData**) ((byte*) manager + PointCurveOffset) = curve;
			*(PointManager**) VectorPush((byte**) ((byte*) holder + HolderCurvesOffset), 4) = manager;
		}

		internal static unsafe PointManager* CurveHolderGetCurveData(CurveHolder* holder, uint i)
		{
			return (*(PointManager***) ((byte*) holder + HolderCurvesOffset))[i];
		}

		// Point lists of the point manager: the curve's points (x a fraction of the domain).
		static unsafe std.PointList* PointList(PointManager* manager)
		{
			return (std.PointList*) ((byte*) manager + PointListOffset);
		}

		internal static unsafe void LoadPointList(PointManager* manager)
		{
			GAME.CurveData* curve = GetCurveData(manager);
			// The curve's points are copied one for one. The count is cached so that SaveHistory
			// can later trim the list back to it.
			ResizePointList(PointList(manager), curve->count);
			for (int i = 0; i < curve->count; i++)
			{
				PointList(manager)->begin[i] = curve->points[i];
			}
			*(int*) ((byte*) manager + PointCountOffset) = curve->count;
		}

		internal static unsafe void StorePointList(PointManager* manager)
		{
			*(int*) ((byte*) manager + PointCountOffset) = (int) (PointList(manager)->end - PointList(manager)->begin);
			// The list length becomes the cached count, and then the curve takes all of the list's
			// points.
			GetCurveData(manager)->SetPoints(PointList(manager)->begin, *(int*) ((byte*) manager + PointCountOffset));
		}

		internal static unsafe void FinalizePopCurveHolder(CurveHolder* holder)
		{
			for (uint i = 0; i < GetCurveCount(holder); i++)
			{
				// Each curve is reloaded into its point list, so any list change that was not
				// stored is dropped.
				LoadPointList(CurveHolderGetCurveData(holder, i));
			}
		}

		// Every curve of the holder saves its points, so one undo step restores one edit.
		internal static unsafe void SaveCurveHolderHistory(CurveHolder* holder)
		{
			for (uint i = 0; i < GetCurveCount(holder); i++)
			{
				PointManager* manager = CurveHolderGetCurveData(holder, i);
				// Loading first makes the snapshot match the curve as it is now.
				LoadPointList(manager);
				SaveHistory(manager);
			}
		}

		internal static unsafe void CurveHolderUndoCurve(CurveHolder* holder)
		{
			for (uint i = 0; i < GetCurveCount(holder); i++)
			{
				PointManager* manager = CurveHolderGetCurveData(holder, i);
				std.PointListVector* history = (std.PointListVector*) ((byte*) manager + PointHistoryOffset);
				// A curve with no snapshots is skipped, and the other curves still undo.
				if (history->end == history->begin)
				{
					continue;
				}
				history->end--;
				std.PointList* last = history->end;
				int count = (int) (last->end - last->begin);
				ResizePointList(PointList(manager), count);
				for (int j = 0; j < count; j++)
				{
					PointList(manager)->begin[j] = last->begin[j];
				}
				// After the copy, the popped snapshot's storage is released. The history slot
				// itself stays as spare capacity.
				GAME.Memory.Delete(last->begin, (uint) ((last->capacityEnd - last->begin) * sizeof(GAME.Vec2)));
				StorePointList(manager);
			}
		}

		internal static unsafe void CurveHolderSetValue(CurveHolder* holder, float domain, float range)
		{
			for (uint i = 0; i < GetCurveCount(holder); i++)
			{
				GAME.CurveData* curve = GetCurveData(CurveHolderGetCurveData(holder, i));
				curve->domain = domain;
				curve->range = range;
			}
		}

		internal static unsafe float CurveHolderGetDomain(CurveHolder* holder)
		{
			float domain = 0;
			for (uint i = 0; i < GetCurveCount(holder); i++)
			{
				// Returns the widest domain, or 0 for a holder with no curves.
				domain = Math.Max(domain, GetCurveWidth(GetCurveData(CurveHolderGetCurveData(holder, i))));
			}
			return domain;
		}

		internal static unsafe void UpdateCurveHolderBounds(CurveHolder* holder, int width, int height)
		{
			for (uint i = 0; i < GetCurveCount(holder); i++)
			{
				UpdateHandleSize(CurveHolderGetCurveData(holder, i), width, height);
			}
		}

		// The point whose handle holds (x, y) in curve units, or -1.
		internal static unsafe int FindCurvePoint(PointManager* manager, float x, float y)
		{
			GAME.CurveData* curve = GetCurveData(manager);
			float width = *(float*) ((byte*) manager + PointHandleWidthOffset);
			float height = *(float*) ((byte*) manager + PointHandleHeightOffset);
			for (int i = 0; i < curve->count; i++)
			{
				// A point's x is a fraction, so it is scaled by the domain before the compare.
				// With domain 2 and handle width 0.1, a point at x 0.5 matches x from 0.95 to
				// 1.05.
				if (Math.Abs(curve->points[i].x * curve->domain - x) <= width * 0.5f && Math.Abs(curve->points[i].y - y) <= height * 0.5f)
				{
					return i;
				}
			}
			return -1;
		}

		// Insert a point at u (fraction of the domain) into the point list and the curve; returns its index.
		internal static unsafe int AddCurvePoint(PointManager* manager, float u, float y)
		{
			std.PointList* list = PointList(manager);
			int count = (int) (list->end - list->begin);
			int index = 0;
			// The search moves past points with an equal x, so the new point goes after them and
			// the list stays sorted by x.
			while (index < count && list->begin[index].x <= u)
			{
				index++;
			}
			ResizePointList(list, count + 1);
			for (int i = count; i > index; i--)
			{
				list->begin[i] = list->begin[i - 1];
			}
			list->begin[index].x = u;
			list->begin[index].y = y;
			StorePointList(manager);
			return index;
		}

		// Move point i, keeping it between its neighbours.
		internal static unsafe void MoveCurvePoint(PointManager* manager, int i, float u, float y)
		{
			std.PointList* list = PointList(manager);
			int count = (int) (list->end - list->begin);
			if (i > 0 && u < list->begin[i - 1].x)
			{
				// The point is clamped between its neighbours: with neighbours at 0.2 and 0.6, a u
				// of 0.8 becomes 0.6.
				u = list->begin[i - 1].x;
			}
			if (i < count - 1 && u > list->begin[i + 1].x)
			{
				u = list->begin[i + 1].x;
			}
			list->begin[i].x = u;
			list->begin[i].y = y;
			StorePointList(manager);
		}

		internal static unsafe void RemoveCurvePoint(PointManager* manager, int i)
		{
			std.PointList* list = PointList(manager);
			int count = (int) (list->end - list->begin);
			// Later points shift down by one before the list is shortened.
			for (int j = i; j < count - 1; j++)
			{
				list->begin[j] = list->begin[j + 1];
			}
			ResizePointList(list, count - 1);
			StorePointList(manager);
		}
	}
}
