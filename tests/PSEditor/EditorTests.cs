/*
 * Drives a particle editor window through its private event handlers and reads the resulting
 * native effect data back through pointers, so each test checks both the controls and the emitter
 * data behind them. Each test gets a new class instance, so each one has its own temp folder and
 * form, and Dispose removes both. The constructor fills the folder with an empty texture and
 * shader file, one mesh with two bone lines and one file with none. Timer ticks advance the live
 * effect, and camera, resource and save calls are checked against the backend state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GAME;
using PSEditor;
using Xunit;

namespace Tests.PSEditor
{
	// PSEditor's emitter, scene and file handling through EditorForm and Module1, started in a folder with a texture, a shader and meshes.
	public unsafe class EditorTests : IDisposable
	{
		/// <summary>
		/// A new GUID per instance keeps parallel or repeated runs from sharing a source folder.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "ps" + Guid.NewGuid().ToString("N"));
		readonly EditorForm form;

		public EditorTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "meshes"));
			File.WriteAllText(Path.Combine(dir, "spark.png"), "");
			File.WriteAllText(Path.Combine(dir, "particle.fx"), "");
			// Only this mesh has bone lines; bad.msh has none, which is why InsertEntity later
			// accepts one and refuses the other.
			File.WriteAllText(Path.Combine(dir, "meshes", "man.msh"), "bone root -1 0 0 0\nbone head 0 0 1.8 0\n");
			File.WriteAllText(Path.Combine(dir, "bad.msh"), "nothing\n");
			form = FormTestHelper.Start<EditorForm>(dir);
		}

		public void Dispose()
		{
			// The form is disposed before the folder it was started in is deleted.
			form.Dispose();
			Directory.Delete(dir, true);
		}

		T Get<T>(string field)
		{
			return FormTestHelper.Get<T>(form, field);
		}

		void Call(string handler, EventArgs e = null)
		{
			// The form itself is passed as sender, and a missing argument becomes EventArgs.Empty
			// rather than null.
			FormTestHelper.Call(form, handler, form, e ?? EventArgs.Empty);
		}

		/// <summary>
		/// Both pointers are read again from the form's fields on every access, so they show
		/// whatever the form holds at that moment.
		/// </summary>
		PSBackend* Backend { get { return (PSBackend*)FormTestHelper.Pointer(form, "backend"); } }
		EffectData* Data { get { return (EffectData*)FormTestHelper.Pointer(form, "effectData"); } }
		ListView List { get { return Get<ListView>("emitterList"); } }

		void Select(int i)
		{
			List.Items[i].Selected = true;
			// Setting Selected does not run the handler here, so it is called explicitly, just as
			// a click on the row would call it.
			Call("emitterList_SelectedIndexChanged");
		}

		void Tick(int n)
		{
			for (int i = 0; i < n; i++)
			{
				// Each tick follows a 30 ms pause, so Tick(20) spans at least 600 ms of wall time.
				Thread.Sleep(30);
				Call("timer1_Tick_1");
			}
		}

		[Fact]
		public void EmittersAreCreatedClonedRenamedAndDeleted()
		{
			// Cloning needs a selected emitter, and there is none before any emitter is created.
			Assert.False(Get<Button>("cloneButton").Enabled);
			Call("createButton_Click_1");
			Call("createButton_Click_1");
			Select(0);
			Assert.True(Get<Button>("cloneButton").Enabled);
			Get<TextBox>("emitterNameBox").Text = "Smoke";
			Assert.Equal("Smoke", List.Items[0].Text);
			Assert.Equal("Smoke", RSDK.GetEmitterString(RSDK.GetEmitterPointer(Data, 0), 0));
			Call("cloneButton_Click");
			// The clone is appended at the end of the list with "New " before the source's name,
			// rather than placed next to its source.
			Assert.Equal(new[] { "Smoke", "New Emitter", "New Smoke" }, new[] { List.Items[0].Text, List.Items[1].Text, List.Items[2].Text });
			Assert.Equal(3, RSDK.GetNumEmitters(Data));
			EmitterData* clone = RSDK.GetEmitterPointer(Data, 2);
			Assert.Equal("New Smoke", RSDK.GetEmitterString(clone, 0));
			// The clone gets its own size curve instead of sharing the source's pointer.
			Assert.True(clone->sizeCurve0 != RSDK.GetEmitterPointer(Data, 0)->sizeCurve0);
			Select(1);
			Call("deleteEmittorButton_Click");
			Assert.Equal(2, RSDK.GetNumEmitters(Data));
			Assert.Equal("Smoke", List.Items[0].Text);
			// After a delete nothing is selected, so the buttons that act on a selection are
			// disabled again.
			Assert.False(Get<Button>("deleteEmittorButton").Enabled);
			Assert.False(Get<Button>("shaderPickButton").Enabled);
			Call("createButton_Click_1");
			Select(2);
			Get<TextBox>("emitterNameBox").Text = "Rain";
			// The new emitter is appended after the two that remain, and the name box renames only
			// the selected row.
			Assert.Equal(new[] { "Smoke", "New Smoke", "Rain" }, new[] { List.Items[0].Text, List.Items[1].Text, List.Items[2].Text });
		}

		[Fact]
		public void CloneKeepsLoopingParticleLifeAndImplode()
		{
			Call("createButton_Click_1");
			Select(0);
			Get<NumericUpDown>("particleLifeSpanUpDown").Value = 2.5m;
			Get<CheckBox>("loopingBox").Checked = false;
			// Looping and checkBox1 are set opposite to their defaults, so the clone's values show
			// they were copied.
			Get<CheckBox>("checkBox1").Checked = true;
			Call("cloneButton_Click");
			Select(1);
			Assert.Equal(2.5m, Get<NumericUpDown>("particleLifeSpanUpDown").Value);
			Assert.False(Get<CheckBox>("loopingBox").Checked);
			Assert.True(Get<CheckBox>("checkBox1").Checked);
		}

		[Fact]
		public void SettingsAreStoredAndSelectionFillsTheControls()
		{
			Call("createButton_Click_1");
			Call("createButton_Click_1");
			Select(0);
			Get<ComboBox>("emitterTypeBox").SelectedIndex = 3;
			Get<NumericUpDown>("FPSUpDown").Value = 25;
			Get<NumericUpDown>("emitterLifeSpanUpDown").Value = 4;
			Get<NumericUpDown>("particleLifeSpanUpDown").Value = 2.5m;
			Get<NumericUpDown>("initialYRotUpDown").Value = 90;
			Get<CheckBox>("loopingBox").Checked = false;
			Get<CheckBox>("checkBox1").Checked = true;
			Get<CheckBox>("renderCheckBox").Checked = false;
			foreach (string box in new[] { "emitLocallyBox", "flattenMotionBox", "orientVerticallyBox", "randomOrientationBox", "motionOrientBox", "lightEnabledCheckBox", "lightShadowsCheckBox", "offDuringDayCheckbox", "lightSimpleCheckBox" })
				Get<CheckBox>(box).Checked = true;
			EmitterData* e = RSDK.GetEmitterPointer(Data, 0);
			Assert.Equal(3, RSDK.GetEmitterInt(e, 0));
			Assert.Equal(25, RSDK.GetEmitterInt(e, 1));
			// Emitter life sets the rate curve's domain, and particle life sets both the alpha and
			// friction domains, for example 4 and 2.5 here.
			Assert.Equal(4, e->rateCurve->domain);
			Assert.Equal(2.5f, e->alphaCurve->domain);
			Assert.Equal(2.5f, e->frictionCurve->domain);
			// The unselected emitter keeps the default domain of 10.
			Assert.Equal(10, RSDK.GetEmitterPointer(Data, 1)->rateCurve->domain);
			Assert.Equal(2.5f, RSDK.GetParticleValue(Data, 0, 0));
			Assert.Equal(90, RSDK.GetEmitterFloat(e, 2));
			Assert.False(RSDK.GetEmitterLooping(Data, 0));
			Assert.True(RSDK.GetBoolParticleValue(Data, 0, 3));
			// Unchecking renderCheckBox clears emitter bool 17.
			Assert.False(RSDK.GetEmitterBool(e, 17));
			// All nine boxes are checked only as a group, so this does not pin which box sets
			// which index.
			foreach (int i in new[] { 1, 2, 4, 5, 6, 7, 8, 10, 11 })
				Assert.True(RSDK.GetEmitterBool(e, i));

			Select(1);
			// Selecting another emitter loads its defaults into the controls, and selecting the
			// first again restores every value set above.
			Assert.Equal(0, Get<ComboBox>("emitterTypeBox").SelectedIndex);
			Assert.Equal(10, Get<NumericUpDown>("particleLifeSpanUpDown").Value);
			Assert.False(Get<CheckBox>("lightSimpleCheckBox").Checked);
			Select(0);
			Assert.Equal(3, Get<ComboBox>("emitterTypeBox").SelectedIndex);
			Assert.Equal(4, Get<NumericUpDown>("emitterLifeSpanUpDown").Value);
			Assert.Equal(2.5m, Get<NumericUpDown>("particleLifeSpanUpDown").Value);
			Assert.Equal(90, Get<NumericUpDown>("initialYRotUpDown").Value);
			Assert.False(Get<CheckBox>("loopingBox").Checked);
			Assert.True(Get<CheckBox>("lightSimpleCheckBox").Checked);
			Assert.False(Get<CheckBox>("renderCheckBox").Checked);
		}

		[Fact]
		public void ResourcesArePickedFromTheSourceFolderAndDecalsCleared()
		{
			Call("createButton_Click_1");
			Select(0);
			Assert.True(form.SetResource(1, Path.Combine(dir, "spark.png")));
			// The path climbs out of meshes and back, and it is accepted because it still resolves
			// inside the source folder.
			Assert.True(form.SetResource(3, Path.Combine(dir, "meshes", "..", "spark.png")));
			// A folder outside the source folder is refused.
			Assert.False(form.SetResource(2, Path.GetTempPath()));
			Assert.Equal("spark.png", Get<System.Windows.Forms.Label>("textureLabel").Text);
			// Setting the texture leaves the shader label at its empty text.
			Assert.Equal("[No Shader]", Get<System.Windows.Forms.Label>("shaderLabel").Text);
			Assert.Equal("spark.png", RSDK.GetEmitterString(RSDK.GetEmitterPointer(Data, 0), 3));

			// Particles that reach the ground leave decals there; Clear removes them.
			Vec2* heavy = stackalloc Vec2[1];
			// A single gravity point with y of 5 pulls the particles down fast enough to reach the
			// ground within 20 ticks.
			heavy->y = 5;
			RSDK.GetEmitterPointer(Data, 0)->gravityCurve->SetPoints(heavy, 1);
			Tick(20);
			DecalSet* decals = global::PSEditor.Module1.GetLevelDecalSet(Backend->level);
			Assert.NotEmpty(DecalSet.Decals(decals));
			Call("dropDecalClearButton_Click");
			Assert.Empty(DecalSet.Decals(decals));
		}

		[Fact]
		public void RunPauseFlightAndDebugLinesDriveTheLiveEffect()
		{
			Call("createButton_Click_1");
			Tick(10);
			int count = int.Parse(Get<System.Windows.Forms.Label>("numParticlesLabel").Text);
			Assert.True(count > 0);
			Assert.True(int.Parse(Get<System.Windows.Forms.Label>("maxParticlesLabel").Text) >= count);
			Get<CheckBox>("pauseCheckBox").Checked = true;
			// Once paused, the count is read straight from the effect; three more ticks leave the
			// label at that same number.
			count = GAME.Effect.GetParticleCount(Backend->effect);
			Tick(3);
			Assert.Equal(count.ToString(), Get<System.Windows.Forms.Label>("numParticlesLabel").Text);
			Call("runSystemButton_Click");
			// Running the system restarts the effect, so both the live count and the peak count
			// drop to 0.
			Assert.Equal(0, GAME.Effect.GetParticleCount(Backend->effect));
			Assert.Equal(0, global::PSEditor.Module1.GetPeakParticleCount(Backend));
			Get<CheckBox>("pauseCheckBox").Checked = false;
			Get<CheckBox>("simFlightBox").Checked = true;
			Tick(3);
			Assert.NotEqual(0, Backend->flight);
			Get<CheckBox>("debugLinesBox").Checked = false;
			Assert.False(RSDK.GetEmitterBool(RSDK.GetEmitterPointer(Data, 0), 16));
		}

		[Fact]
		public void ParticleLifeChangeShortensLiveParticlesWithoutRunSystem()
		{
			Call("createButton_Click_1");
			Select(0);
			Tick(20);
			int count = GAME.Effect.GetParticleCount(Backend->effect);
			// Lowering particle life to 0.1 s removes live particles within one tick, without a
			// restart.
			Get<NumericUpDown>("particleLifeSpanUpDown").Value = 0.1m;
			Tick(1);
			Assert.True(GAME.Effect.GetParticleCount(Backend->effect) < count);
		}

		[Fact]
		public void MouseAndButtonsMoveTheCamera()
		{
			Call("renderBox_MouseDown", new MouseEventArgs(MouseButtons.Right, 1, 10, 10, 0));
			Call("renderBox_MouseMove", new MouseEventArgs(MouseButtons.Right, 0, 20, 30, 0));
			Call("renderBox_MouseUp", new MouseEventArgs(MouseButtons.Right, 1, 20, 30, 0));
			// A right drag of 10 px across and 20 px down turns yaw from its reset value of 30° to
			// 40° and pitch from 0 to −20°, one degree per pixel.
			Assert.Equal(40 * Math.PI / 180, Backend->yaw, 4);
			Assert.Equal(-20 * Math.PI / 180, Backend->pitch, 4);
			Call("renderBox_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, 30, 0));
			Call("renderBox_MouseMove", new MouseEventArgs(MouseButtons.Left, 0, 70, 80, 0));
			// A left drag of 50 px each way moves both pan values from 0 to 1.5.
			Assert.Equal(1.5f, Backend->panX, 4);
			Assert.Equal(1.5f, Backend->panY, 4);
			Call("renderBox_MouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
			// One wheel notch out (delta −120) moves the distance from 15 to 16.2.
			Assert.Equal(16.2f, Backend->distance, 4);
			Call("resetCameraButton_Click");
			Assert.Equal(30 * Math.PI / 180, Backend->yaw, 4);
			// Only the sum of pitch and the two pans is checked against 0.
			Assert.Equal(0, Backend->pitch + Backend->panX + Backend->panY);
			Assert.Equal(15, Backend->distance);
		}

		[Fact]
		public void OptionsPlaceEntityBackgroundImageAndReloadResources()
		{
			Assert.False(form.InsertEntity(Path.Combine(dir, "bad.msh")));
			Assert.True(form.InsertEntity(Path.Combine(dir, "meshes", "man.msh")));
			Assert.True(Backend->entity != null);
			// The mesh name is stored relative to the source folder, with a forward slash.
			Assert.Equal("meshes/man.msh", Backend->entity->GetMeshName());
			ResourceManager* resources = RSDK.GetResourceManager(*RSDK.gameInstance);
			File.WriteAllText(Path.Combine(dir, "meshes", "man.msh"), "bone root -1 0 0 0\nbone a 0 0 1 0\nbone b 1 0 2 0\n");
			// The mesh file gets a third bone on disk, and menuItem4 reloads it, so the cached
			// mesh shows 3 bones.
			Call("menuItem4_Click");
			Assert.Equal(3, ResourceManager.GetMesh(resources, "meshes/man.msh").Bones.Count);
			Call("removeEntityItem_Click");
			Assert.True(Backend->entity == null);
			Assert.Empty(GAME.Region.Entities(Backend->region));

			// The empty shader file is not an image, so it is refused.
			Assert.False(form.InsertBackgroundImage(Path.Combine(dir, "particle.fx")));
			using (Bitmap b = new Bitmap(64, 64))
			{
				using (Graphics g = Graphics.FromImage(b))
					g.Clear(System.Drawing.Color.FromArgb(255, 10, 200, 30));
				b.Save(Path.Combine(dir, "sky.png"));
			}
			Assert.True(form.InsertBackgroundImage(Path.Combine(dir, "sky.png")));
			Tick(1);
			System.Drawing.Color shown = ((Bitmap)Get<PictureBox>("renderBox").Image).GetPixel(5, 5);
			// The checks on the green and red channels leave room for scaling or blending; the
			// message shows the colour found.
			Assert.True(shown.G > 180 && shown.R < 30, shown.ToString());
		}

		[Fact]
		public void SaveWritesEveryEmitterWithNameSettingsAndCurves()
		{
			Call("createButton_Click_1");
			Call("createButton_Click_1");
			Select(1);
			Get<TextBox>("emitterNameBox").Text = "Fire";
			Get<NumericUpDown>("FPSUpDown").Value = 30;
			Get<CheckBox>("lightEnabledCheckBox").Checked = true;
			form.SetResource(1, Path.Combine(dir, "spark.png"));
			RSDK.GetEmitterPointer(Data, 1)->rateCurve->AddPoint(1, 40);
			string path = Path.Combine(dir, "a long file name.eff");
			form.SaveAs(path);
			string[] text = File.ReadAllLines(path);
			int fire = Array.IndexOf(text, "emitter Fire");
			// The first emitter's line follows a single line before it.
			Assert.Equal("emitter New Emitter", text[1]);
			Assert.True(fire > 1);
			// The FPS value is written as emitter int 1, two lines below its emitter line.
			Assert.Contains("int 1 30", text[fire + 2]);
			Assert.Contains("bool 6 1", text);
			Assert.Contains("texture spark.png", text);
			Assert.Contains("curve rate 10 50 1 0 10 1 10 1 40", text);
			// Each emitter writes its own alpha curve line, and both are still at their defaults.
			Assert.Equal(2, Array.FindAll(text, l => l.StartsWith("curve alpha 10 1 4 0 1 1 0")).Length);

			// Save writes to the same file again; a short name lies in the source folder.
			Get<TextBox>("emitterNameBox").Text = "Smoke";
			form.Save();
			Assert.Contains("emitter Smoke", File.ReadAllLines(path));
			// A bare file name is resolved against the source folder.
			form.SaveAs("b.eff");
			Assert.Contains("emitter Smoke", File.ReadAllLines(Path.Combine(dir, "b.eff")));
		}
	}
}
