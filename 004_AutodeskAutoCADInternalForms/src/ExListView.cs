/*
 * Extends the Windows Forms list view with sorting on column clicks, its own up/down triangle in
 * the sorted header, a right-click event and context menu on headers, one shared text box for
 * editing header titles or cell text, and an event raised after a check mark has changed. A column
 * click runs through OnColumnClick, ToggleSortOrder and the Sorting and SortColumn setters. These
 * keep m_sortOrder, m_sortColumn and m_filteredColumns in step and push the triangle into the
 * header with LVM_SETCOLUMN. Sort then installs ListItemComparer, which reads those fields on
 * every comparison. WndProc handles header notifications, reflected custom draw, scrolling and two
 * registered messages. Editing runs from EditColumnLabel or EditCell into the Show methods, then
 * through Enter, Escape or focus loss into m_textbox_done, which posts a message so
 * HideColumnLabelEditTextbox closes the box later.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Internal.Forms
{
    public class ExListView : System.Windows.Forms.ListView
    {
        #region Registered Win32 messages

        /// <summary>
        /// These ids come from RegisterWindowMessage in the constructor, so they are not
        /// compile-time constants. WndProc therefore tests them with if/else ahead of its switch,
        /// which can only match constants. They stay 0 until the first instance is built, and from
        /// then on every instance in the process shares them.
        /// </summary>
        protected static int WM_AFTER_ITEM_CHECK;
        protected static int WM_HIDE_CH_TEXTBOX;

        #endregion /Registered Win32 messages

        #region Win32 Messages

        protected const int NM_RCLICK = (-5);
        protected const int WM_PAINT = 0x000F;
        protected const int WM_KEYDOWN = 0x0100;
        protected const int WM_NOTIFY = 0x004E;
        protected const int WM_LBUTTONDOWN = 0x0201;
        protected const int WM_LBUTTONUP = 0x0202;
        protected const int WM_ERASEBKGND = 0x0014;

        protected const int VK_LSHIFT = 160;
        protected const int VK_RSHIFT = 161;
        protected const int VK_LCONTROL = 162;
        protected const int VK_RCONTROL = 163;

        protected const int CDDS_PREPAINT = 0x00000001;
        protected const int CDDS_ITEM = 0x00010000;
        protected const int CDDS_SUBITEM = 0x00020000;
        protected const int CDDS_ITEMPREPAINT = (CDDS_ITEM | CDDS_PREPAINT);
        protected const int CDDS_SUBITEMPREPAINT = (CDDS_SUBITEM | CDDS_ITEMPREPAINT);
        protected const int CDRF_NOTIFYITEMDRAW = 0x00000020;
        protected const int CDRF_DODEFAULT = 0x00000000;
        protected const int CDRF_NOTIFYSUBITEMDRAW = 0x00000020;

        protected const int WM_USER = 0x400;
        /// <summary>
        /// WinForms sends a WM_NOTIFY that went to the parent back to the control it came from,
        /// under WM_REFLECT plus the original id. OCM_NOTIFY is therefore 0x2000 + 0x4E = 0x204E,
        /// and it is how this list view receives its own custom-draw notifications.
        /// </summary>
        protected const int WM_REFLECT = WM_USER + 0x1c00;

        protected const int OCM__BASE = WM_REFLECT;
        protected const int OCM_NOTIFY = OCM__BASE + WM_NOTIFY;

        protected const int NM_FIRST = 0;
        protected const int NM_CUSTOMDRAW = (NM_FIRST - 12);
        protected const int HDN_FIRST = (-300);
        protected const int HDN_DIVIDERDBLCLICKA = (HDN_FIRST - 5);
        protected const int HDN_DIVIDERDBLCLICKW = (HDN_FIRST - 25);

        protected const int SB_HORZ = 0;
        protected const int SB_VERT = 1;

        protected const int GWL_WNDPROC = -4;
        protected const int GWL_HINSTANCE = -6;
        protected const int GWL_HWNDPARENT = -8;
        protected const int GWL_STYLE = -16;
        protected const int GWL_EXSTYLE = -20;
        protected const int GWL_USERDATA = -21;
        protected const int GWL_ID = -12;

        protected const int DWL_MSGRESULT = 0;
        protected const int DWL_DLGPROC = 4;
        protected const int DWL_USER = 8;

        protected const long  WS_VSCROLL = 0x200000;
        protected const long  WS_HSCROLL = 0x100000;

        protected const int WM_HSCROLL = 0x0114;
        protected const int WM_VSCROLL = 0x0115;
        protected const int WM_SIZE = 5;

        [DllImport("user32.dll", EntryPoint="SendMessage")]
        protected static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Each SendMessage alias binds the same user32 entry point with a different last
        /// parameter. A struct passed by ref is marshalled as a pointer to its memory, so the
        /// control can fill it in place, as HDM_HITTEST, HDM_GETITEMRECT and LVM_HITTEST do.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="SendMessage")]
        protected static extern int SendMessageHitTest(IntPtr hWnd, int msg, IntPtr wParam, ref HD_HITTESTINFO hti);

        [DllImport("user32.dll", EntryPoint="SendMessage")]
        protected static extern bool SendMessageSetColumn(IntPtr hWnd, int msg, IntPtr wParam, ref LVCOLUMN lvc);

        [DllImport("user32.dll", EntryPoint="SendMessage")]
        protected static extern bool SendMessageGetItemRect(IntPtr hWnd, int msg, int wparam, ref RECT rect);

        [DllImport("user32.dll", EntryPoint="SendMessage")]
        protected static extern int SendMessageItemHitTest(IntPtr hWnd, int msg, IntPtr wParam, ref LVHITTESTINFO hti);

        /// <summary>
        /// Unlike SendMessage, a posted message is queued and reaches WndProc only after the
        /// current handler has returned. OnItemCheck and m_textbox_done both depend on that delay.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="PostMessage")]
        protected static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint="GetMessagePos")]
        private static extern uint api_GetMessagePos();

        [DllImport("user32.dll", EntryPoint="ChildWindowFromPoint")]
        protected static extern IntPtr ChildWindowFromPoint(IntPtr hWndParent, POINT Point);

        [DllImport("user32.dll", EntryPoint="GetClassName")]
        private static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", EntryPoint="ScreenToClient")]
        protected static extern bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint); 

        [DllImport("user32.dll", EntryPoint="GetKeyState")]
        protected static extern int GetKeyState(int nVirtKey);

        [DllImport("user32.dll", EntryPoint="RegisterWindowMessage")]
        protected static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", EntryPoint="GetScrollPos")]
        protected static extern IntPtr GetScrollPos(IntPtr hwnd ,int n );

        [DllImport("user32.dll", EntryPoint="GetWindowLong") ]
        protected static extern long GetWindowLong (IntPtr hwnd, int nIndex);

        #endregion /Win32 Messages

        #region Win32 Structures

        protected struct POINT 
        { 
            public int x; 
            public int y; 
            /// <summary>
            /// Copies a managed Point into the two-int layout that ChildWindowFromPoint and
            /// ScreenToClient take.
            /// </summary>
            public POINT(Point p) 
            {
                x = p.X; 
                y = p.Y; 
            }
        } 
    
        /// <summary>
        /// The field order follows the native column descriptor. LVM_SETCOLUMN reads only the
        /// fields named in mask, which is why SetColumnSortImage fills fmt and iImage and zeroes
        /// the rest.
        /// </summary>
        protected struct LVCOLUMN 
        { 
            public int mask; 
            public int fmt; 
            public int cx; 
            public IntPtr pszText; 
            public int cchTextMax; 
            public int iSubItem; 
            public int iImage; 
            public int iOrder; 
        } 
        protected struct HD_HITTESTINFO 
        { 
            public POINT pt; 
            public int flags; 
            public int iItem; 
        } 
        protected struct LVHITTESTINFO 
        { 
            public POINT pt; 
            public int flags; 
            public int iItem; 
            public int iSubItem; 
        }

        //---------------------------------------------
        // WM_NOTIFY / NMHDR
        //---------------------------------------------
        protected struct NMHDR 
        { 
            public IntPtr hwndFrom; 
            public IntPtr idFrom; 
            public int code; 
        };

        //---------------------------------------------
        // NM_CUSTOMDRAW / NMHDR
        //---------------------------------------------
        public struct RECT 
        {
            public int left; 
            public int top; 
            public int right; 
            public int bottom; 
        }

        /// <summary>
        /// NMLVCUSTOMDRAW begins with NMCUSTOMDRAW, which begins with NMHDR, so one lParam can be
        /// read as any of the three. The code reads the smaller form first to learn the code and
        /// the draw stage, then the larger one only where subitem data is needed.
        /// </summary>
        protected struct NMCUSTOMDRAW 
        {
            public NMHDR hdr; 
            public int dwDrawStage; 
            public IntPtr hdc; 
            public RECT rc; 
            public int dwItemSpec; 
            public int uItemState; 
            public IntPtr lItemlParam; 
        }

        /// <summary>
        /// WndProc reads every WM_NOTIFY lParam as this struct, but it uses iItem only when the
        /// code is a header divider double-click.
        /// </summary>
        protected struct NMHEADER 
        {
            public NMHDR hdr; 
            public int iItem; 
            public int iButton; 
            public IntPtr pitem; 
        };

        protected struct NMLVCUSTOMDRAW 
        {
            public NMCUSTOMDRAW nmcd;
            public uint clrText; 
            public uint clrTextBk; 
            public int iSubItem; 
        }
        #endregion /Win32 Structures
        
        #region Registered Win32 Listview messages & Win32 constants

        protected static int LVM_FIRST = 0x1000;
        protected static int LVM_GETHEADER = LVM_FIRST+31;
        protected static int LVM_SETCOLUMNORDERARRAY = LVM_FIRST+58;
        protected static int LVM_GETCOLUMNORDERARRAY = LVM_FIRST+59;
        protected static int LVM_SETCOLUMN = LVM_FIRST+96;
        protected static int LVM_HITTEST = LVM_FIRST+18;
        protected static int LVM_SCROLL =  LVM_FIRST + 20;

        protected static int LVCF_FMT=0x0001;
        protected static int LVCF_IMAGE=0x0010;
        protected static int LVCFMT_IMAGE = 0x0800;
        protected static int LVCFMT_BITMAP_ON_RIGHT = 0x1000;
        protected static int LVCFMT_RIGHT = 1;
        protected static int LVCFMT_JUSTIFYMASK = 0x0003;
        protected static int LVCFMT_COL_HAS_IMAGES = 0x8000;

        protected static int LVSIL_NORMAL = 0;
        protected static int LVSIL_SMALL = 1;
        protected static int LVSIL_STATE = 2;

        //---------------------------------------------
        // Header Control
        //---------------------------------------------
        protected static int HDM_FIRST = 0x1200;
        protected static int HDM_HITTEST = (HDM_FIRST+6);
        protected static int HDM_GETITEMRECT = (HDM_FIRST+7);
        protected static int HDM_SETIMAGELIST = (HDM_FIRST + 8);
        protected static int HDM_SETBITMAPMARGIN = (HDM_FIRST + 20);

        //---------------------------------------------
        // HDN_* / header notifications
        //---------------------------------------------
        private const int  HDN_BEGINDRAG = HDN_FIRST - 10;
        private const int HDN_ITEMCHANGINGA = HDN_FIRST - 0;
        private const int HDN_ITEMCHANGINGW = HDN_FIRST - 20;
        #endregion /Registered Win32 Listview messages & Win32 constants
        
        #region Win32 helper visible functions

        /// <summary>
        /// Lets GetColumnHeaderFromPoint test whether the child window under a point has the header
        /// class name SysHeader32.
        /// </summary>
        protected static string GetClassName(IntPtr h)
        {
            System.Text.StringBuilder ss = new System.Text.StringBuilder(512);
            GetClassName(h,ss,ss.MaxCapacity);
            return ss.ToString();
        }

        /// <summary>
        /// Returns the cursor position, in screen coordinates, recorded for the last message taken
        /// from the queue. Right-click notifications and label-edit starts carry no point, so
        /// callers use this and convert it with PointToClient.
        /// </summary>
        protected static Point GetMessagePos()
        {
            uint pos = api_GetMessagePos();
            Point pnt = new Point((short)LOWORD(pos), (short)HIWORD(pos));
            return pnt;
        }
        /// <summary>
        /// Low 16 bits of a packed value, in the range 0 to 65535. For 0x00280064 this gives 0x64 =
        /// 100.
        /// </summary>
        protected static int LOWORD(uint val)
        {
            return(int)(val & 0xFFFF);
        }

        /// <summary>
        /// High 16 bits of a packed value. For 0x00280064 this gives 0x28 = 40.
        /// </summary>
        protected static int HIWORD( uint val )
        {
            return (int)(val >> 16);
        }

        #endregion /Win32 helper visible functions

        #region Event variables

        /// <summary>
        /// Signature for BeforeCellEdit, AfterCellEdit and HideCellEdit. Handlers may set
        /// CancelEdit on the arguments to veto the edit, and the raisers below act on that flag.
        /// </summary>
        public delegate void CellEditEventHandler(object sender, ListViewCellEditEventArgs ea);

        /// <summary>
        /// Fired when right mouse button is clicked in column header area
        /// </summary>
        public event ColumnClickEventHandler ColumnRightClick;

        /// <summary>
        /// Fired just before column header label edit textbox appears
        /// </summary>
        public event LabelEditEventHandler BeforeColumnLabelEdit;

        /// <summary>
        /// Fired after column header label has changed
        /// </summary>
        public event LabelEditEventHandler AfterColumnLabelEdit;

        /// <summary>
        /// Fired when column header label edit textbox is hidden
        /// </summary>
        public event LabelEditEventHandler HideColumnLabelEdit;

        /// <summary>
        /// Fired just before in-cell text edit textbox appears
        /// </summary>
        public event CellEditEventHandler BeforeCellEdit;

        /// <summary>
        /// Fired after item text/label has changed
        /// </summary>
        public event CellEditEventHandler AfterCellEdit;

        /// <summary>
        /// Fired when in-cell text edit textbox is hidden
        /// </summary>
        public event CellEditEventHandler HideCellEdit;

        /// <summary>
        /// Raised from WndProc when the posted WM_AFTER_ITEM_CHECK arrives. At that point the
        /// item's Checked property already holds its new value, whereas ItemCheck fires before the
        /// change. The arguments carry the item index and the item's current check state.
        /// </summary>
        public event ItemCheckEventHandler AfterItemCheck;

        #endregion /Event variables

        #region Variables

        /// <summary>
        /// Wrapper over base.Columns that admits only ExColumnHeader. Every column access in this
        /// class goes through it.
        /// </summary>
        protected ExColumnHeaderCollection m_columns;
        protected bool m_sortOnColumnClick = true;
        /// <summary>
        /// Index of the column currently sorted on. -1 means none, and in that case Sort does
        /// nothing in column-click mode.
        /// </summary>
        protected int m_sortColumn = -1;
        /// <summary>
        /// The sort order that ListItemComparer reads on every comparison. In column-click mode the
        /// base Sorting stays None, so this field alone holds the order.
        /// </summary>
        protected SortOrder m_sortOrder = SortOrder.None;
        protected int m_lastRightClickedColumn = -1;
        protected ContextMenu m_headerContextMenu = null;
        /// <summary>
        /// Boxed column indices that currently show a sort indicator. UpdateColumnSortImage
        /// maintains the list; custom draw and background erase read it to highlight those columns.
        /// </summary>
        protected ArrayList m_filteredColumns = new ArrayList();

        /// <summary>
        /// Columns at or below this width count as hidden. WndProc ignores divider double-clicks on
        /// them, so auto-size cannot reopen them.
        /// </summary>
        protected const int MIN_VISIBLE_WIDTH = 4;
        
        protected ImageList m_imageList;
        /// <summary>
        /// Indices into m_imageList for the two triangles. InitImageList, called from the
        /// constructor, sets both, so the initial 1 for descending is replaced there.
        /// </summary>
        protected int m_imageIndexAscending;
        protected int m_imageIndexDescending = 1;
        private bool m_imageListInitialized;

        /// <summary>
        /// One text box serves both header and cell editing. Its Tag holds a Point whose X is the
        /// row (-1 for a header) and whose Y is the column.
        /// </summary>
        protected TextBox m_textbox;
        /// <summary>
        /// The form's AcceptButton and CancelButton as they were when the editor opened. They are
        /// put back when the editor is hidden.
        /// </summary>
        private IButtonControl m_holdAcceptButton;
        private IButtonControl m_holdCancelButton;
        /// <summary>
        /// The text at the moment editing began. m_textbox_done compares the box against it to
        /// decide whether a new label is reported, and hiding resets it to null.
        /// </summary>
        private string m_originalText;

        private bool _doubleClickActivation;

        #endregion /Variables

        #region Constructor

        public ExListView():base()
        {
            // Wraps the base collection rather than copying it, so columns added through Columns
            // are the control's real columns.
            m_columns = new ExColumnHeaderCollection(this, base.Columns);
            // Builds the sort triangles before any header is clicked. Their size comes from
            // FontHeight at construction, and the initialized flag keeps a later font change from
            // rebuilding them.
            InitImageList();

            // RegisterWindowMessage returns the same nonzero id for the same string, so one
            // registration per process is enough and later instances reuse the stored value.
            if(WM_AFTER_ITEM_CHECK==0)
            {
                WM_AFTER_ITEM_CHECK = RegisterWindowMessage("AcMgdShared_WM_AFTER_ITEM_CHECK");
            }
            if(WM_HIDE_CH_TEXTBOX == 0)
            {
                WM_HIDE_CH_TEXTBOX = RegisterWindowMessage("AcMgdShared_WM_HIDE_CH_TEXTBOX");
            }
        }

        #endregion /Constructor

        #region IDisposable Methods
        
        // Our virtual form Dispose method
        // all the inherited classes can override our Form Dispose method
        // this is why here we use the override keyword
        protected override void Dispose(bool disposing)
        {
            // The text box is parented to this control. It is disposed here and the field cleared,
            // so later calls such as HideColumnLabelEditTextbox see null and return at once.
            if (disposing && m_textbox != null)
            {
                //if exists frees up the text box from memory
                m_textbox.Dispose();
                m_textbox = null;
            }
            base.Dispose(disposing);
        }

        #endregion /IDisposable Methods

        #region Work With Column Headers

        /// <summary>
        /// Extended column headers of this list view
        /// </summary>
        public new virtual ExColumnHeaderCollection Columns
        {
            get
            {
                return m_columns;
            }
        }

        public bool DoubleClickActivation
        {
            get
            {
                return _doubleClickActivation;
            }
            set
            {
                _doubleClickActivation = value;
            }
        }

        /// <summary>
        /// Handles both mouse and programmatic column header clicks; sorts if so configured
        /// </summary>
        /// <param name="e"></param>
        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            // A header click while the editor is visible is swallowed entirely. Neither
            // ColumnClick nor sorting happens until the edit ends.
            if(m_textbox!=null && m_textbox.Visible)
            {
                return;
            }
            // ColumnClick subscribers run before the sort, so they still see the sort state left
            // by the previous click.
            base.OnColumnClick(e);
            if (m_sortOnColumnClick)
            {
                //toggle the sort order
                ToggleSortOrder(e.Column);                                
                // ToggleSortOrder has already updated the order, the column and the indicator.
                // Sort then installs or reuses the comparer that reads them.
                Sort();
            }
            else
            {
                // With column-click sorting off, the clicked column is not remembered, and no
                // indicator is tied to it.
                m_sortColumn = -1;
            }
        }

        //----------------------------
        // Sorting
        //----------------------------
        /// <summary>
        /// Set this to 'false' in order to allow selection of 
        /// the filtered column as a criterion for sorting or 
        /// show/hide textbox when header clicked
        /// </summary>
        public virtual bool SortOnColumnClick
        {
            get
            {
                return m_sortOnColumnClick;
            }

            set
            {
                // Turning sorting on changes nothing else. Turning it off clears the triangle on
                // the current column, hands None to the base list view through the Sorting setter
                // (which now takes the non-column-click branch) and forgets the column.
                m_sortOnColumnClick = value;
                if (m_sortOnColumnClick == false)
                {
                    //remove any existing sort indicator, unless we
                    //eventually free up this column as sorting column
                    SetColumnSortImage(m_sortColumn, SortOrder.None);
                    //remove any existing sort indicator; unless we
                    //eventually free up this column as sorting column
                    Sorting = SortOrder.None;
                    m_sortColumn = -1;
                }
            }
        }

        /// <summary>
        /// The column index (of items) used for sorting
        /// </summary>
        public virtual int SortColumn
        {
            get
            {
                return m_sortColumn;
            }
            set
            {
                // Updates the indicator before storing the new index. The old column's triangle is
                // cleared when the index changes, and the new column gets the current Sorting.
                // Assigning -1 only clears the old one.
                UpdateColumnSortImage(m_sortColumn, value);
                m_sortColumn = value;
            }
        }

        /// <summary>
        /// Sorting order (ascending, descending or not sorted)
        /// </summary>
        public new virtual SortOrder Sorting
        {
            get
            {
                return m_sortOrder;
            }
            set
            {
                // In column-click mode the base list view's own sort is held at None, so items are
                // ordered only through Sort and ListItemComparer. In the other mode the value
                // passes straight to the base.
                if  (m_sortOnColumnClick == true)
                {
                    if (base.Sorting != SortOrder.None)
                    {
                        //remove native sort status,
                        //since we handle this explicitly
                        base.Sorting = SortOrder.None;
                    }
                }
                else
                {
                    base.Sorting = value;
                }

                m_sortOrder = value;

                //redraw the filtered column indicator (triangle up, down)
                if ( m_sortColumn >= 0 )
                {
                    // Redraws the current column's triangle to match the new order.
                    // ToggleSortOrder depends on this because it sets Sorting before SortColumn.
                    UpdateColumnSortImage(m_sortColumn, m_sortColumn);
                }
            }
        }

        /// <summary>
        ///Sets the sorting image of the previous column to SortOrder.None, and updates the
        ///sorting image of the new column to the current value of Sorting.
        /// </summary>
        /// <param name="oldIndex"></param>
        /// <param name="newIndex"></param>
        protected virtual void UpdateColumnSortImage(int oldIndex, int newIndex)
        {
            //reset old sorting column if it exists and is different from the new index
            if (newIndex != oldIndex)
            {
                // Clears the previous column's triangle. When both indices are equal this is
                // skipped, because the call below redraws that column anyway.
                SetColumnSortImage(oldIndex, SortOrder.None);
            }
            
            if ( newIndex < 0 )
            {
                return;
            }
            
            SetColumnSortImage(newIndex, Sorting);

            // ArrayList.Remove matches boxed ints by value, so moving from column 1 to column 3
            // turns [1] into [3]. With equal indices the entry is removed and added back, leaving
            // a single copy.
            m_filteredColumns.Remove(oldIndex);
            if (!m_filteredColumns.Contains(newIndex)) 
            {
                m_filteredColumns.Add(newIndex);
            }
        }

        /// <summary>
        /// Flips the sorting order of the specified column. when sort order is set to ascending, changes it 
        /// to descending, and vice versa. 
        /// </summary>
        /// <param name="index"></param>
        protected virtual void ToggleSortOrder(int index)
        {
            //flip sorting order of column if the header is the same, otherwise update sorting
            //image of the new column
            if ((Sorting != 
                SortOrder.Ascending) || (m_sortColumn != index))
            {
                //initially, always start as ascending
                Sorting = SortOrder.Ascending;
            }
            else
            {
                Sorting = SortOrder.Descending;
            }
            
            // Worked sequence: clicking column 2 with nothing sorted gives Ascending. Clicking 2
            // again gives Descending, and a third click gives Ascending, since only an Ascending
            // sort on the same column flips. Clicking column 3 while 2 is Ascending starts 3 at
            // Ascending.
            SortColumn = index;
        }


        /// <summary>
        /// Custom sorting method. The method of the base class uses a custom comparer
        /// </summary>
        public virtual void Sort()
        {
            // Outside column-click mode the base sort runs with whatever Sorting and sorter the
            // caller has set.
            if (m_sortOnColumnClick == false)
            {
                base.Sort();
                return;
            }

            // The comparer reads SortColumn directly, so without a column there is nothing to
            // compare by.
            if (m_sortColumn < 0)
            {
                //no column selected for sorting
                return;
            }

            // A sorter already present is reused, including the ListItemComparer installed by an
            // earlier call, and base.Sort applies it again. On the first call none is present, and
            // assigning ListViewItemSorter below makes the base list view sort at once.
            if (ListViewItemSorter != null)
            {
                //user may have items which requires special sorting - use his
                base.Sort();
                return;
            }

            //installs a generic comparer, then default ListView method does sorting
            ListViewItemSorter = new ListItemComparer(this);
        }

        /// <summary>
        /// Column 0 is the item's own text; other indices read SubItems. Every item must therefore
        /// have at least colIndex+1 subitems, or the indexer throws.
        /// </summary>
        protected static String GetListViewItemText (ListViewItem lvi , int colIndex )
        {
            if ( colIndex == 0)
            {
                return lvi.Text;
            }
            return lvi.SubItems[colIndex].Text;
        }

        //--------------------------------------
        // Sorting filtered column utils
        //--------------------------------------
        /// <summary>
        /// Create image list with up- and down-pointing triangles indicating sort status
        /// </summary>
        protected virtual void InitImageList()
        {
            // Ensures the two triangles are added only once. A second pass would append two more
            // images and shift both stored indices.
            if (m_imageListInitialized)
            {
                return;
            }
            m_imageListInitialized = true;

            // Worked values for FontHeight 13: ySize 7, endPoint 7, halfwayPoint 3, so each image
            // is 12 by 7. The up triangle is (3,0), (7,7), (0,7) and the down one is (3,7), (6,1),
            // (0,1). The extra 5 pixels of width leave space to the right of the triangle.
            int ySize = (FontHeight / 2) + 1;
            int startPoint = 0;
            int endPoint = ySize - (startPoint * 2);
            int halfwayPoint = (endPoint / 2);
            Point[] upTriangle;
            Point[] downTriangle;

            if (m_imageList == null)
            {
                m_imageList = new ImageList();
            }
            m_imageList.ImageSize = new Size(ySize + 5, ySize);

            Brush fillBrush = Brushes.SlateGray;

            Bitmap b = new Bitmap(ySize + 5, ySize);
            using (Graphics g = Graphics.FromImage(b))
            {
                // draw a filled up triangle
                upTriangle = new Point[] { 
                                             new Point(halfwayPoint+startPoint,startPoint),
                                             new Point(endPoint+startPoint,endPoint+startPoint),
                                             new Point(startPoint,endPoint+startPoint) };
                g.FillPolygon(fillBrush, upTriangle);
            }
            m_imageList.Images.Add(b);
            // Index of the image just added, 0 for a fresh list. The down triangle follows at 1.
            m_imageIndexAscending = (m_imageList.Images.Count) - 1;

            b = new Bitmap(ySize + 5, ySize);
            using (Graphics g = Graphics.FromImage(b))
            {
                // draw a filled down triangle
                downTriangle = new Point[] { 
                                               new Point((halfwayPoint+startPoint),endPoint+startPoint),
                                               new Point((endPoint+startPoint)-1,(startPoint+1)),
                                               new Point(startPoint,(startPoint+1))};
                g.FillPolygon(fillBrush, downTriangle);
            }
            m_imageList.Images.Add(b);
            m_imageIndexDescending = (m_imageList.Images.Count) - 1;
        }

        /// <summary>
        /// If the column is to be sorted, sets its sort image (up or down-pointing triangle).
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <param name="order"></param>
        protected virtual void SetColumnSortImage(int columnIndex, SortOrder order)
        {
            //we are overriding the default ListView arrows with custom bitmaps in a winform component
            //the first method requires you to allow an ImageList control to be placed next to
            //the header text so the ListView can use it to handle display of the direction arrow.
            //Unfortunately automatic display of arrows is not supported.

            //http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/commctls/listview/macros.asp
            //http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/commctls/listview/structures/lvcolumn.asp
            //http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/commctls/listview/messages/lvm_setcolumn.asp

            IntPtr hHeader = SendMessage ( Handle , LVM_GETHEADER ,IntPtr.Zero ,IntPtr.Zero );
            // Without a header window there is nothing to draw the indicator on, so the call ends
            // here.
            if ( hHeader == IntPtr.Zero ) {
                return;
            }

            //set the header style so can set a bitmap in it
            //http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/commctls/header/messages/hdm_setimagelist.asp
            IntPtr wp = new IntPtr(2);
            // The 2-pixel bitmap margin and the triangle image list are installed on the header on
            // every call, so the image list is in place before any column refers to an image in
            // it.
            SendMessage(hHeader, HDM_SETBITMAPMARGIN, wp, IntPtr.Zero);
            SendMessage(hHeader, HDM_SETIMAGELIST, System.IntPtr.Zero, m_imageList.Handle);

            //check the bitmap
            LVCOLUMN lvc = new LVCOLUMN();
            
            // mask specifies which properties hold values
            lvc.mask = LVCF_FMT | LVCF_IMAGE;

            //the bitmap size equals the height of the font
            lvc.fmt = LVCFMT_IMAGE | LVCFMT_BITMAP_ON_RIGHT;
            //fmt must have exactly this value, not just be a subset! Compare w/ text alignment

            switch (order)
            {
                case SortOrder.None:
                    // An index of -1 names no image, which is how the triangle is removed for an
                    // unsorted column.
                    lvc.iImage = -1;
                    break;
                case SortOrder.Ascending:
                    lvc.iImage = m_imageIndexAscending;
                    break;
                case SortOrder.Descending:
                    lvc.iImage = m_imageIndexDescending;
                    break;
                default:
                    DebugUtil.Assert(false, "unknown sort order");
                    return;
            }
            //explicitly zero out these five fields
            lvc.cchTextMax = 0;
            lvc.cx = 0;
            lvc.iOrder = 0;
            lvc.iSubItem = 0;
            lvc.pszText = IntPtr.Zero;

            // LVM_SETCOLUMN takes the column index in wParam and applies only the fields named in
            // mask. The column's width, text and order are left as they are.
            IntPtr wParam=new IntPtr(columnIndex);

            SendMessageSetColumn(Handle, LVM_SETCOLUMN, wParam, ref lvc);
        }

        // measure width occupied by column header text and
        // initial sorting image (ascending/descending)
        private float GetColumnHeaderWidth(int columnIndex)
        {
            float res = 0.0f;
            // Allocate the Graphics object.
            using (Graphics graphObj = Graphics.FromHwnd(Handle))
            {
                // The header text is measured with the list view's font, limited to a 500-pixel
                // layout width.
                string text = m_columns[columnIndex].Text;
                StringFormat format = new StringFormat(StringFormat.GenericTypographic);
                SizeF size = graphObj.MeasureString(text, Font, /*max_width*/500, format);

                res = size.Width;

                // Room for the triangle plus 10 pixels is added whenever the image list exists,
                // whether or not the column is sorted. With a 12-pixel image that is 22 extra
                // pixels.
                if (m_imageList != null)
                {
                    //also allow for display of up/down sort image after
                    //col title is clicked and ascending/descending set
                    res += (m_imageList.ImageSize.Width + 10);
                }
            }

            return res;                
        }

        /// <summary>
        /// Retrieve width occupied by the widest entry in the specified column; optionally
        /// consider also length of column header
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <param name="bIncludeHeader"></param>
        /// <returns></returns>
        public virtual int GetMaxCellWidth(int columnIndex, bool bIncludeHeader)
        {
            float colWidth = 0.0f;

            // Allocate the Graphics object.
            using (Graphics graphObj = Graphics.FromHwnd(Handle))
            {
                if (bIncludeHeader)
                {
                    // The header width already includes the triangle allowance, so a column can
                    // end up wider than its widest cell.
                    colWidth = GetColumnHeaderWidth(columnIndex);
                }

                //run thru each item subtext at specified sub-item index ...
                foreach (ListViewItem lvi in Items)
                {
                    // Each item's text at columnIndex is measured and the running maximum kept. An
                    // empty list leaves colWidth at 0, or at the header width when that was
                    // included.
                    String labelText = GetListViewItemText(lvi, columnIndex);

                    StringFormat format = new StringFormat(
                        StringFormat.GenericTypographic);

                    SizeF labelSize = graphObj.MeasureString(
                        labelText,
                        Font,
                        /*max_width*/500,
                        format);

                    if (labelSize.Width > colWidth)
                    {
                        colWidth = labelSize.Width;
                    }
                }
            }

            // The fractional width is truncated, then 10 pixels of padding are added: cells
            // measuring 37.6 and 52.2 give 52 + 10 = 62.
            return (int)colWidth + 10;
        }

        /// <summary>
        /// For internal use only
        /// </summary>
        /// <returns></returns>
        public virtual int[] GetColumnIndicesInDisplayOrder()
        {
            int columnCount = this.Columns.Count;
            if (columnCount == 0)
            {
                // With no columns an empty array is returned without messaging the control.
                return new int[0];
            }

            int[] columnOrder = new int[columnCount];

            // pin location so message sink can fill in info
            GCHandle pinnedOrder = new GCHandle();

            try
            {
                // pin!
                pinnedOrder = GCHandle.Alloc(columnOrder, GCHandleType.Pinned);
                // The array is pinned so the garbage collector cannot move it while the control
                // writes the display order through the raw pointer.
                IntPtr pOrderArray = Marshal.UnsafeAddrOfPinnedArrayElement(columnOrder, 0);

                // got message
                IntPtr wParam = new IntPtr(columnCount);
                // wParam gives the number of slots. The control fills columnOrder[i] with the
                // creation index of the column shown at display position i.
                IntPtr res = SendMessage(Handle, LVM_GETCOLUMNORDERARRAY, wParam, pOrderArray);

                DebugUtil.Assert(res != IntPtr.Zero);
                // A zero result means the control did not report the order, and null is returned
                // instead of the unfilled array.
                return (res == IntPtr.Zero) ? null : columnOrder;
            }
            finally
            {
                // The handle is freed on every path, including the return inside try, so the array
                // does not stay pinned.
                if (pinnedOrder.IsAllocated)
                {
                    pinnedOrder.Free();
                }
            }
        }

        /// <summary>
        /// Applies a display order in which indices[i] is the creation index to show at position i.
        /// The array must hold at least Columns.Count entries, because that count is passed as its
        /// length. It stays pinned only while the message is sent. With no columns, nothing is
        /// sent.
        /// </summary>
        public virtual void SetColumnIndicesInDisplayOrder(int[] indices)
        {
            int columnCount = this.Columns.Count;
            if (columnCount == 0)
            {
                return;
            }

            // pin location so message sink can fill in info
            GCHandle pinnedOrder = new GCHandle();

            try
            {
                // pin!
                pinnedOrder = GCHandle.Alloc(indices, GCHandleType.Pinned);
                IntPtr pOrderArray = Marshal.UnsafeAddrOfPinnedArrayElement(indices, 0);

                // got message
                IntPtr wParam = new IntPtr(columnCount);
                IntPtr res = SendMessage(Handle, LVM_SETCOLUMNORDERARRAY, wParam, pOrderArray);

                DebugUtil.Assert(res != IntPtr.Zero);
            }
            finally
            {
                if (pinnedOrder.IsAllocated)
                {
                    pinnedOrder.Free();
                }
            }
        }

        /// <summary>
        /// Get extended header objects in display order (which might differ from their creation order in m_Columns)
        /// </summary>
        /// <returns></returns>
        public virtual ExColumnHeader[] GetColumnHeadersInDisplayOrder()
        {
            // Maps display positions to header objects: an order of [2,0,1] yields the headers
            // created third, first and second.
            int[] columnOrder = GetColumnIndicesInDisplayOrder();
            int columnCount = columnOrder.Length;

            ExColumnHeader[] columns = new ExColumnHeader[columnCount];

            for (int i = 0; i < columnCount; i++)
            {
                columns[i] = m_columns[columnOrder[i]];
            }
            return columns;
        }

        /// <summary>
        /// Public entry that closes any open header or cell editor. It raises the Hide events but
        /// not the After events, so no text is written back.
        /// </summary>
        public virtual void EndEditBox()
        {
            HideColumnLabelEditTextbox();
        }

        #region Column Headers

        /// <summary>
        /// This context menu will be shown when user right-clicks on a column header
        /// </summary>
        public virtual ContextMenu HeaderContextMenu
        {
            get
            {
                return m_headerContextMenu;
            }
            set
            {
                m_headerContextMenu = value;
            }
        }

        /// <summary>
        /// The column header just right-clicked (whether context menu is installed or not)
        /// </summary>
        public virtual int LastRightClickedColumn
        {
            get
            {
                return m_lastRightClickedColumn;
            }
            set {
                m_lastRightClickedColumn = value;
            }
        }

        /// <summary>
        /// Handles header right-clicks; sends ColumnClickEvent, shows context menu if one is installed
        /// </summary>
        /// <param name="ea"></param>
        protected virtual void OnColumnRightClick(ColumnClickEventArgs ea)
        {
            try
            {
                // Recorded before handlers run and whether or not a menu exists, so handlers and
                // menu items can read LastRightClickedColumn.
                m_lastRightClickedColumn = ea.Column;
                if (ColumnRightClick != null)
                {
                    Delegate[] handlers = ColumnRightClick.GetInvocationList();
                    if ((handlers != null) && (handlers.Length > 0))
                    {
                        ColumnRightClick(this, ea);
                    }
                }

                if (m_headerContextMenu != null)
                {
                    //context menu shown if installed, even if no event handler registered.
                    //WM message does not deliver mouse coordinates.
                    Point pntScreen = this.PointToClient(GetMessagePos());
                    m_headerContextMenu.Show(this, pntScreen);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Fires own event, whose arguments also contain current and
        /// delayed check status
        /// </summary>
        /// <param name="ice"></param>
        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            // ItemCheck fires before Checked changes, so here the requested state is only compared
            // with the current one. The after-event is deferred by posting a message.
            base.OnItemCheck(ice);
            if ((Items == null) || (Items.Count == 0) || 
                (ice.Index >= Items.Count))
                return;

            bool isChecked = (ice.NewValue == CheckState.Checked) ? true : false;

            //fire event only when check status changed
            if (isChecked != Items[ice.Index].Checked)
            {
                // The message is posted only when the requested state differs from the current
                // one. wParam carries the index, and lParam carries 1 for checked or 0 otherwise,
                // so Indeterminate counts as unchecked.
                PostMessage(
                    this.Handle,
                    WM_AFTER_ITEM_CHECK,
                    new IntPtr(ice.Index),
                    new IntPtr((isChecked == false) ? 0 : 1));
            }
        }

        /// <summary>
        /// Which column header has the point under it?
        /// </summary>
        /// <param name="lvClientPoint"></param>
        /// <returns></returns>
        protected virtual int GetColumnHeaderFromPoint(Point lvClientPoint)
        {
            //retrieve header control hwnd as first child window of lv window
            IntPtr hwnd = ChildWindowFromPoint(Handle,
                new POINT(lvClientPoint));
            // ChildWindowFromPoint takes list view client coordinates. A zero result means the
            // point lies outside the list view.
            if (hwnd == IntPtr.Zero)
            {
                return -1;
            }

            // Only a hit on the header control counts; any other window under the point gives -1.
            if (GetClassName(hwnd).CompareTo("SysHeader32") != 0)
            {
                return -1;
            }

            //transform form client into absolute coordinates...
            Point pntScreen = this.PointToScreen(lvClientPoint);
            // The point goes through screen coordinates because HDM_HITTEST expects coordinates
            // relative to the header window, not to the list view.
            POINT pntHeaderClient = new POINT(pntScreen );
            ScreenToClient(hwnd, ref pntHeaderClient);

            HD_HITTESTINFO hti = new HD_HITTESTINFO();            
            hti.pt = pntHeaderClient;

            // A negative result means no header item lies under the point. Otherwise hti.iItem
            // holds the column index.
            if (SendMessageHitTest(hwnd, HDM_HITTEST, IntPtr.Zero, ref hti) < 0)
            {
                return -1;
            }

            return hti.iItem;
        }

        /// <summary>
        /// Which rect does column header at specified index occupy?
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        protected virtual bool GetColumnHeaderRect(int index, out Rectangle rect)
        {
            // rect is always assigned, and stays empty on failure, so callers that ignore the
            // result still get a zero-size rectangle.
            rect = new Rectangle();
            if (index < 0)
            {
                return false;
            }

            IntPtr hHeader = SendMessage ( Handle , LVM_GETHEADER ,IntPtr.Zero ,IntPtr.Zero );
            if ( hHeader == IntPtr.Zero ) {
                return false;
            }

            RECT rcColumn = new RECT();
            // HDM_GETITEMRECT returns the column's box relative to the header window. An index
            // past the last column makes the call fail.
            if (!SendMessageGetItemRect(hHeader, HDM_GETITEMRECT, index, ref rcColumn))
            {
                return false;
            }

            // Converts the edge-based RECT into a Rectangle: left 120, right 200, top 0 and bottom
            // 24 give X 120, width 80 and height 24.
            rect.X = rcColumn.left;
            rect.Y = rcColumn.top;
            rect.Width = rcColumn.right - rcColumn.left;
            rect.Height = rcColumn.bottom - rcColumn.top;
            return true;
        }

        /// <summary>
        /// Listens for double-clicks on column header divider (between adjacent columns); resizes accordingly
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Posted by OnItemCheck, so it arrives after the base list view has applied the new
            // check state.
            if (m.Msg == WM_AFTER_ITEM_CHECK)
            {
                int idx = m.WParam.ToInt32();
                bool check = m.LParam.ToInt32() != 0;

                // The index is checked again because items may have been removed between the post
                // and its arrival.
                if ((Items == null) || (idx >= Items.Count))
                    return;

                CheckState oldValue;
                CheckState newValue;
                bool oldChk = Items[idx].Checked;
                // If the item's state no longer matches the posted value, the change did not take
                // hold or was reversed in the meantime, and no event is raised.
                if (oldChk != check)
                    return;

                if (AfterItemCheck == null)
                    return;

                Delegate[] ahs = AfterItemCheck.GetInvocationList();
                if ((ahs == null) || (ahs.Length == 0))
                    return;

                newValue = (check == false) ? 
                    CheckState.Unchecked : CheckState.Checked;
                oldValue = (oldChk == false) ? 
                    CheckState.Unchecked : CheckState.Checked;
                 
                ItemCheckEventArgs ea = 
                    new ItemCheckEventArgs(idx, newValue, oldValue);

                AfterItemCheck(this, ea);
                return;
            }
            else if (m.Msg == WM_HIDE_CH_TEXTBOX)
            {
                // Posted by m_textbox_done, so the editor is hidden only after its key or
                // validation handler has returned.
                HideColumnLabelEditTextbox();
                return;
            }
            else switch (m.Msg)
            {
                case WM_HSCROLL:
                case WM_VSCROLL:
                case WM_SIZE:
                    // The editor's bounds are fixed to a header or cell position, so scrolling or
                    // resizing would leave it over the wrong place. It is closed instead.
                    HideColumnLabelEditTextbox();
                    break;
                case WM_LBUTTONDOWN:
                case WM_LBUTTONUP:
                    // Clicks made with Shift or Ctrl held get their coordinates rewritten before
                    // the base list view sees them.
                    m.LParam = HandleMousePick(m.LParam);
                    break;
                case WM_NOTIFY:
                    // Only the NMHDR is read first, to get the notification code. Starting a
                    // column drag or changing a header item, such as its width, closes the editor
                    // for the same reason as scrolling.
                    NMHDR tnmh = (NMHDR)(Marshal.PtrToStructure(m.LParam, typeof(NMHDR)));
                    if ((tnmh.code == HDN_BEGINDRAG) ||
                        (tnmh.code == HDN_ITEMCHANGINGA) ||
                        ( tnmh.code == HDN_ITEMCHANGINGW ))
                    {
                        HideColumnLabelEditTextbox();
                    }
                    //column header notification event (e.g. just before resizing)
                    NMHEADER nmh = (NMHEADER)m.GetLParam(typeof(NMHEADER));
                    if (nmh.hdr.code == NM_RCLICK)
                    {
                        // note 09/06/04: Application posts arbitrary messages to itself
                        // Thus, we cannot depend on the lparam value to retrieve the two-dim point
                        Point pntScreen = GetMessagePos();
                        int col = GetColumnHeaderFromPoint( this.PointToClient(pntScreen));
                        if (col < 0)
                        {
                            break;
                        }

                        ColumnClickEventArgs args = new ColumnClickEventArgs(col);
                        OnColumnRightClick(args);
                    }
                    else if (nmh.hdr.code == HDN_DIVIDERDBLCLICKW)
                    {
                        ExColumnHeader col = m_columns[nmh.iItem];
                        // Returning without calling the base keeps a narrow, hidden column from
                        // being auto-sized open.
                        if (col.Width <= MIN_VISIBLE_WIDTH)
                        {
                            return;
                        }

                        //note: if we would leave original code in -> infinite recursion
                        base.WndProc(ref m);

                        //allow for text and sort image
                        col = m_columns[nmh.iItem];
                        // The base has already auto-sized the column to its contents. For header
                        // text 60 pixels wide and a 12-pixel image, the width is 60 + 22 + 10 =
                        // 92. If the base set 70, the column is widened to 92, and the method
                        // returns so the message is not handed on again.
                        int width = (int)GetColumnHeaderWidth(nmh.iItem) + 10;
                        if (width > col.Width)
                        {
                            m_columns[nmh.iItem].Width = width;
                            return;
                        }
                    }
                    break;
                case OCM_NOTIFY:
                    // A reflected notification. Only custom draw is handled, and
                    // NotifyListCustomDraw further limits that to this list view's own drawing.
                    int code = ((NMHDR)m.GetLParam(typeof(NMHDR))).code;
                    if (code == NM_CUSTOMDRAW)
                    {
                        NotifyListCustomDraw(ref m);
                    }
                    break;
                case WM_ERASEBKGND:
                    // Only in Details view is each highlighted column's header rectangle filled on
                    // the erase DC passed in wParam. A column whose rectangle cannot be found
                    // yields an empty rectangle and paints nothing.
                    if (View == View.Details)
                    {
                        //after window is maximized or otherwise redrawn highlight
                        //backgrounds of sorted columns
                        foreach (int colIndex in m_filteredColumns)
                        {
                            Rectangle rc;
                            GetColumnHeaderRect(colIndex, out rc);
                            Graphics.FromHdc(m.WParam).FillRectangle(new SolidBrush(Color.Purple), rc);
                        }
                    }
                    break;
            }

            // Every case that breaks out of the switch still lets the base list view process the
            // message.
            base.WndProc (ref m);
        }

        #endregion /Column Headers

        #region Sorted Column

        /// <summary>
        /// Respond to custom draw event of control (header or list); 
        /// see http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/commctls/listview/customdrawnotifications.asp
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        private bool NotifyListCustomDraw(ref System.Windows.Forms.Message m)
        {
            // The default result means the control draws normally. The stage cases below only ask
            // for further notifications.
            m.Result=(IntPtr)CDRF_DODEFAULT;

            NMCUSTOMDRAW nmcd = (NMCUSTOMDRAW)m.GetLParam(typeof(NMCUSTOMDRAW));
            IntPtr h = this.Handle;
            // Custom-draw notifications from other windows, such as the header, are left alone.
            if (nmcd.hdr.hwndFrom != Handle)
            {
                //this message must belong to another control, we are not interested
                return false;
            }

            int stage = nmcd.dwDrawStage;

            switch (stage)
            {
                // The prepaint answer asks for one notification per item, and the item answer asks
                // for one per subitem, which is what brings the subitem stage here.
                case CDDS_PREPAINT:
                    m.Result = (IntPtr)CDRF_NOTIFYITEMDRAW;
                    break;
                case CDDS_ITEMPREPAINT:
                    m.Result = (IntPtr)CDRF_NOTIFYSUBITEMDRAW;
                    break;
                case CDDS_SUBITEMPREPAINT:
                    NMLVCUSTOMDRAW lvcd = (NMLVCUSTOMDRAW)m.GetLParam(typeof(NMLVCUSTOMDRAW));
                    // dwItemSpec is the row being drawn; rows beyond the Items count are skipped.
                    if (lvcd.nmcd.dwItemSpec < Items.Count)
                    {
                        //check whether the filtered column header is to be drawn
                        ListViewItem item = Items[lvcd.nmcd.dwItemSpec];

                        // Only subitem 0 is examined. The row's BackColor becomes WhiteSmoke while
                        // column 0 is in m_filteredColumns and returns to the control's BackColor
                        // otherwise.
                        if (lvcd.iSubItem == 0)
                        {
                            item.BackColor = 
                                (m_filteredColumns.Contains(lvcd.iSubItem)) ? 
                                    Color.WhiteSmoke : BackColor;
                        }
                    }
                    break;
            }

            // The return value is not used by WndProc; the outcome travels in m.Result.
            return false;
        }

        /// <summary>
        /// Sends LVM_HITTEST with a client-coordinate point. The result is the index of the item
        /// under it, or -1.
        /// </summary>
        public int GetItemFromPoint(Point pnt)
        {
            LVHITTESTINFO lv = new LVHITTESTINFO();
            lv.pt.x = pnt.X;
            lv.pt.y = pnt.Y;

            int index = SendMessageItemHitTest(this.Handle, LVM_HITTEST, IntPtr.Zero, ref lv);
            return index;
        }

        /// <summary>
        /// In response to user SHIFT|CTRL + mouse clicks moves the horizontal
        /// click position onto the separator after the first column
        /// </summary>
        /// <param name="lparam"></param>
        /// <returns></returns>
        private IntPtr HandleMousePick(IntPtr lparam)
        {
            // With one column there is no divider after the first column to aim at, so the click
            // is left as it is.
            if (m_columns.Count <= 1) {
                //no adjacent column to resize
                return lparam;
            }

            // GetKeyState sets the high bit while a key is down, which makes the value negative
            // once cast to short. Any of the four Shift and Ctrl keys turns on the rewrite.
            bool resizeColumns = (((short) GetKeyState(VK_LSHIFT) < 0) || 
                ((short) GetKeyState(VK_RSHIFT) < 0) || 
                ((short) GetKeyState(VK_LCONTROL) < 0) || 
                ((short) GetKeyState(VK_RCONTROL) < 0));
            if (resizeColumns ) {

                // Worked value: lParam 0x00280064 is x 100, y 40. With the first column 80 wide,
                // the result is 0x00280050, which is x 80, y 40. The click moves onto the divider
                // after column 0 and keeps its row.
                int dparam = lparam.ToInt32();
                int nVPos = HIWORD( (uint)dparam);
                int nFirstWidth = m_columns[0].Width;
                //keep the vertical position, place the horizontal one at the end of the first column
                int nSecondWidth = (nVPos & 0xFFFF) << 16;
                dparam = nFirstWidth | nSecondWidth;
                lparam = new IntPtr(dparam);
            }
            return lparam;
        }

        #endregion /Sorted Column

        #region Comparer Class

        /// <summary>
        /// ListItemComparer: generic comparer installed if user hasn't installed one
        /// </summary>
        private class ListItemComparer: IComparer
        {
            /// <summary>
            /// The owning list view. It is read on each comparison, so the current SortColumn and
            /// Sorting apply without reinstalling the comparer.
            /// </summary>
            private ExListView m_lv;

            public ListItemComparer(ExListView lv)
            {
                DebugUtil.Assert(lv != null);
                m_lv = lv;
            }

            public int Compare(object x, object y)
            {
                int rc;
                // Both arguments are expected to be ListViewItem; anything else becomes null here.
                ListViewItem lvix = x as ListViewItem;
                ListViewItem lviy = y as ListViewItem;

                String strx = GetListViewItemText(lvix , m_lv.SortColumn );
                String stry = GetListViewItemText(lviy , m_lv.SortColumn );

                // When both first-column texts are empty, the check mark decides instead: in
                // ascending order unchecked items come before checked ones.
                if ((m_lv.SortColumn == 0) && (strx.Length == 0) && (stry.Length == 0)) 
                {
                    //both texts are empty - sort on check mark
                    if (lvix.Checked == lviy.Checked) 
                    {
                        rc = 0;
                    } 
                    else if (lvix.Checked) 
                    {
                        rc=1;
                    } 
                    else 
                    {
                        rc = -1;
                    }
                } 
                else 
                {
                    //regular item text comparison
                    rc = strx.CompareTo(stry);
                }

                // Otherwise the texts are compared with String.CompareTo, a culture-sensitive
                // ordering. Descending negates the result, so "abc", which comes before "abd" in
                // ascending order, comes after it.
                return ((m_lv.Sorting == SortOrder.Descending) ? (-1 * rc) : rc);
            }
        }

        #endregion /Comparer Class

        #region Column Label Editing (outside .NET)

        /// <summary>
        /// Column header collection that accepts only ExColumnHeader objects
        /// </summary>
        public class ExColumnHeaderCollection: ListView.ColumnHeaderCollection
        {
            /// <summary>
            /// The list this wrapper delegates to, normally the list view's own base.Columns.
            /// </summary>
            private System.Windows.Forms.ListView.ColumnHeaderCollection m_columns;

            public ExColumnHeaderCollection(ExListView owner, 
                System.Windows.Forms.ListView.ColumnHeaderCollection columns):base(owner)
            {
                m_columns = columns;
            }

            /// <summary>
            /// Builds a new collection owned by owner instead of wrapping an existing one.
            /// </summary>
            public ExColumnHeaderCollection(ExListView owner
                ):base(owner)
            {
                m_columns = new System.Windows.Forms.ListView.ColumnHeaderCollection(owner);
            }

            public virtual int Add(ExColumnHeader value)
            {
                return m_columns.Add(value);
            }

            /// <summary>
            /// Only an ExColumnHeader gets through. Anything else throws ArgumentException before
            /// the column is added.
            /// </summary>
            public override int Add(System.Windows.Forms.ColumnHeader value)
            {
                if (!(value is ExColumnHeader)) 
                {
                    throw new System.ArgumentException("Object is not an ExColumnHeader");
                }

                return m_columns.Add(value);
            }

            /// <summary>
            /// Creates an ExColumnHeader so string-based adds also pass the type check, then
            /// returns the header through this wrapper's indexer.
            /// </summary>
            public override ColumnHeader Add(string str, int width, HorizontalAlignment textAlign)
            {
                ExColumnHeader h = new ExColumnHeader();
                h.Text = str;
                h.Width = width;
                h.TextAlign = textAlign;

                int i = Add(h);
                return this[i];
            }

            public virtual void Insert(int index, ExColumnHeader val)
            {
                m_columns.Insert(index, val);
            }

            /// <summary>
            /// Applies the same type check as Add before inserting at index.
            /// </summary>
            public virtual void Insert(int index, System.Windows.Forms.ColumnHeader val)
            {
                if (!(val is ExColumnHeader)) 
                {
                    throw new System.ArgumentException("Object is not an ExColumnHeader");
                }

                m_columns.Insert(index, val);
            }

            public virtual void Insert(int index, string str, int width,
                System.Windows.Forms.HorizontalAlignment textAlign)
            {
                ExColumnHeader h = new ExColumnHeader();
                h.Text = str;
                h.Width = width;
                h.TextAlign = textAlign;

                m_columns.Insert(index, h);
            }

            public virtual void AddRange(ExColumnHeader[] values)
            {
                m_columns.AddRange(values);
            }

            /// <summary>
            /// Each header goes through Add. If the third element is not an ExColumnHeader, the
            /// first two are already added when the exception is thrown.
            /// </summary>
            public override void AddRange(System.Windows.Forms.ColumnHeader[] values)
            {
                foreach (System.Windows.Forms.ColumnHeader c in values) 
                {
                    Add(c);
                }
            }

            /// <summary>
            /// Returns null for any entry that is not an ExColumnHeader, such as a column added
            /// through a ListView-typed reference to base.Columns, which bypasses this wrapper's
            /// checks.
            /// </summary>
            public virtual ExColumnHeader this[int index]
            {
                get
                {
                    return m_columns[index] as ExColumnHeader;
                }
            }

            public virtual int Count
            {
                get
                {
                    return m_columns.Count;
                }
            }

            public virtual bool IsReadOnly
            {
                get
                {
                    return m_columns.IsReadOnly;
                }
            }

            public override void Clear()
            {
                m_columns.Clear();
            }

            public bool Contains(System.Windows.Forms.ColumnHeader value)
            {
                return m_columns.Contains(value);
            }

            public virtual System.Collections.IEnumerator GetEnumerator()
            {
                return m_columns.GetEnumerator();
            }

            public int IndexOf(System.Windows.Forms.ColumnHeader value)
            {
                return m_columns.IndexOf(value);
            }

            public override void Remove(System.Windows.Forms.ColumnHeader column)
            {
                m_columns.Remove(column);
            }

            public override void RemoveAt(int index)
            {
                m_columns.RemoveAt(index);
            }

        }

        /// <summary>
        /// Edits textual content of column header on double left click
        /// </summary>
        public virtual void EditColumnLabel(int index)
        {
            // Any editor already open is closed first, so only one edit is active at a time.
            HideColumnLabelEditTextbox();
            Rectangle rc;
            // Ends quietly when the column has no header rectangle, for instance for an index out
            // of range.
            if (!GetColumnHeaderRect(index, out rc))
            {
                return;
            }

            LabelEditEventArgs ea = new LabelEditEventArgs(index, m_columns[index].Text);
            // Subscribers may set CancelEdit to stop the edit before the box appears.
            OnBeforeColumnLabelEdit(ea);
            if (ea.CancelEdit)
            {
                return;
            }

            // Stored so m_textbox_done can tell whether the title changed.
            m_originalText = m_columns[index].Text;
            ShowColumnLabelEditTextbox(index, ea.Label);
        }

        // Large number of supporting methods follow
        /// <summary>
        /// EditCell: Handle in place editing of list items
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        public virtual void EditCell(int rowIndex, int colIndex)
        {
            // Closes any open editor first, as EditColumnLabel does.
            HideColumnLabelEditTextbox();

            // The column's AllowCellEdit switch is checked before anything else. rowIndex is not
            // validated and must lie within Items.
            if(!Columns[colIndex].AllowCellEdit)
            {
                //this cell cannot be edited
                return;
            }

            Rectangle rcColHdr;
            if (!GetColumnHeaderRect(colIndex, out rcColHdr))
            {
                return;
            }

            // The cell's current text becomes both the box's initial text and the reference for
            // change detection.
            string sLabel = Items[rowIndex].SubItems[colIndex].Text;
            ListViewCellEditEventArgs ea = new ListViewCellEditEventArgs(rowIndex, colIndex, sLabel);

            OnBeforeCellEdit(ea);
            if (ea.CancelEdit)
            {
                return;
            }

            m_originalText = sLabel;
            ShowCellEditTextbox(rowIndex, colIndex, ea.Label);
        }

        protected virtual void OnBeforeColumnLabelEdit(LabelEditEventArgs ea)
        {
            // All the On… raisers follow this pattern: invoke the event only when it has
            // subscribers, and throw again whatever a handler throws.
            try
            {
                if (BeforeColumnLabelEdit != null)
                {
                    Delegate[] handlers = BeforeColumnLabelEdit.GetInvocationList();
                    if ((handlers != null) && (handlers.Length > 0))
                    {
                        BeforeColumnLabelEdit(this, ea);
                    }
                    // A cancel hides any visible editor. When called from EditColumnLabel the
                    // editor is already hidden, so this has no effect there.
                    if (ea.CancelEdit)
                    {
                        //end edit immediately
                        HideColumnLabelEditTextbox();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected virtual void OnAfterColumnLabelEdit(LabelEditEventArgs ea)
        {
            try
            {
                if (AfterColumnLabelEdit != null)
                {
                    Delegate[] handlers = AfterColumnLabelEdit.GetInvocationList();
                    if ((handlers != null) && (handlers.Length > 0))
                    {
                        AfterColumnLabelEdit(this, ea);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected virtual void OnHideColumnLabelEdit(LabelEditEventArgs ea)
        {
            try
            {
                if (HideColumnLabelEdit != null)
                {
                    Delegate[] handlers = HideColumnLabelEdit.GetInvocationList();
                    if ((handlers != null) && (handlers.Length > 0))
                    {
                        HideColumnLabelEdit(this, ea);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected override void OnBeforeLabelEdit(LabelEditEventArgs e)
        {
            // Native label editing is kept only for lists where no column allows cell edits.
            bool bsubEdit = false;

            for(int i=0; i<Columns.Count; i++)
            {
                if(Columns[i].AllowCellEdit)
                {
                    bsubEdit = true;
                    break;
                }
            }

            if(!bsubEdit)
            {
                base.OnBeforeLabelEdit(e);
                return;
            }

            // The edit start carries no point, so the cursor position of the current message is
            // used, with 4 pixels added to x so it lands inside the cell.
            Point ptTextbox = this.PointToClient(GetMessagePos());
            ptTextbox.X += 4;

            int nIndex = GetItemFromPoint(ptTextbox);

            // The same x with y set to 2 falls inside the header row at the top of the client
            // area, so the header hit test gives the column under the cursor.
            ptTextbox.Y = 2;
            int nColIndex = GetColumnHeaderFromPoint(ptTextbox);

            if((nColIndex >= 0) && (nIndex >= 0))
            {
                EditCell(nIndex, nColIndex);
            }
            // The native item-text edit is always cancelled here; the custom editor, when it
            // opens, takes its place.
            e.CancelEdit = true;            
        }

        protected virtual void OnHideCellEdit(ListViewCellEditEventArgs ea)
        {
            try
            {
                if (HideCellEdit != null)
                {
                    Delegate[] handlers = HideCellEdit.GetInvocationList();
                    if ((handlers != null) && (handlers.Length > 0))
                    {
                        HideCellEdit.Invoke(this, ea);
                    }
                    if (ea.CancelEdit)
                    {
                        //end edit immediately
                        HideColumnLabelEditTextbox();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected virtual void OnBeforeCellEdit(ListViewCellEditEventArgs ea)
        {
            try
            {
                if (BeforeCellEdit != null)
                {
                    Delegate[] handlers = BeforeCellEdit.GetInvocationList();
                    if ((handlers != null) && (handlers.Length > 0))
                    {
                        BeforeCellEdit.Invoke(this, ea);
                    }
                    if (ea.CancelEdit)
                    {
                        //end edit immediately
                        HideColumnLabelEditTextbox();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected virtual void OnAfterCellEdit(ListViewCellEditEventArgs ea)
        {
            try
            {
                if (AfterCellEdit != null)
                {
                    Delegate[] handlers = AfterCellEdit.GetInvocationList();
                    if ((handlers != null) && (handlers.Length > 0))
                    {
                        AfterCellEdit.Invoke(this, ea);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //-------------------------------------
        // Textbox editing:
        //   initTexbox
        //   proceduresto prepare textbox values for either 
        //   columnheader or cell edit
        //   one procedure to hide column edit or cell edit
        //   one procedure performing end edit checks on 
        //   any textbox leave
        //-------------------------------------
        private void InitTextBox()
        {
            // Created once on first use and parented to the list view, so its Bounds are in list
            // view client coordinates, the same space as the header and item rectangles.
            if (m_textbox == null)
            {
                m_textbox = new TextBox();
                m_textbox.Visible = false;
                m_textbox.Parent = this;
                //determine when [RETURN|ESC] was hit
                m_textbox.KeyDown += new KeyEventHandler(m_textbox_KeyDown);

                m_textbox.Validating += new System.ComponentModel.CancelEventHandler(m_textbox_Validating);
                m_textbox.Validated += new EventHandler(m_textbox_Validated);
            }
        }

        private bool ShowColumnLabelEditTextbox(int colIndex, string sDefault)
        {
            // Creates the box on first use before its bounds and text are set.
            InitTextBox();
            
            Rectangle rc;
            if (!GetColumnHeaderRect(colIndex, out rc))
            {
                HideColumnLabelEditTextbox();
                return false;
            }

            // A Tag of (-1, colIndex) marks a header edit. The hide and done paths test for the -1
            // in X.
            m_textbox.Tag = new Point(-1, colIndex);
            m_textbox.Bounds = rc;
            m_textbox.Text = sDefault;

            m_textbox.Enabled = true;
            m_textbox.Visible = true;
            m_textbox.BringToFront();
            m_textbox.Focus();
            m_textbox.SelectAll();

            // The dialog's default buttons are saved and cleared so Enter and Escape reach the
            // KeyDown handler instead of closing the dialog.
            Form ph = FindForm();
            if (ph != null)
            {
                m_holdAcceptButton = ph.AcceptButton;
                m_holdCancelButton = ph.CancelButton;
                ph.AcceptButton = null;
                ph.CancelButton = null;
            }

            return true;
        }

        private bool ShowCellEditTextbox(int rowIndex, int colIndex, string sDefault)
        {
            Rectangle rc2;

            // The box takes its horizontal span from the column's header rectangle and its
            // vertical span from the row. Header X 120 and width 80 with item Y 40 and height 17
            // give bounds (120, 40, 80, 17).
            Rectangle rc = GetItemRect(rowIndex);
            if (!GetColumnHeaderRect(colIndex, out rc2))
            {
                HideColumnLabelEditTextbox();
                return false;
            }

            Rectangle rcVTextbox = new Rectangle( rc2.X, rc.Y, rc2.Width, rc.Height);
            InitTextBox();

            // Tag X holds the row and Y the column. The hide and done paths read them back from
            // the same positions.
            m_textbox.Tag = new Point(rowIndex, colIndex);
            m_textbox.Bounds = rcVTextbox;
            m_textbox.Text = sDefault;

            m_textbox.Enabled = true;
            m_textbox.Visible = true;
            m_textbox.BringToFront();
            m_textbox.Focus();
            m_textbox.SelectAll();

            Form frm = FindForm();
            if (frm != null)
            {
                m_holdAcceptButton = frm.AcceptButton;
                m_holdCancelButton = frm.CancelButton;
                frm.AcceptButton = null;
                frm.CancelButton = null;
            }

            return true;
        }

        private void HideColumnLabelEditTextbox()
        {
            // Only a visible editor is hidden, so the method can be called freely from the scroll,
            // resize, notification and cancel paths.
            if (m_textbox == null || !m_textbox.Visible)
            {
                return;
            }
            m_textbox.Enabled = false;
            m_textbox.Visible = false;
            m_textbox.CausesValidation = true;
            m_textbox.SendToBack();
            // Shrinking to zero size and sending the box to the back keep it from covering headers
            // or cells while hidden.
            m_textbox.Width = 0;
            m_textbox.Height = 0;

            // Restores the form's default buttons saved when the editor was shown.
            Form frm = this.FindForm();
            if (frm != null)
            {
                frm.AcceptButton = m_holdAcceptButton;
                frm.CancelButton = m_holdCancelButton;
            }

            m_originalText = null;

            int col, row;
            // The local named col receives Tag.X, which is -1 for a header edit or the row index
            // for a cell edit. The local named row receives Tag.Y, the column index.
            Point tag = (Point)m_textbox.Tag;
            col = tag.X;
            row = tag.Y;
            DebugUtil.Assert(row >= 0);

            // The hide events carry no label. For a header edit the item is the column index; for
            // a cell edit the arguments are row index then column index, in the same order as in
            // EditCell.
            if (col == -1)
            {
                LabelEditEventArgs ea = new LabelEditEventArgs(row, null);
                OnHideColumnLabelEdit(ea);                                
            }
            else
            {
                string sLabel = null;
                ListViewCellEditEventArgs ea = new ListViewCellEditEventArgs(col, row, sLabel);
                OnHideCellEdit(ea);
            }
        }

        private void m_textbox_Validating(System.Object sender,
            System.ComponentModel.CancelEventArgs e)
        {
            // Leaving the box while it is still enabled commits the text, as Enter would.
            if (m_textbox.Enabled)
                m_textbox_done(false);
            // If a handler cancelled the commit, the box is still enabled. Validation is then
            // cancelled and focus returned, so focus cannot leave until a commit is accepted.
            if (m_textbox.Enabled)
            {
                e.Cancel = true;
                m_textbox.Focus();
            }
        }

        private void m_textbox_Validated(System.Object sender, System.EventArgs e)
        {
            DebugUtil.Assert(!m_textbox.Enabled);
        }

        private void m_textbox_KeyDown(System.Object sender, 
            System.Windows.Forms.KeyEventArgs e)
        {
            // Enter commits and Escape cancels. Both go through m_textbox_done, which decides
            // whether the box is hidden.
            if (e.KeyCode == Keys.Return)
            {
                m_textbox_done(false);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                m_textbox_done(true);
            }
        }

        private void m_textbox_done(bool cancel)
        {
            DebugUtil.Assert(m_textbox != null);

            int col, row;
            // Decodes the Tag the same way as HideColumnLabelEditTextbox: col holds Tag.X (the
            // row, or -1) and row holds Tag.Y (the column).
            Point tag = (Point)m_textbox.Tag;
            col = tag.X;
            row = tag.Y;
            DebugUtil.Assert(row >= 0);
            if (row < 0)
            {
                HideColumnLabelEditTextbox();
                return;
            }
            // The label stays null when the edit is cancelled or the text is unchanged. After
            // handlers then receive null, and nothing is written back.
            string sText = null;
            if (!cancel && m_originalText.CompareTo(m_textbox.Text) != 0)
            {
                sText = m_textbox.Text;
            }
            bool initialEnabled = m_textbox.Enabled;
            // Disabled before the After event, so a Validating call set off by focus moves during
            // the handler does not commit a second time.
            m_textbox.Enabled = false;
            bool bCancel = false;

            if (col == -1)
            {
                LabelEditEventArgs ea = new LabelEditEventArgs(row, sText);
                OnAfterColumnLabelEdit(ea);
                bCancel = ea.CancelEdit;
                // ea.Item is the column index taken from Tag.Y; the title is written only if no
                // handler cancelled and a changed label exists.
                if (!bCancel && ea.Label != null)
                {
                    m_columns[ea.Item].Text = ea.Label;
                }
            }
            else
            {
             
                ListViewCellEditEventArgs ea = new ListViewCellEditEventArgs(col, 
                    row, sText);
                OnAfterCellEdit(ea);
                bCancel = ea.CancelEdit;
                if (!bCancel && ea.Label != null)
                {
                    // With Tag (3, 2) this writes Items[3].SubItems[2], the row and column that
                    // EditCell opened.
                    Items[col].SubItems[row].Text = ea.Label;
                }
            }
            // A cancelling handler keeps the editor open; it is re-enabled and focused only if it
            // was enabled on entry.
            if (bCancel)
            {
                if (initialEnabled)
                {
                    m_textbox.Enabled = true;
                    m_textbox.Focus();
                }
            }
            else
            {
                // Hiding is deferred to WndProc by a posted message, so the box is not hidden
                // while its own KeyDown or Validating handler is still running.
                PostMessage(this.Handle,WM_HIDE_CH_TEXTBOX, 
                    System.IntPtr.Zero, System.IntPtr.Zero);
            }
        }
        #endregion Column Label Editing (outside .NET)

        /// <summary>
        /// Tests the WS_VSCROLL bit of the window style, which is set while the vertical scroll bar
        /// is shown.
        /// </summary>
        public bool IsVerticalScrollBarVisible
        {
            get { 
                return ( (GetWindowLong(this.Handle, GWL_STYLE) & WS_VSCROLL) == WS_VSCROLL);
            }
        }

        /// <summary>
        /// Tests the WS_HSCROLL bit of the window style, in the same way as for the vertical bar.
        /// </summary>
        public bool IsHorizontalScrollBarVisible
        {
            get { 
                return ((GetWindowLong(this.Handle, GWL_STYLE) & WS_HSCROLL) == WS_HSCROLL);
            }
        }

        #endregion /Work With Column Headers
    }
}
