/*
 * A fixed-size dialog with a label describing the viewer and one button that closes it; Enter and
 * Esc both give DialogResult.OK, since that button is the accept and the cancel button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TexViewer
{
  /// <summary>
  /// Help > About: the program's name and version.
  /// </summary>
  public class FormAbout : Form
  {
    internal Label labelText;

    public FormAbout()
    {
      Text = "About Texture Viewer";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(360, 134);

      labelText = new Label();
      labelText.Location = new Point(12, 12);
      // 12 + 336 leaves a 12-pixel margin at the right of the 360-pixel client area too.
      labelText.Size = new Size(336, 84);
      labelText.Text = "Texture Viewer\n\nViews the frames, faces, mip levels and alpha of .tex textures\nand saves the shown image as PSD, BMP, JPG, TGA or PNG.";

      Button buttonOK = new Button();
      buttonOK.Text = "OK";
      buttonOK.DialogResult = DialogResult.OK;
      // At x 273 the default 75-pixel-wide button ends at 348, flush with the label's right edge.
      buttonOK.Location = new Point(273, 102);

      Controls.Add(labelText);
      Controls.Add(buttonOK);
      AcceptButton = buttonOK;
      CancelButton = buttonOK;
    }
  }
}
