/*
 * A ribbon toggle button that acts as its own WPF ICommand and runs an AutoCAD menu macro in the
 * active drawing. Its handler is set to itself on initialization or copy, so a click reaches
 * Execute. Execute clears the check, may check it again from a DIESEL expression, sends the macro
 * with the owning panel's title, returns focus to the drawing and raises CanExecuteChanged.
 * UserData, which is the system variable value if set and otherwise the macro id, defines equality
 * between buttons. When an automation bit of *QAFLAGS is set, checking the button runs the macro
 * and unchecks it again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Ribbon
{
    public class RibbonCommandButton : Autodesk.Windows.RibbonToggleButton, ICommand
    {
        private string mMenuMacro;
        private string mMenuMacroId;
        /// <summary>
        /// Takes precedence over mMenuMacroId in UserData, and so in Equals.
        /// </summary>
        private object mSystemVariableValue;

        public event EventHandler CanExecuteChanged;

        public RibbonCommandButton()
        {
            IsThreeState = false;
            IsCheckable = false;
        }

        public RibbonCommandButton(object value)
        {
            IsThreeState = false;
            IsCheckable = false;
            mSystemVariableValue = value;
        }

        /// <summary>
        /// A null or empty macro throws ArgumentNullException.
        /// </summary>
        public RibbonCommandButton(string sMenuMacro, string sMenuMacroId)
        {
            if (string.IsNullOrEmpty(sMenuMacro))
            {
                throw new ArgumentNullException("menuMacro");
            }
            mMenuMacro = sMenuMacro;
            mMenuMacroId = sMenuMacroId;
        }

        [DefaultValue((string)null)]
        public string Macro
        {
            get
            {
                return mMenuMacro;
            }
            set
            {
                // Notification is raised only on an actual change; SystemVariableValue below
                // raises none.
                if (Macro != value)
                {
                    mMenuMacro = value;
                    NotifyPropertyChanged("Macro");
                }
            }
        }

        [DefaultValue((string)null)]
        public string MenuMacroId
        {
            get
            {
                return mMenuMacroId;
            }
            set
            {
                if (MenuMacroId != value)
                {
                    mMenuMacroId = value;
                    NotifyPropertyChanged("MenuMacroId");
                }
            }
        }

        [DefaultValue((string)null)]
        public object SystemVariableValue
        {
            get
            {
                return mSystemVariableValue;
            }
            set
            {
                mSystemVariableValue = value;
            }
        }

        public string DieselString { get; set; }

        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            base.CopyFrom(source);

            // After the base copy, Macro is carried over only from a RibbonCommandButton source,
            // and the copy then handles its own commands.
            RibbonCommandButton command = source as RibbonCommandButton;
            if (command == null)
                return;

            Macro = command.Macro;

            CommandHandler = this;

            // If the source's handler binding points back at the source's own CommandHandler
            // property, this copy's binding is cleared, so its clicks are not routed to the
            // source.
            System.Windows.Data.BindingBase commandHandlerBinding = command.CommandHandlerBinding;
            if (IsAirLookDummyBinding(command, commandHandlerBinding as System.Windows.Data.Binding, "CommandHandler"))
                CommandHandlerBinding = null;
        }

        /// <summary>
        /// True only when the binding's Source is exactly the given object and its path names the
        /// given property.
        /// </summary>
        private bool IsAirLookDummyBinding(object source, System.Windows.Data.Binding binding, string bindingName)
        {
            return null != source && null != binding && source == binding.Source && null != binding.Path && binding.Path.Path == bindingName;
        }

        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);

            // A button claims itself only when it has neither a handler nor a binding, so one set
            // in markup or by CopyFrom is kept.
            if (null == CommandHandler && null == CommandHandlerBinding)
                CommandHandler = this;
        }

        /// <summary>
        /// Always true, so this button never disables its own command.
        /// </summary>
        [Obsolete]
        public bool CanExecute(object obj)
        {
            return true;
        }

        [Obsolete]
        public void Execute(object obj)
        {
            // Unchecking first means a click ends unchecked unless the DIESEL result in Execute
            // checks it again.
            if (IsChecked == true)
                IsChecked = false;

            Execute();
        }

        private void Execute()
        {
            // A non-empty DIESEL string is evaluated before the macro. A true result checks the
            // button, and a false one leaves the state as it is.
            if (!string.IsNullOrEmpty(DieselString))
            {
                bool evaluationSuccess = false;
                bool evaluationResult = false;
                Autodesk.AutoCAD.Internal.Utils.GetDieselEvalString(DieselString, ref evaluationSuccess, ref evaluationResult);
                if (evaluationResult == true)
                    IsChecked = true;
            }

            // Without a macro or an active document, nothing is sent and CanExecuteChanged is not
            // raised.
            if (string.IsNullOrEmpty(Macro))
                return;

            Autodesk.AutoCAD.ApplicationServices.Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == document)
                return;

            string str = null;
            Autodesk.Windows.RibbonTab tab;
            // The title of the panel holding this button is sent with the macro when the ribbon
            // palette and its control exist; otherwise null is passed.
            if (null != RibbonServices.RibbonPaletteSet && null != RibbonServices.RibbonPaletteSet.RibbonControl)
            {
                Autodesk.Windows.RibbonPanel panel = RibbonServices.RibbonPaletteSet.RibbonControl.FindParent(this, true, out tab);
                if (null != panel && null != panel.Source)
                    str = panel.Source.Title;
            }

            RibbonUtil.SendStringToExecute(Macro, true, false, false, true, str, base.Id, Autodesk.Internal.Windows.RibbonItemHost.UserInterface, false, false);

            // Focus returns to the drawing view except while live preview is recording.
            if (!Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording())
            {
                Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            }

            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns the system variable value when it is set, otherwise the macro id, which may be
        /// null.
        /// </summary>
        public object UserData
        {
            get
            {
                if(null != mSystemVariableValue)
                    return mSystemVariableValue;
                return mMenuMacroId;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Buttons compare by UserData. The other object, or the other button's UserData, must be
        /// non-null, of the same runtime type, and compare as zero through IComparable. For
        /// example, two buttons with SystemVariableValue 1 are equal, and so is one button against
        /// a boxed int 1, but 1 against 1L is not, since the types differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
                return true;

            RibbonCommandButton commandObj = obj as RibbonCommandButton;
            if (null != commandObj)
                obj = commandObj.UserData;

            if (obj == null || UserData == null)
                return false;

            if (UserData.GetType() != obj.GetType())
                return false;

            IComparable compare = UserData as IComparable;
            if (null == compare)
                return false;

            if (compare.CompareTo(obj) == 0)
                return true;

            return false;
        }

        protected override void OnCheckStateChanged()
        {
            base.OnCheckStateChanged();

            // The mode is static, shared by all buttons, and read from *QAFLAGS only once. -1
            // marks it as unread; afterwards it holds just the 0x4000 bit, so it is either 0 or
            // 0x4000.
            if (mnAutomationMode == -1)
            {
                mnAutomationMode = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("*QAFLAGS");
                mnAutomationMode = (mnAutomationMode & 0x4000);
            }

            // If Automation is on, then the macro should still be run even though the button is toggle button.
            if (mnAutomationMode > 0 && IsChecked == true)
            {
                // Setting IsChecked to false re-enters this method, but the check test then fails,
                // so the macro runs once per automated toggle.
                Execute();
                IsChecked = false;
            }
        }

        //This is to keep track of automation mode.
        private static int mnAutomationMode = -1;
    }
}
