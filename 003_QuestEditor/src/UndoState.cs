/*
 * One undo or redo step: what was done to which node, a serialized copy of the node for Change,
 * and the language that was current.
 */
using System.IO;
using Common;

namespace QuestEditor
{
  public class UndoState
  {
    public enum Type
    {
      Change,
      Add,
      Remove,
      MoveUp,
      MoveDown,
      Move
    }

    public UndoState( Type action, QuestNode node, MemoryStream data, Language language )
    {
      this.action = action;
      this.node = node;
      this.data = data;
      this.language = language;
    }

    public Type action;
    public QuestNode node;
    public MemoryStream data;
    public Language language;
  }
}
