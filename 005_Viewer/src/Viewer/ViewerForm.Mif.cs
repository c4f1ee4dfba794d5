/*
 * Saves and loads the backend's attach point, rigid body and joint data. It writes to the mesh's
 * MIF path or to a .phy file the user picks, and it exposes the backend pointer to the other
 * forms. A cancelled dialog does nothing, and only a failed import is reported.
 */
using System;
using System.Windows.Forms;

namespace Viewer
{
	public partial class ViewerForm
	{
		/// <summary>
		/// The raw backend pointer, exposed for forms that work on the same viewer.
		/// </summary>
		internal unsafe ViewerBackend* Backend
		{
			get { return this.backend; }
		}

		// The mesh's attach points, rigid bodies and joints to its MIF file (the mesh's name with .mif).
		internal unsafe void menuItemFileSaveMIF_Click(object sender, System.EventArgs e)
		{
			string path = Module1.GetMifPath(this.backend);
			// A null path means there is no MIF path to save to, so the save is skipped.
			if (path != null)
			{
				// True here and false for the .phy files below is the flag that tells the MIF form
				// from the physics data form.
				Module1.SaveMifFile(Module1.GetMifManager(this.backend), path, true);
			}
		}

		private unsafe void menuItemRagdollImport_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "Physics data (*.phy)|*.phy|All files (*.*)|*.*";
			if (fileDialog.ShowDialog() == DialogResult.OK && !Module1.LoadMifFile(this.backend, fileDialog.FileName, false))
			{
				MessageBox.Show("Error loading physics data", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private unsafe void menuItemRagdollExport_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog fileDialog = new SaveFileDialog();
			fileDialog.Filter = "Physics data (*.phy)|*.phy|All files (*.*)|*.*";
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				// No result is checked here, so a failed export shows no message.
				Module1.SaveMifFile(Module1.GetMifManager(this.backend), fileDialog.FileName, false);
			}
		}
	}
}
