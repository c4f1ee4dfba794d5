/*
 * Writes the tokens GameReader reads back: keywords and numbers as they are, uids as eight hex
 * digits, strings in double quotes with a " doubled. The constructor opens (and empties) the file;
 * IsOpen is false when that fails. Close must be called for the data to reach the disk.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Utility
{
  public class GameWriter
  {
    public GameWriter( string path )
    {
      try
      {
        writer = new StreamWriter( path, false, new UTF8Encoding( false ) );
      }
      catch ( Exception )
      {
        writer = null;
      }
    }

    public GameWriter( Stream stream )
    {
      writer = new StreamWriter( stream, new UTF8Encoding( false ) );
    }

    public bool IsOpen()
    {
      return ( writer != null );
    }

    public void WriteToken( string token )
    {
      Separate();
      writer.Write( token );
    }

    public void WriteString( string value )
    {
      Separate();
      writer.Write( "\"" + ( value ?? "" ).Replace( "\"", "\"\"" ) + "\"" );
    }

    public void WriteInt( int value )
    {
      WriteToken( value.ToString( CultureInfo.InvariantCulture ) );
    }

    public void WriteUInt( uint value )
    {
      WriteToken( value.ToString( "X8" ) );
    }

    public void WriteBool( bool value )
    {
      WriteInt( value ? 1 : 0 );
    }

    /// <summary>
    /// Starts a new line indented by depth steps; only for the reader of the file.
    /// </summary>
    public void WriteLine( int depth )
    {
      writer.Write( "\n" + new string( ' ', depth * 2 ) );
      lineStart = true;
    }

    public void Flush()
    {
      writer.Flush();
    }

    public void Close()
    {
      writer.Write( "\n" );
      writer.Close();
    }

    void Separate()
    {
      if ( lineStart == false )
        writer.Write( " " );

      lineStart = false;
    }

    StreamWriter writer;
    bool lineStart = true;
  }
}
