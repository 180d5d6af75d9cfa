namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// for internal use only
    /// </summary>
    public interface ITabEvaluator
    {
        /// <summary>
        /// for internal use only
        /// </summary>
        System.Collections.Generic.ICollection<string> Evaluate(Rule.TriggerCondition trigger);

        /// <summary>
        /// for internal use only
        /// </summary>
        System.Collections.Generic.IEnumerable<Rule> Rules { get; }

    }
}
