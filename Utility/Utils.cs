namespace Utility
{
	public static class Utils
	{
		/// <summary>
		/// Packs up to four characters into a file tag, first character in the lowest byte, so that
		/// the result equals the tag's bytes read from a file as a little-endian uint (for example
		/// a DDS fourCC); PackMagic('D','D','S') equals "DDS " read that way with its top byte cleared.
		/// </summary>
		public static uint PackMagic(char a, char b, char c, char d = '\0')
		{
			return (uint)(byte)a | ((uint)(byte)b << 8) | ((uint)(byte)c << 16) | ((uint)(byte)d << 24);
		}
	}
}
