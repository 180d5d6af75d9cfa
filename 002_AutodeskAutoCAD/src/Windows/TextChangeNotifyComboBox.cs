/*
 * A combo box that hands its text to the ribbon item in its DataContext when Enter is pressed or
 * keyboard focus leaves it. NotifyTextChanged passes Text on only if that item implements
 * IRibbonComboBoxTextChange. The IsNotifingTextChange flag blocks a second notice while the first
 * is still running.
 */
namespace Autodesk.AutoCAD.Windows
{
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows;
    using Autodesk.Windows;

    using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

    internal class TextChangeNotifyComboBox : ComboBox
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // base.OnKeyDown runs first, so the combo box has handled the key before the text is
            // sent.
            if(e.Key == Key.Return && !IsNotifingTextChange)
            {
                NotifyTextChanged();
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // NewValue false means keyboard focus has moved outside the control and all of its
            // parts.
            if((bool)e.NewValue == false && !IsNotifingTextChange)
            {
                NotifyTextChanged();
            }            
        }

        private IRibbonComboBoxTextChange GetIRibbonComboTextChange()
        {
            RibbonItem ribbonItem = this.DataContext as RibbonItem;
            if (ribbonItem == null)
            {
                return null;
            }
            else
            {
                // The result is null when the ribbon item doesn't implement the interface, and
                // then no notice is sent.
                return ribbonItem as IRibbonComboBoxTextChange;                
            }
        }

        #region Notification Stuff

        private bool mIsNotifingTextChange;
        public bool IsNotifingTextChange
        {
            get
            {
                return mIsNotifingTextChange;
            }
            set
            {
                mIsNotifingTextChange = value;
            }
        }

        private void NotifyTextChanged()
        {
            IRibbonComboBoxTextChange ribbonComboBoxTextChange = GetIRibbonComboTextChange();
            if (ribbonComboBoxTextChange != null)
            {
                IsNotifingTextChange = true;
                ribbonComboBoxTextChange.OnTextChanged(this.Text);
                IsNotifingTextChange = false;
            }
        }
        #endregion
    }
}
