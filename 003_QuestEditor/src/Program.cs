/*
 * Entry point. A quest path on the command line (as the .qst file association passes it) is
 * opened before the window runs; FormMain_Shown then shows it.
 */
using System;
using System.Windows.Forms;

namespace QuestEditor
{
  static class Program
  {
    [STAThread]
    static void Main( string[] args )
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault( false );

      if ( args.Length > 0 )
        App.Open( args[0] );

      Application.Run( new FormMain() );
    }
  }
}
