/*
 * Column header that carries a per-column flag for whether its cells may be edited, and returns
 * its owning list view as an ExListView.
 */
namespace Autodesk.AutoCAD.Internal.Forms
{
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class ExColumnHeader : ColumnHeader
    {
        protected object m_tag;
        protected bool m_allowCellEdit;

        public bool AllowCellEdit
        {
            get
            {
                return this.m_allowCellEdit;
            }
            set
            {
                this.m_allowCellEdit = value;
            }
        }

        public virtual ExListView ListView
        {
            get
            {
                // This asserts the owner is an ExListView; if it is not, the as-cast hands back
                // null.
                DebugUtil.Assert(base.ListView is ExListView);
                return (base.ListView as ExListView);
            }
        }
    }
}
