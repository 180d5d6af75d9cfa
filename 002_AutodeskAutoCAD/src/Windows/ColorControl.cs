/*
 * A combo box for picking an AutoCAD color, exposed through the SelectedColor dependency property.
 * Its item list holds None, ByLayer, ByBlock and seven index colors, then any colors the user
 * picked, then a trailing Select Color entry that opens the AutoCAD color dialog. Selection
 * changes update SelectedColor, and SelectedColor changes move the selection, each only when the
 * values differ. When a document is created, activated or becomes current, the predefined items
 * are recreated while the picked colors and the selection are kept.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD;
using System.Windows.Controls.Primitives;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.PlottingServices;
using WPFMedia = System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    internal class ColorControl : ComboBox
    {
        /// <summary>
        /// Index 256 goes with the ByLayer method, 0 with ByBlock and 257 with None when the
        /// predefined colors are built.
        /// </summary>
        readonly short mByLayerColorIndex = 256;
        readonly short mByBlockColorIndex = 0;
        readonly short mNoneColorIndex = 257;
        /// <summary>
        /// This tag marks the Select Color entry, which is a ComboBoxItem rather than a ColorItem.
        /// </summary>
        readonly int mSelectColorTag = -1;

        public static readonly DependencyProperty SelectedColorProperty;

        private ColorComboItemCollection mColorItems = null;
        /// <summary>
        /// This is the count of fixed color items ahead of the user-added colors; picked colors are
        /// inserted at this index.
        /// </summary>
        private int mPreloadedColors = 0;

        static ColorControl()
        {
            // AffectsRender makes a new SelectedColor request a redraw, and the changed callback
            // keeps the selected index in step.
            FrameworkPropertyMetadata fwmtdt = new FrameworkPropertyMetadata(OnSelectedColorChanged);
            fwmtdt.AffectsRender = true;

            SelectedColorProperty = DependencyProperty.Register("SelectedColor",
                                                                typeof(Color),
                                                                typeof(ColorControl), 
                                                                (PropertyMetadata)fwmtdt);
        }

        protected static void OnSelectedColorChanged(DependencyObject d,
                                                     DependencyPropertyChangedEventArgs e)
        {
            ColorControl pColorControl = d as ColorControl;
            // If the new color is not in the list, the selection stays as it is. The index check
            // skips setting SelectedIndex to the value it already has.
            Color pColor = e.NewValue as Color;
            int index = pColorControl.FindColor(pColor);
            if ((index != -1) && (pColorControl.SelectedIndex != index))
            {
                pColorControl.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Color Property.
        /// </summary>
        public ColorComboItemCollection ColorItems
        {
            get
            {
                return mColorItems;
            }

            set
            {
                mColorItems = value;
            }
        }

        /// <summary>
        /// SelectedColor Property.
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                return (Color)this.GetValue(SelectedColorProperty);
            }

            set
            { 
                this.SetValue(SelectedColorProperty, value);
            }
        }

        /// <summary>
        /// Public constructor
        /// </summary>
        public ColorControl()
        {
            // Items are loaded before ItemsSource is set, so the list is complete when it is
            // bound.
            mColorItems = new ColorComboItemCollection();
            LoadPredefinedColors();
            //Load the resource from dll's
            this.Style = (Style)Module.Resources["ColorControlStyle"];
            this.ItemsSource = mColorItems;
            this.SelectionChanged += new SelectionChangedEventHandler(ColorCombo_SelectionChanged);
            // Handlers are attached here and again in Loaded; Loaded detaches first, so only one
            // of each stays attached.
            AcApp.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentCreated);
            AcApp.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentActivated);
            AcApp.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(DocumentBecameCurrent);
            this.Loaded += new RoutedEventHandler(ColorControl_Loaded);
            this.Unloaded += new RoutedEventHandler(ColorControl_Unloaded);
            
        }

        private void ColorControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first, through the same method Unloaded uses, keeps each document handler
            // attached once however many times Loaded fires.
            ColorControl_Unloaded(sender, e);
            AcApp.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentCreated);
            AcApp.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentActivated);
            AcApp.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(DocumentBecameCurrent);
        }

        private void ColorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same method and instance detaches the one added earlier,
            // because delegates compare by target and method.
            AcApp.DocumentManager.DocumentCreated -= new DocumentCollectionEventHandler(DocumentCreated);
            AcApp.DocumentManager.DocumentActivated -= new DocumentCollectionEventHandler(DocumentActivated);
            AcApp.DocumentManager.DocumentBecameCurrent -= new DocumentCollectionEventHandler(DocumentBecameCurrent);
        }

        public void AddMRUColor(string displayName,Autodesk.AutoCAD.Colors.Color acadColor)
        {
            ColorItem oItem = new ColorItem();
            oItem.Color = acadColor;
            if (!string.IsNullOrEmpty(displayName))
            {
                oItem.DisplayName = displayName;
            }
            // Inserting at the end of the predefined block puts the newest pick first among the
            // user colors. With 10 predefined items, a new color goes to index 10 and earlier
            // picks move down by one.
            this.mColorItems.Insert(mPreloadedColors, oItem);
        }

        /// <summary>
        /// Get the position of color in the items.
        /// </summary>
        /// <param name="acadColor"></param>
        /// <returns></returns>
        public int FindColor(Autodesk.AutoCAD.Colors.Color acadColor)
        {
                // This linear search skips the Select Color ComboBoxItem. It returns the index of
                // the first ColorItem whose color compares equal with ==, or -1 when none does.
                foreach (object item in mColorItems)
                {
                    if (item is ColorItem)
                    {
                        ColorItem pColorItem = item as ColorItem;
                        if (pColorItem.Color == acadColor)
                        {
                            return mColorItems.IndexOf(pColorItem);
                        }
                    }
                }
            return -1;
        }

        /// <summary>
        /// To load the color given by the ObjectARX developer 
        /// </summary>
        /// <param name="acadColor"></param>
        private void LoadColor(string displayName,Autodesk.AutoCAD.Colors.Color acadColor)
        {
            ColorItem oItem = new ColorItem();
            oItem.Color = acadColor;
            if (!string.IsNullOrEmpty(displayName))
            {
                oItem.DisplayName = displayName;
            }
            this.mColorItems.Add(oItem);          
        }

        private void LoadSelectColorItem(string displayName)
        {
            ComboBoxItem pSelectColorItem = new ComboBoxItem();
            pSelectColorItem.Content = displayName;
            // The tag is boxed as an int, and ColorCombo_SelectionChanged unboxes it with (int) to
            // recognize this entry.
            pSelectColorItem.Tag = mSelectColorTag;
            this.mColorItems.Add(pSelectColorItem);
        }

        private void LoadPredefinedColors()
        {
            //None
            Autodesk.AutoCAD.Colors.Color pNoneColor = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None,
                                                                                                 mNoneColorIndex);
            LoadColor(ResxResource.GetString("None"), 
                      pNoneColor);

            //ByLayer
            string sByLayerCaption = Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(
                                               Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.Bylayer,true);
            Autodesk.AutoCAD.Colors.Color pByLayerColor = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByLayer,
                                                                               mByLayerColorIndex);
            LoadColor(sByLayerCaption, pByLayerColor);

            //ByBlock
            string sByBlockCaption = Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(
                                               Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.Byblock,true);
            Autodesk.AutoCAD.Colors.Color pByBlockColor = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, mByBlockColorIndex);
            LoadColor(sByBlockCaption, pByBlockColor);

            //...and the rest of the colors
            LoadColor(ResxResource.GetString("Red"), 
                      Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)1));
            LoadColor(ResxResource.GetString("Yellow"), 
                      Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)2));
            LoadColor(ResxResource.GetString("Green"), 
                      Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)3));
            LoadColor(ResxResource.GetString("Cyan"), 
                      Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)4));
            LoadColor(ResxResource.GetString("Blue"), 
                      Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)5));
            LoadColor(ResxResource.GetString("Magenta"), 
                      Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)6));
            LoadColor(ResxResource.GetString("White"), 
                      Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)7));
            // The count is taken before Select Color is appended: 3 reserved entries plus 7 colors
            // gives 10.
            mPreloadedColors = mColorItems.Count;

            //Lastly select Color Item.
            LoadSelectColorItem(ResxResource.GetString("SelectColor"));
        }

        private void ReloadColors()
        {
            Color selected = SelectedColor;
            // Copies the user-added colors, which lie between the predefined block and the
            // trailing Select Color entry. With 10 predefined items, two picked colors and Select
            // Color, Count is 13 and the range is GetRange(10, 13 - 10 - 1 = 2).
            var added = new System.Collections.Generic.List<object>(mColorItems).GetRange(mPreloadedColors, mColorItems.Count - mPreloadedColors - 1);
            mColorItems.Clear();
            // LoadPredefinedColors sets the count again once the fixed items are back.
            mPreloadedColors = -1;
            LoadPredefinedColors();
            for (int i = 0; i < added.Count; i++)
            {
                // Inserting at mPreloadedColors + i keeps the picked colors in their previous
                // order, ahead of Select Color.
                mColorItems.Insert(mPreloadedColors + i, added[i]);
            }
            // The selection is restored by color; if the saved color is not found, SelectedIndex
            // becomes -1 and nothing is selected.
            SelectedIndex = FindColor(selected);
        }
        /// <summary>
        /// Select current item in the index of position
        /// </summary>
        /// <param name="index"></param>
        private void SelectColorItem(int index)
        {
            // ContainerFromIndex returns only containers that have been generated, so the
            // drop-down is opened around the lookup. When no container comes back, nothing is
            // selected.
            IsDropDownOpen = true;
            ComboBoxItem pComboItem = (ComboBoxItem)this.ItemContainerGenerator.ContainerFromIndex(index);
            if (pComboItem != null)
            {
                pComboItem.IsSelected = true;
            }
            IsDropDownOpen = false;
        }

        /// <summary>
        /// Select current item using the color.
        /// </summary>
        /// <param name="acadColor"></param>
        private void SelectColorItem(Autodesk.AutoCAD.Colors.Color acadColor)
        {
            int index = FindColor(acadColor);
            if(index != -1)
            {
                SelectColorItem(index);
            }
        }
        private void ColorCombo_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            // Clearing the selection produces no added items and is ignored.
            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            ComboBoxItem pComboBoxItem = e.AddedItems[0] as ComboBoxItem;
            // A ColorItem gives null from the as-cast, so only the Select Color entry passes; its
            // tag is unboxed to compare with the marker.
            if (pComboBoxItem != null && (int)pComboBoxItem.Tag == mSelectColorTag)
            {                    
                //Open Dialog Box
                ColorItem oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] as ColorItem : null;
                // The item that was selected before Select Color is kept, so a cancelled dialog
                // can fall back to it.
                ColorDialog dlg = new ColorDialog();

                bool? showResult = dlg.ShowModal();
                if(showResult.Value)
                {
                    Autodesk.AutoCAD.Colors.Color acadColor = dlg.Color;
                    // A color already in the list is only selected; a new one is first added among
                    // the user colors and then selected.
                    if(FindColor(acadColor) == -1)
                    {
                        AddMRUColor( "",acadColor);
                        SelectColorItem(acadColor);
                    }
                    else
                    {
                        SelectColorItem(acadColor);
                    }
                }
                else
                {
                    // If Select Color replaced something other than a ColorItem, or nothing at
                    // all, a cancelled dialog leaves Select Color selected.
                    if (oldItem != null)
                    {
                        SelectColorItem(oldItem.Color);
                    }
                }
            }

            //Here we obtain the color from the Color combo
            ColorItem pItem = this.SelectedItem as ColorItem;            
            // After a dialog pick, the nested selection has already made SelectedItem the chosen
            // color. Comparing before assigning avoids a redundant SelectedColor change and its
            // callback.
            if (pItem != null && this.SelectedColor != pItem.Color)
            {
                this.SelectedColor = pItem.Color;
            }
        }

        //Color reloader 
        private void DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            // Each document event rebuilds the list through ReloadColors; the three handlers
            // differ only in the event they answer.
            ReloadColors();
        }

        private void DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            ReloadColors();
        }

        private void DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            ReloadColors();
        }
    }
}
