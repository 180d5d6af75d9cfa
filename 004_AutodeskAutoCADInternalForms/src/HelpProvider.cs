namespace Autodesk.AutoCAD.Internal.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Context help of a dialog: each control or toolbar button is given a help id, F1 on
    /// it opens the help file at that id, and the dialog's Help button opens it at the
    /// dialog's topic.
    /// </summary>
    public class HelpProvider
    {
        public const string HIDOK = "HIDOK";
        public const string HIDCANCEL = "HIDCANCEL";
        public const string HIDHELP = "HIDHELP";

        private string helpFileName_;
        private string helpTopic_;
        private Dictionary<object, string> helpIds_ = new Dictionary<object, string>();

        public HelpProvider()
        {
        }

        public string HelpFileName
        {
            get
            {
                return this.helpFileName_;
            }
            set
            {
                this.helpFileName_ = value;
            }
        }

        public string HelpTopic
        {
            get
            {
                return this.helpTopic_;
            }
            set
            {
                this.helpTopic_ = value;
            }
        }

        private string GetHelpId(object item)
        {
            string id;
            return this.helpIds_.TryGetValue(item, out id) ? id : null;
        }

        public void Add(Control control, string helpId)
        {
            if (control == null)
                return;
            if (!this.helpIds_.ContainsKey(control))
                control.HelpRequested += new HelpEventHandler(this.OnHelpRequested);
            this.helpIds_[control] = helpId;
        }

        // a toolbar button is not a control: its own HelpRequested event, when it has one, is used
        public void Add(ToolBarButton button, string helpId)
        {
            if (button == null)
                return;
            if (!this.helpIds_.ContainsKey(button))
            {
                EventInfo helpRequested = button.GetType().GetEvent("HelpRequested");
                if (helpRequested != null && helpRequested.EventHandlerType == typeof(HelpEventHandler))
                    helpRequested.AddEventHandler(button, new HelpEventHandler(this.OnHelpRequested));
            }
            this.helpIds_[button] = helpId;
        }

        // the buttons of the toolbar show their tips
        public void SetToolTip(ToolBar toolBar)
        {
            if (toolBar != null)
                toolBar.ShowToolTips = true;
        }

        // a button without a tip shows its text
        public void SetToolTip(ToolBarButton button)
        {
            if (button != null && string.IsNullOrEmpty(button.ToolTipText))
                button.ToolTipText = button.Text;
        }

        public void InvokeHelp()
        {
            this.InvokeHelp(this.helpTopic_);
        }

        public void InvokeHelp(string topic)
        {
            if (string.IsNullOrEmpty(this.helpFileName_))
                return;
            if (string.IsNullOrEmpty(topic))
                Help.ShowHelp(null, this.helpFileName_);
            else
                Help.ShowHelp(null, this.helpFileName_, HelpNavigator.Topic, topic);
        }

        private void OnHelpRequested(object sender, HelpEventArgs hevent)
        {
            string helpId = this.GetHelpId(sender);
            this.InvokeHelp(helpId == HIDHELP || helpId == null ? this.helpTopic_ : helpId);
            hevent.Handled = true;
        }
    }
}
