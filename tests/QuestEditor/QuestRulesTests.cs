// Faults in the rules QuestEditor rests on: which files are quests, old versions, lookups
// out of range and writes that can't happen.
using System;
using System.IO;
using Common;
using QuestEditor;
using Xunit;

namespace Tests.QuestEditor
{
    public class QuestRulesTests : QuestEditorTests
    {
        /// <summary>
        /// {0} takes the file version. The rest is the smallest quest these tests open: one quest
        /// line, an empty group, an English name and end.
        /// </summary>
        const string Minimal = "QST {0}\nquest 00000001 0\ngroup [ ]\nname [ enUS \"Q\" ]\nend\n";

        /// <summary>
        /// Each case differs from a valid quest in one way: no text at all, plain notes, a task
        /// with no end line, the unknown language code xxXX, and text after end.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("just some notes")]
        [InlineData("QST 9\nquest 00000001 0\ngroup [ enUS \"G\" ]\nname [ enUS \"Q\" ]\ntask 00000002 0 0 [ ]")]
        [InlineData("QST 9\nquest 00000001 0\ngroup [ xxXX \"G\" ]\nname [ ]\nend\n")]
        [InlineData("QST 9\nquest 00000001 0\ngroup [ ]\nname [ ]\nend\ntrailing")]
        public void Open_ReturnsFalse_OnFilesThatAreNotQuests(string text)
        {
            Assert.False(App.Open(env.WriteFile("bad.qst", text)));
            // A failed Open leaves no quest open, because the fixture closes any quest before each
            // test.
            Assert.False(App.IsOpen());
        }

        [Fact]
        public void Open_ReturnsFalse_OnBinaryAndMissingFiles()
        {
            string binary = Path.Combine(env.Dir, "bin.qst");
            File.WriteAllBytes(binary, new byte[] { 0x51, 0x53, 0x54, 0x00, 0xFF, 0xFE, 0x09, 0x00 });
            // A file of raw bytes must be refused as a quest, as must a path that does not exist.
            Assert.False(App.Open(binary));
            Assert.False(App.Open(Path.Combine(env.Dir, "missing.qst")));
        }

        [Fact]
        public void Open_VersionBelowNine_OpensUnsaved()
        {
            Assert.True(App.Open(env.WriteFile("old.qst", string.Format(Minimal, 8))));
            // Version 8 still opens but counts as unsaved, while it reports its own version 8. The
            // same text at version 9 opens saved.
            Assert.False(App.IsSaved());
            Assert.Equal(8, App.GetQuest().GetVersion());

            Assert.True(App.Open(env.WriteFile("new.qst", string.Format(Minimal, 9))));
            Assert.True(App.IsSaved());
        }

        [Fact]
        public void CollectionGetters_OutOfRange_ReturnNull()
        {
            ScriptableConditionCollection conditions = new ScriptableConditionCollection();
            ScriptableActionCollection actions = new ScriptableActionCollection();
            // Empty collections return null for index 0. After one item is added, only index 0
            // returns an item; -1 and 1 still return null.
            Assert.Null(conditions.GetCondition(0));
            Assert.Null(actions.GetAction(0));

            conditions.Add(ScriptableCondition.Create(ScriptableCondition.Type.LuaScript));
            actions.Add(ScriptableAction.Create(ScriptableAction.Type.LuaScript));
            Assert.Null(conditions.GetCondition(-1));
            Assert.Null(conditions.GetCondition(1));
            Assert.Null(actions.GetAction(-1));
            Assert.Null(actions.GetAction(1));
            Assert.NotNull(conditions.GetCondition(0));
        }

        [Fact]
        public void SaveAs_ToAPathThatCantBeWritten_FailsAndLeavesTheQuestAlone()
        {
            App.New();
            QuestNode_Scriptable objective = App.GetQuest().GetTasks()[0].GetObjectives().Add(0);

            // The folder does not exist, so the write fails. No quest path is set, and the new
            // objective's uid stays 0.
            Assert.False(App.SaveAs(Path.Combine(env.Dir, "no such folder", "q.qst")));
            Assert.Null(App.GetQuestPath());
            Assert.Equal(0u, objective.GetUid());
        }

        [Fact]
        public void MovedObjective_KeepsItsPlaceAfterSaveAndOpen()
        {
            App.New();
            QuestNode_ScriptableContainer objectives = App.GetQuest().GetTasks()[0].GetObjectives();
            objectives.Add(1).SetText(Language.enUS, "first");
            objectives.Add(2).SetText(Language.enUS, "second");
            // MoveUp on the second node puts "second" first. Saving and reopening must keep that
            // order.
            objectives.GetNodes()[1].MoveUp();

            string path = Path.Combine(env.Dir, "moved.qst");
            Assert.True(App.SaveAs(path));
            Assert.True(App.Open(path));
            Assert.Equal("second", ((QuestNode_Objective)App.GetQuest().GetTasks()[0].GetObjectives().GetNodes()[0]).GetText(Language.enUS));
        }
    }
}
