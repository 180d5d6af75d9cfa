/*
 * Decides whether a WPF element belongs to a ribbon item that supports live preview and, if so,
 * attaches preview settings to it. The base evaluator finds the ribbon item from the element's
 * data context and looks up its control info by Id. Subclasses for list entries, command items and
 * toggle buttons supply a target binding and a value binding, which are packed with a rule and a
 * delay into a LivePreviewableSet. A generic one-shot timer raises OnTime on an AutoCAD Idle pass
 * once a given span has passed since it was last reset.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Automation;
using Autodesk.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    /// Sealed TryHandle fixes the order of lookups, and subclasses fill in only the element choice
    /// and the two bindings.
    /// </summary>
    internal abstract class RibbonContextEvaluatorBase<RibbonItem_Type> : ContextEvaluatorBase where RibbonItem_Type : RibbonItem
    {
        private IPreviewContextProvider mPreviewContextProvider;

        public RibbonContextEvaluatorBase(IPreviewContextProvider provider)
        {
            mPreviewContextProvider = provider;
        }

        /// <summary>
        /// Returns true only when every step yields a value: a ribbon item with a non-null Id,
        /// Simple control info, an effective element, a target binding and a value binding. The
        /// first null ends the method with false, and no properties are set.
        /// </summary>
        public sealed override bool TryHandle(FrameworkElement element)
        {
            Autodesk.Windows.RibbonItem ribbonItem = GetAncestorDataContext<RibbonItem_Type>(element);
            if (ribbonItem != null && ribbonItem.Id != null)
            {
                ILivePreviewControl contrlInfo = GetContrlInfo((RibbonItem_Type)ribbonItem);
                if (contrlInfo != null)
                {
                    FrameworkElement effectiveElement = null;
                    BindingBase bindingTarget = null;
                    BindingBase bindingValue = null;

                    if ((effectiveElement = GetEffectiveElement(element)) != null)
                    {
                        if ((bindingTarget = GetTargetBinding(effectiveElement, (RibbonItem_Type)ribbonItem)) != null)
                        {
                            if ((bindingValue = GetValueBinding(effectiveElement, (RibbonItem_Type)ribbonItem)) != null)
                            {
                                ILivePreviewRule rule = mPreviewContextProvider.GetPreviewRule(contrlInfo.Rule);
                                // When the rule named in the control info is not found, the
                                // "_DocPreviewAvailable" rule is used instead; a null from that
                                // lookup is passed on as it is.
                                if (rule == null)
                                    rule = mPreviewContextProvider.GetPreviewRule("_DocPreviewAvailable");
                                // The two bindings become the preview target and value, and the
                                // delay comes from the control info.
                                LivePreviewableSet pa = new LivePreviewableSet(bindingTarget, bindingValue, rule, contrlInfo.PreviewDelay);
                                SetLivePreviewProperties(effectiveElement, pa);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        protected abstract BindingBase GetTargetBinding(FrameworkElement element, RibbonItem_Type item);

        protected abstract BindingBase GetValueBinding(FrameworkElement element, RibbonItem_Type item);

        /// <summary>
        /// By default the element that receives the preview properties is the context root of the
        /// input element.
        /// </summary>
        protected virtual FrameworkElement GetEffectiveElement(FrameworkElement inputElement)
        {
            return GetContextRootElement(inputElement);
        }

        /// <summary>
        /// Control types other than Simple count as not found, so TryHandle reports the element as
        /// unhandled.
        /// </summary>
        protected ILivePreviewControl GetContrlInfo(RibbonItem_Type item)
        {
            ILivePreviewControl rst = mPreviewContextProvider.GetPreviewControl(item.Id);
            if (rst != null && rst.ControlType == PreviewControlType.Simple)
            {
                return rst;
            }
            return null;
        }

        /// <summary>
        /// With the flag set, a binding that points the item back at its own property is dropped.
        /// For example, "CurrentBinding" is checked against the path "Current" with the item as
        /// Source. Replace removes every occurrence of "Binding" from the name.
        /// </summary>
        protected BindingBase GetBinding(Autodesk.Windows.RibbonItem ribbonItem, string bindingName, bool bIgnoreDummyBinding)
        {
            BindingBase bb = GetBinding(ribbonItem, bindingName);
            return bIgnoreDummyBinding && IsDummyBinding(ribbonItem, bb as Binding, bindingName.Replace("Binding", "")) ? null : bb;
        }

        /// <summary>
        /// Reads the named property through TypeDescriptor with a case-insensitive Find. It returns
        /// null when the item or name is missing, the property is absent, or its value is not a
        /// BindingBase.
        /// </summary>
        protected BindingBase GetBinding(Autodesk.Windows.RibbonItem ribbonItem, string bindingName)
        {
            if (ribbonItem != null && !String.IsNullOrEmpty(bindingName))
            {
                PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(ribbonItem);
                if (propertyDescriptors != null)
                {
                    PropertyDescriptor p = propertyDescriptors.Find(bindingName, true);
                    if (p != null)
                    {
                        return p.GetValue(ribbonItem) as BindingBase;
                    }
                }
            }
            return null;
        }

        protected bool IsDummyBinding(object source, Binding binding, string bindingName)
        {
            return source != null && binding != null && binding.Source == source && binding.Path != null && binding.Path.Path == bindingName;
        }

        /// <summary>
        /// Bindings already OneWay, and null, are returned unchanged. Any other binding is copied
        /// before its Mode is changed, so the item's own binding keeps its mode.
        /// </summary>
        protected BindingBase GetOneWayBinding(Binding binding)
        {
            if (binding != null && binding.Mode != BindingMode.OneWay)
            {
                Binding binding1 = CloneBinding(binding);
                binding1.Mode = BindingMode.OneWay;
                return binding1;
            }
            return binding;
        }

        /// <summary>
        /// Copies only Path, IsAsync, Mode and one source, where Source wins over RelativeSource.
        /// Other settings such as Converter are not carried over.
        /// </summary>
        protected Binding CloneBinding(Binding binding)
        {
            Binding binding1 = new Binding();
            binding1.Path = binding.Path;
            if (binding.Source != null)
            {
                binding1.Source = binding.Source;
            }
            else if (binding.RelativeSource != null)
            {
                binding1.RelativeSource = binding.RelativeSource;
            }
            binding1.IsAsync = binding.IsAsync;
            binding1.Mode = binding.Mode;
            return binding1;
        }
    }

    /// <summary>
    /// Handles entries inside a ribbon list. The effective element is the surrounding container of
    /// ListItem_Type, and that container's DataContext is the entry itself.
    /// </summary>
    internal class RibbonListItemEvaluator<RibbonListItem_Type, ListItem_Type> : RibbonContextEvaluatorBase<RibbonListItem_Type>
        where RibbonListItem_Type : RibbonItem
        where ListItem_Type : FrameworkElement
    {
        public RibbonListItemEvaluator(IPreviewContextProvider provider) : base(provider) { }

        protected override FrameworkElement GetEffectiveElement(FrameworkElement inputElement)
        {
            return GetContainer<ListItem_Type>(inputElement);
        }

        /// <summary>
        /// Order of choice: the entry's command handler binding (made one-way if it is a Binding),
        /// then the list item's CurrentBinding, then a binding to the entry's command.
        /// Self-bindings are ignored at each step.
        /// </summary>
        protected override BindingBase GetTargetBinding(FrameworkElement container, RibbonListItem_Type item)
        {
            BindingBase cmdHandlerBinding = null;
            RibbonItem ribbonItem = container.DataContext as RibbonItem;
            if (ribbonItem != null)
            {
                cmdHandlerBinding = GetBinding(ribbonItem, "CommandHandlerBinding", true);
            }

            BindingBase bb1 = GetBinding(item, "CurrentBinding", true);
            // When both the entry's handler binding and the list's CurrentBinding exist, the
            // target is ambiguous, so null is returned and TryHandle gives up.
            if (cmdHandlerBinding != null && bb1 != null)
            {
                return null;
            }

            if (cmdHandlerBinding is Binding)
            {
                return GetOneWayBinding((Binding)cmdHandlerBinding);
            }
            
            if (cmdHandlerBinding != null)
            {
                return cmdHandlerBinding;
            }

            if (bb1 != null)
            {
                return bb1;
            }

            // ribbonItem can be null here when the container's DataContext is not a RibbonItem;
            // GetCommandContext then returns null.
            return GetCommandContext(ribbonItem);
        }

        /// <summary>
        /// Prefers the CommandHandler of a RibbonCommandItem and falls back to the item itself when
        /// it implements ICommand. It returns null when neither exists.
        /// </summary>
        private Binding GetCommandContext(RibbonItem ribbonItem)
        {
            System.Windows.Input.ICommand command = null;
            RibbonCommandItem rc = ribbonItem as RibbonCommandItem;
            if (rc != null)
            {
                command = rc.CommandHandler;
            }
            if (command == null)
            {
                command = ribbonItem as System.Windows.Input.ICommand;
            }
            
            if (command != null)
            {
                return CreateSourceBinding(command);
            }
            return null;
        }

        /// <summary>
        /// The preview value is the list entry bound as a source, taken from the container's
        /// DataContext.
        /// </summary>
        protected override BindingBase GetValueBinding(FrameworkElement container, RibbonListItem_Type item)
        {
            return CreateSourceBinding(container.DataContext);
        }
    }

    /// <summary>
    /// For command items, the item is itself the preview value.
    /// </summary>
    internal class RibbonCommandItemEvaluator<RibbonItem_Type> : RibbonContextEvaluatorBase<RibbonItem_Type>
        where RibbonItem_Type : RibbonCommandItem
    {
        public RibbonCommandItemEvaluator(IPreviewContextProvider provider) : base(provider) { }

        /// <summary>
        /// An item that is itself an ICommand is the target. Otherwise its CommandHandlerBinding is
        /// used, made one-way if it is a Binding. A null result makes TryHandle return false.
        /// </summary>
        protected override BindingBase GetTargetBinding(FrameworkElement container, RibbonItem_Type item)
        {
            if (item is System.Windows.Input.ICommand)
            {
                return CreateSourceBinding(item);
            }

            if (item.CommandHandlerBinding is Binding)
            {
                return GetOneWayBinding(item.CommandHandlerBinding as Binding);
            }
            return item.CommandHandlerBinding;
        }

        protected override BindingBase GetValueBinding(FrameworkElement container, RibbonItem_Type item)
        {
            return CreateSourceBinding(item);
        }
    }
    internal class RibbonToggleButtonEvaluator : RibbonContextEvaluatorBase<RibbonToggleButton>
    {
        public RibbonToggleButtonEvaluator(IPreviewContextProvider provider) : base(provider) { }

        /// <summary>
        /// The target is the button's IsChecked binding, read through its RibbonCommandItem type.
        /// </summary>
        protected override BindingBase GetTargetBinding(FrameworkElement container, RibbonToggleButton item)
        {
            return ((RibbonCommandItem)item).IsCheckedBinding;
        }

        /// <summary>
        /// Binds IsChecked on the nearest ToggleButton container, or on the ribbon item if there is
        /// none, one-way and through ReverseBooleanConverter. The previewed value is therefore the
        /// opposite of the current checked state.
        /// </summary>
        protected override BindingBase GetValueBinding(FrameworkElement container, RibbonToggleButton item)
        {
            Binding bindingValue = new Binding("IsChecked");
            System.Windows.Controls.Primitives.ToggleButton tb = GetContainer<System.Windows.Controls.Primitives.ToggleButton>(container);
            if (tb != null)
            {
                bindingValue.Source = tb;
            }
            else
            {
                bindingValue.Source = item;
            }
            bindingValue.Mode = BindingMode.OneWay;
            bindingValue.Converter = new Autodesk.AutoCAD.Ribbon.ReverseBooleanConverter();
            return bindingValue;
        }
    }

    /// <summary>
    /// Carries the object whose timer ran out to OnTime handlers.
    /// </summary>
    internal class PreviewMeasuringEventArgs<TMeasurable> : EventArgs where TMeasurable : class
    {
        private TMeasurable mMeasurable;

        public PreviewMeasuringEventArgs(TMeasurable measurable)
        {
            mMeasurable = measurable;
        }

        public TMeasurable Measurable
        {
            get { return mMeasurable; }
        }
    }

    /// <summary>
    /// One-shot delay measured on AutoCAD Idle events instead of a clock thread, so OnTime is
    /// raised from the Idle handler.
    /// </summary>
    internal class PreviewMeasuringTimer<TMeasurable> where TMeasurable : class
    {
        public PreviewMeasuringTimer() { }
        public PreviewMeasuringTimer(TMeasurable measurable, long timeSpan)
        {
            ResetTimer(measurable, timeSpan);
        }

        public event EventHandler<PreviewMeasuringEventArgs<TMeasurable>> OnTime;
        private TMeasurable mMeasurable = default(TMeasurable);
        /// <summary>
        /// Both values are DateTime ticks of 100 ns. A span of 5,000,000 is half a second.
        /// </summary>
        private long mMouseEventTick = 0;
        private long mTimeSpan = 0;

        /// <summary>
        /// Clears any earlier subscription first, so the Idle handler is never attached twice. A
        /// null measurable leaves the timer stopped.
        /// </summary>
        public void ResetTimer(TMeasurable measurable, long timeSpan)
        {
            ClearTimer();
            mMeasurable = measurable;
            if (mMeasurable != null)
            {
                mTimeSpan = timeSpan;
                mMouseEventTick = DateTime.Now.Ticks;
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += this.AcadApplication_Idle;
            }
        }

        private void AcadApplication_Idle(Object sender, EventArgs e)
        {
            // With a span of 5,000,000, the first Idle pass more than 0.5 s after the reset fires.
            // While a preview is recording, firing waits for a later pass.
            if (DateTime.Now.Ticks - mMouseEventTick > mTimeSpan && !Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording())
            {
                if (OnTime != null)
                {
                    OnTime(this, new PreviewMeasuringEventArgs<TMeasurable>(mMeasurable));
                }
                // Clearing after raising the event makes the timer fire once per reset.
                ClearTimer();
            }
        }

        /// <summary>
        /// Unsubscribes only when a measurable is set, matching the condition under which
        /// ResetTimer subscribed, and returns all fields to their empty state.
        /// </summary>
        public void ClearTimer()
        {
            if (mMeasurable != null)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= this.AcadApplication_Idle;
                mMeasurable = default(TMeasurable);
                mMouseEventTick = 0;
                mTimeSpan = 0;
            }
        }

        public TMeasurable Measurable
        {
            get { return mMeasurable; }
        }
    }

    /// <summary>
    /// Read-only holder that TryHandle attaches to the element as its live-preview settings.
    /// </summary>
    internal class LivePreviewableSet : ILivePreviewAble
    {
        public LivePreviewableSet(object target, object value, ILivePreviewRule rule, short delayTime)
        {
            this.PreviewTarget = target;
            this.PreviewValue = value;
            this.PreviewRule = rule;
            this.PreviewDelay = delayTime;
        }

        public object PreviewTarget { get; private set; }

        public object PreviewValue { get; private set; }

        public ILivePreviewRule PreviewRule { get; private set; }

        public short PreviewDelay { get; private set; }
    }
}
