/*
 * Declares the attached properties a WPF element uses to take part in live preview: whether it is
 * previewable, its preview value and two-way target, whether a preview is running, an evaluation
 * mark, a rule and a delay. Each property has static accessors that take the element as an
 * argument. The four with change callbacks forward every change to a matching internal static
 * event, so other code in the assembly can react without attaching handlers to each element.
 * EndPreview is a shared sentinel object used as the default for Value and Target.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview
{
    public class LivePreviewBindings : DependencyObject
    {
        /// <summary>
        /// This object is compared by reference, and a fresh object can't equal any real value. So
        /// when Value or Target holds it, there is no preview value, and that state stays distinct
        /// from a bound null.
        /// </summary>
        public readonly static object mEndPreview = new object();
        public static readonly DependencyProperty IsPreviewableProperty = DependencyProperty.RegisterAttached(
            "IsPreviewable", typeof(bool), typeof(LivePreviewBindings), new UIPropertyMetadata(false, IsPreviewableChangedCallback));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value", typeof(object), typeof(LivePreviewBindings), new UIPropertyMetadata(mEndPreview, ValueChangedCallback));
        /// <summary>
        /// Two-way by default, so a binding placed on Target writes preview values back to its
        /// source without setting Mode.
        /// </summary>
        public static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached(
            "Target", typeof(object), typeof(LivePreviewBindings), new FrameworkPropertyMetadata(mEndPreview, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TargetChangedCallback));
        public static readonly DependencyProperty IsPreviewingProperty = DependencyProperty.RegisterAttached(
            "IsPreviewing", typeof(bool), typeof(LivePreviewBindings), new UIPropertyMetadata(false, IsPreviewingChangedCallback));
        /// <summary>
        /// Exposed through IsEvaluated and SetIsEvaluated rather than Get/Set names, and raises no
        /// change event.
        /// </summary>
        public static readonly DependencyProperty IsMarkedProperty = DependencyProperty.RegisterAttached(
            "IsMarked", typeof(bool), typeof(PreviewContextManager), new UIPropertyMetadata(false));
        public static readonly DependencyProperty RuleProperty = DependencyProperty.RegisterAttached(
            "Rule", typeof(ILivePreviewRule), typeof(LivePreviewBindings), new UIPropertyMetadata(null));
        /// <summary>
        /// GetPreviewDelay returns -1 for any element that has no delay from any value source.
        /// </summary>
        public static readonly DependencyProperty PreviewDelayProperty = DependencyProperty.RegisterAttached(
            "PreviewDelay", typeof(short), typeof(LivePreviewBindings), new UIPropertyMetadata((short)-1));

        public static bool GetIsPreviewable(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPreviewableProperty);
        }

        public static void SetIsPreviewable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPreviewableProperty, value);
        }

        /// <summary>
        /// Static helper for the attached Value property; it takes the element as its argument,
        /// unlike the inherited instance GetValue, which takes a DependencyProperty.
        /// </summary>
        public static object GetValue(DependencyObject obj)
        {
            return obj.GetValue(ValueProperty);
        }

        public static void SetValue(DependencyObject obj, object value)
        {
            obj.SetValue(ValueProperty, value);
        }

        public static object GetTarget(DependencyObject obj)
        {
            return obj.GetValue(TargetProperty);
        }

        public static void SetTarget(DependencyObject obj, object value)
        {
            obj.SetValue(TargetProperty, value);
        }

        public static bool GetIsPreviewing(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPreviewingProperty);
        }

        public static void SetIsPreviewing(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPreviewingProperty, value);
        }

        public static bool IsEvaluated(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMarkedProperty);
        }

        public static void SetIsEvaluated(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMarkedProperty, value);
        }

        public static ILivePreviewRule GetRule(DependencyObject obj)
        {
            return (ILivePreviewRule)obj.GetValue(RuleProperty);
        }

        public static void SetRule(DependencyObject obj, ILivePreviewRule value)
        {
            obj.SetValue(RuleProperty, value);
        }

        public static short GetPreviewDelay(DependencyObject obj)
        {
            return (short)obj.GetValue(PreviewDelayProperty);
        }

        public static void SetPreviewDelay(DependencyObject obj, short value)
        {
            obj.SetValue(PreviewDelayProperty, value);
        }

        /// <summary>
        /// Returns the same instance as mEndPreview, so reference comparisons against either agree.
        /// </summary>
        public static object EndPreview
        {
            get
            {
                return mEndPreview;
            }
        }

        /// <summary>
        /// These static events are shared by all elements. The sender passed to handlers is the
        /// element whose property changed, and e carries the old and new values.
        /// </summary>
        internal static event DependencyPropertyChangedEventHandler IsPreviewableChanged;
        internal static event DependencyPropertyChangedEventHandler ValueChanged;
        internal static event DependencyPropertyChangedEventHandler TargetChanged;
        internal static event DependencyPropertyChangedEventHandler IsPreviewingChanged;

        /// <summary>
        /// Runs after WPF stores the new value and only forwards the change when
        /// IsPreviewableChanged has subscribers; otherwise it does nothing.
        /// </summary>
        static void IsPreviewableChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (IsPreviewableChanged != null)
            {
                IsPreviewableChanged(d, e);
            }
 
        }

        static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(d, e);
            }
        }

        static void TargetChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (TargetChanged != null)
            {
                TargetChanged(d, e);
            }
        }
        static void IsPreviewingChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (IsPreviewingChanged != null)
            {
                IsPreviewingChanged(d, e);
            }
        }
    }
}
