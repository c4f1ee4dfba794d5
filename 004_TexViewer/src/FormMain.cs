/*
 * Main window of the texture viewer. Open reads the file header, then splits the rest of the file
 * into fixed-size blocks, and each block becomes a Frame holding its decoded bitmaps. Three combo
 * boxes then pick the frame, the face and the mip level shown in the picture box. The frames list
 * and the header fields are shared state: Open fills them and DoClose empties them, and Open
 * always calls DoClose first. Each Update method reads the selection of the combo updated before
 * it, so the calls must run in the order frame, face, mip, bitmap. Save As hands the displayed
 * bitmap to DevIL, which FormMain_Load sets up once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Tao.DevIl;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Utility;
using System.Collections.Generic;

/*
A .tex file can contain multiple textures.

Each texture can be:
- A 2D map
- A cubemap (6 faces, left, right, up, down, forward, backward)

Each texture contains several mipmaps.
*/

namespace TexViewer
{
  public partial class FormMain : Form
  {
    /// <summary>
    /// Raw first word of the open file, kept only so the info dialog can show it.
    /// </summary>
    uint fileMagic = 0;
    /// <summary>
    /// Set from the header only in the newer layout; the older layouts leave it at 0.
    /// </summary>
    uint fileVersion = 0;
    int framesPerSecond = 0;

    /// <summary>
    /// One entry per block read by Open, in file order; the frame combo's index is an
    /// index into this list.
    /// </summary>
    List<Frame> frames = new List<Frame>();

    /// <summary>
    /// File name without its directory, or empty after DoClose; Save As uses it as the default
    /// name.
    /// </summary>
    string openFileName;

    #region Constructor & Destructor

    public FormMain()
    {
      InitializeComponent();
    }

    #endregion
    #region Window Events

    /// <summary>
    /// Exit Application
    /// </summary>
    private void miFileExit_Click(object sender, EventArgs e)
    {
      Application.Exit();
    }
    #endregion

    void ErrorMessage(string text)
    {
      MessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Opens a Tex-file; a missing file, or one that ends before its header does, is not valid.
    /// </summary>
    public void Open(string filename)
    {
      try { OpenFile(filename); }
      catch (IOException) { ErrorMessage("The selected file is not a valid .TEX file!"); }
    }

    /// <summary>
    /// Open a Tex-file
    /// </summary>
    /// <param name="filename">filename</param>
    void OpenFile(string filename)
    {
      // Resetting first means a file that fails to parse leaves an empty viewer rather than the
      // previous texture.
      DoClose();
      // Kept in the dialog so Reload and Info also work after a command-line open.
      dialogOpen.FileName = filename;
      // Disposed when the method is left, also when a read throws.
      using BinaryReader reader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));

      fileMagic = reader.ReadUInt32();
      // The low 24 bits hold the type tag and the top byte selects the header layout parsed below.
      uint fileType = fileMagic & 0x00FFFFFF;
      uint fileVersion2 = fileMagic >> 24;

      uint originalMagic = Utils.PackMagic('T', 'E', 'X');
      uint originalVersion = 0x1;
      uint originalVersion2 = 0x2;
      uint knownVersion = 0x58;

