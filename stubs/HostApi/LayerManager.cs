// Stand-in for the layer-filter classes that the CAD host declares in Autodesk.AutoCAD.LayerManager: a
// tree of property filters (an expression over layer properties) and group filters (a list of layer ids).
// Plain objects; a filter's expression is read as rows of VAR=="value" joined by AND, the rows joined by OR.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.LayerManager
{
    public partial class LayerFilterDisplayImages
    {
        public int ImageIndex { get; set; }
        public int SelectedImageIndex { get; set; }
        public IntPtr ImageListHandle { get; set; }
    }

    public partial class RelationalExpression
    {
        public RelationalExpression(string variable, string constant)
        {
            Variable = variable;
            Constant = constant;
        }

        public string Variable { get; }
        public string Constant { get; }
    }

    public partial class AndExpression
    {
        readonly RelationalExpression[] expressions_;

        public AndExpression(RelationalExpression[] expressions) { expressions_ = expressions; }

        public RelationalExpression[] GetRelationalExpressions() => expressions_;
    }

    public partial class LayerFilter : IDisposable
    {
        public enum DialogResult
        {
            Ok = 0,
            Cancel = 1,
            UseDefault = 2,
        }

        static readonly Regex relation_ = new Regex("^\\s*([A-Za-z]+)\\s*==\\s*\"([^\"]*)\"\\s*$");

        string filterExpression_ = "";
        AndExpression[] expressionTree_ = new AndExpression[0];

        public LayerFilter()
        {
            NestedFilters = new LayerFilterCollection(this);
            AllowRename = true;
            AllowDelete = true;
            AllowNested = true;
            DisplayImages = new LayerFilterDisplayImages();
        }

        public string Name { get; set; }
        public LayerFilter Parent { get; internal set; }
        public LayerFilterCollection NestedFilters { get; }
        public bool AllowRename { get; set; }
        public bool AllowDelete { get; set; }
        public bool AllowNested { get; set; }
        public bool DynamicallyGenerated { get; set; }
        public bool IsProxy { get; set; }
        public virtual bool IsIdFilter => false;
        public bool IsDisposed { get; private set; }
        public LayerFilterDisplayImages DisplayImages { get; }

        // Throws InvalidInput on text that is not rows of VAR=="value".
        public string FilterExpression
        {
            get { return filterExpression_; }
            set
            {
                expressionTree_ = Parse(value);
                filterExpression_ = value;
            }
        }

        public AndExpression[] GetFilterExpressionTree() => expressionTree_;

        // The host's own editor for the filter; a plain property filter uses the caller's editor.
        public virtual DialogResult ShowEditor() => DialogResult.UseDefault;

        public virtual bool Filter(LayerTableRecord layer)
        {
            if (Parent != null && !Parent.Filter(layer))
                return false;
            if (expressionTree_.Length == 0)
                return true;
            foreach (AndExpression and in expressionTree_)
            {
                bool match = true;
                foreach (RelationalExpression rel in and.GetRelationalExpressions())
                    match &= Matches(layer, rel.Variable.ToUpperInvariant(), rel.Constant);
                if (match)
                    return true;
            }
            return false;
        }

        static AndExpression[] Parse(string expression)
        {
            var rows = new List<AndExpression>();
            if (string.IsNullOrEmpty(expression))
                return rows.ToArray();
            foreach (string row in Regex.Split(expression, "\\s+OR\\s+", RegexOptions.IgnoreCase))
            {
                var relations = new List<RelationalExpression>();
                foreach (string part in Regex.Split(row, "\\s+AND\\s+", RegexOptions.IgnoreCase))
                {
                    Match m = relation_.Match(part);
                    if (!m.Success)
                        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                    relations.Add(new RelationalExpression(m.Groups[1].Value.ToUpperInvariant(), m.Groups[2].Value));
                }
                rows.Add(new AndExpression(relations.ToArray()));
            }
            return rows.ToArray();
        }

        static bool Matches(LayerTableRecord layer, string variable, string constant)
        {
            ObjectId vp = CurrentViewportId(layer.Database);
            LayerViewportProperties vpProps = vp.IsNull ? null : layer.GetViewportOverrides(vp);
            switch (variable)
            {
                case "NAME": return Like(layer.Name, constant);
                case "USED": return Same(layer.IsUsed, constant);
                case "OFF": return Same(layer.IsOff, constant);
                case "FROZEN": return Same(layer.IsFrozen, constant);
                case "LOCKED": return Same(layer.IsLocked, constant);
                case "PLOTTABLE": return Same(layer.IsPlottable, constant);
                case "NEWVPFROZEN": return Same(layer.ViewportVisibilityDefault, constant);
                case "COLOR": return Text(layer.Color) == constant;
                case "LINEWEIGHT": return Text(layer.LineWeight) == constant;
                case "LINETYPE": return Like(LinetypeName(layer.LinetypeObjectId), constant);
                case "PLOTSTYLENAME": return Like(layer.PlotStyleName, constant);
                case "TRANSPARENCY": return Like(Percent(layer.Transparency), constant);
                case "VPOVERRIDES": return Same(!vp.IsNull && layer.HasViewportOverrides(vp), constant);
                case "VPFROZEN": return Same(IsFrozenIn(vp, layer.ObjectId), constant);
                case "VPCOLOR": return vpProps != null && Text(vpProps.Color) == constant;
                case "VPLINEWEIGHT": return vpProps != null && Text(vpProps.LineWeight) == constant;
                case "VPLINETYPE": return vpProps != null && Like(LinetypeName(vpProps.LinetypeObjectId), constant);
                case "VPPLOTSTYLENAME": return vpProps != null && Like(vpProps.PlotStyleName, constant);
                case "VPTRANSPARENCY": return vpProps != null && Like(Percent(vpProps.Transparency), constant);
                default: return false;
            }
        }

        static ObjectId CurrentViewportId(Database db)
        {
            if (db == null || db.TileMode)
                return ObjectId.Null;
            var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.GetDocument(db);
            return doc == null ? ObjectId.Null : doc.Editor.CurrentViewportObjectId;
        }

        static bool IsFrozenIn(ObjectId viewportId, ObjectId layerId)
        {
            var vp = viewportId.IsValid ? viewportId.Object as Viewport : null;
            return vp != null && vp.IsLayerFrozenInViewport(layerId);
        }

        static string LinetypeName(ObjectId id) => id.IsValid ? ((SymbolTableRecord)id.Object).Name : "";

        static string Percent(Autodesk.AutoCAD.Colors.Transparency t) => t.IsByAlpha ? ((255 - t.Alpha) * 100 / 255).ToString() : "0";

        static string Text(object value) => TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);

        static bool Same(bool value, string constant) => string.Equals(value.ToString(), constant, StringComparison.OrdinalIgnoreCase);

        static bool Like(string value, string pattern)
        {
            string regex = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return Regex.IsMatch(value ?? "", regex, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Only sets IsDisposed and releases nothing, so the filter keeps answering every call
        /// afterwards; the host's filter wraps a native object, and disposing it releases that
        /// object.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public partial class LayerGroup : LayerFilter
    {
        public LayerGroup()
        {
            LayerIds = new ObjectIdCollection();
        }

        public ObjectIdCollection LayerIds { get; }

        public override bool IsIdFilter => true;

        public override bool Filter(LayerTableRecord layer) => LayerIds.Contains(layer.ObjectId);
    }

    public partial class LayerFilterCollection : IEnumerable
    {
        readonly LayerFilter owner_;
        readonly List<LayerFilter> filters_ = new List<LayerFilter>();

        internal LayerFilterCollection(LayerFilter owner) { owner_ = owner; }

        public int Count => filters_.Count;

        public LayerFilter this[int index] => filters_[index];

        public int Add(LayerFilter filter)
        {
            filter.Parent = owner_;
            filters_.Add(filter);
            return filters_.Count - 1;
        }

        public void Remove(LayerFilter filter)
        {
            if (filters_.Remove(filter))
                filter.Parent = null;
        }

        public bool Contains(LayerFilter filter) => filters_.Contains(filter);

        public IEnumerator GetEnumerator() => filters_.GetEnumerator();
    }

    public partial class LayerFilterTree
    {
        public LayerFilterTree(LayerFilter root, LayerFilter current)
        {
            Root = root;
            Current = current;
        }

        public LayerFilter Root { get; }
        public LayerFilter Current { get; }

        // The tree a new drawing starts with: "All", holding "All Used Layers".
        internal static LayerFilterTree CreateDefault()
        {
            var root = new LayerFilter { Name = "All", AllowRename = false, AllowDelete = false };
            var used = new LayerFilter { Name = "All Used Layers", AllowRename = false, AllowDelete = false, AllowNested = false, DynamicallyGenerated = true };
            used.FilterExpression = "USED==\"TRUE\"";
            root.NestedFilters.Add(used);
            return new LayerFilterTree(root, root);
        }
    }
}
