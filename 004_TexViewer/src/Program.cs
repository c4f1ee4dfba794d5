using System;
using System.Windows.Forms;

namespace TexViewer
{
  static class Program
  {
    /// <summary>
    /// Opens the file given on the command line (the file association passes it), then runs the
    /// main window.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      FormMain form = new FormMain();
      if (args.Length > 0)
        form.Open(args[0]);
      Application.Run(form);
    }
  }
}
