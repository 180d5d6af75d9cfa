/*
 * Bundles a layout name with a quick-switch flag so that a layout activation request travels as
 * one object.
 */
namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    internal class LayoutActivationArgs
    {
        public string LayoutName { get; set; }
        public bool QuickSwitch { get; set; }

        public LayoutActivationArgs(string layoutName, bool quickSwitch)
        {
            LayoutName = layoutName;
            QuickSwitch = quickSwitch;
        }
    }
}
