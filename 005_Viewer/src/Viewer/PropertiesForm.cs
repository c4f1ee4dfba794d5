/*
 * A read-only list of name/value rows for the given mesh and animation; a null pointer leaves out
 * that group of rows. The List property exposes the ListView to the caller.
 */
using System;
using System.Windows.Forms;

namespace Viewer
{
	// The properties of the shown mesh and animation, as name / value rows.
	public class PropertiesForm : Form
	{
		private ListView list = new ListView();

		internal unsafe PropertiesForm(GAME.GraphicsMesh* mesh, GAME.GraphicsAnim* animation)
		{
			this.Text = "Properties";
			this.ClientSize = new System.Drawing.Size(320, 240);
			this.StartPosition = FormStartPosition.CenterParent;
			this.list.Dock = DockStyle.Fill;
			this.list.View = View.Details;
			this.list.Columns.Add("Property", 120);
			this.list.Columns.Add("Value", 190);
			this.Controls.Add(this.list);
			if (mesh != null)
			{
				GAME.MeshFile m = mesh->GetFile();
				this.Add("Mesh", mesh->GetName());
				this.Add("Bones", m.Bones.Count.ToString());
				this.Add("Hit boxes", m.HitBoxes.Count.ToString());
				this.Add("Bounds min", m.BoundsMin.x + ", " + m.BoundsMin.y + ", " + m.BoundsMin.z);
				this.Add("Bounds max", m.BoundsMax.x + ", " + m.BoundsMax.y + ", " + m.BoundsMax.z);
			}
			if (animation != null)
			{
				GAME.AnimFile a = animation->GetFile();
				this.Add("Animation", animation->GetName());
				this.Add("Frames", a.Frames.ToString());
				this.Add("Frames per second", a.Fps.ToString());
				// Integer milliseconds from the first to the last frame: 31 frames at 30 fps give
				// 30 × 1000 / 30 = 1000; Max(1, …) keeps a zero rate from dividing by zero.
				this.Add("Length (ms)", ((a.Frames - 1) * 1000 / Math.Max(1, a.Fps)).ToString());
				this.Add("Callbacks", a.Callbacks.Count.ToString());
			}
		}

		private void Add(string name, string value)
		{
			this.list.Items.Add(new ListViewItem(new string[] { name, value }));
		}

		internal ListView List
		{
			get { return this.list; }
		}
	}
}
