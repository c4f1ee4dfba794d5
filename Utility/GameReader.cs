/*
 * Reads the tool's text files token by token. The whole file is read in the constructor and the
 * file is closed again, so a later write to the same path is not blocked. A token is a run of
 * characters up to the next whitespace; a token that starts with " runs to the closing " (a
 * doubled "" inside stands for one "), so strings may hold spaces and line breaks. A # outside a
 * string starts a comment that runs to the end of the line. Reading past the end or reading a
 * token of the wrong kind throws FormatException; the caller decides what that means.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Utility
{
  public class GameReader
  {
    public GameReader( string path )
    {
      try
      {
        text = File.ReadAllText( path, Encoding.UTF8 );
      }
      catch ( Exception )
      {
        text = null;
      }
    }

    public GameReader( MemoryStream stream )
    {
      text = Encoding.UTF8.GetString( stream.ToArray() );
    }

    public bool IsOpen()
    {
      return ( text != null );
    }

    public void Reset()
    {
      position = 0;
    }

    public bool IsEnd()
    {
      SkipSpace();
      return ( position >= text.Length );
    }

    /// <summary>
    /// Returns the next token without consuming it, or null at the end.
    /// </summary>
    public string Peek()
    {
      int start = position;
      string token = IsEnd() ? null : ReadToken();
      position = start;
      return token;
    }

    public string ReadToken()
    {
      if ( IsEnd() )
        throw new FormatException( "unexpected end of file" );

      int start = position;

      if ( text[position] == '"' )
        throw new FormatException( "unexpected string" );

      while ( position < text.Length && char.IsWhiteSpace( text[position] ) == false )
        ++position;

      return text.Substring( start, position - start );
    }

    /// <summary>
    /// Reads the next token and throws unless it is the given keyword.
    /// </summary>
    public void Expect( string keyword )
    {
      string token = ReadToken();

      if ( token != keyword )
        throw new FormatException( "expected " + keyword + ", found " + token );
    }

    public string ReadString()
    {
      if ( IsEnd() || text[position] != '"' )
        throw new FormatException( "expected a string" );

      StringBuilder builder = new StringBuilder();

      for ( ++position; ; ++position )
      {
        if ( position >= text.Length )
          throw new FormatException( "unterminated string" );

        if ( text[position] == '"' )
        {
          if ( position + 1 < text.Length && text[position + 1] == '"' )
            ++position;
          else
            break;
        }

        builder.Append( text[position] );
      }

      ++position;

      return builder.ToString();
    }

    public int ReadInt()
    {
      return int.Parse( ReadToken(), NumberStyles.Integer, CultureInfo.InvariantCulture );
    }

    /// <summary>
    /// Unsigned values (uids) are written as hexadecimal.
    /// </summary>
    public uint ReadUInt()
    {
      return uint.Parse( ReadToken(), NumberStyles.HexNumber, CultureInfo.InvariantCulture );
    }

    public bool ReadBool()
    {
      return ( ReadInt() != 0 );
    }

    void SkipSpace()
    {
      while ( position < text.Length )
      {
        if ( char.IsWhiteSpace( text[position] ) )
          ++position;
        else if ( text[position] == '#' )
        {
          while ( position < text.Length && text[position] != '\n' )
            ++position;
        }
        else
          break;
      }
    }

    string text;
    int position = 0;
  }
}
