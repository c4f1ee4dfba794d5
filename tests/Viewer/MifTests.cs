/*
 * Tests attach-point editing, gizmo and FFD drags, and MIF save and reload in the Viewer. They
 * call ViewerForm's menu handlers through reflection and the Module1 and ViewerBackend calls
 * directly. MifRig gives each test its own temp folder holding man.msh, a form started there, the
 * mesh loaded and a 400×300 viewport. Assertions read native state by casting pointers at fixed
 * byte offsets, so each offset is tied to the native layout the tests expect. A new rig is built
 * with each MifTests instance and disposed after the test, so no points or physics data carry over
 * between tests.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GAME;
using Viewer;
using Xunit;
using static Tests.FormTestHelper;

namespace Tests.Viewer
{
	// The Viewer started in a folder with a hand-made skeleton mesh (the form's Load runs as at the program's start).
	public unsafe class MifRig : IDisposable
	{
		/// <summary>
		/// A GUID in the folder name keeps rigs apart, and Dispose deletes the folder with
		/// everything the tests saved in it.
		/// </summary>
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "vm" + Guid.NewGuid().ToString("N"));
		public readonly ViewerForm Form;

		public MifRig()
		{
			Directory.CreateDirectory(Dir);
			// The mesh has a bounds line from (-1,0,-1) to (1,2,1) and five bones in the order
			// hips, spine, head, arm, leg. Later expectations such as bone 3, five rigid bodies
			// and the corner (1,2,1) come from this text.
			File.WriteAllText(Path.Combine(Dir, "man.msh"), "bounds -1 0 -1 1 2 1\nbone hips -1 0 1 0\nbone spine 0 0 1.5 0\nbone head 1 0 1.9 0\nbone arm 1 0.5 1.5 0\nbone leg 0 0.2 0.5 0\n");
			Form = Start<ViewerForm>(Dir);
			// Load resolves the bare name "man.msh" from the folder the form was started in.
			Assert.True(ViewerBackend.Load(Backend, "man.msh"));
			((Viewport*)((byte*)Backend + 1880))->width = 400;
			((Viewport*)((byte*)Backend + 1880))->height = 300;
		}

		/// <summary>
		/// The form is disposed before the folder is deleted.
		/// </summary>
		public void Dispose()
		{
			Form.Dispose();
			Directory.Delete(Dir, true);
		}

		public ViewerBackend* Backend { get { return Form.Backend; } }
		/// <summary>
		/// Re-read on each use from the current backend rather than cached.
		/// </summary>
		public MIFManager* Mif { get { return Module1.GetMifManager(Backend); } }

		/// <summary>
		/// Handlers get (null, EventArgs.Empty), as from a menu click.
		/// </summary>
		public void Click(string handler) { Call(Form, handler, null, EventArgs.Empty); }

		/// <summary>
		/// Reads the string at byte offset 56 of the given attach point, the offset the tests
		/// compare with the names the editor gives.
		/// </summary>
		public string Name(uint point) { return Module1.ReadString((std.StdString*)((byte*)Module1.GetAttachPoint(Mif, point) + 56)); }
	}

	/// <summary>
	/// xUnit runs tests in the same collection one after another, never in parallel, so tests in
	/// this collection do not overlap on the Viewer's native state.
	/// </summary>
	[Collection("Viewer")]
	public unsafe class MifTests : IDisposable
	{
		readonly MifRig rig = new MifRig();

		public void Dispose() { rig.Dispose(); }

		AttachPointForm PointForm { get { return Get<AttachPointForm>(rig.Form, "attachPointForm"); } }

		[Fact]
		public void NewAddsAPointOnABoneSelectsItAndShowsTheForm()
		{
			// Two clicks give two points. Names are numbered from 1, so the second point, at index
			// 1, is "AttachPoint2", and it stays selected.
			rig.Click("menuItemAttachPointNew_Click");
			rig.Click("menuItemAttachPointNew_Click");
			Assert.Equal(2, Module1.GetAttachPointCount(rig.Mif));
			Assert.Equal("AttachPoint2", rig.Name(1));
			Assert.Equal(1, Module1.GetSelectedAttachPoint(rig.Mif));
			// A new point starts on bone 0, the first bone line (hips).
			Assert.Equal(0, *(int*)((byte*)Module1.GetAttachPoint(rig.Mif, 1) + 48));
			Assert.True(PointForm.Visible);
			Assert.Equal("AttachPoint2", Get<TextBox>(PointForm, "nameBox").Text);
		}

		[Fact]
		public void SelectListsNamesAndThePropertyFormFollows()
		{
			rig.Click("menuItemAttachPointNew_Click");
			rig.Click("menuItemAttachPointNew_Click");
			// The list is filled from the same name field that Name reads, so list index i matches
			// attach point i.
			SelectAttachPointForm select = new SelectAttachPointForm();
			for (uint i = 0; i < 2; i++)
				select.AddName((sbyte*)((byte*)Module1.GetAttachPoint(rig.Mif, i) + 56));
			Get<ListBox>(select, "nameList").SelectedIndex = 0;
			// The selection change goes to the backend and then to the form by explicit calls, in
			// the order the window makes them.
			Module1.SelectAttachPoint(rig.Backend, select.GetSelectedIndex());
			rig.Form.OnAttachPointSelectionChanged();
			Assert.Equal(0, Module1.GetSelectedAttachPoint(rig.Mif));
			Assert.Equal("AttachPoint1", Get<TextBox>(PointForm, "nameBox").Text);
		}

		[Fact]
		public void PropertiesRenameSetBoneRecordAndOptionAndHideOnClose()
		{
			rig.Click("menuItemAttachPointNew_Click");
			Get<TextBox>(PointForm, "nameBox").Text = "a rather long weapon point name";
			// "arm" is the fourth bone line of man.msh, so the int at offset 48 is later expected
			// to be 3.
			Get<ComboBox>(PointForm, "boneCombo").SelectedItem = "arm";
			Get<TextBox>(PointForm, "recordBox").Text = "sword.msh, axe";
			ComboBox options = Get<ComboBox>(PointForm, "optionCombo");
			// The record text "sword.msh, axe" is split at the comma into two options, with the
			// space trimmed.
			Assert.Equal(new object[] { "sword.msh", "axe" }, new System.Collections.ArrayList(options.Items).ToArray());
			options.SelectedIndex = 1;
			byte* point = (byte*)Module1.GetAttachPoint(rig.Mif, 0);
			Assert.Equal("a rather long weapon point name", rig.Name(0));
			Assert.Equal(3, *(int*)(point + 48));
			Assert.Equal("sword.msh, axe", Module1.ReadString((std.StdString*)(point + 80)));
			// The two records behind the pointer at offset 104, 28 bytes apart, are expected to
			// hold 0 and 1.
			Assert.Equal(0, *(int*)(*(byte**)(point + 104) + 24));
			Assert.Equal(1, *(int*)(*(byte**)(point + 104) + 28 + 24));
			// Closing hides the property form without disposing it, so the Properties handler can
			// show the same instance again.
			PointForm.Close();
			Assert.False(PointForm.IsDisposed);
			rig.Click("menuItemAttachPointProperties_Click");
			Assert.True(PointForm.Visible);
		}

		[Fact]
		public void DeleteRemovesTheSelectedPointAndClearsTheSelection()
		{
			rig.Click("menuItemAttachPointNew_Click");
			rig.Click("menuItemAttachPointNew_Click");
			rig.Click("menuItemAttachPointNew_Click");
			// Selecting index 1 (AttachPoint2) means the delete leaves AttachPoint1 and
			// AttachPoint3, with AttachPoint3 moving to index 1.
			Module1.SelectAttachPoint(rig.Backend, 1);
			rig.Click("menuItemAttachPointDelete_Click");
			Assert.Equal(2, Module1.GetAttachPointCount(rig.Mif));
			Assert.Equal("AttachPoint3", rig.Name(1));
			Assert.Equal(-1, Module1.GetSelectedAttachPoint(rig.Mif));
			Assert.False(Get<TextBox>(PointForm, "nameBox").Enabled);
			// With nothing selected (-1), Delete changes nothing and the count stays 2.
			rig.Click("menuItemAttachPointDelete_Click");
			Assert.Equal(2, Module1.GetAttachPointCount(rig.Mif));
		}

		// Drags from near the end of the gizmo's x arm by some pixels along it and across it.
		void DragXArm(float along, float across)
		{
			// The Vec3 at offset 140 of the MIF manager is projected as the arm's origin. A point
			// 0.01 further along x gives the arm's screen direction, and l is that step's length
			// in pixels. Dividing by l gives a unit vector, and the press lands 55 pixels along
			// it.
			Camera* camera = Module1.GetCamera(rig.Backend);
			Viewport* viewport = (Viewport*)((byte*)rig.Backend + 1880);
			Vec3 c = *(Vec3*)((byte*)rig.Mif + 104 + 36);
			System.Drawing.PointF o = ViewerEngine.Project(camera, viewport, c), x = ViewerEngine.Project(camera, viewport, new Vec3(c.x + 0.01f, c.y, c.z));
			float l = (float)Math.Sqrt((x.X - o.X) * (x.X - o.X) + (x.Y - o.Y) * (x.Y - o.Y));
			float px = o.X + (x.X - o.X) / l * 55, py = o.Y + (x.Y - o.Y) / l * 55;
			// Mouse positions are fractions of the viewport, so pixels are divided by the 400×300
			// set in MifRig.
			Module1.SetMousePosition(rig.Backend, px / 400, py / 300);
			Assert.True(Module1.HandleMouseButton(rig.Backend, 0, 1));
			float ux = (x.X - o.X) / l, uy = (x.Y - o.Y) / l;
			// The release point is `along` pixels along the arm and `across` pixels along its
			// perpendicular (-uy, ux). For an arm pointing straight right (ux=1, uy=0),
			// DragXArm(0, 30) moves the mouse 30 pixels down.
			Module1.SetMousePosition(rig.Backend, (px + ux * along - uy * across) / 400, (py + uy * along + ux * across) / 300);
			ViewerBackend.Update(rig.Backend);
			Module1.HandleMouseButton(rig.Backend, 0, 0);
		}

		[Fact]
		public void DraggingTheGizmoMovesOrTurnsTheSelectedPoint()
		{
			rig.Click("menuItemAttachPointNew_Click");
			// One Update runs after the point is added and before any drag.
			ViewerBackend.Update(rig.Backend);
			float* m = (float*)Module1.GetAttachPoint(rig.Mif, 0);
			DragXArm(30, 0);
			// A drag along the x arm must raise float 9 of the point and leave float 10 at 0 to
			// three decimals.
			Assert.True(m[9] > 0.05f);
			Assert.Equal(0f, m[10], 3);
			Module1.SetGizmoMode(rig.Backend, TransformGizmo.Mode.kRotate);
			ViewerBackend.Update(rig.Backend);
			// In rotate mode the drag goes across the arm, and float 4 must move away from 1.
			DragXArm(0, 30);
			Assert.NotEqual(1f, m[4], 3);
		}

		[Fact]
		public void FfdGizmoDragDeformsTheMesh()
		{
			rig.Click("viewFFDGizmoMenu_Click");
			ViewerEntity* entity = *(ViewerEntity**)((byte*)rig.Backend + 56);
			// The expected y of 2 is the top of the bounds line in man.msh.
			Assert.Equal(2f, ((Vec3*)((byte*)rig.Backend + 688 + 7 * 148 + 36))->y);
			Vec3 before = FfdLattice.Deform((IntPtr)entity, new Vec3(1, 2, 1));
			Assert.Equal(1f, before.x, 4);
			Camera* camera = Module1.GetCamera(rig.Backend);
			Viewport* viewport = (Viewport*)((byte*)rig.Backend + 1880);
			// Unlike DragXArm, this drag starts 55 pixels from the lattice corner at (1,2,1), the
			// bounds maximum, and moves 40 pixels along x with no Update in between.
			System.Drawing.PointF corner = ViewerEngine.Project(camera, viewport, new Vec3(1, 2, 1)), x = ViewerEngine.Project(camera, viewport, new Vec3(1.01f, 2, 1));
			float l = (float)Math.Sqrt((x.X - corner.X) * (x.X - corner.X) + (x.Y - corner.Y) * (x.Y - corner.Y));
			float px = corner.X + (x.X - corner.X) / l * 55, py = corner.Y + (x.Y - corner.Y) / l * 55;
			Module1.SetMousePosition(rig.Backend, px / 400, py / 300);
			Assert.True(Module1.HandleMouseButton(rig.Backend, 0, 1));
			Module1.SetMousePosition(rig.Backend, (px + (x.X - corner.X) / l * 40) / 400, (py + (x.Y - corner.Y) / l * 40) / 300);
			Module1.HandleMouseButton(rig.Backend, 0, 0);
			Assert.True(FfdLattice.Deform((IntPtr)entity, new Vec3(1, 2, 1)).x > 1.05f);
			// The opposite corner, (-1,0,-1), must still map to x = -1 after the drag.
			Assert.Equal(-1f, FfdLattice.Deform((IntPtr)entity, new Vec3(-1, 0, -1)).x, 4);
		}

		[Fact]
		public void SavedAttachPointsAndPhysicsComeBackWithTheMesh()
		{
			rig.Click("menuItemAttachPointNew_Click");
			Get<TextBox>(PointForm, "nameBox").Text = "grip";
			Get<TextBox>(PointForm, "recordBox").Text = "sword.msh";
			((float*)Module1.GetAttachPoint(rig.Mif, 0))[9] = 0.25f;
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			rig.Click("menuItemFileSaveMIF_Click");
			Assert.True(File.Exists(Path.Combine(rig.Dir, "man.mif")));
			// One more point is added and then everything is cleared, so the state before the
			// reload differs from what was saved and the reload's values must come from man.mif.
			Module1.NewAttachPoint(rig.Backend);
			Module1.ClearAll(rig.Mif);
			Assert.True(ViewerBackend.Load(rig.Backend, "man.msh"));
			Assert.Equal(1, Module1.GetAttachPointCount(rig.Mif));
			Assert.Equal("grip", rig.Name(0));
			Assert.Equal(0.25f, ((float*)Module1.GetAttachPoint(rig.Mif, 0))[9]);
			Assert.Equal("sword.msh", Module1.ReadString(Module1.GetAttachPointOption(rig.Mif, 0, 0)));
			// Default physics gives one rigid body per bone line (5) and one joint fewer (4).
			Assert.Equal(5u, Module1.GetRigidBodyCount(rig.Mif));
			Assert.Equal(4u, Module1.GetJointCount(rig.Mif));
		}

		[Fact]
		public void AFusedBodyKeepsItsFirstBoneThroughTheMifFile()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			// Bodies 1 and 2 are spine and head. The fused body is named "spine+head" and must
			// still hold bone 1, spine, after saving and reloading.
			Module1.FuseRigidBodies(rig.Backend, new System.Collections.Generic.List<int> { 1, 2 });
			rig.Click("menuItemFileSaveMIF_Click");
			Assert.True(ViewerBackend.Load(rig.Backend, "man.msh"));
			Assert.Equal("spine+head", Module1.ReadString((std.StdString*)Module1.GetRigidBody(rig.Mif, 1)));
			Assert.Equal(1, *(int*)((byte*)Module1.GetRigidBody(rig.Mif, 1) + 24));
		}
	}
}
