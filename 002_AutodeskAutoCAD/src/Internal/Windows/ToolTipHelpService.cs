/*
 * Declares two inheritable WPF dependency properties, HelpSource (a Uri) and HelpTopic (a string),
 * that link an element to a help source and topic. It also provides the static get and set
 * accessors that read and write them on any DependencyObject. The static constructor registers
 * each property on the internal ToolTip type and then adds DependencyObject as a further owner.
 * Both have null defaults and value inheritance, so a value set on a container is seen by the
 * elements beneath it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Autodesk.AutoCAD.Internal.Windows
{
	using Autodesk.Internal.Windows;
	
	/// <include file='docs/ToolTipHelpService.xml' path='docs/members[@name="toolTipHelpService"]/ToolTipHelpService/*'/>
	public static class ToolTipHelpService
	{
        /// <include file='docs/ToolTipHelpService.xml' path='docs/members[@name="toolTipHelpService"]/HelpSource/*'/>
        public static readonly DependencyProperty HelpSourceProperty;
        /// <include file='docs/ToolTipHelpService.xml' path='docs/members[@name="toolTipHelpService"]/HelpTopic/*'/>
        public static readonly DependencyProperty HelpTopicProperty;
        
        /// <include file='docs/ToolTipHelpService.xml' path='docs/members[@name="toolTipHelpService"]/GetHelpSource/*'/>
        public static Uri GetHelpSource(DependencyObject el)
        {
            // Returns null when neither this element nor an ancestor has a value, because the
            // registered default is null; the cast passes null through unchanged.
            return (Uri)el.GetValue(HelpSourceProperty);
        }
        /// <include file='docs/ToolTipHelpService.xml' path='docs/members[@name="toolTipHelpService"]/SetHelpSource/*'/>
        public static void SetHelpSource(DependencyObject el, Uri val)
        {	
            el.SetValue(HelpSourceProperty, val);
        }
        
        /// <include file='docs/ToolTipHelpService.xml' path='docs/members[@name="toolTipHelpService"]/GetHelpTopic/*'/>
        public static string GetHelpTopic(DependencyObject el)
        {
            return (string) el.GetValue(HelpTopicProperty);
        }
        /// <include file='docs/ToolTipHelpService.xml' path='docs/members[@name="toolTipHelpService"]/SetHelpTopic/*'/>
        public static void SetHelpTopic(DependencyObject el, string val)
        {	
            el.SetValue(HelpTopicProperty, val);
        }

        /// <summary>
        /// Each Register and AddOwner call gets its own newly built metadata object, because WPF
        /// seals a metadata instance once it is attached to a property and will not accept it a
        /// second time.
        /// </summary>
        static ToolTipHelpService()
        {
            FrameworkPropertyMetadata prop1 = new FrameworkPropertyMetadata();
            prop1.DefaultValue = null;
            prop1.AffectsMeasure = false;
            prop1.Inherits = true;

            HelpSourceProperty = System.Windows.DependencyProperty.Register("HelpSource", typeof(System.Uri), typeof(Autodesk.Internal.Windows.ToolTip), prop1);
            prop1 = new FrameworkPropertyMetadata();
            prop1.DefaultValue = null;
            prop1.AffectsMeasure = false;
            prop1.Inherits = true;

            HelpSourceProperty.AddOwner(typeof(DependencyObject), prop1);

            prop1 = new FrameworkPropertyMetadata();
            prop1.DefaultValue = null;
            prop1.AffectsMeasure = false;
            prop1.Inherits = true;

            HelpTopicProperty = System.Windows.DependencyProperty.Register("HelpTopic", typeof(string), typeof(Autodesk.Internal.Windows.ToolTip), prop1);
            prop1 = new FrameworkPropertyMetadata();
            prop1.DefaultValue = null;
            prop1.AffectsMeasure = false;
            prop1.Inherits = true;

            HelpTopicProperty.AddOwner(typeof(DependencyObject), prop1);
        }
	}
}
