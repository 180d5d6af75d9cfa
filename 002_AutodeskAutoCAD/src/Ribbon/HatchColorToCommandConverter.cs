/*
 * Ribbon bindings for a selected hatch's color, background color, annotative flag and gradient
 * colors. Given a usable value, each ConvertBack unwraps the new value, builds an editing command
 * string, sets the shared Selection.IsContinuing flag to true and sends the string through
 * RibbonUtil.SendStringToExecute. It then returns UnsetValue, so nothing is written back to the
 * binding source. The Convert side mostly passes values through. The exceptions are looking up the
 * none color entry, asking HatchUtils for the annotative state, and wrapping a color with the
 * library's named-value converter. The gradient converter also reads the selected hatch from the
 * active document's database in read-only transactions.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using System.Reflection;
using System.Windows.Media;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.Internal.Windows;
using Color = Autodesk.AutoCAD.Colors.Color;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    class HatchColorToCommandConverter : IValueConverter
    {
        /// <summary>
        /// The forward direction is a pass-through, so the ribbon control receives the source value
        /// as it is.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue coming in means there is no new choice, so no command is built or sent.
            if (value == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            // Accepts either a Color directly or a named-value wrapper whose Value is a Color;
            // anything else, null included, ends in NotSupportedException.
            Color c = value as Color;
            if (c == null)
            {
                Autodesk.AutoCAD.Windows.Data.INamedValue namedColorValue =
                       value as Autodesk.AutoCAD.Windows.Data.INamedValue;
                if (namedColorValue != null)
                {
                    c = namedColorValue.Value as Color;
                }
            }

            if (c == null)
            {
                throw new NotSupportedException();
            }

            // Build an editor command string to set the color
            //
            string strCmd = "";
            // Branch order matters: a color-book color takes the book path even if its ColorMethod
            // is ByColor, and only after that is the method examined.
            if (c.HasBookName)
            {
                strCmd = String.Format("^R^C^C_chprop\n_color\n_COlorbook\n{0}\n{1}\n\n",
                                                 c.BookName,
                                                 c.ColorName);
            }
            else if (c.ColorMethod == ColorMethod.ByColor)
            {
                // True colors are sent as a comma-separated triple, e.g. pure red becomes the
                // entry 255,0,0.
                strCmd = String.Format("^R^C^C_chprop\n_color\n_Truecolor\n{0},{1},{2}\n\n",
                                                 c.Red,
                                                 c.Green,
                                                 c.Blue);
            }
            else if (c.ColorMethod == ColorMethod.ByLayer)
            {
                strCmd = "^R^C^C_chprop\n_color\n_bylayer\n\n";
            }
            else if (c.ColorMethod == ColorMethod.ByBlock)
            {
                strCmd = "^R^C^C_chprop\n_color\n_byblock\n\n";
            }
            else if (c.ColorMethod == ColorMethod .ByAci )
            {
                // Index colors are sent by number, e.g. ColorIndex 1 gives the entry 1.
                strCmd = String.Format("^R^C^C_chprop\n_color\n{0}\n\n",
                                                 c.ColorIndex);
            }
            else
            {
                // Any other color method falls back to the Color's own ToString text as the entry.
                strCmd = String.Format("^R^C^C_chprop\n_color\n{0}\n\n",
                                                 c );
            }

            // execute the command, making the restriction 
            // restore abort or command flags is false, and 
            // not to activate the model document
            //
            AcadApplication.UIBindings.Collections.Selection.IsContinuing = true;
            RibbonUtil.SendStringToExecute(strCmd, true, false, false, true);
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Binds the hatch background color: Convert maps an unset value to the Colors collection's
    /// none entry, and ConvertBack sends a hatch edit carrying the chosen color.
    /// </summary>
    class HatchBackgroundColorToCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Check to see if the value wasn't set
            //
            if (value == null)
            {
                // Go through the Colors collection looking for the one 
                // that has IsNone set to true
                //
                foreach (ICustomTypeDescriptor pColor in AcadApplication.UIBindings.Collections.Colors)
                {
                    // Entries are read through ICustomTypeDescriptor, so IsNone is found by name
                    // with case ignored rather than through a typed property; entries lacking it
                    // are skipped.
                    PropertyDescriptorCollection properties = pColor.GetProperties();
                    if (properties != null)
                    {
                        PropertyDescriptor isNoneProperty = properties.Find("IsNone", true);
                        if (isNoneProperty != null && (bool)isNoneProperty.GetValue(pColor))
                        {
                            // The first entry that reports IsNone as true is returned, and the
                            // search stops there.
                            return pColor;
                        }
                    }
                }
            }
            // Non-null values come back unchanged, and so does null when no entry reports IsNone.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            Color c = value as Color;
            if (c == null)
            {
                Autodesk.AutoCAD.Windows.Data.INamedValue namedColorValue =
                       value as Autodesk.AutoCAD.Windows.Data.INamedValue;
                if (namedColorValue != null)
                {
                    c = namedColorValue.Value as Color;
                }
            }

            if (c == null)
            {
                throw new NotSupportedException();
            }


            // Build an editor command string to set the hatch background color
            //
            string strCmd = "";
            // Same unwrap as the color converter; the branches are checked in the order book name,
            // ByColor, IsNone, ByAci, with ToString as the fallback.
            if (c.HasBookName)
            {
                strCmd = String.Format("^R^C^C_-hatchedit\n_color\n\n_COlorbook\n{0}\n{1}\n",
                                                 c.BookName,
                                                 c.ColorName);
            }
            else if (c.ColorMethod == ColorMethod.ByColor)
            {
                strCmd = String.Format("^R^C^C_-hatchedit\n_color\n\n_Truecolor\n{0},{1},{2}\n",
                                                 c.Red,
                                                 c.Green,
                                                 c.Blue);
            }
            else if (c.IsNone)
            {
                // A none background is sent as the single entry made of a period.
                strCmd = "^R^C^C_-hatchedit\n_color\n\n.\n";
            }
            else if (c.ColorMethod == ColorMethod.ByAci)
            {
                strCmd = String.Format("^R^C^C_-hatchedit\n_color\n\n{0}\n",
                                                 c.ColorIndex);
            }
            else
            {
                strCmd = String.Format("^R^C^C_-hatchedit\n_color\n\n{0}\n",
                                                 c);
            }

            // execute the command, making the restriction 
            // restore abort or command flags is false, and 
            // not to activate the model document
            //
            AcadApplication.UIBindings.Collections.Selection.IsContinuing = true;
            RibbonUtil.SendStringToExecute(strCmd, true, false, false, true);
            return DependencyProperty.UnsetValue;
        }
    }

    class HatchAnnotativeToCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Ignores the incoming value and reports the current hatch's annotative state from
            // HatchUtils, so the control reflects the drawing rather than the binding source.
            return HatchUtils.IsCurrentHatchAnnotative();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            // System.Convert.ToBoolean turns null into false and parses strings such as True; a
            // value it cannot convert throws.
            bool isAnno = System.Convert.ToBoolean(value);

            // Build an editor command string to set the annotative flag
            //
            string strCmd = string.Format("^R^C^C_-hatchedit\n_an\n{0}\n",
                                          isAnno ? "_Y" : "_N");

            // execute the command, making the restriction 
            // restore abort or command flags is false, and 
            // not to activate the model document
            //
            AcadApplication.UIBindings.Collections.Selection.IsContinuing = true;
            RibbonUtil.SendStringToExecute(strCmd, true, false, false, true);
            return DependencyProperty.UnsetValue;
        }
    }

    class GradientColorToCommandConverter : IValueConverter
    {
        /// <summary>
        /// Reads color slot 0 or 1 of the single selected hatch's gradient. Returns null when the
        /// index is out of range, the selection is not exactly one hatch, no document or database
        /// is active, or the hatch has too few gradient colors.
        /// </summary>
        Color getGradientColorAt(int index)
        {
            // We support two colors here, sanity checkout
            //
            if (index < 0 || index > 1) return null;

            Color c = null;
            // If we don't have 1 hatch selected, exit
            //
            if (AcadApplication.UIBindings.Collections.Selection.ContainsOnly("Hatch") &&
               AcadApplication.UIBindings.Collections.Selection.Count == 1)
            {
                // Open the selected Hatch ObjectId
                //
                Autodesk.AutoCAD.Windows.Data.IDataItem itm =
                         AcadApplication.UIBindings.Collections.Selection[0] as Autodesk.AutoCAD.Windows.Data.IDataItem;
                if (itm != null)
                {
                    if (itm.ObjectId.IsValid)
                    {
                        // Get the hatch
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        Database db = doc != null ? doc.Database : null;
                        if (db != null)
                        {
                            // An open-close transaction opens the hatch read-only; it is committed
                            // after reading and disposed by the using block.
                            using (OpenCloseTransaction transaction = db.TransactionManager.StartOpenCloseTransaction())
                            {
                                // Read the gradient colors
                                //
                                using (Hatch hatch = (Hatch)transaction.GetObject(itm.ObjectId, OpenMode.ForRead))
                                {
                                    GradientColor[] colors = hatch.GetGradientColors();
                                    // Bounds check on the returned array, e.g. a two-entry array
                                    // answers index 1, while a one-entry array yields null for it.
                                    if (colors != null && colors.Length > 0 && index < colors.Length)
                                    {
                                        GradientColor gc = colors[index];
                                        c = gc.Color;
                                    }
                                }
                                transaction.Commit();
                            }
                        }
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// True unless the selection holds only hatches and the first selected item's hatch reports
        /// GradientOneColorMode as false. Unlike getGradientColorAt it does not require exactly one
        /// selected item, so the first item decides.
        /// </summary>
        bool IsOneColor
        {
            get
            {
                bool oneColor = true;
                // If we don't have only hatches selected, exit
                //
                if (AcadApplication.UIBindings.Collections.Selection.ContainsOnly("Hatch"))
                {
                    // Open the selected Hatch ObjectId
                    //
                    Autodesk.AutoCAD.Windows.Data.IDataItem itm =
                             AcadApplication.UIBindings.Collections.Selection[0] as Autodesk.AutoCAD.Windows.Data.IDataItem;
                    if (itm != null)
                    {
                        if (itm.ObjectId.IsValid)
                        {
                            // Get the hatch
                            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            Database db = doc != null ? doc.Database : null;
                            if (db != null)
                            {
                                using (OpenCloseTransaction transaction = db.TransactionManager.StartOpenCloseTransaction())
                                {
                                    // Read the gradient one color mode
                                    //
                                    using (Hatch hatch = (Hatch)transaction.GetObject(itm.ObjectId, OpenMode.ForRead))
                                    {
                                        oneColor = hatch.GradientOneColorMode;
                                    }
                                    transaction.Commit();
                                }
                            }
                        }
                    }
                }
                return oneColor;
            }
        }

        /// <summary>
        /// Non-Color values give null; a Color is turned into the library's named value by a fresh
        /// ColorToNamedValueConverter on each call.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Color pColor = value as Color;

            if (pColor == null)
            {
                return null;
            }
            Autodesk.AutoCAD.Windows.Data.ColorToNamedValueConverter c =
                new Autodesk.AutoCAD.Windows.Data.ColorToNamedValueConverter();
            return c.Convert(pColor, targetType, parameter, culture);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Autodesk.AutoCAD.Windows.Data.ColorToNamedValueConverter c =
                new Autodesk.AutoCAD.Windows.Data.ColorToNamedValueConverter();
            c.ConvertBack(value, targetType, parameter, culture);

            if (value == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            Color pNewVal = value as Color;
            int index = -1;
            // The converter parameter selects the gradient slot. Convert.ToInt32 maps null to 0
            // and parses strings such as 1, so the index stays -1 only when the parameter itself
            // converts to -1.
            index = System.Convert.ToInt32(parameter);

            // When the value is not a Color, or the parameter was not a boxed int, a named-value
            // wrapper is unwrapped to its Color; a plain Color is kept if the value is not a
            // wrapper.
            if (pNewVal == null || !(parameter is int))
            {
                Autodesk.AutoCAD.Windows.Data.INamedValue namedColorValue =
                       value as Autodesk.AutoCAD.Windows.Data.INamedValue;
                if (namedColorValue != null)
                {
                    pNewVal = namedColorValue.Value as Color;
                }
            }
            parameter = System.Convert.ToInt32(parameter);
            // A missing color or an index of -1 ends in NotSupportedException before any command
            // is built.
            if (pNewVal == null || index == -1)
            {
                throw new NotSupportedException();
            }

            // Build an editor command string to set the gradient color
            //
            string strCmd = "";
            // The prefix depends on the slot: slot 0 picks _s or _t by the hatch's one-color mode,
            // and slot 1 uses _t plus a blank entry. Any other index leaves the prefix empty, so
            // only the color entry is sent.
            switch (index)
            {
                case 0:
                    if (IsOneColor)
                    {
                        strCmd = "^R^C^C_-hatchedit\n"
                          + "_p\n" // Gradient
                          + "\n" // Keep gradient definition
                          + "_s\n"; // color
                    }
                    else
                    {
                        strCmd = "^R^C^C_-hatchedit\n"
                          + "_p\n" // Gradient
                          + "\n" // Keep gradient definition
                          + "_t\n"; // color
                    }
                    break;
                case 1:
                    strCmd = "^R^C^C_-hatchedit\n"
                     + "_p\n" // Gradient
                     + "\n" // Keep gradient definition
                     + "_t\n" // color
                     + "\n"; // the first one
                    break;
            }
            string strColorCmd = "";
            // The color entry follows the order book name, true color triple, index number, then
            // ToString. Unlike the other converters here, there is no separate ByLayer or ByBlock
            // branch.
            if (pNewVal.HasBookName)
            {
                strColorCmd = String.Format("_COlorbook\n{0}\n{1}\n",
                                                 pNewVal.BookName,
                                                 pNewVal.ColorName);
            }
            else if (pNewVal.ColorMethod == ColorMethod.ByColor)
            {
                strColorCmd = String.Format("_Truecolor\n{0},{1},{2}\n",
                                                 pNewVal.Red,
                                                 pNewVal.Green,
                                                 pNewVal.Blue);
            }
            else if (pNewVal.ColorMethod == ColorMethod.ByAci)
            {
                strColorCmd = String.Format("{0}\n",
                                                 pNewVal.ColorIndex);
            }
            else
            {
                strColorCmd = String.Format("{0}\n",
                                                 pNewVal);
            }

            // For slot 1 and true color 255,0,0 the full string is
            // ^R^C^C_-hatchedit\n_p\n\n_t\n\n_Truecolor\n255,0,0\n, and slot 0 adds one more
            // newline after its color entry.
            strCmd = strCmd + strColorCmd;
            if (index == 0)
            {
                strCmd += "\n"; // keep angle and shift
            }

            // execute the command, making the restriction 
            // restore abort or command flags is false, and 
            // not to activate the model document
            //
            AcadApplication.UIBindings.Collections.Selection.IsContinuing = true;
            RibbonUtil.SendStringToExecute(strCmd, true, false, false, true);
            return DependencyProperty.UnsetValue;
        }

    }
}
