/*
 * Tests for the ragdoll physics data of a loaded skeleton: building default bodies and joints,
 * editing, removing and fusing them, running the simulation, and saving and loading physics files.
 * Each test gets a fresh MifRig, disposed afterwards, and most start by raising the handler for
 * the build-default-physics menu item on the rig's form. Body and joint fields are read and
 * written straight through raw pointers at fixed offsets, so what a test checks at an offset is
 * whatever the editor forms and Module1 calls wrote there earlier in the same test. The ragdoll
 * tests advance the simulation themselves in fixed 1/60 s steps, so the results don't depend on
 * wall-clock time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GAME;
using Viewer;
using Xunit;
using static Tests.FormTestHelper;

namespace Tests.Viewer
{
	[Collection("Viewer")]
	public unsafe class RagdollTests : IDisposable
	{
		readonly MifRig rig = new MifRig();

		public void Dispose() { rig.Dispose(); }

		uint Bodies { get { return Module1.GetRigidBodyCount(rig.Mif); } }
		uint Joints { get { return Module1.GetJointCount(rig.Mif); } }
		byte* Body(uint i) { return (byte*)Module1.GetRigidBody(rig.Mif, i); }
		string BodyName(uint i) { return Module1.ReadString((std.StdString*)Body(i)); }
		/// <summary>
		/// The entity pointer is read as a 32-bit int at byte 56 of the backend; ViewerFormTests
		/// reads the same field as a ViewerEntity pointer.
		/// </summary>
		IntPtr Entity { get { return (IntPtr)(*(int*)((byte*)rig.Backend + 56)); } }

		// A skeleton whose arm has a hand, with the default physics data.
		void LoadArmWithHand()
		{
			// Bones are hips 0, spine 1, head 2, arm 3 and hand 4; the fourth field is the parent
			// index, so hand hangs off arm, and its x of 0.9 against the arm's 0.5 puts it 0.4
			// along x.
			File.WriteAllText(Path.Combine(rig.Dir, "hand.msh"), "bone hips -1 0 1 0\nbone spine 0 0 1.5 0\nbone head 1 0 1.9 0\nbone arm 1 0.5 1.5 0\nbone hand 3 0.9 1.5 0\n");
			Assert.True(ViewerBackend.Load(rig.Backend, "hand.msh"));
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
		}

		[Fact]
		public void BuildDefaultMakesABodyPerBoneAndAJointToEachParent()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			Assert.Equal(5u, Bodies);
			Assert.Equal("arm", BodyName(3));
			// The default build gives body 3 (arm) the value 1 at offset 28, which is the spine's
			// index; the removal and fusion tests below check the same field after reindexing.
			Assert.Equal(1, *(int*)(Body(3) + 28));
			Assert.Equal(4u, Joints);
			int* joint = (int*)Module1.GetJoint(rig.Mif, 2);
			// Each joint starts with two ints, the two body indices it links; joint 2 links spine
			// (1) to arm (3).
			Assert.Equal(new[] { 1, 3 }, new[] { joint[0], joint[1] });
		}

		[Fact]
		public void ClearEmptiesBodiesAndJoints()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			Module1.ClearAll(Module1.GetMifManager(rig.Backend));
			Assert.Equal(0u, Bodies);
			Assert.Equal(0u, Joints);
		}

		[Fact]
		public void EditRigidBodiesListsHighlightsWritesRemovesAndClearsOnClose()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			rig.Click("menuItemRagdollExtents_Click");
			RigidBodyExtentsForm form = Get<RigidBodyExtentsForm>(rig.Form, "rigidBodiesExtentsForm");
			ListBox list = Get<ListBox>(form, "RigidBodyListBox");
			Assert.Equal("hips", list.Items[0]);
			*(float*)(Body(2) + 124) = 150; // a mass over the boxes' first limit of 100
			*(float*)(Body(2) + 136) = -150;
			list.SelectedIndex = 2;
			// Byte 201 is set on the body selected in the list, and the close below must reset it
			// to 0.
			Assert.Equal(1, Body(2)[201]);
			Assert.Equal(new[] { 150m, -150m }, new[] { Get<NumericUpDown>(form, "MassUpDown").Value, Get<NumericUpDown>(form, "PositionAdjUpDown").Value });
			Get<NumericUpDown>(form, "MassUpDown").Value = 7.5m;
			Get<ComboBox>(form, "ShapeCombo").SelectedIndex = 1;
			Get<CheckBox>(form, "FallSoundCheckBox").Checked = true;
			Assert.Equal(7.5f, *(float*)(Body(2) + 124));
			// ShapeCombo writes its index as an int at offset 104, and FallSoundCheckBox sets byte
			// 200.
			Assert.Equal(1, *(int*)(Body(2) + 104));
			Assert.Equal(1, Body(2)[200]);
			Call(form, "RemoveButton_Click", null, EventArgs.Empty);
			Assert.Equal(4u, Bodies);
			Assert.Equal(4, list.Items.Count);
			// Selecting another body just before closing checks that the close clears the
			// highlight on whichever body is selected at that time.
			list.SelectedIndex = 3;
			form.Close();
			Assert.Equal(0, Body(3)[201]);
		}

		[Fact]
		public void RemovingABodyWithChildrenNeedsForceAndReparentsThem()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			// With the last argument true the call refuses spine, which has children, and leaves
			// all five bodies; with false it removes it.
			Assert.False(Module1.RemoveRigidBody(rig.Mif, 1, true));
			Assert.Equal(5u, Bodies);
			Assert.True(Module1.RemoveRigidBody(rig.Mif, 1, false));
			// Removing index 1 shifts the later bodies down by one, and spine's children head and
			// arm get hips (0) as their new parent.
			Assert.Equal(new[] { "hips", "head", "arm", "leg" }, new[] { BodyName(0), BodyName(1), BodyName(2), BodyName(3) });
			Assert.Equal(0, *(int*)(Body(1) + 28));
			Assert.Equal(0, *(int*)(Body(2) + 28));
			Assert.Equal(3u, Joints);
			// Every joint that is left must start at hips: the spine's joints were handed to hips
			// or dropped, which leaves 3 of the original 4.
			for (uint j = 0; j < Joints; j++)
				Assert.Equal(0, *(int*)Module1.GetJoint(rig.Mif, j));
		}

		[Fact]
		public void FuseMakesOneBodyOfTheCheckedOnesAndClosingClearsTheHighlight()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			rig.Click("menuItemFuseRigidBodies_Click");
			RigidBodyFusionForm form = Get<RigidBodyFusionForm>(rig.Form, "rigidBodyFusionForm");
			CheckedListBox list = Get<CheckedListBox>(form, "bodyList");
			list.SetItemChecked(1, true);
			list.SetItemChecked(2, true);
			// Checking an item highlights its body too, with the same byte 201 that the extents
			// form uses.
			Assert.Equal(1, Body(2)[201]);
			form.fuseButton_Click(null, EventArgs.Empty);
			Assert.Equal(4u, Bodies);
			Assert.Equal("spine+head", BodyName(1));
			// The fused body keeps a pointer at offset 32 to a string that holds the name of the
			// second fused body.
			Assert.Equal("head", Module1.ReadString(*(std.StdString**)(Body(1) + 32)));
			// The check is made after the fusion, so the close has to clear body 0's highlight as
			// well and not only those of bodies that no longer exist.
			list.SetItemChecked(0, true);
			form.Close();
			Assert.Equal(0, Body(0)[201]);
		}

		[Fact]
		public void FuseHandsTheFusedAwayBodysChildrenAndJointsToTheFusion()
		{
			LoadArmWithHand();
			Module1.FuseRigidBodies(rig.Backend, new List<int> { 2, 3 });
			// Fusing head (2) with arm (3) leaves four bodies, so hand moves from index 4 to 3,
			// with the fusion at index 2 as its parent and as the far end of the last joint.
			Assert.Equal("hand", BodyName(3));
			Assert.Equal(2, *(int*)(Body(3) + 28));
			int* joint = (int*)Module1.GetJoint(rig.Mif, Joints - 1);
			Assert.Equal(new[] { 2, 3 }, new[] { joint[0], joint[1] });
		}

		[Fact]
		public void EditJointsAndViewRigidBodiesListThem()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			rig.Click("menuItemViewConstraints_Click");
			ViewJointsForm joints = (ViewJointsForm)Array.Find(rig.Form.OwnedForms, f => f is ViewJointsForm);
			ListBox list = Get<ListBox>(joints, "jointList");
			Assert.Equal("hips - spine", list.Items[0]);
			list.SelectedIndex = 1;
			Get<NumericUpDown[]>(joints, "values")[2].Value = 12;
			Assert.Equal(12f, ((float*)Module1.GetJoint(rig.Mif, 1))[7]);
			rig.Click("menuItemViewRigidBodies_Click");
			ViewRigidBodiesForm bodies = (ViewRigidBodiesForm)Array.Find(rig.Form.OwnedForms, f => f is ViewRigidBodiesForm);
			CheckedListBox items = Get<CheckedListBox>(bodies, "bodyList");
			Assert.Equal(5, items.CheckedItems.Count);
			items.SetItemChecked(0, false);
			Assert.False(Module1.IsRigidBodyEnabled(rig.Backend, 0));
		}

		[Fact]
		public void TheJointSelectedInEditJointsIsDrawnInTheHighlightColour()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			rig.Click("menuItemViewJoints_Click");
			rig.Click("menuItemViewConstraints_Click");
			ViewJointsForm joints = (ViewJointsForm)Array.Find(rig.Form.OwnedForms, f => f is ViewJointsForm);
			Assert.Equal(0, MagentaPixels());
			Get<ListBox>(joints, "jointList").SelectedIndex = 1;
			Assert.True(MagentaPixels() > 0);
		}

		// Pixels of the frame drawn now that are (antialiased) magenta.
		int MagentaPixels()
		{
			// Renders with the form's own frontend, so what is counted is what the view would draw
			// now; the tolerant thresholds also catch antialiased edges of the highlighted joint.
			System.Drawing.Bitmap frame = ViewerFrontend.Render((ViewerFrontend*)Pointer(rig.Form, "frontend"), rig.Backend);
			int count = 0;
			for (int y = 0; y < frame.Height; y++)
				for (int x = 0; x < frame.Width; x++)
				{
					System.Drawing.Color c = frame.GetPixel(x, y);
					count += c.R > 200 && c.G < 80 && c.B > 200 ? 1 : 0;
				}
			return count;
		}

		void Run(float seconds)
		{
			// One step per 60th of a second of simulated time, so Run(3) is 180 steps of 1/60 s,
			// no matter how long they take to run.
			for (int i = 0; i < seconds * 60; i++)
				Simulation.Advance(Entity, 1f / 60f);
		}

		[Fact]
		public void RagdollModeDropsTheBodiesOntoTheGroundHeldByTheirJoints()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			rig.Click("menuItemRagdoll_Click");
			Assert.True(Simulation.IsRunning(Entity));
			float headBefore = Module1.GetRigidBodyPosition(rig.Backend, 2).y;
			Run(3);
			Vec3 head = Module1.GetRigidBodyPosition(rig.Backend, 2), spine = Module1.GetRigidBodyPosition(rig.Backend, 1);
			// In 3 s the head has to drop by more than 0.3, stay no more than 0.01 under the float
			// at its body's offset 112, and stay within 0.15 to 0.25 of the spine, which the joint
			// holds it to.
			Assert.True(head.y < headBefore - 0.3f);
			Assert.True(head.y >= *(float*)(Body(2) + 112) - 0.01f);
			Assert.InRange(Math.Sqrt((head.x - spine.x) * (head.x - spine.x) + (head.y - spine.y) * (head.y - spine.y) + (head.z - spine.z) * (head.z - spine.z)), 0.15, 0.25);
			rig.Click("menuItemRagdoll_Click");
			Assert.False(Simulation.IsRunning(Entity));
		}

		[Fact]
		public void InRagdollModeABoneWithoutABodyFollowsItsNearestAncestorsBody()
		{
			LoadArmWithHand();
			// Arm and hand become one body with no body of its own for the hand bone, so the hand
			// bone has to move with the arm's body.
			Module1.FuseRigidBodies(rig.Backend, new List<int> { 3, 4 });
			rig.Click("menuItemRagdoll_Click");
			Run(3);
			// Update copies the simulated poses onto the bones before they are read.
			ViewerBackend.Update(rig.Backend);
			Vec3 arm = Module1.GetBonePosition(rig.Mif, 3), hand = Module1.GetBonePosition(rig.Mif, 4);
			Assert.True(hand.y < 1f);
			// The hand keeps its bind offset of 0.9 - 0.5 = 0.4 in x from the arm, while its y
			// drops below 1 from the 1.5 it starts at.
			Assert.Equal(0.4f, hand.x - arm.x, 4);
		}

		[Fact]
		public void PauseStopsTheSimulationAndJointBreakingTearsOverloadedJoints()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			for (uint j = 0; j < Joints; j++)
				((float*)Module1.GetJoint(rig.Mif, j))[7] = 1f;
			// Refreshing after the edit, before ragdoll mode starts, lets the simulation pick up
			// the lowered values.
			Module1.RefreshRagdoll(rig.Backend);
			rig.Click("menuItemRagdoll_Click");
			Run(2);
			Assert.Contains(Simulation.GetJoints(Entity), j => j.Broken);
			rig.Click("menuItemDisableBreaking_Click");
			Run(2);
			// Broken joints are no longer reported once breaking is disabled, since two more
			// seconds must end with none broken.
			Assert.DoesNotContain(Simulation.GetJoints(Entity), j => j.Broken);
			rig.Click("menuItemPauseSimulation_Click");
			Vec3 before = Module1.GetRigidBodyPosition(rig.Backend, 2);
			// Real time passes and Update is called, but a paused simulation must leave the body's
			// height unchanged.
			System.Threading.Thread.Sleep(100);
			Simulation.Update();
			Assert.Equal(before.y, Module1.GetRigidBodyPosition(rig.Backend, 2).y);
			// Unpausing again leaves the simulation unpaused for whatever runs after this test.
			rig.Click("menuItemPauseSimulation_Click");
		}

		[Fact]
		public void ToggleAllRigidBodiesFlipsEachEnabledBit()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			Module1.SetRigidBodyEnabled(rig.Backend, 1, false);
			// Body 0 was enabled and body 1 disabled, so a flip makes them disabled and enabled; a
			// toggle that set all bodies to one state would fail one of the asserts.
			rig.Click("miActionToggleBodies_Click");
			Assert.False(Module1.IsRigidBodyEnabled(rig.Backend, 0));
			Assert.True(Module1.IsRigidBodyEnabled(rig.Backend, 1));
		}

		[Fact]
		public void ExportedPhysicsDataImportsBackUnchanged()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			// Removing leg, fusing head and arm and moving body 0's offset-136 value away from its
			// default gives three bodies and data unlike a fresh default build.
			Module1.RemoveRigidBody(rig.Mif, 4, true);
			Module1.FuseRigidBodies(rig.Backend, new List<int> { 2, 3 });
			*(float*)(Body(0) + 136) = -0.125f;
			string a = Path.Combine(rig.Dir, "a.phy"), b = Path.Combine(rig.Dir, "b.phy");
			Module1.SaveMifFile(rig.Mif, a, false);
			// Adding an attach point and rebuilding the defaults change the data, so a load that
			// did nothing would make the two saved files differ.
			Module1.NewAttachPoint(rig.Backend);
			Module1.BuildDefaultRigidBodies(rig.Mif);
			Assert.True(Module1.LoadMifFile(rig.Backend, a, false));
			Assert.Equal(1, Module1.GetAttachPointCount(rig.Mif));
			Module1.SaveMifFile(rig.Mif, b, false);
			Assert.Equal(File.ReadAllText(a), File.ReadAllText(b));
			Assert.Equal(3u, Bodies);
			// An x where a number belongs makes the whole file fail to load.
			File.WriteAllText(b, "body hips -1 0 x 0.1 0.1 1 1 0.5 0.2 0 0 0 1 0\n");
			Assert.False(Module1.LoadMifFile(rig.Backend, b, false));
		}

		[Fact]
		public void ARefusedPhysicsFileLeavesTheDataAsItWas()
		{
			rig.Click("menuItemBuildDefaultPhysicsData_Click");
			string bad = Path.Combine(rig.Dir, "bad.phy");
			// The first body line is valid and the second one isn't, so getting 5 bodies
			// afterwards shows that the load replaces nothing when any line fails.
			File.WriteAllText(bad, "body hips -1 0 0.1 0.1 0.1 1 1 0.5 0.2 0 0 0 1 0\nbody spine 0 0 x 0.1 0.1 1 1 0.5 0.2 0 0 0 1.5 0\n");
			Assert.False(Module1.LoadMifFile(rig.Backend, bad, false));
			Assert.Equal(5u, Bodies);
			// A parent index too large for an int is refused as well, and still replaces nothing.
			File.WriteAllText(bad, "body hips 99999999999 0 0.1 0.1 0.1 1 1 0.5 0.2 0 0 0 1 0\n");
			Assert.False(Module1.LoadMifFile(rig.Backend, bad, false));
			Assert.Equal(5u, Bodies);
			// A joint whose second body index is 1 after a file with a single body is refused, and
			// the 4 joints of the default build stay.
			File.WriteAllText(bad, "body hips -1 0 0.1 0.1 0.1 1 1 0.5 0.2 0 0 0 1 0\njoint 0 1 0 1 0 45 30 5\n");
			Assert.False(Module1.LoadMifFile(rig.Backend, bad, false));
			Assert.Equal(4u, Joints);
		}
	}
}
