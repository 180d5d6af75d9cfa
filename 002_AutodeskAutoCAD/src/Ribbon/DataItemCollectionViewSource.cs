/*
 * Keeps a WPF collection view in step with a source that raises ItemsChanged. When the Source
 * property is replaced, the handler is detached from the old source and attached to the new one,
 * and every ItemsChanged event refreshes the view.
 */
namespace Autodesk.AutoCAD.Ribbon
{
    using System.Windows.Data;
    using Autodesk.AutoCAD.Windows.Data;

    internal class DataItemCollectionViewSource : System.Windows.Data.CollectionViewSource
    {
        protected override void OnSourceChanged(object oldSource, object newSource)
        {
            // Any non-null source must implement INotifyCollectionItemsChanged, or the cast throws
            // InvalidCastException. Detaching from the old source stops it from refreshing a view
            // it no longer feeds.
            if (oldSource != null)
                SubscribeSourceEvents((INotifyCollectionItemsChanged)oldSource, true);
            if (newSource != null)
                SubscribeSourceEvents((INotifyCollectionItemsChanged)newSource, false);
            base.OnSourceChanged(oldSource, newSource);
        }

        private void OnItemsChanged(object sender, NotifyCollectionItemsChangedEventArgs e)
        {
            this.View.Refresh();
        }

        private void SubscribeSourceEvents(INotifyCollectionItemsChanged source, bool remove)
        {
            if (remove)
                source.ItemsChanged -= (NotifyCollectionItemsChangedEventHandler)this.OnItemsChanged;
            else
                source.ItemsChanged += (NotifyCollectionItemsChangedEventHandler)this.OnItemsChanged;
        }
    }
}
