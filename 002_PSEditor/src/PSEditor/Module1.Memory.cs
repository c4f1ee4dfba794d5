namespace PSEditor
{
	internal partial class Module1
	{
		// operator new: the engine's one allocator (GAME.Memory).
		internal static unsafe void* @new(uint size)
		{
			return GAME.Memory.New(size);
		}
	}
}
