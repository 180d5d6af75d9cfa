/*
 * Pairs an object with its clone, so synchronizers can put the binding on Target and keep tracking
 * it.
 */
namespace Autodesk.AutoCAD.Ribbon
{
    using System;

    internal class ObjectClonedEventArgs : EventArgs
    {
        private object mObjFrom;
        private object mObjTo;

        public ObjectClonedEventArgs(object objFrom, object objTo)
        {
            mObjFrom = objFrom;
            mObjTo = objTo;
        }

        public object Source
        {
            get { return mObjFrom; }
        }

        /// <summary>
        /// Handlers skip rebinding and tracking when this is null.
        /// </summary>
        public object Target
        {
            get { return mObjTo; }
        }
    }
}
