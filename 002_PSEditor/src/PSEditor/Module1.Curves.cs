using System;

namespace PSEditor
{
	// The curve holder and point manager functions the curve display calls.
	internal partial class Module1
	{
		const int HolderCurvesOffset = 4;

		internal static unsafe float SquareRoot(float v)
		{
			return (float) Math.Sqrt(v);
		}

		internal static unsafe float GetCurveWidth(GAME.CurveData* a)
		{
			return a->domain;
		}

		internal static unsafe float GetCurveHeight(GAME.CurveData* a)
		{
			return a->range;
		}

		internal static unsafe float GetCurveDomain(GAME.CurveData* a)
		{
			return GetCurveWidth(a);
		}

		internal static unsafe float GetCurveRange(GAME.CurveData* a)
		{
			return GetCurveHeight(a);
		}

		internal static unsafe float EvaluateCurve(GAME.CurveData* a, float X)
		{
			return GAME.CurveData.EvaluateCurve(a, X);
		}

		internal static unsafe GAME.CurveData* GetCurveValues(PointManager* a)
		{
			return GetCurveData(a);
		}

		// vector push_back of one zeroed element of the given size; v points at begin/end/capacity.
		static unsafe byte* VectorPush(byte** v, int size)
		{
			if (v[1] == v[2])
			{
				int used = (int) (v[1] - v[0]);
				int capacity = used == 0 ? size * 4 : used * 2;
				byte* p = (byte*) @new((uint) capacity);
				for (int i = 0; i < used; i++)
				{
					p[i] = v[0][i];
				}
				GAME.Memory.Delete(v[0], (uint) (v[2] - v[0]));
				v[0] = p;
				v[1] = p + used;
				v[2] = p + capacity;
			}
			byte* e = v[1];
			v[1] += size;
			for (int i = 0; i < size; i++)
			{
				e[i] = 0;
			}
			return e;
		}

		internal static unsafe void ResizePointList(std.PointList* a, int count)
		{
			int capacity = (int) (a->capacityEnd - a->begin);
			if (count > capacity)
			{
				GAME.Vec2* p = (GAME.Vec2*) @new((uint) (count * sizeof(GAME.Vec2)));
				int used = (int) (a->end - a->begin);
				for (int i = 0; i < used; i++)
				{
					p[i] = a->begin[i];
				}
				GAME.Memory.Delete(a->begin, (uint) (capacity * sizeof(GAME.Vec2)));
				a->begin = p;
				a->capacityEnd = p + count;
			}
			a->end = a->begin + count;
		}

		internal static unsafe void PushPointList(std.PointListVector* a, std.PointList* list)
		{
			std.PointList* copy = (std.PointList*) VectorPush((byte**) a, sizeof(std.PointList));
			int count = (int) (list->end - list->begin);
			ResizePointList(copy, count);
			for (int i = 0; i < count; i++)
			{
				copy->begin[i] = list->begin[i];
			}
		}

		internal static unsafe CurveHolder* CurveHolderConstruct(CurveHolder* a)
		{
			for (int i = 0; i < 16; i++)
			{
				((byte*) a)[i] = 0;
			}
			return a;
		}

		internal static unsafe void CurveHolderAddCurveData(CurveHolder* a, GAME.CurveData* curve)
		{
			PointManager* manager = (PointManager*) @new(96u);
			*(GAME.CurveData**) ((byte*) manager + PointCurveOffset) = curve;
			*(PointManager**) VectorPush((byte**) ((byte*) a + HolderCurvesOffset), 4) = manager;
		}

		internal static unsafe PointManager* CurveHolderGetCurveData(CurveHolder* a, uint i)
		{
			return (*(PointManager***) ((byte*) a + HolderCurvesOffset))[i];
		}

		// Point lists of the point manager: the curve's points (x a fraction of the domain).
		static unsafe std.PointList* PointList(PointManager* a)
		{
			return (std.PointList*) ((byte*) a + PointListOffset);
		}

		internal static unsafe void LoadPointList(PointManager* a)
		{
			GAME.CurveData* curve = GetCurveData(a);
			ResizePointList(PointList(a), curve->count);
			for (int i = 0; i < curve->count; i++)
			{
				PointList(a)->begin[i] = curve->points[i];
			}
			*(int*) ((byte*) a + PointCountOffset) = curve->count;
		}

