/*
 * A modal picker: the caller adds names with AddName, shows the dialog and, on OK, reads
 * GetSelectedIndex. The first name added is selected automatically, so OK on a filled list always
 * returns a valid index; on an empty list GetSelectedIndex returns −1. A double-click sets
 * DialogResult to OK, which closes the modal dialog like the OK button. Cancel and Escape both
 * return Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Viewer
{
	// Lists the attach points by name; OK (or a double-click) picks one.
	public class SelectAttachPointForm : Form
	{
		private ListBox nameList;
		private Button okButton;
		private Button cancelButton;

		public SelectAttachPointForm()
		{
			this.nameList = new ListBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.nameList.Location = new Point(8, 8);
			this.nameList.Size = new Size(220, 160);
			this.nameList.DoubleClick += new EventHandler(this.nameList_DoubleClick);
			this.okButton.Location = new Point(72, 176);
			this.okButton.Size = new Size(75, 23);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Location = new Point(153, 176);
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.Controls.Add(this.nameList);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(236, 207);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectAttachPointForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select Attach Point";
			this.ResumeLayout(false);
		}

		public unsafe void AddName(sbyte* name)
		{
			this.nameList.Items.Add(new string(name));
			if (this.nameList.SelectedIndex < 0)
				this.nameList.SelectedIndex = 0;
		}

		public int GetSelectedIndex()
		{
			return this.nameList.SelectedIndex;
		}

		private void nameList_DoubleClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}
	}
}
