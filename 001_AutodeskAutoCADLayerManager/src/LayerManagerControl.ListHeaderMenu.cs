/*
 * Keeps the quick-filter box and the current layer view's QuickFilter in step, and runs the grid's
 * right-click menus. Header-menu items are tied to columns by DataPropertyName strings: a Click
 * handler acts on the grid that opened the menu, and an Update handler sets the item's check,
 * enabled or caption state. gridLayers__ContextMenuPopping picks the header menu or the layer menu
 * from the hit type, then shows or hides items for the clicked column and the selected layers.
 * Handlers that change column widths, freezing or settings set PersistenceDirty. A filter-tree
 * double-click sends rename and definition-edit commands through a CommandPiper after the
 * properties dialog returns OK.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Internal;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Rectangle = System.Drawing.Rectangle;
namespace Autodesk.AutoCAD.LayerManager
{
	public sealed partial class LayerManagerControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Returns early with no current view, so text typed then is not stored anywhere. Otherwise
		/// the view's QuickFilter is set from the box, and the view's value is then written back
		/// into the box, so the box shows what the view holds rather than the raw typed text.
		/// </summary>
		private void editQuickFilter__TextChanged(object sender, System.EventArgs e)
		{
			if (mgr_.CurrentView == null)
			{
				return;
			}
			// IsEditEmpty is tested rather than Text, and an empty box sets the filter to null
			// instead of assigning an empty string.
			if (editQuickFilter_.IsEditEmpty)
			{
				mgr_.CurrentView.QuickFilter = null;
				return;
			}
			mgr_.CurrentView.QuickFilter = editQuickFilter_.Text;
			editQuickFilter_.Text = mgr_.CurrentView.QuickFilter;
		}

		/// <summary>
		/// When the current filter changes, only the editor is reset: it is cleared and its text
		/// colour is set to the theme's inactive text colour. The view's QuickFilter is not touched
		/// here, unlike in ClearQuickFilter.
		/// </summary>
		private void mgr_CurrentFilterChanged(object sender, LayerViewManager.CurrentFilterChangedEventArgs e)
		{
			editQuickFilter_.ClearEditor();
			PaletteTheme currentTheme = ThemeManager.PaletteSettings.CurrentTheme;
			// The inactive colour is converted from a media colour and passed to AlphaBlend
			// together with the box's BackColor. The result is assigned to ForeColor.
			editQuickFilter_.ForeColor = AlphaBlend(ThemedDataGridViewCellStyle.FromMediaColor(currentTheme.PaletteTextInactiveColor), editQuickFilter_.BackColor);
		}

		/// <summary>
		/// Does two independent steps, each behind its own null check. It resets the editor the
		/// same way mgr_CurrentFilterChanged does, then sets the current view's QuickFilter to
		/// null. Either step can run when the other's object is missing.
		/// </summary>
		public void ClearQuickFilter()
		{
			if (editQuickFilter_ != null)
			{
				editQuickFilter_.ClearEditor();
				PaletteTheme currentTheme = ThemeManager.PaletteSettings.CurrentTheme;
				editQuickFilter_.ForeColor = AlphaBlend(ThemedDataGridViewCellStyle.FromMediaColor(currentTheme.PaletteTextInactiveColor), editQuickFilter_.BackColor);
			}
			if (mgr_ != null && mgr_.CurrentView != null)
			{
				mgr_.CurrentView.QuickFilter = null;
			}
		}

		/// <summary>
		/// The header-menu handlers reach the grid through sender → MenuItem.Parent (the
		/// ContextMenu) → SourceControl, so they act on whichever grid opened the menu, not on
		/// gridLayers_ directly. If SourceControl is not a BaseGrid, the cast throws
		/// InvalidCastException.
		/// </summary>
		private void ID_LISTHEADERCTX_STATUS_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("IsUsed");
		}

		/// <summary>
		/// Checked mirrors IsColumnVisible, and Enabled is false when ColumnCanBeHidden refuses, so
		/// a column that may not be hidden shows as a greyed item.
		/// </summary>
		private void ID_LISTHEADERCTX_STATUS_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("IsUsed");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("IsUsed");
		}

		/// <summary>
		/// The remaining show/hide pairs repeat this pattern. Only the property name string
		/// differs, and it must equal the column's DataPropertyName exactly, as EnsureCTXMenuOrder
		/// also compares with these names.
		/// </summary>
		private void ID_LISTHEADERCTX_ON_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("IsOn");
		}

		private void ID_LISTHEADERCTX_ON_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("IsOn");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("IsOn");
		}

		private void ID_LISTHEADERCTX_FREEZE_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("IsFrozen");
		}

		private void ID_LISTHEADERCTX_FREEZE_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("IsFrozen");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("IsFrozen");
		}

		private void ID_LISTHEADERCTX_LOCK_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("IsLocked");
		}

		private void ID_LISTHEADERCTX_LOCK_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("IsLocked");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("IsLocked");
		}

		private void ID_LISTHEADERCTX_COLOR_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("Color");
		}

		private void ID_LISTHEADERCTX_COLOR_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("Color");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("Color");
		}

		private void ID_LISTHEADERCTX_LINETYPE_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("LinetypeName");
		}

		private void ID_LISTHEADERCTX_LINETYPE_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("LinetypeName");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("LinetypeName");
		}

		private void ID_LISTHEADERCTX_LINEWEIGHT_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("LineWeight");
		}

		private void ID_LISTHEADERCTX_LINEWEIGHT_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("LineWeight");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("LineWeight");
		}

		private void ID_LISTHEADERCTX_TRANSPARENCY_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("Transparency");
		}

		private void ID_LISTHEADERCTX_TRANSPARENCY_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("Transparency");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("Transparency");
		}

		private void ID_LISTHEADERCTX_PLOTSTYLE_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("PlotStyleName");
		}

		private void ID_LISTHEADERCTX_PLOTSTYLE_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("PlotStyleName");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("PlotStyleName");
		}

		private void ID_LISTHEADERCTX_PLOT_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("IsPlottable");
		}

		private void ID_LISTHEADERCTX_PLOT_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("IsPlottable");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("IsPlottable");
		}

		/// <summary>
		/// Show/hide clicks do not set PersistenceDirty, unlike the width, freeze, reset and
		/// customize handlers below.
		/// </summary>
		private void ID_LISTHEADERCTX_NEWVPFREEZE_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("ViewportVisibilityDefault");
		}

		private void ID_LISTHEADERCTX_NEWVPFREEZE_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("ViewportVisibilityDefault");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("ViewportVisibilityDefault");
		}

		private void ID_LISTHEADERCTX_CURRENTVPFREEZE_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("ViewportVisibilityCurrent");
		}

		private void ID_LISTHEADERCTX_CURRENTVPFREEZE_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("ViewportVisibilityCurrent");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("ViewportVisibilityCurrent");
		}

		private void ID_LISTHEADERCTX_VPCOLOR_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("ViewportColor");
		}

		private void ID_LISTHEADERCTX_VPCOLOR_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("ViewportColor");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("ViewportColor");
		}

		private void ID_LISTHEADERCTX_VPLINETYPE_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("ViewportLinetypeName");
		}

		private void ID_LISTHEADERCTX_VPLINETYPE_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("ViewportLinetypeName");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("ViewportLinetypeName");
		}

		private void ID_LISTHEADERCTX_VPLINEWEIGHT_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("ViewportLineWeight");
		}

		private void ID_LISTHEADERCTX_VPLINEWEIGHT_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("ViewportLineWeight");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("ViewportLineWeight");
		}

		private void ID_LISTHEADERCTX_VPTRANSPARENCY_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("ViewportTransparency");
		}

		private void ID_LISTHEADERCTX_VPTRANSPARENCY_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("ViewportTransparency");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("ViewportTransparency");
		}

		private void ID_LISTHEADERCTX_VPPLOTSTYLE_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("ViewportPlotStyleName");
		}

		private void ID_LISTHEADERCTX_VPPLOTSTYLE_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("ViewportPlotStyleName");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("ViewportPlotStyleName");
		}

		private void ID_LISTHEADERCTX_DESCRIPTION_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).HideShowColumn("Description");
		}

		private void ID_LISTHEADERCTX_DESCRIPTION_Update(object sender, UpdateUIEventArgs e)
		{
			e.Checked = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).IsColumnVisible("Description");
			e.Enabled = ((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ColumnCanBeHidden("Description");
		}

		/// <summary>
		/// ResetColumnsSettings runs on the source grid, then PersistenceDirty is raised so the
		/// control records that the column layout has changed.
		/// </summary>
		private void ID_LISTHEADERCTX_RESETCOLUMNSETTINGS_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).ResetColumnsSettings();
			PersistenceDirty = true;
		}

		private void ID_LISTHEADERCTX_MAXIMIZEALLCOLUMNS_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).MaximizeColumnWidths();
			PersistenceDirty = true;
		}

		private void ID_LISTHEADERCTX_MAXIMIZECOLUMN_Click(object sender, System.EventArgs e)
		{
			BaseGrid baseGrid = (BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl;
			// LastContextMenuPos is hit-tested to find the column under the menu. The header menu
			// is only chosen for ColumnHeader hits (see gridLayers__ContextMenuPopping), so at
			// that spot the hit is expected to land on a column. A ColumnIndex of -1 would make
			// the Columns indexer throw.
			System.Windows.Forms.DataGridView.HitTestInfo hitTestInfo = baseGrid.HitTest(baseGrid.LastContextMenuPos);
			baseGrid.MaximizeColumnWidth(baseGrid.Columns[hitTestInfo.ColumnIndex]);
			PersistenceDirty = true;
		}

		private void ID_LISTHEADERCTX_OPTIMIZEALLCOLUMNS_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).OptimizeColumnWidths();
			PersistenceDirty = true;
		}

		private void ID_LISTHEADERCTX_OPTIMIZECOLUMN_Click(object sender, System.EventArgs e)
		{
			BaseGrid baseGrid = (BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl;
			// Uses the same hit-test lookup as the maximize handler above, but calls
			// OptimizeColumnWidth for the single column instead of maximizing it.
			System.Windows.Forms.DataGridView.HitTestInfo hitTestInfo = baseGrid.HitTest(baseGrid.LastContextMenuPos);
			baseGrid.OptimizeColumnWidth(baseGrid.Columns[hitTestInfo.ColumnIndex]);
			PersistenceDirty = true;
		}

		private void ID_LISTHEADERCTX_FREEZECOLUMN_Click(object sender, System.EventArgs e)
		{
			BaseGrid baseGrid = (BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl;
			// Freeze or unfreeze is chosen by comparing the item's current caption with the
			// localized "Freeze" string. That caption is written by the Update handler from
			// IsColumnFrozen, so the Update handler must have run for the caption to reflect the
			// grid's real state.
			if (LocalResources.GetString("ID_LISTHEADERCTX_FREEZECOLUMN.Text.Freeze") == ID_LISTHEADERCTX_FREEZECOLUMN.Text)
			{
				System.Windows.Forms.DataGridView.HitTestInfo hitTestInfo = baseGrid.HitTest(baseGrid.LastContextMenuPos);
				baseGrid.FreezeColumn(baseGrid.Columns[hitTestInfo.ColumnIndex]);
			}
			else
			{
				// UnfreezeColumn takes no column, so it clears the grid's frozen state whichever
				// column the menu was opened on.
				baseGrid.UnfreezeColumn();
			}
			PersistenceDirty = true;
		}

		private void ID_LISTHEADERCTX_FREEZECOLUMN_Update(object sender, UpdateUIEventArgs e)
		{
			BaseGrid baseGrid = (BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl;
			// The item is hidden when the grid's parent's parent is named "FilterEditor", which
			// shows that the same header menu also serves a grid hosted there. Visible is set in
			// both branches, because the item keeps its last state between openings.
			if (baseGrid.Parent.Parent.Name == "FilterEditor")
			{
				e.Visible = false;
			}
			else
			{
				e.Visible = true;
			}
			// Example: with a frozen column the caption becomes the localized "Unfreeze" text, so
			// the next Click takes the UnfreezeColumn branch.
			if (baseGrid.IsColumnFrozen())
			{
				ID_LISTHEADERCTX_FREEZECOLUMN.Text = LocalResources.GetString("ID_LISTHEADERCTX_FREEZECOLUMN.Text.Unfreeze");
			}
			else
			{
				ID_LISTHEADERCTX_FREEZECOLUMN.Text = LocalResources.GetString("ID_LISTHEADERCTX_FREEZECOLUMN.Text.Freeze");
			}
		}

		private void ID_LISTHEADERCTX_CUSTOMIZE_Click(object sender, System.EventArgs e)
		{
			((BaseGrid)((ContextMenu)((MenuItem)sender).Parent).SourceControl).CustomizeColumnsSettings();
			PersistenceDirty = true;
		}

		/// <summary>
		/// List changes mark IsSettingsChanged only while bModal_ is set. In non-modal use they
		/// leave the flag untouched.
		/// </summary>
		private void CurrentView_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			if (bModal_)
			{
				IsSettingsChanged = true;
			}
		}

		/// <summary>
		/// Header hits get cmGridHeader_; every other hit gets cmLayerView_. The layer menu is
		/// reused, so each item's visibility is reset on every opening before the clicked column
		/// and selected layers decide which items show.
		/// </summary>
		private void gridLayers__ContextMenuPopping(object sender, BaseGrid.ContextMenuPoppingEventArgs e)
		{
			if (e.HitTestInfo.Type == System.Windows.Forms.DataGridViewHitTestType.ColumnHeader)
			{
				e.Menu = cmGridHeader_;
				// IndexOf returns -1 when the Description item is absent. It is then re-inserted
				// at menuItem21's position, which places it just before that item.
				if (e.Menu.MenuItems.IndexOf(ID_LISTHEADERCTX_DESCRIPTION) == -1)
				{
					int index = e.Menu.MenuItems.IndexOf(menuItem21);
					e.Menu.MenuItems.Add(index, ID_LISTHEADERCTX_DESCRIPTION);
				}
				// Runs after the Description item is back in the menu, so that item's Index can
				// also be set to its column's display position.
				EnsureCTXMenuOrder();
			}
			else
			{
				e.Menu = cmLayerView_;
				ID_MENUITEM_LISTCTX_RECONCILELAYER.Visible = false;
				// A value of 0 skips the scan, leaving the reconcile item hidden. The rules below
				// apply only for 1 and 2.
				short layerEvalSysVar = GetLayerEvalSysVar();
				if (layerEvalSysVar != 0)
				{
					foreach (System.Windows.Forms.DataGridViewRow selectedRow in gridLayers_.SelectedRows)
					{
						// Each selected row's Index picks the bound object from ListManager.List.
						// Objects that are not LayerRecords are skipped.
						object obj = gridLayers_.ListManager.List[selectedRow.Index];
						if (obj is LayerRecord)
						{
							LayerRecord layerRecord = (LayerRecord)obj;
							// Example: with value 1, only a dependent, unreconciled layer shows
							// the item. With value 2, any unreconciled layer does, except layer
							// "0" and Defpoints, which are compared by ObjectId from the layer's
							// own database. The first match is enough, hence the break.
							if ((layerEvalSysVar == 1 && layerRecord.IsDependent && !layerRecord.IsReconciled) || (layerEvalSysVar == 2 && !layerRecord.IsReconciled && SymbolUtilityServices.GetLayerZeroId(layerRecord.Database) != layerRecord.ObjectId && SymbolUtilityServices.GetLayerDefpointsId(layerRecord.Database) != layerRecord.ObjectId))
							{
								ID_MENUITEM_LISTCTX_RECONCILELAYER.Visible = true;
								break;
							}
						}
					}
				}
				// All property-specific items are hidden first, so a row header or an empty-area
				// hit leaves none of them showing after the early return.
				ID_MENUITEM_LISTCTX_COLOR.Visible = false;
				ID_MENUITEM_LISTCTX_LINETYPE.Visible = false;
				ID_MENUITEM_LISTCTX_LINEWEIGHT.Visible = false;
				ID_MENUITEM_LISTCTX_TRANSPARENCY.Visible = false;
				ID_MENUITEM_LISTCTX_PLOTSTYLE.Visible = false;
				menuItem20.Visible = false;
				ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Visible = false;
				if (e.HitTestInfo.Type != System.Windows.Forms.DataGridViewHitTestType.Cell)
				{
					return;
				}
				// The separator and reset item are shown by default here, then hidden again in the
				// final else when the clicked column has no matching property.
				menuItem20.Visible = true;
				ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Enabled = true;
				ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Visible = true;
				System.Windows.Forms.DataGridViewColumn dataGridViewColumn = gridLayers_.Columns[e.HitTestInfo.ColumnIndex];
				// Case-insensitive comparison (third argument true) treats a layer column and its
				// viewport counterpart alike. The Tag always gets the base name, e.g. a click on a
				// ViewportColor cell sets Tag to "Color".
				if (string.Compare(dataGridViewColumn.DataPropertyName, "Color", true) == 0 || string.Compare(dataGridViewColumn.DataPropertyName, "ViewportColor", true) == 0)
				{
					ID_MENUITEM_LISTCTX_COLOR.Visible = true;
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Text = LocalResources.GetString("Color");
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Tag = "Color";
				}
				else if (string.Compare(dataGridViewColumn.DataPropertyName, "LinetypeName", true) == 0 || string.Compare(dataGridViewColumn.DataPropertyName, "ViewportLinetypeName", true) == 0)
				{
					ID_MENUITEM_LISTCTX_LINETYPE.Visible = true;
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Text = LocalResources.GetString("Linetype");
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Tag = "LinetypeName";
				}
				else if (string.Compare(dataGridViewColumn.DataPropertyName, "LineWeight", true) == 0 || string.Compare(dataGridViewColumn.DataPropertyName, "ViewportLineWeight", true) == 0)
				{
					ID_MENUITEM_LISTCTX_LINEWEIGHT.Visible = true;
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Text = LocalResources.GetString("Lineweight");
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Tag = "LineWeight";
				}
				else if (string.Compare(dataGridViewColumn.DataPropertyName, "Transparency", true) == 0 || string.Compare(dataGridViewColumn.DataPropertyName, "ViewportTransparency", true) == 0)
				{
					ID_MENUITEM_LISTCTX_TRANSPARENCY.Visible = true;
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Text = LocalResources.GetString("Transparency");
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Tag = "Transparency";
				}
				else if (string.Compare(dataGridViewColumn.DataPropertyName, "PlotStyleName", true) == 0 || string.Compare(dataGridViewColumn.DataPropertyName, "ViewportPlotStyleName", true) == 0)
				{
					ID_MENUITEM_LISTCTX_PLOTSTYLE.Visible = true;
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Text = LocalResources.GetString("PlotStyle");
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Tag = "PlotStyleName";
					// Enabled is set in both branches because it persists between openings. When
					// the database's PlotStyleMode is true, the plot-style item and its reset item
					// are disabled.
					if (mgr_.CurrentDatabase.PlotStyleMode)
					{
						ID_MENUITEM_LISTCTX_PLOTSTYLE.Enabled = false;
						ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Enabled = false;
					}
					else
					{
						ID_MENUITEM_LISTCTX_PLOTSTYLE.Enabled = true;
						ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Enabled = true;
					}
				}
				else
				{
					menuItem20.Visible = false;
					ID_MENUITEM_LISTCTX_RESETVPOVERRIDES_OVERRIDE.Visible = false;
				}
			}
		}

		/// <summary>
		/// Sets each header-menu item's Index to the DisplayIndex of the column with the same
		/// DataPropertyName, so the menu follows the column order the user sees. Comparisons here
		/// are case-sensitive, and columns whose property matches no branch are left alone.
		/// </summary>
		private void EnsureCTXMenuOrder()
		{
			foreach (System.Windows.Forms.DataGridViewColumn column in gridLayers_.Columns)
			{
				if (string.Compare(column.DataPropertyName, "IsUsed") == 0)
				{
					ID_LISTHEADERCTX_STATUS.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "Name") == 0)
				{
					ID_LISTHEADERCTX_NAME.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "IsOn") == 0)
				{
					ID_LISTHEADERCTX_ON.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "IsFrozen") == 0)
				{
					ID_LISTHEADERCTX_FREEZE.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "IsLocked") == 0)
				{
					ID_LISTHEADERCTX_LOCK.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "Color") == 0)
				{
					ID_LISTHEADERCTX_COLOR.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "LinetypeName") == 0)
				{
					ID_LISTHEADERCTX_LINETYPE.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "LineWeight") == 0)
				{
					ID_LISTHEADERCTX_LINEWEIGHT.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "Transparency") == 0)
				{
					ID_LISTHEADERCTX_TRANSPARENCY.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "PlotStyleName") == 0)
				{
					ID_LISTHEADERCTX_PLOTSTYLE.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "IsPlottable") == 0)
				{
					ID_LISTHEADERCTX_PLOT.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "ViewportVisibilityDefault") == 0)
				{
					ID_LISTHEADERCTX_NEWVPFREEZE.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "ViewportVisibilityCurrent") == 0)
				{
					ID_LISTHEADERCTX_CURRENTVPFREEZE.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "ViewportColor") == 0)
				{
					ID_LISTHEADERCTX_VPCOLOR.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "ViewportLinetypeName") == 0)
				{
					ID_LISTHEADERCTX_VPLINETYPE.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "ViewportLineWeight") == 0)
				{
					ID_LISTHEADERCTX_VPLINEWEIGHT.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "ViewportTransparency") == 0)
				{
					ID_LISTHEADERCTX_VPTRANSPARENCY.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "ViewportPlotStyleName") == 0)
				{
					ID_LISTHEADERCTX_VPPLOTSTYLE.Index = column.DisplayIndex;
				}
				else if (string.Compare(column.DataPropertyName, "Description") == 0)
				{
					ID_LISTHEADERCTX_DESCRIPTION.Index = column.DisplayIndex;
				}
			}
		}

		/// <summary>
		/// These read-only properties return the control's own toolbar, context menu and
		/// status-strip instances, so a host that changes the returned objects changes what this
		/// control shows.
		/// </summary>
		public System.Windows.Forms.ToolBar TreeToolBar
		{
			get
			{
				return tbTree_;
			}
		}

		public System.Windows.Forms.ToolBar ListToolBar
		{
			get
			{
				return tbList_;
			}
		}

		public System.Windows.Forms.ToolBar SettingsToolBar
		{
			get
			{
				return tbSettings_;
			}
		}

		public System.Windows.Forms.ContextMenu TreeContextMenu
		{
			get
			{
				return cmTreeView_;
			}
		}

		public System.Windows.Forms.ContextMenu ListContextMenu
		{
			get
			{
				return cmLayerView_;
			}
		}

		public System.Windows.Forms.StatusStrip ListStatusBar
		{
			get
			{
				return statusBar_;
			}
		}

		/// <summary>
		/// The filter's name and expression are captured before the dialog so they can be compared
		/// afterwards. Commands are piped only after OK and only when not modal.
		/// </summary>
		private void FilterTree_DoubleClick(object sender, System.EventArgs e)
		{
			string name = mgr_.CurrentFilterProxy.Name;
			string filterExpression = mgr_.CurrentFilterProxy.RealFilter.FilterExpression;
			if (!bModal_)
			{
				// SuppressSetCurrentFilter is raised only around the dialog call and lowered right
				// after, in non-modal use.
				activeFiltersTree_.SuppressSetCurrentFilter = true;
			}
			System.Windows.Forms.DialogResult dialogResult = ShowFilterPropertiesDialog();
			if (!bModal_)
			{
				activeFiltersTree_.SuppressSetCurrentFilter = false;
			}
			if (dialogResult == System.Windows.Forms.DialogResult.OK && !bModal_)
			{
				CommandPiper commandPiper = CreateCommandPiperMgd();
				string name2 = mgr_.CurrentFilterProxy.Name;
				string filterExpression2 = mgr_.CurrentFilterProxy.RealFilter.FilterExpression;
				if (name != name2)
				{
					// The piper receives the new name first and the old name second, and is sent
					// at once, before the definition edit.
					commandPiper.LayerFilterRename(name2, name);
					commandPiper.Send();
				}
				if (filterExpression != filterExpression2)
				{
					// The edit is keyed by name2, the name after the rename sent just above.
					// Example: renaming "A" to "B" and changing the expression sends a rename,
					// then an edit for "B".
					commandPiper.LayerFilterEditPropertyDef(name2, filterExpression2);
					commandPiper.Send();
				}
			}
		}

		/// <summary>
		/// Returns the RealLayer of the grid's current list item. It returns null when that item is
		/// missing or is not a LayerRecord.
		/// </summary>
		public LayerTableRecord GetLayerInFocus()
		{
			LayerRecord layerRecord = gridLayers_.ListManager.Current as LayerRecord;
			if (layerRecord != null)
			{
				return layerRecord.RealLayer;
			}
			return null;
		}

		/// <summary>
		/// Same lookup as GetLayerInFocus, but returns ObjectId.Null instead of null when no
		/// LayerRecord is current.
		/// </summary>
		public ObjectId GetLayerIdInFocus()
		{
			LayerRecord layerRecord = gridLayers_.ListManager.Current as LayerRecord;
			if (layerRecord != null)
			{
				return layerRecord.ObjectId;
			}
			return ObjectId.Null;
		}

		/// <summary>
		/// Static pass-through: returns the state object from TemporaryAppState.AddHideCommnad to
		/// the caller.
		/// </summary>
		public static TemporaryAppState AddTemporaryHideCommand(string command)
		{
			return TemporaryAppState.AddHideCommnad(command);
		}
	}
}