      int blockSize = 0;
      if (fileType == originalMagic)
      {
        bool supportedVersion = false;
        // The newer layout carries four more words after the magic, the fourth being a flag word.
        if (fileVersion2 == knownVersion)
        {
          fileVersion = reader.ReadUInt32();
          framesPerSecond = (int)reader.ReadUInt32();
          blockSize = (int)reader.ReadUInt32();
          uint flags = reader.ReadUInt32();
          if ((flags & 0x1) != 0)
          {
            uint skipSize = reader.ReadUInt32();
            // When flag bit 0 is set, the next word is a byte count, and that many bytes are
            // skipped before the first block.
            reader.BaseStream.Seek(skipSize, SeekOrigin.Current);
          }
          supportedVersion = true;
        }
        else if (fileVersion2 == originalVersion || fileVersion2 == originalVersion2)
        {
          // The older layouts have only a frame rate and a block size after the magic.
          fileVersion = 0;
          framesPerSecond = reader.ReadInt32();
          blockSize = reader.ReadInt32();
          supportedVersion = true;
        }
        // This rejects a zero, negative or larger-than-file block size before it is used to
        // allocate buffers; an unrecognised layout leaves it at 0 and lands here too.
        if (blockSize <= 0 || blockSize > reader.BaseStream.Length)
          supportedVersion = false;
        if (supportedVersion)
        {
          uint headerMagic = Utils.PackMagic('D', 'D', 'S');
          uint headerMagicTex = Utils.PackMagic('T', 'E', 'X');
          // Every block has the same blockSize bytes. Reading stops at the first block the file
          // ends within, or whose tag matches neither packed value.
          for (;;) // Load all Textures
          {
            byte[] block = new byte[blockSize];
            int read = reader.Read(block, 0, blockSize);
            if (block == null || read != blockSize) break;

            DDSInfo info = new DDSInfo(block);
            bool headerValid = ((info.magic & 0x00FFFFFF) == headerMagic)|| ((info.magic & 0x00FFFFFF) == headerMagicTex);
            // A top byte of 0x52 is passed to DDSBitmapCollection as the reversed flag; any other
            // value leaves it false.
            bool reversed = ((info.magic >> 24) == 0x52);
            if (!headerValid) break;

            // The whole block goes to the collection, so it is assumed to hold both the header and
            // the pixel data for that frame. A block whose data doesn't fit its header also ends the
            // reading.
            DDSBitmapCollection bitmaps;
            try { bitmaps = new DDSBitmapCollection(info, block, reversed); }
            catch (InvalidDataException) { break; }
            frames.Add(new Frame() { reversed = reversed, info = info, bitmaps = bitmaps, frameSize = blockSize });
          };
        }
        // Zero frames covers every failure above: a bad layout, a bad size or a non-matching first
        // block.
        if (frames.Count > 0)
        {
          // File is valid and we can display it
          OnOpen(filename);
        }
        else
        {
          ErrorMessage("The selected file is not a valid .TEX file!");
        }
      }
      else
      {
        ErrorMessage("The selected file is not a valid .TEX file!");
      }

      reader.Close();
    }

    private void miFileOpen_Click(object sender, EventArgs e)
    {
      if (dialogOpen.ShowDialog() == DialogResult.OK)
        Open(dialogOpen.FileName);
    }

    /// <summary>
    /// Maps the save dialog's 1-based filter index to a DevIL format in filter order; for example,
    /// index 5 (Png) gives IL_PNG, and any unlisted index falls back to PSD.
    /// </summary>
    int GetDevilFormatForFilter(int filterIndex)
    {
      // Get Devil Format:
      int format = Il.IL_PSD;
      switch (dialogSaveAs.FilterIndex)
      {
        case 1:
          format = Il.IL_PSD;
          break;
        case 2:
          format = Il.IL_BMP;
          break;
        case 3:
          format = Il.IL_JPG;
          break;
        case 4:
          format = Il.IL_TGA;
          break;
        case 5:
          format = Il.IL_PNG;
          break;
      }
      return format;
    }

    private void miFileSaveAs_Click(object sender, EventArgs e)
    {
      dialogSaveAs.FileName = Path.GetFileNameWithoutExtension(openFileName);
      if (dialogSaveAs.ShowDialog() == DialogResult.OK)
        SaveAs();
    }

