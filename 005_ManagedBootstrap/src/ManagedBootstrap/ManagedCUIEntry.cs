/*
 * A base entry holds the action and reads its checked and visible state straight from it, while
 * enabled defaults to true. The content entry also keeps the dockable content, whose ContentType
 * it reads on each access.
 */
using System;
using System.Runtime.InteropServices;

using CSharpUtilities;
using MaxCustomControls;

namespace ManagedBootstrap
{
    abstract class ManagedCUIEntry
    {
        private ICuiAction mAction;
        public ManagedCUIEntry(ICuiAction aAction)
        {
            mAction = aAction;
        }

        public ICuiAction Action
        {
            get { return mAction; }
        }

        public abstract void Execute();
        public abstract void ExecuteAtStartup();

        /// <summary>
        /// Subclasses may override this. The action entry asks its notifier's CanExecute instead.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsEnabled()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsChecked()
        {
            return mAction.IsChecked;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsVisible()
        {
            return mAction.IsVisible;
        }
    }

    partial class ManagedCUIContentEntry : ManagedCUIEntry
    {
        private ICuiDockableContent mContent;
        private String mWindowTitle;

        public ManagedCUIContentEntry(ICuiDockableContent aCUIFrameContent)
            : base(aCUIFrameContent)
        {
            mContent = aCUIFrameContent;
        }

        public ICuiDockableContent CuiDockableContent
        {
            get { return mContent; }
        }

        public Type ContentType
        {
            get { return mContent.ContentType; }
        }
    }
}
