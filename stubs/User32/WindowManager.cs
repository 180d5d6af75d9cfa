// Stand-in for the window side of Windows' user32 (with the list view and header answers of
// comctl32) that the WinForms controls of 004 ask for: the managed half of libuser32.so, which
// calls Install once and then hands every call to Call. It answers from Mono's own WinForms
// windows (Control.FromHandle) and keeps what is set on it. Not Windows.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace User32StandIn
{
    public static class WindowManager
    {
        delegate IntPtr Handler(int fn, IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        // Kept in a field so the function pointer given to the native half stays valid.
        static Handler handler_;

        /// <summary>Called by libuser32.so through Mono's embedding API (once by each copy of it).</summary>
        public static IntPtr Install()
        {
            if (handler_ == null)
                handler_ = Call;
            return Marshal.GetFunctionPointerForDelegate(handler_);
        }

        const int FN_SENDMESSAGE = 1, FN_POSTMESSAGE = 2, FN_GETMESSAGEPOS = 3, FN_CHILDWINDOWFROMPOINT = 4,
            FN_GETCLASSNAME = 5, FN_SCREENTOCLIENT = 6, FN_GETKEYSTATE = 7, FN_GETWINDOWLONG = 8, FN_GETACTIVEWINDOW = 9,
            FN_GETDOUBLECLICKTIME = 10;

        static IntPtr Call(int fn, IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // An exception must not unwind into the native caller.
            try
            {
                switch (fn)
                {
                    case FN_SENDMESSAGE: return SendMessage(Control.FromHandle(hwnd), msg, wParam, lParam);
                    case FN_POSTMESSAGE: return PostMessage(hwnd, msg, wParam, lParam) ? (IntPtr)1 : IntPtr.Zero;
                    case FN_GETMESSAGEPOS:
                        Point pos = Control.MousePosition;
                        return (IntPtr)(((pos.Y & 0xFFFF) << 16) | (pos.X & 0xFFFF));
                    case FN_CHILDWINDOWFROMPOINT:
                        return ChildWindowFromPoint(Control.FromHandle(hwnd), new Point(Low(wParam), Low(lParam)));
                    case FN_GETCLASSNAME: return (IntPtr)GetClassName(Control.FromHandle(hwnd), wParam, msg);
                    case FN_SCREENTOCLIENT: return ScreenToClient(Control.FromHandle(hwnd), wParam) ? (IntPtr)1 : IntPtr.Zero;
                    case FN_GETKEYSTATE: return (IntPtr)GetKeyState(msg);
                    case FN_GETWINDOWLONG: return (IntPtr)GetWindowLong(Control.FromHandle(hwnd), msg);
                    case FN_GETACTIVEWINDOW: return Form.ActiveForm != null ? Form.ActiveForm.Handle : IntPtr.Zero;
                    case FN_GETDOUBLECLICKTIME: return (IntPtr)SystemInformation.DoubleClickTime;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("user32 stand-in: " + e);
            }
            return IntPtr.Zero;
        }

        // A C int in a pointer-sized argument: only the low 32 bits are the value.
        static int Low(IntPtr value)
        {
            return unchecked((int)value.ToInt64());
        }

        #region Windows

        /// <summary>Every child window, also those Mono adds implicitly (a list view's header and scroll bars).</summary>
        static IEnumerable<Control> Children(Control parent)
        {
            MethodInfo all = typeof(Control.ControlCollection).GetMethod("GetAllControls", BindingFlags.Instance | BindingFlags.NonPublic);
            return all != null ? (Control[])all.Invoke(parent.Controls, null) : (IEnumerable<Control>)parent.Controls.Cast();
        }

        static IEnumerable<Control> Cast(this Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                yield return c;
            }
        }

        static string ClassName(Control c)
        {
            if (c is ListView)
            {
                return "SysListView32";
            }
            if (c.Parent is ListView && c.GetType().Name == "HeaderControl")
            {
                return "SysHeader32";
            }
            return c.GetType().Name;
        }

        static Control Header(ListView list)
        {
            foreach (Control c in Children(list))
            {
                if (ClassName(c) == "SysHeader32")
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// The child under a point given in the parent's client coordinates, the parent itself when
        /// no child is there, or 0 outside the parent. Hidden children are passed over: Mono keeps
        /// hidden implicit children (scroll bars, the header outside Details view) at stale bounds.
        /// </summary>
        static IntPtr ChildWindowFromPoint(Control parent, Point pt)
        {
            if (parent == null || !new Rectangle(Point.Empty, parent.ClientSize).Contains(pt))
            {
                return IntPtr.Zero;
            }
            foreach (Control c in Children(parent))
            {
                if (c.Visible && c.Bounds.Contains(pt))
                {
                    return c.Handle;
                }
            }
            return parent.Handle;
        }

        static int GetClassName(Control c, IntPtr buffer, int size)
        {
            if (c == null || buffer == IntPtr.Zero || size <= 0)
            {
                return 0;
            }
            byte[] name = Encoding.ASCII.GetBytes(ClassName(c));
            int length = Math.Min(name.Length, size - 1);
            Marshal.Copy(name, 0, buffer, length);
            Marshal.WriteByte(buffer, length, 0);
            return length;
        }

        static bool ScreenToClient(Control c, IntPtr point)
        {
            if (c == null || point == IntPtr.Zero)
            {
                return false;
            }
            Point pt = c.PointToClient(new Point(Marshal.ReadInt32(point, 0), Marshal.ReadInt32(point, 4)));
            Marshal.WriteInt32(point, 0, pt.X);
            Marshal.WriteInt32(point, 4, pt.Y);
            return true;
        }

        const int VK_SHIFT = 0x10, VK_CONTROL = 0x11, VK_MENU = 0x12, VK_LSHIFT = 0xA0, VK_RSHIFT = 0xA1,
            VK_LCONTROL = 0xA2, VK_RCONTROL = 0xA3, VK_LMENU = 0xA4, VK_RMENU = 0xA5;

        /// <summary>High bit set (a negative short) while the key is down. Mono knows no left or right.</summary>
        static int GetKeyState(int vk)
        {
            Keys modifiers = Control.ModifierKeys;
            bool down;
            switch (vk)
            {
                case VK_SHIFT: case VK_LSHIFT: case VK_RSHIFT: down = (modifiers & Keys.Shift) != 0; break;
                case VK_CONTROL: case VK_LCONTROL: case VK_RCONTROL: down = (modifiers & Keys.Control) != 0; break;
                case VK_MENU: case VK_LMENU: case VK_RMENU: down = (modifiers & Keys.Alt) != 0; break;
                default: down = false; break;
            }
            return down ? -32768 : 0;
        }

        const int GWL_STYLE = -16;
        const long WS_CHILD = 0x40000000, WS_VISIBLE = 0x10000000, WS_DISABLED = 0x08000000,
            WS_VSCROLL = 0x200000, WS_HSCROLL = 0x100000;

        static long GetWindowLong(Control c, int index)
        {
            if (c == null || index != GWL_STYLE)
            {
                return 0;
            }
            long style = (c.Parent != null ? WS_CHILD : 0) | (c.Visible ? WS_VISIBLE : 0) | (c.Enabled ? 0 : WS_DISABLED);
            foreach (Control child in Children(c))
            {
                if (child is VScrollBar && child.Visible)
                {
                    style |= WS_VSCROLL;
                }
                else if (child is HScrollBar && child.Visible)
                {
                    style |= WS_HSCROLL;
                }
            }
            return style;
        }

        /// <summary>Queues the message for the window as Mono's own message queue does.</summary>
        static bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Assembly forms = typeof(Control).Assembly;
            Type msgType = forms.GetType("System.Windows.Forms.Msg");
            MethodInfo post = forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null,
                new Type[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
            return (bool)post.Invoke(null, new object[] { hwnd, Enum.ToObject(msgType, msg), wParam, lParam });
        }

        #endregion

        #region List view and header messages

        const int LVM_FIRST = 0x1000, LVM_HITTEST = LVM_FIRST + 18, LVM_GETHEADER = LVM_FIRST + 31,
            LVM_SETCOLUMNORDERARRAY = LVM_FIRST + 58, LVM_GETCOLUMNORDERARRAY = LVM_FIRST + 59, LVM_SETCOLUMNW = LVM_FIRST + 96;
        const int HDM_FIRST = 0x1200, HDM_HITTEST = HDM_FIRST + 6, HDM_GETITEMRECT = HDM_FIRST + 7,
            HDM_SETIMAGELIST = HDM_FIRST + 8, HDM_SETBITMAPMARGIN = HDM_FIRST + 20;
        const int LVCF_FMT = 0x1, LVCF_IMAGE = 0x10;
        const int LVHT_NOWHERE = 0x1, LVHT_ONITEM = 0xE, HHT_NOWHERE = 0x1, HHT_ONHEADER = 0x2;

        /// <summary>What a header or a list view keeps of the values set on it by messages.</summary>
        class WindowValues
        {
            public IntPtr ImageList;
            public int BitmapMargin = 6;
            public Dictionary<int, int> ColumnFormats = new Dictionary<int, int>();
            public Dictionary<int, int> ColumnImages = new Dictionary<int, int>();
        }

        static readonly ConditionalWeakTable<Control, WindowValues> values_ = new ConditionalWeakTable<Control, WindowValues>();

        static IntPtr SendMessage(Control c, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (c == null)
            {
                return IntPtr.Zero;
            }
            WindowValues values = values_.GetOrCreateValue(c);
            ListView list = c as ListView;
            ListView owner = ClassName(c) == "SysHeader32" ? (ListView)c.Parent : null;

            if (list != null && msg == LVM_GETHEADER)
            {
                Control header = Header(list);
                return header != null ? header.Handle : IntPtr.Zero;
            }
            if (list != null && msg == LVM_SETCOLUMNW)
            {
                int column = Low(wParam);
                if (column < 0 || column >= list.Columns.Count || lParam == IntPtr.Zero)
                {
                    return IntPtr.Zero;
                }
                // LVCOLUMN: mask, fmt, cx, pszText (pointer-aligned), cchTextMax, iSubItem, iImage, iOrder.
                int mask = Marshal.ReadInt32(lParam, 0);
                int imageOffset = (12 + IntPtr.Size - 1) / IntPtr.Size * IntPtr.Size + IntPtr.Size + 8;
                if ((mask & LVCF_FMT) != 0)
                {
                    values.ColumnFormats[column] = Marshal.ReadInt32(lParam, 4);
                }
                if ((mask & LVCF_IMAGE) != 0)
                {
                    values.ColumnImages[column] = Marshal.ReadInt32(lParam, imageOffset);
                }
                return (IntPtr)1;
            }
            if (list != null && (msg == LVM_GETCOLUMNORDERARRAY || msg == LVM_SETCOLUMNORDERARRAY))
            {
                int count = Math.Min(Low(wParam), list.Columns.Count);
                if (lParam == IntPtr.Zero)
                {
                    return IntPtr.Zero;
                }
                for (int i = 0; i < count; i++)
                {
                    if (msg == LVM_SETCOLUMNORDERARRAY)
                    {
                        list.Columns[Marshal.ReadInt32(lParam, 4 * i)].DisplayIndex = i;
                    }
                    else
                    {
                        Marshal.WriteInt32(lParam, 4 * i, ColumnAtDisplayIndex(list, i).Index);
                    }
                }
                return (IntPtr)1;
            }
            if (list != null && msg == LVM_HITTEST)
            {
                // LVHITTESTINFO: pt, flags, iItem, iSubItem.
                ListViewHitTestInfo hit = list.HitTest(Marshal.ReadInt32(lParam, 0), Marshal.ReadInt32(lParam, 4));
                int item = hit.Item != null ? hit.Item.Index : -1;
                Marshal.WriteInt32(lParam, 8, item >= 0 ? LVHT_ONITEM : LVHT_NOWHERE);
                Marshal.WriteInt32(lParam, 12, item);
                Marshal.WriteInt32(lParam, 16, hit.SubItem != null ? hit.Item.SubItems.IndexOf(hit.SubItem) : 0);
                return (IntPtr)item;
            }
            if (owner != null && msg == HDM_GETITEMRECT)
            {
                Rectangle rc;
                if (!ColumnRect(owner, c, Low(wParam), out rc) || lParam == IntPtr.Zero)
                {
                    return IntPtr.Zero;
                }
                Marshal.WriteInt32(lParam, 0, rc.Left);
                Marshal.WriteInt32(lParam, 4, rc.Top);
                Marshal.WriteInt32(lParam, 8, rc.Right);
                Marshal.WriteInt32(lParam, 12, rc.Bottom);
                return (IntPtr)1;
            }
            if (owner != null && msg == HDM_HITTEST)
            {
                // HDHITTESTINFO: pt, flags, iItem; the point is in the header's client coordinates.
                Point pt = new Point(Marshal.ReadInt32(lParam, 0), Marshal.ReadInt32(lParam, 4));
                for (int i = 0; i < owner.Columns.Count; i++)
                {
                    Rectangle rc;
                    if (ColumnRect(owner, c, i, out rc) && rc.Contains(pt))
                    {
                        Marshal.WriteInt32(lParam, 8, HHT_ONHEADER);
                        Marshal.WriteInt32(lParam, 12, i);
                        return (IntPtr)i;
                    }
                }
                Marshal.WriteInt32(lParam, 8, HHT_NOWHERE);
                Marshal.WriteInt32(lParam, 12, -1);
                return (IntPtr)(-1);
            }
            if (owner != null && msg == HDM_SETIMAGELIST)
            {
                IntPtr previous = values.ImageList;
                values.ImageList = lParam;
                return previous;
            }
            if (owner != null && msg == HDM_SETBITMAPMARGIN)
            {
                int previous = values.BitmapMargin;
                values.BitmapMargin = Low(wParam);
                return (IntPtr)previous;
            }
            return IntPtr.Zero;
        }

        static ColumnHeader ColumnAtDisplayIndex(ListView list, int displayIndex)
        {
            foreach (ColumnHeader column in list.Columns)
            {
                if (column.DisplayIndex == displayIndex)
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>A header item's box in the header's client coordinates: items lie side by side in display order.</summary>
        static bool ColumnRect(ListView list, Control header, int index, out Rectangle rc)
        {
            rc = Rectangle.Empty;
            if (index < 0 || index >= list.Columns.Count)
            {
                return false;
            }
            ColumnHeader column = list.Columns[index];
            int left = 0;
            foreach (ColumnHeader other in list.Columns)
            {
                if (other.DisplayIndex < column.DisplayIndex)
                {
                    left += other.Width;
                }
            }
            rc = new Rectangle(left, 0, column.Width, header.Height);
            return true;
        }

        #endregion
    }
}
