/*
 * Tools > Localization Manager: picks the language the quest's texts are edited and shown in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common;

namespace QuestEditor
{
  public class FormLocalization : Form
  {
    public FormLocalization()
    {
      Text = "Localization Manager";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      ClientSize = new Size( 260, 240 );

      Label label = new Label { Text = "Editing language:", Location = new Point( 12, 12 ), AutoSize = true };
      listLanguages = new ListBox { Location = new Point( 12, 32 ), Size = new Size( 236, 160 ) };

      // The items are the Language values themselves, in declaration order, so SelectedItem casts
      // straight back to Language.
      foreach ( Language language in Enum.GetValues( typeof( Language ) ) )
        listLanguages.Items.Add( language );

      // Preselects the language currently in use.
      listLanguages.SelectedItem = App.GetLanguage();

      Button ok = new Button { Text = "OK", Location = new Point( 92, 204 ) };
      // OK carries no DialogResult of its own, so the dialog stays open until buttonOK_Click has
      // applied the choice and set DialogResult itself.
      ok.Click += buttonOK_Click;
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point( 173, 204 ) };

      Controls.AddRange( new Control[] { label, listLanguages, ok, cancel } );
      AcceptButton = ok;
      // Esc closes with Cancel and applies nothing.
      CancelButton = cancel;
    }

    internal void buttonOK_Click( object sender, EventArgs e )
    {
      // With nothing selected the language is left unchanged, but the dialog still closes with OK.
      if ( listLanguages.SelectedItem is Language )
        App.SetQuestLanguage( (Language)listLanguages.SelectedItem );

      DialogResult = DialogResult.OK;
    }

    internal ListBox listLanguages;
  }
}
