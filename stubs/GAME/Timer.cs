// Plain stand-in for the game engine's timer: a blittable struct over Stopwatch ticks (no handle).
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GAME
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct Timer
	{
		long startTicks;
		long previousTicks;
		long lastTicks;

		public static Timer* Create()
		{
			Timer* t = (Timer*)Marshal.AllocHGlobal(sizeof(Timer));
			t->Init();
			return t;
		}

		public static void Destroy(Timer* t)
		{
			if (t != null)
				Marshal.FreeHGlobal((System.IntPtr)t);
		}

		public void Init()
		{
			startTicks = previousTicks = lastTicks = Stopwatch.GetTimestamp();
		}

		public void Update()
		{
			previousTicks = lastTicks;
			lastTicks = Stopwatch.GetTimestamp();
		}

		// Milliseconds between the last two Updates.
		public float GetElapsedMilliseconds()
		{
			return (float)((lastTicks - previousTicks) * 1000.0 / Stopwatch.Frequency);
		}

		// Milliseconds from Init to the last Update.
		public float GetTotalMilliseconds()
		{
			return (float)((lastTicks - startTicks) * 1000.0 / Stopwatch.Frequency);
		}
	}
}
