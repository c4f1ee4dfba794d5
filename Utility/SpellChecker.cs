/*
 * Spell checking for the text editor. The checking itself is handed to WeCantSpell.Hunspell with
 * the en_US Hunspell dictionary (en_US.dic and en_US.aff beside the program, or Debian's package
 * hunspell-en-us in /usr/share/hunspell). Without a dictionary IsEnabled is false and the editor
 * disables its Check Spelling item. The custom dictionary holds extra words that count as spelt
 * right; its file has one word per line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WeCantSpell.Hunspell;

namespace Utility
{
  public class SpellChecker
  {
    public SpellChecker()
    {
      string[] folders = { AppDomain.CurrentDomain.BaseDirectory, "/usr/share/hunspell" };

      foreach ( string folder in folders )
      {
        string dic = Path.Combine( folder, "en_US.dic" );
        string aff = Path.Combine( folder, "en_US.aff" );

        if ( File.Exists( dic ) && File.Exists( aff ) )
        {
          try
          {
            wordList = WordList.CreateFromFiles( dic, aff );
            return;
          }
          catch ( Exception )
          {
            wordList = null;
          }
        }
      }
    }

    public bool IsEnabled()
    {
      return ( wordList != null );
    }

    /// <summary>
    /// Loads the custom dictionary; a missing file leaves it empty.
    /// </summary>
    public void Read( string path )
    {
      customWords.Clear();

      if ( File.Exists( path ) == false )
        return;

      foreach ( string line in File.ReadAllLines( path ) )
      {
        if ( line.Trim() != "" && customWords.Contains( line.Trim() ) == false )
          customWords.Add( line.Trim() );
      }
    }

    public void Write( string path )
    {
      Directory.CreateDirectory( Path.GetDirectoryName( Path.GetFullPath( path ) ) );
      File.WriteAllLines( path, customWords );
    }

    public List<string> GetCustomDictionary()
    {
      return new List<string>( customWords );
    }

    public void RemoveFromDictionary( List<string> words )
    {
      foreach ( string word in words )
        customWords.Remove( word );
    }

    public bool IsCorrect( string word )
    {
      return ( wordList == null || customWords.Contains( word ) || wordList.Check( word ) );
    }

    /// <summary>
    /// Colours every misspelt word of the box red and the rest in the box's own colour. The
    /// caret and selection are kept.
    /// </summary>
    public void Check( RichTextBox box )
    {
      if ( checking == true || wordList == null )
        return;

      checking = true;

      int start = box.SelectionStart;
      int length = box.SelectionLength;

      box.SelectAll();
      box.SelectionColor = box.ForeColor;

      foreach ( Match match in Regex.Matches( box.Text, "[A-Za-z]+(?:'[A-Za-z]+)*" ) )
      {
        if ( IsCorrect( match.Value ) == false )
        {
          box.Select( match.Index, match.Length );
          box.SelectionColor = Color.Red;
        }
      }

      box.Select( start, length );

      checking = false;
    }

    WordList wordList;
    List<string> customWords = new List<string>();
    bool checking = false;
  }
}
