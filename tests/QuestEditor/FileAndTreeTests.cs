// Start, quest files, recent files, settings and tree editing, through FormMain's
// own handlers and App.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Common;
using QuestEditor;
using Xunit;
using static Tests.QuestEditor.QuestEditorEnv;

namespace Tests.QuestEditor
{
    public class FileAndTreeTests : QuestEditorTests
    {
        /// <summary>
        /// A version 9 quest in its text form. It holds group Heroes and name The Lost Sword, and
        /// one task with a description. The task has an objective container with one objective,
        /// whose conditions are And over a LuaScript call to CaveSearched and whose actions are
        /// empty, plus an empty Start container. Bracketed lists hold the per-language texts.
        /// </summary>
        const string SwordQuest =
            "QST 9\nquest 5F3A9C21 1\ngroup [ enUS \"Heroes\" ]\nname [ enUS \"The Lost Sword\" ]\n" +
            "task 0A1B2C3D 0 0 [ enUS \"Find the sword\" ]\n description [ enUS \"It was lost.\" ]\n" +
            " container Objective\n  objective 1234ABCD [ enUS \"Search the cave\" ]\n   conditions And [ LuaScript \"CaveSearched\" ]\n   actions [ ]\n end\n" +
            " container Start\n end\nend\nend\n";

        [Fact]
        public void New_ShowsQuestWithOneTemplateTask()
        {
            using (FormMain form = env.NewQuestForm())
            {
                Quest quest = App.GetQuest();
                // A new quest starts with exactly one template task and a nonzero uid.
                Assert.Single(quest.GetTasks());
                Assert.NotEqual(0u, quest.GetUid());

                string rows = Rows(form);
                // Empty names are shown as placeholders in parentheses, and the container rows
                // show their titles.
                Assert.Contains("(group name)", rows);
                Assert.Contains("(quest name)", rows);
                Assert.Contains("(task name)", rows);
                Assert.Contains("Objectives", rows);
                Assert.Contains("Start Events", rows);
                // The status reads file part, quest name in quotes, then the language in
                // parentheses. A quest with no file shows [Unsaved], and the name here is still
                // empty.
                Assert.Equal("[Unsaved] | \"\" (enUS)", Get<ToolStripStatusLabel>(form, "labelStatus").Text);
            }
        }

        [Fact]
        public void CommandLineOpen_ShowsQuestExpanded_AndRecordsThePathInHistory()
        {
            string path = env.WriteFile("sword.qst", SwordQuest);
            // Opening from a path shows the objective's row with its condition cell, so the tree
            // comes up expanded. The path is also the first history entry.
            using (FormMain form = env.OpenForm(path))
            {
                string rows = Rows(form);
                Assert.Contains("Heroes", rows);
                Assert.Contains("Search the cave|CaveSearched()|", rows);
                Assert.Equal(path, Get<Utility.History>(form, "history").GetNames()[0]);
                // Once a file is open, the status shows only the file name, not the full path.
                Assert.Equal("sword.qst | \"The Lost Sword\" (enUS)", Get<ToolStripStatusLabel>(form, "labelStatus").Text);
            }
        }

        [Fact]
        public void OpenRecent_OpensTheFileOverTheOldQuest()
        {
            string path = env.WriteFile("sword.qst", SwordQuest);

            using (FormMain form = env.NewQuestForm())
            {
                // OpenHistoryFile takes the path from the sender item's Text. The file replaces
                // the new quest, and its path moves to the top of the Open Recent menu.
                Call(form, "OpenHistoryFile", new ToolStripMenuItem(path), EventArgs.Empty);

                Assert.Equal(path, App.GetQuestPath());
                Assert.Contains("Find the sword", Rows(form));
                Assert.Equal(path, Get<ToolStripMenuItem>(form, "miFileOpenRecent").DropDownItems[0].Text);
            }
        }

