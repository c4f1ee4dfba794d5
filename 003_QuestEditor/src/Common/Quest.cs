/*
 * The quest document: uid, flags and the node tree (group, quest name, tasks). Its file (.qst) is
 * text read and written through GameReader/GameWriter:
 *   QST 9                    magic and version (a version below 9 opens as unsaved)
 *   quest <uid> <flags>      uid in hex; flags 1 Main Quest, 2 Secondary, 4 Repeatable
 *   group [ texts ]
 *   name [ texts ] <tasks> end
 * where a text list is [ enUS "text" deDE "text" ... ] and a task is
 *   task <uid> <blocker 0/1> <don't propagate 0/1> [ texts ]
 *     description [ texts ]
 *     container Objective|Start|Complete <entries> end   (any number)
 *   end
 * and an entry is
 *   objective|event <uid> [ texts ] conditions And|Or [ <conditions> ] actions [ <actions> ]
 * with each condition or action written as its type and parameters, e.g. LuaScript "FunctionName".
 */
using System;
using System.Collections.Generic;
using Utility;

namespace Common
{
  public class Quest
  {
    [Flags]
    public enum Flag
    {
      None = 0,
      Primary = 1,
      Secondary = 2,
      Repeatable = 4
    }

    public const int Version = 9;

    public Quest( uint uid )
    {
      this.uid = uid;
    }

    public uint GetUid()
    {
      return uid;
    }

    public void SetUid( uint value )
    {
      uid = value;
    }

    /// <summary>
    /// The version the quest was read with; Version for a new quest.
    /// </summary>
    public int GetVersion()
    {
      return version;
    }

    public Flag GetFlags()
    {
      return flags;
    }

    public void SetPrimary( bool value )
    {
      SetFlag( Flag.Primary, value );
    }

    public void SetSecondary( bool value )
    {
      SetFlag( Flag.Secondary, value );
    }

    public void SetRepeatable( bool value )
    {
      SetFlag( Flag.Repeatable, value );
    }

    public QuestNode_Group GetGroup()
    {
      return group;
    }

    public string GetName( Language language )
    {
      return group.GetRoot().GetText( language );
    }

    public List<QuestNode_Task> GetTasks()
    {
      List<QuestNode_Task> tasks = new List<QuestNode_Task>();

      foreach ( QuestNode node in group.GetRoot().GetNodes() )
        tasks.Add( (QuestNode_Task)node );

      return tasks;
    }

    /// <summary>
    /// Adds a task with the default template; the same as GetGroup().GetRoot().AddTask.
    /// </summary>
    public QuestNode_Task AddTask( uint uid )
    {
      return group.GetRoot().AddTask( uid );
    }

    public void RemoveTask( QuestNode_Task task )
    {
      group.GetRoot().GetNodes().Remove( task );
    }

    public void ClearTasks()
    {
      group.GetRoot().GetNodes().Clear();
    }

    /// <summary>
    /// Reads a whole quest file. Anything that is not a quest file gives false.
    /// </summary>
    public bool Read( GameReader reader )
    {
      try
      {
        reader.Expect( "QST" );
        version = reader.ReadInt();
        reader.Expect( "quest" );
        uid = reader.ReadUInt();
        flags = (Flag)reader.ReadInt();

        group.Read( reader );
        group.GetRoot().Read( reader );

        return reader.IsEnd();
      }
      catch ( Exception )
      {
        return false;
      }
    }

    /// <summary>
    /// Writes the quest at the current version and closes the writer.
    /// </summary>
    public void Write( GameWriter writer )
    {
      writer.WriteToken( "QST" );
      writer.WriteInt( Version );
      writer.WriteLine( 0 );
      writer.WriteToken( "quest" );
      writer.WriteUInt( uid );
      writer.WriteInt( (int)flags );

      group.Write( writer );
      group.GetRoot().Write( writer );

      writer.Close();
    }

    void SetFlag( Flag flag, bool value )
    {
      if ( value )
        flags |= flag;
      else
        flags &= ~flag;
    }

    uint uid;
    int version = Version;
    Flag flags = Flag.None;
    QuestNode_Group group = new QuestNode_Group();
  }
}
