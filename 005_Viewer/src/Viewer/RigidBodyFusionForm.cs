/*
 * A tool window listing every rigid body with a check box. Checking or unchecking sets the byte at
 * +201 of that body's description, which the renderer draws in a highlight colour. Fuse sends the
 * checked indices to Module1.FuseRigidBodies and then rebuilds the list, because the body count
 * changes and every highlight byte is cleared again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Viewer
{
	// Fuses the checked rigid bodies into one (the first of them); checked bodies are highlighted in the view.
	public class RigidBodyFusionForm : Form
	{
		private unsafe ViewerBackend* backend;
		private CheckedListBox bodyList;
		private Button fuseButton;

		public unsafe RigidBodyFusionForm(ViewerBackend* backend)
		{
			this.backend = backend;
			this.bodyList = new CheckedListBox();
			this.fuseButton = new Button();
			this.SuspendLayout();
			this.bodyList.CheckOnClick = true;
			this.bodyList.Location = new Point(8, 8);
			this.bodyList.Size = new Size(220, 214);
			this.bodyList.ItemCheck += new ItemCheckEventHandler(this.bodyList_ItemCheck);
			this.fuseButton.Location = new Point(153, 228);
			this.fuseButton.Size = new Size(75, 23);
			this.fuseButton.Text = "Fuse";
			this.fuseButton.Click += new EventHandler(this.fuseButton_Click);
			this.Controls.Add(this.bodyList);
			this.Controls.Add(this.fuseButton);
			this.ClientSize = new Size(236, 259);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "RigidBodyFusionForm";
			this.Text = "Fuse Rigid Bodies";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.FillBodyList();
		}

		private unsafe void FillBodyList()
		{
			GAME.MIFManager* manager = Module1.GetMifManager(this.backend);
			this.bodyList.Items.Clear();
			for (uint body = 0; body < Module1.GetRigidBodyCount(manager); body++)
			{
				((byte*)Module1.GetRigidBody(manager, body))[201] = 0;
				this.bodyList.Items.Add(Module1.ReadString((std.StdString*)Module1.GetRigidBody(manager, body)));
			}
		}

		/// <summary>
		/// ItemCheck fires before the state changes, which is why NewValue is used and not the
		/// list's current checks.
		/// </summary>
		private unsafe void bodyList_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			((byte*)Module1.GetRigidBody(Module1.GetMifManager(this.backend), (uint)e.Index))[201] = (byte)(e.NewValue == CheckState.Checked ? 1 : 0);
		}

		internal unsafe void fuseButton_Click(object sender, EventArgs e)
		{
			List<int> bodies = new List<int>();
			foreach (int index in this.bodyList.CheckedIndices)
				bodies.Add(index);
			Module1.FuseRigidBodies(this.backend, bodies);
			// The list is refilled because fusion changes the set of bodies and their indices.
			this.FillBodyList();
		}
	}
}
