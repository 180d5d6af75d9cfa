namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Searches for hints in a given context.
    /// </summary>
    internal interface IHintSearcher
    {
        /// <summary>
        /// Gets the search context.
        /// </summary>
        HintSearchContext Context { get; }

        /// <summary>
        /// Searches for hints.
        /// </summary>
        /// <param name="context">The search context.</param>
        HintSearchResult Search(HintSearchContext context);
    }
}