        [Fact]
        public void Save_WritesTheQuest_AndIsEnabledOnlyWhileUnsaved()
        {
            string path = env.WriteFile("sword.qst", SwordQuest);
            using (FormMain form = env.OpenForm(path))
            {
                ToolStripMenuItem save = Get<ToolStripMenuItem>(form, "miFileSave");
                // A freshly opened quest counts as saved, so Save starts disabled.
                Assert.False(save.Enabled);

                Call(form, "miQuestAddTask_Click");
                Assert.True(save.Enabled);

                Call(form, "miFileSave_Click");
                Assert.False(save.Enabled);
                Assert.True(App.IsSaved());

                // Reopening the file shows that the added task was written, with a nonzero uid.
                Assert.True(App.Open(path));
                Assert.Equal(2, App.GetQuest().GetTasks().Count);
                Assert.NotEqual(0u, App.GetQuest().GetTasks()[1].GetUid());
            }
        }

        [Fact]
        public void Close_EmptiesTheTree_AndTurnsSaveOff()
        {
            string path = env.WriteFile("sword.qst", SwordQuest);
            using (FormMain form = env.OpenForm(path))
            {
                Call(form, "miQuestAddTask_Click");
                Call(form, "miFileSave_Click");

                // Close runs after a save, so the quest it closes has no unsaved changes.
                Call(form, "miFileClose_Click");

                Assert.False(App.IsOpen());
                Assert.Equal("", Rows(form));
                Assert.False(Get<ToolStripMenuItem>(form, "miFileSave").Enabled);
                Assert.False(Get<TreeListView>(form, "treeQuest").Enabled);
            }
        }

        [Fact]
        public void New_AfterOpen_DropsTheOldPath()
        {
            string path = env.WriteFile("sword.qst", SwordQuest);
            // A file is opened before the form exists. Starting a new quest then drops that path,
            // so Save has no target and returns false.
            Assert.True(App.Open(path));

            using (FormMain form = env.NewQuestForm())
            {
                Assert.Null(App.GetQuestPath());
                Assert.False(App.Save());
                Assert.Contains("[Unsaved]", Get<ToolStripStatusLabel>(form, "labelStatus").Text);
            }
        }

        [Fact]
        public void FailedOpen_LeavesNoStaleTree()
        {
            // This file is not a quest, so Open returns false. UpdateOpen must then leave the tree
            // empty and Add Task disabled.
            string path = env.WriteFile("notes.txt", "just some notes");

            using (FormMain form = env.NewQuestForm())
            {
                bool opened = App.Open(path);
                Call(form, "UpdateOpen");

                Assert.False(opened);
                Assert.Equal("", Rows(form));
                Assert.False(Get<ToolStripMenuItem>(form, "miQuestAddTask").Enabled);
            }
        }

        [Fact]
        public void RecentFiles_KeptAcrossStarts_MostRecentFirst_AtMostTen()
        {
            using (FormMain form = env.NewForm())
            {
                // Adding q0 to q11 leaves q11 newest. Re-adding q5 moves it to the front instead
                // of keeping a second entry, so q5 and then q11 lead the list. Only ten entries
                // survive the restart.
                for (int i = 0; i < 12; i++)
                    Call(form, "AddToHistory", Path.Combine(env.Dir, "q" + i + ".qst"));
                Call(form, "AddToHistory", Path.Combine(env.Dir, "q5.qst"));
                // The close handler writes the history, and the second form reads it back.
                Call(form, "FormMain_FormClosed", null, new FormClosedEventArgs(CloseReason.UserClosing));
            }

            using (FormMain form = env.NewForm())
            {
                ToolStripItemCollection items = Get<ToolStripMenuItem>(form, "miFileOpenRecent").DropDownItems;
                Assert.Equal(10, items.Count);
                Assert.Equal(Path.Combine(env.Dir, "q5.qst"), items[0].Text);
                Assert.Equal(Path.Combine(env.Dir, "q11.qst"), items[1].Text);
            }
        }