		internal static unsafe void StorePointList(PointManager* a)
		{
			*(int*) ((byte*) a + PointCountOffset) = (int) (PointList(a)->end - PointList(a)->begin);
			GetCurveData(a)->SetPoints(PointList(a)->begin, *(int*) ((byte*) a + PointCountOffset));
		}

		internal static unsafe void FinalizePopCurveHolder(CurveHolder* a)
		{
			for (uint i = 0; i < GetCurveCount(a); i++)
			{
				LoadPointList(CurveHolderGetCurveData(a, i));
			}
		}

		// Every curve of the holder saves its points, so one undo step restores one edit.
		internal static unsafe void SaveCurveHolderHistory(CurveHolder* a)
		{
			for (uint i = 0; i < GetCurveCount(a); i++)
			{
				PointManager* manager = CurveHolderGetCurveData(a, i);
				LoadPointList(manager);
				SaveHistory(manager);
			}
		}

		internal static unsafe void CurveHolderUndoCurve(CurveHolder* a)
		{
			for (uint i = 0; i < GetCurveCount(a); i++)
			{
				PointManager* manager = CurveHolderGetCurveData(a, i);
				std.PointListVector* history = (std.PointListVector*) ((byte*) manager + PointHistoryOffset);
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
				GAME.Memory.Delete(last->begin, (uint) ((last->capacityEnd - last->begin) * sizeof(GAME.Vec2)));
				StorePointList(manager);
			}
		}

		internal static unsafe void CurveHolderSetValue(CurveHolder* a, float domain, float range)
		{
			for (uint i = 0; i < GetCurveCount(a); i++)
			{
				GAME.CurveData* curve = GetCurveData(CurveHolderGetCurveData(a, i));
				curve->domain = domain;
				curve->range = range;
			}
		}

		internal static unsafe float CurveHolderGetDomain(CurveHolder* a)
		{
			float domain = 0;
			for (uint i = 0; i < GetCurveCount(a); i++)
			{
				domain = Math.Max(domain, GetCurveWidth(GetCurveData(CurveHolderGetCurveData(a, i))));
			}
			return domain;
		}

		internal static unsafe void UpdateCurveHolderBounds(CurveHolder* a, int Width, int Height)
		{
			for (uint i = 0; i < GetCurveCount(a); i++)
			{
				UpdateHandleSize(CurveHolderGetCurveData(a, i), Width, Height);
			}
		}

		// The point whose handle holds (X, Y) in curve units, or -1.
		internal static unsafe int FindCurvePoint(PointManager* a, float X, float Y)
		{
			GAME.CurveData* curve = GetCurveData(a);
			float width = *(float*) ((byte*) a + PointHandleWidthOffset);
			float height = *(float*) ((byte*) a + PointHandleHeightOffset);
			for (int i = 0; i < curve->count; i++)
			{
				if (Math.Abs(curve->points[i].x * curve->domain - X) <= width * 0.5f && Math.Abs(curve->points[i].y - Y) <= height * 0.5f)
				{
					return i;
				}
			}
			return -1;
		}

		// Insert a point at u (fraction of the domain) into the point list and the curve; returns its index.
		internal static unsafe int AddCurvePoint(PointManager* a, float u, float y)
		{
			std.PointList* list = PointList(a);
			int count = (int) (list->end - list->begin);
			int index = 0;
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
			StorePointList(a);
			return index;
		}

		// Move point i, keeping it between its neighbours.
		internal static unsafe void MoveCurvePoint(PointManager* a, int i, float u, float y)
		{
			std.PointList* list = PointList(a);
			int count = (int) (list->end - list->begin);
			if (i > 0 && u < list->begin[i - 1].x)
			{
				u = list->begin[i - 1].x;
			}
			if (i < count - 1 && u > list->begin[i + 1].x)
			{
				u = list->begin[i + 1].x;
			}
			list->begin[i].x = u;
			list->begin[i].y = y;
			StorePointList(a);
		}

		internal static unsafe void RemoveCurvePoint(PointManager* a, int i)
		{
			std.PointList* list = PointList(a);
			int count = (int) (list->end - list->begin);
			for (int j = i; j < count - 1; j++)
			{
				list->begin[j] = list->begin[j + 1];
			}
			ResizePointList(list, count - 1);
			StorePointList(a);
		}
	}
}
