/*
 * Plain data classes describe live preview settings: a context groups assembly references, named
 * rules whose text is the XAML content property, and controls that each carry a control type, a
 * rule and a preview delay. None of them holds logic beyond storing values, so whatever reads a
 * context decides what its rules and delays mean.
 */
using Autodesk.AutoCAD.Internal;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace Autodesk.AutoCAD.LivePreview
{
    public class LivePreviewControl : ILivePreviewControl, IPreviewContext
    {
        public LivePreviewControl()
        { 
            ControlType = PreviewControlType.LivePreview;
            // A default-constructed control starts with a delay of -1 rather than the field
            // default of 0, and with no name or rule.
            PreviewDelay = -1;
        }
        public LivePreviewControl(string controlName, PreviewControlType flag, string rule, short delay)
        {
            Name = controlName;
            ControlType = flag;
            Rule = rule;
            PreviewDelay = delay;
        }
        #region ILivePreviewControl Members

        public string Name { get; set; }

        public string Description { get; set; }

        public PreviewControlType ControlType { get; set; }

        public string Rule { get; set; }

        public short PreviewDelay { get; set; }

        #endregion
    }

    /// <summary>
    /// ContentProperty lets XAML markup put the rule text directly between the element tags, which
    /// fills Content.
    /// </summary>
    [ContentProperty("Content")]
    public class LivePreviewRule : IPreviewContext
    {
        public LivePreviewRule() { }
        #region IPreviewContext Members

        public string Content { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        #endregion
    }
    public class AssemblyReference
    {
        public AssemblyReference()
        {

        }
        public string Namespace { get; set; }
        public string Assembly { get; set; }
    }
    public class LivePreviewContext
    {
        /// <summary>
        /// References exposes this list without a setter, so callers add to the same list instead
        /// of replacing it.
        /// </summary>
        private List<AssemblyReference> m_refs;

        /// <summary>
        /// All three lists are created here, so a new context starts with empty, non-null
        /// collections.
        /// </summary>
        public LivePreviewContext()
        {
            Rules = new List<LivePreviewRule>();
            m_refs = new List<AssemblyReference>();
            Controls = new List<LivePreviewControl>();
        }
        public List<AssemblyReference> References
        {
            get
            {
                return m_refs;
            }
        }
        public List<LivePreviewRule> Rules { get; private set; }

        public List<LivePreviewControl> Controls { get; private set; }

        public int Ordering { get; set; }
    }
}