        [Fact]
        public void WindowAndOptions_WrittenOnClose_ReadOnNextStart()
        {
            using (FormMain form = env.NewForm())
            {
                form.Width = 900;
                form.Height = 700;
                Get<OLVColumn>(form, "columnDescription").Width = 260;
                Get<OLVColumn>(form, "columnCondition").Width = 170;
                Get<OLVColumn>(form, "columnAction").Width = 180;
                Get<SplitContainer>(form, "splitContainer1").SplitterDistance = 222;
                // One click on Hints must leave it unchecked at the next start.
                Call(form, "miViewHints_Click");
                Get<ToolStripComboBox>(form, "tbMod").SelectedItem = "MyMod";
                Call(form, "FormMain_FormClosed", null, new FormClosedEventArgs(CloseReason.UserClosing));
            }

            using (FormMain form = env.NewForm())
            {
                Assert.Equal(900, form.Width);
                Assert.Equal(700, form.Height);
                Assert.Equal(260, Get<OLVColumn>(form, "columnDescription").Width);
                Assert.Equal(170, Get<OLVColumn>(form, "columnCondition").Width);
                Assert.Equal(180, Get<OLVColumn>(form, "columnAction").Width);
                Assert.Equal(222, Get<SplitContainer>(form, "splitContainer1").SplitterDistance);
                Assert.False(Get<ToolStripMenuItem>(form, "miViewHints").Checked);
                Assert.Equal("MyMod", Get<ToolStripComboBox>(form, "tbMod").Text);
            }
        }

        [Fact]
        public void AddTask_AndAdd_ShowTheNewNodes_AndMarkUnsaved()
        {
            using (FormMain form = env.NewQuestForm())
            {
                // A new quest counts as saved until something changes it.
                Assert.True(App.IsSaved());
                Call(form, "miQuestAddTask_Click");
                Assert.Equal(2, App.GetQuest().GetTasks().Count);
                Assert.False(App.IsSaved());

                QuestNode_Task task = App.GetQuest().GetTasks()[0];
                // Add on the objective container adds an objective. Double-clicking the event
                // container (node 2) adds an event. Double-clicking the quest root adds a task,
                // which brings the count to three.
                Select(form, task.GetObjectives());
                Call(form, "miQuestAdd_Click");
                Select(form, task.GetNodes()[2]);
                Call(form, "treeQuest_DoubleClick");
                Select(form, App.GetQuest().GetGroup().GetRoot());
                Call(form, "treeQuest_DoubleClick");

                Assert.Equal(3, App.GetQuest().GetTasks().Count);
                Assert.IsType<QuestNode_Objective>(task.GetObjectives().GetNodes()[0]);
                Assert.IsType<QuestNode_Event>(((QuestNode_ScriptableContainer)task.GetNodes()[2]).GetNodes()[0]);
                string rows = Rows(form);
                Assert.Contains("(objective)", rows);
                Assert.Contains("(event)", rows);
            }
        }

        [Fact]
        public void DeleteSelected_RemovesEntriesAndEmptyTasks_AndMarksUnsaved()
        {
            using (FormMain form = env.NewQuestForm())
            {
                QuestNode_Task task = App.GetQuest().GetTasks()[0];
                QuestNode_Scriptable objective = task.GetObjectives().Add(7);
                ExpandAll(form);
                Assert.True(App.IsSaved());

                Select(form, objective);
                Call(form, "miQuestDeleteSelected_Click");
                Assert.Equal(0, task.GetObjectives().GetNumNodes());
                Assert.False(App.IsSaved());
                Assert.DoesNotContain("(objective)", Rows(form));

                Select(form, task);
                // The Delete key in the tree takes the same deletion path. The task is empty by
                // now, because its only objective was deleted above.
                Call(form, "treeQuest_KeyDown", null, new KeyEventArgs(Keys.Delete)); // empty: no confirmation
                Assert.Empty(App.GetQuest().GetTasks());
                Assert.DoesNotContain("(task name)", Rows(form));
            }
        }

