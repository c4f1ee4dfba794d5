/*
 * Builds the whole report once, in the constructor: the header lines first, then one block per
 * frame with its size, dimensions, mip count, format, cubemap and reversed flags. The text goes
 * into a read-only monospace box that fills the form above a Close button, which Enter and Esc
 * both trigger.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace TexViewer
{
  /// <summary>
  /// View > Info: the header fields of the open file and the properties of each frame, as text.
  /// </summary>
  public class FormInfo : Form
  {
    internal TextBox textInfo;

    public FormInfo(string fileName, uint fileMagic, uint fileVersion, int framesPerSecond, List<Frame> frames)
    {
      Text = "Info - " + fileName;
      ShowInTaskbar = false;
      MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(360, 300);

      StringBuilder sb = new StringBuilder();
      sb.AppendLine("File: " + fileName);
      // The magic shows as its tag, "TEX", and the layout byte on top of it
      sb.AppendLine(String.Format("Magic: 0x{0:X8} ({1}{2}{3} + 0x{4:X2})", fileMagic, (char)(fileMagic & 0xFF),
                                  (char)((fileMagic >> 8) & 0xFF), (char)((fileMagic >> 16) & 0xFF), fileMagic >> 24));
      sb.AppendLine("Version: " + fileVersion);
      sb.AppendLine("Frames per second: " + framesPerSecond);
      sb.AppendLine("Frames: " + frames.Count);
      for (int i = 0; i < frames.Count; ++i)
      {
        Frame frame = frames[i];
        sb.AppendLine();
        sb.AppendLine(String.Format("Frame {0}", i));
        sb.AppendLine(String.Format("  Size: {0} bytes", frame.frameSize));
        sb.AppendLine(String.Format("  Dimensions: {0}x{1}", frame.info.width, frame.info.height));
        // The mip count is read from the first face only, so every frame needs at least one face.
        sb.AppendLine(String.Format("  Mipmaps: {0}", frame.bitmaps.GetFaces()[0].mips.Count));
        DDSInfo.Compression compression = frame.info.GetCompression();
        // Uncompressed frames show their bits per pixel, such as 32-bit; compressed ones show the
        // Compression name.
        sb.AppendLine("  Format: " + (compression == DDSInfo.Compression.Uncompressed ? frame.info.pixelFormat.rgbBitCount + "-bit" : compression.ToString()));
        sb.AppendLine(String.Format("  Cubemap: {0}", frame.bitmaps.IsCubemap() ? "yes" : "no"));
        sb.AppendLine(String.Format("  Reversed mipmaps: {0}", frame.reversed ? "yes" : "no"));
      }

      textInfo = new TextBox();
      textInfo.Multiline = true;
      textInfo.ReadOnly = true;
      textInfo.ScrollBars = ScrollBars.Vertical;
      textInfo.Dock = DockStyle.Fill;
      textInfo.Font = new Font(FontFamily.GenericMonospace, 9);
      textInfo.Text = sb.ToString();
      // With the box out of the tab order, focus starts on Close.
      textInfo.TabStop = false;

      Button buttonClose = new Button();
      buttonClose.Text = "Close";
      buttonClose.DialogResult = DialogResult.OK;
      buttonClose.Dock = DockStyle.Bottom;

      // Dock layout handles the later-added control first, so the button claims the bottom strip
      // before the text box fills what is left; adding them in the other order would put the box
      // under the button.
      Controls.Add(textInfo);
      Controls.Add(buttonClose);
      AcceptButton = buttonClose;
      CancelButton = buttonClose;
    }
  }
}
