// Conditions and actions in the tree, the script viewer, languages, spell checking,
// the custom dictionary and the build directory, through FormMain's own handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Common;
using QuestEditor;
using Xunit;
using static Tests.QuestEditor.QuestEditorEnv;

namespace Tests.QuestEditor
{
    public class ConditionsAndToolsTests : QuestEditorTests
    {
        /// <summary>
        /// Finds the tree item whose RowObject is the given model. First throws when that model has
        /// no visible row, so the tests expand the tree before looking up a child node.
        /// </summary>
        static OLVListItem Row(TreeListView tree, object model)
        {
            return tree.Items.Cast<OLVListItem>().First(item => item.RowObject == model);
        }

        /// <summary>
        /// Returns the single ComboBox the tree is hosting, which is the cell editor while an edit
        /// is open, or null when none is open. SingleOrDefault would throw if two combo boxes were
        /// hosted at once.
        /// </summary>
        static ComboBox Editor(TreeListView tree)
        {
            return tree.Controls.OfType<ComboBox>().SingleOrDefault();
        }

        /// <summary>
        /// Builds a LuaScript condition through the factory and names its function, so tests can
        /// fill conditions without the picker dialog. The cast holds because Create returns the
        /// LuaScript subclass for that type, as the second test asserts.
        /// </summary>
        static ScriptableCondition Condition(string function)
        {
            ScriptableCondition_LuaScript condition = (ScriptableCondition_LuaScript)ScriptableCondition.Create(ScriptableCondition.Type.LuaScript);
            condition.SetFunction(function);
            return condition;
        }

        /// <summary>
        /// Builds a LuaScript action through the factory in the same way as Condition does, and the
        /// same cast reasoning applies.
        /// </summary>
        static ScriptableAction Action(string function)
        {
            ScriptableAction_LuaScript action = (ScriptableAction_LuaScript)ScriptableAction.Create(ScriptableAction.Type.LuaScript);
            action.SetFunction(function);
            return action;
        }

        /// <summary>
        /// The condition cell of a task row opens no editor, while an objective row opens a combo
        /// of condition types with None preselected. Finishing that edit with true closes the
        /// editor and adds nothing. The removal tests finish with false and see their pick applied.
        /// </summary>
        [Fact]
        public void ConditionCellClick_OffersTheTypePicker_OnScriptableRowsOnly()
        {
            using (FormMain form = env.NewQuestForm())
            {
                TreeListView tree = Get<TreeListView>(form, "treeQuest");
                QuestNode_Task task = App.GetQuest().GetTasks()[0];
                // The argument becomes the new node's uid: the round-trip test reads back 99 from
                // a node added with Add(99).
                QuestNode_Scriptable objective = task.GetObjectives().Add(1);
                // The objective is a child row, so Row can only find it after the tree is
                // expanded.
                tree.ExpandAll();
                // EditSubItem takes a column index, so the index is read from the column object.
                int column = Get<OLVColumn>(form, "columnCondition").Index;

                tree.EditSubItem(Row(tree, task), column);
                Assert.Null(Editor(tree));

                tree.EditSubItem(Row(tree, objective), column);
                ComboBox picker = Editor(tree);
                Assert.Equal(new[] { "None", "LuaScript" }, picker.Items.Cast<string>());
                Assert.Equal(0, picker.SelectedIndex);

                tree.FinishCellEdit(true);
                Assert.Null(Editor(tree));
                Assert.True(objective.GetConditions().IsEmpty());
            }
        }

