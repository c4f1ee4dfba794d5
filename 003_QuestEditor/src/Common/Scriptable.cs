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

  public abstract class ScriptableCondition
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
    public abstract string GetDescription( Language language, string resourcePath, string modName );
    internal abstract void WriteParameters( GameWriter writer );
    internal abstract void ReadParameters( GameReader reader );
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

  public abstract class ScriptableAction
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
    public abstract string GetDescription( Language language, string resourcePath, string modName );
    internal abstract void WriteParameters( GameWriter writer );
    internal abstract void ReadParameters( GameReader reader );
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
  /// The conditions of one objective or event, joined by AND or OR.
  /// </summary>
  public class ScriptableConditionCollection
  {
    public bool IsEmpty()
    {
      return ( conditions.Count == 0 );
    }

    public int GetCount()
    {
      return conditions.Count;
    }

    /// <summary>
    /// Null when the index is out of range.
    /// </summary>
    public ScriptableCondition GetCondition( int index )
    {
      return ( index >= 0 && index < conditions.Count ) ? conditions[index] : null;
    }

    public void Add( ScriptableCondition condition )
    {
      conditions.Add( condition );
    }

    public void Remove( ScriptableCondition condition )
    {
      conditions.Remove( condition );
    }

    /// <summary>
    /// Puts the new condition where the old one was.
    /// </summary>
    public void Replace( ScriptableCondition old, ScriptableCondition condition )
    {
      int index = conditions.IndexOf( old );

      if ( index >= 0 )
        conditions[index] = condition;
      else
        conditions.Add( condition );
    }

    public void Clear()
    {
      conditions.Clear();
    }

    public ScriptableConditionOperator GetOperator()
    {
      return op;
    }

    public void SetOperator( ScriptableConditionOperator value )
    {
      op = value;
    }

    /// <summary>
    /// The conditions joined by the operator: on one line for the cell, one per line when full.
    /// </summary>
    public string GetDescription( Language language, string resourcePath, string modName, bool full )
    {
      if ( full && conditions.Count == 0 )
        return "None";

      List<string> parts = new List<string>();

      foreach ( ScriptableCondition condition in conditions )
        parts.Add( ( full ? "Lua script: " : "" ) + condition.GetDescription( language, resourcePath, modName ) );

      return string.Join( full ? "\n" + op.ToString().ToUpper() + "\n" : " " + op.ToString().ToUpper() + " ", parts );
    }

    internal void Write( GameWriter writer )
    {
      writer.WriteToken( "conditions" );
      writer.WriteToken( op.ToString() );
      writer.WriteToken( "[" );

      foreach ( ScriptableCondition condition in conditions )
      {
        writer.WriteToken( condition.GetConditionType().ToString() );
        condition.WriteParameters( writer );
      }

      writer.WriteToken( "]" );
    }

    internal void Read( GameReader reader )
    {
      reader.Expect( "conditions" );
      op = (ScriptableConditionOperator)Enum.Parse( typeof( ScriptableConditionOperator ), reader.ReadToken() );
      conditions.Clear();
      reader.Expect( "[" );

      while ( reader.Peek() != "]" )
      {
        ScriptableCondition condition = ScriptableCondition.Create( (ScriptableCondition.Type)Enum.Parse( typeof( ScriptableCondition.Type ), reader.ReadToken() ) );
        condition.ReadParameters( reader );
        conditions.Add( condition );
      }

      reader.Expect( "]" );
    }

    List<ScriptableCondition> conditions = new List<ScriptableCondition>();
    ScriptableConditionOperator op = ScriptableConditionOperator.And;
  }

  /// <summary>
  /// The actions of one objective or event, run in order.
  /// </summary>
  public class ScriptableActionCollection
  {
    public bool IsEmpty()
    {
      return ( actions.Count == 0 );
    }

    public int GetCount()
    {
      return actions.Count;
    }

    /// <summary>
    /// Null when the index is out of range.
    /// </summary>
    public ScriptableAction GetAction( int index )
    {
      return ( index >= 0 && index < actions.Count ) ? actions[index] : null;
    }

    public void Add( ScriptableAction action )
    {
      actions.Add( action );
    }

    public void Remove( ScriptableAction action )
    {
      actions.Remove( action );
    }

    public void Replace( ScriptableAction old, ScriptableAction action )
    {
      int index = actions.IndexOf( old );

      if ( index >= 0 )
        actions[index] = action;
      else
        actions.Add( action );
    }

    public void Clear()
    {
      actions.Clear();
    }

    public string GetDescription( Language language, string resourcePath, string modName, bool full )
    {
      if ( full && actions.Count == 0 )
        return "None";

      List<string> parts = new List<string>();

      foreach ( ScriptableAction action in actions )
        parts.Add( ( full ? "Lua script: " : "" ) + action.GetDescription( language, resourcePath, modName ) );

      return string.Join( full ? "\n" : ", ", parts );
    }

    internal void Write( GameWriter writer )
    {
      writer.WriteToken( "actions" );
      writer.WriteToken( "[" );

      foreach ( ScriptableAction action in actions )
      {
        writer.WriteToken( action.GetActionType().ToString() );
        action.WriteParameters( writer );
      }

      writer.WriteToken( "]" );
    }

    internal void Read( GameReader reader )
    {
      reader.Expect( "actions" );
      actions.Clear();
      reader.Expect( "[" );

      while ( reader.Peek() != "]" )
      {
        ScriptableAction action = ScriptableAction.Create( (ScriptableAction.Type)Enum.Parse( typeof( ScriptableAction.Type ), reader.ReadToken() ) );
        action.ReadParameters( reader );
        actions.Add( action );
      }

      reader.Expect( "]" );
    }

    List<ScriptableAction> actions = new List<ScriptableAction>();
  }
}
