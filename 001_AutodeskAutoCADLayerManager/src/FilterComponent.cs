/*
 * Turns a layer filter between three forms: an AndExpression of VARIABLE==constant terms, the
 * CachedRecord properties, and a filter expression string again. The constructor maps each known
 * variable to a property; colours and lineweights are converted where possible and kept as raw
 * strings otherwise. Expression writes back every property that IsSet accepts, joined by AND, so
 * the two directions mirror each other. A value that is null, DBNull, or a string made only of
 * asterisks counts as unset. Clone copies all the properties, Description included.
 */
using System;
using System.Text;
using System.ComponentModel;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.LayerManager
{
    class FilterComponent : CachedRecord, ICloneable
    {
        public FilterComponent(LayerViewManager mgr) : base(mgr) { }

        public FilterComponent(AndExpression and, LayerViewManager mgr) : base(mgr)
        {
            foreach (RelationalExpression expr in and.GetRelationalExpressions())
            {
                String constant = expr.Constant;
                String variable = expr.Variable;

                switch (variable)
                {
                    // bool.Parse accepts only true or false in any case and throws otherwise;
                    // nothing in this constructor catches it.
                    case "USED": IsUsed = (bool.Parse(constant) ? 1 : 0); break;
                    case "NAME": Name = constant; break;
                    // The expression stores OFF, so its value is inverted into IsOn; Expression
                    // inverts it back.
                    case "OFF": IsOn = !bool.Parse(constant); break;
                    case "FROZEN": IsFrozen = bool.Parse(constant); break;
                    case "LOCKED": IsLocked = bool.Parse(constant); break;
                    case "COLOR":
                        try {
                            // When the converter fails, the raw text is stored, so Color can hold
                            // either a Color or a string.
                            Color = TypeDescriptor.GetConverter(typeof(Color)).ConvertFromInvariantString(constant);
                        }
                        catch (Exception) {
                            Color = constant;
                        }
                        break;
                    case "LINETYPE": LinetypeName = constant; break;
                    case "LINEWEIGHT":
                        try {
                            LineWeight = TypeDescriptor.GetConverter(typeof(LineWeight)).ConvertFromInvariantString(constant);
                        }
                        catch (Exception) {
                            LineWeight = constant;
                        }
                        break;
                    case "TRANSPARENCY": Transparency = constant; break;
                    case "PLOTSTYLENAME": PlotStyleName = constant; break;
                    case "PLOTTABLE": IsPlottable = bool.Parse(constant); break;                 
                    case "VPFROZEN": ViewportVisibilityCurrent = bool.Parse(constant); break;
                    case "NEWVPFROZEN": ViewportVisibilityDefault = bool.Parse(constant); break;
                    case "VPCOLOR":
                        try {
                            ViewportColor = TypeDescriptor.GetConverter(typeof(Color)).ConvertFromInvariantString(constant);
                        }
                        catch (Exception) {
                            ViewportColor = constant;
                        }
                        break;
                    case "VPLINETYPE": ViewportLinetypeName = constant; break;
                    case "VPLINEWEIGHT":
                        try {
                            ViewportLineWeight = TypeDescriptor.GetConverter(typeof(LineWeight)).ConvertFromInvariantString(constant);
                        }
                        catch (Exception) {
                            ViewportLineWeight = constant;
                        }
                        break;
                    case "VPTRANSPARENCY": ViewportTransparency = constant; break;
                    case "VPPLOTSTYLENAME": ViewportPlotStyleName = constant; break;
                    case "VPOVERRIDES":
                        // VPOVERRIDES true turns a used state of 1 into 3 and anything else into
                        // 4; if VPOVERRIDES comes before USED in the expression, the later USED
                        // term overwrites it.
                        if (bool.Parse(constant))
                            IsUsed = (IsUsed != null && (int)IsUsed == 1) ? 3 : 4; break;
                }
            }
        }

        public object Clone()
        {
            FilterComponent o = new FilterComponent(mgr_);
            o.IsUsed = IsUsed;
            o.Name = Name;
            o.IsOn = IsOn;
            o.IsFrozen = IsFrozen;
            o.IsLocked = IsLocked;
            o.Color = Color;
            o.LinetypeName = LinetypeName;
            o.LineWeight = LineWeight;
            o.Transparency = Transparency;
            o.PlotStyleName = PlotStyleName;
            o.IsPlottable = IsPlottable;
            o.ViewportVisibilityCurrent = ViewportVisibilityCurrent;
            o.ViewportVisibilityDefault = ViewportVisibilityDefault;
            o.ViewportColor = ViewportColor;
            o.ViewportLinetypeName = ViewportLinetypeName;
            o.ViewportLineWeight = ViewportLineWeight;
            o.ViewportTransparency = ViewportTransparency;
            o.ViewportPlotStyleName = ViewportPlotStyleName;
            o.Description = Description;
            return o;
        }

        static public bool IsSet(Object val)
        {
            // Examples: "  ** " and "" are unset, "*A" is set; non-string values such as false or
            // 0 always count as set.
            if (val == null || val == DBNull.Value)
                return false;
            if (val is String) {
                string str = ((String)val).Trim();
                for (int i = 0; i < str.Length; i++)
                    if (str[i] != '*')
                        return true;
                return false;
            }
            return true;
        }

        public bool IsEmpty
        {
            get
            {
                // Description is not checked, so a component holding only a description is still
                // empty.
                return (!IsSet(IsUsed) && !IsSet(Name) && !IsSet(IsOn) && !IsSet(IsFrozen) &&
                    !IsSet(IsLocked) && !IsSet(Color) && !IsSet(LinetypeName) && !IsSet(LineWeight) &&
                    !IsSet(Transparency) && !IsSet(PlotStyleName) && !IsSet(IsPlottable) && !IsSet(ViewportVisibilityCurrent) &&
                    !IsSet(ViewportVisibilityDefault) && !IsSet(ViewportColor) && !IsSet(ViewportLinetypeName) &&
                    !IsSet(ViewportLineWeight) && !IsSet(ViewportTransparency) && !IsSet(ViewportPlotStyleName)
                );
            }
        }

        private void AppendAnd(StringBuilder s)
        {
            // Writes the separator only after the first term, so the result never starts with AND.
            if (s.Length > 0)
                s.Append(" AND ");
        }

        public String Expression
        {
            get
            {
                StringBuilder s = new StringBuilder();
                if (IsSet(IsUsed))
                {
                    // IsUsed is cast to StatusType; only kUsed, 0, kVPUsed and kVPUnused produce
                    // terms, and other values add nothing.
                    AbstractRecord.StatusType limited = (AbstractRecord.StatusType)this.IsUsed;
                    if (limited == AbstractRecord.StatusType.kUsed || (int)limited == 0 ||
                        limited == AbstractRecord.StatusType.kVPUsed || limited == AbstractRecord.StatusType.kVPUnused)
                    {
                        AppendAnd(s);
                        // Two terms are written per case, e.g. kVPUsed gives USED=="TRUE" AND
                        // VPOVERRIDES=="TRUE", and 0 gives FALSE for both.
                        s.AppendFormat("USED==\"{0}\"",
                            ((limited == AbstractRecord.StatusType.kUsed || limited == AbstractRecord.StatusType.kVPUsed) ? "TRUE"
                                : "FALSE")
                            );
                        AppendAnd(s);
                        s.AppendFormat("VPOVERRIDES==\"{0}\"",
                            (limited == AbstractRecord.StatusType.kVPUsed || limited == AbstractRecord.StatusType.kVPUnused ? "TRUE"
                                : "FALSE")
                            );
                    }
                }
                if (IsSet(Name))
                {
                    AppendAnd(s);
                    s.AppendFormat("NAME==\"{0}\"", Name);
                }
                if (IsSet(IsOn))
                {
                    AppendAnd(s);
                    // A boolean prints as True or False, which bool.Parse reads back, so the OFF
                    // term round-trips through the constructor.
                    s.AppendFormat("OFF==\"{0}\"", !(bool)IsOn);
                }
                if (IsSet(IsFrozen))
                {
                    AppendAnd(s);
                    s.AppendFormat("FROZEN==\"{0}\"", IsFrozen);
                }
                if (IsSet(IsLocked))
                {
                    AppendAnd(s);
                    s.AppendFormat("LOCKED==\"{0}\"", IsLocked);
                }
                if (IsSet(Color))
                {
                    AppendAnd(s);
                    // The converter is picked by the value's runtime type, so a raw string kept by
                    // the constructor's fallback is written out as it is.
                    s.AppendFormat("COLOR==\"{0}\"", TypeDescriptor.GetConverter(Color).ConvertToInvariantString(Color));
                }
                if (IsSet(LinetypeName))
                {
                    AppendAnd(s);
                    s.AppendFormat("LINETYPE==\"{0}\"", LinetypeName);
                }
                if (IsSet(LineWeight))
                {
                    AppendAnd(s);
                    s.AppendFormat("LINEWEIGHT==\"{0}\"",  TypeDescriptor.GetConverter(LineWeight).ConvertToInvariantString(LineWeight));
                }
                if (IsSet(Transparency))
                {
                    AppendAnd(s);
                    s.AppendFormat("TRANSPARENCY==\"{0}\"", Transparency);
                }
                if (IsSet(PlotStyleName))
                {
                    AppendAnd(s);
                    s.AppendFormat("PLOTSTYLENAME==\"{0}\"", PlotStyleName);
                }
                if (IsSet(IsPlottable))
                {
                    AppendAnd(s);
                    s.AppendFormat("PLOTTABLE==\"{0}\"", IsPlottable);
                }
                if (IsSet(ViewportVisibilityCurrent))
                {
                    AppendAnd(s);
                    s.AppendFormat("VPFROZEN==\"{0}\"", ViewportVisibilityCurrent);
                }
                if (IsSet(ViewportVisibilityDefault))
                {
                    AppendAnd(s);
                    s.AppendFormat("NEWVPFROZEN==\"{0}\"", ViewportVisibilityDefault);
                }
                if (IsSet(ViewportColor))
                {
                    AppendAnd(s);
                    s.AppendFormat("VPCOLOR==\"{0}\"", TypeDescriptor.GetConverter(ViewportColor).ConvertToInvariantString(ViewportColor));
                }
                if (IsSet(ViewportLinetypeName))
                {
                    AppendAnd(s);
                    s.AppendFormat("VPLINETYPE==\"{0}\"", ViewportLinetypeName);
                }
                if (IsSet(ViewportLineWeight))
                {
                    AppendAnd(s);
                    s.AppendFormat("VPLINEWEIGHT==\"{0}\"",  TypeDescriptor.GetConverter(ViewportLineWeight).ConvertToInvariantString(ViewportLineWeight));
                }
                if (IsSet(ViewportTransparency))
                {
                    AppendAnd(s);
                    s.AppendFormat("VPTRANSPARENCY==\"{0}\"", ViewportTransparency);
                }
                if (IsSet(ViewportPlotStyleName))
                {
                    AppendAnd(s);
                    s.AppendFormat("VPPLOTSTYLENAME==\"{0}\"", ViewportPlotStyleName);
                }
                // Returns an empty string when no property is set.
                return s.ToString();
            }
        }
    }
}
