/*
 * The languages a quest holds texts for; enUS is the default editing language.
 */
namespace Common
{
  public enum Language
  {
    enUS,
    deDE,
    frFR,
    esES,
    itIT,
    plPL,
    ruRU
  }

  /// <summary>
  /// How the next condition or action cell edit behaves. Change (the default, 0) adds through the
  /// type picker; Edit and Remove pick an existing item of the cell.
  /// </summary>
  public enum EditMode
  {
    Change,
    Edit,
    Remove
  }

  /// <summary>
  /// Carried in an inline editor's Tag: the index it started at and the object it was opened on.
  /// </summary>
  public class InlineEditorData
  {
    public int selectedIndex;
    public object obj;
  }

  /// <summary>
  /// Keeps the editor's colour settings in the config. The editor has no colour settings of its
  /// own yet (the column colours are fixed in FormMain), so there is nothing to read or write.
  /// </summary>
  public class ColorManager
  {
    public void Read( Utility.IniFile config )
    {
    }

    public void Write( Utility.IniFile config )
    {
    }
  }
}
