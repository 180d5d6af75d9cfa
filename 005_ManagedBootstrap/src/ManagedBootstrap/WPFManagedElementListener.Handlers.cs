using System;
using System.Windows;

namespace ManagedBootstrap
{
    partial class WPFManagedElementListener
    {
        // The element got a new size: the frame around it is laid out again.
        unsafe void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ModuleGlobals.RecalcCuiFrameLayout(mCuiFrame);
        }

        // The element's largest height changed: the frame manager lays the frame out within the new limit.
        unsafe void HandleMaxSizeChanged(object sender, EventArgs e)
        {
            ModuleGlobals.RecalcCuiFrameLayout(mCuiFrame);
        }
    }
}
