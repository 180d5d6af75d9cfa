using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The proxies of one filter name. Several filters of a tree may share a name, so an
    /// entry holds one proxy or more.
    /// </summary>
    internal class FilterProxyEx : IEnumerable<LayerFilterProxy>
    {
        private List<LayerFilterProxy> proxies_ = new List<LayerFilterProxy>();

        public bool IsSingleFilter
        {
            get { return proxies_.Count == 1; }
        }

        public LayerFilterProxy Proxy
        {
            get { return proxies_.Count > 0 ? proxies_[0] : null; }
        }

        internal int Count
        {
            get { return proxies_.Count; }
        }

        internal void Add(LayerFilterProxy proxy)
        {
            proxies_.Add(proxy);
        }

        internal bool Remove(LayerFilterProxy proxy)
        {
            return proxies_.Remove(proxy);
        }

        internal LayerFilterProxy Find(LayerFilter filter)
        {
            foreach (LayerFilterProxy proxy in proxies_)
            {
                if (proxy.RealFilter == filter)
                    return proxy;
            }
            return null;
        }

        public IEnumerator<LayerFilterProxy> GetEnumerator()
        {
            return proxies_.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return proxies_.GetEnumerator();
        }
    }

    /// <summary>
    /// Maps a filter name to the proxies of the filters of that name.
    /// </summary>
    internal class FilterProxyMap : IEnumerable<KeyValuePair<string, FilterProxyEx>>
    {
        private Dictionary<string, FilterProxyEx> map_ = new Dictionary<string, FilterProxyEx>();

        // throws ArgumentException when the proxy, or a proxy of the same filter, is mapped already
        public void Add(string name, LayerFilterProxy proxy)
        {
            FilterProxyEx entry;
            if (!map_.TryGetValue(name, out entry))
            {
                entry = new FilterProxyEx();
                map_.Add(name, entry);
            }
            else if (entry.Find(proxy.RealFilter) != null)
            {
                throw new ArgumentException("The filter is mapped already.", "proxy");
            }
            entry.Add(proxy);
        }

        public bool ContainsKey(string name)
        {
            return map_.ContainsKey(name);
        }

        public bool Contains(string name, LayerFilter filter)
        {
            FilterProxyEx entry;
            return map_.TryGetValue(name, out entry) && entry.Find(filter) != null;
        }

        // throws KeyNotFoundException when no filter has the name; null when none of them is the filter
        public LayerFilterProxy GetFilterProxy(string name, LayerFilter filter)
        {
            return map_[name].Find(filter);
        }

        public void Remove(string name, LayerFilterProxy proxy)
        {
            FilterProxyEx entry;
            if (!map_.TryGetValue(name, out entry))
                return;
            entry.Remove(proxy);
            if (entry.Count == 0)
                map_.Remove(name);
        }

        public IEnumerator<KeyValuePair<string, FilterProxyEx>> GetEnumerator()
        {
            return map_.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return map_.GetEnumerator();
        }
    }
}
