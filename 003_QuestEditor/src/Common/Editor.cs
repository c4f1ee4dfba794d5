/*
 * The editors of conditions and actions: the inline pickers the tree puts over a Condition or
 * Action cell, and the dialogs that set an item's parameters.
 * A type picker lists "None" and then the type names (ScriptableCondition.Type or
 * ScriptableAction.Type); its Tag holds the item it was opened on (null to add a new one). A
 * collection picker with change false lists the collection's items, for choosing the one to edit
 * or remove; its Tag holds the collection. With change true it is the type picker for adding one
 * more item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
  public static class Editor
  {
    public static Control GetInlineConditionEditor( Language language, string resourcePath, string modName, ScriptableCondition condition, Rectangle bounds, Color backColor )
    {
      return TypePicker( typeof( ScriptableCondition.Type ), condition, bounds, backColor );
    }

    public static Control GetInlineConditionCollectionEditor( Language language, string resourcePath, string modName, ScriptableConditionCollection collection, Rectangle bounds, Color backColor, bool change )
    {
      if ( change )
        return GetInlineConditionEditor( language, resourcePath, modName, null, bounds, backColor );

      return CollectionPicker( language, resourcePath, modName, collection, bounds, backColor );
    }

    public static Control GetInlineActionEditor( Language language, string resourcePath, string modName, ScriptableAction action, Rectangle bounds, Color backColor )
    {
      return TypePicker( typeof( ScriptableAction.Type ), action, bounds, backColor );
    }

    public static Control GetInlineActionCollectionEditor( Language language, string resourcePath, string modName, ScriptableActionCollection collection, Rectangle bounds, Color backColor, bool change )
    {
      if ( change )
        return GetInlineActionEditor( language, resourcePath, modName, null, bounds, backColor );

      return CollectionPicker( language, resourcePath, modName, collection, bounds, backColor );
    }

    /// <summary>
    /// Opens the condition's parameter dialog; true when the user confirmed and the condition was
    /// changed. functionNames fills the script function list of a LuaScript condition.
    /// </summary>
    public static bool SpawnConditionEditor( ScriptableCondition condition, string resourcePath, string modName, Language language, string[] functionNames )
    {
      ScriptableCondition_LuaScript script = condition as ScriptableCondition_LuaScript;

      return ( script != null ) && SpawnFunctionEditor( "Lua Script Condition", functionNames, script.GetFunction(), script.SetFunction );
    }

    public static bool SpawnActionEditor( ScriptableAction action, string resourcePath, string modName, Language language, string[] functionNames )
    {
      ScriptableAction_LuaScript script = action as ScriptableAction_LuaScript;

      return ( script != null ) && SpawnFunctionEditor( "Lua Script Action", functionNames, script.GetFunction(), script.SetFunction );
    }

    static bool SpawnFunctionEditor( string title, string[] functionNames, string function, Action<string> setFunction )
    {
      using ( FormScriptFunction form = new FormScriptFunction( title, functionNames, function ) )
      {
        if ( form.ShowDialog() != DialogResult.OK )
          return false;

        setFunction( form.GetFunction() );
        return true;
      }
    }

    /// <summary>
    /// "None" and the names of the type enum; the item's type is selected ("None" for no item).
    /// </summary>
    static ComboBox TypePicker( Type types, Scriptable item, Rectangle bounds, Color backColor )
    {
      List<string> items = new List<string>();
      items.Add( "None" );
      items.AddRange( Enum.GetNames( types ) );

      int index = ( item == null ) ? 0 : Convert.ToInt32( item.GetScriptableType() ) + 1;
      return Picker( items, index, item, bounds, backColor );
    }

    static ComboBox CollectionPicker<T>( Language language, string resourcePath, string modName, ScriptableCollection<T> collection, Rectangle bounds, Color backColor ) where T : Scriptable
    {
      List<string> items = new List<string>();
      for ( int i = 0; i < collection.GetCount(); ++i )
        items.Add( collection.Get( i ).GetDescription( language, resourcePath, modName ) );

      return Picker( items, -1, collection, bounds, backColor );
    }

    static ComboBox Picker( List<string> items, int index, object obj, Rectangle bounds, Color backColor )
    {
      ComboBox box = new ComboBox();
      box.DropDownStyle = ComboBoxStyle.DropDownList;
      box.Bounds = bounds;
      box.BackColor = backColor;
      box.Items.AddRange( items.ToArray() );
      box.SelectedIndex = index;
      box.Tag = new InlineEditorData { selectedIndex = index, obj = obj };

      return box;
    }
  }

  /// <summary>
  /// The parameter dialog of a LuaScript condition or action: the script function it calls,
  /// picked from the build directory's functions or typed.
  /// </summary>
  public class FormScriptFunction : Form
  {
    public FormScriptFunction( string title, string[] functionNames, string function )
    {
      Text = title;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      ClientSize = new Size( 360, 96 );

      Label label = new Label { Text = "Script function:", Location = new Point( 12, 14 ), AutoSize = true };
      comboFunction = new ComboBox { Location = new Point( 110, 10 ), Width = 238, DropDownStyle = ComboBoxStyle.DropDown };

      if ( functionNames != null )
        comboFunction.Items.AddRange( functionNames );

      comboFunction.Text = function;

      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point( 192, 60 ) };
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point( 273, 60 ) };

      Controls.AddRange( new Control[] { label, comboFunction, ok, cancel } );
      AcceptButton = ok;
      CancelButton = cancel;
    }

    public string GetFunction()
    {
      return comboFunction.Text.Trim();
    }

    internal ComboBox comboFunction;
  }
}
