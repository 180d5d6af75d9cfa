namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// A keyword shown in a command line prompt.
    /// </summary>
    public interface IPromptKeyword
    {
        /// <summary>
        /// Gets the keyword.
        /// </summary>
        string Keyword { get; }

        /// <summary>
        /// Gets the highlighted part of the keyword.
        /// </summary>
        string Highlight { get; }
    }
}
