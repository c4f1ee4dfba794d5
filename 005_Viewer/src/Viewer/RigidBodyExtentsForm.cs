/*
 * Lets the user pick one rigid body from a native manager and edit its shape, extents, mass,
 * friction, restitution, position adjustment, collision and fall-sound flags by writing straight
 * into the native description at fixed byte offsets. The form keeps an unmanaged backend pointer
 * and a current body index, where -1 means nothing is selected. Each write handler checks that
 * index before writing. Selecting a row sets a byte flag at offset 201 on the new body and clears
 * it on the previous one, and closing the form clears it too. Removing a body refreshes the
 * ragdoll, resets the index and reloads the list.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NativeMethods = Module1;

namespace Viewer
{
	public partial class RigidBodyExtentsForm : Form
	{
		/// <summary>
		/// Each handler fetches the manager and body again from this pointer instead of keeping a
		/// body pointer between events.
		/// </summary>
		private unsafe ViewerBackend* backend;

		/// <summary>
		/// Index of the body being edited, or -1 when none; this value is the guard every write
		/// handler tests.
		/// </summary>
		private int currentRigidBody;

		private ListBox RigidBodyListBox;

		private Label label1;

		private CheckBox CollidesCheckBox;

		private Label label3;

		private Button RemoveButton;

		private CheckBox FallSoundCheckBox;

		private NumericUpDown ExtentsXUpDown;

		private NumericUpDown ExtentsYUpDown;

		private NumericUpDown ExtentsZUpDown;

		private Label label4;

		private Label label5;

		private Label label7;

		private NumericUpDown PositionAdjUpDown;

		private NumericUpDown RestitutionUpDown;

		private ComboBox ShapeCombo;

		private Label label2;

		private Label label8;

		private Label label9;

		private NumericUpDown FrictionUpDown;

		private NumericUpDown MassUpDown;

		private Label label6;

		private System.ComponentModel.Container components;

		public unsafe RigidBodyExtentsForm(ViewerBackend* _backend)
		{
			// If InitializeComponent throws, the finally block disposes the partly built form
			// before the exception leaves the constructor.
			bool constructed = false;
			try
			{
				backend = _backend;
				InitializeComponent();
				// Starts with no selection, matching the disabled editors that InitializeComponent
				// sets up.
				currentRigidBody = -1;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// Setting SelectedIndex raises RigidBodyListBox_SelectedIndexChanged, which does the real
		/// work. Passing -1 clears the flag at 201 on the old body but leaves currentRigidBody
		/// unchanged.
		/// </summary>
		public void SelectRigidBody(int index)
		{
			RigidBodyListBox.SelectedIndex = index;
		}

		private unsafe void UpdateExtentsBoxes()
		{
			if (currentRigidBody != -1)
			{
				ShapeCombo.Enabled = true;
				ExtentsXUpDown.Enabled = true;
				ExtentsYUpDown.Enabled = true;
				ExtentsZUpDown.Enabled = true;
				PositionAdjUpDown.Enabled = true;
				MassUpDown.Enabled = true;
				FrictionUpDown.Enabled = true;
				RestitutionUpDown.Enabled = true;
				CollidesCheckBox.Enabled = true;
				FallSoundCheckBox.Enabled = true;
				RemoveButton.Enabled = true;
				// Each assignment below fires that control's change handler, which writes the same
				// value back to this body. The offsets are: 104 for the int shape index, 108, 112
				// and 116 for extents X, Y and Z, 124 for mass, 128 for friction, 132 for
				// restitution and 136 for position adjustment.
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				// The stored int must lie between -1 and 4 to match the five combo items. Each
				// numeric value must fall within its control's Minimum and Maximum, and only
				// PositionAdjUpDown allows negatives.
				ShapeCombo.SelectedIndex = *(int*)((byte*)body + 104);
				ExtentsXUpDown.Value = Convert.ToDecimal(*(float*)((byte*)body + 108));
				ExtentsYUpDown.Value = Convert.ToDecimal(*(float*)((byte*)body + 112));
				ExtentsZUpDown.Value = Convert.ToDecimal(*(float*)((byte*)body + 116));
				PositionAdjUpDown.Value = Convert.ToDecimal(*(float*)((byte*)body + 136));
				MassUpDown.Value = Convert.ToDecimal(*(float*)((byte*)body + 124));
				FrictionUpDown.Value = Convert.ToDecimal(*(float*)((byte*)body + 128));
				RestitutionUpDown.Value = Convert.ToDecimal(*(float*)((byte*)body + 132));
			}
			else
			{
				ShapeCombo.Enabled = false;
				ExtentsXUpDown.Enabled = false;
				ExtentsYUpDown.Enabled = false;
				ExtentsZUpDown.Enabled = false;
				PositionAdjUpDown.Enabled = false;
				MassUpDown.Enabled = false;
				FrictionUpDown.Enabled = false;
				RestitutionUpDown.Enabled = false;
				CollidesCheckBox.Enabled = false;
				FallSoundCheckBox.Enabled = false;
				RemoveButton.Enabled = false;
			}
		}

		/// <summary>
		/// BeginInit and EndInit bracket the numeric boxes so their value checks wait until
		/// Minimum, Maximum and the other properties are all set.
		/// </summary>
		private void InitializeComponent()
		{
			RigidBodyListBox = new System.Windows.Forms.ListBox();
			label1 = new System.Windows.Forms.Label();
			CollidesCheckBox = new System.Windows.Forms.CheckBox();
			label3 = new System.Windows.Forms.Label();
			RemoveButton = new System.Windows.Forms.Button();
			FallSoundCheckBox = new System.Windows.Forms.CheckBox();
			ExtentsXUpDown = new System.Windows.Forms.NumericUpDown();
			ExtentsYUpDown = new System.Windows.Forms.NumericUpDown();
			ExtentsZUpDown = new System.Windows.Forms.NumericUpDown();
			label4 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			label6 = new System.Windows.Forms.Label();
			label7 = new System.Windows.Forms.Label();
			PositionAdjUpDown = new System.Windows.Forms.NumericUpDown();
			RestitutionUpDown = new System.Windows.Forms.NumericUpDown();
			ShapeCombo = new System.Windows.Forms.ComboBox();
			label2 = new System.Windows.Forms.Label();
			label8 = new System.Windows.Forms.Label();
			label9 = new System.Windows.Forms.Label();
			FrictionUpDown = new System.Windows.Forms.NumericUpDown();
			MassUpDown = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)ExtentsXUpDown).BeginInit();
			((System.ComponentModel.ISupportInitialize)ExtentsYUpDown).BeginInit();
			((System.ComponentModel.ISupportInitialize)ExtentsZUpDown).BeginInit();
			((System.ComponentModel.ISupportInitialize)PositionAdjUpDown).BeginInit();
			((System.ComponentModel.ISupportInitialize)RestitutionUpDown).BeginInit();
			((System.ComponentModel.ISupportInitialize)FrictionUpDown).BeginInit();
			((System.ComponentModel.ISupportInitialize)MassUpDown).BeginInit();
			SuspendLayout();
			RigidBodyListBox.Location = new System.Drawing.Point(16, 14);
			RigidBodyListBox.Name = "RigidBodyListBox";
			RigidBodyListBox.Size = new System.Drawing.Size(256, 407);
			RigidBodyListBox.TabIndex = 0;
			RigidBodyListBox.TabStop = false;
			RigidBodyListBox.UseTabStops = false;
			RigidBodyListBox.SelectedIndexChanged += RigidBodyListBox_SelectedIndexChanged;
			label1.Location = new System.Drawing.Point(286, 61);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(48, 16);
			label1.TabIndex = 4;
			label1.Text = "Extents";
			CollidesCheckBox.Enabled = false;
			CollidesCheckBox.Location = new System.Drawing.Point(289, 338);
			CollidesCheckBox.Name = "CollidesCheckBox";
			CollidesCheckBox.Size = new System.Drawing.Size(64, 24);
			CollidesCheckBox.TabIndex = 4;
			CollidesCheckBox.Text = "Collides";
			CollidesCheckBox.CheckedChanged += CollidesCheckBox_CheckedChanged;
			label3.Location = new System.Drawing.Point(287, 209);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(48, 16);
			label3.TabIndex = 7;
			label3.Text = "Mass";
			RemoveButton.Enabled = false;
			RemoveButton.Location = new System.Drawing.Point(289, 398);
			RemoveButton.Name = "RemoveButton";
			RemoveButton.Size = new System.Drawing.Size(90, 23);
			RemoveButton.TabIndex = 7;
			RemoveButton.Text = "Remove Body";
			RemoveButton.Click += RemoveButton_Click;
			FallSoundCheckBox.AutoSize = true;
			FallSoundCheckBox.Enabled = false;
			FallSoundCheckBox.Location = new System.Drawing.Point(289, 366);
			FallSoundCheckBox.Name = "FallSoundCheckBox";
			FallSoundCheckBox.Size = new System.Drawing.Size(99, 17);
			FallSoundCheckBox.TabIndex = 6;
			FallSoundCheckBox.Text = "Play Fall Sound";
			FallSoundCheckBox.CheckedChanged += FallSoundCheckBox_CheckedChanged;
			ExtentsXUpDown.DecimalPlaces = 2;
			ExtentsXUpDown.Enabled = false;
			ExtentsXUpDown.Increment = new decimal(0.01f);
			ExtentsXUpDown.Maximum = decimal.MaxValue;
			ExtentsXUpDown.Location = new System.Drawing.Point(289, 80);
			ExtentsXUpDown.Name = "ExtentsXUpDown";
			ExtentsXUpDown.Size = new System.Drawing.Size(90, 20);
			ExtentsXUpDown.TabIndex = 1;
			ExtentsXUpDown.ValueChanged += ExtentsXUpDown_ValueChanged;
			ExtentsYUpDown.DecimalPlaces = 2;
			ExtentsYUpDown.Enabled = false;
			ExtentsYUpDown.Increment = new decimal(0.01f);
			ExtentsYUpDown.Maximum = decimal.MaxValue;
			ExtentsYUpDown.Location = new System.Drawing.Point(289, 106);
			ExtentsYUpDown.Name = "ExtentsYUpDown";
			ExtentsYUpDown.Size = new System.Drawing.Size(90, 20);
			ExtentsYUpDown.TabIndex = 2;
			ExtentsYUpDown.ValueChanged += ExtentsYUpDown_ValueChanged;
			ExtentsZUpDown.DecimalPlaces = 2;
			ExtentsZUpDown.Enabled = false;
			ExtentsZUpDown.Increment = new decimal(0.01f);
			ExtentsZUpDown.Maximum = decimal.MaxValue;
			ExtentsZUpDown.Location = new System.Drawing.Point(289, 132);
			ExtentsZUpDown.Name = "ExtentsZUpDown";
			ExtentsZUpDown.Size = new System.Drawing.Size(90, 20);
			ExtentsZUpDown.TabIndex = 3;
			ExtentsZUpDown.ValueChanged += ExtentsZUpDown_ValueChanged;
			label4.Location = new System.Drawing.Point(385, 84);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(16, 16);
			label4.TabIndex = 14;
			label4.Text = "X";
			label5.Location = new System.Drawing.Point(385, 108);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(16, 23);
			label5.TabIndex = 15;
			label5.Text = "Y";
			label6.Location = new System.Drawing.Point(385, 134);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(16, 16);
			label6.TabIndex = 16;
			label6.Text = "Z";
			label7.AutoSize = true;
			label7.Location = new System.Drawing.Point(286, 163);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(99, 13);
			label7.TabIndex = 17;
			label7.Text = "Position Adjustment";
			PositionAdjUpDown.DecimalPlaces = 2;
			PositionAdjUpDown.Enabled = false;
			PositionAdjUpDown.Increment = new decimal(0.01f);
			PositionAdjUpDown.Maximum = decimal.MaxValue;
			PositionAdjUpDown.Location = new System.Drawing.Point(289, 179);
			PositionAdjUpDown.Minimum = decimal.MinValue;
			PositionAdjUpDown.Name = "PositionAdjUpDown";
			PositionAdjUpDown.Size = new System.Drawing.Size(90, 20);
			PositionAdjUpDown.TabIndex = 18;
			PositionAdjUpDown.ValueChanged += PositionAdjUpDown_ValueChanged;
			RestitutionUpDown.DecimalPlaces = 2;
			RestitutionUpDown.Enabled = false;
			RestitutionUpDown.Increment = new decimal(0.01f);
			RestitutionUpDown.Maximum = decimal.MaxValue;
			RestitutionUpDown.Location = new System.Drawing.Point(289, 310);
			RestitutionUpDown.Name = "RestitutionUpDown";
			RestitutionUpDown.Size = new System.Drawing.Size(90, 20);
			RestitutionUpDown.TabIndex = 20;
			RestitutionUpDown.ValueChanged += RestitutionUpDown_ValueChanged;
			ShapeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			ShapeCombo.Enabled = false;
			ShapeCombo.FormattingEnabled = true;
			ShapeCombo.Location = new System.Drawing.Point(289, 33);
			ShapeCombo.Name = "ShapeCombo";
			ShapeCombo.Size = new System.Drawing.Size(90, 21);
			ShapeCombo.TabIndex = 21;
			ShapeCombo.SelectedIndexChanged += ShapeCombo_SelectedIndexChanged;
			ShapeCombo.Items.Add("Box");
			ShapeCombo.Items.Add("Sphere");
			ShapeCombo.Items.Add("CapsuleX");
			ShapeCombo.Items.Add("CapsuleY");
			ShapeCombo.Items.Add("CapsuleZ");
			label2.Location = new System.Drawing.Point(286, 14);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(48, 16);
			label2.TabIndex = 22;
			label2.Text = "Shape";
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(287, 251);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(41, 13);
			label8.TabIndex = 23;
			label8.Text = "Friction";
			label9.AutoSize = true;
			label9.Location = new System.Drawing.Point(287, 293);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(57, 13);
			label9.TabIndex = 24;
			label9.Text = "Restitution";
			FrictionUpDown.DecimalPlaces = 2;
			FrictionUpDown.Enabled = false;
			FrictionUpDown.Increment = new decimal(0.01f);
			FrictionUpDown.Maximum = decimal.MaxValue;
			FrictionUpDown.Location = new System.Drawing.Point(289, 268);
			FrictionUpDown.Name = "FrictionUpDown";
			FrictionUpDown.Size = new System.Drawing.Size(90, 20);
			FrictionUpDown.TabIndex = 25;
			FrictionUpDown.ValueChanged += FrictionUpDown_ValueChanged;
			MassUpDown.DecimalPlaces = 2;
			MassUpDown.Enabled = false;
			MassUpDown.Increment = new decimal(0.01f);
			MassUpDown.Maximum = decimal.MaxValue;
			MassUpDown.Location = new System.Drawing.Point(289, 227);
			MassUpDown.Name = "MassUpDown";
			MassUpDown.Size = new System.Drawing.Size(90, 20);
			MassUpDown.TabIndex = 26;
			MassUpDown.ValueChanged += MassUpDown_ValueChanged;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(408, 435);
			Controls.Add(MassUpDown);
			Controls.Add(FrictionUpDown);
			Controls.Add(label9);
			Controls.Add(label8);
			Controls.Add(label2);
			Controls.Add(ShapeCombo);
			Controls.Add(RestitutionUpDown);
			Controls.Add(PositionAdjUpDown);
			Controls.Add(label7);
			Controls.Add(label6);
			Controls.Add(label5);
			Controls.Add(label4);
			Controls.Add(ExtentsZUpDown);
			Controls.Add(ExtentsYUpDown);
			Controls.Add(ExtentsXUpDown);
			Controls.Add(FallSoundCheckBox);
			Controls.Add(RemoveButton);
			Controls.Add(label3);
			Controls.Add(CollidesCheckBox);
			Controls.Add(label1);
			Controls.Add(RigidBodyListBox);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			base.Name = "RigidBodyExtentsForm";
			Text = "Edit Rigid Bodies";
			base.TopMost = true;
			Closing += new System.ComponentModel.CancelEventHandler(RigidBodyExtentsForm_Closing);
			base.Load += new System.EventHandler(RigidBodyExtentsForm_Load);
			((System.ComponentModel.ISupportInitialize)ExtentsXUpDown).EndInit();
			((System.ComponentModel.ISupportInitialize)ExtentsYUpDown).EndInit();
			((System.ComponentModel.ISupportInitialize)ExtentsZUpDown).EndInit();
			((System.ComponentModel.ISupportInitialize)PositionAdjUpDown).EndInit();
			((System.ComponentModel.ISupportInitialize)RestitutionUpDown).EndInit();
			((System.ComponentModel.ISupportInitialize)FrictionUpDown).EndInit();
			((System.ComponentModel.ISupportInitialize)MassUpDown).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		private unsafe void RigidBodyListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			GAME.MIFManager* manager = NativeMethods.GetMifManager(backend);
			if (currentRigidBody != -1)
			{
				*(sbyte*)((byte*)NativeMethods.GetRigidBody(manager, (uint)currentRigidBody) + 201) = 0;
			}
			// A selection of -1, or one not below the manager's body count, changes nothing beyond
			// clearing the old flag.
			if (RigidBodyListBox.SelectedIndex >= 0 && (uint)RigidBodyListBox.SelectedIndex < NativeMethods.GetRigidBodyCount(manager))
			{
				int selectedIndex = RigidBodyListBox.SelectedIndex;
				currentRigidBody = selectedIndex;
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(manager, (uint)selectedIndex);
				*(sbyte*)((byte*)body + 201) = 1;
				// This runs after currentRigidBody is updated, so the ValueChanged handlers it
				// triggers write to the new body and not the previous one.
				UpdateExtentsBoxes();
				// These checkbox assignments also fire their handlers, which write the same bytes
				// back to offsets 120 and 200.
				CollidesCheckBox.Checked = *((byte*)body + 120) != 0;
				FallSoundCheckBox.Checked = *((byte*)body + 200) != 0;
			}
		}

		private void RigidBodyExtentsForm_Load(object sender, EventArgs e)
		{
			FillRigidBodyListBox();
		}

		private unsafe void CollidesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(bool*)((byte*)body + 120) = CollidesCheckBox.Checked;
			}
		}

		/// <summary>
		/// Clears the flag at 201 so no body is left marked once the editor closes.
		/// </summary>
		private unsafe void RigidBodyExtentsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (currentRigidBody != -1)
			{
				*(sbyte*)((byte*)NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody) + 201) = 0;
			}
		}

		private unsafe void RemoveButton_Click(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.MIFManager* manager = NativeMethods.GetMifManager(backend);
				// The first call passes true; a false return leads to the children prompt, and
				// only after a Yes is removal retried with false.
				if (!NativeMethods.RemoveRigidBody(manager, (uint)currentRigidBody, true))
				{
					if (MessageBox.Show("Rigid body has children. Are you sure you want to remove it?", "Confirm Remove", MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No)
					{
						return;
					}
					NativeMethods.RemoveRigidBody(manager, (uint)currentRigidBody, false);
				}
				NativeMethods.RefreshRagdoll(backend);
				// The index is reset before the list is refilled, so UpdateExtentsBoxes disables
				// the editors and no handler writes to the removed index.
				currentRigidBody = -1;
				FillRigidBodyListBox();
				UpdateExtentsBoxes();
			}
		}

		private unsafe void FallSoundCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				*(bool*)((byte*)NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody) + 200) = FallSoundCheckBox.Checked;
			}
		}

		/// <summary>
		/// Convert.ToSingle narrows the decimal to float; for example, 1.25 is stored exactly as
		/// 1.25f.
		/// </summary>
		private unsafe void ExtentsXUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(float*)((byte*)body + 108) = Convert.ToSingle(ExtentsXUpDown.Value);
			}
		}

		private unsafe void ExtentsYUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(float*)((byte*)body + 112) = Convert.ToSingle(ExtentsYUpDown.Value);
			}
		}

		private unsafe void ExtentsZUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(float*)((byte*)body + 116) = Convert.ToSingle(ExtentsZUpDown.Value);
			}
		}

		private unsafe void PositionAdjUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(float*)((byte*)body + 136) = Convert.ToSingle(PositionAdjUpDown.Value);
			}
		}

		/// <summary>
		/// The combo position is stored directly as the shape code, so the order of the Items.Add
		/// calls in InitializeComponent fixes the meaning of each code.
		/// </summary>
		private unsafe void ShapeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(int*)((byte*)body + 104) = ShapeCombo.SelectedIndex;
			}
		}

		private unsafe void MassUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(float*)((byte*)body + 124) = Convert.ToSingle(MassUpDown.Value);
			}
		}

		private unsafe void FrictionUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(float*)((byte*)body + 128) = Convert.ToSingle(FrictionUpDown.Value);
			}
		}

		private unsafe void RestitutionUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (currentRigidBody != -1)
			{
				GAME.RigidBodyDescription* body = NativeMethods.GetRigidBody(NativeMethods.GetMifManager(backend), (uint)currentRigidBody);
				*(float*)((byte*)body + 132) = Convert.ToSingle(RestitutionUpDown.Value);
			}
		}
	}
}
