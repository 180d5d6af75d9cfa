using System.Collections;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.LayerManager;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace Tests.LayerManager
{
    // The palette writes by command lines: CommandPiper builds them with CommandStringer and hands
    // them to the active document, or keeps them while the host is busy.
    [Collection("LayerManager")]
    public class CommandPipingTests
    {
        static Document NewDocument()
        {
            CommandPiper.QueueClear();
            CommandPiper.LayerCount = 0;
            CommandPiper.BlockingCommands = 0;
            return Application.DocumentManager.Add("");
        }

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

            piper.VplayerFrozen(true, CommandPiper.VPType.kCUR, new ArrayList { "A" }, ids);
            piper.Send();
            piper.VplayerFrozen(true, CommandPiper.VPType.FrozenVP, new ArrayList { "A" }, ids);
            piper.Send();
            piper.VplayerFrozen(false, CommandPiper.VPType.FrozenAll, new ArrayList { "A" }, ids);
            piper.Send();

            Assert.Equal(new[] {
                "_-VPLAYER\n_Freeze\n=A\n_Current\n\n",
                "_-VPLAYER\n_Freeze\n=A\n_Except\n\n",
                "_-VPLAYER\n_Thaw\n=A\n_All\n\n" }, doc.PendingInput.ToArray());
        }

        [Fact]
        public void ColorsALayerCannotHaveAreNotSent()
        {
            var doc = NewDocument();
            var piper = new CommandPiper(1, false);

            Assert.False(piper.LayerColor(Color.FromColorIndex(ColorMethod.ByLayer, 256), "A"));
            Assert.Equal(ErrorStatus.InvalidInput, piper.Send());
            Assert.True(piper.LayerColor(Color.FromRgb(10, 20, 30), "A"));
            piper.Send();

            Assert.Equal(new[] { "_-LAYER\n_Color\n_Truecolor\n10,20,30\n=A\n\n" }, doc.PendingInput.ToArray());
        }

        [Fact]
        public void CommandsMadeWhileTheHostIsBusyWaitAndThoseOfLayersSinceErasedAreDropped()
        {
            var doc = NewDocument();
            var goneId = AddLayer(doc.Database, "Gone");
            doc.Editor.IsQuiescentForTransparentCommand = false;
            var piper = new CommandPiper(1, false);

            piper.LayerOn(false, "Walls");
            piper.Send();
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
        public void TheStartedCommandTellsWhoSentItAndWhichLayersToRegenerate()
        {
            var doc = NewDocument();
            var wallsId = AddLayer(doc.Database, "Walls");
            Application.SetSystemVariable("REGENMODE", (short)0);
            try
            {
                var piper = new CommandPiper(7, false);
                piper.LayerFrozen(false, new ArrayList { "Walls" }, new ObjectIdCollection(new[] { wallsId }));
                piper.Send();

                Assert.True(CommandPiper.SkipUpdate());
                Assert.False(CommandPiper.CommandWillStart(8));
                var regen = new ObjectIdCollection();
                Assert.Equal(1, CommandPiper.GetRegenLayers(regen));
                Assert.Equal(wallsId, regen[0]);
                CommandPiper.CommandsSentButNotStartedClear();
                Assert.False(CommandPiper.SkipUpdate());
            }
            finally
            {
                Application.SetSystemVariable("REGENMODE", (short)1);
            }
        }
    }
}
