/*
 * Tools > Custom Dictionary: lists the custom dictionary's words. Remove takes the selected words
 * out of the list; OK reports them through GetRemovedWords.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
  public class FormDictionary : Form
  {
    /// <summary>
    /// The words are shown sorted whatever their order in the list, and several can be selected at
    /// once for Remove.
    /// </summary>
    public FormDictionary( List<string> words )
    {
      Text = "Custom Dictionary";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      ClientSize = new Size( 300, 300 );

      listWords = new ListBox { Location = new Point( 12, 12 ), Size = new Size( 276, 238 ), SelectionMode = SelectionMode.MultiExtended, Sorted = true };
      listWords.Items.AddRange( words.ToArray() );

      Button remove = new Button { Text = "Remove", Location = new Point( 12, 262 ) };
      // Remove changes only the dialog's list; the caller sees the result through GetRemovedWords.
      remove.Click += buttonRemove_Click;

      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point( 132, 262 ) };
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point( 213, 262 ) };

      Controls.AddRange( new Control[] { listWords, remove, ok, cancel } );
      AcceptButton = ok;
      CancelButton = cancel;
    }

    /// <summary>
    /// The list is returned as it stands, whatever button closed the dialog, so callers check for
    /// OK before using it.
    /// </summary>
    public List<string> GetRemovedWords()
    {
      return removed;
    }

    internal void buttonRemove_Click( object sender, System.EventArgs e )
    {
      // The selection is copied first because removing items from listWords changes SelectedItems,
      // which cannot be changed while it is enumerated.
      List<string> selected = new List<string>();

      foreach ( object item in listWords.SelectedItems )
        selected.Add( (string)item );

      foreach ( string word in selected )
      {
        listWords.Items.Remove( word );
        removed.Add( word );
      }
    }

    internal ListBox listWords;
    /// <summary>
    /// Words in the order they were removed, across all Remove clicks.
    /// </summary>
    List<string> removed = new List<string>();
  }
}
