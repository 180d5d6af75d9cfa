/*
 * Tests how the layer manager keeps in step with the host at start-up and while commands run. The
 * first test stores the profile flag for an open palette, starts the extension and checks that a
 * LAYER command is queued on the document. The other two tests queue a thaw of the Walls layer
 * through a CommandPiper and feed the matching command events to a CommandCatcher built with the
 * same number. They then check NOMUTT, CommandPiper.BlockingCommands, the regeneration requests
 * and the idle update. The LayerManager collection makes xUnit run these classes one at a time,
 * which matters because CommandPiper, LayerUtilities.Requests and the system variables are shared
 * static state.
 */
using System.Collections;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.LayerManager;
using Xunit;

namespace Tests.LayerManager
{
    // The extension's start and the palette's watch on the commands it sends.
    [Collection("LayerManager")]
    public class HostSyncTests
    {
        [Fact]
        public void TheExtensionReopensThePaletteThatWasOpenAtTheLastQuit()
        {
            var doc = Application.DocumentManager.Add("");
            // The flag goes into the current profile before Initialize, because that is what the
            // extension reads to decide whether to reopen the palette.
            using (var profile = Application.UserConfigurationManager.OpenCurrentProfile())
            using (var dialogs = profile.CreateSubsection("Dialogs"))
            using (var section = dialogs.CreateSubsection("LayerManager"))
                section.WriteProperty("ShowModeless", true);
            try
            {
                new MyApplication().Initialize();
                // The queued input is the plain LAYER command with its newline, and nothing else.
                Assert.Equal(new[] { "layer\n" }, doc.PendingInput.ToArray());
            }
            finally
            {
                // The flag is set back to false so later tests that create a MyApplication do not
                // also queue a LAYER command.
                using (var profile = Application.UserConfigurationManager.OpenCurrentProfile())
                using (var dialogs = profile.OpenSubsection("Dialogs"))
                using (var section = dialogs.OpenSubsection("LayerManager"))
                    section.WriteProperty("ShowModeless", false);
            }
        }

        [Fact]
        public void WhileItsOwnLayerCommandRunsThePaletteSilencesItThenRegeneratesTheThawedLayerAndAnXattachBlocksEditing()
        {
            var doc = Application.DocumentManager.Add("");
            // The static queue and blocking count are reset first, so that commands left over from
            // an earlier test do not change what the catcher sees.
            CommandPiper.QueueClear();
            CommandPiper.BlockingCommands = 0;
            // NOMUTT starts at 0 so the test can see the catcher raise it. REGENMODE 0 makes the
            // end of the command produce a RegenLayers request, where the next test with REGENMODE
            // 1 expects an idle update instead.
            Application.SetSystemVariable("NOMUTT", (short)0);
            Application.SetSystemVariable("REGENMODE", (short)0);
            ObjectId wallsId;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                wallsId = ((LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = "Walls" });
                tr.Commit();
            }
            try
            {
                var piper = new CommandPiper(7, false);
                piper.LayerFrozen(false, new ArrayList { "Walls" }, new ObjectIdCollection(new[] { wallsId }));
                piper.Send();
                var catcher = new CommandCatcher(7);
                // Requests is cleared after Send so that the assertion below counts only what the
                // catcher adds.
                LayerUtilities.Requests.Clear();

                catcher.OnCommandWillStart(new CommandEventArgs("-LAYER"));
                // While its own -LAYER runs, the palette sets NOMUTT to 1, and the command's end
                // puts it back to 0.
                Assert.Equal(1, System.Convert.ToInt32(Application.GetSystemVariable("NOMUTT")));
                catcher.OnCommandEnded(new CommandEventArgs("-LAYER"));
                Assert.Equal(0, System.Convert.ToInt32(Application.GetSystemVariable("NOMUTT")));
                // The single thawed layer gives exactly one request, with a count of 1.
                Assert.Equal(new[] { "RegenLayers 1" }, LayerUtilities.Requests.ToArray());

                // XATTACH is not a command the piper sent. While it runs, it raises the blocking
                // count by one, and its end lowers the count again and leaves the catcher set to
                // update on idle.
                catcher.OnCommandWillStart(new CommandEventArgs("XATTACH"));
                Assert.Equal(1, CommandPiper.BlockingCommands);
                catcher.OnCommandEnded(new CommandEventArgs("XATTACH"));
                Assert.Equal(0, CommandPiper.BlockingCommands);
                Assert.True(catcher.IsUpdatingOnIdle);
            }
            finally
            {
                // REGENMODE is put back to 1 even if an assertion fails, because the other tests
                // assume it.
                Application.SetSystemVariable("REGENMODE", (short)1);
            }
        }

        [Fact]
        public void ALayerCommandThatLeavesLayersToRegenerateAsksThePaletteToRefresh()
        {
            var doc = Application.DocumentManager.Add("");
            CommandPiper.QueueClear();
            // With REGENMODE at 1, the same thaw does not go through a regeneration request. The
            // catcher is instead expected to end the command by scheduling an idle refresh.
            Application.SetSystemVariable("REGENMODE", (short)1);
            ObjectId wallsId;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                wallsId = ((LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = "Walls" });
                tr.Commit();
            }
            var piper = new CommandPiper(7, false);
            piper.LayerFrozen(false, new ArrayList { "Walls" }, new ObjectIdCollection(new[] { wallsId }));
            piper.Send();
            var catcher = new CommandCatcher(7);

            catcher.OnCommandWillStart(new CommandEventArgs("-LAYER"));
            catcher.OnCommandEnded(new CommandEventArgs("-LAYER"));
            Assert.True(catcher.IsUpdatingOnIdle);
        }
    }
}
