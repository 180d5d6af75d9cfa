/*
 * An application menu item that, once copied, tells listeners on the source item which new object
 * received its settings.
 */
using System;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class BindableAppMenuItem : ApplicationMenuItem, INotifyObjectCloned
    {
        #region INotifyObjectCloned
        public event EventHandler<ObjectClonedEventArgs> ObjectCloned;
        void OnObjectCloned(object clonedObj)
        {
            if (ObjectCloned != null)
                ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
        }
        #endregion

        /// <summary>
        /// The event fires only after the base copy has finished and only for a BindableAppMenuItem
        /// source; handlers get this copy as the cloned object.
        /// </summary>
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            BindableAppMenuItem ApplicationSource = source as BindableAppMenuItem;
            if (ApplicationSource != null)
            {
                ApplicationSource.OnObjectCloned(this);
            }
        }
    }
}
