using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using TexViewer;
using Xunit;
using static Tests.FormTestHelper;
using static Tests.TexViewer.TexFile;

namespace Tests.TexViewer
{
	public class FormMainTests
	{
		static Bitmap Shown(FormMain form)
		{
			return (Bitmap)Get<PictureBox>(form, "imageTexture").Image;
		}

		static FormMain OpenForm(string path)
		{
			var form = new FormMain();
			form.Open(path);
			return form;
		}

		// Layout 1: a 2D 32-bit texture with three mips, colour view opaque
		[Fact]
		public void OpenReads2DWithMips()
		{
			var form = OpenForm(Write("mips.tex", 1, 10, Dds(64, 32, 3, Fmt.Rgba32)));
			var mips = Get<List<Frame>>(form, "frames")[0].bitmaps.GetFaces()[0].mips;
			Assert.Equal(new[] { 64, 32, 16 }, mips.ConvertAll(m => m.color.Width).ToArray());
			Assert.Equal(Color.FromArgb(255, 255, 0, 0), Shown(form).GetPixel(0, 0));
			Assert.Equal(Color.FromArgb(255, 255, 255, 255), Shown(form).GetPixel(0, 31));
			Assert.Equal("mips.tex (2d)", Get<ToolStripStatusLabel>(form, "labelStatus").Text);
		}

		// Layout 2: a DXT1 cubemap gives six named faces, each with mips down to 1x1
		[Fact]
		public void OpenReadsDxt1Cubemap()
		{
			var form = OpenForm(Write("cube.tex", 2, 10, Dds(16, 16, 5, Fmt.Dxt1, cube: true)));
			var faces = Get<List<Frame>>(form, "frames")[0].bitmaps.GetFaces();
			Assert.Equal(6, faces.Count);
			Assert.Equal(Color.FromArgb(255, 0, 0, 255), faces[2].mips[1].color.GetPixel(0, 0));
			Assert.Equal(Color.FromArgb(255, 255, 0, 255), faces[5].mips[4].color.GetPixel(0, 0));
			Assert.Equal(1, faces[5].mips[4].color.Width);
			Assert.Equal("Bottom", Get<ToolStripComboBox>(form, "tbcSubImage").Items[3]);
			Assert.Equal("cube.tex (cubemap)", Get<ToolStripStatusLabel>(form, "labelStatus").Text);
		}

		// Layout 0x58 with its skipped bytes: a 24-bit frame and a DXT5 frame with reversed mips
		[Fact]
		public void OpenReadsNewLayoutWithTwoFrames()
		{
			var form = OpenForm(Write("anim.tex", 0x58, 12, Dds(32, 32, 1, Fmt.Rgb24), Dds(32, 32, 2, Fmt.Dxt5, reversed: true)));
			var frames = Get<List<Frame>>(form, "frames");
			Assert.Equal(2, frames.Count);
			Assert.True(frames[1].reversed);
			var mips = frames[1].bitmaps.GetFaces()[0].mips;
			Assert.Equal(32, mips[0].color.Width);
			Assert.Equal(Color.FromArgb(255, 255, 0, 0), mips[0].color.GetPixel(5, 5));
			Assert.Equal(Color.FromArgb(255, 0, 255, 0), mips[1].color.GetPixel(5, 5));
			Assert.Equal(3u, Get<uint>(form, "fileVersion"));
			Assert.Equal("anim.tex (2d, animated)", Get<ToolStripStatusLabel>(form, "labelStatus").Text);
		}

		// A block whose data is shorter than its header says ends the reading; the frames before it stay
		[Fact]
		public void OpenStopsAtTruncatedBlock()
		{
			byte[] bad = Dds(32, 32, 1, Fmt.Rgb24);
			BitConverter.GetBytes(64).CopyTo(bad, 12);
			var form = OpenForm(Write("short.tex", 1, 10, Dds(32, 32, 1, Fmt.Rgb24), bad));
			Assert.Single(Get<List<Frame>>(form, "frames"));
		}

