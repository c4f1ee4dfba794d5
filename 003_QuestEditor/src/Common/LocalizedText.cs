/*
 * A text held once per language. A language with no text gives "". Written as a bracketed list of
 * language and string pairs, e.g. [ enUS "Find the sword" deDE "Finde das Schwert" ].
 */
using System;
using System.Collections.Generic;
using Utility;

namespace Common
{
  public class LocalizedText
  {
    public string Get( Language language )
    {
      string text;
      return texts.TryGetValue( language, out text ) ? text : "";
    }

    public void Set( Language language, string text )
    {
      texts[language] = text ?? "";
    }

    public void Write( GameWriter writer )
    {
      writer.WriteToken( "[" );

      foreach ( KeyValuePair<Language, string> pair in texts )
      {
        if ( pair.Value != "" )
        {
          writer.WriteToken( pair.Key.ToString() );
          writer.WriteString( pair.Value );
        }
      }

      writer.WriteToken( "]" );
    }

    public void Read( GameReader reader )
    {
      texts.Clear();
      reader.Expect( "[" );

      while ( reader.Peek() != "]" )
      {
        string name = reader.ReadToken();
        Language language;

        if ( Enum.TryParse( name, out language ) == false || Enum.IsDefined( typeof( Language ), language ) == false )
          throw new FormatException( "unknown language " + name );

        Set( language, reader.ReadString() );
      }

      reader.Expect( "]" );
    }

    SortedDictionary<Language, string> texts = new SortedDictionary<Language, string>();
  }
}
