/*
 * The runtime of live preview. Initialize hooks mouse enter and leave on every framework element.
 * The first time the mouse enters an element, the evaluators give it its preview settings (target,
 * value, rule, delay) from existing bindings, from an ILivePreviewBindings data context, or from
 * the ribbon item and the preview context provider. While the mouse stays over an element that has
 * a target and whose rule allows it, the element is previewable; after its delay, on an idle
 * without a preview recording, it starts previewing: a host preview session opens and the value
 * goes to the target (a command target is executed with the value). Leaving the element, or its
 * value becoming EndPreview, ends the preview and closes the session, which undoes the changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview
{
    internal static class PreviewContextManager
    {
        private static bool mInitialized = false;
        private static List<IPreviewContextEvaluator> mEvaluators = null;
        private static PreviewMeasuringTimer<FrameworkElement> mTimer = new PreviewMeasuringTimer<FrameworkElement>();
        private static FrameworkElement mPreviewingElement = null;
        private static Autodesk.AutoCAD.EditorInput.LivePreview mPreviewSession = null;

        public static void Initialize()
        {
            if (mInitialized)
                return;
            mInitialized = true;

            EventManager.RegisterClassHandler(typeof(FrameworkElement), UIElement.MouseEnterEvent, new MouseEventHandler(OnMouseEnter), true);
            EventManager.RegisterClassHandler(typeof(FrameworkElement), UIElement.MouseLeaveEvent, new MouseEventHandler(OnMouseLeave), true);
            LivePreviewBindings.IsPreviewableChanged += OnIsPreviewableChanged;
            LivePreviewBindings.IsPreviewingChanged += OnIsPreviewingChanged;
            LivePreviewBindings.ValueChanged += OnValueChanged;
            mTimer.OnTime += OnTime;
        }

        /// <summary>
        /// Built on first use: the ribbon evaluators need the provider, which loads the context
        /// files; without a provider only the binding evaluators run.
        /// </summary>
        private static List<IPreviewContextEvaluator> Evaluators
        {
            get
            {
                if (mEvaluators == null)
                {
                    mEvaluators = new List<IPreviewContextEvaluator>();
                    mEvaluators.Add(new ExistingBindingsEvaluator());
                    mEvaluators.Add(new BindingsContextEvaluator());
                    IPreviewContextProvider provider = null;
                    try
                    {
                        provider = PreviewContextService.ContextProvider;
                    }
                    catch (System.Exception)
                    {
                    }
                    if (provider != null)
                    {
                        mEvaluators.Add(new RibbonListItemEvaluator<RibbonCombo, ComboBoxItem>(provider));
                        mEvaluators.Add(new RibbonToggleButtonEvaluator(provider));
                        mEvaluators.Add(new RibbonCommandItemEvaluator<RibbonCommandItem>(provider));
                    }
                }
                return mEvaluators;
            }
        }

        /// <summary>
        /// Runs the evaluator chain once per element; the first evaluator that handles it wins.
        /// </summary>
        internal static void Evaluate(FrameworkElement element)
        {
            if (LivePreviewBindings.IsEvaluated(element))
                return;
            LivePreviewBindings.SetIsEvaluated(element, true);
            foreach (IPreviewContextEvaluator evaluator in Evaluators)
            {
                if (evaluator.TryHandle(element))
                    break;
            }
        }

        /// <summary>
        /// An element can be previewed when it has a target and a value and its rule, if any,
        /// allows it now.
        /// </summary>
        internal static bool CanPreview(FrameworkElement element)
        {
            if (LivePreviewBindings.GetTarget(element) == LivePreviewBindings.EndPreview ||
                LivePreviewBindings.GetValue(element) == LivePreviewBindings.EndPreview)
                return false;
            ILivePreviewRule rule = LivePreviewBindings.GetRule(element);
            return rule == null || rule.IsPreviewAble;
        }

        private static void OnMouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            Evaluate(element);
            if (CanPreview(element))
                LivePreviewBindings.SetIsPreviewable(element, true);
        }

        private static void OnMouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            if (LivePreviewBindings.GetIsPreviewable(element))
                LivePreviewBindings.SetIsPreviewable(element, false);
        }

        private static void OnIsPreviewableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            if ((bool)e.NewValue)
            {
                // The delay is in milliseconds; the timer counts in ticks of 100 ns.
                short delay = LivePreviewBindings.GetPreviewDelay(element);
                mTimer.ResetTimer(element, delay > 0 ? delay * TimeSpan.TicksPerMillisecond : 0);
            }
            else
            {
                if (mTimer.Measurable == element)
                    mTimer.ClearTimer();
                if (LivePreviewBindings.GetIsPreviewing(element))
                    LivePreviewBindings.SetIsPreviewing(element, false);
            }
        }

        private static void OnTime(object sender, PreviewMeasuringEventArgs<FrameworkElement> e)
        {
            FrameworkElement element = e.Measurable;
            if (element != null && LivePreviewBindings.GetIsPreviewable(element) && CanPreview(element))
                LivePreviewBindings.SetIsPreviewing(element, true);
        }

        private static void OnIsPreviewingChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            if ((bool)e.NewValue)
                StartPreview(element);
            else if (element == mPreviewingElement)
                EndPreview();
        }

        private static void OnValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null || element != mPreviewingElement)
                return;
            // A new value while previewing is previewed afresh; EndPreview ends the preview.
            if (e.NewValue == LivePreviewBindings.EndPreview)
            {
                LivePreviewBindings.SetIsPreviewing(element, false);
            }
            else
            {
                EndPreview();
                StartPreview(element);
            }
        }

        private static void StartPreview(FrameworkElement element)
        {
            if (mPreviewingElement != null)
                EndPreview();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            mPreviewingElement = element;
            mPreviewSession = new Autodesk.AutoCAD.EditorInput.LivePreview(doc);
            object target = LivePreviewBindings.GetTarget(element);
            object value = LivePreviewBindings.GetValue(element);
            ICommand command = target as ICommand;
            if (command != null)
            {
                if (command.CanExecute(value))
                    command.Execute(value);
            }
            else
            {
                LivePreviewBindings.SetTarget(element, value);
            }
        }

        private static void EndPreview()
        {
            mPreviewingElement = null;
            if (mPreviewSession != null)
            {
                mPreviewSession.Dispose();
                mPreviewSession = null;
            }
        }
    }
}
