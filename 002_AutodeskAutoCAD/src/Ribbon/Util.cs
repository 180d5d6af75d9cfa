/*
 * Gathers static helpers for the ribbon and palette UI that runs inside AutoCAD. The helpers
 * cover: reading AutoCAD system variables and palette states, a small ICommand implementation, and
 * converting WPF points, sizes and rectangles between device-independent units and pixels through
 * one shared scale vector. They also search visual and logical trees, build menus, send command
 * strings to the active document, switch layouts, and test dimension style names. Most helpers are
 * independent and keep no state between calls. The exceptions are two lazily filled caches
 * (design-mode flag and the "Varies" text) and the scale vector read once when the class is first
 * used. Many helpers catch exceptions and return a fallback value or do nothing, so a caller
 * usually gets a default instead of an error.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Windows.Layout;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Internal.PropertyInspector;
using System.Windows.Markup;
using System.Reflection;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Window = System.Windows.Window;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Autodesk.AutoCAD.Ribbon
{
    internal static class Util {
        // Below is the Vector class that represents the ratio of device independent
        // measurements to pixel measurements. The target measurement (with appropriate
        // x and y components) must be divided by it to obtain the corresponding
        // device independent measurement.
        public static readonly Vector DeviceIndependentScale = Autodesk.AutoCAD.Windows.Window.GetDeviceIndependentScale(IntPtr.Zero);

        /// <summary>
        /// Both coordinates are Double.MinValue, far from any real screen or layout coordinate, so
        /// the value can be compared against as a marker for "no point".
        /// </summary>
        public static readonly Point UnreachablePoint = new Point(Double.MinValue, Double.MinValue);


        [DllImport("user32.dll")]
        static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Cache for IsInDesignMode; null means the check has not run yet, and after the first read
        /// it holds the answer for the life of the process.
        /// </summary>
        private static bool? mIsInDesignMode = null;

        /// <summary>
        /// ICommand that forwards Execute to a delegate. Only one of the two action fields is ever
        /// set, depending on which constructor built the command.
        /// </summary>
        internal class DelegateCommand : ICommand
        {
            private readonly Action mAction;
            private readonly Action<object> mActionWithParam;
            private bool mIsEnabled = true;

            #region Constructors
            public DelegateCommand(Action action)
            {
                mAction = action;
            }

            public DelegateCommand(Action<object> action)
            {
                mActionWithParam = action;
            }
            #endregion // Constructors

            /// <summary>
            /// The parameter is ignored; whether the command can run depends only on IsEnabled.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return mIsEnabled;
            }

            public bool IsEnabled
            {
                get { return mIsEnabled; }
                set
                {
                    // Returning early on an unchanged value means CanExecuteChanged fires only on
                    // a real change, so bound controls do not re-query for nothing.
                    if (mIsEnabled == value)
                        return;

                    mIsEnabled = value;
                    if (CanExecuteChanged != null)
                        CanExecuteChanged(this, EventArgs.Empty);
                }
            }
            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// The parameterless action wins when present; otherwise the parameter passed to
            /// Execute goes to the Action&lt;object&gt; given to the other constructor.
            /// </summary>
            public void Execute(object parameter)
            {
                if (mAction != null)
                    mAction();
                else
                    mActionWithParam(parameter);
            }
        } // End of class DelegateCommand


        #region Sys Variables' Helper

        /// <summary>
        /// With TILEMODE on, the drawing shows the Model tab, so the answer is false. On a layout,
        /// CVPORT 1 is the paper-space viewport itself, while a different number means the user is
        /// working inside a floating viewport, which counts as model space here.
        /// </summary>
        public static bool IsInPaperSpace
        {
            get
            {
                // With no open document or no active document there is nothing to ask, so paper
                // space is reported as false and IsInModelSpace as true.
                if (null == Application.DocumentManager ||
                    null == Application.DocumentManager.MdiActiveDocument)
                    return false;

                Autodesk.AutoCAD.DatabaseServices.Database db = Application.DocumentManager.MdiActiveDocument.Database;
                if (null == db)
                    return false;

                if (db.TileMode == true)
                    return false;

                return (short)Application.GetSystemVariable("CVPORT") == 1;
            }
        }

        /// <summary>
        /// Defined only as the negation of IsInPaperSpace, so it is also true when there is no
        /// active document.
        /// </summary>
        public static bool IsInModelSpace
        {
            get
            {
                return (IsInPaperSpace) ? false : true;
            }
        }

        /// <summary>
        /// This and the following state getters unbox the system variable straight to short and
        /// compare it with 1. Any other value reads as false, and a value of another boxed type
        /// would make the cast throw InvalidCastException.
        /// </summary>
        public static bool IsInBlockEditor
        {
            get
            {
                return ((short)Application.GetSystemVariable("BLOCKEDITOR") == 1 ? true : false);
            }
        }

        public static bool IsAuthorPaletteVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("APSTATE") == 1 ? true : false);
            }
        }

        public static bool IsToolPaletteVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("TPSTATE") == 1 ? true : false);
            }
        }

        public static bool IsDashboardVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("DASHBOARDSTATE") == 1 ? true : false);
            }
        }

        public static bool IsPropertiesVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("OPMSTATE") == 1 ? true : false);
            }
        }

        public static bool IsQuickCalcVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("QCSTATE") == 1 ? true : false);
            }
        }

        public static bool IsExternalReferencesVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("ERSTATE") == 1 ? true : false);
            }
        }

        public static bool IsLayerVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("LAYERMANAGERSTATE") == 1 ? true : false);
            }
        }

        public static bool IsSheetSetManagerVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("SSMSTATE") == 1 ? true : false);
            }
        }

        public static bool IsMarkupSetManagerVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("MSMSTATE") == 1 ? true : false);
            }
        }
        public static bool IsDesignCenterVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("ADCSTATE") == 1 ? true : false);
            }
        }

        public static bool IsLightsVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("LIGHTLISTSTATE") == 1 ? true : false);
            }
        }

        public static bool IsMaterialsVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("MATBROWSERSTATE") == 1 ? true : false);
            }
        }

        public static bool IsVisualStylesVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("VSSTATE") == 1 ? true : false);
            }
        }

        public static bool IsAdvancedRenderSettingsVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("RENDERPREFSSTATE") == 1 ? true : false);
            }
        }

        public static bool IsDbConnectVisible
        {
            get
            {
                return ((short)Application.GetSystemVariable("DBCSTATE") == 1 ? true : false);
            }
        }
        /// <summary>
        /// Finds the sun attached to the current viewport and reports whether it is switched on. It
        /// returns false when the viewport, the sun id or the sun object is missing.
        /// </summary>
        public static bool IsSunStatusEnabled
        {
            get
            {
                // Need a document to start with.
                ObjectId viewportId = Application.DocumentManager.MdiActiveDocument.Editor.ActiveViewportId;

                bool isSunOn = false;
                if (viewportId.IsNull)
                {
                    return isSunOn;
                }

                Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

                // An open-close transaction only opens and closes the objects it is asked for,
                // which is enough here because everything is opened ForRead and nothing is
                // changed.
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    using (DBObject obj = tr.GetObject(viewportId, OpenMode.ForRead))
                    {
                        // The active viewport id points at a different kind of object depending on
                        // TILEMODE. In model space it is a ViewportTableRecord; on a layout it is
                        // a Viewport entity. Each branch casts to its own type and gets a null
                        // cast otherwise.
                        if (db.TileMode == true)
                        {
                            ViewportTableRecord vptr = obj as ViewportTableRecord;

                            if (vptr != null)
                            {
                                if ((vptr.SunId.IsNull) == false)
                                {
                                    // A non-null id can still be invalid, for example when it
                                    // refers to an erased object, so both checks come before
                                    // GetObject.
                                    if (vptr.SunId.IsValid)
                                    {
                                        using (Autodesk.AutoCAD.DatabaseServices.Sun sun = tr.GetObject(vptr.SunId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Sun)
                                        {
                                            if (sun == null)
                                                isSunOn = false;
                                            else
                                                isSunOn = sun.IsOn;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Autodesk.AutoCAD.DatabaseServices.Viewport vp = obj as Autodesk.AutoCAD.DatabaseServices.Viewport;
                            if (vp != null)
                            {
                                if (!vp.SunId.IsNull)
                                {
                                    if (vp.SunId.IsValid)
                                    {
                                        using (Autodesk.AutoCAD.DatabaseServices.Sun sun = tr.GetObject(vp.SunId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Sun)
                                        {
                                            if (sun == null)
                                                isSunOn = false;
                                            else
                                                isSunOn = sun.IsOn;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Commit ends the transaction normally; nothing was modified, so this has no
                    // effect on the drawing.
                    tr.Commit();
                }
                return isSunOn;

            }
        }


        /// <summary>
        /// VSFACEOPACITY is read as an object and converted to double. If it cannot be cast, the
        /// value falls back to 0.0.
        /// </summary>
        public static double XRayModeValue
        {
            get
            {
                double xRayModeValue = 0.0;
                object vsfaceopacity = Application.GetSystemVariable("VSFACEOPACITY");
                try
                {
                    xRayModeValue = Convert.ToDouble(vsfaceopacity);
                }
                catch (InvalidCastException)
                {
                    xRayModeValue = 0.0;
                }
                return xRayModeValue;
            }
        }

        /// <summary>
        /// Any non-zero LIGHTINGUNITS value (for example 1 or 2) enables exposure adjustment; only
        /// 0 disables it.
        /// </summary>
        public static bool IsAdjustExposureEnabled
        {
            get
            {
                short lightingUnits = (short)Application.GetSystemVariable("LIGHTINGUNITS");
                return (lightingUnits == 0) ? false : true;
            }
        }


        #endregion


        #region Dependency property helpers

        /// <summary>
        /// The answer is computed once from a fresh DependencyObject and cached in mIsInDesignMode,
        /// so later reads cost nothing and always return the first result.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                if (mIsInDesignMode == null)
                {
                    mIsInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
                }
                return (bool)mIsInDesignMode;
            }
        }

        #endregion


        
        #region Command helpers

        /// <summary>
        /// Overload resolution picks the constructor: a lambda with no parameter becomes an Action,
        /// and one with a single parameter becomes an Action&lt;object&gt;.
        /// </summary>
        public static DelegateCommand CreateDelegateCommand(Action action)
        {
            return new DelegateCommand(action);
        }

        public static DelegateCommand CreateDelegateCommand(Action<object> action)
        {
            return new DelegateCommand(action);
        }

        #endregion

        #region Extension methods

        /// <summary>
        /// Walks up the logical tree, not the visual tree, starting with the object itself. It
        /// returns the first Window found, or null once a parent is null.
        /// </summary>
        public static Window GetOwnerWindow(this DependencyObject obj)
        {
            while (obj != null) {
                if (obj is Window) break;
                obj = LogicalTreeHelper.GetParent(obj);
            }
            return obj as Window;
        }

        /// <summary>
        /// Compares only the major OS version number, so any version 6 or above counts as true.
        /// </summary>
        public static bool IsVistaOrLaterOS()
        {
            return (Environment.OSVersion.Version.Major >= 6);
        }

        [DllImport("dwmapi.dll")]
        public static extern int DwmIsCompositionEnabled(ref int enabled);

        /// <summary>
        /// Composition state comes from DwmIsCompositionEnabled, which is only called when the OS
        /// check passes, since dwmapi.dll does not exist on earlier systems.
        /// </summary>
        public static bool IsAreoEffectOpened()
        {
            if (Util.IsVistaOrLaterOS() == false)
            {
                return false;
            }

            int isAreoEffectOpened = 0;
            // The returned result code is ignored; if the call fails, the flag stays 0 and the
            // method reports false.
            DwmIsCompositionEnabled(ref isAreoEffectOpened);
            return (isAreoEffectOpened == 0) ? false : true;
        }

        /// <summary>
        /// The cast from object is an unboxing conversion, so T must match the variable's boxed
        /// type exactly. For example, T = int on a short-valued variable throws and yields
        /// defaultValue, as does an unknown variable name.
        /// </summary>
        public static T GetSysVarSafely<T>(string name, T defaultValue)
        {
            try
            {
                return (T)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(name);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Every exception is swallowed, so the caller cannot tell whether the variable was set.
        /// </summary>
        public static void SetSysVarSafely(string name, object value)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(name, value);
            }
            catch
            { }
        }

        /// <summary>
        /// Looks a property up by name through ICustomTypeDescriptor, using a case-insensitive
        /// Find. It returns fallbackValue when the source is not a descriptor, has no properties,
        /// lacks the property, or holds a value that cannot be cast to T.
        /// </summary>
        public static T GetDynamicPropertySafely<T>(object source, string propertyName, T fallbackValue)
        {
            try
            {
                var container = source as ICustomTypeDescriptor;
                if (container == null)
                    return fallbackValue;

                var props = container.GetProperties(); // can return null
                if (props == null)
                    return fallbackValue;

                var prop = props.Find(propertyName, true);
                if (prop == null)
                    return fallbackValue;

                // if name and type don't match, this line will throw
                return (T)prop.GetValue(source);
            }
            catch
            {
                return fallbackValue;
            }
        }

        //This method verifies if the arguments supplied are in fact null. 
        //If one or more arguments are null, then ArgumentNullException should be thrown
        public static void VerifyNullArguments(params object[] args)
        {
            // The exception carries no parameter name, so the message does not say which argument
            // was null; an empty argument list passes.
            if (args.Any(o => o == null))
                throw new ArgumentNullException();
        }

        //This method verifies if the object refreneces supplied are in fact null. 
        //If one or more references are null, then NullReferenceException should be thrown
        public static void VerifyNullReferences(params object[] refs)
        {
            // Same test as VerifyNullArguments, but it raises NullReferenceException instead.
            if (refs.Any(o => o == null))
                throw new NullReferenceException();
        }

        // Show the window without setting owner.
        public static void ShowModelessWindow(this Window w)
        {
            // When the main AutoCAD window exists and has a handle, that handle is passed to the
            // three-argument overload; otherwise the single-argument overload is used.
            if (Application.MainWindow != null && Application.MainWindow.Handle != IntPtr.Zero)
            {
                Application.ShowModelessWindow(Application.MainWindow.Handle, w, false);
            }
            else
            {
                Application.ShowModelessWindow(w);
            }
        }

        /// <summary>
        /// Defaults to device-independent coordinates.
        /// </summary>
        public static Point GetCursorPosition()
        {
            return GetCursorPosition(true);
        }

        public static Point GetCursorPosition(bool deviceIndependent)
        {
            // The raw position from Win32 is in pixels and is divided by DeviceIndependentScale.
            // For example, with a scale of (1.5, 1.5), pixel (300, 150) becomes (200, 100).
            var p = Win32.GetCursorPosition();
            if (deviceIndependent)
            {
                p.X = p.X / DeviceIndependentScale.X;
                p.Y = p.Y / DeviceIndependentScale.Y;
            }
            return p;
        }

        // convert between device independent value to device value (and vice versa)
        // these methods replace hardcoded values such as 96/72, 72/96
        internal static Point FromDIPToPixel(this Point point)
        {
            // Multiplies by the scale, the inverse of FromPixelToDIP. With a scale of (1.25,
            // 1.25), DIP (80, 40) becomes pixel (100, 50), and dividing gets back (80, 40).
            return new Point(point.X * DeviceIndependentScale.X, point.Y * DeviceIndependentScale.Y);
        }

        internal static Point FromPixelToDIP(this Point point)
        {
            return new Point(point.X / DeviceIndependentScale.X, point.Y / DeviceIndependentScale.Y);
        }

        internal static Size FromDIPToPixel(this Size size)
        {
            return new Size(size.Width * DeviceIndependentScale.X, size.Height * DeviceIndependentScale.Y);
        }

        internal static Size FromPixelToDIP(this Size size)
        {
            return new Size(size.Width / DeviceIndependentScale.X, size.Height / DeviceIndependentScale.Y);
        }
        
        /// <summary>
        /// Position and size are both scaled, so the whole rectangle moves and grows together; for
        /// example, (10, 10, 100, 50) at scale 2 becomes (20, 20, 200, 100).
        /// </summary>
        internal static Rect FromDIPToPixel(this Rect rect)
        {
            return new Rect(rect.X * DeviceIndependentScale.X, rect.Y * DeviceIndependentScale.Y,
                rect.Width * DeviceIndependentScale.X, rect.Height * DeviceIndependentScale.Y);
        }

        internal static Rect FromPixelToDIP(this Rect rect)
        {
            return new Rect(rect.X / DeviceIndependentScale.X, rect.Y / DeviceIndependentScale.Y,
                rect.Width / DeviceIndependentScale.X, rect.Height / DeviceIndependentScale.Y);
        }

        public static Rect GetBounds(this Window w)
        {
            // Left and Top are window positions in device-independent units. ActualWidth and
            // ActualHeight are 0 until the window has been laid out, so an unshown window gives an
            // empty size.
            return new Rect(w.Left, w.Top, w.ActualWidth, w.ActualHeight);
        }

        /// <summary>
        /// Prefers the laid-out size. Only when both actual dimensions are 0 and at least one of
        /// Width or Height is not 0 does it fall back to the requested Width and Height.
        /// </summary>
        public static Size GetSize(this FrameworkElement fe)
        {
            var sz = new Size(fe.ActualWidth, fe.ActualHeight);
            if (sz.Width == 0 && sz.Height == 0)
            {
                if (fe.Width != 0 || fe.Height != 0)
                {
                    sz = new Size(fe.Width, fe.Height);
                }
            }
            return sz;
        }

        /// <summary>
        /// Only values set directly on the element count, not values from styles or defaults. The
        /// result is null unless both Width and Height have a local value.
        /// </summary>
        public static Size? GetLocalSize(this FrameworkElement fe)
        {
            var v1 = fe.ReadLocalValue(FrameworkElement.WidthProperty);
            var v2 = fe.ReadLocalValue(FrameworkElement.HeightProperty);
            if (v1 != DependencyProperty.UnsetValue && v2 != DependencyProperty.UnsetValue)
            {
                return new Size((double)v1, (double)v2);
            }
            return null;
        }

        public static void SetSize(this FrameworkElement w, Size size)
        {
            w.Width = size.Width;
            w.Height = size.Height;
        }

        public static Rect GetCanvasRect()
        {
            return Autodesk.AutoCAD.Internal.Utils.GetDockClientRect();
        }

        /// <summary>
        /// Size is a struct, so s is a copy and the caller's value is not changed. The max clamp
        /// runs before the min clamp; with min not above max this is the usual clamp. For example,
        /// s = (50, 300), min = (100, 100), max = (200, 200) gives (100, 200).
        /// </summary>
        public static Size KeepInRange(this Size s, Size min, Size max)
        {
            // Fails fast when the range is inverted in either dimension, since clamping to it
            // would give a result that depends on the order of the two clamps.
            if (min.Width > max.Width || min.Height > max.Height)
            {
                throw new InvalidOperationException("min should be smaller than max");
            }

            if (s.Width > max.Width) s.Width = max.Width;
            if (s.Width < min.Width) s.Width = min.Width;
            if (s.Height > max.Height) s.Height = max.Height;
            if (s.Height < min.Height) s.Height = min.Height;
            return s;
        }

        /// <summary>
        /// Same clamp as the Size overload, applied to X and Y; Vector components may be negative,
        /// so ranges below zero work here too.
        /// </summary>
        public static Vector KeepInRange(this Vector v, Vector min, Vector max)
        {
            if (min.X > max.X || min.Y > max.Y)
            {
                throw new InvalidOperationException("min should be smaller than max");
            }

            if (v.X > max.X) v.X = max.X;
            if (v.X < min.X) v.X = min.X;
            if (v.Y > max.Y) v.Y = max.Y;
            if (v.Y < min.Y) v.Y = min.Y;
            return v;
        }

        #endregion


        #region Visual helpers

        /// <summary>
        /// Depth-first, pre-order search of the visual tree below root; root itself is never
        /// tested. Names compare without regard to case, and the first match in child order wins.
        /// </summary>
        public static DependencyObject FindChildByName(DependencyObject root, string name)
        {
            if (root != null)
            {
                var count = VisualTreeHelper.GetChildrenCount(root);
                for (var i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(root, i);
                    var fe = child as FrameworkElement;
                    if (fe != null && String.Compare(fe.Name, name, true) == 0)
                    {
                        return child;
                    }
                    var dobj = FindChildByName(child, name);
                    if (dobj != null)
                    {
                        return dobj;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time; the starting element is never tested. It
        /// returns null at the top of the tree or when child is null.
        /// </summary>
        public static DependencyObject FindParentByName(DependencyObject child, string name)
        {
            if (child != null)
            {
                var parent = VisualTreeHelper.GetParent(child);
                if (parent == null)
                {
                    return null;
                }
                var pfe = parent as FrameworkElement;
                if (pfe != null && String.Compare(pfe.Name, name, true) == 0)
                {
                    return parent;
                }
                return FindParentByName(parent, name);
            }
            return null;
        }

        /// <summary>
        /// Depth-first search for the first descendant of type childItem. A child of the wanted
        /// type is returned before its own children are searched, and earlier siblings' subtrees
        /// are searched before later siblings.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            if (obj != null)
            {
                int numChild = VisualTreeHelper.GetChildrenCount(obj);
                for (int i = 0; i < numChild; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is childItem)
                        return (childItem)child;
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the nearest visual ancestor of type parentItem; the starting element is never
        /// returned even if it has that type.
        /// </summary>
        public static parentItem FindVisualParent<parentItem>(DependencyObject child)
            where parentItem : DependencyObject
        {
            // we've reached the end of the tree - or we have no visual child to start with
            if (child == null)
                return null;

            //get the parent
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;

            //check if the parent matches the type we're looking for
            parentItem parent = parentObject as parentItem;

            if (parent != null)
                return parent;
            else
                return FindVisualParent<parentItem>(parentObject);
        }

        #endregion


        #region Ribbon Helpers

        public static Button AddButton(ResourceDictionary rd, string buttonName, RoutedEventHandler routedEventHandler, StackPanel stackPanel)
        {
            // The button is the object stored in the resource dictionary under that key, not a new
            // one. The cast throws if the key is missing or holds something other than a Button.
            Button btn = ((Button)(rd[buttonName]));
            btn.Click += new RoutedEventHandler(routedEventHandler);
            stackPanel.Children.Add(btn);
            return btn;
        }

        /// <summary>
        /// A null handler is allowed and leaves the item without a Click handler, as for a submenu
        /// header.
        /// </summary>
        public static MenuItem AddChildToMenu(MenuItem parentMenu, string childMenuHeader, RoutedEventHandler routedEventHandler)
        {
            var childMenu = new MenuItem();
            childMenu.Header = childMenuHeader;
            if (routedEventHandler != null)
            {
                childMenu.Click += new RoutedEventHandler(routedEventHandler);
            }
            parentMenu.Items.Add(childMenu);
            return childMenu;
        }

        // Add a child to a context menu and return it.
        public static MenuItem AddChildtoContextMenu(ContextMenu contextMenu, string menuHeader, RoutedEventHandler routedEventHandler)
        {
            return Util.AddChildtoContextMenu(contextMenu, menuHeader, routedEventHandler, true);
        }

        // Add a child to a context menu and return it.
        public static MenuItem AddChildtoContextMenu(ContextMenu contextMenu, string menuHeader, RoutedEventHandler routedEventHandler, bool bEnabled)
        {
            var childMenu = new MenuItem();
            childMenu.Header = menuHeader;
            if (routedEventHandler != null)
            {
                childMenu.Click += new RoutedEventHandler(routedEventHandler);
            }
            childMenu.IsEnabled = bEnabled;
            contextMenu.Items.Add(childMenu);
            return childMenu;
        }

        /// <summary>
        /// Builds the text sent to the document. The cancel prefix is added only while the editor
        /// is busy, and the trailing newline ends the command line. Logging under cipvalue happens
        /// whether or not sending succeeded, and is skipped when cipvalue is empty.
        /// </summary>
        public static void RunCommand(Document doc, string command, string cipvalue, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            string cmd = "";
            if (doc.Editor != null && doc.Editor.IsQuiescent == false)
            {
                cmd = "\x03\x03";//cancel out of any command in process
            }
            cmd = cmd + command + "\n";
            try
            {
                doc.SendStringToExecute(cmd, activate, wrapUpInactiveDoc, echoCommand);
            }
            catch
            {
                // RunCommand is used by the ribbon UI and we cannot pop dialogs up for the
                // action, so exceptions such as ArgumentNullException are swallowed here.
            }
            if (cipvalue.Length > 0)
                Util.CIPClickedLog(cipvalue);
        }

        /// <summary>
        /// Unlike the other overload, this one always adds the cancel prefix. It sends through the
        /// menu-string path, and only when the editor reports ready; otherwise the command is
        /// dropped silently, though logging still happens.
        /// </summary>
        public static void RunCommand(Document doc, string command, string cipvalue, bool echoCommand)
        {
            string cmd = "\x03\x03";
            cmd = cmd + command + "\n";
            try
            {
                if (Autodesk.AutoCAD.Internal.Utils.IsEditorReady == true)
                {
                    Autodesk.AutoCAD.Internal.Utils.SendMenuStringToExecute(doc, cmd, echoCommand);
                }
            }
            catch
            {
                // RunCommand is used by the ribbon UI and we cannot pop dialogs up for the
                // action, so exceptions such as ArgumentNullException are swallowed here.

                // In addition, @command can contain "\n;\n" and its behavior is unpredictable.
                // In some cases exceptions are thrown at SendMenuStringToExecute and we need
                // to catch them here not to crash the application.
            }
            if (cipvalue.Length > 0)
                Util.CIPClickedLog(cipvalue);
        }

        /// <summary>
        /// Does nothing unless CipUtils reports it is operational and the attribute value is
        /// non-empty. The three arguments come from named macro strings, followed by the caller's
        /// value.
        /// </summary>
        public static void CIPClickedLog(string sAttributeValue)
        {
            if (CipUtils.Instance().IsOperational() && sAttributeValue.Length > 0)
            {
                CipUtils.Instance().WaypointReachedWithStringAtt(
                    CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_CLICKED"),
                    CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_CLICKED"),
                    CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_CLICKED"),
                    sAttributeValue);
            }
        }

        /// <summary>
        /// Same pattern as CIPClickedLog, but uses the scroll-mode macro names.
        /// </summary>
        public static void CIPScrollModeLog(string sAttributeValue)
        {
            if (CipUtils.Instance().IsOperational() && sAttributeValue.Length > 0)
            {
                CipUtils.Instance().WaypointReachedWithStringAtt(
                    CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_SCROLL"),
                    CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_SCROLL"),
                    CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_SCROLL_MODE"),
                    sAttributeValue);
            }
        }

        /// <summary>
        /// Uses defaults of no activation, wrapping up an inactive document, and no echo.
        /// </summary>
        public static bool SendStringToExecute(string command)
        {
            return SendStringToExecute(command, false, true, false);
        }

        // Sends command to current foreground document
        public static bool SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // Abort if the command is empty.
            if (string.IsNullOrEmpty(command)) { return false; }

            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) { return false; }

            // A command must end in a space or newline to be submitted, so one space is added
            // otherwise. For example, "LINE" becomes "LINE " while "LINE\n" is sent unchanged.
            char lastChar = command[command.Length - 1];
            if (!((lastChar == ' ') || (lastChar == '\n')))
            {
                command += " ";
            }
            doc.SendStringToExecute(command, activate, wrapUpInactiveDoc, echoCommand);
            return true;
        }

        /// <summary>
        /// DockPosition carries an Anchored flag plus direction bits. Clearing Anchored leaves a
        /// value that is cast to Direction, which relies on those bits matching Direction's numeric
        /// values. A position without Anchored always maps to None.
        /// </summary>
        public static Autodesk.AutoCAD.Windows.Direction ParseDirection(DockPosition dock)
        {
            if (!dock.HasFlag(DockPosition.Anchored))
                return Autodesk.AutoCAD.Windows.Direction.None;

            return (Autodesk.AutoCAD.Windows.Direction)((int)dock & (~(int)DockPosition.Anchored));
        }

        /// <summary>
        /// Inverse of ParseDirection: None maps to Floating, and any other direction gets the
        /// Anchored bit added. ParseDirection of the result gives the original direction back.
        /// </summary>
        public static DockPosition ParseDockPosition(Autodesk.AutoCAD.Windows.Direction direction)
        {
            if (direction == Autodesk.AutoCAD.Windows.Direction.None)
                return DockPosition.Floating;

            return (DockPosition)((int)direction | (int)DockPosition.Anchored);
        }

        /// <summary>
        /// Builds tooltip data from the native handle and turns it into a ribbon tooltip. The
        /// result is wrapped in a help-enabled ToolTip that uses the system menu font. It returns
        /// null when either step yields nothing.
        /// </summary>
        public static object CreateCommandToolTip(IntPtr toolTipHandle)
        {
            var data = Autodesk.AutoCAD.Internal.Utils.CreateCommandToolTip(toolTipHandle) as CommandToolTipData;
            if (data == null)
            {
                return null;
            }

            // Autodesk.Windows visual element
            Autodesk.Windows.RibbonToolTip tooltip = ToolTipUtil.CreateToolTip(data);
            if (tooltip == null)
            {
                return null;
            }

            return new Autodesk.Internal.Windows.ToolTip() { 
                IsHelpEnabled = true, 
                FontFamily = SystemFonts.MenuFontFamily,
                FontSize = SystemFonts.MenuFontSize,
                FontStyle = SystemFonts.MenuFontStyle,
                FontWeight = SystemFonts.MenuFontWeight,
                Content = tooltip 
            };
        }

        /// <summary>
        /// Loaded from the resources on first read and cached in mVariesString; the getter is typed
        /// object even though the value is a string.
        /// </summary>
        public static object VariesString
        {
            get
            {
                if (mVariesString == null)
                {
                    mVariesString = ResxResource.GetString("Varies");
                }
                return mVariesString;
            }
        }

        static private string mVariesString = null;

        #endregion // Ribbon Helpers


        /// <summary>
        /// False when the application has no main window yet, as well as when that window is
        /// hidden.
        /// </summary>
        public static bool IsMainWindowVisible
        {
            get
            {
                var appWindow = Application.MainWindow;
                if (appWindow == null) return false;
                return appWindow.Visible;
            }
        }

        /// <summary>
        /// Compares the process that owns the foreground window with the current process. A zero
        /// thread id from GetWindowThreadProcessId means the call failed, and that case, like
        /// having no foreground window, reports inactive.
        /// </summary>
        public static bool IsApplicationActive()
        {
            var hWnd = Win32.GetForegroundWindow();

            if (hWnd == IntPtr.Zero)
            {
                return false;
            }

            int foregroundProcessId;

            if (Win32.GetWindowThreadProcessId(hWnd, out foregroundProcessId) == 0)
            {
                return false;
            }

            int currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;

            return foregroundProcessId == currentProcessId;
        }

        /// <summary>
        /// Keeps the given order and any duplicates; calling with no arguments gives an empty
        /// collection.
        /// </summary>
        public static StringCollection CreateStringCollection(params string[] texts)
        {
            var collection = new StringCollection();

            foreach (var text in texts)
            {
                collection.Add(text);
            }

            return collection;
        }

        /// <summary>
        /// Strips the extension only when it appears in extensionList, compared without regard to
        /// case. For example, "C:\\dwg\\plan.dwg" with [".dwg"] gives "plan", and gives "plan.dwg"
        /// with a null list. Any exception from FileInfo, such as invalid path characters, gives
        /// "".
        /// </summary>
        public static string GetFileNameWithoutExtension(string documentName, List<string> extensionList)
        {
            string result;
            try
            {
                // The documentName is not always supported as a file path e.g. Data Link Manager
                var fi = new FileInfo(documentName);
                string tmpFileName = fi.Name;
                string fiExt = fi.Extension;

                // For the document name with '.', System.IO.Path.GetFileNameWithoutExtension() throws exception like - "Illegal characters in path."
                // Hence, not using System.IO.Path.GetFileNameWithoutExtension()
                // For the valid tmpFileName, fi.Name is not returned with a trailing '.' hence, it can be safely used for fileName which has '.' 
                // otherwise the tmpFileName is returned as it is.
                // For example, for the fileName = "abc.", return tmpFileName = "abc"

                if (extensionList == null || !(extensionList.Exists(
                delegate(string s) { return s.Equals(fiExt, StringComparison.OrdinalIgnoreCase); })))
                {
                    return tmpFileName;
                }
                else
                {
                    // fiExt is taken from the name itself, so its last occurrence is the extension
                    // at the end; Remove drops everything from there on. The length check keeps a
                    // name without an extension intact.
                    int extensionInTheStringPosition = tmpFileName.LastIndexOf(fiExt);
                    if ((extensionInTheStringPosition != -1) && (fiExt.Length > 0))
                        result = tmpFileName.Remove(extensionInTheStringPosition);
                    else
                        result = tmpFileName;
                }
            }
            catch (System.Exception)
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Makes doc active and switches it to layoutName, writing a message and returning false in
        /// the block editor or in sketch-view mode. When the editor is busy, it only activates the
        /// document window and returns false if doc was not already active; otherwise it returns
        /// true without changing the layout.
        /// </summary>
        public static bool ActivateLayout(Document doc, string layoutName)
        {
            if (null == doc)
                return false;

            if (String.IsNullOrEmpty(layoutName))
                return false;

            DocumentCollection documents = Application.DocumentManager;
            if (doc.Editor != null && doc.Editor.IsQuiescent)
            {
                try
                {
                    try
                    {
                        if (documents.MdiActiveDocument != doc)
                        {
                            // The layout checks and the switch below work on the active document,
                            // so doc is made active first.
                            documents.MdiActiveDocument = doc;
                        }

                        if (Utils.IsDocumentInBlockEditor(doc) == true)
                        {
                            string ssCanNotSwitchLayoutInBlockEditor = ResxResource.GetString("QV_BeditLayoutSwitchNotAllowed");
                            ssCanNotSwitchLayoutInBlockEditor += "\n";
                            doc.Editor.WriteMessage(ssCanNotSwitchLayoutInBlockEditor);
                            return false;
                        }

                        // T is inferred as short from the default; if the variable is missing or
                        // not a short, the default 0 lets the switch continue.
                        if (Util.GetSysVarSafely("VIEWSKETCHMODE", (short)0) != 0)
                        {
                            string ssCanNotSwitchLayoutInSketchView = ResxResource.GetString("QV_ViewSketchLayoutSwitchNotAllowed");
                            ssCanNotSwitchLayoutInSketchView += "\n";
                            doc.Editor.WriteMessage(ssCanNotSwitchLayoutInSketchView);
                            return false;
                        }

                        // A minimized document window is maximized before the switch.
                        if (Autodesk.AutoCAD.Windows.Window.State.Minimized == doc.Window.WindowState)
                        {
                            doc.Window.WindowState = Autodesk.AutoCAD.Windows.Window.State.Maximized;
                        }
                        // Changing the current layout modifies the drawing, so the document is
                        // locked for the switch and the lock is released by the using block.
                        using (DocumentLock docLock = doc.LockDocument())
                        {
                            // CaptureOnLayoutSwitch is set only around the switch, and the outer
                            // finally clears it on every exit path, including the early returns
                            // and swallowed exceptions above.
                            Autodesk.AutoCAD.Internal.Utils.CaptureOnLayoutSwitch = true;
                            LayoutManager.Current.CurrentLayout = layoutName;
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        //We get even more detailed exception date here, if we need it.
                    }
                }
                finally
                {
                    Autodesk.AutoCAD.Internal.Utils.CaptureOnLayoutSwitch = false;
                }
            }
            else
            {
                if (documents.MdiActiveDocument != doc)
                {
                    Autodesk.AutoCAD.Internal.Utils.ActivateDocument(doc.Window.Handle);
                    return false;
                }
            }
            return true;
        }

        public static void GiveAcadFocus()
        {
            // Calls the Win32 SetFocus on the main AutoCAD window handle and ignores the returned
            // previous-focus handle.
            SetFocus(Application.MainWindow.Handle);
        }

        public static System.Drawing.Bitmap GetDefaultImageBitmap(DefaultImageType type)
        {
            // The X symbol image is the starting value, so eXSymbol and any value not named in the
            // switch both return it.
            System.Drawing.Bitmap defaultImage = Autodesk.AutoCAD.Windows.Properties.Resources.X_symbolImage;
            switch (type)
            {
                case DefaultImageType.eModel:
                    {
                        defaultImage = Autodesk.AutoCAD.Windows.Properties.Resources.ModelThumbImage;
                        break;
                    }
                case DefaultImageType.eLayout:
                    { 
                        defaultImage = Autodesk.AutoCAD.Windows.Properties.Resources.LayoutThumbImage;
                        break;
                    }
                case DefaultImageType.eXSymbol:
                    { 
                        break;
                    } 
            }
            return defaultImage;
        }

        ////Checks whether a given Dim style name is a child dimstyle.
        public static bool IsChildDimStyle(string dimName)
        {
            const string strTransOvrSuffix = "0",
                         strTolOvrSuffix = "2",
                         strAlt1OvrSuffix = "3",
                         strAlt2OvrSuffix = "4",
                         strLineLdrOvrSuffix = "6",
                         strSplnLdrOvrSuffix = "7",
                         strSeqArrOvrSuffix = "SF",
                         strSeqStartOvrSuffix = "SH",
                         strSeqEndOvrSuffix = "HC";

            // LastIndexOf means only the final '$' splits the name, so "A$B$2" has base "A$B" and
            // suffix "2".
            int dimsep = dimName.LastIndexOf('$');
            if (dimsep >= 0)
            {
                string baseName = dimName.Substring(0, dimsep), ovrSuffix = dimName.Substring(dimsep + 1);
                if (ovrSuffix == strTransOvrSuffix
                    || ovrSuffix == strTolOvrSuffix
                    || ovrSuffix == strAlt1OvrSuffix
                    || ovrSuffix == strAlt2OvrSuffix
                    || ovrSuffix == strLineLdrOvrSuffix
                    || ovrSuffix == strSplnLdrOvrSuffix
                    || ovrSuffix == strSeqArrOvrSuffix
                    || ovrSuffix == strSeqStartOvrSuffix
                    || ovrSuffix == strSeqEndOvrSuffix)
                {
                    DataItemCollection dimdata = ApplicationServices.Application.UIBindings.Collections["DIMSTYLE"];

                    // The scan stops at the first entry named either dimName or baseName. It
                    // returns true only when the base style comes before the full name in
                    // collection order; finding dimName first ends the loop and gives false.
                    foreach (ICustomTypeDescriptor ctd in dimdata)
                    {
                        var nm = ctd as INamedValue;
                        if (nm != null)
                        {
                            if (nm.Name == dimName)
                                break;
                            else if (nm.Name == baseName)
                                return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
