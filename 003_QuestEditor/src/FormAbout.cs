/*
 * Help > About.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuestEditor
{
  /// <summary>
  /// At x 12 with width 276 the label leaves a 12-pixel margin on each side of the 300-pixel client
  /// area.
  /// </summary>
  public class FormAbout : Form
  {
    public FormAbout()
    {
      Text = "About QuestEditor";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      ClientSize = new Size( 300, 134 );

      Label label = new Label { Text = "QuestEditor\n\nEdits quests: tasks, objectives, events, their conditions and actions and their texts in each language.", Location = new Point( 12, 12 ), Size = new Size( 276, 84 ) };
      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point( 213, 102 ) };

      Controls.AddRange( new Control[] { label, ok } );
      // OK is both the accept and the cancel button, so Enter and Esc each close the dialog with
      // DialogResult.OK.
      AcceptButton = ok;
      CancelButton = ok;
    }
  }
}
