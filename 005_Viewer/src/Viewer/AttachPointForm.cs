/*
 * Edits the backend's selected attach point: name, bone, record and option are each pushed through
 * Module1 as soon as the user changes them. The form reloads the selection every time it becomes
 * visible. While SetAttachPoint or FillOptions fill the controls from code, the filling flag makes
 * the change handlers return early, so loading values never writes them back. A record change also
 * refreshes the attach points and rebuilds the option list, because the options depend on the
 * record.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Viewer
{
	// The selected attach point's properties: name, bone, record and the record's option that is attached.
	// Created once by ViewerForm; closing only hides it.
	public class AttachPointForm : Form
	{
		private ViewerForm viewer;
		/// <summary>
		/// Set while the fields are filled from code so the change handlers ignore those events.
		/// </summary>
		private bool filling;
		private Label labelName;
		private TextBox nameBox;
		private Label labelBone;
		private ComboBox boneCombo;
		private Label labelRecord;
		private TextBox recordBox;
		private Label labelOption;
		private ComboBox optionCombo;

		public AttachPointForm(ViewerForm viewer)
		{
			this.viewer = viewer;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelName = new Label();
			this.nameBox = new TextBox();
			this.labelBone = new Label();
			this.boneCombo = new ComboBox();
			this.labelRecord = new Label();
			this.recordBox = new TextBox();
			this.labelOption = new Label();
			this.optionCombo = new ComboBox();
			this.SuspendLayout();
			Label[] labels = { this.labelName, this.labelBone, this.labelRecord, this.labelOption };
			string[] texts = { "Name:", "Bone:", "Record:", "Option:" };
			Control[] fields = { this.nameBox, this.boneCombo, this.recordBox, this.optionCombo };
			for (int i = 0; i < 4; i++)
			{
				labels[i].Location = new Point(8, 12 + i * 28);
				labels[i].Size = new Size(56, 20);
				labels[i].Text = texts[i];
				fields[i].Location = new Point(68, 10 + i * 28);
				fields[i].Size = new Size(200, 20);
				this.Controls.Add(labels[i]);
				this.Controls.Add(fields[i]);
			}
			this.boneCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.optionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.nameBox.TextChanged += new EventHandler(this.nameBox_TextChanged);
			this.boneCombo.SelectedIndexChanged += new EventHandler(this.boneCombo_SelectedIndexChanged);
			this.recordBox.TextChanged += new EventHandler(this.recordBox_TextChanged);
			this.optionCombo.SelectedIndexChanged += new EventHandler(this.optionCombo_SelectedIndexChanged);
			this.ClientSize = new Size(280, 124);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "AttachPointForm";
			this.ShowInTaskbar = false;
			this.Text = "Attach Point";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AttachPointForm_Closing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void AttachPointForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the close and hiding keeps the single instance alive to be shown again.
			e.Cancel = true;
			this.Hide();
		}

		protected override unsafe void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Picks up whatever attach point is selected at the moment the form reappears.
			if (this.Visible)
				this.SetAttachPoint(Module1.GetSelectedAttachPoint(this.viewer.Backend));
		}

		// Shows the point's values (none: the fields are off).
		public unsafe void SetAttachPoint(GAME.AttachPoint* attachPoint)
		{
			GAME.MIFManager* manager = Module1.GetMifManager(this.viewer.Backend);
			this.filling = true;
			// The bone names are rebuilt on every call, so they follow the currently loaded mesh.
			this.boneCombo.Items.Clear();
			for (int bone = 0; bone < Module1.GetBoneCount(manager); bone++)
				this.boneCombo.Items.Add(Module1.GetMeshFile(manager).Bones[bone].Name);
			foreach (Control control in this.Controls)
				control.Enabled = attachPoint != null;
			if (attachPoint != null)
			{
				this.nameBox.Text = Module1.ReadString((std.StdString*)((byte*)attachPoint + 56));
				// The stored index is clamped to the last bone; with no bones Count − 1 is −1,
				// which clears the selection.
				this.boneCombo.SelectedIndex = Math.Min(*(int*)((byte*)attachPoint + 48), this.boneCombo.Items.Count - 1);
				this.recordBox.Text = Module1.ReadString((std.StdString*)((byte*)attachPoint + 80));
				this.FillOptions(attachPoint);
			}
			else
			{
				this.nameBox.Text = this.recordBox.Text = "";
				this.optionCombo.Items.Clear();
			}
			this.filling = false;
		}

		private unsafe void FillOptions(GAME.AttachPoint* attachPoint)
		{
			this.optionCombo.Items.Clear();
			for (int i = 0; i < Module1.GetSelectedAttachPointOptionCount(this.viewer.Backend); i++)
			{
				this.optionCombo.Items.Add(Module1.ReadString(Module1.GetSelectedAttachPointOption(this.viewer.Backend, i)));
				// An option whose int at +24 is nonzero is selected; if several are, the last one
				// wins.
				if (*(int*)(*(byte**)((byte*)attachPoint + 104) + i * 28 + 24) != 0)
					this.optionCombo.SelectedIndex = i;
			}
		}

		private unsafe void nameBox_TextChanged(object sender, EventArgs e)
		{
			if (this.filling)
				return;
			// The ANSI copy lives only for the call and is freed right after.
			IntPtr name = Marshal.StringToHGlobalAnsi(this.nameBox.Text);
			Module1.RenameSelectedAttachPoint(this.viewer.Backend, (sbyte*)name);
			Marshal.FreeHGlobal(name);
		}

		private unsafe void boneCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing the list raises this event with index −1, which is ignored.
			if (this.filling || this.boneCombo.SelectedIndex < 0)
				return;
			IntPtr bone = Marshal.StringToHGlobalAnsi((string)this.boneCombo.SelectedItem);
			Module1.SetSelectedAttachPointBone(this.viewer.Backend, (sbyte*)bone);
			Marshal.FreeHGlobal(bone);
		}

		private unsafe void recordBox_TextChanged(object sender, EventArgs e)
		{
			if (this.filling)
				return;
			std.StdString record;
			// The temporary std string is initialised, filled, handed over and then tidied so its
			// buffer is released.
			Module1.InitString(&record);
			Module1.WriteString(&record, this.recordBox.Text);
			Module1.SetSelectedAttachPointRecord(this.viewer.Backend, &record);
			std.Crt.TidyString(&record, true, 0u);
			Module1.RefreshAttachPoints(this.viewer.Backend);
			// The rebuilt options would otherwise trigger optionCombo_SelectedIndexChanged and
			// overwrite the chosen option.
			this.filling = true;
			this.FillOptions(Module1.GetSelectedAttachPoint(this.viewer.Backend));
			this.filling = false;
		}

		private unsafe void optionCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this.filling)
				Module1.SetSelectedAttachPointOption(this.viewer.Backend, this.optionCombo.SelectedIndex);
		}
	}
}
