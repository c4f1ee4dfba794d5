/*
 * Thin wrappers that Module1 calls for engine objects, plus the camera target, which is derived
 * from the yaw and pan stored in the backend.
 */
using System;

namespace PSEditor
{
	internal partial class Module1
	{
		internal static float DegreesToRadians(float degrees)
		{
			// For example, 30 degrees gives about 0.5236 radians.
			return (float) (degrees * Math.PI / 180d);
		}

		// The orbit target: the pan moves it across the view (right and up).
		internal static unsafe void UpdateCamera(PSBackend* backend)
		{
			float yaw = *(float*) ((byte*) backend + BackendYawOffset);
			float panX = *(float*) ((byte*) backend + BackendPanXOffset);
			// The target turns with yaw: at yaw 0, a pan of 2 puts the target at x -2. Its height
			// comes straight from panY.
			backend->target = new GAME.Vec3((float) (-panX * Math.Cos(yaw)), *(float*) ((byte*) backend + BackendPanYOffset), (float) (panX * Math.Sin(yaw)));
		}

		internal static unsafe int GetEffectParticleCount(GAME.Effect* effect)
		{
			return GAME.Effect.GetParticleCount(effect);
		}

		internal static unsafe void SetEffectPaused(GAME.Effect* effect, bool paused)
		{
			GAME.Effect.SetPaused(effect, paused);
		}

		internal static unsafe void UpdateTimer(GAME.Timer* timer, bool reset)
		{
			// A reset restarts the timer before the update, so the total ticks count from this
			// call.
			if (reset)
				timer->Init();
			timer->Update();
		}

		internal static unsafe int GetTimerTicks(GAME.Timer* timer)
		{
			return (int) timer->GetTotalMilliseconds();
		}

		internal static unsafe void UpdateEntity(GAME.Entity* entity, int ticks)
		{
			GAME.Entity.Update(entity, ticks);
		}

		internal static unsafe GAME.DecalSet* GetLevelDecalSet(GAME.Level* level)
		{
			return level->decals;
		}

		internal static unsafe void ClearDecalSet(GAME.DecalSet* decals)
		{
			GAME.DecalSet.Clear(decals);
		}
	}
}
