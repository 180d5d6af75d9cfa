/*
 * Modal form where the user reorders the layer-column entries of a checkbox list view and checks
 * or unchecks them. OK and Cancel close the form by setting DialogResult. Nothing here adds items;
 * the list view is internal, so code elsewhere in the assembly fills it and reads back the order
 * and the check states. Move buttons are enabled only while something is selected, and the row
 * whose text is "Name" cannot be unchecked. Help topics are attached per control once
 * InitializeComponent has built the controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using HelpProvider = Autodesk.AutoCAD.Internal.Forms.HelpProvider;

namespace Autodesk.AutoCAD.LayerManager
{
    public class CustomizeColumnsDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

        #region Dialog Controls and Resources
        private System.Windows.Forms.Button Button_Cancel;
        private System.Windows.Forms.Button Button_OK;
        private System.Windows.Forms.Button Button_Help;
        private System.Windows.Forms.Button Button_MoveUp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button Button_MoveDown;
        private System.Windows.Forms.Button Button_SelectAll;
        private System.Windows.Forms.Button Button_ClearAll;
        internal System.Windows.Forms.ListView LayerColumnListView;
        private System.Windows.Forms.ColumnHeader NameColumnHeader;
        #endregion

        #region Private Fields
        private HelpProvider helpProvider_;
        #endregion

        #region Help Strings
        // These are strings related to the context sensitive help system.

		private const string HIDC_CUSTOMIZECOLUMNS_MOVEUP     = "HIDC_CUSTOMIZECOLUMNS_MOVEUP";
		private const string HIDC_CUSTOMIZECOLUMNS_MOVEDOWN   = "HIDC_CUSTOMIZECOLUMNS_MOVEDOWN";
		private const string HIDC_CUSTOMIZECOLUMNS_SELECTALL  = "HIDC_CUSTOMIZECOLUMNS_SELECTALL";
		private const string HIDC_CUSTOMIZECOLUMNS_CLEARALL   = "HIDC_CUSTOMIZECOLUMNS_CLEARALL";
		private const string HIDC_CUSTOMIZECOLUMNS_COLUMNLIST = "HIDC_CUSTOMIZECOLUMNS_COLUMNLIST";
		private const string HIDC_CUSTOMIZECOLUMNS_LABEL      = "HIDC_CUSTOMIZECOLUMNS_LABEL";
        #endregion

        #region Constructor
		public CustomizeColumnsDialog()
		{
            // The provider is created first, but controls are added to it only after
            // InitializeComponent, because the button and list fields are null until then.
            helpProvider_ = new HelpProvider();
            helpProvider_.HelpTopic = "CustomizeLayerColumnsDialog";

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Dialog Initialization
            AdditionalInitialization();

            //
			// Establish the context sensitive help.
            //
			helpProvider_.Add( Button_MoveUp, HIDC_CUSTOMIZECOLUMNS_MOVEUP );
			helpProvider_.Add( Button_MoveDown, HIDC_CUSTOMIZECOLUMNS_MOVEDOWN );
			helpProvider_.Add( Button_SelectAll, HIDC_CUSTOMIZECOLUMNS_SELECTALL );
			helpProvider_.Add( Button_ClearAll, HIDC_CUSTOMIZECOLUMNS_CLEARALL );
			helpProvider_.Add( LayerColumnListView, HIDC_CUSTOMIZECOLUMNS_COLUMNLIST );
			helpProvider_.Add( label1, HIDC_CUSTOMIZECOLUMNS_LABEL );
			helpProvider_.Add( Button_Help, HelpProvider.HIDHELP );
			helpProvider_.Add( Button_OK, HelpProvider.HIDOK );
			helpProvider_.Add( Button_Cancel, HelpProvider.HIDCANCEL );
        }
        #endregion

        #region private methods
        // Additional Dialog Initialization
        private void AdditionalInitialization()
        {
            // Move Up and down buttons are disabled until a column is selected.
            Button_MoveUp.Enabled = false;
            Button_MoveDown.Enabled = false;
        }

        #region Button Handlers
        // Move Up Handler - Move the set of selected items up in view order.
        private void MoveUp_OnClick(object sender, System.EventArgs e)
        {
            ListView.SelectedIndexCollection selectedIndices =
                LayerColumnListView.SelectedIndices;
            // With nothing selected the click does nothing, which also covers the button being
            // clicked while it is disabled.
            if (selectedIndices.Count <= 0)
            {
                return;
            }
            // track whether the current item belongs to a selected block at the top
            bool bIsFirstSelected = false;
            int nListViewCount = LayerColumnListView.Items.Count;
            for (int i = 0; i < nListViewCount; i++)
            {
                bool bSel = LayerColumnListView.Items[i].Selected;
				// The flag goes true when the top item is selected, stays true through the
				// selected run that follows, and the first unselected item clears it for the rest
				// of the list, so a selected block touching the top stays where it is.
				if (i == 0 && bSel != false)
				{
					bIsFirstSelected = true;
                }
                else if(false == bSel)
				{
					bIsFirstSelected = false;
				}

				if (i != 0) //can't move up if we are the first item
				{
					// Every other selected item swaps with its neighbour above, e.g. A,B,C,D with
					// B and C selected gives B,A,C,D and then B,C,A,D, so a block moves up as one.
					if (bSel && !bIsFirstSelected)
					{
						ListViewItem cur = LayerColumnListView.Items[i];
                        // Removing and inserting at i-1 moves the unselected item above down to i,
                        // so the next index still holds the next unselected-or-selected item in
                        // original order.
                        LayerColumnListView.Items.Remove(cur);
                        LayerColumnListView.Items.Insert(i - 1, cur);
					}
				}
            }
        }

        // Move Down Handler - Move the set of selected items down in view order.
        private void MoveDown_OnClick(object sender, System.EventArgs e)
        {
            ListView.SelectedIndexCollection selectedIndices =
                LayerColumnListView.SelectedIndices;
            if (selectedIndices.Count <= 0)
            {
                return;
            }
            // track whether the current item belongs to a selected block at the bottom
            bool bIsLastSelected = false;
            int nListViewCount = LayerColumnListView.Items.Count;
            // Mirrors MoveUp by scanning from the bottom, so a selected block touching the end
            // stays pinned and the others move down one place, e.g. A,B,C,D with B selected gives
            // A,C,B,D.
            for (int i = nListViewCount - 1; i >= 0; i--)
            {
                bool bSel = LayerColumnListView.Items[i].Selected;
                if (i == nListViewCount - 1 && bSel != false) //test if last
                {
                    bIsLastSelected = true;
                }
                else if (false == bSel)
                {
                    bIsLastSelected = false;
                }

                if (i != nListViewCount - 1) //can't move down if we are the last item
                {
                    if (bSel && !bIsLastSelected)
                    {
                        ListViewItem cur = LayerColumnListView.Items[i];
                        // Inserting at i+1 after the remove puts the item below the neighbour that
                        // was there, and the scan then moves on to i-1, which was not changed.
                        LayerColumnListView.Items.Remove(cur);
                        LayerColumnListView.Items.Insert(i + 1, cur);
                    }
                }
            }
        }

        // Select All Handler - Select all columns in the list.
        private void SelectAll_OnClick(object sender, System.EventArgs e)
        {
            int count = LayerColumnListView.Items.Count;

            for (int i = 0; i < count; i++)
            {
                // Selecting each item raises SelectedIndexChanged, which enables the move buttons;
                // ClearAll likewise disables them.
                LayerColumnListView.Items[i].Selected = true;
            }
        }

        // Clear All Handler - clear selection of all columns in the list.
        private void ClearAll_OnClick(object sender, System.EventArgs e)
        {
            int count = LayerColumnListView.Items.Count;

            for (int i = 0; i < count; i++)
            {
                LayerColumnListView.Items[i].Selected = false;
            }
        }

        // Help Button Handler - Invokes help in help viewer for this dialog.
        private void Help_OnClick(object sender, System.EventArgs e)
        {
            helpProvider_.InvokeHelp();
        }
        #endregion

        #region ListBox Event Handlers
        // Changes of the column list selection change the enabled state of buttons
        private void ListBox_OnSelectionChanged(object sender, System.EventArgs e)
        {
            // The move buttons follow the selection count: zero disables both, and one or more
            // enables both.
            ListView.SelectedIndexCollection selectedIndices =
                LayerColumnListView.SelectedIndices;

            // If there is nothing selected, disable MoveUp and MoveDown,
            // since they don't have any meaning when nothing is selected.
            if (selectedIndices.Count <= 0)
            {
                // Move Up and down buttons are disabled because nothing is selected.
                Button_MoveUp.Enabled = false;
                Button_MoveDown.Enabled = false;
            }
            else
            {   // Something is selected, so enable them
                Button_MoveUp.Enabled = true;
                Button_MoveDown.Enabled = true;
            }
        }

        private void ListBox_OnItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            //do not allow disable name column
            if (e.Index >= 0 && e.Index < LayerColumnListView.Items.Count)
            {
                // The check is against the display text, so only a row shown as "Name" is
                // protected; setting NewValue back to Checked cancels the uncheck.
                if (LayerColumnListView.Items[e.Index].Text == "Name")
                {
                    e.NewValue = CheckState.Checked;
                }
            }
        }
        #endregion
        #endregion

        #region Dispose
		/// <summary>
		/// Only the designer's components container is disposed here; the help provider is not part
		/// of it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                    typeof(Autodesk.AutoCAD.LayerManager.CustomizeColumnsDialog)
                );
            this.Button_Help = new System.Windows.Forms.Button();
            this.Button_MoveUp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.Button_MoveDown = new System.Windows.Forms.Button();
            this.Button_SelectAll = new System.Windows.Forms.Button();
            this.Button_ClearAll = new System.Windows.Forms.Button();
            this.LayerColumnListView = new System.Windows.Forms.ListView();
            this.NameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.Button_Cancel = new System.Windows.Forms.Button();
            this.Button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this.Button_Cancel, "Button_Cancel");
            this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Button_Cancel.Name = "Button_Cancel";
            this.Button_Cancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.Button_OK, "Button_OK");
            this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_OK.Name = "Button_OK";
            this.Button_OK.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.Button_Help, "Button_Help");
            this.Button_Help.Name = "Button_Help";
            this.Button_Help.UseVisualStyleBackColor = true;
            this.Button_Help.Click += new System.EventHandler(this.Help_OnClick);
            resources.ApplyResources(this.Button_MoveUp, "Button_MoveUp");
            this.Button_MoveUp.Name = "Button_MoveUp";
            this.Button_MoveUp.UseVisualStyleBackColor = true;
            this.Button_MoveUp.Click += new System.EventHandler(this.MoveUp_OnClick);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.Button_MoveDown, "Button_MoveDown");
            this.Button_MoveDown.Name = "Button_MoveDown";
            this.Button_MoveDown.UseVisualStyleBackColor = true;
            this.Button_MoveDown.Click += new System.EventHandler(this.MoveDown_OnClick);
            resources.ApplyResources(this.Button_SelectAll, "Button_SelectAll");
            this.Button_SelectAll.Name = "Button_SelectAll";
            this.Button_SelectAll.UseVisualStyleBackColor = true;
            this.Button_SelectAll.Click += new System.EventHandler(this.SelectAll_OnClick);
            resources.ApplyResources(this.Button_ClearAll, "Button_ClearAll");
            this.Button_ClearAll.Name = "Button_ClearAll";
            this.Button_ClearAll.UseVisualStyleBackColor = true;
            this.Button_ClearAll.Click += new System.EventHandler(this.ClearAll_OnClick);
            resources.ApplyResources(this.LayerColumnListView, "LayerColumnListView");
            this.LayerColumnListView.CheckBoxes = true;
            this.LayerColumnListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumnHeader});
			this.LayerColumnListView.FullRowSelect = true;
			this.LayerColumnListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.LayerColumnListView.HideSelection = false;
            this.LayerColumnListView.Name = "LayerColumnListView";
            this.LayerColumnListView.ShowGroups = false;
            this.LayerColumnListView.UseCompatibleStateImageBehavior = false;
            this.LayerColumnListView.View = System.Windows.Forms.View.Details;
            this.LayerColumnListView.SelectedIndexChanged += new System.EventHandler(this.ListBox_OnSelectionChanged);
            this.LayerColumnListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ListBox_OnItemCheck);
            resources.ApplyResources(this.NameColumnHeader, "NameColumnHeader");
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.LayerColumnListView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Button_OK);
            this.Controls.Add(this.Button_Cancel);
            this.Controls.Add(this.Button_ClearAll);
            this.Controls.Add(this.Button_SelectAll);
            this.Controls.Add(this.Button_MoveDown);
            this.Controls.Add(this.Button_MoveUp);
            this.Controls.Add(this.Button_Help);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomizeColumnsDialog";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}
