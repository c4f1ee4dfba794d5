/*
 * Draws the Condition and Action cells in the column's own colour.
 */
using System.Drawing;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace QuestEditor
{
  public class ParamRenderer : BaseRenderer
  {
    public ParamRenderer( Color color )
    {
      this.color = color;
    }

    public override void Render( ListViewItem.ListViewSubItem cell, object rowObject )
    {
      cell.ForeColor = color;
    }

    Color color;
  }
}
