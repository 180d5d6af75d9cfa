/*
 * Decides whether two layer filters are defined alike by comparing their names and expressions
 * with case, their kind and a group's layer set, then recursing pairwise through their nested
 * filters.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Tells whether two layer filters have the same definition: the same name, kind and
    /// expression, the same layers for a group, and nested filters of the same definitions
    /// in the same order.
    /// </summary>
    internal static class LayerFilterCompareTool
    {
        public static bool CompareTo(LayerFilter a, LayerFilter b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;

            // A case-sensitive comparison: "Walls" and "walls" differ.
            if (string.Compare(a.Name, b.Name, false) != 0)
                return false;
            if (string.Compare(a.FilterExpression, b.FilterExpression, false) != 0)
                return false;

            LayerGroup ga = a as LayerGroup;
            LayerGroup gb = b as LayerGroup;
            // A group never matches a filter that is not a group, even with equal names and
            // expressions.
            if ((ga == null) != (gb == null))
                return false;
            if (ga != null && !SameIds(ga.LayerIds, gb.LayerIds))
                return false;

            // Nested filters are copied into lists so their counts can be compared and they can be
            // paired by position; the same children in another order do not match.
            List<LayerFilter> na = new List<LayerFilter>();
            List<LayerFilter> nb = new List<LayerFilter>();
            foreach (LayerFilter f in a.NestedFilters)
                na.Add(f);
            foreach (LayerFilter f in b.NestedFilters)
                nb.Add(f);
            if (na.Count != nb.Count)
                return false;
            for (int i = 0; i < na.Count; i++)
            {
                if (!CompareTo(na[i], nb[i]))
                    return false;
            }
            return true;
        }

        static bool SameIds(ObjectIdCollection a, ObjectIdCollection b)
        {
            // Two null collections match, but one null and one present collection do not.
            if (a == null || b == null)
                return a == b;
            if (a.Count != b.Count)
                return false;
            // Ids are matched regardless of order, counting repeats: each id of b removes one
            // equal id from a copy of a. For example, A,B,B matches B,A,B, but A,B,B against A,A,B
            // fails at the second A.
            List<ObjectId> ids = new List<ObjectId>();
            foreach (ObjectId id in a)
                ids.Add(id);
            foreach (ObjectId id in b)
            {
                if (!ids.Remove(id))
                    return false;
            }
            return true;
        }
    }
}
