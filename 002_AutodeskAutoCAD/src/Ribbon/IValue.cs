namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// for internal use only
    /// </summary>
    internal interface IValue
    {
        /// <summary>
        /// for internal use only
        /// </summary>
        object Value { get; }
          
    }
}
