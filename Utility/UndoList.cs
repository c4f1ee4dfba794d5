/*
 * The editor's undo and redo stacks.
 */
using System.Collections.Generic;

namespace Utility
{
  public class UndoList<T>
  {
    public void PushUndo( T state )
    {
      undo.Push( state );
    }

    public void PushRedo( T state )
    {
      redo.Push( state );
    }

    public void ClearRedo()
    {
      redo.Clear();
    }

    /// <summary>
    /// Clear empties both stacks, while ClearRedo empties only the redo stack and keeps the undo
    /// history.
    /// </summary>
    public void Clear()
    {
      undo.Clear();
      redo.Clear();
    }

    public bool CanUndo()
    {
      return ( undo.Count > 0 );
    }

    public bool CanRedo()
    {
      return ( redo.Count > 0 );
    }

    /// <summary>
    /// Each stack holds the last state pushed on top, and the two stacks keep separate entries.
    /// </summary>
    Stack<T> undo = new Stack<T>();
    Stack<T> redo = new Stack<T>();
  }
}
