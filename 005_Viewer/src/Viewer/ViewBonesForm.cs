/*
 * Shows the bones of the current mesh as a tree, each labelled with its index and name; with no
 * mesh the tree stays empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Viewer
{
	// The skeleton of the shown mesh as a tree of bones (each under its parent).
	public class ViewBonesForm : Form
	{
		private TreeView boneTree = new TreeView();

		public unsafe ViewBonesForm(ViewerBackend* backend)
		{
			this.Text = "Bones";
			this.ClientSize = new System.Drawing.Size(260, 360);
			this.StartPosition = FormStartPosition.CenterParent;
			this.boneTree.Dock = DockStyle.Fill;
			this.Controls.Add(this.boneTree);
			GAME.GraphicsMesh* mesh = Module1.GetMesh(backend);
			if (mesh == null)
				return;
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (GAME.MeshBone bone in mesh->GetFile().Bones)
			{
				TreeNode node = new TreeNode(nodes.Count + ": " + bone.Name);
				(bone.Parent >= 0 ? nodes[bone.Parent].Nodes : this.boneTree.Nodes).Add(node);
				nodes.Add(node);
			}
			this.boneTree.ExpandAll();
		}

		internal TreeView BoneTree
		{
			get { return this.boneTree; }
		}
	}
}
