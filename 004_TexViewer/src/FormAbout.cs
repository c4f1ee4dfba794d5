using System;
using System.Drawing;
using System.Reflection;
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
      ClientSize = new Size(280, 110);

      labelText = new Label();
      labelText.Location = new Point(12, 12);
      labelText.Size = new Size(256, 50);
      labelText.Text = String.Format("Texture Viewer\nVersion {0}\nViews .tex textures and saves their images.",
                                     Assembly.GetExecutingAssembly().GetName().Version);

      Button buttonOK = new Button();
      buttonOK.Text = "OK";
      buttonOK.DialogResult = DialogResult.OK;
      buttonOK.Location = new Point(193, 75);

      Controls.Add(labelText);
      Controls.Add(buttonOK);
      AcceptButton = buttonOK;
      CancelButton = buttonOK;
    }
  }
}
