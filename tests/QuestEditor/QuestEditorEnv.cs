// Shared set-up for the QuestEditor tests: a temp folder with a build directory (scripts and one
// mod), the editor's settings files redirected into it, and reflection helpers to run FormMain's
// handlers the way the window does.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Common;
using QuestEditor;
using Xunit;

namespace Tests.QuestEditor
{
    public class QuestEditorEnv : IDisposable
    {
        public readonly string Dir;
        public readonly string Build;

        public QuestEditorEnv()
        {
            Dir = Path.Combine(Path.GetTempPath(), "qe-tests-" + Guid.NewGuid().ToString("N"));
            Build = Path.Combine(Dir, "build");
            Directory.CreateDirectory(Path.Combine(Build, "scripts", "quests"));
            Directory.CreateDirectory(Path.Combine(Build, "mods", "MyMod", "scripts"));
            File.WriteAllText(Path.Combine(Build, "scripts", "main.lua"), "dofile(\"scripts\\\\quests\\\\cave.lua\")\n\nfunction OnStart()\nend\n");
            File.WriteAllText(Path.Combine(Build, "scripts", "quests", "cave.lua"), "-- cave\r\nfunction CaveSearched()\r\n  return true\r\nend\r\n");
            File.WriteAllText(Path.Combine(Build, "mods", "MyMod", "scripts", "main.lua"), "function ModOnly()\nend\n");

            SetStatic("historyPath", Path.Combine(Dir, "settings", "questeditor.history"));
            SetStatic("configPath", Path.Combine(Dir, "settings", "questeditor.config"));
            SetStatic("dictionaryPath", Path.Combine(Dir, "settings", "conversationeditor.dictionary"));
            new Utility.IniFile(Path.Combine(Dir, "settings", "questeditor.config")).Write("Paths", "Resources", Build);

            App.Close();
            App.SetQuestLanguage(Language.enUS);
        }

        public string ConfigPath { get { return Path.Combine(Dir, "settings", "questeditor.config"); } }

        /// <summary>
        /// A FormMain as the program starts it: built, then loaded (its settings read).
        /// </summary>
        public FormMain NewForm()
        {
            FormMain form = new FormMain();
            IntPtr handle = Get<BrightIdeasSoftware.TreeListView>(form, "treeQuest").Handle; // a ListView keeps a selection only once it has a window
            Call(form, "FormMain_Load");
            return form;
        }

        /// <summary>
        /// A FormMain with a new quest open and the tree showing it.
        /// </summary>
        public FormMain NewQuestForm()
        {
            FormMain form = NewForm();
            Call(form, "miFileNew_Click");
            return form;
        }

        /// <summary>
        /// A FormMain shown on a quest file opened as from the command line.
        /// </summary>
        public FormMain OpenForm(string path)
        {
            Assert.True(App.Open(path));
            FormMain form = NewForm();
            Call(form, "FormMain_Shown");
            return form;
        }

        public string WriteFile(string name, string text)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            App.Close();
            App.SetQuestLanguage(Language.enUS);
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }

        static void SetStatic(string name, string value)
        {
            typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        /// <summary>
        /// Runs a private method of the form; an event handler gets (null, EventArgs.Empty) unless
        /// arguments are given.
        /// </summary>
        public static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = null;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (m.Name == name && (args.Length == 0 || m.GetParameters().Length == args.Length))
                    method = m;

            if (args.Length == 0 && method.GetParameters().Length == 2)
                args = new object[] { null, EventArgs.Empty };

            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>
        /// Selects a node in the form's tree and lets the form react as to a click on the row.
        /// </summary>
        public static void Select(FormMain form, QuestNode node)
        {
            BrightIdeasSoftware.TreeListView tree = Get<BrightIdeasSoftware.TreeListView>(form, "treeQuest");
            tree.SelectedObject = node;
            Call(form, "treeQuest_SelectedIndexChanged");
        }

        /// <summary>
        /// Shows nodes the test added to the model directly, as the Add handlers do.
        /// </summary>
        public static void ExpandAll(FormMain form)
        {
            Get<BrightIdeasSoftware.TreeListView>(form, "treeQuest").ExpandAll();
        }

        /// <summary>
        /// The cell texts of every row the tree shows, "description|condition|action".
        /// </summary>
        public static string Rows(FormMain form)
        {
            BrightIdeasSoftware.TreeListView tree = Get<BrightIdeasSoftware.TreeListView>(form, "treeQuest");
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            foreach (ListViewItem item in tree.Items)
                text.Append(item.Text.Trim() + "|" + item.SubItems[1].Text + "|" + item.SubItems[2].Text + "\n");
            return text.ToString();
        }
    }

    // A test class with a fresh QuestEditorEnv for each test.
    public abstract class QuestEditorTests : IDisposable
    {
        protected readonly QuestEditorEnv env = new QuestEditorEnv();

        public void Dispose()
        {
            env.Dispose();
        }
    }
}
