using Microsoft.Win32;

namespace Utility
{
	public static class FileAssociation
	{
		/// <summary>
		/// Registers a file extension for an application in the classes root: the extension names
		/// progId, and progId holds the description, the icon ("path,index") and the open command
		/// that passes the file as the first argument. Throws when the registry can't be written.
		/// </summary>
		public static void Associate(string extension, string progId, string description, string icon, string application)
		{
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(extension))
				key.SetValue("", progId);
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
			{
				key.SetValue("", description);
				using (RegistryKey iconKey = key.CreateSubKey("DefaultIcon"))
					iconKey.SetValue("", icon);
				using (RegistryKey command = key.CreateSubKey(@"shell\open\command"))
					command.SetValue("", "\"" + application + "\" \"%1\"");
			}
		}
	}
}
