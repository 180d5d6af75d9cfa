// The short example of the 004 controls: a form with an ExListView (check boxes, a column edited in
// place) and a LabelEllipsis with a long text. Click a column header to sort by it; double-click a
// "Note" cell to edit it (Enter keeps the text, Escape drops it). What the controls report is
// printed on standard output.
using System;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Internal.Forms;

namespace FormsExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "ExListView example";
            form.Width = 480;
            form.Height = 260;

            ExListView list = new ExListView();
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.CheckBoxes = true;
            list.FullRowSelect = true;
            list.Columns.Add("Name", 120, HorizontalAlignment.Left);
            list.Columns.Add("Kind", 100, HorizontalAlignment.Left);
            ExColumnHeader note = new ExColumnHeader();
            note.Text = "Note";
            note.Width = 220;
            note.AllowCellEdit = true;
            list.Columns.Add(note);
            list.Items.Add(new ListViewItem(new string[] { "Walls", "outline", "outer walls, 300 mm" }));
            list.Items.Add(new ListViewItem(new string[] { "Doors", "block", "from the door library" }));
            list.Items.Add(new ListViewItem(new string[] { "Axes", "line", "grid of the building" }));
            list.Items.Add(new ListViewItem(new string[] { "Furniture", "block", "not for print" }));

            list.ColumnClick += delegate(object sender, ColumnClickEventArgs e)
            {
                // ColumnClick is raised before the control sorts, so the order is printed afterwards.
                form.BeginInvoke(new MethodInvoker(delegate
                {
                    string order = "";
                    foreach (ListViewItem item in list.Items)
                    {
                        order += (order.Length == 0 ? "" : ", ") + item.Text;
                    }
                    Print("sorted by column " + list.SortColumn + " " + list.Sorting + ": " + order);
                }));
            };
            list.MouseDoubleClick += delegate(object sender, MouseEventArgs e)
            {
                // EditCell opens the editor only in a column that allows cell editing.
                ListViewHitTestInfo hit = list.HitTest(e.Location);
                if (hit.Item != null && hit.SubItem != null)
                {
                    list.EditCell(hit.Item.Index, hit.Item.SubItems.IndexOf(hit.SubItem));
                }
            };
            list.BeforeCellEdit += delegate(object sender, ListViewCellEditEventArgs e)
            {
                form.BeginInvoke(new MethodInvoker(delegate { RaiseEditor(list); }));
            };
            list.AfterCellEdit += delegate(object sender, ListViewCellEditEventArgs e)
            {
                Print("cell " + e.RowIndex + "," + e.ColumnIndex + " edited: " + (e.Label ?? "(unchanged)"));
            };
            list.AfterItemCheck += delegate(object sender, ItemCheckEventArgs e)
            {
                Print("row " + e.Index + " " + e.NewValue);
            };

            LabelEllipsis label = new LabelEllipsis();
            label.Dock = DockStyle.Bottom;
            label.Height = 20;
            label.Text = "A LabelEllipsis keeps a long text on one line and trims it with an ellipsis where the form is too narrow to show all of it.";

            form.Controls.Add(list);
            form.Controls.Add(label);
            Application.Run(form);
        }

        // Mono's ListView keeps its own item window above every child control, so the editor that
        // ExListView shows over a cell would stay hidden under it; its window is raised here once
        // it is shown. (Windows needs nothing of the kind.)
        static void RaiseEditor(ListView list)
        {
            Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            MethodInfo setZOrder = xplatUI == null ? null : xplatUI.GetMethod("SetZOrder", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (Control child in list.Controls)
            {
                if (child is TextBox && child.Visible && setZOrder != null)
                {
                    setZOrder.Invoke(null, new object[] { child.Handle, IntPtr.Zero, true, false });
                }
            }
        }

        static void Print(string text)
        {
            Console.WriteLine(text);
            Console.Out.Flush();
        }
    }
}
