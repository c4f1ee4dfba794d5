/*
 * The nodes of a quest as the editor's tree shows them:
 *   QuestNode_Group (the group the quest is listed under)
 *     QuestNode_Quest (the quest's name; its nodes are the tasks)
 *       QuestNode_Task (name, uid, blocker and don't-propagate flags)
 *         QuestNode_Description
 *         QuestNode_ScriptableContainer Objective / Start / Complete
 *           QuestNode_Objective or QuestNode_Event (text, uid, conditions, actions)
 * Every node writes itself, with its children, in the quest file's form and reads that form
 * back; CreateReplicationData and InsertReplicationData use the same form for one node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utility;

namespace Common
{
  public abstract class QuestNode
  {
    public QuestNode GetParent()
    {
      return parent;
    }

    /// <summary>
    /// The node's text in the tree's first column.
    /// </summary>
    public virtual string Description( Language language, string resourcePath, string modName )
    {
      return "";
    }

    public virtual string Condition( Language language, string resourcePath, string modName )
    {
      return "";
    }

    public virtual string Action( Language language, string resourcePath, string modName )
    {
      return "";
    }

    /// <summary>
    /// Swaps the node with the one before it in its parent; nothing happens at the top.
    /// </summary>
    public void MoveUp()
    {
      Move( -1 );
    }

    public void MoveDown()
    {
      Move( 1 );
    }

    public MemoryStream CreateReplicationData()
    {
      MemoryStream stream = new MemoryStream();
      GameWriter writer = new GameWriter( stream );

      Write( writer );
      writer.Flush();

      return stream;
    }

    public void InsertReplicationData( GameReader reader )
    {
      Read( reader );
    }

    internal abstract void Write( GameWriter writer, int depth = 0 );
    internal abstract void Read( GameReader reader );

    /// <summary>
    /// A text as a single tree row, or the placeholder when it is empty.
    /// </summary>
    protected static string Show( string text, string placeholder )
    {
      return ( text.Trim() == "" ) ? placeholder : text.Replace( "\r", "" ).Replace( "\n", " " );
    }

    void Move( int step )
    {
      QuestNodeContainer container = parent as QuestNodeContainer;

      if ( container == null )
        return;

      List<QuestNode> nodes = container.GetNodes();
      int index = nodes.IndexOf( this );

      if ( index < 0 || index + step < 0 || index + step >= nodes.Count )
        return;

      nodes[index] = nodes[index + step];
      nodes[index + step] = this;
    }

    internal QuestNode parent;
  }

  public abstract class QuestNode_Text : QuestNode
  {
    public string GetText( Language language )
    {
      return text.Get( language );
    }

    public void SetText( Language language, string value )
    {
      text.Set( language, value );
    }

    /// <summary>
    /// The word that starts the node in the quest file.
    /// </summary>
    protected abstract string Keyword();

    /// <summary>
    /// The keyword and the text (the group name, the description); entries add their own fields.
    /// </summary>
    internal override void Write( GameWriter writer, int depth = 0 )
    {
      writer.WriteLine( depth );
      writer.WriteToken( Keyword() );
      text.Write( writer );
    }

    internal override void Read( GameReader reader )
    {
      reader.Expect( Keyword() );
      text.Read( reader );
    }

    protected LocalizedText text = new LocalizedText();
  }

  public abstract class QuestNodeContainer : QuestNode
  {
    public int GetNumNodes()
    {
      return nodes.Count;
    }

    public List<QuestNode> GetNodes()
    {
      return nodes;
    }

    protected void AddNode( QuestNode node )
    {
      node.parent = this;
      nodes.Add( node );
    }

    /// <summary>
    /// The child nodes one level deeper and the "end" that closes the container.
    /// </summary>
    protected void WriteNodes( GameWriter writer, int depth )
    {
      foreach ( QuestNode node in nodes )
        node.Write( writer, depth + 1 );

      writer.WriteLine( depth );
      writer.WriteToken( "end" );
    }

    /// <summary>
    /// Reads child nodes up to the closing "end"; create gives the node the next one is read into.
    /// </summary>
    protected void ReadNodes( GameReader reader, Func<QuestNode> create )
    {
      while ( reader.Peek() != "end" )
      {
        QuestNode node = create();
        node.Read( reader );
        AddNode( node );
      }

      reader.Expect( "end" );
    }

    protected List<QuestNode> nodes = new List<QuestNode>();
  }

  public abstract class QuestNodeContainer_Text : QuestNodeContainer
  {
    public string GetText( Language language )
    {
      return text.Get( language );
    }

    public void SetText( Language language, string value )
    {
      text.Set( language, value );
    }

    protected LocalizedText text = new LocalizedText();
  }

  /// <summary>
  /// The tree's top row: the group name. Its only child is the quest row.
  /// </summary>
  public class QuestNode_Group : QuestNode_Text
  {
    public QuestNode_Group()
    {
      root = new QuestNode_Quest();
      root.parent = this;
    }

    public QuestNode_Quest GetRoot()
    {
      return root;
    }

    public override string Description( Language language, string resourcePath, string modName )
    {
      return Show( GetText( language ), "(group name)" );
    }

    protected override string Keyword()
    {
      return "group";
    }

    QuestNode_Quest root;
  }

  /// <summary>
  /// The quest's row: its name, with the tasks as nodes.
  /// </summary>
  public class QuestNode_Quest : QuestNodeContainer_Text
  {
    public QuestNode_Task AddTask( uint uid )
    {
      QuestNode_Task task = new QuestNode_Task( uid );
      AddNode( task );

      return task;
    }

    public override string Description( Language language, string resourcePath, string modName )
    {
      return Show( GetText( language ), "(quest name)" );
    }

    internal override void Write( GameWriter writer, int depth = 0 )
    {
      writer.WriteLine( depth );
      writer.WriteToken( "name" );
      text.Write( writer );
      WriteNodes( writer, depth );
    }

    internal override void Read( GameReader reader )
    {
      reader.Expect( "name" );
      text.Read( reader );

      nodes.Clear();
      ReadNodes( reader, () => new QuestNode_Task( 0 ) );
    }
  }

  /// <summary>
  /// A task: a description, its objectives and its start and completion events. A new task comes
  /// with that template.
  /// </summary>
  public class QuestNode_Task : QuestNodeContainer_Text
  {
    public QuestNode_Task( uint uid )
    {
      this.uid = uid;

      AddNode( new QuestNode_Description() );
      AddNode( new QuestNode_ScriptableContainer( QuestNode_ScriptableContainer.Type.Objective ) );
      AddNode( new QuestNode_ScriptableContainer( QuestNode_ScriptableContainer.Type.Start ) );
      AddNode( new QuestNode_ScriptableContainer( QuestNode_ScriptableContainer.Type.Complete ) );
    }

    public uint GetUid()
    {
      return uid;
    }

    public void SetUid( uint value )
    {
      uid = value;
    }

    public bool GetIsBlocker()
    {
      return blocker;
    }

    public void SetIsBlocker( bool value )
    {
      blocker = value;
    }

    public bool GetDontPropagate()
    {
      return dontPropagate;
    }

    public void SetDontPropagate( bool value )
    {
      dontPropagate = value;
    }

    /// <summary>
    /// The task's objective container (an empty one when the task has none).
    /// </summary>
    public QuestNode_ScriptableContainer GetObjectives()
    {
      foreach ( QuestNode node in nodes )
      {
        QuestNode_ScriptableContainer container = node as QuestNode_ScriptableContainer;

        if ( container != null && container.GetContainerType() == QuestNode_ScriptableContainer.Type.Objective )
          return container;
      }

      return new QuestNode_ScriptableContainer( QuestNode_ScriptableContainer.Type.Objective );
    }

    /// <summary>
    /// True when none of the task's containers holds an objective or event.
    /// </summary>
    public bool IsEmpty()
    {
      foreach ( QuestNode node in nodes )
      {
        if ( node is QuestNode_ScriptableContainer && ( (QuestNode_ScriptableContainer)node ).GetNumNodes() > 0 )
          return false;
      }

      return true;
    }

    public override string Description( Language language, string resourcePath, string modName )
    {
      return Show( GetText( language ), "(task name)" );
    }

    internal override void Write( GameWriter writer, int depth = 0 )
    {
      writer.WriteLine( depth );
      writer.WriteToken( "task" );
      writer.WriteUInt( uid );
      writer.WriteBool( blocker );
      writer.WriteBool( dontPropagate );
      text.Write( writer );
      WriteNodes( writer, depth );
    }

    internal override void Read( GameReader reader )
    {
      reader.Expect( "task" );
      uid = reader.ReadUInt();
      blocker = reader.ReadBool();
      dontPropagate = reader.ReadBool();
      text.Read( reader );

      nodes.Clear();

      QuestNode_Description description = new QuestNode_Description();
      description.Read( reader );
      AddNode( description );
      ReadNodes( reader, () => new QuestNode_ScriptableContainer( QuestNode_ScriptableContainer.Type.Objective ) );
    }

    uint uid;
    bool blocker = false;
    bool dontPropagate = false;
  }

  /// <summary>
  /// The task's journal description.
  /// </summary>
  public class QuestNode_Description : QuestNode_Text
  {
    public override string Description( Language language, string resourcePath, string modName )
    {
      return Show( GetText( language ), "(description)" );
    }

    protected override string Keyword()
    {
      return "description";
    }
  }

  /// <summary>
  /// Holds a task's objectives (Objective) or its events (Start, Complete).
  /// </summary>
  public class QuestNode_ScriptableContainer : QuestNodeContainer
  {
    public enum Type
    {
      Objective,
      Start,
      Complete
    }

    public QuestNode_ScriptableContainer( Type type )
    {
      this.type = type;
    }

    public Type GetContainerType()
    {
      return type;
    }

    /// <summary>
    /// Adds an objective to an objective container and an event to any other.
    /// </summary>
    public QuestNode_Scriptable Add( uint uid )
    {
      QuestNode_Scriptable entry = ( type == Type.Objective ) ? (QuestNode_Scriptable)new QuestNode_Objective() : new QuestNode_Event();
      entry.SetUid( uid );
      AddNode( entry );

      return entry;
    }

    public void Remove( QuestNode_Scriptable entry )
    {
      if ( nodes.Remove( entry ) )
        entry.parent = null;
    }

    public override string Description( Language language, string resourcePath, string modName )
    {
      if ( type == Type.Objective )
        return "Objectives";
      else if ( type == Type.Start )
        return "Start Events";

      return "Complete Events";
    }

    internal override void Write( GameWriter writer, int depth = 0 )
    {
      writer.WriteLine( depth );
      writer.WriteToken( "container" );
      writer.WriteToken( type.ToString() );
      WriteNodes( writer, depth );
    }

    internal override void Read( GameReader reader )
    {
      reader.Expect( "container" );
      type = (Type)Enum.Parse( typeof( Type ), reader.ReadToken() );

      nodes.Clear();
      ReadNodes( reader, () => ( reader.Peek() == "objective" ) ? (QuestNode)new QuestNode_Objective() : new QuestNode_Event() );
    }

    Type type;
  }

  /// <summary>
  /// An objective or event: its text, uid, the conditions that trigger it and the actions it runs.
  /// </summary>
  public abstract class QuestNode_Scriptable : QuestNode_Text
  {
    public uint GetUid()
    {
      return uid;
    }

    public void SetUid( uint value )
    {
      uid = value;
    }

    public ScriptableConditionCollection GetConditions()
    {
      return conditions;
    }

    public ScriptableActionCollection GetActions()
    {
      return actions;
    }

    public override string Condition( Language language, string resourcePath, string modName )
    {
      return conditions.GetDescription( language, resourcePath, modName, false );
    }

    public override string Action( Language language, string resourcePath, string modName )
    {
      return actions.GetDescription( language, resourcePath, modName, false );
    }

    internal override void Write( GameWriter writer, int depth = 0 )
    {
      writer.WriteLine( depth );
      writer.WriteToken( Keyword() );
      writer.WriteUInt( uid );
      text.Write( writer );
      writer.WriteLine( depth + 1 );
      conditions.Write( writer );
      writer.WriteLine( depth + 1 );
      actions.Write( writer );
    }

    internal override void Read( GameReader reader )
    {
      reader.Expect( Keyword() );
      uid = reader.ReadUInt();
      text.Read( reader );
      conditions.Read( reader );
      actions.Read( reader );
    }

    uint uid;
    ScriptableConditionCollection conditions = new ScriptableConditionCollection();
    ScriptableActionCollection actions = new ScriptableActionCollection();
  }

  public class QuestNode_Objective : QuestNode_Scriptable
  {
    public override string Description( Language language, string resourcePath, string modName )
    {
      return Show( GetText( language ), "(objective)" );
    }

    protected override string Keyword()
    {
      return "objective";
    }
  }

  public class QuestNode_Event : QuestNode_Scriptable
  {
    public override string Description( Language language, string resourcePath, string modName )
    {
      return Show( GetText( language ), "(event)" );
    }

    protected override string Keyword()
    {
      return "event";
    }
  }
}
