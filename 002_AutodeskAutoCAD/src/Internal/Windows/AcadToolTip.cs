using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Internal.Windows
{
    using Autodesk.Internal.Windows;

    /// <include file='docs/AcadToolTip.xml' path='docs/members[@name="acadtooltip"]/acadtooltip[1]/*'/>
    public class AcadToolTip : Control
    {
        public static ToolTip GetToolTipControl()
        {
            return mToolTip;
        }

        public void Show()
        {
            if (mToolTip.Content == this)
                mToolTip.Content = null;

            mToolTip.Content = this;
            mToolTip.Show();
        }

        public void Show(int x, int y)
        {
            if (mToolTip.Content == this)
                mToolTip.Content = null;

            mToolTip.Content = this;
            mToolTip.Show(x, y);
        }
        
        /// <include file='docs/AcadToolTip.xml' path='docs/members[@name="acadtooltip"]/close/*'/>
        public void Close(bool immediately)
        {
            mToolTip.Close(immediately);
        }

        /// <include file='docs/AcadToolTip.xml' path='docs/members[@name="acadtooltip"]/IsOpen/*'/>
        public bool IsOpen()
        {
            return mToolTip.IsOpen;
        }

        /// <include file='docs/AcadToolTip.xml' path='docs/members[@name="acadtooltip"]/ToolTipProcessedHelp/*'/>
        public static bool ToolTipProcessedHelp()
        {
            return ((DateTime.Now - mWhenHelpWasProcessed).TotalMilliseconds < 2000.0);
        }

        // this is done so that key input can end the reading the help from file command
        public static void SetToolTipProcessedHelp(bool val)
        {
            if (true == val)
                mWhenHelpWasProcessed = DateTime.Now;
            else
                mWhenHelpWasProcessed = DateTime.MinValue;
        }

        /// <include file='docs/AcadToolTip.xml' path='docs/members[@name="acadtooltip"]/ShowCurrentCommandToolTipHelp/*'/>
        public static bool ShowCurrentCommandToolTipHelp()
        {
            return false;
        }

        static AcadToolTip()
        {
            mWhenHelpWasProcessed = DateTime.MinValue;
            mToolTip = new ToolTip();
            mToolTip.IsHelpEnabled = true;

            // Reading command tooltip settings when HideToolTipWhileCommand first time to avoid delay when user first use a command.
            var mCommandToolTipSetting = CommandToolTipSetting.Instance; 

        }

        protected static ToolTip mToolTip;
        protected static DateTime mWhenHelpWasProcessed;
    }
}
