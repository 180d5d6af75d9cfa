using System.Collections.Generic;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Supplies searchable name/value pairs to the command line.
    /// </summary>
    public interface ICmdLineSearcher
    {
        /// <summary>
        /// Gets the key of the searcher.
        /// </summary>
        string GetSearcherKey();

        /// <summary>
        /// Gets the display name of the searcher.
        /// </summary>
        string GetSearcherName();

        /// <summary>
        /// Gets the string used for common matches.
        /// </summary>
        string GetCommonMatchString();

        /// <summary>
        /// Gets the name/value pairs to be searched.
        /// </summary>
        IEnumerable<NameValuePair> GetNameValueCollection();

        /// <summary>
        /// Creates a hint item for the given name and value.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="value">The value of the item.</param>
        IHintItem CreateHintItem(string name, object value);
    }
}