        [Fact]
        public void PickedLuaScript_IsCreated_AndItsEditorOffersTheScriptFunctions()
        {
            using (FormMain form = env.NewQuestForm())
            {
                // Enum.Parse with ignoreCase true maps the lowercase name to Type.LuaScript, and
                // Create must then return the matching subclass.
                ScriptableCondition condition = ScriptableCondition.Create((ScriptableCondition.Type)Enum.Parse(typeof(ScriptableCondition.Type), "luascript", true));
                Assert.IsType<ScriptableCondition_LuaScript>(condition);
                Assert.IsType<ScriptableAction_LuaScript>(ScriptableAction.Create(ScriptableAction.Type.LuaScript));

                // The dialog is given the form's function names and an empty starting function.
                // Setting SelectedItem on its combo is what GetFunction returns.
                using (FormScriptFunction editor = new FormScriptFunction("Lua Script Condition", Get<string[]>(form, "functionNames"), ""))
                {
                    Assert.Equal(new[] { "CaveSearched", "OnStart" }, Get<ComboBox>(editor, "comboFunction").Items.Cast<string>());
                    Get<ComboBox>(editor, "comboFunction").SelectedItem = "CaveSearched";
                    Assert.Equal("CaveSearched", editor.GetFunction());
                }
            }
        }

        [Fact]
        public void ConditionCellAndTooltip_ShowTheConditions()
        {
            using (FormMain form = env.NewQuestForm())
            {
                QuestNode_Scriptable objective = App.GetQuest().GetTasks()[0].GetObjectives().Add(1);
                objective.GetConditions().Add(Condition("CaveSearched"));
                objective.GetConditions().Add(Condition("OnStart"));
                ExpandAll(form);

                // The condition cell joins the two calls with AND, since no operator was set. The
                // action cell after it is empty.
                Assert.Contains("(objective)|CaveSearched() AND OnStart()|", Rows(form));

                // The tooltip handler is called directly with arguments for the objective in the
                // condition column. It fills Title, and fills Text with one line per condition,
                // each naming its kind, with AND on its own line between them.
                ToolTipShowingEventArgs tip = new ToolTipShowingEventArgs { Model = objective, Column = Get<OLVColumn>(form, "columnCondition") };
                Call(form, "treeQuest_CellToolTipShowing", null, tip);
                Assert.Equal("Conditions", tip.Title);
                Assert.Equal("Lua script: CaveSearched()\nAND\nLua script: OnStart()", tip.Text);
            }
        }

        [Fact]
        public void ConditionMenu_RemovePicksOneOfSeveral_OperatorAndClearAll()
        {
            using (FormMain form = env.NewQuestForm())
            {
                TreeListView tree = Get<TreeListView>(form, "treeQuest");
                QuestNode_Scriptable objective = App.GetQuest().GetTasks()[0].GetObjectives().Add(1);
                // Three conditions are added, so that removing the middle one shows whether the
                // list closes up.
                ScriptableCondition a = Condition("A"), b = Condition("B"), c = Condition("C");
                objective.GetConditions().Add(a);
                objective.GetConditions().Add(b);
                objective.GetConditions().Add(c);
                tree.ExpandAll();
                Select(form, objective);

                // With several conditions, Remove opens a picker listing each condition's call
                // instead of removing one at once.
                Call(form, "cmiTestRemove_Click");
                ComboBox picker = Editor(tree);
                Assert.Equal(new[] { "A()", "B()", "C()" }, picker.Items.Cast<string>());
                // Index 1 is B. After it is removed, C moves from index 2 to index 1, which the
                // assertion on GetCondition(1) checks.
                picker.SelectedIndex = 1;
                tree.FinishCellEdit(false);
                Assert.Equal(2, objective.GetConditions().GetCount());
                Assert.Same(c, objective.GetConditions().GetCondition(1));
                // A removal counts as a change: the quest becomes unsaved and the form's editMode
                // becomes Change.
                Assert.False(App.IsSaved());
                Assert.Equal(EditMode.Change, Get<EditMode>(form, "editMode"));

                // Setting the operator to OR rewrites the condition cell for the two remaining
                // conditions.
                Call(form, "cmiTestSetOperatorOr_Click");
                Assert.Contains("|A() OR C()|", Rows(form));

                // Clear All empties the list, and the objective row's condition cell is then
                // empty.
                Call(form, "cmiTestClearAll_Click");
                Assert.True(objective.GetConditions().IsEmpty());
                Assert.Contains("(objective)||", Rows(form));
            }
        }

