namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Defines hint match types.
    /// </summary>
    internal enum HintMatchType
    {
        /// <summary>
        /// No match was found
        /// </summary>
        NoMatch = 0,
        /// <summary>
        /// Common match was found
        /// </summary>
        CommonMatch = 1,
        /// <summary>
        /// 100% match was found
        /// </summary>
        HundredPercentMatch = 2,
        /// <summary>
        /// Prefix match was found
        /// </summary>
        PrefixMatch = 3,
        /// <summary>
        /// MidString match was found
        /// </summary>
        MidStringMatch = 4
    }
}
