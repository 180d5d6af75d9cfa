using System;

namespace ManagedBootstrap
{
    partial class ManagedCUIContentEntry
    {
        // Shows the dockable frame of the content, floating where it is; the frame is made the first
        // time.
        public override unsafe void Execute()
        {
            ManagedCUIFrame* frame = ModuleGlobals.CreateCuiFrame(ModuleGlobals.GetCuiFrameFactory(), this);
            if (null != frame)
            {
                ModuleGlobals.ShowCuiFrame((WPFManagedCUIFrame*)frame);
            }
        }

        // At start-up the frame is made so that the host can put it where its saved layout has it.
        public override unsafe void ExecuteAtStartup()
        {
            ModuleGlobals.CreateCuiFrame(ModuleGlobals.GetCuiFrameFactory(), this);
        }
    }
}
