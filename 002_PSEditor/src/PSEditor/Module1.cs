/*
 * Reads and writes the editor backend and the point managers through fixed byte offsets instead of
 * their fields. Each camera control changes yaw, pitch, pan or distance and then calls
 * UpdateCamera, so the orbit target follows. Update advances the frame timer and drives the entity
 * from its total time. The code also tracks a peak particle count, sizes curve handles from window
 * pixels, and starts the application with the main form.
 */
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
		/// <summary>
		/// These offsets match the PSBackend field offsets. Offset 304 is the last four bytes of
		/// the 308-byte block and holds the peak count, which has no named field.
		/// </summary>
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

		/// <summary>
		/// Offsets into the 96-byte point manager: two handle-size floats, the cached count, the
		/// point list (three pointers, bytes 68 to 80), the history vector (bytes 80 to 92) and the
		/// curve pointer at 92.
		/// </summary>
		const int PointHandleWidthOffset = 48;
		const int PointHandleHeightOffset = 52;
		const int PointCountOffset = 64;
		const int PointListOffset = 68;
		const int PointHistoryOffset = 80;
		const int PointCurveOffset = 92;

		internal static unsafe GAME.Vec3* ScaleVector(GAME.Vec3* output, GAME.Vec3* input, float scale)
		{
			float* result = (float*) output;
			float* source = (float*) input;
			// Each product is taken in double and then rounded to float.
			result[0] = (float) (source[0] * (double) scale);
			result[1] = (float) (source[1] * (double) scale);
			result[2] = (float) (source[2] * (double) scale);
			return output;
		}

		internal static unsafe void ResetPeakParticleCount(PSEditor.PSBackend* backend)
		{
			*(int*) ((byte*) backend + BackendPeakParticleCountOffset) = 0;
		}

		internal static unsafe int UpdateParticleCount(PSEditor.PSBackend* backend)
		{
			int* peak = (int*) ((byte*) backend + BackendPeakParticleCountOffset);
			int count = GetEffectParticleCount(*(GAME.Effect**) ((byte*) backend + BackendEffectOffset));
			// The peak only rises; ResetPeakParticleCount sets it back to 0.
			if (count > *peak)
			{
				*peak = count;
			}
			return count;
		}

		internal static unsafe int GetPeakParticleCount(PSEditor.PSBackend* backend)
		{
			return *(int*) ((byte*) backend + BackendPeakParticleCountOffset);
		}

		internal static unsafe void SetPaused(PSEditor.PSBackend* backend, [MarshalAs(UnmanagedType.U1)] bool paused)
		{
			*(bool*) ((byte*) backend + BackendPausedOffset) = paused;
			// The flag and the effect are paused together.
			SetEffectPaused(*(GAME.Effect**) ((byte*) backend + BackendEffectOffset), paused);
		}

		internal static unsafe void SetSimulateFlight(PSEditor.PSBackend* backend, [MarshalAs(UnmanagedType.U1)] bool simulateFlight)
		{
			*(bool*) ((byte*) backend + BackendSimulateFlightOffset) = simulateFlight;
		}

		internal static unsafe void PanHorizontal(PSEditor.PSBackend* backend, float delta)
		{
			float* panX = (float*) ((byte*) backend + BackendPanXOffset);
			float distance = *(float*) ((byte*) backend + BackendDistanceOffset);
			*panX = (float) (distance / 500d * delta + *panX);
			UpdateCamera(backend);
		}

		internal static unsafe void PanVertical(PSEditor.PSBackend* backend, float delta)
		{
			float* panY = (float*) ((byte*) backend + BackendPanYOffset);
			float distance = *(float*) ((byte*) backend + BackendDistanceOffset);
			*panY = (float) (distance / 500d * delta + *panY);
			UpdateCamera(backend);
		}

		internal static unsafe void RotateYaw(PSEditor.PSBackend* backend, float angle)
		{
			float* yaw = (float*) ((byte*) backend + BackendYawOffset);
			*yaw = (float) (angle + (double) *yaw);
			UpdateCamera(backend);
		}

		internal static unsafe void RotatePitch(PSEditor.PSBackend* backend, float angle)
		{
			float* pitch = (float*) ((byte*) backend + BackendPitchOffset);
			*pitch = (float) ((double) *pitch - angle);
			UpdateCamera(backend);
		}

		internal static unsafe void Zoom(PSEditor.PSBackend* backend, float delta)
		{
			float* distance = (float*) ((byte*) backend + BackendDistanceOffset);
			// At distance 15, a delta of 120 gives 13.8. The result is then clamped to the range 1
			// to 100.
			float newDistance = (float) (*distance - delta / 100d);
			*distance = newDistance;
			if (newDistance < 1)
			{
				*distance = 1;
			}
			if (*distance > 100d)
			{
				*distance = 100;
			}
			UpdateCamera(backend);
		}

		internal static unsafe GAME.Region* GetRegion(PSEditor.PSBackend* backend)
		{
			return *(GAME.Region**) ((byte*) backend + BackendRegionOffset);
		}

		internal static unsafe void ResetCamera(PSEditor.PSBackend* backend)
		{
			*(float*) ((byte*) backend + BackendYawOffset) = DegreesToRadians(30);
			*(float*) ((byte*) backend + BackendPitchOffset) = 0;
			*(float*) ((byte*) backend + BackendDistanceOffset) = 15;
			*(float*) ((byte*) backend + BackendPanXOffset) = 0;
			*(float*) ((byte*) backend + BackendPanYOffset) = 0;
			UpdateCamera(backend);
		}

		internal static unsafe void Update(PSEditor.PSBackend* backend, int dt)
		{
			GAME.Timer* timer = (GAME.Timer*) ((byte*) backend + BackendTimerOffset);
			UpdateTimer(timer, false);
			UpdateCamera(backend);
			GAME.Entity* entity = *(GAME.Entity**) ((byte*) backend + BackendEntityOffset);
			if (entity != null)
			{
				// The entity gets the timer's total milliseconds, not the frame delta, and is
				// skipped when there is none.
				UpdateEntity(entity, GetTimerTicks(timer));
			}
		}

		internal static unsafe void ClearDecals(PSEditor.PSBackend* backend)
		{
			GAME.DecalSet* decals = GetLevelDecalSet(*(GAME.Level**) ((byte*) backend + BackendLevelOffset));
			if (decals != null)
			{
				ClearDecalSet(decals);
			}
		}

		internal static unsafe float VectorLength(GAME.Vec2* vector)
		{
			double y = ((float*) vector)[1];
			double x = ((float*) vector)[0];
			float squaredLength = (float) ((x * x) + (y * y));
			return SquareRoot(squaredLength);
		}

		internal static unsafe int GetCurveCount(PSEditor.CurveHolder* holder)
		{
			// Entries are four bytes each, so 12 bytes between begin and end means 3 curves.
			return (*(int*) ((byte*) holder + 8) - *(int*) ((byte*) holder + 4)) >> 2;
		}

		internal static unsafe GAME.CurveData* GetCurveData(PSEditor.PointManager* manager)
		{
			return *(GAME.CurveData**) ((byte*) manager + PointCurveOffset);
		}

		internal static unsafe void UpdateHandleSize(PSEditor.PointManager* manager, float width, float height)
		{
			GAME.CurveData* curve = *(GAME.CurveData**) ((byte*) manager + PointCurveOffset);
			*(float*) ((byte*) manager + PointHandleWidthOffset) = (float) (GetCurveWidth(curve) * (11d / width));
			*(float*) ((byte*) manager + PointHandleHeightOffset) = (float) (GetCurveHeight(curve) * (11d / height));
		}

		internal static unsafe float GetHeight(PSEditor.PointManager* manager)
		{
			return GetCurveHeight(*(GAME.CurveData**) ((byte*) manager + PointCurveOffset));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool IsNearCurve(PSEditor.PointManager* manager, float x, float y)
		{
			float curveY = EvaluateCurve(*(GAME.CurveData**) ((byte*) manager + PointCurveOffset), x);
			float distance = Math.Abs((float) ((double) curveY - y));
			// A point counts as near when it lies within half a handle height of the curve's value
			// at x.
			if (distance < *(float*) ((byte*) manager + PointHandleHeightOffset) * 0.5)
			{
				return true;
			}
			return false;
		}

		internal static unsafe void SaveHistory(PSEditor.PointManager* manager)
		{
			std.PointList* list = (std.PointList*) ((byte*) manager + PointListOffset);
			PushPointList((std.PointListVector*) ((byte*) manager + PointHistoryOffset), list);
			// The push leaves the list itself unchanged; it is then trimmed back to the count
			// cached by LoadPointList.
			ResizePointList(list, *(int*) ((byte*) manager + PointCountOffset));
		}

		[STAThread]
		internal static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
		{
			// Blocks in the message loop until the main form closes, then returns 0.
			Application.Run(new PSEditor.Form1());
			return 0;
		}
	}
}
