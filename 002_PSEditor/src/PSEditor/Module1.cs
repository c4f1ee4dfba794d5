using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Security;
using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;

namespace PSEditor
{
	internal partial class Module1
	{
		const int BackendRegionOffset = 8;
		const int BackendLevelOffset = 12;
		const int BackendSimulateFlightOffset = 16;
		const int BackendPausedOffset = 17;
		const int BackendEntityOffset = 96;
		const int BackendYawOffset = 104;
		const int BackendPitchOffset = 108;
		const int BackendPanXOffset = 112;
		const int BackendPanYOffset = 116;
		const int BackendDistanceOffset = 120;
		const int BackendEffectOffset = 124;
		const int BackendTimerOffset = 132;
		const int BackendPeakParticleCountOffset = 304;

		const int PointHandleWidthOffset = 48;
		const int PointHandleHeightOffset = 52;
		const int PointCountOffset = 64;
		const int PointListOffset = 68;
		const int PointHistoryOffset = 80;
		const int PointCurveOffset = 92;

		internal static unsafe GAME.Vec3* ScaleVector(GAME.Vec3* a, GAME.Vec3* v, float x)
		{
			float* result = (float*) a;
			float* source = (float*) v;
			result[0] = (float) (source[0] * (double) x);
			result[1] = (float) (source[1] * (double) x);
			result[2] = (float) (source[2] * (double) x);
			return a;
		}

		internal static unsafe void ResetPeakParticleCount(PSEditor.PSBackend* a)
		{
			*(int*) ((byte*) a + BackendPeakParticleCountOffset) = 0;
		}

		internal static unsafe int UpdateParticleCount(PSEditor.PSBackend* a)
		{
			int* peak = (int*) ((byte*) a + BackendPeakParticleCountOffset);
			int num = GetEffectParticleCount(*(GAME.Effect**) ((byte*) a + BackendEffectOffset));
			if (num > *peak)
			{
				*peak = num;
			}
			return num;
		}

		internal static unsafe int GetPeakParticleCount(PSEditor.PSBackend* a)
		{
			return *(int*) ((byte*) a + BackendPeakParticleCountOffset);
		}

		internal static unsafe void SetPaused(PSEditor.PSBackend* a, [MarshalAs(UnmanagedType.U1)] bool val)
		{
			*(bool*) ((byte*) a + BackendPausedOffset) = val;
			SetEffectPaused(*(GAME.Effect**) ((byte*) a + BackendEffectOffset), val);
		}

		internal static unsafe void SetSimulateFlight(PSEditor.PSBackend* a, [MarshalAs(UnmanagedType.U1)] bool val)
		{
			*(bool*) ((byte*) a + BackendSimulateFlightOffset) = val;
		}

		internal static unsafe void PanHorizontal(PSEditor.PSBackend* a, float u)
		{
			float* panX = (float*) ((byte*) a + BackendPanXOffset);
			float distance = *(float*) ((byte*) a + BackendDistanceOffset);
			*panX = (float) (distance / 500d * u + *panX);
			UpdateCamera(a);
		}

		internal static unsafe void PanVertical(PSEditor.PSBackend* a, float s)
		{
			float* panY = (float*) ((byte*) a + BackendPanYOffset);
			float distance = *(float*) ((byte*) a + BackendDistanceOffset);
			*panY = (float) (distance / 500d * s + *panY);
			UpdateCamera(a);
		}

		internal static unsafe void RotateYaw(PSEditor.PSBackend* a, float p)
		{
			float* yaw = (float*) ((byte*) a + BackendYawOffset);
			*yaw = (float) (p + (double) *yaw);
			UpdateCamera(a);
		}

		internal static unsafe void RotatePitch(PSEditor.PSBackend* a, float y)
		{
			float* pitch = (float*) ((byte*) a + BackendPitchOffset);
			*pitch = (float) ((double) *pitch - y);
			UpdateCamera(a);
		}

