/*
 * Tests CommandPiper, which turns palette edits into command-line scripts. Send delivers them to
 * the document's PendingInput, where each test reads the exact strings back; when the editor is
 * not quiescent, Send keeps them in a static queue for QueueSend to deliver later. The queue,
 * LayerCount and BlockingCommands are static and shared, so NewDocument resets them before each
 * test, and the collection attribute keeps these tests from running alongside other LayerManager
 * tests. In every script, names are joined by commas and global command names carry a leading "_".
 */
using System.Collections;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.LayerManager;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows.Data;
using Xunit;

namespace Tests.LayerManager
{
    // The palette writes by command lines: CommandPiper builds them with CommandStringer and hands
    // them to the active document, or keeps them while the host is busy.
    [Collection("LayerManager")]
    public class CommandPipingTests
    {
        /// <summary>
        /// Without this reset, queued lines and counters from an earlier test would carry over; the
        /// new document is where the later sends land, as the PendingInput checks show.
        /// </summary>
        static Document NewDocument()
        {
            CommandPiper.QueueClear();
            CommandPiper.LayerCount = 0;
            CommandPiper.BlockingCommands = 0;
            return Application.DocumentManager.Add("");
        }

        /// <summary>
        /// The layer is committed so that it has a real ObjectId that a test can later erase.
        /// </summary>
        static ObjectId AddLayer(Database db, string name)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                var id = table.Add(new LayerTableRecord { Name = name });
                tr.Commit();
                return id;
            }
        }

        [Fact]
        public void ALockOfTwoLayersIsSentAsOneLayerCommandLine()
        {
            var doc = NewDocument();
            var piper = new CommandPiper(1, false);

            // Two names go into one script with one Lock option, and LayerCount becomes 2, one per
            // name.
            piper.LayerLocked(true, new ArrayList { "Walls", "Doors" });

            Assert.Equal(ErrorStatus.OK, piper.Send());
            Assert.Equal(new[] { "_-LAYER\n_Lock\n=Walls,Doors\n\n" }, doc.PendingInput.ToArray());
            Assert.Equal(2, CommandPiper.LayerCount);
        }

        [Fact]
        public void EachViewportChoiceNamesItsViewports()
        {
            var doc = NewDocument();
            var piper = new CommandPiper(1, false);
            var ids = new ObjectIdCollection();

            // kCUR ends the script with _Current, FrozenVP with _Except and FrozenAll with _All;
            // false turns _Freeze into _Thaw.
            piper.VplayerFrozen(true, CommandPiper.VPType.kCUR, new ArrayList { "A" }, ids);
            piper.Send();
            piper.VplayerFrozen(true, CommandPiper.VPType.FrozenVP, new ArrayList { "A" }, ids);
            piper.Send();
            piper.VplayerFrozen(false, CommandPiper.VPType.FrozenAll, new ArrayList { "A" }, ids);
            piper.Send();

            Assert.Equal(new[] {
                "_VPLAYER\n_Freeze\n=A\n_Current\n\n",
                "_VPLAYER\n_Freeze\n=A\n_Except\n\n",
                "_VPLAYER\n_Thaw\n=A\n_All\n\n" }, doc.PendingInput.ToArray());
        }

        [Fact]
        public void ColorsALayerCannotHaveAreNotSent()
        {
            var doc = NewDocument();
            var piper = new CommandPiper(1, false);

            // A ByLayer color at index 256 is refused: LayerColor returns false, nothing is
            // staged, and Send reports InvalidInput.
            Assert.False(piper.LayerColor(Color.FromColorIndex(ColorMethod.ByLayer, 256), "A"));
            Assert.Equal(ErrorStatus.InvalidInput, piper.Send());
            // An RGB color is sent through the Truecolor option as "10,20,30".
            Assert.True(piper.LayerColor(Color.FromRgb(10, 20, 30), "A"));
            piper.Send();

            Assert.Equal(new[] { "_-LAYER\n_Color\n_Truecolor\n10,20,30\n=A\n\n" }, doc.PendingInput.ToArray());
        }

        [Fact]
        public void CommandsMadeWhileTheHostIsBusyWaitAndThoseOfLayersSinceErasedAreDropped()
        {
            var doc = NewDocument();
            var goneId = AddLayer(doc.Database, "Gone");
            // While the editor is not quiescent, Send queues its script instead of writing
            // PendingInput: two sends give QueueCount 2 and no input.
            doc.Editor.IsQuiescentForTransparentCommand = false;
            var piper = new CommandPiper(1, false);

            piper.LayerOn(false, "Walls");
            piper.Send();
            // The layer's id goes with the queued line, so QueueSend can check it later; once the
            // layer is erased, that line is dropped and only the Walls line is sent.
            piper.LayerFrozen(true, "Gone", goneId);
            piper.Send();

            Assert.Empty(doc.PendingInput);
            Assert.Equal(2, CommandPiper.QueueCount);

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                tr.GetObject(goneId, OpenMode.ForWrite).Erase(true);
                tr.Commit();
            }
            doc.Editor.IsQuiescentForTransparentCommand = true;
            CommandPiper.QueueSend();

            Assert.Equal(new[] { "_-LAYER\n_Off\n=Walls\n\n" }, doc.PendingInput.ToArray());
            Assert.Equal(0, CommandPiper.QueueCount);
        }

        [Fact]
        public void TheViewportCommandItSentIsRecognisedAsItsOwnWhenTheHostStartsIt()
        {
            var doc = NewDocument();
            // NOMUTT starts at 0 so the test can see the catcher change it.
            Application.SetSystemVariable("NOMUTT", (short)0);
            // The piper is built with 7 and the catcher below with 7 too; the test shows the
            // catcher treating the sent command as its own.
            var piper = new CommandPiper(7, false);
            piper.VplayerFrozen(true, CommandPiper.VPType.kCUR, new ArrayList { "Walls" }, new ObjectIdCollection());
            piper.Send();
            var catcher = new CommandCatcher(7);

            // the host's global name: the line's first word without the "_" that marks it English
            var e = new CommandEventArgs(doc.PendingInput.Peek().Split('\n')[0].TrimStart('_'));
            catcher.OnCommandWillStart(e);
            // Convert.ToInt32 compares the value whatever boxed integer type GetSystemVariable
            // returns.
            Assert.Equal(1, System.Convert.ToInt32(Application.GetSystemVariable("NOMUTT")));
            catcher.OnCommandEnded(e);
            // Once the caught command has ended, SkipUpdate reports false.
            Assert.False(CommandPiper.SkipUpdate());
        }

        [Fact]
        public void MergeSendsTheMergeableSelectedLayersByNameAndLeavesTheTargetToTheCommandsPrompt()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var merge = new MergeLayer(1, false, true);

            foreach (var name in new[] { "0", "Doors" })
                merge.Collect(new LayerRecordImmediate(new DataItem(mgr.FindLayer(name).RealLayer), mgr), true);
            merge.Send();

            Assert.Equal(new[] { "_-LAYMRG\n_Name\n=Doors\n\n" }, Application.DocumentManager.GetDocument(db).PendingInput.ToArray());
        }

        /// <summary>
        /// Each builder stages one change and is sent straight away; PendingInput then holds one
        /// string per send, in order. One send can chain two scripts in a single string, as the
        /// Layer2 template line shows.
        /// </summary>
        static string[] Lines(Document doc, CommandPiper piper, params System.Action[] builders)
        {
            foreach (var build in builders)
            {
                build();
                piper.Send();
            }
            return doc.PendingInput.ToArray();
        }

        [Fact]
        public void EachPropertyOfAPaletteRowIsSentAsItsOwnLayerOption()
        {
            var doc = NewDocument();
            var piper = new CommandPiper(1, false);
            var names = new ArrayList { "A", "B" };

            // LineWeight035 becomes "0.35". The first Description call, with false, adds a
            // trailing _Yes; the second, with true and a single name, does not.
            Assert.Equal(new[] {
                "_-LAYER\n_Ltype\nDASHED\n=A,B\n\n",
                "_-LAYER\n_LWeight\n0.35\n=A,B\n\n",
                "_-LAYER\n_TRansparency\n50\n=A,B\n\n",
                "_-LAYER\n_PStyle\nThin\n=A,B\n\n",
                "_-LAYER\n_Plot\n_No\n=A,B\n\n",
                "_-LAYER\n_Description\nouter walls\n=A,B\n_Yes\n\n",
                "_-LAYER\n_Description\nouter walls\n=A\n\n",
                "_VPLAYER\n_Vpvisdflt\n=A,B\n_Frozen\n\n",
                "_-LAYER\n_Rename\n=A\n=C\n\n" },
                Lines(doc, piper,
                    () => piper.LayerLinetype("DASHED", names),
                    () => piper.LayerLineWeight(LineWeight.LineWeight035, names),
                    () => piper.LayerTransparency("50", names),
                    () => piper.LayerPlotStyle("Thin", names),
                    () => piper.LayerPlot(false, names),
                    () => piper.LayerDescription("outer walls", false, names),
                    () => piper.LayerDescription("outer walls", true, "A"),
                    () => piper.VplayerViewportVisibilityDefault(true, false, names),
                    () => piper.LayerRename("C", "A")));
        }

        [Fact]
        public void NewCurrentDeletedAndReconciledLayersAreSentAsLayerCommandLines()
        {
            var doc = NewDocument();
            var piper = new CommandPiper(1, false);

            Assert.Equal(new[] {
                "_-LAYER\n_Template\n=A\n=Layer1\n_Used\n=Layer1\n\n",
                "_-LAYER\n_Template\n=A\n=Layer2\n\n_VPLAYER\n_Freeze\n=Layer2\n_All\n\n",
                "_-LAYER\n_Set\n=B\n\n",
                "_-LAYER\n_Off\n=B\n_Yes\n\n",
                "_-LAYER\n_Delete\n=A,C\n\n",
                "_-LAYER\n_REconcile\n=A\n\n" },
                Lines(doc, piper,
                    () => piper.LayerTemplate("A", "Layer1", true, false),
                    () => piper.LayerTemplate("A", "Layer2", false, true),
                    () => piper.LayerCurrent("B"),
                    () => piper.LayerOffCurrent("B"),
                    () => piper.LayerDelete(new ArrayList { "A", "C" }),
                    () => piper.LayerReconcile(new ArrayList { "A" })));
        }

        [Fact]
        public void ViewportOverridesAreSentForTheCurrentViewportOrForAll()
        {
            var doc = NewDocument();
            var piper = new CommandPiper(1, false);
            var names = new ArrayList { "A" };

            // The bool argument picks the viewports: false gives _Current and true gives _All;
            // LineWeight050 is sent as "0.5" and ACI 5 as "5".
            Assert.Equal(new[] {
                "_VPLAYER\n_Color\n5\n=A\n_Current\n\n",
                "_VPLAYER\n_Ltype\nDASHED\n=A\n_Current\n\n",
                "_VPLAYER\n_LWeight\n0.5\n=A\n_All\n\n",
                "_VPLAYER\n_TRansparency\n20\n=A\n_Current\n\n",
                "_VPLAYER\n_PStyle\nThin\n=A\n_Current\n\n",
                "_VPLAYER\n_Remove\n_Color\n=A\n_Current\n\n",
                "_VPLAYER\n_Reset\n=A\n_All\n\n" },
                Lines(doc, piper,
                    () => piper.VplayerColor(Color.FromColorIndex(ColorMethod.ByAci, 5), false, names),
                    () => piper.VplayerLinetype("DASHED", false, names),
                    () => piper.VplayerLineWeight(LineWeight.LineWeight050, true, names),
                    () => piper.VplayerTransparency("20", false, names),
                    () => piper.VplayerPlotStyle("Thin", false, names),
                    () => piper.VplayerRemoveOverrides("Color", false, names),
                    () => piper.VplayerReset(true, "A", ObjectId.Null)));
        }

        [Fact]
        public void FilterEditsAreSentAsTheLayerCommandsFilterOption()
        {
            var doc = NewDocument();
            var piper = new CommandPiper(1, false);
            var names = new ArrayList { "A", "B" };

            // Filter scripts end with two empty lines after the last answer, one more than the
            // other layer scripts here.
            Assert.Equal(new[] {
                "_-LAYER\n_Filter\n_New\n_Group\n=All\n=G\n\n\n",
                "_-LAYER\n_Filter\n_Edit\n=G\n_Add\n=A,B\n\n\n",
                "_-LAYER\n_Filter\n_Edit\n=G\n_Remove\n=A,B\n\n\n",
                "_-LAYER\n_Filter\n_Edit\n=All\n=G\n_Replace\n=A,B\n\n\n",
                "_-LAYER\n_Filter\n_Rename\n=G\n=H\n\n\n",
                "_-LAYER\n_Filter\n_Set\n=H\n\n\n",
                "_-LAYER\n_Filter\n_Edit\n=F\nNAME==\"W*\"\n\n\n",
                "_-LAYER\n_Filter\n_Convert\n=F\n\n\n",
                "_-LAYER\n_Filter\n_Delete\n=H\n\n\n" },
                Lines(doc, piper,
                    () => piper.LayerFilterNewGroup("G", "All"),
                    () => piper.LayerFilterEditGroup(true, "G", names),
                    () => piper.LayerFilterEditGroup(false, "G", names),
                    () => piper.LayerFilterEditGroupReplace("G", "All", names),
                    () => piper.LayerFilterRename("H", "G"),
                    () => piper.LayerFilterSet("H"),
                    () => piper.LayerFilterEditPropertyDef("F", "NAME==\"W*\""),
                    () => piper.LayerFilterEditPropertyConvert("F"),
                    () => piper.LayerFilterDelete(new ArrayList { "H" })));
        }
    }
}