        [Fact]
        public void ActionMenu_RemoveSingle_PickOneOfSeveral_AndClearAll()
        {
            using (FormMain form = env.NewQuestForm())
            {
                TreeListView tree = Get<TreeListView>(form, "treeQuest");
                // Node 2 of the template task is an event container. Add(5) puts an event in it,
                // with uid 5.
                QuestNode_Scriptable evt = ((QuestNode_ScriptableContainer)App.GetQuest().GetTasks()[0].GetNodes()[2]).Add(5);
                evt.GetActions().Add(Action("Give"));
                tree.ExpandAll();
                Select(form, evt);

                // With a single action, Remove deletes it at once and opens no picker.
                Call(form, "cmiActionRemove_Click");
                Assert.True(evt.GetActions().IsEmpty());

                evt.GetActions().Add(Action("X"));
                evt.GetActions().Add(Action("Y"));
                // With two actions, Remove opens a picker instead. Index 0 is X, so after the pick
                // only Y() is left in the action text.
                Call(form, "cmiActionRemove_Click");
                ComboBox picker = Editor(tree);
                picker.SelectedIndex = 0;
                tree.FinishCellEdit(false);
                // Action renders the node's actions as text for the given language.
                Assert.Equal("Y()", evt.Action(Language.enUS, "", ""));

                Call(form, "cmiActionClear_Click");
                Assert.True(evt.GetActions().IsEmpty());
            }
        }

        [Fact]
        public void ScriptViewer_ShowsTheFunctionInItsFile_AndFollowsTheMod()
        {
            using (FormMain form = env.NewForm())
            {
                ComboBox functions = Get<ComboBox>(form, "comboScriptFunction");
                RichTextBox script = Get<RichTextBox>(form, "boxScriptFunction");
                // The base game's scripts provide two functions, listed in this order.
                Assert.Equal(new[] { "CaveSearched", "OnStart" }, functions.Items.Cast<string>());

                // Choosing a function loads the file that defines it into the viewer. The caret is
                // placed at the start of its definition, so SelectionStart equals the index of
                // "function CaveSearched" in the text.
                functions.SelectedItem = "CaveSearched";
                Assert.StartsWith("-- cave", script.Text);
                Assert.Equal(script.Text.IndexOf("function CaveSearched"), script.SelectionStart);

                ToolStripComboBox mods = Get<ToolStripComboBox>(form, "tbMod");
                // Choosing MyMod replaces the function list with that mod's scripts. The viewer is
                // emptied because no function is chosen yet.
                Assert.Equal(new[] { "MyMod" }, mods.Items.Cast<string>().Skip(1)); // after the base-game entry
                mods.SelectedItem = "MyMod";
                Assert.Equal(new[] { "ModOnly" }, functions.Items.Cast<string>());
                Assert.Equal("", script.Text);
            }

            // the saved mod is chosen again at the next start, also when the base game has no scripts
            File.Delete(Path.Combine(env.Build, "scripts", "main.lua"));
            // Writing Mod=MyMod under Options gives the next form a saved choice. That form must
            // select MyMod even though the base game's main.lua was deleted just before.
            new Utility.IniFile(env.ConfigPath).Write("Options", "Mod", "MyMod");
            using (FormMain form = env.NewForm())
                Assert.Equal("MyMod", Get<ToolStripComboBox>(form, "tbMod").SelectedItem);
        }

