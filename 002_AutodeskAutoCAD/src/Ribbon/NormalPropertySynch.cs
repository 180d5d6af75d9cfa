/*
 * Keeps a plain CLR property on one or more objects in step with a WPF binding by routing it
 * through a BindingSource. ProvideValue binds a BindingSource to the stored binding, returns its
 * current value, and schedules a hook on the target's PropertyChanged. Binding changes reach the
 * property by reflection through CustomBindingValueChanged. Property changes reach the
 * BindingSource through NormalPropertyChanged, but only when the binding mode writes to its
 * source. The two flags in mSettingFlags stop each direction from echoing back into the other.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Markup;
using System.Reflection;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Automation;

using Autodesk.AutoCAD.Internal;


namespace Autodesk.AutoCAD.Ribbon
{
    internal class NormalPropertySynch : PropertySynchBase
    {
        public NormalPropertySynch(object targetObj, PropertyInfo targetProperty, BindingBase binding)
            : base(targetObj, targetProperty, binding)
        {

        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget provideValueTarget = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (provideValueTarget == null)
                return null;
            if (mCustomBinding == null)
                mCustomBinding = new BindingSource();
            CustomBindingInit(mCustomBinding);
 
            // The hook is queued at DataBind priority and holds the target only through a
            // WeakReference, so the pending call does not keep it alive; if the target is
            // collected first, nothing is hooked.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            if (dispatcher != null)
                dispatcher.BeginInvoke(new Action<WeakReference>(HookPropertyChanged), DispatcherPriority.DataBind, new object[] { new WeakReference(provideValueTarget.TargetObject) });
            else
                HookPropertyChanged(provideValueTarget.TargetObject as INotifyPropertyChanged);
            return this.mCustomBinding.Value;
        }
        private void HookPropertyChanged(WeakReference refINotify)
        {
            if (refINotify == null || !refINotify.IsAlive)
                return;
            INotifyPropertyChanged iNotify = refINotify.Target as INotifyPropertyChanged;
            HookPropertyChanged(iNotify);
        }
        private void HookPropertyChanged(INotifyPropertyChanged iNotify)
        {
            if (iNotify != null)
                iNotify.PropertyChanged += new PropertyChangedEventHandler(NormalPropertyChanged);

        }
        private void CustomBindingInit(BindingSource customBinding)
        {
            BindingOperations.SetBinding(customBinding, BindingSource.BindingValueProperty, this.Binding);
            customBinding.ValueChanged += new DependencyPropertyChangedEventHandler(CustomBindingValueChanged);
        }
        /// <summary>
        /// A copied ribbon item is hooked too, so edits made on the copy also reach the binding.
        /// </summary>
        public override void OnObjectCloned(ObjectClonedEventArgs e)
        {
            if (e != null && e.Target != null)
                HookPropertyChanged(e.Target as INotifyPropertyChanged);
        }
        /// <summary>
        /// Ignored when the change was raised by NormalPropertyChanged's own write, or when the
        /// property cannot be written. The NormalProperty flag stays set while the hooked objects
        /// are written, so the PropertyChanged they raise is not sent back into the BindingSource.
        /// </summary>
        private void CustomBindingValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsOnSetting(SettingFlag.DependencyProperty))
                return;
            System.Reflection.PropertyInfo pInfo = this.Property as System.Reflection.PropertyInfo;
            if (pInfo == null || !pInfo.CanWrite)
                return;

            mSettingFlags |= SettingFlag.NormalProperty;
            this.TraverseHookedObjects(OnValueChangedTraversing, e.NewValue);
            mSettingFlags &= (~SettingFlag.NormalProperty);
        }
        /// <summary>
        /// The == here compares object references, so the write is skipped only when the stored
        /// value is the very same object.
        /// </summary>
        private void OnValueChangedTraversing(object targetObject, object newValue)
        {
            PropertyInfo pInfo = this.Property as PropertyInfo;
            if (pInfo.GetValue(targetObject, null) == newValue)
                return;
            pInfo.SetValue(targetObject, newValue, null);
        }
        /// <summary>
        /// A null argument passes the name test, and other property names are ignored. The sender's
        /// value goes into the BindingSource only when the binding writes to its source and the
        /// value differs by Equals.
        /// </summary>
        private void NormalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyInfo pInfo = this.Property as PropertyInfo;
            if (IsOnSetting(SettingFlag.NormalProperty))
                return;

            if (e != null && !string.Equals(e.PropertyName, pInfo.Name))
                return;

            DependencyProperty valueProperty = BindingSource.BindingValueProperty;
            if (valueProperty.ReadOnly)
                return;
            if (!IsToSourceBinding())
                return;

            if (sender != null)
            {
                object value = pInfo.GetValue(sender, null);
                if (!object.Equals(value, this.mCustomBinding.GetValue(valueProperty)))
                {
                    // The DependencyProperty flag makes CustomBindingValueChanged skip the change
                    // this write raises, so the value is not pushed back onto the objects.
                    mSettingFlags |= SettingFlag.DependencyProperty;
                    this.mCustomBinding.SetValue(valueProperty, value);
                    mSettingFlags &= (~SettingFlag.DependencyProperty);
                }
            }
        }
        /// <summary>
        /// TwoWay and OneWayToSource write back. Default defers to the metadata, whose
        /// BindsTwoWayByDefault is false, so it returns false, as do OneWay and OneTime.
        /// </summary>
        private bool IsToSourceBinding()
        {
            DependencyProperty valueProperty = BindingSource.BindingValueProperty;

            BindingMode mode = this.GetBindingMode();
            if (mode == BindingMode.OneWayToSource || mode == BindingMode.TwoWay)
                return true;

            if (mode == BindingMode.Default)
            {
                FrameworkPropertyMetadata meta = valueProperty.GetMetadata(mCustomBinding) as FrameworkPropertyMetadata;
                if (meta != null)
                    return meta.BindsTwoWayByDefault;
            }

            return false;
        }

        /// <summary>
        /// A Binding or MultiBinding gives its Mode directly. For a PriorityBinding the first
        /// active expression decides, and only if it comes from a plain Binding; otherwise, or with
        /// nothing bound, the result stays OneWay.
        /// </summary>
        private BindingMode GetBindingMode()
        {
            DependencyProperty valueProperty = BindingSource.BindingValueProperty;
            Binding binding = null;
            MultiBinding multiBinding = null;
            PriorityBindingExpression priorityBinding = null;
            BindingMode resultMode = BindingMode.OneWay;
           
            if ((binding = BindingOperations.GetBinding(mCustomBinding, valueProperty)) != null)
                resultMode =  binding.Mode;
            else if ((multiBinding = BindingOperations.GetMultiBinding(mCustomBinding, valueProperty)) != null)
                resultMode =  multiBinding.Mode;
            else if ((priorityBinding = BindingOperations.GetPriorityBindingExpression(mCustomBinding, valueProperty))!=null)
            {
                foreach (BindingExpressionBase expression in priorityBinding.BindingExpressions)
                {
                    if (expression.Status == BindingStatus.Active)
                    {
                        binding = expression.ParentBindingBase as Binding;
                        if (binding == null)
                            break;
                        resultMode = binding.Mode;
                        break;
                    }
                }
            }
            return resultMode;
        }
        [Flags]
        enum SettingFlag 
        { 
            None = 0,
            NormalProperty = 0x01,
            DependencyProperty = 0x02
        }
        /// <summary>
        /// True only when every bit in flags is set, so None always matches.
        /// </summary>
        private bool IsOnSetting(SettingFlag flags)
        {
            return ((mSettingFlags & flags) == flags);
        }

        private SettingFlag mSettingFlags = SettingFlag.None;
        private BindingSource mCustomBinding = null;
    }
}
