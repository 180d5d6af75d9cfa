// Stand-in for the CAD host's graphics configuration (Autodesk.AutoCAD.GraphicsSystem), as the
// hardware-acceleration dialogs of 002 (AcWindows) read and write it. Plain: the features a test marks
// available, recommended or enabled, and the saves, are kept in static sets shared by every instance.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public enum HardwareFeature
    {
        HardwareAcceleration,
        Cull,
        RecommendedAboveBaseline,
        RecommendedDefault,
        Max,
    }

    public partial class Configuration
    {
        internal static readonly HashSet<HardwareFeature> Enabled = new HashSet<HardwareFeature>();
        internal static readonly HashSet<HardwareFeature> Available = new HashSet<HardwareFeature>();
        internal static readonly HashSet<HardwareFeature> Recommended = new HashSet<HardwareFeature>();
        internal static int Saves;

        public bool IsFeatureEnabled(HardwareFeature feature) => Enabled.Contains(feature);
        public bool IsFeatureAvailable(HardwareFeature feature) => Available.Contains(feature);
        public bool IsFeatureRecommended(HardwareFeature feature) => Recommended.Contains(feature);

        public void SetFeatureEnabled(HardwareFeature feature, bool enabled)
        {
            if (enabled)
                Enabled.Add(feature);
            else
                Enabled.Remove(feature);
        }

        public void SaveSettings()
        {
            Saves++;
        }
    }
}
