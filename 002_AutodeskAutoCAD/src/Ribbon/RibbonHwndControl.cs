/*
 * A ribbon item that hosts a native window control, loaded by name from a module. When the host
 * asks for the window, BuildWindowCore creates the control through RibbonData and registers the
 * handle for rendering. If creation fails, it falls back to a placeholder window with an error
 * tooltip. DestroyWindowCore destroys the window. ControlName and Module are change-notifying
 * settings that CopyFrom carries from one instance to another.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using Autodesk.AutoCAD.Internal.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class RibbonHwndControl : Autodesk.Windows.RibbonHwnd
    {
        private string mControlName;
        private string mModule;

        /// <summary>
        /// This property specifies the name of the control within the assembly that is to be hosted within this item.
        /// </summary>
        [System.ComponentModel.DefaultValue((string)null)]
        public string ControlName
        {
            get
            {
                return mControlName;
            }
            set
            {
                // Assigning the same value returns early, so no notification is raised.
                if (mControlName == value)
                    return;

                mControlName = value;
                NotifyPropertyChanged("ControlName");
            }
        }

        /// <summary>
        /// This property specifies the path to the dll that contains the specified control that will be hosted within this item.
        /// </summary>
        [System.ComponentModel.DefaultValue((string)null)]
        public string Module
        {
            get
            {
                return mModule;
            }
            set
            {
                if (mModule == value)
                    return;

                mModule = value;
                NotifyPropertyChanged("Module");
            }
        }

        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            base.CopyFrom(source);

            RibbonHwndControl hwndControl = source as RibbonHwndControl;
            if (null == hwndControl)
                return;

            ControlName = hwndControl.ControlName;
            Module = hwndControl.Module;
        }

        protected override System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent)
        {
            IntPtr ptr = IntPtr.Zero;

            // An empty ControlName skips creation and goes straight to the placeholder.
            if (!string.IsNullOrEmpty(ControlName))
                ptr = RibbonData.CreateHwndControl(ControlName, Module, hwndParent.Handle);
            if (IntPtr.Zero == ptr)
            {
                ptr = RibbonData.CreateInvalidHwndControl(hwndParent.Handle);
                // The tooltip names both the control and the module, so the failure is visible on
                // the ribbon itself.
                ToolTip = string.Format("Failed to create control '{0}' in assembly '{1}'", ControlName, Module);
            }

            // If even the placeholder fails, an empty HandleRef is returned and nothing is
            // registered for rendering.
            if (IntPtr.Zero == ptr)
                return new HandleRef();

            RibbonServices.EnableItemForRender(this, ptr);

            // HandleRef pairs the native handle with this item, keeping the item reachable while
            // the handle is in use by interop calls.
            return new HandleRef(this, ptr);
        }

        [Obsolete]
        protected override Size GetWindowSize(HandleRef hwnd)
        {
            return RibbonData.GetWindowSize(hwnd.Handle);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            Win32.DestroyWindow(hwnd.Handle);
        }
    }
}
