/*
 * Fills the rigid body list box with one name per body, read from the string at the start of each
 * body description in the MIF manager.
 */
namespace Viewer
{
	public partial class RigidBodyExtentsForm
	{
		// One line per rigid body: its name.
		private unsafe void FillRigidBodyListBox()
		{
			GAME.MIFManager* manager = Module1.GetMifManager(this.backend);
			this.RigidBodyListBox.Items.Clear();
			for (uint body = 0; body < Module1.GetRigidBodyCount(manager); body++)
			{
				this.RigidBodyListBox.Items.Add(Module1.ReadString((std.StdString*)Module1.GetRigidBody(manager, body)));
			}
		}
	}
}
