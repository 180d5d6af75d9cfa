/*
 * Hooks a WPF element's SizeChanged event and value changes of its MaxHeight property to handlers
 * on this class, next to a pointer to a native frame. Detach removes both subscriptions. Changes
 * to other size limits, such as MaxWidth, raise nothing here.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.ComponentModel;

namespace ManagedBootstrap
{
    partial class WPFManagedElementListener
    {
        unsafe WPFManagedCUIFrame* mCuiFrame;
        EventHandler mHandler;
        SizeChangedEventHandler mSizeChangedHandler;

        FrameworkElement mElement;

        unsafe public WPFManagedElementListener(FrameworkElement element, WPFManagedCUIFrame* cuiFrame)
        {
            mCuiFrame = cuiFrame;
            mHandler = null;
            mSizeChangedHandler = null;
            mElement = element;

            mSizeChangedHandler = new SizeChangedEventHandler(HandleSizeChanged);
            mElement.SizeChanged += mSizeChangedHandler;

            // MaxHeight is a dependency property with no ordinary change event, so a property
            // descriptor registers for changes on this one element.
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(FrameworkElement.MaxHeightProperty, typeof(FrameworkElement));
            EventHandler evHandler = new EventHandler(HandleMaxSizeChanged);
            mHandler = evHandler;
            dpd.AddValueChanged(mElement, evHandler);
        }

        public void Detach()
        {
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(FrameworkElement.MaxHeightProperty, typeof(FrameworkElement));
            EventHandler evHandler = new EventHandler(HandleMaxSizeChanged);
            mHandler = evHandler;
            dpd.RemoveValueChanged(mElement, evHandler);

            // The stored delegate is reused here because it is the same instance that was added in
            // the constructor.
            mElement.SizeChanged -= mSizeChangedHandler;
        }
    }
}
