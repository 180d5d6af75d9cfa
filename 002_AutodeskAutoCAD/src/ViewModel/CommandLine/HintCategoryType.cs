using System;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Type of category
    /// </summary>
    public enum HintCategoryType
    {
        /// <summary>
        /// Command
        /// </summary>
        Command = 0,
        /// <summary>
        /// SysVar
        /// </summary>
        SysVar,
        /// <summary>
        /// Dwg content
        /// </summary>
        DwgContent,
        /// <summary>
        /// Sub command
        /// </summary>
        SubCommand
    }
}
