namespace Autodesk.AutoCAD.LayerManager
{
    using System;
    using System.Collections;

    internal class CommandInfo
    {
        public CommandInfo(
            string command,
            int id,
            bool update,
            bool bInRibbon,
            Autodesk.AutoCAD.DatabaseServices.ObjectId layerId,
            ArrayList regenLayerIds,
            int regenFlags
        )
        { }

        public static event EventHandler CommandsUnsentCleared;

        public static void QueueSend()
        {
            if (CommandsUnsentCleared != null)
            {
                CommandsUnsentCleared(null, null);
            }
        }
    }
}
