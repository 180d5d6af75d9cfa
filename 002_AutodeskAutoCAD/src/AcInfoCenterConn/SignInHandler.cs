using System;
using System.Windows.Input;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class SignInHandler : ICommand
    {
        private EventHandler cc;
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged { add { cc += value; } remove { cc -= value; } }

        public void Execute(object parameter)
        {
            WSUtils.Login();
            // Raise the event
            if (cc != null)
            {
                cc.Invoke(this, new EventArgs());
            }
        }
    }
}
