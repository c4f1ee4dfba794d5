/*
 * Builds the particle effect editor: it creates three file systems on the current folder, the game
 * instance, render window, effect, effect data and backend, and a native string for the current
 * file, then starts a timer that updates, renders and shows particle counts. Selecting an emitter
 * copies its fields into the controls, while the name box and resource pickers write back into the
 * emitter data. Resources and inserted meshes are named by their path relative to the source
 * folder, and files elsewhere are refused. SaveAs stores the chosen path in the native string, in
 * its inline or heap form, before calling Save.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GAME;

namespace PSEditor
{
	public partial class EditorForm
	{
		// Resource kinds by their index in the emitter's strings.
		const int TextureResource = 1, ShaderResource = 2, DropDecalResource = 3;

		public unsafe EditorForm()
		{
			InitializeComponent();
			sourceDirectory = Environment.CurrentDirectory;
			fileSystem = FileSystem.Create(sourceDirectory);
			sourceFileSystem = FileSystem.Create(sourceDirectory);
			databaseFileSystem = FileSystem.Create(sourceDirectory);
			*RSDK.gameInstance = Game.Create(fileSystem);
			renderWindow = HwndWindow.Create(renderBox);
			effect = GAME.Effect.Create();
			effectData = EffectData.Create();
			backend = PSBackend.Create(effect, RSDK.GetResourceManager(*RSDK.gameInstance));
			Module1.ResetCamera(backend);
			// 24 bytes for the std.String: text under 16 bytes sits in buf, longer text on the
			// heap at strptr, and a capacity of 16 or more marks the heap form.
			currentFile = (std.String*)Memory.New(24);
			saveEffectDialog = new SaveFileDialog();
			saveEffectDialog.Filter = "Effect files (*.eff)|*.eff|All files (*.*)|*.*";
			saveEffectDialog.InitialDirectory = sourceDirectory;
			// Buttons stay disabled until an emitter is selected.
			DisableButtons(true);
			timer1.Start();
		}

		public void SaveAs()
		{
			if (saveEffectDialog.ShowDialog(this) == DialogResult.OK)
				SaveAs(saveEffectDialog.FileName);
		}

		internal unsafe void SaveAs(string path)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(path);
			// The old heap buffer, its capacity plus the terminator, is freed before the new text
			// goes in.
			if (currentFile->capacity >= 16)
				Memory.Delete(currentFile->strptr, (uint)currentFile->capacity + 1);
			// Example: a 10-byte path goes into buf with capacity 15, while a 40-byte path gets a
			// 41-byte block and capacity 40.
			sbyte* chars = bytes.Length >= 16 ? (sbyte*)Memory.New((uint)bytes.Length + 1) : &currentFile->buf;
			if (bytes.Length >= 16)
				currentFile->strptr = chars;
			for (int i = 0; i < bytes.Length; i++)
				chars[i] = (sbyte)bytes[i];
			chars[bytes.Length] = 0;
			currentFile->length = bytes.Length;
			currentFile->capacity = Math.Max(15, bytes.Length);
			Save();
		}

		unsafe void PreDispose()
		{
			// The tick handler is removed and the timer stopped before the backend and window are
			// destroyed.
			timer1.Tick -= ev;
			timer1.Stop();
			if (components != null)
				components.Dispose();
			PSBackend.Destroy(backend);
			GAME.Effect.Destroy(effect);
			HwndWindow.Destroy(renderWindow);
			FileSystem.Destroy(fileSystem);
			FileSystem.Destroy(sourceFileSystem);
			FileSystem.Destroy(databaseFileSystem);
		}

		private unsafe void timer1_Tick_1(object sender, EventArgs e)
		{
			// The effect advances by the nominal interval, not by measured time.
			Module1.Update(backend, timer1.Interval);
			PSBackend.RenderFrame(backend, renderWindow);
			numParticlesLabel.Text = Module1.UpdateParticleCount(backend).ToString();
			maxParticlesLabel.Text = Module1.GetPeakParticleCount(backend).ToString();
		}

		private unsafe void emitterList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With nothing selected, the controls keep their values.
			if (emitterList.SelectedItems.Count == 0)
				return;
			// Kept so the name and resource handlers know which emitter to write.
			selectedEmitterItem = emitterList.SelectedItems[0];
			int index = selectedEmitterItem.Index;
			EmitterData* data = RSDK.GetEmitterPointer(effectData, index);
			DisableButtons(false);
			// Setting the name fires emitterNameBox_TextChanged, which writes the same name back
			// to the emitter and the list item.
			emitterNameBox.Text = RSDK.GetEmitterString(data, 0);
			emitterTypeBox.SelectedIndex = RSDK.GetEmitterInt(data, 0);
			FPSUpDown.Value = RSDK.GetEmitterInt(data, 1);
			// The emitter life span shows the domain of its rate curve.
			emitterLifeSpanUpDown.Value = (decimal)data->rateCurve->domain;
			loopingBox.Checked = RSDK.GetEmitterLooping(effectData, index);
			checkBox1.Checked = RSDK.GetBoolParticleValue(effectData, index, 3);
			renderCheckBox.Checked = RSDK.GetEmitterBool(data, 17);
			emitLocallyBox.Checked = RSDK.GetEmitterBool(data, 1);
			flattenMotionBox.Checked = RSDK.GetEmitterBool(data, 5);
			initialXRotUpDown.Value = (decimal)RSDK.GetEmitterFloat(data, 1);
			initialYRotUpDown.Value = (decimal)RSDK.GetEmitterFloat(data, 2);
			initialZRotUpDown.Value = (decimal)RSDK.GetEmitterFloat(data, 3);
			particleLifeSpanUpDown.Value = (decimal)RSDK.GetParticleValue(effectData, index, 0);
			orientVerticallyBox.Checked = RSDK.GetEmitterBool(data, 10);
			randomOrientationBox.Checked = RSDK.GetEmitterBool(data, 4);
			motionOrientBox.Checked = RSDK.GetEmitterBool(data, 2);
			lightEnabledCheckBox.Checked = RSDK.GetEmitterBool(data, 6);
			lightShadowsCheckBox.Checked = RSDK.GetEmitterBool(data, 7);
			offDuringDayCheckbox.Checked = RSDK.GetEmitterBool(data, 8);
			lightSimpleCheckBox.Checked = RSDK.GetEmitterBool(data, 11);
			ShowResource(textureLabel, RSDK.GetEmitterString(data, TextureResource), "[No Texture]");
			ShowResource(shaderLabel, RSDK.GetEmitterString(data, ShaderResource), "[No Shader]");
			ShowResource(dropDecalLabel, RSDK.GetEmitterString(data, DropDecalResource), "[No Drop Decal]");
		}

		static void ShowResource(Label label, string name, string none)
		{
			// An empty name shows the placeholder instead.
			label.Text = name.Length > 0 ? name : none;
		}

		private unsafe void emitterNameBox_TextChanged(object sender, EventArgs e)
		{
			RSDK.SetEmitterString(RSDK.GetEmitterPointer(effectData, selectedEmitterItem.Index), 0, emitterNameBox.Text);
			selectedEmitterItem.Text = emitterNameBox.Text;
		}

		private void texturePickButton_Click(object sender, EventArgs e)
		{
			PickResource(TextureResource, "Textures|*.dds;*.tex;*.tga;*.png;*.bmp;*.jpg|All files (*.*)|*.*");
		}

		private void shaderPickButton_Click(object sender, EventArgs e)
		{
			PickResource(ShaderResource, "Shaders|*.fx;*.sha;*.shader|All files (*.*)|*.*");
		}

		private void dropDecalPickButton_Click(object sender, EventArgs e)
		{
			PickResource(DropDecalResource, "Decals|*.dds;*.tex;*.tga;*.png;*.bmp;*.jpg|All files (*.*)|*.*");
		}

		void PickResource(int kind, string filter)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = filter;
				dialog.InitialDirectory = sourceDirectory;
				// The warning means the file lay outside the source folder; a cancelled dialog
				// shows nothing.
				if (dialog.ShowDialog(this) == DialogResult.OK && !SetResource(kind, dialog.FileName))
					MessageBox.Show(this, "Pick a file under " + sourceDirectory, "Pick", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		// Gives the selected emitter the resource (a file under the source folder, named by its path
		// relative to it) and shows it; false if the file lies elsewhere.
		internal unsafe bool SetResource(int kind, string file)
		{
			string name = ResourceName(file);
			if (name == null)
				return false;
			// The label that matches the kind shows the new name.
			RSDK.SetEmitterString(RSDK.GetEmitterPointer(effectData, selectedEmitterItem.Index), kind, name);
			(kind == TextureResource ? textureLabel : kind == ShaderResource ? shaderLabel : dropDecalLabel).Text = name;
			return true;
		}

		// The file's path relative to the source folder, or null if it lies elsewhere.
		string ResourceName(string file)
		{
			// The root gets exactly one trailing separator, so a sibling folder whose name starts
			// the same does not match: with root C:\src, C:\src\fx\smoke.dds becomes fx/smoke.dds
			// and C:\src2\a.dds gives null.
			string root = Path.GetFullPath(sourceDirectory).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(file);
			return full.StartsWith(root) ? full.Substring(root.Length).Replace('\\', '/') : null;
		}

		// Insert Entity: a mesh file from the source folder, placed in the scene.
		private unsafe void menuItem2_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Meshes (*.msh)|*.msh|All files (*.*)|*.*";
				dialog.InitialDirectory = sourceDirectory;
				if (dialog.ShowDialog(this) == DialogResult.OK && !InsertEntity(dialog.FileName))
					MessageBox.Show(this, "Can't load the mesh " + dialog.FileName, "Insert Entity", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		internal unsafe bool InsertEntity(string file)
		{
			string name = ResourceName(file);
			// Files outside the source folder are refused before the backend is asked.
			return name != null && PSBackend.insertEntity(backend, name);
		}

		// Background Color.
		private unsafe void menuItem3_Click(object sender, EventArgs e)
		{
			// Cancelling leaves the background as it is.
			if (colorDialog1.ShowDialog(this) == DialogResult.OK)
				PSBackend.setBackgroundColor(backend, colorDialog1.Color);
		}

		// Insert Background Image.
		private void menuItem5_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Images|*.png;*.bmp;*.jpg;*.jpeg;*.gif|All files (*.*)|*.*";
				dialog.InitialDirectory = sourceDirectory;
				if (dialog.ShowDialog(this) == DialogResult.OK && !InsertBackgroundImage(dialog.FileName))
					MessageBox.Show(this, "Can't load the image " + dialog.FileName, "Insert Background Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		internal unsafe bool InsertBackgroundImage(string file)
		{
			Bitmap image;
			try
			{
				// The image is copied into a new bitmap so that the file is let go when the loaded
				// image is disposed; any load error gives false.
				using (Image loaded = Image.FromFile(file))
					image = new Bitmap(loaded);
			}
			catch (Exception)
			{
				return false;
			}
			PSBackend.setBackgroundImage(backend, image);
			return true;
		}
	}
}
