using System;
using System.ComponentModel;
using Autodesk.AutoCAD.Runtime;

[assembly: CommandClass(typeof(Autodesk.AutoCAD.LayerManager.Commands))]

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The commands that open and close the Layer Properties Manager, and the state kept from one
    /// run of the modal dialog to the next: the column and direction the layer list is sorted by
    /// (the modeless palette keeps them in its LayerViewManager).
    /// </summary>
    internal class Commands
    {
        private static Commands current_;

        // the modeless palette (MyApplication sends "layer\n" to reopen it)
        [CommandMethod("LAYER")]
        public static void Layer()
        {
            PaletteHost.RunESW(null);
        }

        [CommandMethod("LAYERCLOSE")]
        public static void LayerClose()
        {
            PaletteHost.LayerClose();
        }

        // the modal dialog (LayerManagerControl.Flavor.Modal, MainForm's "ModalPrefs")
        [CommandMethod("LAYERMODAL")]
        public static void LayerModal()
        {
            MainForm.RunForm(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, null);
        }

        private PropertyDescriptor sortProperty_;
        private ListSortDirection sortDirection_ = ListSortDirection.Ascending;

        public static Commands Current
        {
            get
            {
                if (current_ == null)
                    current_ = new Commands();
                return current_;
            }
        }

        public PropertyDescriptor SortProperty
        {
            get { return sortProperty_; }
            set { sortProperty_ = value; }
        }

        public ListSortDirection SortDirection
        {
            get { return sortDirection_; }
            set { sortDirection_ = value; }
        }
    }
}
