/*
 * Runs Module1.WinMain on an STA thread; its result is the exit code.
 */
namespace PSEditor
{
	internal static class Program
	{
		[System.STAThread]
		static unsafe int Main()
		{
			return Module1.WinMain(null, null, null, 1);
		}
	}
}
