/*
 * A tool window listing the ragdoll joints by the names of their two bodies, taken from the first
 * two ints of each joint description. The floats at indices 5, 6 and 7 of the description are
 * shown as swing limit, twist limit and break force, and edits are written straight into the
 * description and followed by RefreshRagdoll. Selection is passed to the backend so the renderer
 * can highlight the joint, and closing the form resets it to uint.MaxValue (none).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Viewer
{
	// The ragdoll's joints (parent body - child body); the selected one is drawn in the highlight colour (View >
	// Joints) and its limits and break force can be edited.
	public class ViewJointsForm : Form
	{
		private unsafe ViewerBackend* backend;
		private ListBox jointList;
		private NumericUpDown[] values;
		/// <summary>
		/// Suppresses value_Changed while the spinners are filled from the selected joint.
		/// </summary>
		private bool filling;

		public unsafe ViewJointsForm(ViewerBackend* backend)
		{
			this.backend = backend;
			this.jointList = new ListBox();
			this.values = new NumericUpDown[3];
			this.SuspendLayout();
			this.jointList.Location = new Point(8, 8);
			this.jointList.Size = new Size(240, 160);
			this.jointList.SelectedIndexChanged += new EventHandler(this.jointList_SelectedIndexChanged);
			this.Controls.Add(this.jointList);
			string[] names = { "Swing limit:", "Twist limit:", "Break force:" };
			for (int i = 0; i < 3; i++)
			{
				Label label = new Label();
				label.Location = new Point(8, 178 + i * 26);
				label.Size = new Size(80, 20);
				label.Text = names[i];
				this.values[i] = new NumericUpDown();
				this.values[i].Location = new Point(96, 176 + i * 26);
				this.values[i].Size = new Size(80, 20);
				this.values[i].DecimalPlaces = 1;
				this.values[i].Maximum = 10000;
				this.values[i].ValueChanged += new EventHandler(this.value_Changed);
				this.Controls.Add(label);
				this.Controls.Add(this.values[i]);
			}
			this.ClientSize = new Size(256, 258);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "ViewJointsForm";
			this.Text = "Joints";
			this.Closed += new EventHandler(this.ViewJointsForm_Closed);
			this.ResumeLayout(false);
			GAME.MIFManager* manager = Module1.GetMifManager(backend);
			for (uint joint = 0; joint < Module1.GetJointCount(manager); joint++)
			{
				int* ends = (int*)Module1.GetJoint(manager, joint);
				this.jointList.Items.Add(Module1.ReadString((std.StdString*)Module1.GetRigidBody(manager, (uint)ends[0])) + " - " + Module1.ReadString((std.StdString*)Module1.GetRigidBody(manager, (uint)ends[1])));
			}
			this.EnableValues();
		}

		private void EnableValues()
		{
			foreach (NumericUpDown value in this.values)
				value.Enabled = this.jointList.SelectedIndex >= 0;
		}

		private unsafe void jointList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// No selection (−1) cast to uint becomes uint.MaxValue, the same value used for "none"
			// on close.
			Module1.SetSelectedJoint(this.backend, (uint)this.jointList.SelectedIndex);
			this.EnableValues();
			if (this.jointList.SelectedIndex < 0)
				return;
			float* joint = (float*)Module1.GetJoint(Module1.GetMifManager(this.backend), (uint)this.jointList.SelectedIndex);
			this.filling = true;
			for (int i = 0; i < 3; i++)
				this.values[i].Value = Math.Min(this.values[i].Maximum, Math.Max(0, Convert.ToDecimal(joint[5 + i])));
			this.filling = false;
		}

		private unsafe void value_Changed(object sender, EventArgs e)
		{
			if (this.filling || this.jointList.SelectedIndex < 0)
				return;
			float* joint = (float*)Module1.GetJoint(Module1.GetMifManager(this.backend), (uint)this.jointList.SelectedIndex);
			for (int i = 0; i < 3; i++)
				joint[5 + i] = Convert.ToSingle(this.values[i].Value);
			Module1.RefreshRagdoll(this.backend);
		}

		private unsafe void ViewJointsForm_Closed(object sender, EventArgs e)
		{
			Module1.SetSelectedJoint(this.backend, uint.MaxValue);
		}
	}
}
