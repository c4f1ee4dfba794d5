/*
 * Runs the main quest-editing window. The shared App state holds the open quest, and this form
 * mirrors it in a three-column tree, a text box for the selected node's localized text and a
 * read-only script viewer. Load wires the tree callbacks and restores layout, options, history and
 * the mod list; Shown resolves the build directory; FormClosed writes the same keys back. Each
 * edit changes the quest model first, then refreshes the affected rows and calls SetChanged so the
 * title and Save controls follow the dirty flag. Condition and action cells use inline editors
 * whose behaviour is chosen by editMode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using BrightIdeasSoftware;

namespace QuestEditor
{
    public partial class FormMain : Form
    {        
        /// <summary>
        /// Address opened in the default browser by miHelpOnlineHelp_Click.
        /// </summary>
        private const string helpUrl = "http://www.help.example/tooldocs/new";

        /// <summary>
        /// Chooses how the next condition or action cell edit behaves. CellEditStarting reads it to
        /// pick the inline editor; CellEditFinishing reads it and then resets it to Change, so Edit
        /// and Remove last for a single edit only.
        /// </summary>
        private Common.EditMode editMode;
        /// <summary>
        /// Script function names for the current mod. They go to the condition and action dialogs
        /// only when the effect is a Lua-script type, and they are rebuilt whenever the mod
        /// selection changes.
        /// </summary>
        private string[] functionNames;
        /// <summary>
        /// Built in FormMain_Load from the resource path known at that moment, and again by
        /// UpdateBuildDirectory when a build directory is chosen later.
        /// </summary>
        private Common.ScriptViewer scriptViewer;
        /// <summary>
        /// Set while boxText_TextChanged runs ApplyText, so any UpdateEditor call reached during
        /// that write-back returns early instead of reloading boxText under the user's cursor.
        /// </summary>
        private bool suspendEditorUpdates;
        /// <summary>
        /// Set by every key press in boxText and cleared after the next TextChanged write-back. It
        /// separates keyboard edits from assignments to boxText.Text made in code, which must not
        /// be written back into the quest.
        /// </summary>
        private bool editorKeyPressed;
        /// <summary>
        /// Empty for the base game, otherwise the name of a folder under resourcePath\mods; it is
        /// passed to every description, editor and script lookup.
        /// </summary>
        private string modName = "";

        /// <summary>
        /// Designer setup runs first. The spell-check menu item is then disabled when the checker
        /// reports it cannot run; FormMain_Load reads the saved spell-check option only into an
        /// enabled item.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();

            if (spellChecker.IsEnabled() == false)
                miOptionsCheckSpelling.Enabled = false;
        }

        private void miHelpOnlineHelp_Click(object sender, EventArgs e)
        {
            // Process.Start with an address goes through the shell, which opens the default
            // browser.
            Process.Start(helpUrl);
        }
       
        #region Utility Functions

        /// <summary>
        /// Pushes a snapshot of node onto the redo stack and leaves the undo stack alone, unlike
        /// CaptureUndoState.
        /// </summary>
        private void CaptureRedoState(UndoState.Type action, Common.QuestNode node)
        {
            UndoState state = PrepareUndoState(action, node);
            undoList.PushRedo(state);
        }

        /// <summary>
        /// Builds an undo record for one action on node. Only Change stores a serialized copy of
        /// the node, made by CreateReplicationData, so its earlier contents can be restored. Add,
        /// Remove, MoveUp, MoveDown and Move keep just the node reference. Every record also stores
        /// the language that was current when it was captured. An action missing from this chain
        /// leaves the result null.
        /// </summary>
        private UndoState PrepareUndoState(UndoState.Type action, Common.QuestNode node)
        {
            UndoState state = null;

            if (action == UndoState.Type.Change)
                state = new UndoState(UndoState.Type.Change, node, CreateReplicationData(node), App.GetLanguage());
            else if (action == UndoState.Type.Add)
                state = new UndoState(UndoState.Type.Add, node, null, App.GetLanguage());
            else if (action == UndoState.Type.Remove)
                state = new UndoState(UndoState.Type.Remove, node, null, App.GetLanguage());
            else if (action == UndoState.Type.MoveUp)
                state = new UndoState(UndoState.Type.MoveUp, node, null, App.GetLanguage());
            else if (action == UndoState.Type.MoveDown)
                state = new UndoState(UndoState.Type.MoveDown, node, null, App.GetLanguage());
            else if (action == UndoState.Type.Move)
                state = new UndoState(UndoState.Type.Move, node, null, App.GetLanguage());
            
            return state;
        }

        /// <summary>
        /// Recording a new undo step discards the redo stack, so redo only replays steps undone
        /// since the last fresh edit.
        /// </summary>
        private void CaptureUndoState(UndoState undoState)
        {
            undoList.PushUndo(undoState);
            undoList.ClearRedo();
        }

        /// <summary>
        /// Builds the record with PrepareUndoState and pushes it as a new undo step, which also
        /// clears redo.
        /// </summary>
        private void CaptureUndoState(UndoState.Type action, Common.QuestNode node)
        {
            UndoState state = PrepareUndoState(action, node);
            CaptureUndoState(state);
        }

        /// <summary>
        /// Serializes node into a memory stream; PrepareUndoState keeps this stream inside Change
        /// records.
        /// </summary>
        private MemoryStream CreateReplicationData(Common.QuestNode node)
        {
            return node.CreateReplicationData();
        }

        /// <summary>
        /// Restores node from a stream made by CreateReplicationData. The stream is wrapped in a
        /// GameReader, and the reader is reset before the node reads from it.
        /// </summary>
        private void InsertReplicationData(Common.QuestNode node, MemoryStream stream)
        {
            Utility.GameReader reader = new Utility.GameReader(stream);
            reader.Reset();
            node.InsertReplicationData(reader);
        }

        #endregion

        #region TreeView Functions

        /// <summary>
        /// Runs before the form is first shown. It installs the tree's model callbacks and
        /// renderers, then restores editor settings from configPath, the recent-file list, the
        /// script function list and the mod list. The config keys read here must match the ones
        /// written in FormMain_FormClosed; otherwise the default passed to each Read is used.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // A container shows an expander only when it holds nodes. A group always shows one,
            // because its single child is its root node.
            treeQuest.CanExpandGetter = delegate(object x)
            {
                if (x is Common.QuestNodeContainer)
                    return ((Common.QuestNodeContainer)x).GetNumNodes() > 0;
                else if (x is Common.QuestNode_Group)
                    return true;

                return false;
            };

            // turns the QuestNode into an enumerable list object, so the tree can determine if it
            // has children.
            treeQuest.ChildrenGetter = delegate(object x)
            {
                if (x is Common.QuestNodeContainer)
                   return ((Common.QuestNodeContainer)x).GetNodes();
                else if (x is Common.QuestNode_Group)
                {
                    // A group is not a container. Its only child is its root, so the tree shows
                    // the group, then the root, then the root's nodes.
                    Common.QuestNode_Group group = (Common.QuestNode_Group)x;
                    return new List<Common.QuestNode>() { group.GetRoot() };
                }

                return null;
            };

            // the treelistview automatically converts data into strings using ToString, but you can override this with an AspectGetter
            columnDescription.AspectGetter = delegate(object x)
            {
                // Aspect getters are evaluated again whenever a row is refreshed, which is why
                // edits call RefreshObject. The text is built for the current language and can
                // depend on resourcePath and modName.
                if (x is Common.QuestNode)
                    return ((Common.QuestNode)x).Description(App.GetLanguage(), resourcePath, modName);

                return "";
            };
            
            columnAction.AspectGetter = delegate(object x)
            {
                if (x is Common.QuestNode)
                    return ((Common.QuestNode)x).Action(App.GetLanguage(), resourcePath, modName);

                return "";
            };

            columnCondition.AspectGetter = delegate(object x)
            {
                if (x is Common.QuestNode)
                    return ((Common.QuestNode)x).Condition(App.GetLanguage(), resourcePath, modName);

                return "";
            };

            // NodeImageGetter returns an index into imageList. The two parameter columns get
            // custom renderers with their own text colours: brown for actions, green for
            // conditions.
            columnDescription.ImageGetter = new ImageGetterDelegate(NodeImageGetter);
            columnAction.Renderer = new ParamRenderer(Color.SaddleBrown);
            columnCondition.Renderer = new ParamRenderer(Color.DarkGreen);

            // load all the EDITOR data
            Utility.IniFile config = new Utility.IniFile(configPath);
            // An empty value is left for FormMain_Shown, which tries tools.ini and then a folder
            // prompt.
            resourcePath = config.Read("Paths", "Resources", "");

            // program dimensions
            this.Width = config.ReadInt("Window", "Width", this.Width);
            // Each ReadInt falls back to the current designer value, so a missing key leaves that
            // size unchanged.
            this.Height = config.ReadInt("Window", "Height", this.Height);

            // column widths
            columnDescription.Width = config.ReadInt("Window", "DescriptionColumnWidth", columnDescription.Width);
            // The condition column is stored under the TestColumnWidth key; FormClosed writes the
            // same key.
            columnCondition.Width = config.ReadInt("Window", "TestColumnWidth", columnCondition.Width);
            columnAction.Width = config.ReadInt("Window", "ActionColumnWidth", columnAction.Width);

            // width of the source/destination conversation menu
            splitContainer1.SplitterDistance = config.ReadInt("Window", "ConversationTreeHeight", splitContainer1.SplitterDistance);

            // check spelling
            if (miOptionsCheckSpelling.Enabled == true)
            {
                // Only an enabled spell-check item takes the saved option; a disabled one keeps
                // its designer state.
                miOptionsCheckSpelling.Checked = config.ReadBool("Options", "SpellCheck", true);
            }

            // Hints default to on when the key is absent.
            miViewHints.Checked = config.ReadBool("Options", "Hints", true);

            UpdateHints();

            // Colour settings come from the same config object, and colorManager.Write stores them
            // again on close.
            colorManager.Read(config);

            // Recent files are loaded from historyPath, and the Open Recent submenu is rebuilt
            // from them.
            history.Read(historyPath);
            UpdateHistory();

            // Script lookups start from scripts\main.lua under the resource path read above.
            scriptViewer = new Common.ScriptViewer(resourcePath, "scripts\\main.lua");

            // poor man's array conversion...
            string loadMod = config.Read("Options", "Mod", "");
            
            // The first lookup is for the saved mod. If it returns nothing while a saved mod is
            // named, the saved mod name is dropped and the lookup is repeated for the base game.
            List<string> list = scriptViewer.GetFunctionNames(loadMod);
            if (list.Count == 0 && loadMod != "")
            {
                loadMod = "";

                list = scriptViewer.GetFunctionNames(loadMod);
            }

            // This array fills the script combo for now. It is replaced as soon as tbMod's
            // selection is set below.
            functionNames = list.ToArray();

            // add script function names
            comboScriptFunction.Items.AddRange(functionNames);

            // Index 0 is the base-game entry; tbMod_SelectedIndexChanged maps it to an empty
            // modName.
            tbMod.Items.Add("Grim Dawn");
            // Changing SelectedIndex from -1 to 0 raises tbMod_SelectedIndexChanged, which sets
            // modName and refills the function list.
            tbMod.SelectedIndex = 0;

            // Each subfolder of resourcePath\mods becomes one combo entry, in the order
            // GetDirectories returns them.
            DirectoryInfo mods = new DirectoryInfo(Path.Combine(resourcePath, "mods"));
            if (mods.Exists == true)
            {
                foreach (DirectoryInfo mod in mods.GetDirectories())
                {
                    tbMod.Items.Add(mod.Name);

                    // The saved mod is reselected only on an exact, case-sensitive name match,
                    // which raises the selection handler again. If no folder matches, the
                    // base-game entry stays selected.
                    if (mod.Name == loadMod)
                        tbMod.SelectedIndex = tbMod.Items.Count - 1;
                }
            }

            // Any failure while loading the custom dictionary is swallowed so that startup
            // continues, and the checker keeps whatever state it had.
            try
            {
                spellChecker.Read(dictionaryPath);
            }
            catch (Exception) { }

            // Centering runs after the saved width and height are applied, so the form is centred
            // at its restored size.
            CenterToScreen();
        }

        /// <summary>
        /// Maps a tree row to an imageList index: 0 quest, 1 task, 2 description, 3 objective
        /// container, 4 any other scriptable container, 5 objective, 6 event, 7 group. These follow
        /// the image order set in the designer. The first matching type test decides the image, so
        /// a more specific type must be tested before its base type.
        /// </summary>
        public object NodeImageGetter(object x)
        {
            if (x is Common.QuestNode_Group)
                return 7;
            else if (x is Common.QuestNode_Quest)
                return 0;
            else if (x is Common.QuestNode_Task)
                return 1;
            else if (x is Common.QuestNode_Description)
                return 2;
            else if (x is Common.QuestNode_ScriptableContainer)
                return (((Common.QuestNode_ScriptableContainer)x).GetContainerType() == Common.QuestNode_ScriptableContainer.Type.Objective) ? 3 : 4;
            else if (x is Common.QuestNode_Objective)
                return 5;
            else if (x is Common.QuestNode_Event)
                return 6;

            // -1 means no type matched, and the row is drawn without an image.
            return -1;
        }

        #endregion

        #region History Functions

        // supply path to exe
        private void AddToHistory(string path)
        {
            // Adding a path that is already listed is how OpenHistoryFile refreshes that entry.
            // The submenu is rebuilt after every add.
            history.Add(path);
            UpdateHistory();
        }

        /// <summary>
        /// Click handler for every Open Recent item; the item's Text is the file path. After the
        /// unsaved-changes prompt, a successful open clears undo and redo, enables the editing
        /// controls, roots the tree at the quest's group and adds the path again. A failed open
        /// offers to drop the entry from the list.
        /// </summary>
        private void OpenHistoryFile(object sender, EventArgs e)
        {
            if (sender is ToolStripItem)
            {
                ToolStripItem item = sender as ToolStripItem;

                if (PromptUnsaved() == true)
                {
                    bool opened = App.Open(item.Text);
                    UpdateOpen(); // a failed open has closed the old quest too

                    if (opened == true)
                    {
                        undoList.Clear(); // clear undo / redo lists

                        UpdateOpen(); // enable / disable controls

                        // The group is the tree's only top-level object; ChildrenGetter supplies
                        // everything below it.
                        treeQuest.Objects = new List<Common.QuestNode>() { App.GetQuest().GetGroup() };

                        treeQuest.ExpandAll();

                        // add to history again to refresh it
                        AddToHistory(item.Text);
                    }
                    else if (MessageBox.Show("The selected file could not be opened. Do you want to remove it from the recent files list?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                    {
                        // if it doesnt exist this will simply do nothing
                        history.Remove(item.Text);
                        UpdateHistory();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the Open Recent submenu from scratch. The old items are discarded, and each
        /// name becomes a new item wired to OpenHistoryFile, so no stale entries remain. When the
        /// history is empty, the submenu is disabled.
        /// </summary>
        private void UpdateHistory()
        {
            // clear all the dropdown items
            miFileOpenRecent.DropDownItems.Clear();

            List<string> names = history.GetNames();

            if (names.Count > 0)
                miFileOpenRecent.Enabled = true;
            else
                miFileOpenRecent.Enabled = false;

            for (int i = 0; i < names.Count; i++)
                miFileOpenRecent.DropDownItems.Add(names[i]).Click += OpenHistoryFile;
        }

        #endregion

        #region File Menu

        /// <summary>
        /// On success the form is set up the same way as for a recent file, and the chosen path
        /// goes into history. A file that App.Open rejects only produces an error box.
        /// </summary>
        private void miFileOpen_Click(object sender, EventArgs e)
        {
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                bool opened = App.Open(openDialog.FileName);
                UpdateOpen(); // a failed open has closed the old quest too

                if (opened == true)
                {
                    UpdateOpen(); // enable / disable controls
                    
                    treeQuest.Objects = new List<Common.QuestNode>() { App.GetQuest().GetGroup() };

                    treeQuest.ExpandAll();

                    AddToHistory(openDialog.FileName);
                }
                else
                {
                    MessageBox.Show("The selected file is not a valid quest file!", "Unknown File Format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// App.SaveAs receives the dialog path unchanged. Only a successful save adds the path to
        /// history and refreshes the title and the Save controls.
        /// </summary>
        private void miFileSaveAs_Click(object sender, EventArgs e)
        {
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                // qualifying and making sure it exists is left to the save function, so just pass along the path
                if (App.SaveAs(saveDialog.FileName))
                {
                    AddToHistory(saveDialog.FileName);
                    UpdateSaved(); // enable / disable controls
                }
                else
                    SaveError();
            }
        }

        /// <summary>
        /// Adds a task to the open quest with a random ID from App.random. The quest root is then
        /// refreshed and expanded so the new task and its template children appear. The toolbar
        /// button shares this handler.
        /// </summary>
        private void miQuestAddTask_Click(object sender, EventArgs e)
        {
            Common.QuestNode_Task task = App.GetQuest().AddTask(App.random.UInt()); // adds a task with a default template
            treeQuest.RefreshObject(App.GetQuest().GetGroup().GetRoot()); // refreshes description of quest task
            treeQuest.Expand(App.GetQuest().GetGroup().GetRoot()); // expands quest
            treeQuest.Expand(task); // expands task
            SetChanged();
        }

        /// <summary>
        /// After the unsaved-changes prompt, App.New replaces the quest, and the tree is re-rooted
        /// at the new quest's group and fully expanded.
        /// </summary>
        private void miFileNew_Click(object sender, EventArgs e)
        {
            if (PromptUnsaved() == true)
            {
                App.New();

                UpdateOpen();

                treeQuest.Objects = new List<Common.QuestNode>() { App.GetQuest().GetGroup() };

                treeQuest.ExpandAll();
            }
        }

        /// <summary>
        /// Shared by Save and Save As when App reports a failed write.
        /// </summary>
        private void SaveError()
        {
            MessageBox.Show("Unable to save quest file!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// A failed save leaves the title and the Save controls as they were.
        /// </summary>
        private void miFileSave_Click(object sender, EventArgs e)
        {
            if (App.Save() == false)
            {
                SaveError();
                return;
            }

            UpdateSaved();
        }

        /// <summary>
        /// Returns true when the current quest may be discarded: either nothing is unsaved, or the
        /// user pressed OK. Only Cancel on the prompt returns false.
        /// </summary>
        private bool PromptUnsaved()
        {
            if (App.IsSaved() == false && MessageBox.Show("Quest has unsaved changes. Continue?", "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                return false;

            return true;
        }

        /// <summary>
        /// After App.Close, UpdateOpen finds no open quest, so it clears the tree's objects and
        /// disables the editing controls.
        /// </summary>
        private void miFileClose_Click(object sender, EventArgs e)
        {
            if (PromptUnsaved() == true)
            {
                App.Close();

                UpdateOpen();
            }
        }

        /// <summary>
        /// Exit goes through the same unsaved-changes prompt as New and Close.
        /// </summary>
        private void miFileExit_Click(object sender, EventArgs e)
        {
            if (PromptUnsaved() == true)
                Close(); // ends the program like Application.Exit, which under Mono skips FormClosed
        }

        #endregion

        #region Edit Menu

        /// <summary>
        /// Enables each undo and redo pair, a menu item plus a toolbar button, from the undo list's
        /// state. With no quest open, both pairs are disabled whatever the list holds.
        /// </summary>
        private void UpdateUndo()
        {
            if (App.IsOpen())
            {
                if (undoList.CanUndo())
                {
                    miEditUndo.Enabled = true;
                    tbUndo.Enabled = true;
                }
                else
                {
                    miEditUndo.Enabled = false;
                    tbUndo.Enabled = false;
                }

                if (undoList.CanRedo())
                {
                    miEditRedo.Enabled = true;
                    tbRedo.Enabled = true;
                }
                else
                {
                    miEditRedo.Enabled = false;
                    tbRedo.Enabled = false;
                }
            }
            else
            {
                miEditUndo.Enabled = false;
                miEditRedo.Enabled = false;
                
                tbUndo.Enabled = false;
                tbRedo.Enabled = false;
            }
        }

        #endregion

        #region Quest Menu

        /// <summary>
        /// Brings the controls in line with whether a quest is open. The open branch ends with
        /// UpdateSaved so Save reflects the dirty flag. The closed branch clears the tree objects,
        /// which is how Close empties the view. A control enabled here must also appear in the
        /// closed branch, or it stays enabled after Close.
        /// </summary>
        private void UpdateOpen()
        {
            UpdateStatus(); // set the title text to app name OR app name + filename

            if (App.IsOpen())
            {
                treeQuest.Enabled = true; // enable editing controls

                // file menu
                miFileClose.Enabled = true;
                miFileSaveAs.Enabled = true;
                tbSaveAs.Enabled = true;

                // quest menu
                miQuestAddTask.Enabled = true;
                tbAddTask.Enabled = true;

                // tools menu
                miToolsLocalizationManager.Enabled = true;

                boxText.Enabled = true;

                // Headers become clickable while a quest is open. treeQuest_BeforeSorting cancels
                // every sort, so clicking a header never reorders the model.
                treeQuest.HeaderStyle = ColumnHeaderStyle.Clickable;

                miQuestRegenerateIDs.Enabled = true;

                UpdateSaved();
            }
            else
            {
                treeQuest.Objects = null; // deletes object list
                treeQuest.Enabled = false; // disable editing controls

                // file menu
                miFileClose.Enabled = false;
                miFileSaveAs.Enabled = false;
                tbSaveAs.Enabled = false;

                // quest menu
                miQuestAddTask.Enabled = false;
                tbAddTask.Enabled = false;

                // tools menu
                miToolsLocalizationManager.Enabled = false;

                boxText.Enabled = false;

                treeQuest.HeaderStyle = ColumnHeaderStyle.None;

                miQuestRegenerateIDs.Enabled = false;

                UpdateSaved();
            }
        }

        /// <summary>
        /// Save is enabled only while the quest has unsaved changes. The status text is refreshed
        /// first so that a new file name shows after Save As.
        /// </summary>
        private void UpdateSaved()
        {
            UpdateStatus(); // set the title text to app name OR app name + filename

            if (App.IsSaved())
            {
                // file menu
                miFileSave.Enabled = false;
                tbSave.Enabled = false;
            }
            else
            {
                // file menu
                miFileSave.Enabled = true;
                tbSave.Enabled = true;
            }
        }

        /// <summary>
        /// Loads the selected node's text for the current language into boxText. Text nodes and
        /// text containers both supply text; any other node, or no selection, empties and disables
        /// the box. Assigning boxText.Text raises TextChanged, but the write-back there runs only
        /// after a key press in the box.
        /// </summary>
        private void UpdateEditor()
        {
            // Skipped while ApplyText is writing the box's text back, so the box is not reloaded
            // in the middle of an edit.
            if (suspendEditorUpdates == true)
                return;

            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;
            Common.QuestNode_Text textNode = null;
            Common.QuestNodeContainer_Text textContainer = null;

            // select either option
            if (node != null)
            {
                if (node is Common.QuestNode_Text)
                    textNode = (node as Common.QuestNode_Text);
                else if (node is Common.QuestNodeContainer_Text)
                    textContainer = (node as Common.QuestNodeContainer_Text);
            }

            if (textNode != null)
            {
                boxText.Text = textNode.GetText(App.GetLanguage());
                boxText.Enabled = true;
            }
            else if (textContainer != null)
            {
                boxText.Text = textContainer.GetText(App.GetLanguage());
                boxText.Enabled = true;
            }
            else
            {
                boxText.Text = "";
                boxText.Enabled = false;
            }
        }

        /// <summary>
        /// Works out which node commands apply to the selection. Add applies to scriptable
        /// containers and the quest, Delete to scriptable entries and tasks, and Copy ID to the
        /// quest and tasks. Each command's menu item, toolbar button and context item are switched
        /// together.
        /// </summary>
        private void UpdateSelected()
        {
            UpdateEditor();

            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                // subnode
                if (node is Common.QuestNode_ScriptableContainer || node is Common.QuestNode_Quest)
                {
                    miQuestAdd.Enabled = true;
                    tbAdd.Enabled = true;
                    cmiNodeAdd.Enabled = true;
                }
                else
                {
                    miQuestAdd.Enabled = false;
                    tbAdd.Enabled = false;
                    cmiNodeAdd.Enabled = false;
                }

                // scriptable node OR openable node
                if (node is Common.QuestNode_Scriptable || node is Common.QuestNode_Task)
                {
                    miQuestDeleteSelected.Enabled = true;
                    tbDeleteSelected.Enabled = true;
                    cmiNodeDelete.Enabled = true;
                }
                else
                {
                    miQuestDeleteSelected.Enabled = false;
                    tbDeleteSelected.Enabled = false;
                    cmiNodeDelete.Enabled = false;
                }

                // ID copy
                if (node is Common.QuestNode_Quest || node is Common.QuestNode_Task)
                {
                    cmiCopyId.Visible = true;
                    cmiCopyIdSep.Visible = true;
                }
                else
                {
                    cmiCopyId.Visible = false;
                    cmiCopyIdSep.Visible = false;
                }
            }
            else
            {
                miQuestAdd.Enabled = false;
                tbAdd.Enabled = false;

                miQuestDeleteSelected.Enabled = false;
                tbDeleteSelected.Enabled = false;

                cmiCopyId.Visible = false;
                cmiCopyIdSep.Visible = false;
            }
        }

        /// <summary>
        /// The status text has the form file | "quest name" (language). For example, a quest at
        /// C:\q\intro.qst named Intro and edited in English shows intro.qst | "Intro" (enUS). A
        /// quest with no path shows [Unsaved] in place of the file name.
        /// </summary>
        private void UpdateStatus()
        {
            if (App.IsOpen())
                labelStatus.Text = string.Format("{0} | \"{1}\" ({2})",
                    (App.GetQuestPath() != null && App.GetQuestPath() != "" ? Path.GetFileName(App.GetQuestPath()) : "[Unsaved]"),
                    App.GetQuest().GetName(App.GetLanguage()),
                    App.GetLanguage().ToString());
            else
                labelStatus.Text = "No Quest";
        }

        /// <summary>
        /// Refreshing the parent reads the aspects of the node and its siblings again. A node
        /// without a parent forces the whole list to be rebuilt.
        /// </summary>
        private void RefreshNode(Common.QuestNode node)
        {
            Common.QuestNode parent = node.GetParent();
            if (parent != null)
                treeQuest.RefreshObject(parent); // refresh all containers - refreshes children too?
            else
                treeQuest.BuildList();
        }

        /// <summary>
        /// Marks the quest dirty and enables Save; call it after every model change that should be
        /// saved.
        /// </summary>
        private void SetChanged()
        {
            App.SetChanged();
            UpdateSaved();
        }

        #endregion

        /// <summary>
        /// Command availability is worked out again before the tree repaints.
        /// </summary>
        private void treeQuest_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSelected();
            treeQuest.Refresh();
        }
        
        /// <summary>
        /// Add depends on the selection. A quest gets a new task with a random ID, expanded to show
        /// its template. A scriptable container gets a new entry with a random ID. Other node types
        /// do nothing, which matches the disabled Add controls from UpdateSelected.
        /// </summary>
        private void miQuestAdd_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                // spawns a new task
                if (node is Common.QuestNode_Quest)
                {
                    Common.QuestNode_Quest quest = (Common.QuestNode_Quest)node;
                    Common.QuestNode_Task task = quest.AddTask(App.random.UInt());

                    treeQuest.RefreshObject(quest); // refreshes description of quest task
                    treeQuest.Expand(quest); // expands quest
                    treeQuest.Expand(task); // expands task
                    SetChanged();
                }
                // spawns new event object to container type
                else if (node is Common.QuestNode_ScriptableContainer)
                {
                    Common.QuestNode_ScriptableContainer container = (Common.QuestNode_ScriptableContainer)node;
                    container.Add(App.random.UInt());

                    treeQuest.RefreshObject(container);
                    treeQuest.Expand(container);
                    SetChanged();
                }
            }
        }
        
        /// <summary>
        /// Deletes according to node type. A scriptable entry is removed from its parent container.
        /// A task is removed from the quest, after a confirmation when it is not empty. Selecting
        /// the quest clears all its tasks after a confirmation. Answering No returns before the
        /// model changes, and other node types are ignored.
        /// </summary>
        private void DeleteSelected()
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                // entry subnode object
                if (node is Common.QuestNode_Scriptable)
                {
                    // remove from the containing object
                    Common.QuestNode_ScriptableContainer container = node.GetParent() as Common.QuestNode_ScriptableContainer;
                    container.Remove(node as Common.QuestNode_Scriptable);

                    treeQuest.RefreshObject(container);
                    SetChanged();
                }
                // entry object - task
                else if (node is Common.QuestNode_Task)
                {
                    Common.QuestNode_Task task = (Common.QuestNode_Task)node;

                    // confirm delete!
                    if (task.IsEmpty() == false && MessageBox.Show("The selected task is not empty. Are you sure you want to delete it?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        return;

                    App.GetQuest().RemoveTask(task); // remove from quest

                    treeQuest.RefreshObject(App.GetQuest().GetGroup().GetRoot()); // refresh quest
                    SetChanged();
                }
                // clear tasks
                else if (node is Common.QuestNode_Quest)
                {
                    // A quest with no tasks skips the prompt and changes nothing.
                    if (((Common.QuestNode_Quest)node).GetNumNodes() > 0)
                    {
                        // confirmation
                        if (MessageBox.Show("Are you sure you want to delete all tasks in the quest?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                        
                        App.GetQuest().ClearTasks(); // remove all tasks from quest

                        treeQuest.RefreshObject(App.GetQuest().GetGroup().GetRoot()); // refresh quest
                        SetChanged();
                    }
                }
            }
        }
        
        private void miQuestDeleteSelected_Click(object sender, EventArgs e)
        {
            DeleteSelected();
        }

        /// <summary>
        /// Writes boxText into the selected node for the current language, then refreshes the rows
        /// that show that text. A container's own row and its parent row both display it, so both
        /// are refreshed. A plain text node refreshes through its parent, or rebuilds the list when
        /// it has none. The quest is marked changed even when the text is identical.
        /// </summary>
        private void ApplyText()
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                // BeginUpdate and the EndUpdate below bracket all the refreshes, so the tree
                // redraws only once.
                treeQuest.BeginUpdate(); // begin update - otherwise tree collapses from the refresh

                Common.QuestNodeContainer_Text container = node as Common.QuestNodeContainer_Text;
                Common.QuestNode_Text text = node as Common.QuestNode_Text;

                if (text != null)
                {
                    text.SetText(App.GetLanguage(), boxText.Text);

                    Common.QuestNode parent = text.GetParent();
                    if (parent != null)
                        treeQuest.RefreshObject(parent);
                    else
                        treeQuest.BuildList();
                }
                else if (container != null)
                {
                    container.SetText(App.GetLanguage(), boxText.Text);
                    treeQuest.RefreshObject(container);

                    Common.QuestNode parent = container.GetParent();
                    if (parent != null)
                        treeQuest.RefreshObject(parent);
                    else
                        treeQuest.BuildList();
                }

                treeQuest.EndUpdate();

                SetChanged();
            }
        }

        /// <summary>
        /// Setting Handled drops square brackets and double quotes typed into boxText; all other
        /// keys pass through.
        /// </summary>
        private void boxText_KeyPress(object sender, KeyPressEventArgs e)
        {
            // these characters are not used, so if they're in the textbox, it'll throw off the save order
            if (e.KeyChar == '[' || e.KeyChar == ']' || e.KeyChar == '\"')
                e.Handled = true;
        }

        /// <summary>
        /// Only tasks and scriptable entries can be reordered; other nodes keep fixed positions.
        /// </summary>
        private bool CanMove(Common.QuestNode node)
        {
            if (node is Common.QuestNode_Task || node is Common.QuestNode_Scriptable)
                return true;
            
            return false;
        }

        /// <summary>
        /// Moves a movable node one place up within its parent, then refreshes the parent so the
        /// new order shows. For a node CanMove rejects, only the refresh happens.
        /// </summary>
        private void miQuestMoveUp_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;
            if (node != null)
            {
                if (CanMove(node) == true)
                    node.MoveUp();

                treeQuest.RefreshObject(node.GetParent());
                treeQuest.Refresh();
                if (CanMove(node) == true)
                    SetChanged();
            }
        }

        /// <summary>
        /// Works like miQuestMoveUp_Click in the other direction.
        /// </summary>
        private void miQuestMoveDown_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;
            if (node != null)
            {
                if (CanMove(node) == true)
                    node.MoveDown();
                
                treeQuest.RefreshObject(node.GetParent());
                treeQuest.Refresh();
                if (CanMove(node) == true)
                    SetChanged();
            }
        }

        /// <summary>
        /// The blocker item has no CheckOnClick, so this handler flips the check itself and copies
        /// the new state to the task. menuNode_Opening resets the check from the task each time the
        /// menu opens.
        /// </summary>
        private void miQuestBlockerTask_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;
            if (node is Common.QuestNode_Task)
            {
                Common.QuestNode_Task task = (Common.QuestNode_Task)node;

                cmiBlockerTask.Checked = !cmiBlockerTask.Checked;

                task.SetIsBlocker(cmiBlockerTask.Checked);

                App.SetChanged();
                UpdateSaved();
            }
        }

        /// <summary>
        /// Follows the same toggle pattern as the blocker item, storing the state with
        /// SetDontPropagate.
        /// </summary>
        private void miQuestDontPropagate_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;
            if (node is Common.QuestNode_Task)
            {
                Common.QuestNode_Task task = (Common.QuestNode_Task)node;

                cmiDontPropagate.Checked = !cmiDontPropagate.Checked;

                task.SetDontPropagate(cmiDontPropagate.Checked);

                App.SetChanged();
                UpdateSaved();
            }
        }

        /// <summary>
        /// Styles rows by node type: the group is bold dark red, the quest bold, descriptions
        /// italic and tasks bold dark green. Other rows keep the list's default font and colour.
        /// </summary>
        private void treeQuest_FormatRow(object sender, FormatRowEventArgs e)
        {
            Common.QuestNode node = (Common.QuestNode)e.Model;

            if (node is Common.QuestNode_Group)
            {
                e.Item.Font = new Font(this.Font, FontStyle.Bold);
                e.Item.ForeColor = Color.DarkRed;
            }
            else if (node is Common.QuestNode_Quest)
            {
                e.Item.Font = new Font(this.Font, FontStyle.Bold);
            } else if (node is Common.QuestNode_Description)
            {
                e.Item.Font = new Font(this.Font, FontStyle.Italic);
            } else if (node is Common.QuestNode_Task)
            {
                e.Item.Font = new Font(this.Font, FontStyle.Bold);
                e.Item.ForeColor = Color.DarkGreen;
            }
        }
        
        private void miHelpAbout_Click(object sender, EventArgs e)
        {
            FormAbout about = new FormAbout();
            about.ShowDialog();
        }

        private void miToolsLocalizationManager_Click(object sender, EventArgs e)
        {
            FormLocalization localizationManager = new FormLocalization();
            localizationManager.ShowDialog();

            // the tree, the text box and the status line show the chosen language
            treeQuest.BuildList();
            UpdateEditor();
            UpdateStatus();
        }
        
        /// <summary>
        /// Cancelling every sort keeps rows in model order, which is the order that Move Up and
        /// Move Down change.
        /// </summary>
        private void treeQuest_BeforeSorting(object sender, BrightIdeasSoftware.BeforeSortingEventArgs e)
        {
            e.Canceled = true;
        }

        /// <summary>
        /// Chooses the inline editor for a cell. With single-click activation, this runs for a
        /// plain click in Change mode, and after EditSubItem from the context-menu handlers in Edit
        /// or Remove mode. Only scriptable rows can be edited, and the description column never
        /// can. The condition and action branches match each other; the last argument to the
        /// collection editor is true only in Change mode.
        /// </summary>
        private void treeQuest_CellEditStarting(object sender, BrightIdeasSoftware.CellEditEventArgs e)
        {
            Common.QuestNode node = (Common.QuestNode)e.RowObject;

            if ((node is Common.QuestNode_Scriptable) == false)
            {
                e.Cancel = true;
                return;
            }

            if (e.Column == columnDescription)
            {
                e.Cancel = true;
                return;
            }
            else if (e.Column == columnCondition)
            {
                Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;

                if (editMode == Common.EditMode.Change)
                {
                    Common.ScriptableConditionCollection collection = entry.GetConditions();
                    Control control;

                    // In Change mode, a non-empty collection gets the collection editor; otherwise
                    // the single-condition editor is built from GetCondition(0).
                    if (collection.IsEmpty() == false)
                        control = Common.Editor.GetInlineConditionCollectionEditor(
                            App.GetLanguage(), resourcePath, modName, collection, e.CellBounds, e.ListViewItem.BackColor, true);
                    else
                        control = Common.Editor.GetInlineConditionEditor(App.GetLanguage(), resourcePath, modName, collection.GetCondition(0), e.CellBounds, e.ListViewItem.BackColor);
                    
                    // If no control is produced, e.Control is left unchanged.
                    if (control != null)
                    {
                        e.Control = control;
                        return;
                    }
                }
                else if (editMode == Common.EditMode.Remove)
                {
                    e.Control = Common.Editor.GetInlineConditionCollectionEditor(App.GetLanguage(), resourcePath, modName, entry.GetConditions(), e.CellBounds, e.ListViewItem.BackColor, false);
                    return;
                }
                else if (editMode == Common.EditMode.Edit)
                {
                    e.Control = Common.Editor.GetInlineConditionCollectionEditor(App.GetLanguage(), resourcePath, modName, entry.GetConditions(), e.CellBounds, e.ListViewItem.BackColor, false);
                    return;
                }
            }
            else if (e.Column == columnAction)
            {
                Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;

                if (editMode == Common.EditMode.Change)
                {
                    Common.ScriptableActionCollection collection = entry.GetActions();
                    Control control;

                    if (collection.IsEmpty() == false)
                        control = Common.Editor.GetInlineActionCollectionEditor(
                            App.GetLanguage(), resourcePath, modName, collection, e.CellBounds, e.ListViewItem.BackColor, true);
                    else
                        control = Common.Editor.GetInlineActionEditor(App.GetLanguage(), resourcePath, modName, entry.GetActions().GetAction(0), e.CellBounds, e.ListViewItem.BackColor);
                    
                    if (control != null)
                    {
                        e.Control = control;
                        return;
                    }
                }
                else if (editMode == Common.EditMode.Remove)
                {
                    e.Control = Common.Editor.GetInlineActionCollectionEditor(App.GetLanguage(), resourcePath, modName, entry.GetActions(), e.CellBounds, e.ListViewItem.BackColor, false);
                    return;
                }
                else if (editMode == Common.EditMode.Edit)
                {
                    e.Control = Common.Editor.GetInlineActionCollectionEditor(App.GetLanguage(), resourcePath, modName, entry.GetActions(), e.CellBounds, e.ListViewItem.BackColor, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Applies the inline edit. editMode is copied and reset to Change first, so Edit and
        /// Remove apply to this edit only, even when it is cancelled. The editor is treated as a
        /// ComboBox whose Tag carries InlineEditorData.
        /// </summary>
        private void treeQuest_CellEditFinishing(object sender, BrightIdeasSoftware.CellEditEventArgs e)
        {
            Common.EditMode value = editMode;
            editMode = Common.EditMode.Change;

            Common.QuestNode node = (Common.QuestNode)e.RowObject;
            ComboBox control = (ComboBox)e.Control;

            if (value == Common.EditMode.Change)
            {
                // Without editor data there is no starting selection to compare against, so the
                // editor is hidden and the edit cancelled.
                if ((control.Tag is Common.InlineEditorData) == false)
                {
                    e.Control.Hide();
                    e.Cancel = true;
                    return;
                }

                Common.InlineEditorData data = (Common.InlineEditorData)control.Tag;

                if (e.Column == columnCondition)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;

                    // remove old effect
                    if (control.SelectedIndex != data.selectedIndex)
                    {
                        // Nothing happens when the selection equals the index recorded when the
                        // editor opened. Index 0 means no condition: the condition the editor was
                        // opened on, if any, is removed. For example, opening on a condition shown
                        // at index 3 and picking 0 removes it; picking 3 again changes nothing.
                        if (control.SelectedIndex == 0) // none
                        {
                            if (data.obj != null)
                            {
                                entry.GetConditions().Remove((Common.ScriptableCondition)data.obj);
                                SetChanged(); // mark as modified
                            }
                        }
                        else // spawn an editor window
                        {
                            // Any other index names a condition type. The item text is parsed
                            // case-insensitively as a ScriptableCondition.Type, and a fresh
                            // condition of that type is created. Its dialog receives the function
                            // names only for Lua-script conditions. Only a confirmed dialog
                            // changes the model: the condition is added when the editor started
                            // empty and replaces the old one otherwise.
                            Common.ScriptableCondition effect = Common.ScriptableCondition.Create((Common.ScriptableCondition.Type)(Enum.Parse(typeof(Common.ScriptableCondition.Type), (string)control.SelectedItem, true)));

                            if (effect != null && Common.Editor.SpawnConditionEditor(effect, resourcePath, modName, App.GetLanguage(), effect is Common.ScriptableCondition_LuaScript ? functionNames : null) == true)
                            {
                                if (data.obj == null) // add new effect
                                    entry.GetConditions().Add(effect);
                                else // replace
                                    entry.GetConditions().Replace((Common.ScriptableCondition)data.obj, effect);

                                SetChanged(); // mark as modified
                            }
                        }
                    }
                }
                else if (e.Column == columnAction)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;

                    // remove old effect
                    if (control.SelectedIndex != data.selectedIndex)
                    {
                        // Follows the same index rules as the condition branch, applied to the
                        // entry's actions.
                        if (control.SelectedIndex == 0) // none
                        {
                            if (data.obj != null)
                            {
                                entry.GetActions().Remove((Common.ScriptableAction)data.obj);
                                SetChanged(); // mark as modified
                            }
                        }
                        else // spawn an editor window
                        {
                            // Works like the condition case: the item text becomes a
                            // ScriptableAction.Type, and only a confirmed dialog adds or replaces
                            // the action.
                            Common.ScriptableAction effect = Common.ScriptableAction.Create((Common.ScriptableAction.Type)(Enum.Parse(typeof(Common.ScriptableAction.Type), (string)control.SelectedItem, true)));

                            if (effect != null && Common.Editor.SpawnActionEditor(effect, resourcePath, modName, App.GetLanguage(), effect is Common.ScriptableAction_LuaScript ? functionNames : null) == true)
                            {
                                if (data.obj == null) // add new effect
                                    entry.GetActions().Add(effect);
                                else // replace
                                    entry.GetActions().Replace((Common.ScriptableAction)data.obj, effect);

                                SetChanged(); // mark as modified
                            }
                        }
                    }
                }
            }
            else if (value == Common.EditMode.Edit)
            {
                // In Edit mode the editor's Tag holds the whole collection, and the chosen index
                // picks the condition to open in its dialog. A null result skips the dialog, and
                // the quest is marked changed only when the dialog confirms.
                if (e.Column == columnCondition)
                {
                    Common.ScriptableCondition effect = ((Common.ScriptableConditionCollection)((Common.InlineEditorData)control.Tag).obj).GetCondition(control.SelectedIndex);

                    if (effect != null)
                    {
                        // spawn the editor for the selected index
                        if (Common.Editor.SpawnConditionEditor(effect, resourcePath, modName, App.GetLanguage(), effect is Common.ScriptableCondition_LuaScript ? functionNames : null) == true)
                        {
                            SetChanged();
                        }
                    }
                }
                else if (e.Column == columnAction)
                {
                    Common.ScriptableAction effect = ((Common.ScriptableActionCollection)((Common.InlineEditorData)control.Tag).obj).GetAction(control.SelectedIndex);

                    if (effect != null)
                    {
                        // spawn the editor for the selected index
                        if (Common.Editor.SpawnActionEditor(effect, resourcePath, modName, App.GetLanguage(), effect is Common.ScriptableAction_LuaScript ? functionNames : null) == true)
                        {
                            SetChanged();
                        }
                    }
                }
            }
            else if (value == Common.EditMode.Remove)
            {
                // Remove mode deletes the condition at the chosen index from the collection held
                // in Tag; a null lookup leaves the collection untouched.
                if (e.Column == columnCondition)
                {
                    Common.ScriptableConditionCollection collection = (Common.ScriptableConditionCollection)((Common.InlineEditorData)control.Tag).obj;
                    Common.ScriptableCondition effect = collection.GetCondition(control.SelectedIndex);

                    if (effect != null)
                    {
                        collection.Remove(effect);
                        SetChanged();
                    }
                }
                else if (e.Column == columnAction)
                {
                    Common.ScriptableActionCollection collection = (Common.ScriptableActionCollection)((Common.InlineEditorData)control.Tag).obj;
                    Common.ScriptableAction effect = collection.GetAction(control.SelectedIndex);

                    if (effect != null)
                    {
                        collection.Remove(effect);
                        SetChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the context menu that fits the clicked cell before it opens. The description
        /// column gets the node menu, except on description rows. The condition menu goes only to
        /// scriptable rows with conditions, and the action menu only to scriptable rows with
        /// actions. Because those two menus require a non-empty collection, their handlers can
        /// count on at least one item.
        /// </summary>
        private void treeQuest_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            Common.QuestNode node = (Common.QuestNode)e.Model;

            if (node != null)
            {
                if (e.Column == columnDescription)
                {
                    if ((node is Common.QuestNode_Description) == false)
                        treeQuest.ContextMenuStrip = menuNode;
                    else
                        treeQuest.ContextMenuStrip = null;
                }
                else if (e.Column == columnCondition)
                {
                    if (node is Common.QuestNode_Scriptable)
                    {
                        Common.ScriptableConditionCollection collection = ((Common.QuestNode_Scriptable)node).GetConditions();

                        if (collection.IsEmpty() == false)
                            treeQuest.ContextMenuStrip = menuTest;
                        else
                            treeQuest.ContextMenuStrip = null;
                    }
                    else
                        treeQuest.ContextMenuStrip = null;
                }
                else if (e.Column == columnAction)
                {
                    if (node is Common.QuestNode_Scriptable)
                    {
                        Common.ScriptableActionCollection collection = ((Common.QuestNode_Scriptable)node).GetActions();
                        if (collection.IsEmpty() == false)
                            treeQuest.ContextMenuStrip = menuAction;
                        else
                            treeQuest.ContextMenuStrip = null;
                    }
                    else
                        treeQuest.ContextMenuStrip = null;
                }
            }
            else
                treeQuest.ContextMenuStrip = null;
        }

        /// <summary>
        /// Double-click is a shortcut for Add on scriptable containers and the quest. It covers the
        /// same two cases as miQuestAdd_Click, tested in the opposite order.
        /// </summary>
        private void treeQuest_DoubleClick(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                // spawns new event object to container type
                if (node is Common.QuestNode_ScriptableContainer)
                {
                    Common.QuestNode_ScriptableContainer container = (Common.QuestNode_ScriptableContainer)node;
                    container.Add(App.random.UInt());

                    treeQuest.RefreshObject(container);
                    treeQuest.Expand(container);
                    SetChanged();
                }
                // spawns a new task
                else if (node is Common.QuestNode_Quest)
                {
                    Common.QuestNode_Quest quest = (Common.QuestNode_Quest)node;
                    Common.QuestNode_Task task = quest.AddTask(App.random.UInt());

                    treeQuest.RefreshObject(quest); // refreshes description of quest task
                    treeQuest.Expand(quest); // expands quest
                    treeQuest.Expand(task); // expands task
                    SetChanged();
                }
            }
        }

        /// <summary>
        /// Spell checking runs on every text change. The text is written back into the quest only
        /// when a key press in boxText came first, so loading a node's text in UpdateEditor does
        /// not mark the quest changed.
        /// </summary>
        private void boxText_TextChanged(object sender, EventArgs e)
        {
            UpdateSpellChecking();

            if (editorKeyPressed == true)
            {
                suspendEditorUpdates = true;
                ApplyText();
                suspendEditorUpdates = false;

                editorKeyPressed = false;
            }
        }

        /// <summary>
        /// Checks boxText only when the option is on and the language is English; other languages
        /// get no checking.
        /// </summary>
        private void UpdateSpellChecking()
        {
            if (miOptionsCheckSpelling.Checked == false)
                return;

            if (App.GetLanguage() != Common.Language.enUS)
                return;

            spellChecker.Check(boxText);
        }

        /// <summary>
        /// With checking switched off, the box's text is reassigned to itself. With checking
        /// switched on, the current text is checked at once.
        /// </summary>
        private void miOptionsCheckSpelling_CheckedChanged(object sender, EventArgs e)
        {
            if (miOptionsCheckSpelling.Checked == false)
            {
                // store current position
                int pos = boxText.SelectionStart;

                // kind of hacky but this forforces spellcheck to relaunch
                string last = boxText.Text;
                // Reassigning Text replaces the RichTextBox content with unformatted text, which
                // drops any formatting the checker left behind. The TextChanged events this raises
                // skip checking because the option is off. Assigning Text does not keep the caret,
                // hence the restore below.
                editorKeyPressed = false; // the reassignment is not typed input: not written back
                boxText.Text = "";
                boxText.Text = last;

                // set position back
                boxText.SelectionStart = pos;
            }
            else
                UpdateSpellChecking();
        }

        /// <summary>
        /// The dialog starts from the custom dictionary. On OK, only the words it reports as
        /// removed are taken out, and the text is then checked again.
        /// </summary>
        private void miToolsCustomDictionary_Click(object sender, EventArgs e)
        {
            Common.FormDictionary dialog = new Common.FormDictionary(spellChecker.GetCustomDictionary());

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                spellChecker.RemoveFromDictionary(dialog.GetRemovedWords());

                UpdateSpellChecking();
            }
        }

        #region System/Utility Functions

        /// <summary>
        /// The chosen resourcePath is written to the config on close; the script viewer and the
        /// mod list switch to it at once.
        /// </summary>
        private void miToolsSetWorkingDirectory_Click(object sender, EventArgs e)
        {
            dialogResourcePath.SelectedPath = resourcePath;

            if (dialogResourcePath.ShowDialog() == DialogResult.OK)
            {
                resourcePath = dialogResourcePath.SelectedPath;
                UpdateBuildDirectory();
            }
        }

        /// <summary>
        /// Points the script viewer and the mod list at a newly chosen build directory, with the
        /// base game selected.
        /// </summary>
        private void UpdateBuildDirectory()
        {
            scriptViewer = new Common.ScriptViewer(resourcePath, "scripts\\main.lua");

            while (tbMod.Items.Count > 1) // the base-game entry stays
                tbMod.Items.RemoveAt(1);

            DirectoryInfo mods = new DirectoryInfo(Path.Combine(resourcePath, "mods"));
            if (mods.Exists == true)
                foreach (DirectoryInfo mod in mods.GetDirectories())
                    tbMod.Items.Add(mod.Name);

            tbMod.SelectedIndex = 0;
            tbMod_SelectedIndexChanged(tbMod, EventArgs.Empty);
        }

        /// <summary>
        /// Runs after Load. When the config gave no build directory, the builddir value from a
        /// tools.ini under the user's Documents folder is tried, then a folder prompt; cancelling
        /// the prompt leaves the path empty. A quest that is already open when the form appears is
        /// then shown the same way as one opened from the menu.
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            // changing directory is useful for stringtable import/export
            if (resourcePath == "")
            {
                // SpecialFolder.Personal resolves to the user's Documents folder.
                string tools_ini = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/my games/grim dawn/tools.ini";
                if (File.Exists(tools_ini) == true)
                {
                    Utility.IniFile ini = new Utility.IniFile(tools_ini);
                    resourcePath = ini.Read("Login", "builddir");
                }

                if (resourcePath == "")
                {
                    if (dialogResourcePath.ShowDialog() == DialogResult.OK)
                    {
                        resourcePath = dialogResourcePath.SelectedPath;
                    }
                }

                UpdateBuildDirectory();
            }

            // if it's already open by argv
            if (App.IsOpen())
            {
                UpdateOpen(); // enable / disable controls
                    
                treeQuest.Objects = new List<Common.QuestNode>() { App.GetQuest().GetGroup() };

                treeQuest.ExpandAll();

                AddToHistory(App.GetQuestPath());
            }
        }
        
        /// <summary>
        /// Saves everything FormMain_Load restores, under the same sections and keys, plus the
        /// history file and the custom dictionary. The saved mod name is modName, empty for the
        /// base game, and Load matches it against the mods folders on the next start.
        /// </summary>
        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // should probably flush the history before closing...
            history.Write(historyPath);

            Utility.IniFile config = new Utility.IniFile(configPath);

            config.Write("Paths", "Resources", resourcePath);

            // program dimensions
            config.Write("Window", "Width", Width.ToString());
            config.Write("Window", "Height", Height.ToString());

            // column widths
            config.Write("Window", "DescriptionColumnWidth", columnDescription.Width.ToString());
            config.Write("Window", "TestColumnWidth", columnCondition.Width.ToString());
            config.Write("Window", "ActionColumnWidth", columnAction.Width.ToString());
            config.Write("Options", "Mod", modName);

            // width of the source/destination conversation menu
            config.Write("Window", "ConversationTreeHeight", splitContainer1.SplitterDistance.ToString());

            // save spelling
            config.Write("Options", "SpellCheck", miOptionsCheckSpelling.Checked);

            config.Write("Options", "Hints", miViewHints.Checked);

            colorManager.Write(config);

            spellChecker.Write(dictionaryPath);
        }

        #endregion       

        /// <summary>
        /// Shows the whole script file that contains the chosen function, with the caret moved to
        /// the function's location and scrolled into view. An unknown function leaves the box as it
        /// was, and the -1 check skips the state with no selection.
        /// </summary>
        private void comboScriptFunction_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboScriptFunction.SelectedIndex != -1)
            {
                Common.ScriptViewer.FunctionInfo functionInfo = scriptViewer.GetFunctionInfo(modName, (string)comboScriptFunction.SelectedItem);
                if (functionInfo != null)
                {
                    boxScriptFunction.Text = scriptViewer.GetScript(modName, functionInfo.file);
                    boxScriptFunction.SelectionStart = functionInfo.location;
                    boxScriptFunction.ScrollToCaret();
                }
            }
        }

        /// <summary>
        /// Removes every action from the selected scriptable entry, refreshes its row through its
        /// parent and marks the quest changed.
        /// </summary>
        private void cmiActionClear_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                if (node is Common.QuestNode_Scriptable)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;
                    entry.GetActions().Clear();

                    RefreshNode(entry);
                    SetChanged();
                }
            }
        }

        /// <summary>
        /// With exactly one action, its dialog opens directly. With more, editMode is set to Edit
        /// and a cell edit starts on the action column of the selected row. CellEditStarting then
        /// shows the collection picker, and CellEditFinishing opens the chosen action.
        /// </summary>
        private void cmiActionEdit_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                if (node is Common.QuestNode_Scriptable)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;

                    if (entry.GetActions().GetCount() == 1)
                    {
                        Common.ScriptableAction effect = entry.GetActions().GetAction(0);

                        if (Common.Editor.SpawnActionEditor(effect, resourcePath, modName, App.GetLanguage(), effect is Common.ScriptableAction_LuaScript ? functionNames : null) == true)
                        {
                            RefreshNode(entry);
                            SetChanged();
                        }
                    }
                    else
                    {
                        editMode = Common.EditMode.Edit;
                        treeQuest.EditSubItem(treeQuest.GetItem(treeQuest.SelectedIndex), columnAction.Index);
                    }
                }
            }
        }

        /// <summary>
        /// A single action is cleared outright. Several actions switch to Remove mode, so the user
        /// picks which one to delete in the inline editor.
        /// </summary>
        private void cmiActionRemove_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;
                Common.ScriptableActionCollection collection = entry.GetActions();

                if (collection.GetCount() == 1)
                {
                    collection.Clear();

                    RefreshNode(entry);

                    SetChanged();
                }
                else
                {
                    editMode = Common.EditMode.Remove;
                    treeQuest.EditSubItem(treeQuest.GetItem(treeQuest.SelectedIndex), columnAction.Index);
                }
            }
        }

        /// <summary>
        /// Works like cmiActionEdit_Click, for the condition column.
        /// </summary>
        private void cmiTestEdit_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                if (node is Common.QuestNode_Scriptable)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;
                    Common.ScriptableConditionCollection collection = entry.GetConditions();

                    if (collection.GetCount() == 1)
                    {
                        Common.ScriptableCondition effect = collection.GetCondition(0);

                        if (Common.Editor.SpawnConditionEditor(effect, resourcePath, modName, App.GetLanguage(), effect is Common.ScriptableCondition_LuaScript ? functionNames : null) == true)
                        {
                            RefreshNode(entry);
                            SetChanged();
                        }
                    }
                    else
                    {
                        editMode = Common.EditMode.Edit;
                        treeQuest.EditSubItem(treeQuest.GetItem(treeQuest.SelectedIndex), columnCondition.Index);
                    }
                }
            }
        }

        /// <summary>
        /// Works like cmiActionRemove_Click, for the condition column.
        /// </summary>
        private void cmiTestRemove_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                if (node is Common.QuestNode_Scriptable)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;
                    Common.ScriptableConditionCollection collection = entry.GetConditions();

                    if (collection.GetCount() == 1)
                    {
                        collection.Clear();

                        RefreshNode(entry);
                        SetChanged();
                    }
                    else
                    {
                        editMode = Common.EditMode.Remove;
                        treeQuest.EditSubItem(treeQuest.GetItem(treeQuest.SelectedIndex), columnCondition.Index);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every condition from the selected scriptable entry, refreshes its row and marks
        /// the quest changed.
        /// </summary>
        private void cmiTestClearAll_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                if (node is Common.QuestNode_Scriptable)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;
                    entry.GetConditions().Clear();

                    RefreshNode(entry);
                    SetChanged();
                }
            }
        }

        /// <summary>
        /// Sets the entry's conditions to combine with AND. UpdateSelected reloads the text editor
        /// and the command state before the row is refreshed to show the new operator.
        /// </summary>
        private void cmiTestSetOperatorAnd_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                if (node is Common.QuestNode_Scriptable)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;
                    entry.GetConditions().SetOperator(Common.ScriptableConditionOperator.And);

                    UpdateSelected();
                    RefreshNode(entry);
                    SetChanged();
                }
            }
        }

        /// <summary>
        /// Sets the entry's conditions to combine with OR, with the same refresh steps as the AND
        /// handler.
        /// </summary>
        private void cmiTestSetOperatorOr_Click(object sender, EventArgs e)
        {
            Common.QuestNode node = treeQuest.SelectedObject as Common.QuestNode;

            if (node != null)
            {
                if (node is Common.QuestNode_Scriptable)
                {
                    Common.QuestNode_Scriptable entry = (Common.QuestNode_Scriptable)node;
                    entry.GetConditions().SetOperator(Common.ScriptableConditionOperator.Or);

                    UpdateSelected();
                    RefreshNode(entry);
                    SetChanged();
                }
            }
        }
        
        /// <summary>
        /// Registers .qst under the QuestEditor.qst identifier with a description, using icon 1 of
        /// this executable (the path,index form) and this executable to open files. Any exception
        /// is reported as needing administrator rights, and the menu item is then disabled for the
        /// rest of the session.
        /// </summary>
        private void miToolsSetFileAssociation_Click(object sender, EventArgs e)
        {
            try
            {
                Utility.FileAssociation.Associate(".qst", "QuestEditor.qst", "Grim Dawn QST File", Application.ExecutablePath + ",1", Application.ExecutablePath);

                MessageBox.Show("File association set for .QST");
            }
            catch (Exception)
            {
                MessageBox.Show("Setting file associations requires the application to be run as administrator!");

                miToolsSetFileAssociation.Enabled = false;
            }
        }

        /// <summary>
        /// Clipboard commands act only on boxText, and only while it has focus; otherwise they do
        /// nothing.
        /// </summary>
        private void miEditCopy_Click(object sender, EventArgs e)
        {
            if (boxText.Focused == true)
                boxText.Copy();

            UpdateCutCopyPaste();
        }

        private void miEditCut_Click(object sender, EventArgs e)
        {
            editorKeyPressed = true; // the cut text is written back like a typed change
            if (boxText.Focused == true)
                boxText.Cut();
            
            UpdateCutCopyPaste();
        }

        private void miEditPaste_Click(object sender, EventArgs e)
        {
            editorKeyPressed = true; // the pasted text is written back like a typed change
            if (boxText.Focused == true)
                boxText.Paste();
        }

        /// <summary>
        /// Cut, Copy and Paste are enabled only while a quest is open and boxText has focus. The
        /// box's Enter and Leave handlers call this to keep them in step.
        /// </summary>
        private void UpdateCutCopyPaste()
        {
            if (App.IsOpen())
            {
                if (boxText.Focused == true)
                {
                    miEditCut.Enabled = true;
                    miEditCopy.Enabled = true;
                    miEditPaste.Enabled = true;
                }
                else
                {
                    miEditCut.Enabled = false;
                    miEditCopy.Enabled = false;
                    miEditPaste.Enabled = false;
                }
            }
            else
            {
                miEditCut.Enabled = false;
                miEditCopy.Enabled = false;
                miEditPaste.Enabled = false;
            }
        }

        private void boxText_Enter(object sender, EventArgs e)
        {
            BeginInvoke(new MethodInvoker(UpdateCutCopyPaste)); // under Mono the focus moves after Enter
        }

        private void boxText_Leave(object sender, EventArgs e)
        {
            BeginInvoke(new MethodInvoker(UpdateCutCopyPaste)); // under Mono the focus moves after Leave
        }

        /// <summary>
        /// Ctrl+Enter writes the text into the quest at once. Every key, including that one, sets
        /// editorKeyPressed so the next TextChanged is treated as user input.
        /// </summary>
        private void boxText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control == true && e.KeyCode == Keys.Return)
            {
                ApplyText();
                e.Handled = true;
            }

            editorKeyPressed = true;
        }

        /// <summary>
        /// Builds a tooltip for each cell. Description cells explain what the name means and add
        /// the node's ID as eight upper-case hex digits, so a UID of 0x1A2B shows as 00001A2B.
        /// Condition and action cells on objectives and events show the full description of that
        /// collection.
        /// </summary>
        private void treeQuest_CellToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            if (e.Column == columnDescription)
            {
                if (e.Model is Common.QuestNode_Group)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "Group Name";
                    e.Text = "The name of the group under which the quest appears in the log, localized for the currently selected language.";
                }
                else if (e.Model is Common.QuestNode_Quest)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "Quest Name";
                    e.Text = "The name of the quest, localized for the currently selected language.\nQuest ID: " + App.GetQuest().GetUid().ToString("X8");
                }
                else if (e.Model is Common.QuestNode_Task)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "Task Name";
                    e.Text = "The name of the quest task, localized for the currently selected language.\nTask ID: " + ((Common.QuestNode_Task)e.Model).GetUid().ToString("X8");
                }
                else if (e.Model is Common.QuestNode_Objective)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "Objective";
                    e.Text = ((Common.QuestNode_Objective)e.Model).GetText(App.GetLanguage()) + "\nObjective ID: " + ((Common.QuestNode_Objective)e.Model).GetUid().ToString("X8");
                }
                else if (e.Model is Common.QuestNode_Description)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "Task Description";
                    e.Text = "A description of the quest task shown in the quest journal, localized for the currently selected language.";
                }
            }
            else if (e.Column == columnCondition)
            {
                if (e.Model is Common.QuestNode_Objective)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "Conditions";
                    e.Text = ((Common.QuestNode_Objective)e.Model).GetConditions().GetDescription(App.GetLanguage(), resourcePath, modName, true);
                }
                else if (e.Model is Common.QuestNode_Event)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "Conditions";
                    e.Text = ((Common.QuestNode_Event)e.Model).GetConditions().GetDescription(App.GetLanguage(), resourcePath, modName, true);
                }
            }
            else if (e.Column == columnAction)
            {
                if (e.Model is Common.QuestNode_Objective)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "";
                    e.Text = ((Common.QuestNode_Objective)e.Model).GetActions().GetDescription(App.GetLanguage(), resourcePath, modName, true);
                }
                else if (e.Model is Common.QuestNode_Event)
                {
                    e.StandardIcon = ToolTipControl.StandardIcons.Info;
                    e.Title = "";
                    e.Text = ((Common.QuestNode_Event)e.Model).GetActions().GetDescription(App.GetLanguage(), resourcePath, modName, true);
                }
            }
        }

        /// <summary>
        /// The Delete key runs the same deletion as the menu. Marking the key handled keeps the
        /// list from processing it further.
        /// </summary>
        private void treeQuest_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                DeleteSelected();
            }
        }

        private void UpdateHints()
        {
        }

        /// <summary>
        /// Hints has no CheckOnClick, so the handler flips the check before applying it.
        /// </summary>
        private void miViewHints_Click(object sender, EventArgs e)
        {
            miViewHints.Checked = !miViewHints.Checked;

            UpdateHints();
        }

        /// <summary>
        /// Gives the quest a new random UID while tasks keep theirs, then marks the change so it is
        /// saved.
        /// </summary>
        private void miQuestRegenerateIDs_Click(object sender, EventArgs e)
        {
            App.GetQuest().SetUid(App.random.UInt());
            App.SetChanged();
            UpdateSaved();
        }

        /// <summary>
        /// Each flag is tested with a bitwise AND. For example, flags Primary|Repeatable check Main
        /// Quest and Repeatable and leave Secondary unchecked.
        /// </summary>
        private void UpdateQuestFlagControls()
        {
            if ((App.GetQuest().GetFlags() & Common.Quest.Flag.Primary) > 0)
                cmiPrimaryQuest.Checked = true;
            else
                cmiPrimaryQuest.Checked = false;

            if ((App.GetQuest().GetFlags() & Common.Quest.Flag.Secondary) > 0)
                cmiSecondaryQuest.Checked = true;
            else
                cmiSecondaryQuest.Checked = false;

            if ((App.GetQuest().GetFlags() & Common.Quest.Flag.Repeatable) > 0)
                cmiRepeatable.Checked = true;
            else
                cmiRepeatable.Checked = false;
        }

        /// <summary>
        /// Shows only the items that fit the selection each time the node menu opens. The quest
        /// gets Main Quest and Repeatable with their separator, checked from the quest's flags.
        /// Secondary stays hidden in every branch. A task gets Blocker Task and Don't Propagate,
        /// checked from the task.
        /// </summary>
        private void menuNode_Opening(object sender, CancelEventArgs e)
        {
            if (treeQuest.SelectedObject is Common.QuestNode_Quest)
            {
                UpdateQuestFlagControls();

                cmiPrimaryQuest.Visible = true;
                cmiSecondaryQuest.Visible = false;
                cmiRepeatable.Visible = true;
                cmiQuestFlagsSeparator.Visible = true;

                cmiBlockerTask.Visible = false;
                cmiDontPropagate.Visible = false;
            }
            else if (treeQuest.SelectedObject is Common.QuestNode_Task)
            {
                cmiPrimaryQuest.Visible = false;
                cmiSecondaryQuest.Visible = false;
                cmiRepeatable.Visible = false;
                cmiQuestFlagsSeparator.Visible = false;

                cmiBlockerTask.Visible = true;
                cmiDontPropagate.Visible = true;

                Common.QuestNode_Task task = (Common.QuestNode_Task)treeQuest.SelectedObject;

                cmiBlockerTask.Checked = task.GetIsBlocker();
                cmiDontPropagate.Checked = task.GetDontPropagate();
            }
            else
            {
                cmiPrimaryQuest.Visible = false;
                cmiSecondaryQuest.Visible = false;
                cmiRepeatable.Visible = false;
                cmiQuestFlagsSeparator.Visible = false;

                cmiBlockerTask.Visible = false;
                cmiDontPropagate.Visible = false;
            }
        }

        /// <summary>
        /// These flag items have no CheckOnClick, so each handler toggles the check, stores it in
        /// the quest and marks the change.
        /// </summary>
        private void cmiPrimaryQuest_Click(object sender, EventArgs e)
        {
            cmiPrimaryQuest.Checked = !cmiPrimaryQuest.Checked;
            App.GetQuest().SetPrimary(cmiPrimaryQuest.Checked);
            App.SetChanged();
            UpdateSaved();
        }

        private void cmiSecondaryQuest_Click(object sender, EventArgs e)
        {
            cmiSecondaryQuest.Checked = !cmiSecondaryQuest.Checked;
            App.GetQuest().SetSecondary(cmiSecondaryQuest.Checked);
            App.SetChanged();
            UpdateSaved();
        }

        private void cmiRepeatable_Click(object sender, EventArgs e)
        {
            cmiRepeatable.Checked = !cmiRepeatable.Checked;
            App.GetQuest().SetRepeatable(cmiRepeatable.Checked);
            App.SetChanged();
            UpdateSaved();
        }

        /// <summary>
        /// Copies the quest's or task's UID as eight hex digits. The quest case reads
        /// App.GetQuest() rather than the selected row.
        /// </summary>
        private void cmiCopyId_Click(object sender, EventArgs e)
        {
            Common.QuestNode_Quest quest = treeQuest.SelectedObject as Common.QuestNode_Quest;
            Common.QuestNode_Task task = treeQuest.SelectedObject as Common.QuestNode_Task;

            if (quest != null)
                Clipboard.SetText(App.GetQuest().GetUid().ToString("X8"));

            if (task != null)
                Clipboard.SetText(task.GetUid().ToString("X8"));
        }

        /// <summary>
        /// The base-game entry maps to an empty modName, and any other entry to its folder name.
        /// The function list and its combo are rebuilt for that mod. The script text is cleared,
        /// since it may come from the previous mod.
        /// </summary>
        private void tbMod_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tbMod.Text == "Grim Dawn")
                modName = "";
            else
                modName = tbMod.Text;

            List<string> list = scriptViewer.GetFunctionNames(modName);

            functionNames = list.ToArray();

            comboScriptFunction.Items.Clear();
            comboScriptFunction.Items.AddRange(functionNames);

            boxScriptFunction.Clear();
        }
    }
}