        [Fact]
        public void MoveUpAndDown_ReorderTasksAndEntries_AndMarkUnsaved()
        {
            using (FormMain form = env.NewQuestForm())
            {
                Quest quest = App.GetQuest();
                QuestNode_Task first = quest.GetTasks()[0];
                // AddTask appends the second task with uid 2, so moving it up makes it the first
                // task.
                QuestNode_Task second = quest.AddTask(2);
                QuestNode_Scriptable a = first.GetObjectives().Add(10);
                QuestNode_Scriptable b = first.GetObjectives().Add(11);
                ExpandAll(form);
                Assert.True(App.IsSaved());

                Select(form, second);
                Call(form, "miQuestMoveUp_Click");
                Assert.Same(second, quest.GetTasks()[0]);
                Assert.False(App.IsSaved());

                Select(form, a);
                // Moving a down swaps it with b, the next node in the same container.
                Call(form, "miQuestMoveDown_Click");
                Assert.Same(b, first.GetObjectives().GetNodes()[0]);
                Assert.Same(a, first.GetObjectives().GetNodes()[1]);

                Call(form, "miQuestMoveDown_Click"); // already last: stays
                Assert.Same(a, first.GetObjectives().GetNodes()[1]);
            }
        }

        [Fact]
        public void NodeMenuFlags_AndRegenerateId_ChangeTheQuest()
        {
            using (FormMain form = env.NewQuestForm())
            {
                Quest quest = App.GetQuest();
                QuestNode_Task task = quest.GetTasks()[0];
                Assert.True(App.IsSaved());

                Select(form, quest.GetGroup().GetRoot());
                // The opening handler runs before each menu click, the order a real context menu
                // gives.
                Call(form, "menuNode_Opening", null, new System.ComponentModel.CancelEventArgs());
                Call(form, "cmiPrimaryQuest_Click");
                Call(form, "cmiRepeatable_Click");
                // The flags combine as bits. The second Primary click below clears only Primary
                // and keeps Repeatable.
                Assert.Equal(Quest.Flag.Primary | Quest.Flag.Repeatable, quest.GetFlags());
                Assert.False(App.IsSaved());

                Call(form, "menuNode_Opening", null, new System.ComponentModel.CancelEventArgs());
                Call(form, "cmiPrimaryQuest_Click");
                Assert.Equal(Quest.Flag.Repeatable, quest.GetFlags());

                Select(form, task);
                Call(form, "menuNode_Opening", null, new System.ComponentModel.CancelEventArgs());
                Call(form, "miQuestBlockerTask_Click");
                Call(form, "miQuestDontPropagate_Click");
                Assert.True(task.GetIsBlocker());
                Assert.True(task.GetDontPropagate());

                // Regenerating IDs must give the quest a uid different from its old one.
                uint uid = quest.GetUid();
                Call(form, "miQuestRegenerateIDs_Click");
                Assert.NotEqual(uid, quest.GetUid());
            }
        }

        [Fact]
        public void CopyId_PutsTheTaskUidOnTheClipboard()
        {
            using (FormMain form = env.NewQuestForm())
            {
                QuestNode_Task task = App.GetQuest().GetTasks()[0];
                // The uid 0x1A2B is copied as eight uppercase hex digits with leading zeros,
                // giving "00001A2B".
                task.SetUid(0x1A2B);
                Select(form, task);
                Call(form, "cmiCopyId_Click");
                Assert.Equal("00001A2B", Clipboard.GetText());
            }
        }

        [Fact]
        public void TypingInTheTextBox_ChangesTheNodeTextForTheLanguage()
        {
            using (FormMain form = env.NewQuestForm())
            {
                QuestNode_Task task = App.GetQuest().GetTasks()[0];
                Select(form, task);
                RichTextBox box = Get<RichTextBox>(form, "boxText");
                // Selecting a task enables the text box, so typing can reach the node.
                Assert.True(box.Enabled);

                Call(form, "boxText_KeyDown", null, new KeyEventArgs(Keys.F));
                box.Text = "Find the sword";

                // Typed text goes only to the current language, enUS. deDE stays empty, and the
                // tree row shows the new text.
                Assert.Equal("Find the sword", task.GetText(Language.enUS));
                Assert.Equal("", task.GetText(Language.deDE));
                Assert.Contains("Find the sword", Rows(form));
                Assert.False(App.IsSaved());
            }
        }

