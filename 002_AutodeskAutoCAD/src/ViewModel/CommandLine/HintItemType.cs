namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Determines the type of the hint item.
    /// </summary>
    internal enum HintItemType
    {
        /// <summary>
        /// Strings from the AcadAnno.dat file
        /// </summary>
        AutoComplete,
        /// <summary>
        /// Typos from the acad.typ file
        /// </summary>
        AutoCorrect,
        /// <summary>
        /// Commands, System variables, and File system paths
        /// </summary>
        InternalCommands,
        /// <summary>
        /// Block names
        /// </summary>
        Block,
        /// <summary>
        /// Layer names
        /// </summary>
        Layer,
        /// <summary>
        /// VisualStyle names
        /// </summary>
        VisualStyle,
        /// <summary>
        /// DimStyle names
        /// </summary>
        DimStyle,
        /// <summary>
        /// Hatch names
        /// </summary>
        Hatch,
        /// <summary>
        /// TextStyle names
        /// </summary>
        TextStyle,
        /// <summary>
        /// Extended DB items added by Applications
        /// </summary>
        Extended
    };
}
