namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// The level numbers of the ShowMotion popup, as ShowMotionDataManager fills them:
    /// level 0 lists the sequences, level 1 the shots of a sequence.
    /// </summary>
    internal abstract partial class QuickViewControl
    {
        public static class Level
        {
            public const int SEQUENCE = 0;
            public const int SHOT = 1;
        }
    }
}
