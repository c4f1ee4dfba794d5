/*
 * A resizable list of the rigid bodies, each shown with its name, shape and mass, whose check box
 * is its enabled state in the backend.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Viewer
{
	// The rigid bodies with their shape and mass; the check box of each is its enabled state.
	public class ViewRigidBodiesForm : Form
	{
		private unsafe ViewerBackend* backend;
		private CheckedListBox bodyList;

		public unsafe ViewRigidBodiesForm(ViewerBackend* backend)
		{
			this.backend = backend;
			this.bodyList = new CheckedListBox();
			this.SuspendLayout();
			this.bodyList.CheckOnClick = true;
			this.bodyList.Dock = DockStyle.Fill;
			this.Controls.Add(this.bodyList);
			this.ClientSize = new Size(260, 240);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "ViewRigidBodiesForm";
			this.Text = "Rigid Bodies";
			this.ResumeLayout(false);
			// The shape code at +104 indexes this table; anything outside 0..4 shows as "?". The
			// mass is the float at +124.
			string[] shapes = { "Box", "Sphere", "CapsuleX", "CapsuleY", "CapsuleZ" };
			GAME.MIFManager* manager = Module1.GetMifManager(backend);
			for (uint body = 0; body < Module1.GetRigidBodyCount(manager); body++)
			{
				byte* description = (byte*)Module1.GetRigidBody(manager, body);
				int shape = *(int*)(description + 104);
				this.bodyList.Items.Add(Module1.ReadString((std.StdString*)description) + " (" + (shape >= 0 && shape < 5 ? shapes[shape] : "?") + ", mass " + *(float*)(description + 124) + ")",
					Module1.IsRigidBodyEnabled(backend, (int)body));
			}
			// The handler is attached only after the items are added, so the initial check states
			// do not call SetRigidBodyEnabled.
			this.bodyList.ItemCheck += new ItemCheckEventHandler(this.bodyList_ItemCheck);
		}

		private unsafe void bodyList_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// NewValue carries the state being set, since the item has not changed yet when
			// ItemCheck fires.
			Module1.SetRigidBodyEnabled(this.backend, e.Index, e.NewValue == CheckState.Checked);
		}
	}
}
