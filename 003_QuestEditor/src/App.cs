/*
 * Holds the editor's single open quest as static state, along with its file path, language and
 * saved flag. New, Open and Close replace that state, while Save and SaveAs fill in zero uids
 * before writing and then mark the quest saved. Save, SaveAs and FixupUids use the quest directly,
 * so they need IsOpen to be true.
 */
using System.Collections.Generic;
using Utility;
using Common;


namespace QuestEditor
{
  public static class App
  {
    public static Quest GetQuest()
    {
      return quest;
    }

    public static string GetQuestPath()
    {
      return questPath;
    }

    public static Language GetLanguage()
    {
      return questLanguage;
    }

    public static void SetQuestLanguage( Language language )
    {
      questLanguage = language;
    }

    public static void SetChanged()
    {
      saved = false;
    }

    public static bool IsSaved()
    {
      return saved;
    }

    public static void New()
    {
      // New drops the old path through Close, so Save returns false until SaveAs supplies a path.
      Close();
      quest = new Quest( random.UInt() );
      quest.AddTask( random.UInt() );
    }

    public static void Close()
    {
      quest = null;
      questPath = null;
      saved = true;
    }

    public static bool Open( string path )
    {
      // Close runs first, so a failed open still leaves no quest loaded.
      Close();

      GameReader reader = new GameReader( path );

      if ( reader.IsOpen() )
      {
        Quest q = new Quest( 0 );
        bool result = q.Read( reader );
  
        if ( result ) 
        {
          // A quest read with a version below 9 starts out unsaved, so IsSaved reports false until
          // it is written again.
          if ( q.GetVersion() < Quest.Version )
            SetChanged();

          quest = q;
          questPath = path;
        }

        return result;
      }

      return false;
    }

    /// <summary>
    /// A uid of zero counts as missing and is replaced with a random value; nodes that are not
    /// objectives are skipped.
    /// </summary>
    private static void FixupUids()
    {
      if ( quest.GetUid() == 0 )
        quest.SetUid( random.UInt() );

      List<QuestNode_Task> tasks = quest.GetTasks();

      for ( int i=0; i<tasks.Count; ++i )
      {
        if ( tasks[i].GetUid() == 0 )
          tasks[i].SetUid( random.UInt() );

        List<QuestNode> nodes = tasks[i].GetObjectives().GetNodes();
        for ( int j=0; j<nodes.Count; ++j )
        {
          QuestNode_Objective objective = nodes[j] as QuestNode_Objective;
          if ((objective != null) && (objective.GetUid() == 0 ))
            objective.SetUid( random.UInt() );
        }
      }
    }

    public static bool Save()
    {
      if ( questPath != null )
      {
        GameWriter writer = new GameWriter( questPath );

        if ( writer.IsOpen() )
        {
          // Uids are filled only once the writer has opened, so a failed open leaves the quest
          // unchanged.
          FixupUids();
          quest.Write( writer );
          saved = true;

          return true;
        }
      }
      return false;
    }

    public static bool SaveAs( string path )
    {
      GameWriter writer = new GameWriter( path );

      if ( writer.IsOpen() )
      {
        FixupUids();
        quest.Write( writer );          
        // The new path is kept only after a successful write.
        questPath = path;
        saved = true;

        return true;
      }
      return false;
    }

    public static bool IsOpen()
    {
      return ( quest != null );
    }

    static Quest quest = null;
    static string questPath = null;
    static Language questLanguage = Language.enUS;
    static bool saved = true;
    
    public static RndGen random = new RndGen();
  }
}