    /// <summary>
    /// Writes the displayed bitmap to the file chosen in the Save As dialog.
    /// </summary>
    void SaveAs()
    {
      {
        // Get Devil Format:
        int format = GetDevilFormatForFilter(dialogSaveAs.FilterIndex);
        if (format == Il.IL_JPG)
          Il.ilSetInteger(Il.IL_JPG_QUALITY, 99); // high quality for jpg
        else if (format == Il.IL_TGA)
          Il.ilSetInteger(Il.IL_TGA_RLE, Il.IL_TRUE); // activate RLE encoding for tga

        // Get bitmap data
        Bitmap bm = (Bitmap)imageTexture.Image;
        // Locking as 32bpp ARGB converts whatever is displayed, colour or alpha view, into one
        // fixed layout.
        System.Drawing.Imaging.BitmapData bmpdata = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height),
                                                         System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                                         System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        // The locked bitmap data is laid out as BGRA in memory.
        byte[] tmp = new byte[bm.Width * bm.Height * 4];
        // At 4 bytes per pixel each row is exactly Width*4 bytes, so one copy takes the whole
        // image; for example, 256x128 copies 131072 bytes.
        Marshal.Copy(bmpdata.Scan0, tmp, 0, bm.Width * bm.Height * 4);
        bm.UnlockBits(bmpdata);
        bmpdata = null;

        // Open with DevIL and save
        int id;
        // A fresh DevIL image is made for each save and deleted afterwards whether or not the save
        // succeeded.
        Il.ilGenImages(1, out id);
        Il.ilBindImage(id);
        if (Il.ilTexImage(bm.Width, bm.Height, 1, 4, Il.IL_BGRA, Il.IL_UNSIGNED_BYTE, tmp))
        {
          if (!Il.ilSave(format, dialogSaveAs.FileName))
            ErrorMessage(String.Format("Couldn't save '{0}'!", Path.GetFileName(dialogSaveAs.FileName)));
        }
        else
          ErrorMessage("Internal error. Couldn't create devil image!");
        Il.ilDeleteImages(1, ref id);
      }
    }

    private void miHelpAbout_Click(object sender, EventArgs e)
    {
      FormAbout dlg = new FormAbout();
      dlg.ShowDialog();
    }

    private void miClose_Click(object sender, EventArgs e)
    {
      DoClose();
    }

    void UpdateFacesControl()
    {
      // The selection is read before Clear because Clear discards it.
      int currentSelIdx = tbcSubImage.SelectedIndex;

      tbcSubImage.Items.Clear();

      var faces = frames[tbcFrame.SelectedIndex].bitmaps.GetFaces();
      // A cubemap always gets the six fixed names, whatever the face count reported.
      if (frames[tbcFrame.SelectedIndex].bitmaps.IsCubemap())
      {
        // Is a cubemap so add names to faces
        tbcSubImage.Items.Add("Left");
        tbcSubImage.Items.Add("Right");
        tbcSubImage.Items.Add("Top");
        tbcSubImage.Items.Add("Bottom");
        tbcSubImage.Items.Add("Front");
        tbcSubImage.Items.Add("Back");
      }
      else
      {
        // No cube map so call the faces 'images'
        for (int f = 0; f < faces.Count; ++f)
          tbcSubImage.Items.Add(String.Format("Image {0}", f));
      }

      // Restore previous selection if possible (if animated or mipmaps are selected this will keep the "face" setting)
      if (currentSelIdx == -1 || currentSelIdx >= tbcSubImage.Items.Count)
        tbcSubImage.SelectedIndex = 0;
      else
        tbcSubImage.SelectedIndex = currentSelIdx;

      // Make sure the control is visible if it could display more than one image
      if (tbcSubImage.Items.Count > 1)
        tbcSubImage.Visible = true;
      else
        tbcSubImage.Visible = false;
    }

    void UpdateMipmapsControl()
    {
      // As with faces, the old mip index is kept when the new list is long enough, so switching
      // frame or face stays on the same level.
      int currentSelIdx = tbcMipMap.SelectedIndex;
      tbcMipMap.Items.Clear();

      // Only face 0's mip sizes are listed, so every face is expected to have as many mips; for
      // example, mips of 64x64, 32x32 and 16x16 give three entries.
      var faces = frames[tbcFrame.SelectedIndex].bitmaps.GetFaces();

      // Get all the mipmaps for the first 'face'
      for (int faceIdx = 0, mipIdx = 0; mipIdx < faces[faceIdx].mips.Count; ++mipIdx)
      {
        Bitmap bitmap = faces[faceIdx].mips[mipIdx].color;
        tbcMipMap.Items.Add(String.Format("{0}x{1}", bitmap.Width, bitmap.Height));
      }

      // Restore previous selection if possible (i.e. if the bitmap is animated or the faces are changed)
      if (currentSelIdx == -1 || currentSelIdx >= tbcMipMap.Items.Count)
        tbcMipMap.SelectedIndex = 0;
      else
        tbcMipMap.SelectedIndex = currentSelIdx;

      // Make sure the control is visible if it could display more than one image
      if (tbcMipMap.Items.Count > 0)
        tbcMipMap.Visible = true;
      else
        tbcMipMap.Visible = false;
    }

    void UpdateBitmapControl()
    {
      // Reads all three combos at once, so it must run after the faces and mipmaps lists have
      // valid selections.
      SelectBitmap(tbcFrame.SelectedIndex, tbcSubImage.SelectedIndex, tbcMipMap.SelectedIndex, miViewAlpha.Checked);
    }

    void UpdateFramesControl()
    {
      tbcFrame.Items.Clear();
      for (int i = 0;i < frames.Count; ++i)
      {
        tbcFrame.Items.Add(String.Format("Frame {0}", i));
      }
      // Choosing index 0 raises tbcFrame_SelectedIndexChanged when the selection changes, which
      // refreshes faces, mipmaps and bitmap before OnOpen's own calls.
      tbcFrame.SelectedIndex = 0;
      if (tbcFrame.Items.Count > 1)
        tbcFrame.Visible = true;
      else
        tbcFrame.Visible = false;
    }

    void OnOpen(string filename)
    {
      tbSaveAs.Enabled = true;
      tbcFrame.Enabled = true;
      tbcMipMap.Enabled = true;
      tbcSubImage.Enabled = true;
      miClose.Enabled = true;
      miFileSaveAs.Enabled = true;
      miViewAlpha.Enabled = true;
      miViewInfo.Enabled = true;
      toolStripSeparator2.Visible = true;

      // Each newly opened file starts in colour view.
      miViewAlpha.Checked = false;

      UpdateFramesControl();
      UpdateFacesControl();
      UpdateMipmapsControl();
      UpdateBitmapControl();

      string info = "2d";
      // The status text describes only frame 0, so a file mixing 2d and cubemap frames is labelled
      // by its first frame.
      if (frames[0].bitmaps.IsCubemap())
      {
        info = "cubemap";
      }
      if (frames.Count > 1) info += ", animated";
      openFileName = Path.GetFileName(filename);
      labelStatus.Text = String.Format("{0} ({1})", openFileName, info);
    }

    /// <summary>
    /// Close file and reset GUI
    /// </summary>
    void DoClose()
    {
      // Hiding the combos and clearing their items together keeps a later Open from reusing stale
      // indexes into an emptied frames list.
      tbSaveAs.Enabled = false;
      tbcFrame.Visible = false;
      tbcMipMap.Visible = false;
      tbcSubImage.Visible = false;
      miClose.Enabled = false;
      miFileSaveAs.Enabled = false;
      miViewAlpha.Checked = false;
      miViewAlpha.Enabled = false;
      miViewInfo.Enabled = false;
      toolStripSeparator2.Visible = false;

      imageTexture.Image = null;
      labelStatus.Text = "No Texture";

      tbcFrame.Items.Clear();
      tbcSubImage.Items.Clear();
      tbcMipMap.Items.Clear();
      frames.Clear();
      openFileName = "";
    }

    #region Window Events

    /// <summary>
    /// Form load
    /// </summary>
    private void FormMain_Load(object sender, EventArgs e)
    {
      // Setup window
      ClientSize = new Size(512, 512);
      CenterToScreen();

      // Setup DEVIL
      Il.ilInit();
      // Overwrite lets Save As replace an existing file. The upper-left origin matches the
      // top-row-first order of the bytes copied from GDI+.
      Il.ilEnable(Il.IL_FILE_OVERWRITE);
      Il.ilEnable(Il.IL_ORIGIN_SET);
      Il.ilSetInteger(Il.IL_ORIGIN_MODE, Il.IL_ORIGIN_UPPER_LEFT);
    }

    /// <summary>
    /// Select Bitmap
    /// </summary>
    private void tbComboMipMap_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateBitmapControl();
      // A different mip level changes the picture box size, so it is centred again.
      OnResize();
    }

    void SelectBitmap(int frame, int face, int mip, bool alpha)
    {
      // The face and mip indexes come from the combos, and both combos were rebuilt from this same
      // frame.
      var faces = frames[frame].bitmaps.GetFaces();
      Bitmap bitmap = (alpha) ? faces[face].mips[mip].alpha : faces[face].mips[mip].color;

      // The picture box is sized to the bitmap so OnResize can centre it; a null bitmap collapses
      // it to 0x0.
      if (bitmap != null)
        imageTexture.Size = new Size(bitmap.Width, bitmap.Height);
      else
        imageTexture.Size = new Size(0, 0);

      // Mono's libgdiplus paints no 24-bit bitmap on a window, so the picture box gets a 32-bit copy.
      imageTexture.Image = (bitmap != null && bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb) ? new Bitmap(bitmap) : bitmap;
      // There is nothing to save while an empty alpha view is shown.
      tbSaveAs.Enabled = miFileSaveAs.Enabled = bitmap != null;
    }

    void OnResize()
    {
      // The image area lies below the menu and toolbar and above the status bar.
      int top = toolbarMain.Height + menuMain.Height;
      int height = ClientSize.Height - top;

      // An image wider than the client area is pinned to the left edge; otherwise it is centred.
      // For example, width 512 and image 256 give Left 128.
      if (imageTexture.Width > ClientSize.Width)
        imageTexture.Left = 0;
      else
        imageTexture.Left = (ClientSize.Width - imageTexture.Width) / 2;

      // Vertically, with a 24-pixel menu, a 30-pixel toolbar and a 22-pixel status bar in a
      // 512-pixel client, a 256-pixel image gets Top 54 + (436 - 256) / 2 = 144.
      if (imageTexture.Height > height - statusbarMain.Height)
        imageTexture.Top = top;
      else
        imageTexture.Top = top + (height - statusbarMain.Height - imageTexture.Height) / 2;
    }

    /// <summary>
    /// Resize
    /// </summary>
    void FormMain_Resize(object sender, EventArgs e)
    {
      OnResize();
    }

    private void miViewAlpha_Click(object sender, EventArgs e)
    {
      UpdateBitmapControl();
    }

    private void infoToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Passes the header fields and the shared frames list that Open filled.
      FormInfo f = new FormInfo(Path.GetFileName(dialogOpen.FileName), fileMagic, fileVersion, framesPerSecond, frames);
      f.ShowDialog();
    }

    private void miFileReload_Click(object sender, EventArgs e)
    {
      // Reload reopens the last file opened.
      if (!String.IsNullOrEmpty(dialogOpen.FileName))
        Open(dialogOpen.FileName);
    }
    #endregion

    private void tbcSubImage_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateMipmapsControl();
      UpdateBitmapControl();
    }

    private void tbcFrame_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Faces are rebuilt before mipmaps because the mip list is read from the new frame's faces.
      UpdateFacesControl();
      UpdateMipmapsControl();
      UpdateBitmapControl();
    }

    private void setFileAssociationToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        FileAssociation.Associate(".tex", "TexViewer.tex", "Grim Dawn Texture", Application.ExecutablePath + ",1", Application.ExecutablePath);
        MessageBox.Show("File association set for .TEX");
      }
      catch (Exception)
      {
        MessageBox.Show("Setting file associations requires the application to be run as administrator!");
        // Any exception is reported as a rights problem, and the menu item stays disabled for the
        // rest of the session.
        miToolsSetFileAssociation.Enabled = false;
      }
    }

    private void installShellExtensionToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        // Runs the registration tool silently, with no window and its output redirected.
        Process process = new Process
        {
          StartInfo =
          {
            FileName = "regsvr32.exe",
            Arguments = "/s texthumbnail64.dll",
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true
          }
        };
        process.Start();
        // Blocks the UI thread until the tool exits.
        process.WaitForExit();
        bool installed = process.ExitCode == 0;
        process.Close();
        MessageBox.Show(installed ? "Shell extension installed!" : "Shell extension could not be installed!");
      }
      catch
      {
        MessageBox.Show("Shell extension could not be installed!");
      }
    }
  }
}