		internal static unsafe void Zoom(PSEditor.PSBackend* a, float z)
		{
			float* distance = (float*) ((byte*) a + BackendDistanceOffset);
			float num = (float) (*distance - z / 100d);
			*distance = num;
			if (num < 1)
			{
				*distance = 1;
			}
			if (*distance > 100d)
			{
				*distance = 100;
			}
			UpdateCamera(a);
		}

		internal static unsafe GAME.Region* GetRegion(PSEditor.PSBackend* a)
		{
			return *(GAME.Region**) ((byte*) a + BackendRegionOffset);
		}

		internal static unsafe void ResetCamera(PSEditor.PSBackend* a)
		{
			*(float*) ((byte*) a + BackendYawOffset) = DegreesToRadians(30);
			*(float*) ((byte*) a + BackendPitchOffset) = 0;
			*(float*) ((byte*) a + BackendDistanceOffset) = 15;
			*(float*) ((byte*) a + BackendPanXOffset) = 0;
			*(float*) ((byte*) a + BackendPanYOffset) = 0;
			UpdateCamera(a);
		}

		internal static unsafe void Update(PSEditor.PSBackend* a, int dt)
		{
			GAME.Timer* v = (GAME.Timer*) ((byte*) a + BackendTimerOffset);
			UpdateTimer(v, false);
			UpdateCamera(a);
			GAME.Entity* entity = *(GAME.Entity**) ((byte*) a + BackendEntityOffset);
			if (entity != null)
			{
				UpdateEntity(entity, GetTimerTicks(v));
			}
		}

		internal static unsafe void ClearDecals(PSEditor.PSBackend* a)
		{
			GAME.DecalSet* v = GetLevelDecalSet(*(GAME.Level**) ((byte*) a + BackendLevelOffset));
			if (v != null)
			{
				ClearDecalSet(v);
			}
		}

		internal static unsafe float VectorLength(GAME.Vec2* a)
		{
			double Y = ((float*) a)[1];
			double X = ((float*) a)[0];
			float v = (float) ((X * X) + (Y * Y));
			return SquareRoot(v);
		}

		internal static unsafe int GetCurveCount(PSEditor.CurveHolder* a)
		{
			return (*(int*) ((byte*) a + 8) - *(int*) ((byte*) a + 4)) >> 2;
		}

		internal static unsafe GAME.CurveData* GetCurveData(PSEditor.PointManager* a)
		{
			return *(GAME.CurveData**) ((byte*) a + PointCurveOffset);
		}

		internal static unsafe void UpdateHandleSize(PSEditor.PointManager* a, float Width, float Height)
		{
			GAME.CurveData* curve = *(GAME.CurveData**) ((byte*) a + PointCurveOffset);
			*(float*) ((byte*) a + PointHandleWidthOffset) = (float) (GetCurveWidth(curve) * (11d / Width));
			*(float*) ((byte*) a + PointHandleHeightOffset) = (float) (GetCurveHeight(curve) * (11d / Height));
		}

		internal static unsafe float GetHeight(PSEditor.PointManager* a)
		{
			return GetCurveHeight(*(GAME.CurveData**) ((byte*) a + PointCurveOffset));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool IsNearCurve(PSEditor.PointManager* a, float X, float Y)
		{
			float v0 = EvaluateCurve(*(GAME.CurveData**) ((byte*) a + PointCurveOffset), X);
			float v = Math.Abs((float) ((double) v0 - Y));
			if (v < *(float*) ((byte*) a + PointHandleHeightOffset) * 0.5)
			{
				return true;
			}
			return false;
		}

		internal static unsafe void SaveHistory(PSEditor.PointManager* a)
		{
			std.PointList* v = (std.PointList*) ((byte*) a + PointListOffset);
			PushPointList((std.PointListVector*) ((byte*) a + PointHistoryOffset), v);
			ResizePointList(v, *(int*) ((byte*) a + PointCountOffset));
		}

		[STAThread]
		internal static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
		{
			Application.Run(new PSEditor.Form1());
			return 0;
		}
	}
}
