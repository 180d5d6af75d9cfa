using System;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Thrown by a record when a value cannot be given to a property. The grid catches it,
    /// keeps the proposed value and hands the exception to LayerViewManager.ReportError,
    /// which tells the user when ReportOnUI is set.
    /// </summary>
    internal class InvalidPropertyValueException : Exception
    {
        private object proposedValue_;
        private bool reportOnUI_;

        public InvalidPropertyValueException(string message, object proposedValue, bool reportOnUI)
            : base(message)
        {
            proposedValue_ = proposedValue;
            reportOnUI_ = reportOnUI;
        }

        public object ProposedValue
        {
            get { return proposedValue_; }
        }

        public bool ReportOnUI
        {
            get { return reportOnUI_; }
        }
    }

    /// <summary>
    /// The user chose not to turn the current layer off; nothing is reported.
    /// </summary>
    internal class CurrentLayerOffAbortedException : InvalidPropertyValueException
    {
        public CurrentLayerOffAbortedException(object proposedValue)
            : base("The current layer stays on.", proposedValue, false)
        {
        }
    }

    /// <summary>
    /// The current layer cannot be frozen; the user is told.
    /// </summary>
    internal class CurrentLayerFreezeException : InvalidPropertyValueException
    {
        public CurrentLayerFreezeException(string message, object proposedValue)
            : base(message, proposedValue, true)
        {
        }
    }
}
