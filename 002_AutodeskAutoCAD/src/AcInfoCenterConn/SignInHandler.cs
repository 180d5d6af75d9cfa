/*
 * A WPF command that always reports itself executable; executing it calls WSUtils.Login and then
 * raises CanExecuteChanged so bound controls requery their state.
 */
using System;
using System.Windows.Input;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class SignInHandler : ICommand
    {
        /// <summary>
        /// Backing delegate for the explicit CanExecuteChanged accessors below; Execute raises it
        /// after login.
        /// </summary>
        private EventHandler mCanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged { add { mCanExecuteChanged += value; } remove { mCanExecuteChanged -= value; } }

        public void Execute(object parameter)
        {
            WSUtils.Login();
            // Raise the event
            if (mCanExecuteChanged != null)
            {
                mCanExecuteChanged.Invoke(this, new EventArgs());
            }
        }
    }
}