		// A file that ends within its header, or a missing one, is refused with the not-valid box
		[Fact]
		public void OpenRefusesShortOrMissingFile()
		{
			var form = new FormMain();
			string tiny = Path.Combine(Path.GetTempPath(), "tiny.tex");
			File.WriteAllBytes(tiny, new byte[] { (byte)'T', (byte)'E', (byte)'X', 1, 10 });
			foreach (string path in new[] { tiny, Path.Combine(Path.GetTempPath(), "none.tex") })
				Assert.Equal(new[] { "The selected file is not a valid .TEX file!" }, CloseBoxes(() => form.Open(path)));
			Assert.Empty(Get<List<Frame>>(form, "frames"));
			Assert.Throws<EndOfStreamException>(() => Call(form, "OpenFile", tiny));
			using (new FileStream(tiny, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { } // closed also when a read throws
		}

		// Frame, face and mip combos change the picture, which stays centred
		[Fact]
		public void CombosPickFrameFaceAndMip()
		{
			var form = OpenForm(Write("anim.tex", 0x58, 12, Dds(32, 32, 1, Fmt.Rgb24), Dds(32, 32, 2, Fmt.Dxt5, reversed: true)));
			Get<ToolStripComboBox>(form, "tbcFrame").SelectedIndex = 1;
			Assert.Equal(2, Get<ToolStripComboBox>(form, "tbcMipMap").Items.Count);
			Get<ToolStripComboBox>(form, "tbcMipMap").SelectedIndex = 1;
			var box = Get<PictureBox>(form, "imageTexture");
			Assert.Equal(new Size(16, 16), box.Size);
			Assert.Equal(Color.FromArgb(255, 0, 255, 0), Shown(form).GetPixel(0, 0));
			Assert.Equal((form.ClientSize.Width - 16) / 2, box.Left);

			form = OpenForm(Write("cube.tex", 2, 10, Dds(16, 16, 2, Fmt.Dxt1, cube: true)));
			Get<ToolStripComboBox>(form, "tbcSubImage").SelectedIndex = 4;
			Assert.Equal(Color.FromArgb(255, 0, 255, 255), Shown(form).GetPixel(0, 0));
		}

		// View > Alpha shows the alpha channel as grey; a texture without alpha shows nothing,
		// and then there is nothing to save
		[Fact]
		public void AlphaViewToggles()
		{
			var form = OpenForm(Write("mips.tex", 1, 10, Dds(64, 32, 3, Fmt.Rgba32)));
			var alpha = Get<ToolStripMenuItem>(form, "miViewAlpha");
			alpha.PerformClick();
			Assert.Equal(Color.FromArgb(255, 0, 0, 0), Shown(form).GetPixel(0, 0));
			Assert.Equal(Color.FromArgb(255, 255, 255, 255), Shown(form).GetPixel(63, 0));
			alpha.PerformClick();
			Assert.Equal(Color.FromArgb(255, 255, 0, 0), Shown(form).GetPixel(0, 0));

			form = OpenForm(Write("rgb.tex", 1, 10, Dds(8, 8, 1, Fmt.Rgb24)));
			Get<ToolStripMenuItem>(form, "miViewAlpha").PerformClick();
			Assert.Null(Shown(form));
			Assert.False(Get<ToolStripMenuItem>(form, "miFileSaveAs").Enabled);
		}

		// Close empties the viewer; Reload reopens a file opened from the command line
		[Fact]
		public void CloseThenReload()
		{
			var form = OpenForm(Write("mips.tex", 1, 10, Dds(64, 32, 3, Fmt.Rgba32)));
			Call(form, "miClose_Click", form, EventArgs.Empty);
			Assert.Empty(Get<List<Frame>>(form, "frames"));
			Assert.Null(Shown(form));
			Assert.Equal("No Texture", Get<ToolStripStatusLabel>(form, "labelStatus").Text);
			Call(form, "miFileReload_Click", form, EventArgs.Empty);
			Assert.Single(Get<List<Frame>>(form, "frames"));
			Assert.Equal(64, Shown(form).Width);
		}

		// The code under the Save As dialog writes the shown image in each format, top row first
		[Fact]
		public void SaveAsWritesEachFormat()
		{
			var form = OpenForm(Write("mips.tex", 1, 10, Dds(64, 32, 3, Fmt.Rgba32)));
			Call(form, "FormMain_Load", form, EventArgs.Empty);
			var dialog = Get<SaveFileDialog>(form, "dialogSaveAs");
			string dir = Path.Combine(Path.GetTempPath(), "texviewer-tests");
			string[] ext = { "psd", "bmp", "jpg", "tga", "png" };
			string[] magic = { "8BPS", "BM", "\xFF\xD8", "", "\x89PNG" };
			for (int i = 0; i < ext.Length; i++)
			{
				dialog.FileName = Path.Combine(dir, "saved." + ext[i]);
				File.Delete(dialog.FileName);
				dialog.FilterIndex = i + 1;
				Call(form, "SaveAs");
				byte[] data = File.ReadAllBytes(dialog.FileName);
				for (int j = 0; j < magic[i].Length; j++)
					Assert.Equal((byte)magic[i][j], data[j]);
			}
			using (var png = new Bitmap(Path.Combine(dir, "saved.png")))
			{
				Assert.Equal(new Size(64, 32), png.Size);
				Assert.Equal(Color.FromArgb(255, 255, 0, 0), png.GetPixel(0, 0));
				Assert.Equal(Color.FromArgb(255, 255, 255, 255), png.GetPixel(0, 31));
			}
			// TGA: uncompressed 32-bit, bottom row stored first (white), top row last (red, BGRA)
			byte[] tga = File.ReadAllBytes(Path.Combine(dir, "saved.tga"));
			Assert.Equal(new byte[] { 2, 32, 0 }, new[] { tga[2], tga[16], (byte)(tga[17] & 0x20) });
			Assert.Equal(new uint[] { 0xFFFFFFFF, 0xFFFF0000 }, new[] { BitConverter.ToUInt32(tga, 18), BitConverter.ToUInt32(tga, 18 + 31 * 256) });
		}

		// Info lists the header fields and each frame, also after a command-line open
		[Fact]
		public void InfoShowsHeaderAndFrames()
		{
			var form = OpenForm(Write("anim.tex", 0x58, 12, Dds(32, 32, 1, Fmt.Rgb24), Dds(32, 32, 2, Fmt.Dxt5, reversed: true)));
			var info = new FormInfo(Path.GetFileName(Get<OpenFileDialog>(form, "dialogOpen").FileName), Get<uint>(form, "fileMagic"),
				Get<uint>(form, "fileVersion"), Get<int>(form, "framesPerSecond"), Get<List<Frame>>(form, "frames"));
			string text = Get<TextBox>(info, "textInfo").Text;
			foreach (string line in new[] { "File: anim.tex", "Version: 3", "Frames per second: 12", "Frames: 2",
				"Frame 1", "Format: 24-bit", "Format: DXT5", "Mipmaps: 2", "Reversed mipmaps: yes" })
				Assert.Contains(line, text);
		}

		// Help > About
		[Fact]
		public void AboutNamesTheProgram()
		{
			Assert.Contains("Texture Viewer", Get<Label>(new FormAbout(), "labelText").Text);
		}

		// Tools > Set File Association registers .tex with the open command
		[Fact]
		public void FileAssociationRegistersTex()
		{
			string exe = Application.ExecutablePath;
			Utility.FileAssociation.Associate(".tex", "TexViewer.tex", "Texture", exe + ",1", exe);
			try
			{
				Assert.Equal("TexViewer.tex", Registry.ClassesRoot.OpenSubKey(".tex").GetValue(""));
				Assert.Equal(exe + ",1", Registry.ClassesRoot.OpenSubKey(@"TexViewer.tex\DefaultIcon").GetValue(""));
				Assert.Equal("\"" + exe + "\" \"%1\"", Registry.ClassesRoot.OpenSubKey(@"TexViewer.tex\shell\open\command").GetValue(""));
			}
			finally
			{
				Registry.ClassesRoot.DeleteSubKeyTree(".tex", false);
				Registry.ClassesRoot.DeleteSubKeyTree("TexViewer.tex", false);
			}
		}
	}
}
