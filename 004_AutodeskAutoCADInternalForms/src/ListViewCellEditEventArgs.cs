/*
 * Label-edit event data extended with a column index, so an edit event can name the exact cell by
 * its row and column.
 */
namespace Autodesk.AutoCAD.Internal.Forms
{
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class ListViewCellEditEventArgs : LabelEditEventArgs
    {
        protected int m_colIndex;

        /// <summary>
        /// The row index is passed to the base as its item index, and RowIndex reads it back from
        /// Item.
        /// </summary>
        public ListViewCellEditEventArgs(int rowIndex, int colIndex, string sLabel) : base(rowIndex, sLabel)
        {
            this.m_colIndex = colIndex;
        }

        public int RowIndex
        {
            get
            {
                return base.Item;
            }
        }

        public int ColumnIndex
        {
            get
            {
                return this.m_colIndex;
            }
        }
    }
}
