using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.LayerManager
{
    /*******************************************************************/
    /**********************    tri-state utilities    ******************/
    /*******************************************************************/

    // Equality comparison that takes account of null and DBNull values.
    //
    internal sealed class TriState
    {
        //! Takes account of tri-state (null, DBNull, value)
        //
        public static new bool Equals( object a, object b )
        {
            // case null
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            // case DBNull
            if (a == System.DBNull.Value && b == System.DBNull.Value) return true;
            if (a == System.DBNull.Value || b == System.DBNull.Value) return false;
            // case data with/without value
            string sa = a as string;
            string sb = b as string;
            if (sa == null && sb == null) // case non-string type which supplies IComparable interface
                return ((IComparable)a).CompareTo( b ) == 0;
            if (sa != null && sb != null) // case string type
                return String.Compare(sa, sb) == 0;

            return false;
        }
    }

    #region Grid classes

    //*****************************************************************//
    //************************      Cells      ************************//
    //*****************************************************************//

    internal class LayerGridBaseCell : DataGridViewCell
    {
        protected LayerViewManager mgr_;

        #region Construct/Destruct

        public LayerGridBaseCell() { }

        public LayerGridBaseCell(LayerViewManager mgr)
        {
            mgr_ = mgr;
        }

        #endregion
        #region Clone

        public override object Clone()
        {
            LayerGridBaseCell cell = base.Clone() as LayerGridBaseCell;
            cell.mgr_ = mgr_;
            return cell;
        }

        #endregion
        #region Painting

        /// <summary>
        /// Paints the cell of a layer grid.
        /// </summary>
        /// <param name="graphics">Grid's graphic context.</param>
        /// <param name="clipBounds">Area of the grid that needs repainting.</param>
        /// <param name="cellBounds">Cell's rectangle.</param>
        /// <param name="rowIndex">Cell's index in the current collection.</param>
        /// <param name="cellState">Cell's state (selected, edited, etc.).</param>
        /// <param name="value">Value of this cell.</param>
        /// <param name="formattedValue">Formatted value of this cell.</param>
        /// <param name="errorText">Error information.</param>
        /// <param name="cellStyle">Cell's style.</param>
        /// <param name="advancedBorderStyle">Cell's border style.</param>
        /// <param name="paintParts">The elements to be painted.</param>
        protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            ThemedDataGridViewCellStyle themedStyle = null;
            LayerGrid grid;
            if (this.DataGridView is LayerGrid)
            {
                grid = this.DataGridView as LayerGrid;
                themedStyle = grid.ThemedCellStyle;
            }

            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

            LayerGrid lg = this.DataGridView as LayerGrid;
            LayerGridBaseColumn column = lg.Columns[ColumnIndex] as LayerGridBaseColumn;
            bool bNsi = false;

            if (mgr_ == null || null == mgr_.CurrentDatabase || mgr_.CurrentView == null)
                return;

            int IndexOfFirstLayer = mgr_.CurrentView.IndexOfFirstLayer;

            //highlight if NSI is a layer property override
            if (!mgr_.CurrentDatabase.TileMode && IndexOfFirstLayer >= 0 && rowIndex >= IndexOfFirstLayer)
            {
                LayerRecord rec = lg.ListManager.List[rowIndex] as LayerRecord;
                switch (column.DataPropertyName)
                {
                case "Name":
                    bNsi = rec.IsOverride;
                    break;
                case "Color":
                case "ViewportColor":
                    bNsi = rec.ViewportColorIsOverride;
                    break;
                case "LinetypeName":
                case "ViewportLinetypeName":
                    bNsi = rec.ViewportLinetypeNameIsOverride;
                    break;
                case "LineWeight":
                case "ViewportLineWeight":
                    bNsi = rec.ViewportLineWeightIsOverride;
                    break;
                case "Transparency":
                case "ViewportTransparency":
                    bNsi = rec.ViewportTransparencyIsOverride;
                    break;
                case "PlotStyleName":
                case "ViewportPlotStyleName":
                    bNsi = rec.ViewportPlotStyleNameIsOverride;
                    break;
                }
            }

            //draw background

            Color backColor;
            if (base.Selected)
            {
                //this is a highlighted cell

                if (lg.ContainsFocus)
                    //when the cell is selected and grid has focus

                    backColor = themedStyle == null
                        ? cellStyle.SelectionBackColor
                        : themedStyle.SelectionBackColor;
                else if (bNsi)
                    //when the cell is selected, grid doesn't have focus, but we're dealing with an NSI

                    backColor = LayerSettingDialog.OverrideBg.ColorValue;
                else
                    //the cell is selected, grid doesn't have focus

                    backColor = themedStyle == null
                        ? SystemColors.ControlLight
                        : themedStyle.UnfocusSelectBackgroundColor;
            }
            else if (bNsi)
            {
                //this is a property override

                backColor = LayerSettingDialog.OverrideBg.ColorValue;
            }
            else
                //this is a regular cell

                backColor = themedStyle == null
                    ? cellStyle.BackColor
                    : themedStyle.BackColor;

            Color foreColor = cellStyle.ForeColor;
            if (base.Selected)
            {
                if (themedStyle == null)
                {
                    if (lg.ContainsFocus)
                        foreColor = cellStyle.SelectionForeColor;
                }
                else
                    foreColor = lg.ContainsFocus
                        ? themedStyle.SelectionForeColor
                        : themedStyle.UnfocusSelectionTextColor;
            }
            else if (themedStyle != null)
                foreColor = themedStyle.ForeColor;

            if (bNsi)
            {
                if (!lg.ContainsFocus || !base.Selected)
                {
                    // Ensure readability against the override background color:
                    // if the text is too close to it, use the cell background color instead
                    // when that one contrasts enough.
                    int bg = PerceivedBrightness(LayerSettingDialog.OverrideBg.ColorValue);
                    int fg = PerceivedBrightness(foreColor);
                    int dif = Math.Abs(fg - bg);
                    if (dif < 100)
                    {
                        int tdif = PerceivedBrightness(cellStyle.BackColor);
                        if (Math.Abs(tdif - bg) > 125) // ensure contrast against the current cell background
                            foreColor = cellStyle.BackColor;
                    }
                }
            }

            using (SolidBrush backBrush = new SolidBrush(backColor))
            using (SolidBrush foreBrush = new SolidBrush(foreColor))
            {
                cellBounds.Width -= column.DividerWidth;
                graphics.FillRectangle(backBrush, cellBounds);

                cellBounds.Inflate(-1, -1);
                if (lg.ContainsFocus && this == lg.CurrentCell && !column.ReadOnly)
                {
                    using (SolidBrush b = new SolidBrush(themedStyle != null ? themedStyle.HoverTextColor : foreColor))
                    {
                        graphics.FillRectangle(b, cellBounds);

                        cellBounds.Inflate(-1, -1);
                        graphics.FillRectangle(backBrush, cellBounds);
                        cellBounds.Inflate(1, 1);
                    }
                }

                if (themedStyle != null)
                    column.PaintThemedForeground(graphics, cellBounds, lg.ListManager, rowIndex, foreBrush, themedStyle.DisabledTextBrush);
                else
                    column.PaintForeground(graphics, cellBounds, lg.ListManager, rowIndex, foreBrush);
            }
        }

        private int PerceivedBrightness(Color c)
        {
            return (c.R * 299 + c.G * 587 + c.B * 114) / 1000;
        }

        #endregion
    }
    

    //*****************************************************************//
    //************************     Columns     ************************//
    //*****************************************************************//

    /// <summary>
    /// Base class for all grid columns. Its purpose is to draw values using a specific painter
    /// (passed in the constructor) and to edit them using a specific editor (passed in the constructor).
    /// Values are read with GetValueAtRow() and set with SetValueAtRow().
    /// </summary>
    internal class LayerGridBaseColumn : DataGridViewColumn
    {
        #region Private data

        protected LayerViewManager mgr_;
        private LayerPropertyPainter painter_;
        private LayerPropertyEditor editor_;
        
        private CurrencyManager dataSource_;
        private int editingRow_;
        private object curVal_;
        private object proposedVal_;

        #endregion
        #region Construct/Destruct

        public LayerGridBaseColumn(LayerViewManager mgr, string dataPropertyName, string headerText, LayerPropertyPainter painter, LayerPropertyEditor editor)
        {
            mgr_ = mgr;
            Name = dataPropertyName;
            DataPropertyName = dataPropertyName;
            HeaderText = headerText;
            CellTemplate = new LayerGridBaseCell(mgr);
            painter_ = painter;
            editor_ = editor;
        }

        public override object Clone()
        {
            LayerGridBaseColumn column = base.Clone() as LayerGridBaseColumn;
            column.painter_ = painter_;
            column.editor_ = editor_;
            column.editingRow_ = editingRow_;
            column.curVal_ = curVal_;
            column.proposedVal_ = proposedVal_;
            column.mgr_ = mgr_;
            return column;
        }

        #endregion
        #region Interface

        protected LayerPropertyPainter Painter { get { return painter_; } }
        protected LayerPropertyEditor Editor { get { return editor_; } }
        protected CurrencyManager DataSource { get { return dataSource_; } }
        protected int EditingRow { get { return editingRow_; } set { editingRow_ = value; } }
        internal object CurrentValue { get { return curVal_; } set { curVal_ = value; } }
        protected object ProposedValue { get { return proposedVal_; } set { proposedVal_ = value; } }


        #endregion
        #region Event processing interface(S)

        /// <summary>
        /// The interface method which is called each time a mouse is down on the cell appropriate to this column.
        /// </summary>
        /// <param name="e">Mouse status info.</param>
        /// <param name="source">Owner of data in the cell.</param>
        /// <param name="rowNum">A row index of this cell.</param>
        /// <returns>The down event has been processed by this column & need not be passed to parents.</returns>
        public virtual bool OnMouseDown(System.Windows.Forms.MouseEventArgs e, System.Windows.Forms.CurrencyManager source, int rowNum)
        {
            return false;
        }
        /// <summary>
        /// The interface method which is called each time a mouse is up on the cell appropriate to this column.
        /// </summary>
        /// <param name="e">Mouse status info.</param>
        /// <param name="source">Owner of data in the cell.</param>
        /// <param name="rowNum">A row index of this cell.</param>
        /// <returns>The up event has been processed by this column & need not be passed to parents.</returns>
        public virtual bool OnMouseUp(System.Windows.Forms.MouseEventArgs e, System.Windows.Forms.CurrencyManager source, int rowNum)
        {
            return false;
        }
        
        /// <summary>
        /// Get a specified (by index) row's value for the cell associated with a data source.
        /// </summary>
        /// <param name="dataSource">A data source (list to get access).</param>
        /// <param name="rowNum">A row number.</param>
        /// <returns>The value of the data source's element at the specified row, or null if out of range.</returns>
        public object GetValueAtRow(CurrencyManager dataSource, int rowNum)
        {
            if (rowNum < 0 || rowNum >= dataSource.Count)
                return null;
            else
                return DataGridView.Props[DataPropertyName].GetValue(dataSource.List[rowNum]);
        }

        /// <summary>
        /// Set the value for the cell associated with a data source.
        /// </summary>
        /// <param name="dataSource">A data source (list to get/set access).</param>
        /// <param name="rowNum">A row number.</param>
        /// <param name="val">The value to set.</param>
        public void SetValueAtRow(CurrencyManager dataSource, int rowNum, object val)
        {
            if (rowNum < 0 || rowNum >= dataSource.Count)
                return;
            else
                DataGridView.Props[DataPropertyName].SetValue(dataSource.List[rowNum], val);
        }
        
        /// <summary>
        /// Called when the editing control appears 
        /// </summary>
        public virtual void EditingControlShowing()
        {
        }
        public virtual void EditingControlHiding()
        {
        }
        
        /// <summary>
        /// Called before activation of the cell appropriate to this column.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="rowNum"></param>
        /// <returns>True if the cell may be edited.</returns>
        public virtual bool PreEdit(CurrencyManager source, int rowNum)
        {
            return true;
        }
        
        /// <summary>
        /// Initialize current grid cell editing via setting private variables here.
        /// If there is some necessity of another initialization, override it.
        /// </summary>
        /// <param name="source">Owner of the edited data.</param>
        /// <param name="rowNum">Cell's row number.</param>
        public virtual void Edit( CurrencyManager source, int rowNum )
        {
            dataSource_ = source;
            editingRow_ = rowNum;
            curVal_ = GetValueAtRow(source, rowNum);
            proposedVal_ = curVal_;
        }
        
        /// <summary>
        /// Activates the editor (if any) and gets the proposed value from it.
        /// If the editor accepts a value, it is committed.
        /// </summary>
        /// <param name="dataSource">The data source (grid's list) to get an element to edit.</param>
        /// <param name="rowNum">A row index in the grid.</param>
        /// <returns>True if the value from an editor is proposed, False if editing is failed.</returns>
        public virtual bool EditValue(CurrencyManager dataSource, int rowNum)
        {
            bool covered = false;
            if (editor_ != null)
            {
                Edit(dataSource, rowNum);
                covered = editor_.Edit(DataGridView, ref proposedVal_);
                if (covered)
                    Commit();
            }
            return covered;
        }
        public bool EditValue(CurrencyManager dataSource, int rowNum, ref object proposedVal)
        {
            bool covered = false;
            if (editor_ != null)
            {
                Edit(dataSource, rowNum);
                covered = editor_.Edit(DataGridView, ref proposedVal);
                if (!covered)
                    proposedVal = null;
            }
            return covered;
        }

        /// <summary>
        /// Called during commit to validate the data provided in the cell about to lose its
        /// edit status. Can be overridden (depending on the nature of controlled data).
        /// By default it always returns true.
        /// </summary>
        /// <returns></returns>
        public virtual bool Validate()
        {
            return true;
        }
        
        /// <summary>
        /// Called to apply the proposed value to its source. Viewport properties are set
        /// regardless of change; other properties only when the value differs.
        /// </summary>
        public virtual void Commit()
        {
            bool bSetValueRegardlessOfChange = false;
            LayerGrid lg = this.DataGridView as LayerGrid;
            LayerGridBaseColumn column = lg.Columns[this.Index] as LayerGridBaseColumn;
            switch (column.DataPropertyName)
            {
            case "ViewportColor":
            case "ViewportLinetypeName":
            case "ViewportLineWeight":
            case "ViewportTransparency":
            case "ViewportPlotStyleName":
                bSetValueRegardlessOfChange = true;
                break;
            }

            if (bSetValueRegardlessOfChange)
                SetValueAtRow(dataSource_, editingRow_, proposedVal_);
            else if (!TriState.Equals(proposedVal_, curVal_))
                SetValueAtRow(dataSource_, editingRow_, proposedVal_);

            dataSource_ = null;// no owner object remains, end edit
            editingRow_ = -1;
            curVal_ = null;
            proposedVal_ = null;
        }

        /// <summary>
        /// Return string (we have it here to process defaults in a natural manner).
        /// </summary>
        /// <returns>String to display in an editor or else.</returns>
        public string GetText(CurrencyManager source, int rowNum)
        {
            return painter_.GetText(GetValueAtRow(source, rowNum));
        }
        
        /// <summary>
        /// Paint in the specified area (rectangle) of the specified context with the grid's font and the given brush.
        /// </summary>
        /// <param name="g">Painting context.</param>
        /// <param name="bounds">Rectangle to paint in.</param>
        /// <param name="source">Source (list) of data to paint.</param>
        /// <param name="rowNum">Row number.</param>
        /// <param name="foreBrush">Brush to use.</param>
        public virtual void PaintForeground(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush foreBrush)
        {
            painter_.Paint((AbstractRecord)source.List[rowNum],
                GetValueAtRow(source, rowNum), g, bounds, DataGridView.Font, foreBrush);
        }

        public virtual void PaintThemedForeground(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush foreBrush,
            Brush disabledBrush)
        {
            painter_.Paint((AbstractRecord)source.List[rowNum],
                GetValueAtRow(source, rowNum), g, bounds, DataGridView.Font, foreBrush, disabledBrush);
        }

        public System.Drawing.Size MeasureItem(CurrencyManager source, int rowNum, Graphics g, Rectangle bounds, Font font)
        {
            return painter_.MeasureItem(GetValueAtRow(source, rowNum), g, bounds, font);
        }

        #endregion
        #region helper methods
        protected LayerGrid DataGridView { get { return base.DataGridView as LayerGrid; } }
        protected int GetMinimumHeight()
        {
            return 16;
        }
        protected int GetPreferredHeight(Graphics g, object value)
        {
            return 16;
        }
        protected Size GetPreferredSize(Graphics g, object value)
        {
            return new Size(40, GetPreferredHeight(g, value));
        }
        #endregion
    }

    //**************************************************************************//
    //**************************     Text editor     ***************************//
    //**************************************************************************//

    internal class LayerGridTextBox : System.Windows.Forms.TextBox, System.Windows.Forms.IMessageFilter, System.Windows.Forms.IDataGridViewEditingControl
    {
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MOUSEWHEEL = 0x020A;
        private const int WM_XBUTTONDOWN = 0x020B;
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int WM_NCRBUTTONDOWN = 0xA4;
        private const int WM_NCMBUTTONDOWN = 0xA7;
        private const int WM_NCXBUTTONDOWN = 0xAB;

        private const int WM_GETDLGCODE = 0x87;

        private const int DLGC_WANTALLKEYS = 0x0004;

        //key code of the comma key, read from the localized resources
        private short commaKeyCode_ = Convert.ToInt16(LocalResources.GetString("CommaKeyCode"));
        private bool commaIsSpecial_;

        private bool messageFilterActive = false;

        private LayerGrid layerGrid_;
        private bool valueChanged_;
        private int rowIndex_;

        public LayerGridTextBox() { }

        public bool CommaIsSpecial
        {
            set
            {
                commaIsSpecial_ = value;
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GETDLGCODE)
            {
                m.Result = (IntPtr)DLGC_WANTALLKEYS;
                return;
            }

            base.WndProc(ref m);
        }

        protected override bool ProcessKeyMessage(ref Message m)
        {
            return ProcessKeyEventArgs(ref m);
        }

        /// <summary>
        /// Indicates that the Delete key is an input key.
        /// Return true if the key is Delete or else call base behavior.
        /// </summary>
        /// <returns></returns>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
            case Keys.Delete:
                return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool isComma = commaIsSpecial_ && (short)keyData == commaKeyCode_;
            bool endEdit;
            switch (keyData)
            {
            case Keys.Tab:
            case Keys.Enter:
            case Keys.Escape:
                endEdit = true;
                break;
            case Keys.Menu | Keys.Alt: //RMENU
                endEdit = isComma;
                break;
            default:
                endEdit = isComma || ModifierKeys == Keys.Alt;
                break;
            }

            if (endEdit)
            {
                if (keyData == Keys.Escape)
                    Text = layerGrid_.CurrentCell.Value as string; // revert to the original value

                layerGrid_.LMC.bCommaNewLayer = isComma;

                layerGrid_.EndEdit();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Message filter for LayerGridTextBox

        /// <summary>
        /// Process the visible change event
        /// </summary>
        /// <param name="e">The system's information</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible != messageFilterActive)
            {
                if (Visible)
                {
                    Application.AddMessageFilter(this);
                }
                else
                {
                    Application.RemoveMessageFilter(this);
                }
                messageFilterActive = Visible;
            }
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Process the handle destroyed event
        /// </summary>
        /// <param name="e">The system's information</param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (messageFilterActive)
            {
                Application.RemoveMessageFilter(this);
                messageFilterActive = false;
            }
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Processes all Windows messages before they are dispatched to the target window.
        /// </summary>
        /// <param name="m">A Windows Message to process.</param>
        /// <returns>true to filter a Windows message otherwise, false.</returns>
        public bool PreFilterMessage(ref Message m)
        {
            if ((m.Msg == WM_LBUTTONDOWN ||
                m.Msg == WM_RBUTTONDOWN ||
                m.Msg == WM_MBUTTONDOWN ||
                m.Msg == WM_XBUTTONDOWN ||
                m.Msg == WM_NCLBUTTONDOWN ||
                m.Msg == WM_NCRBUTTONDOWN ||
                m.Msg == WM_NCMBUTTONDOWN ||
                m.Msg == WM_NCXBUTTONDOWN ||
                m.Msg == WM_MOUSEWHEEL))
            {
                Control c = Control.FromHandle(m.HWnd);
                if (c == this)
                {
                    return (m.Msg == WM_MOUSEWHEEL);	// Mouse-wheel's default behavior - no behavior
                }
                else
                {
                    if (layerGrid_.InEdit &&
                        (c == null || c.CausesValidation))
                    {
                        return !layerGrid_.EndEdit();
                    }
                }
            }
            return false;
        }

        #endregion

        #region IDataGridViewEditingControl Members

        /// <summary>
        /// The formatted value of the cell
        /// </summary>
        public object EditingControlFormattedValue
        {
            get
            {
                return Text;
            }

            set
            {
                Text = value as string;
            }
        }

        /// <summary>
        /// Return the value of the cell as a string.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public object GetEditingControlFormattedValue(System.Windows.Forms.DataGridViewDataErrorContexts context)
        {
            return Text;
        }

        /// <summary>
        /// The cell style is not applied to the editing control.
        /// </summary>
        /// <param name="dataGridViewCellStyle"></param>
        public void ApplyCellStyleToEditingControl(System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex_; }
            set { rowIndex_ = value; }
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            return true;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public DataGridView EditingControlDataGridView
        {
            get { return layerGrid_; }
            set { layerGrid_ = value as LayerGrid; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged_; }
            set { valueChanged_ = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        #endregion
    }

    /// <summary>
    /// Cell that hosts LayerGridTextBox
    /// </summary>
    internal class LayerGridTextCell : LayerGridBaseCell
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LayerGridTextCell()
        {
        }

        public LayerGridTextCell(LayerViewManager mgr)
            : base(mgr)
        {
        }

        public override Type EditType // It's the object we're using to edit
        {
            get
            {
                return typeof(LayerGridTextBox);
            }
        }
    }
    
    /******************************************************************/
    /**********************     LayerGridTextcolumn   *****************/
    /******************************************************************/
    
    internal class LayerGridTextColumn : LayerGridBaseColumn
    {
        [DllImport("User32.dll")]
        private static extern int GetDoubleClickTime();

        #region Private data

        private LayerGridTextBox textEditor_;
        private System.Windows.Forms.Timer renameTimer_ = new System.Windows.Forms.Timer();
        private CurrencyManager delayedSource_;
        private int delayedRowNum_;
        private bool bMouseDownHappenedOnHighlightedCell_;
        #endregion
        #region Interface

        internal LayerGridTextBox TextEditor { get { return textEditor_; } }

        #endregion
        #region Construct/Destruct
        internal LayerGridTextColumn(LayerViewManager mgr, string dataPropertyName, string headerText, LayerPropertyPainter view)
            : base(mgr, dataPropertyName, headerText, view, null)
        {
            CellTemplate = new LayerGridTextCell(mgr);
            renameTimer_.Tick += new EventHandler(renameTimer_Tick);
        }
        #endregion
        #region Event processing interface

        private void renameTimer_Tick(object sender, EventArgs e)
        {
            renameTimer_.Stop();
            if (DataGridView.CurrentRowIndex == delayedRowNum_ && DataGridView.CurrentColumnIndex == this.Index)
                DataGridView.BeginEdit(false);

            delayedSource_ = null;
            delayedRowNum_ = -1;
            bMouseDownHappenedOnHighlightedCell_ = false;
        }

        /// <summary>
        /// Process mouse down on a grid's cell.
        /// </summary>
        /// <param name="e">Mouse event parameter.</param>
        /// <param name="source">A data source (list to get access).</param>
        /// <param name="rowNum">A row number.</param>
        /// <returns>True if the down event is processed (no need to be passed the parent), 
        /// false if processing is not complete & the parent should be called.</returns>
        public override bool OnMouseDown(System.Windows.Forms.MouseEventArgs e, CurrencyManager source, int rowNum)
        {
            //hook for edit on mousedown when renaming is appropriate
            if (DataGridView.CurrentRowIndex == rowNum && DataGridView.CurrentColumnIndex == this.Index && e.Clicks < 2)
            {
                bMouseDownHappenedOnHighlightedCell_ = true;
                return true;
            }

            bMouseDownHappenedOnHighlightedCell_ = false;
            return false;
        }

        public override bool OnMouseUp(System.Windows.Forms.MouseEventArgs e, CurrencyManager source, int rowNum)
        {
            renameTimer_.Stop();
            //hook for edit on mousedown when renaming is appropriate
            if (DataGridView.CurrentRowIndex == rowNum && DataGridView.CurrentColumnIndex == this.Index && bMouseDownHappenedOnHighlightedCell_)
            {
                //begin rename - edit mode is entered with a delay of the double click time
                renameTimer_.Start();
                renameTimer_.Interval = GetDoubleClickTime();
                delayedSource_ = source;
                delayedRowNum_ = rowNum;
                return true;
            }
            return false;
        }

        #endregion
        #region Edit overrides

        public override void EditingControlShowing()
        {
            base.EditingControlShowing();
            textEditor_ = DataGridView.EditingControl as LayerGridTextBox;
            textEditor_.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;
            Color bgColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.TextInputActiveBackgroundBottomColor);
            Color fgColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteTextActiveColor);

            textEditor_.BackColor = bgColor;
            textEditor_.ForeColor = fgColor;

            if (CurrentValue is string)
                textEditor_.Text = (string)CurrentValue;
            else
                textEditor_.Text = "";
        }

        public override void EditingControlHiding()
        {
            if (textEditor_.Modified)
                ProposedValue = textEditor_.Text;

            textEditor_.Visible = false;
            textEditor_ = null;
            base.EditingControlHiding();
        }
        #endregion
    }

    internal class LayerGridNameColumn : LayerGridTextColumn
    {
        internal LayerGridNameColumn(LayerViewManager mgr, string dataPropertyName, string headerText, LayerPropertyPainter view)
            : base(mgr, dataPropertyName, headerText, view)
        {
        }

        public override void EditingControlShowing()
        {
            base.EditingControlShowing();

            TextEditor.CommaIsSpecial = true;
        }

        public override void EditingControlHiding()
        {
            TextEditor.CommaIsSpecial = false;
            base.EditingControlHiding();
        }

        #region Edit Interface
        public override bool PreEdit(CurrencyManager source, int rowNum)
        {
            //cannot rename layer 0 or a dependent layer
            LayerRecord layer = source.List[rowNum] as LayerRecord;
            if (layer != null )
            {
                if (layer.IsDependent || SymbolUtilityServices.GetLayerZeroId(layer.Database) == layer.ObjectId)
                {
                    mgr_.ShowMessage(LayerViewManager.LayerMessageType.kLayerRename);
                    return false;
                }
            }

            FilterRecord filter = source.List[rowNum] as FilterRecord;
            if( filter != null )
                if (!filter.LayerFilterProxy.RealFilter.AllowRename)
                    return false;

            return true;
        }

        public override bool Validate()
        {
            string txt = TextEditor.Text.Trim();
            AbstractRecord record = (AbstractRecord)mgr_.CurrentView[EditingRow];

            bool covered = record.ValidateName(txt);
            if (covered)
            {
                bool modified = TextEditor.Modified;
                TextEditor.Text = txt;
                TextEditor.Modified = modified;
            }

            return covered;
        }

        #endregion
    }

    // Column that draws the filter icon for filter rows and the painter's content for other rows;
    // it is repainted whenever the current layer changes.
    internal class LayerGridUsedColumn : LayerGridBaseColumn
    {
        System.Windows.Forms.ImageList icons_;
        public LayerGridUsedColumn(LayerViewManager mgr, string dataPropertyName, string headerText, LayerPropertyPainter painter, System.Windows.Forms.ImageList icons)
            : base(mgr, dataPropertyName, headerText, painter, null)
        {
            icons_ = icons;
            mgr_.CurrentLayerChanged += new LayerViewManager.CurrentItemChangedHandler(mgr_CurrentLayerChanged);
        }

        /// <summary>
        /// Unhooks the current layer change handler from the view manager.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mgr_.CurrentLayerChanged -=
                    new LayerViewManager.CurrentItemChangedHandler(mgr_CurrentLayerChanged);
            }

            base.Dispose(disposing);
        }

        private void mgr_CurrentLayerChanged(object sender, LayerViewManager.CurrentItemChangedEventArgs e)
        {
            DataGridView.InvalidateColumn( Index );
        }

        #region Show/Hide & paint Interface

        public override void PaintForeground(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush foreBrush)
        {
            int deltaWid = (bounds.Width - icons_.ImageSize.Width) / 2;
            if (deltaWid < 0)
                return;

            FilterRecord filter = source.List[rowNum] as FilterRecord;
            if (filter != null)
                icons_.Draw(g, bounds.X + deltaWid, bounds.Y, filter.LayerFilterProxy.TreeNode.ImageIndex);
            else
                base.PaintForeground( g, bounds, source, rowNum, foreBrush );
        }

        #endregion
    }

    #endregion
}