        [Fact]
        public void SetBuildDirectory_SwitchesTheScriptsAndTheModList()
        {
            // A second build directory is laid out with one script defining Elsewhere and one mod
            // folder named Second.
            string other = Path.Combine(env.Dir, "other");
            Directory.CreateDirectory(Path.Combine(other, "scripts"));
            Directory.CreateDirectory(Path.Combine(other, "mods", "Second"));
            File.WriteAllText(Path.Combine(other, "scripts", "main.lua"), "function Elsewhere()\nend\n");

            using (FormMain form = env.NewForm())
            {
                // Setting resourcePath and then calling UpdateBuildDirectory reloads both the
                // function list and the mod list from the new directory.
                Set(form, "resourcePath", other);
                Call(form, "UpdateBuildDirectory");

                Assert.Equal(new[] { "Elsewhere" }, Get<ComboBox>(form, "comboScriptFunction").Items.Cast<string>());
                Assert.Equal(new[] { "Second" }, Get<ToolStripComboBox>(form, "tbMod").Items.Cast<string>().Skip(1));
                // The close handler stores the directory under Paths/Resources, which is read back
                // after the form is disposed.
                Call(form, "FormMain_FormClosed", null, new FormClosedEventArgs(CloseReason.UserClosing));
            }

            Assert.Equal(other, new Utility.IniFile(env.ConfigPath).Read("Paths", "Resources"));
        }

        [Fact]
        public void LocalizationManager_ChoosesTheLanguageTheTreeAndStatusShow()
        {
            using (FormMain form = env.NewQuestForm())
            {
                // The quest root gets a name in both languages, so the switch to deDE can be seen
                // in the tree and the status.
                App.GetQuest().GetGroup().GetRoot().SetText(Language.enUS, "The Sword");
                App.GetQuest().GetGroup().GetRoot().SetText(Language.deDE, "Das Schwert");

                // The dialog's OK handler sets App's language to the selected list entry.
                using (FormLocalization dialog = new FormLocalization())
                {
                    Get<ListBox>(dialog, "listLanguages").SelectedItem = Language.deDE;
                    Call(dialog, "buttonOK_Click");
                }

                Assert.Equal(Language.deDE, App.GetLanguage());
                // BuildList and UpdateStatus are called by hand so that the tree and the status
                // label re-render in the new language.
                Get<TreeListView>(form, "treeQuest").BuildList();
                Call(form, "UpdateStatus");
                Assert.Contains("Das Schwert", Rows(form));
                Assert.Equal("[Unsaved] | \"Das Schwert\" (deDE)", Get<ToolStripStatusLabel>(form, "labelStatus").Text);
            }
        }

        [Fact]
        public void CheckSpelling_MarksMisspeltWords_AndUncheckingClearsTheMarks()
        {
            using (FormMain form = env.NewQuestForm())
            {
                // The menu item's Enabled state follows the checker, and without an enabled
                // checker the test stops here.
                ToolStripMenuItem item = Get<ToolStripMenuItem>(form, "miOptionsCheckSpelling");
                Utility.SpellChecker checker = Get<Utility.SpellChecker>(form, "spellChecker");
                Assert.Equal(checker.IsEnabled(), item.Enabled);
                if (checker.IsEnabled() == false)
                    return; // no en_US dictionary installed: the item stays disabled

                Select(form, App.GetQuest().GetTasks()[0]);
                RichTextBox box = Get<RichTextBox>(form, "boxText");
                item.Checked = true;
                // A KeyDown is sent before Text is set, the same order a real keystroke gives. The
                // typing test in the other class follows the same order.
                Call(form, "boxText_KeyDown", null, new KeyEventArgs(Keys.T));
                box.Text = "Find teh sword";

                // In "Find teh sword", offsets 5 to 7 hold "teh", so Select(5, 3) covers the
                // misspelt word and it must be red. Select(0, 4) covers "Find", which must not be
                // red.
                box.Select(5, 3);
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), box.SelectionColor.ToArgb());
                box.Select(0, 4);
                Assert.NotEqual(System.Drawing.Color.Red.ToArgb(), box.SelectionColor.ToArgb());