        [Fact]
        public void EveryChange_SurvivesSaveCloseAndOpen()
        {
            string path = Path.Combine(env.Dir, "round.qst");

            using (FormMain form = env.NewQuestForm())
            {
                Quest quest = App.GetQuest();
                quest.SetPrimary(true);
                quest.GetGroup().SetText(Language.enUS, "Heroes");
                // The quotes and the newline test that the file format escapes text, because
                // quoted strings delimit text in the file.
                quest.GetGroup().GetRoot().SetText(Language.deDE, "Das \"Schwert\"\nZeile zwei");
                QuestNode_Task task = quest.GetTasks()[0];
                task.SetIsBlocker(true);
                ((QuestNode_Description)task.GetNodes()[0]).SetText(Language.enUS, "It was lost.");
                // Add(0) leaves a zero uid, which SaveAs must replace with a real one.
                QuestNode_Scriptable objective = task.GetObjectives().Add(0);
                // Square brackets also delimit lists in the file, so this text tests that they are
                // escaped.
                objective.SetText(Language.enUS, "Search [the] cave");
                ScriptableCondition_LuaScript condition = (ScriptableCondition_LuaScript)ScriptableCondition.Create(ScriptableCondition.Type.LuaScript);
                condition.SetFunction("CaveSearched");
                objective.GetConditions().Add(condition);
                // A condition without a function is kept and reads back as "(no function)".
                objective.GetConditions().Add(ScriptableCondition.Create(ScriptableCondition.Type.LuaScript));
                objective.GetConditions().SetOperator(ScriptableConditionOperator.Or);
                ScriptableAction_LuaScript action = (ScriptableAction_LuaScript)ScriptableAction.Create(ScriptableAction.Type.LuaScript);
                action.SetFunction("GiveReward");
                // Node 3 is another event container. Its event's uid 99 must survive the round
                // trip unchanged.
                QuestNode_Scriptable evt = ((QuestNode_ScriptableContainer)task.GetNodes()[3]).Add(99);
                evt.GetActions().Add(action);

                Assert.True(App.SaveAs(path));
                Assert.NotEqual(0u, objective.GetUid()); // filled before the write
                // The quest is closed before Open, so every later assertion reads what came back
                // from disk.
                Call(form, "miFileClose_Click");
            }

            Assert.True(App.Open(path));
            Assert.True(App.IsSaved());
            Quest read = App.GetQuest();
            Assert.Equal(Quest.Flag.Primary, read.GetFlags());
            // The saved file carries version 9, the same as the SwordQuest header.
            Assert.Equal(9, read.GetVersion());
            Assert.Equal("Heroes", read.GetGroup().GetText(Language.enUS));
            Assert.Equal("Das \"Schwert\"\nZeile zwei", read.GetGroup().GetRoot().GetText(Language.deDE));
            QuestNode_Task t = read.GetTasks()[0];
            Assert.True(t.GetIsBlocker());
            // DontPropagate was never set, so it must read back false while IsBlocker reads true.
            Assert.False(t.GetDontPropagate());
            Assert.Equal("It was lost.", ((QuestNode_Description)t.GetNodes()[0]).GetText(Language.enUS));
            QuestNode_Objective o = (QuestNode_Objective)t.GetObjectives().GetNodes()[0];
            Assert.NotEqual(0u, o.GetUid());
            Assert.Equal("Search [the] cave", o.GetText(Language.enUS));
            Assert.Equal("CaveSearched() OR (no function)", o.Condition(Language.enUS, "", ""));
            QuestNode_Event e = (QuestNode_Event)((QuestNode_ScriptableContainer)t.GetNodes()[3]).GetNodes()[0];
            Assert.Equal(99u, e.GetUid());
            Assert.Equal("GiveReward()", e.Action(Language.enUS, "", ""));
            // The container's type is part of the file, and node 3 reads back as a Complete
            // container.
            Assert.Equal(QuestNode_ScriptableContainer.Type.Complete, ((QuestNode_ScriptableContainer)t.GetNodes()[3]).GetContainerType());
        }
    }
}
