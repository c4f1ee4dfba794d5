using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;

namespace Tests
{
	// What the form tests share: a form started in its start folder, and private members read or run by reflection.
	static class FormTestHelper
	{
		// A form made and shown with the current directory switched to dir, as the program starts there.
		public static T Start<T>(string dir) where T : Form, new()
		{
			string cwd = Environment.CurrentDirectory;
			Environment.CurrentDirectory = dir;
			try
			{
				T form = new T();
				form.Show();
				return form;
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
			}
		}

		public static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		// A pointer field's value (Mono's reflection reads pointer fields as null).
		public static IntPtr Pointer<T>(T o, string name)
		{
			DynamicMethod read = new DynamicMethod(name, typeof(IntPtr), new[] { typeof(T) }, typeof(T), true);
			ILGenerator il = read.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldfld, typeof(T).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance));
			il.Emit(OpCodes.Ret);
			return (IntPtr)read.Invoke(null, new object[] { o });
		}

		// Runs act, closing each message box it shows; gives the boxes' texts.
		public static List<string> CloseBoxes(Action act)
		{
			var texts = new List<string>();
			var timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.GetType().Name == "MessageBoxForm") { texts.Add(Get<string>(f, "msgbox_text")); f.Close(); break; }
			};
			timer.Start();
			try { act(); } finally { timer.Dispose(); }
			return texts;
		}

		// Runs a method; what it throws comes out as itself.
		public static object Call(object o, string name, params object[] args)
		{
			try
			{
				return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}
	}
}
