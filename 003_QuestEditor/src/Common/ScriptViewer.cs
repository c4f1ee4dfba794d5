/*
 * Finds the script functions of the build directory (or of one mod, <build dir>/mods/<mod>) for
 * the Script Viewer tab and the LuaScript editors. The search starts at the main script
 * (scripts\main.lua) and follows the files it loads with dofile, loadfile or require (a path
 * relative to the build or mod directory, or to the loading file's folder; require "a.b" means
 * a/b.lua). Every "function Name(" line of those files is a function. Paths may use \ or /.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Common
{
  public class ScriptViewer
  {
    public class FunctionInfo
    {
      public string file;
      public int location;
    }

    public ScriptViewer( string resourcePath, string mainScript )
    {
      this.resourcePath = resourcePath ?? "";
      this.mainScript = mainScript;
    }

    /// <summary>
    /// The function names of the mod ("" for the base game), sorted; empty when it has no scripts.
    /// </summary>
    public List<string> GetFunctionNames( string modName )
    {
      List<string> names = new List<string>( Scan( modName ).Keys );
      names.Sort( StringComparer.OrdinalIgnoreCase );

      return names;
    }

    /// <summary>
    /// The file that defines the function and the function's character offset in GetScript's
    /// text, or null for an unknown function.
    /// </summary>
    public FunctionInfo GetFunctionInfo( string modName, string functionName )
    {
      FunctionInfo info;
      return Scan( modName ).TryGetValue( functionName ?? "", out info ) ? info : null;
    }

    /// <summary>
    /// A script's text with \n line ends, or "" when it can't be read.
    /// </summary>
    public string GetScript( string modName, string file )
    {
      try
      {
        return File.ReadAllText( Path.Combine( Root( modName ), Local( file ) ) ).Replace( "\r\n", "\n" );
      }
      catch ( Exception )
      {
        return "";
      }
    }

    string Root( string modName )
    {
      return ( string.IsNullOrEmpty( modName ) ) ? resourcePath : Path.Combine( resourcePath, "mods", modName );
    }

    static string Local( string path )
    {
      return path.Replace( '\\', Path.DirectorySeparatorChar ).Replace( '/', Path.DirectorySeparatorChar );
    }

    Dictionary<string, FunctionInfo> Scan( string modName )
    {
      modName = modName ?? "";

      Dictionary<string, FunctionInfo> functions;
      if ( scanned.TryGetValue( modName, out functions ) )
        return functions;

      functions = new Dictionary<string, FunctionInfo>();
      scanned[modName] = functions;

      if ( resourcePath != "" )
        Visit( modName, Local( mainScript ), functions, new HashSet<string>() );

      return functions;
    }

    void Visit( string modName, string file, Dictionary<string, FunctionInfo> functions, HashSet<string> seen )
    {
      if ( seen.Add( file ) == false || File.Exists( Path.Combine( Root( modName ), file ) ) == false )
        return;

      string text = GetScript( modName, file );

      foreach ( Match match in functionPattern.Matches( text ) )
      {
        string name = match.Groups[2].Value;

        if ( functions.ContainsKey( name ) == false )
          functions[name] = new FunctionInfo { file = file, location = match.Groups[1].Index };
      }

      foreach ( Match match in loadPattern.Matches( text ) )
      {
        string path = match.Groups[1].Value;

        if ( path.EndsWith( ".lua", StringComparison.OrdinalIgnoreCase ) == false )
          path = path.Replace( '.', '/' ) + ".lua";

        path = Local( path );

        string besideFile = Path.Combine( Path.GetDirectoryName( file ), path );
        if ( File.Exists( Path.Combine( Root( modName ), path ) ) == false && File.Exists( Path.Combine( Root( modName ), besideFile ) ) )
          path = besideFile;

        Visit( modName, path, functions, seen );
      }
    }

    static Regex functionPattern = new Regex( @"^[ \t]*(?:local[ \t]+)?(function[ \t]+([A-Za-z_][\w.:]*)[ \t]*\()", RegexOptions.Multiline );
    static Regex loadPattern = new Regex( @"\b(?:dofile|loadfile|require)\s*\(?\s*[""']([^""']+)[""']" );

    string resourcePath;
    string mainScript;
    Dictionary<string, Dictionary<string, FunctionInfo>> scanned = new Dictionary<string, Dictionary<string, FunctionInfo>>();
  }
}
