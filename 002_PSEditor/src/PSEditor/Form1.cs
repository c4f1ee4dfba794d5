using System;
using System.Windows.Forms;

namespace PSEditor
{
	// The main window: the MDI container of the editor and its curve windows, with the File menu.
	public class Form1 : System.Windows.Forms.Form
	{
		internal EditorForm editor;

		public Form1()
		{
			this.Text = "PSEditor";
			this.IsMdiContainer = true;
			MenuItem file = new MenuItem("&File");
			file.MenuItems.Add("&Save", (s, e) => editor.Save());
			file.MenuItems.Add("Save &As...", (s, e) => editor.SaveAs());
			file.MenuItems.Add("E&xit", (s, e) => Close());
			this.Menu = new MainMenu(new MenuItem[] { file });
			editor = new EditorForm();
			editor.MdiParent = this;
			editor.Show();
			this.Shown += (s, e) => ClientSize = editor.Size + new System.Drawing.Size(8, 8);
		}
	}
}
