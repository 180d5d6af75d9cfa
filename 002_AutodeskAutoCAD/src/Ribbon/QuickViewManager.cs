/*
 * Base of the three quick view popups (drawings, layouts, ShowMotion). A manager owns one
 * QuickViewFrame at a time: InvokeQVCtrl creates it with the popup's number of levels, owned by the
 * main window, and hooks the frame and application events; the derived manager then puts its
 * control into the frame and shows it. On idle the data manager reports changes through the
 * UpdateData / UpdateMargin flags, which refresh the control once and are cleared. An unpinned popup
 * closes when the mouse leaves it. Closing the frame unhooks the events, frees the data and forgets
 * the frame, so a later InvokeQVCtrl builds a new one.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// The kinds of quick view popups.
    /// </summary>
    internal enum QuickViewManagerType
    {
        QMT_DOCUMENTS,
        QMT_LAYOUTS,
        QMT_SHOWMOTION
    }

    internal abstract class QuickViewManager
    {
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr SetFocusNative(IntPtr hWnd);

        protected QuickViewFrame mQVFrame = null;
        protected QuickViewDataManager mQVDataMgr = null;
        protected WindowInteropHelper mWih = null;
        protected bool mUpdateData = false;
        protected bool mUpdateMargin = false;

        private int mnLevel = 1;

        /// <summary>
        /// A popup of the given number of thumbnail levels.
        /// </summary>
        protected QuickViewManager(int nLevel)
        {
            mnLevel = nLevel;
        }

        /// <summary>
        /// The drawings popup has two levels (drawings and their layouts), the layouts popup one and
        /// the ShowMotion popup two (sequences and shots).
        /// </summary>
        protected QuickViewManager(QuickViewManagerType type)
            : this(type == QuickViewManagerType.QMT_LAYOUTS ? 1 : 2)
        {
        }

        /// <summary>
        /// The frame while the popup is open, else null.
        /// </summary>
        public QuickViewFrame QVFrame
        {
            get { return mQVFrame; }
        }

        /// <summary>
        /// Set when the thumbnails must be read again on the next idle.
        /// </summary>
        public bool UpdateData
        {
            get { return mUpdateData; }
            set { mUpdateData = value; }
        }

        /// <summary>
        /// Set when the control's placement must be recomputed on the next idle.
        /// </summary>
        public bool UpdateMargin
        {
            get { return mUpdateMargin; }
            set { mUpdateMargin = value; }
        }

        public static void SetFocus(IntPtr hWnd)
        {
            SetFocusNative(hWnd);
        }

        /// <summary>
        /// Creates the frame and hooks the events; does nothing while a frame is open.
        /// </summary>
        public virtual void InvokeQVCtrl()
        {
            if (mQVFrame != null)
            {
                return;
            }

            mQVFrame = new QuickViewFrame(mnLevel);
            mQVFrame.WindowStyle = WindowStyle.None;
            mQVFrame.ResizeMode = ResizeMode.NoResize;
            mQVFrame.ShowInTaskbar = false;
            mQVFrame.SizeToContent = SizeToContent.Width;

            mWih = new WindowInteropHelper(mQVFrame);
            mWih.Owner = AcadApp.MainWindow.Handle;

            mQVFrame.MouseLeave += new System.Windows.Input.MouseEventHandler(QuickViewFrame_MouseLeave);
            mQVFrame.Closing += new CancelEventHandler(QuickViewFrame_Closing);
            mQVFrame.Closed += new EventHandler(QuickViewFrame_Closed);

            AcadApp.Idle += new EventHandler(AcadApplication_Idle);
            AcadApp.SystemVariableChanged += new SystemVariableChangedEventHandler(AcadApplication_SystemVariableChanged);
            AcadApp.DocumentManager.DocumentDestroyed += new DocumentDestroyedEventHandler(DocCollection_DocumentDestroyed);
        }

        /// <summary>
        /// Closes the frame if one is open; the frame's Closed event does the cleanup.
        /// </summary>
        public virtual void CloseQVCtrl()
        {
            if (mQVFrame != null)
            {
                mQVFrame.Close();
            }
        }

        /// <summary>
        /// Enables or disables the popup, e.g. while a task started from it runs.
        /// </summary>
        protected void EnableQVFrame(bool bEnable)
        {
            if (mQVFrame != null)
            {
                mQVFrame.IsEnabled = bEnable;
            }
        }

        /// <summary>
        /// Shows the pin state on the control's pin button.
        /// </summary>
        protected void UpdateQVPinButtonState(bool bPin)
        {
            if (mQVFrame == null)
            {
                return;
            }

            QuickViewControl ctrl = mQVFrame.Content as QuickViewControl;
            if (ctrl != null)
            {
                ctrl.UpdatePinState(bPin);
            }
        }

        /// <summary>
        /// An unpinned popup closes when the mouse leaves it.
        /// </summary>
        protected virtual void QuickViewFrame_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mQVFrame == null)
            {
                return;
            }

            QuickViewControl ctrl = mQVFrame.Content as QuickViewControl;
            if (ctrl != null && !ctrl.IsPinned)
            {
                CloseQVCtrl();
            }
        }

        /// <summary>
        /// The popup does not close while its control is busy.
        /// </summary>
        protected virtual void QuickViewFrame_Closing(object sender, CancelEventArgs e)
        {
            QuickViewControl ctrl = mQVFrame != null ? mQVFrame.Content as QuickViewControl : null;
            if (ctrl != null && !ctrl.Idle)
            {
                e.Cancel = true;
            }
        }

        protected virtual void QuickViewFrame_Closed(object sender, EventArgs e)
        {
            AcadApp.Idle -= new EventHandler(AcadApplication_Idle);
            AcadApp.SystemVariableChanged -= new SystemVariableChangedEventHandler(AcadApplication_SystemVariableChanged);
            AcadApp.DocumentManager.DocumentDestroyed -= new DocumentDestroyedEventHandler(DocCollection_DocumentDestroyed);

            if (mQVFrame != null)
            {
                mQVFrame.MouseLeave -= new System.Windows.Input.MouseEventHandler(QuickViewFrame_MouseLeave);
                mQVFrame.Closing -= new CancelEventHandler(QuickViewFrame_Closing);
                mQVFrame.Closed -= new EventHandler(QuickViewFrame_Closed);
            }

            if (mQVDataMgr != null)
            {
                mQVDataMgr.FreeData();
            }

            mQVFrame = null;
            mWih = null;
        }

        protected virtual void AcadApplication_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
        }

        /// <summary>
        /// The data manager reports its changes first; the control is then refreshed once and the
        /// flags cleared.
        /// </summary>
        protected virtual void AcadApplication_Idle(object sender, EventArgs e)
        {
            if (mQVDataMgr != null)
            {
                mQVDataMgr.OnIdle();
            }

            if (mQVFrame == null || (!mUpdateData && !mUpdateMargin))
            {
                return;
            }

            QuickViewControl ctrl = mQVFrame.Content as QuickViewControl;
            if (ctrl != null)
            {
                ctrl.UpdateQuickViewUI(mUpdateData, mUpdateMargin);
            }

            mUpdateData = false;
            mUpdateMargin = false;
        }

        protected virtual void DocCollection_DocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
        }
    }
}
