/*
 * The conditions that trigger an objective or event and the actions it runs. The only type the
 * editor offers of each is LuaScript: a call of one function of the build directory's scripts.
 * In the quest file a collection is written as
 *   conditions And|Or [ LuaScript "FunctionName" ... ]   and   actions [ LuaScript "FunctionName" ... ]
 */
using System;
using System.Collections.Generic;
using Utility;

namespace Common
{
  public enum ScriptableConditionOperator
  {
    And,
    Or
  }

  /// <summary>
  /// A condition or action: its type, written in the quest file before its parameters.
  /// </summary>
  public abstract class Scriptable
  {
    public abstract string GetDescription( Language language, string resourcePath, string modName );
    internal abstract Enum GetScriptableType();
    internal abstract void WriteParameters( GameWriter writer );
    internal abstract void ReadParameters( GameReader reader );
  }

  public abstract class ScriptableCondition : Scriptable
  {
    /// <summary>
    /// The member names are the items of the inline type picker.
    /// </summary>
    public enum Type
    {
      LuaScript
    }

    public static ScriptableCondition Create( Type type )
    {
      if ( type == Type.LuaScript )
        return new ScriptableCondition_LuaScript();

      return null;
    }

    public abstract Type GetConditionType();

    internal override Enum GetScriptableType()
    {
      return GetConditionType();
    }
  }

  public class ScriptableCondition_LuaScript : ScriptableCondition
  {
    public string GetFunction()
    {
      return function;
    }

    public void SetFunction( string value )
    {
      function = value ?? "";
    }

    public override Type GetConditionType()
    {
      return Type.LuaScript;
    }

    public override string GetDescription( Language language, string resourcePath, string modName )
    {
      return ( function == "" ) ? "(no function)" : function + "()";
    }

    internal override void WriteParameters( GameWriter writer )
    {
      writer.WriteString( function );
    }

    internal override void ReadParameters( GameReader reader )
    {
      function = reader.ReadString();
    }

    string function = "";
  }

  public abstract class ScriptableAction : Scriptable
  {
    public enum Type
    {
      LuaScript
    }

    public static ScriptableAction Create( Type type )
    {
      if ( type == Type.LuaScript )
        return new ScriptableAction_LuaScript();

      return null;
    }

    public abstract Type GetActionType();

    internal override Enum GetScriptableType()
    {
      return GetActionType();
    }
  }

  public class ScriptableAction_LuaScript : ScriptableAction
  {
    public string GetFunction()
    {
      return function;
    }

    public void SetFunction( string value )
    {
      function = value ?? "";
    }

    public override Type GetActionType()
    {
      return Type.LuaScript;
    }

    public override string GetDescription( Language language, string resourcePath, string modName )
    {
      return ( function == "" ) ? "(no function)" : function + "()";
    }

    internal override void WriteParameters( GameWriter writer )
    {
      writer.WriteString( function );
    }

    internal override void ReadParameters( GameReader reader )
    {
      function = reader.ReadString();
    }

    string function = "";
  }

  /// <summary>
  /// The items of a condition or action collection, in order. In the quest file they stand in
  /// brackets after the collection's keyword, each as its type and parameters.
  /// </summary>
  public abstract class ScriptableCollection<T> where T : Scriptable
  {
    public bool IsEmpty()
    {
      return ( items.Count == 0 );
    }

    public int GetCount()
    {
      return items.Count;
    }

    public void Add( T item )
    {
      items.Add( item );
    }

    public void Remove( T item )
    {
      items.Remove( item );
    }

    /// <summary>
    /// Puts the new item where the old one was.
    /// </summary>
    public void Replace( T old, T item )
    {
      int index = items.IndexOf( old );

      if ( index >= 0 )
        items[index] = item;
      else
        items.Add( item );
    }

    public void Clear()
    {
      items.Clear();
    }

    /// <summary>
    /// The items joined by the separator: on one line for the cell, one per line when full.
    /// </summary>
    public string GetDescription( Language language, string resourcePath, string modName, bool full )
    {
      if ( full && items.Count == 0 )
        return "None";

      List<string> parts = new List<string>();

      foreach ( T item in items )
        parts.Add( ( full ? "Lua script: " : "" ) + item.GetDescription( language, resourcePath, modName ) );

      return string.Join( Separator( full ), parts );
    }

    /// <summary>
    /// Null when the index is out of range.
    /// </summary>
    internal T Get( int index )
    {
      return ( index >= 0 && index < items.Count ) ? items[index] : null;
    }

    protected abstract string Separator( bool full );

    /// <summary>
    /// A new item of the type named in the quest file.
    /// </summary>
    protected abstract T Create( string type );

    protected void WriteItems( GameWriter writer )
    {
      writer.WriteToken( "[" );

      foreach ( T item in items )
      {
        writer.WriteToken( item.GetScriptableType().ToString() );
        item.WriteParameters( writer );
      }

      writer.WriteToken( "]" );
    }

    protected void ReadItems( GameReader reader )
    {
      items.Clear();
      reader.Expect( "[" );

      while ( reader.Peek() != "]" )
      {
        T item = Create( reader.ReadToken() );
        item.ReadParameters( reader );
        items.Add( item );
      }

      reader.Expect( "]" );
    }

    List<T> items = new List<T>();
  }

  /// <summary>
  /// The conditions of one objective or event, joined by AND or OR.
  /// </summary>
  public class ScriptableConditionCollection : ScriptableCollection<ScriptableCondition>
  {
    public ScriptableCondition GetCondition( int index )
    {
      return Get( index );
    }

    public ScriptableConditionOperator GetOperator()
    {
      return op;
    }

    public void SetOperator( ScriptableConditionOperator value )
    {
      op = value;
    }

    internal void Write( GameWriter writer )
    {
      writer.WriteToken( "conditions" );
      writer.WriteToken( op.ToString() );
      WriteItems( writer );
    }

    internal void Read( GameReader reader )
    {
      reader.Expect( "conditions" );
      op = (ScriptableConditionOperator)Enum.Parse( typeof( ScriptableConditionOperator ), reader.ReadToken() );
      ReadItems( reader );
    }

    protected override string Separator( bool full )
    {
      return full ? "\n" + op.ToString().ToUpper() + "\n" : " " + op.ToString().ToUpper() + " ";
    }

    protected override ScriptableCondition Create( string type )
    {
      return ScriptableCondition.Create( (ScriptableCondition.Type)Enum.Parse( typeof( ScriptableCondition.Type ), type ) );
    }

    ScriptableConditionOperator op = ScriptableConditionOperator.And;
  }

  /// <summary>
  /// The actions of one objective or event, run in order.
  /// </summary>
  public class ScriptableActionCollection : ScriptableCollection<ScriptableAction>
  {
    public ScriptableAction GetAction( int index )
    {
      return Get( index );
    }

    internal void Write( GameWriter writer )
    {
      writer.WriteToken( "actions" );
      WriteItems( writer );
    }

    internal void Read( GameReader reader )
    {
      reader.Expect( "actions" );
      ReadItems( reader );
    }

    protected override string Separator( bool full )
    {
      return full ? "\n" : ", ";
    }

    protected override ScriptableAction Create( string type )
    {
      return ScriptableAction.Create( (ScriptableAction.Type)Enum.Parse( typeof( ScriptableAction.Type ), type ) );
    }
  }
}