                // Unchecking the option removes the red marks from the text.
                item.Checked = false;
                box.Select(5, 3);
                Assert.NotEqual(System.Drawing.Color.Red.ToArgb(), box.SelectionColor.ToArgb());
            }
        }

        [Fact]
        public void CheckSpellingOff_AfterAKeyThatChangesNothing_KeepsTheText()
        {
            using (FormMain form = env.NewQuestForm())
            {
                QuestNode_Task task = App.GetQuest().GetTasks()[0];
                task.SetText(Language.enUS, "Find the sword");
                Select(form, task);
                ToolStripMenuItem item = Get<ToolStripMenuItem>(form, "miOptionsCheckSpelling");
                item.Checked = true;
                // The Right key changes no text. Turning spell checking off afterwards must leave
                // the node's text exactly as it was set.
                Call(form, "boxText_KeyDown", null, new KeyEventArgs(Keys.Right));
                item.Checked = false;
                Assert.Equal("Find the sword", task.GetText(Language.enUS));
            }
        }

        [Fact]
        public void CustomDictionary_RemovedWordsStayRemovedAcrossStarts()
        {
            // The custom dictionary file holds one word per line, and three words are written
            // here.
            string path = Path.Combine(env.Dir, "settings", "conversationeditor.dictionary");
            File.WriteAllLines(path, new[] { "Kymon", "Chthon", "Aetherial" });

            using (FormMain form = env.NewForm())
            {
                Utility.SpellChecker checker = Get<Utility.SpellChecker>(form, "spellChecker");
                // The dialog gets the checker's word list. The words removed in the dialog only
                // take effect once GetRemovedWords is handed back to RemoveFromDictionary.
                using (FormDictionary dialog = new FormDictionary(checker.GetCustomDictionary()))
                {
                    Assert.Equal(3, Get<ListBox>(dialog, "listWords").Items.Count);
                    Get<ListBox>(dialog, "listWords").SelectedItem = "Chthon";
                    Call(dialog, "buttonRemove_Click");
                    checker.RemoveFromDictionary(dialog.GetRemovedWords());
                }
                // Closing writes the dictionary. The next start reads the remaining two words in
                // their original order, with Chthon gone.
                Call(form, "FormMain_FormClosed", null, new FormClosedEventArgs(CloseReason.UserClosing));
            }

            using (FormMain form = env.NewForm())
                Assert.Equal(new[] { "Kymon", "Aetherial" }, Get<Utility.SpellChecker>(form, "spellChecker").GetCustomDictionary());
        }

        [Fact]
        public void CutAndPaste_InTheTextBox_AreWrittenIntoTheQuest()
        {
            using (FormMain form = env.NewQuestForm())
            {
                QuestNode_Task task = App.GetQuest().GetTasks()[0];
                task.SetText(Language.enUS, "Find the sword");
                // The form is shown so its controls can take focus, and DoEvents lets the focus
                // message be handled.
                form.Show();
                Select(form, task);
                RichTextBox box = Get<RichTextBox>(form, "boxText");
                box.Focus();
                Application.DoEvents();
                if (box.Focused == false)
                    return; // no input focus on this display: the menu items act only on a focused box

                ToolStripMenuItem cut = Get<ToolStripMenuItem>(form, "miEditCut");
                Assert.True(cut.Enabled && Get<ToolStripMenuItem>(form, "miEditPaste").Enabled);
                // In "Find the sword", Select(4, 4) covers " the" (offsets 4 to 7). Cutting it
                // leaves "Find sword" in the node.
                box.Select(4, 4);
                cut.PerformClick();
                Assert.Equal("Find sword", task.GetText(Language.enUS));

                // Pasting " the" at offset 0 gives " theFind sword". TrimEnd drops any trailing
                // newline from the stored text before the comparison.
                box.Select(0, 0);
                Call(form, "miEditPaste_Click");
                Assert.Equal(" theFind sword", task.GetText(Language.enUS).TrimEnd('\n'));
                form.Close();
            }
        }
    }
}
