/*
 * A settings file in INI form: [Section] lines followed by key=value lines. The file is read once
 * in the constructor (a missing file or folder reads as empty) and every Write saves the whole file
 * at once, creating its folder when needed, so no separate save call exists.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Utility
{
  /// <summary>
  /// Entries are kept in one list in the order they were first seen. Lookups walk that list and
  /// match section and key without regard to case.
  /// </summary>
  public class IniFile
  {
    public IniFile( string path )
    {
      this.path = path;

      if ( File.Exists( path ) == false )
        return;

      // Keys that come before any [Section] line are filed under the empty section name.
      string section = "";

      foreach ( string raw in File.ReadAllLines( path ) )
      {
        string line = raw.Trim();

        if ( line.StartsWith( "[" ) && line.EndsWith( "]" ) )
          section = line.Substring( 1, line.Length - 2 ).Trim();
        else if ( line.Contains( "=" ) && line.StartsWith( ";" ) == false )
        {
          // The line is split at the first '=', so "a=b=c" gives the key "a" and the value "b=c";
          // lines starting with ';' and lines without '=' are dropped.
          int split = line.IndexOf( '=' );
          // Going through Set means a repeated key keeps its last value.
          Set( section, line.Substring( 0, split ).Trim(), line.Substring( split + 1 ).Trim() );
        }
      }
    }

    /// <summary>
    /// Returns "" when the key is missing.
    /// </summary>
    public string Read( string section, string key )
    {
      return Read( section, key, "" );
    }

    public string Read( string section, string key, string def )
    {
      foreach ( Entry entry in entries )
      {
        if ( string.Equals( entry.section, section, StringComparison.OrdinalIgnoreCase ) && string.Equals( entry.key, key, StringComparison.OrdinalIgnoreCase ) )
          return entry.value;
      }

      return def;
    }

    public int ReadInt( string section, string key, int def )
    {
      int value;
      // A missing key reads as "", which fails to parse, so def is returned.
      return int.TryParse( Read( section, key, "" ), out value ) ? value : def;
    }

    public bool ReadBool( string section, string key, bool def )
    {
      string value = Read( section, key, "" );
      bool result;

      if ( bool.TryParse( value, out result ) )
        return result;

      int number;
      // Besides "True" and "False", a number is accepted and counts as true when it is not zero:
      // "2" gives true.
      return int.TryParse( value, out number ) ? ( number != 0 ) : def;
    }

    public void Write( string section, string key, bool value )
    {
      // bool.ToString writes "True" or "False", which ReadBool parses back.
      Write( section, key, value.ToString() );
    }

    public void Write( string section, string key, string value )
    {
      Set( section, key, value ?? "" );

      Directory.CreateDirectory( Path.GetDirectoryName( Path.GetFullPath( path ) ) );

      List<string> lines = new List<string>();
      List<string> sections = new List<string>();

      // Sections are written in the order they first appeared.
      foreach ( Entry entry in entries )
      {
        if ( sections.Contains( entry.section ) == false )
          sections.Add( entry.section );
      }

      foreach ( string name in sections )
      {
        lines.Add( "[" + name + "]" );

        foreach ( Entry entry in entries )
        {
          if ( entry.section == name )
            lines.Add( entry.key + "=" + entry.value );
        }

        // A blank line follows each section.
        lines.Add( "" );
      }

      // The whole file is rewritten from the entries, so comment lines and dropped lines from the
      // original file are not kept.
      File.WriteAllLines( path, lines );
    }

    void Set( string section, string key, string value )
    {
      foreach ( Entry entry in entries )
      {
        if ( string.Equals( entry.section, section, StringComparison.OrdinalIgnoreCase ) && string.Equals( entry.key, key, StringComparison.OrdinalIgnoreCase ) )
        {
          // Entry is a class, so changing it here changes the item held in the list, and its place
          // in the order stays the same.
          entry.value = value;
          return;
        }
      }

      entries.Add( new Entry { section = section, key = key, value = value } );
    }

    class Entry
    {
      public string section;
      public string key;
      public string value;
    }

    string path;
    List<Entry> entries = new List<Entry>();
  }
}
