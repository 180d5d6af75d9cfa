/*
 * Implements a modal layer-filter dialog. The constructor builds a FilterView of criteria rows
 * from the filter's expression tree, binds it to gridFilter_, and fills gridPreview_ from a
 * LayerView synced to the same filter. Each change to the rows fires UpdateFilter, which joins the
 * rows into one expression, stores it on the filter, refreshes the expression box and re-syncs the
 * preview. Changes to the filter grid's column width, visibility, order and horizontal scroll are
 * copied onto the preview grid so the two stay aligned. OnLoad restores the divider and column
 * layout from user configuration, and OnClosed saves them only after OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Text;
using AcIntPt = System.Drawing.Point;
using AcIntSize = System.Drawing.Size;

namespace Autodesk.AutoCAD.LayerManager
{
	[ConfigurationSectionName("LayerFilterProperties")]
	internal class FilterEditor : System.Windows.Forms.Form
	{
		#region Help Topics	

		/// <summary>
		/// Row of the last right-click that opened the row menu; -1 until then, and read by the
		/// Duplicate handler.
		/// </summary>
		private int clickRow_ = -1;
		
		/// <summary>
		/// Help topic IDs that the constructor attaches to the matching controls through
		/// helpProvider_.
		/// </summary>
		private const string HIDC_LAYERFILTERPROPERTIES_EDITBOX =
			"HIDC_LAYERFILTERPROPERTIES_EDITBOX";

		private const string HIDC_LAYERFILTERPROPERTIES_BUTTON =
			"HIDC_LAYERFILTERPROPERTIES_BUTTON";

		private const string HIDC_LAYERFILTERPROPERTIES_FILTER_GRID =
			"HIDC_LAYERFILTERPROPERTIES_FILTER_GRID";

		private const string HIDC_LAYERFILTERPROPERTIES_PREVIEW_LISTVIEW =
			"HIDC_LAYERFILTERPROPERTIES_PREVIEW_LISTVIEW";

		#endregion

		#region Properties

   		private System.Windows.Forms.Label labelName_;
   		private System.Windows.Forms.TextBox editName_;
		private System.Windows.Forms.Button btnOK_;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelFilterDefinition_;
		private System.Windows.Forms.Button btnHelp_;
		private System.Windows.Forms.TextBox textBoxFilterExpression;
        private FilterGrid gridFilter_;
        private System.Windows.Forms.Splitter splitter_; 
        private ContextMenu cmRowHeader_;
        private System.Windows.Forms.MenuItem ID_FILTERCTX_DUPLICATE;
        private System.Windows.Forms.MenuItem ID_FILTERCTX_DELETEROW;
        private System.Windows.Forms.Button btnCancel_;
		private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider_;

		#endregion

		/// <summary>
		/// Designer layout; almost every property comes from the form's resources, so their values
		/// are not visible here.
		/// </summary>
		private void InitializeComponent() 
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FilterEditor)); 
			this.editName_ = new System.Windows.Forms.TextBox();
			this.labelName_ = new System.Windows.Forms.Label();
			this.btnCancel_ = new System.Windows.Forms.Button();
			this.btnOK_ = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.gridPreview_ = new Autodesk.AutoCAD.LayerManager.LayerGrid();
			this.label1 = new System.Windows.Forms.Label();
			this.splitter_ = new System.Windows.Forms.Splitter();
			this.gridFilter_ = new Autodesk.AutoCAD.LayerManager.FilterGrid();
			this.labelFilterDefinition_ = new System.Windows.Forms.Label();
			this.btnHelp_ = new System.Windows.Forms.Button();
			this.textBoxFilterExpression = new System.Windows.Forms.TextBox();
			this.cmRowHeader_ = new System.Windows.Forms.ContextMenu();
			this.ID_FILTERCTX_DUPLICATE = new System.Windows.Forms.MenuItem();
			this.ID_FILTERCTX_DELETEROW = new System.Windows.Forms.MenuItem();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridPreview_)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridFilter_)).BeginInit();
			this.SuspendLayout();
			// 
			// editName_
			// 
			this.editName_.AccessibleDescription = ((string)(resources.GetObject("editName_.AccessibleDescription")));
			this.editName_.AccessibleName = ((string)(resources.GetObject("editName_.AccessibleName")));
			this.editName_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("editName_.Anchor")));
			this.editName_.AutoSize = ((bool)(resources.GetObject("editName_.AutoSize")));
			this.editName_.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("editName_.BackgroundImage")));
			this.editName_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("editName_.Dock")));
			this.editName_.Enabled = ((bool)(resources.GetObject("editName_.Enabled")));
			this.editName_.Font = ((System.Drawing.Font)(resources.GetObject("editName_.Font")));
			this.editName_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("editName_.ImeMode")));
			this.editName_.Location = ((System.Drawing.Point)(resources.GetObject("editName_.Location")));
			this.editName_.MaxLength = ((int)(resources.GetObject("editName_.MaxLength")));
			this.editName_.Multiline = ((bool)(resources.GetObject("editName_.Multiline")));
			this.editName_.Name = "editName_";
			this.editName_.PasswordChar = ((char)(resources.GetObject("editName_.PasswordChar")));
			this.editName_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("editName_.RightToLeft")));
			this.editName_.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("editName_.ScrollBars")));
			this.editName_.Size = ((System.Drawing.Size)(resources.GetObject("editName_.Size")));
			this.editName_.TabIndex = ((int)(resources.GetObject("editName_.TabIndex")));
			this.editName_.Text = resources.GetString("editName_.Text");
			this.editName_.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("editName_.TextAlign")));
			this.editName_.Visible = ((bool)(resources.GetObject("editName_.Visible")));
			this.editName_.WordWrap = ((bool)(resources.GetObject("editName_.WordWrap")));
			this.editName_.Validating += new System.ComponentModel.CancelEventHandler(this.editName__Validating);
			// 
			// labelName_
			// 
			this.labelName_.AccessibleDescription = ((string)(resources.GetObject("labelName_.AccessibleDescription")));
			this.labelName_.AccessibleName = ((string)(resources.GetObject("labelName_.AccessibleName")));
			this.labelName_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelName_.Anchor")));
			this.labelName_.AutoSize = ((bool)(resources.GetObject("labelName_.AutoSize")));
			this.labelName_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelName_.Dock")));
			this.labelName_.Enabled = ((bool)(resources.GetObject("labelName_.Enabled")));
			this.labelName_.Font = ((System.Drawing.Font)(resources.GetObject("labelName_.Font")));
			this.labelName_.Image = ((System.Drawing.Image)(resources.GetObject("labelName_.Image")));
			this.labelName_.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelName_.ImageAlign")));
			this.labelName_.ImageIndex = ((int)(resources.GetObject("labelName_.ImageIndex")));
			this.labelName_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelName_.ImeMode")));
			this.labelName_.Location = ((System.Drawing.Point)(resources.GetObject("labelName_.Location")));
			this.labelName_.Name = "labelName_";
			this.labelName_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelName_.RightToLeft")));
			this.labelName_.Size = ((System.Drawing.Size)(resources.GetObject("labelName_.Size")));
			this.labelName_.TabIndex = ((int)(resources.GetObject("labelName_.TabIndex")));
			this.labelName_.Text = resources.GetString("labelName_.Text");
			this.labelName_.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelName_.TextAlign")));
			this.labelName_.Visible = ((bool)(resources.GetObject("labelName_.Visible")));
			// 
			// btnCancel_
			// 
			this.btnCancel_.AccessibleDescription = ((string)(resources.GetObject("btnCancel_.AccessibleDescription")));
			this.btnCancel_.AccessibleName = ((string)(resources.GetObject("btnCancel_.AccessibleName")));
			this.btnCancel_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnCancel_.Anchor")));
			this.btnCancel_.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnCancel_.BackgroundImage")));
			this.btnCancel_.CausesValidation = false;
			this.btnCancel_.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnCancel_.Dock")));
			this.btnCancel_.Enabled = ((bool)(resources.GetObject("btnCancel_.Enabled")));
			this.btnCancel_.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnCancel_.FlatStyle")));
			this.btnCancel_.Font = ((System.Drawing.Font)(resources.GetObject("btnCancel_.Font")));
			this.btnCancel_.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel_.Image")));
			this.btnCancel_.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnCancel_.ImageAlign")));
			this.btnCancel_.ImageIndex = ((int)(resources.GetObject("btnCancel_.ImageIndex")));
			this.btnCancel_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnCancel_.ImeMode")));
			this.btnCancel_.Location = ((System.Drawing.Point)(resources.GetObject("btnCancel_.Location")));
			this.btnCancel_.Name = "btnCancel_";
			this.btnCancel_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnCancel_.RightToLeft")));
			this.btnCancel_.Size = ((System.Drawing.Size)(resources.GetObject("btnCancel_.Size")));
			this.btnCancel_.TabIndex = ((int)(resources.GetObject("btnCancel_.TabIndex")));
			this.btnCancel_.Text = resources.GetString("btnCancel_.Text");
			this.btnCancel_.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnCancel_.TextAlign")));
			this.btnCancel_.Visible = ((bool)(resources.GetObject("btnCancel_.Visible")));
			this.btnCancel_.Click += new System.EventHandler(this.btnCancel__Click);
			// 
			// btnOK_
			// 
			this.btnOK_.AccessibleDescription = ((string)(resources.GetObject("btnOK_.AccessibleDescription")));
			this.btnOK_.AccessibleName = ((string)(resources.GetObject("btnOK_.AccessibleName")));
			this.btnOK_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnOK_.Anchor")));
			this.btnOK_.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOK_.BackgroundImage")));
			this.btnOK_.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnOK_.Dock")));
			this.btnOK_.Enabled = ((bool)(resources.GetObject("btnOK_.Enabled")));
			this.btnOK_.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnOK_.FlatStyle")));
			this.btnOK_.Font = ((System.Drawing.Font)(resources.GetObject("btnOK_.Font")));
			this.btnOK_.Image = ((System.Drawing.Image)(resources.GetObject("btnOK_.Image")));
			this.btnOK_.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnOK_.ImageAlign")));
			this.btnOK_.ImageIndex = ((int)(resources.GetObject("btnOK_.ImageIndex")));
			this.btnOK_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnOK_.ImeMode")));
			this.btnOK_.Location = ((System.Drawing.Point)(resources.GetObject("btnOK_.Location")));
			this.btnOK_.Name = "btnOK_";
			this.btnOK_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnOK_.RightToLeft")));
			this.btnOK_.Size = ((System.Drawing.Size)(resources.GetObject("btnOK_.Size")));
			this.btnOK_.TabIndex = ((int)(resources.GetObject("btnOK_.TabIndex")));
			this.btnOK_.Text = resources.GetString("btnOK_.Text");
			this.btnOK_.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnOK_.TextAlign")));
			this.btnOK_.Visible = ((bool)(resources.GetObject("btnOK_.Visible")));
			this.btnOK_.Click += new System.EventHandler(this.btnOK__Click);
			// 
			// panel1
			// 
			this.panel1.AccessibleDescription = ((string)(resources.GetObject("panel1.AccessibleDescription")));
			this.panel1.AccessibleName = ((string)(resources.GetObject("panel1.AccessibleName")));
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panel1.Anchor")));
			this.panel1.AutoScroll = ((bool)(resources.GetObject("panel1.AutoScroll")));
			this.panel1.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panel1.AutoScrollMargin")));
			this.panel1.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panel1.AutoScrollMinSize")));
			this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
			this.panel1.Controls.Add(this.gridPreview_);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.splitter_);
			this.panel1.Controls.Add(this.gridFilter_);
			this.panel1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panel1.Dock")));
			this.panel1.Enabled = ((bool)(resources.GetObject("panel1.Enabled")));
			this.panel1.Font = ((System.Drawing.Font)(resources.GetObject("panel1.Font")));
			this.panel1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panel1.ImeMode")));
			this.panel1.Location = ((System.Drawing.Point)(resources.GetObject("panel1.Location")));
			this.panel1.Name = "panel1";
			this.panel1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panel1.RightToLeft")));
			this.panel1.Size = ((System.Drawing.Size)(resources.GetObject("panel1.Size")));
			this.panel1.TabIndex = ((int)(resources.GetObject("panel1.TabIndex")));
			this.panel1.Text = resources.GetString("panel1.Text");
			this.panel1.Visible = ((bool)(resources.GetObject("panel1.Visible")));
			// 
			// gridPreview_
			// 
			this.gridPreview_.AccessibleDescription = ((string)(resources.GetObject("gridPreview_.AccessibleDescription")));
			this.gridPreview_.AccessibleName = ((string)(resources.GetObject("gridPreview_.AccessibleName")));
			this.gridPreview_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("gridPreview_.Anchor")));
			this.gridPreview_.BackgroundColor = System.Drawing.SystemColors.Window;
			this.gridPreview_.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gridPreview_.BackgroundImage")));
			this.gridPreview_.DataMember = "";
			this.gridPreview_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("gridPreview_.Dock")));
			this.gridPreview_.Enabled = ((bool)(resources.GetObject("gridPreview_.Enabled")));
			this.gridPreview_.Font = ((System.Drawing.Font)(resources.GetObject("gridPreview_.Font")));
			this.gridPreview_.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gridPreview_.RowHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gridPreview_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("gridPreview_.ImeMode")));
			this.gridPreview_.Location = ((System.Drawing.Point)(resources.GetObject("gridPreview_.Location")));
			this.gridPreview_.Name = "gridPreview_";
			this.gridPreview_.ReadOnly = true;
			this.gridPreview_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("gridPreview_.RightToLeft")));
			this.gridPreview_.Size = ((System.Drawing.Size)(resources.GetObject("gridPreview_.Size")));
			this.gridPreview_.TabIndex = ((int)(resources.GetObject("gridPreview_.TabIndex")));
			this.gridPreview_.TabStop = false;
			this.gridPreview_.Visible = ((bool)(resources.GetObject("gridPreview_.Visible")));
			// 
			// label1
			// 
			this.label1.AccessibleDescription = ((string)(resources.GetObject("label1.AccessibleDescription")));
			this.label1.AccessibleName = ((string)(resources.GetObject("label1.AccessibleName")));
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
			this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
			this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Name = "label1";
			this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// splitter_
			// 
			this.splitter_.AccessibleDescription = ((string)(resources.GetObject("splitter_.AccessibleDescription")));
			this.splitter_.AccessibleName = ((string)(resources.GetObject("splitter_.AccessibleName")));
			this.splitter_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("splitter_.Anchor")));
			this.splitter_.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("splitter_.BackgroundImage")));
			this.splitter_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("splitter_.Dock")));
			this.splitter_.Enabled = ((bool)(resources.GetObject("splitter_.Enabled")));
			this.splitter_.Font = ((System.Drawing.Font)(resources.GetObject("splitter_.Font")));
			this.splitter_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("splitter_.ImeMode")));
			this.splitter_.Location = ((System.Drawing.Point)(resources.GetObject("splitter_.Location")));
			this.splitter_.MinExtra = ((int)(resources.GetObject("splitter_.MinExtra")));
			this.splitter_.MinSize = ((int)(resources.GetObject("splitter_.MinSize")));
			this.splitter_.Name = "splitter_";
			this.splitter_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("splitter_.RightToLeft")));
			this.splitter_.Size = ((System.Drawing.Size)(resources.GetObject("splitter_.Size")));
			this.splitter_.TabIndex = ((int)(resources.GetObject("splitter_.TabIndex")));
			this.splitter_.TabStop = false;
			this.splitter_.Visible = ((bool)(resources.GetObject("splitter_.Visible")));
			// 
			// gridFilter_
			// 
			this.gridFilter_.AccessibleDescription = ((string)(resources.GetObject("gridFilter_.AccessibleDescription")));
			this.gridFilter_.AccessibleName = ((string)(resources.GetObject("gridFilter_.AccessibleName")));
			this.gridFilter_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("gridFilter_.Anchor")));
			this.gridFilter_.BackgroundColor = System.Drawing.SystemColors.Window;
			this.gridFilter_.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gridFilter_.BackgroundImage")));
			this.gridFilter_.DataMember = "";
			this.gridFilter_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("gridFilter_.Dock")));
			this.gridFilter_.Enabled = ((bool)(resources.GetObject("gridFilter_.Enabled")));
			this.gridFilter_.Font = ((System.Drawing.Font)(resources.GetObject("gridFilter_.Font")));
			this.gridFilter_.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gridFilter_.RowHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gridFilter_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("gridFilter_.ImeMode")));
			this.gridFilter_.Location = ((System.Drawing.Point)(resources.GetObject("gridFilter_.Location")));
			this.gridFilter_.Name = "gridFilter_";
			this.gridFilter_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("gridFilter_.RightToLeft")));
			this.gridFilter_.Size = ((System.Drawing.Size)(resources.GetObject("gridFilter_.Size")));
			this.gridFilter_.TabIndex = ((int)(resources.GetObject("gridFilter_.TabIndex")));
			this.gridFilter_.Visible = ((bool)(resources.GetObject("gridFilter_.Visible")));
			this.gridFilter_.ContextMenuPopping += new Autodesk.AutoCAD.LayerManager.BaseGrid.ContextMenuPoppingHandler(this.gridFilter__ContextMenuPopping);
			// 
			// labelFilterDefinition_
			// 
			this.labelFilterDefinition_.AccessibleDescription = ((string)(resources.GetObject("labelFilterDefinition_.AccessibleDescription")));
			this.labelFilterDefinition_.AccessibleName = ((string)(resources.GetObject("labelFilterDefinition_.AccessibleName")));
			this.labelFilterDefinition_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelFilterDefinition_.Anchor")));
			this.labelFilterDefinition_.AutoSize = ((bool)(resources.GetObject("labelFilterDefinition_.AutoSize")));
			this.labelFilterDefinition_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelFilterDefinition_.Dock")));
			this.labelFilterDefinition_.Enabled = ((bool)(resources.GetObject("labelFilterDefinition_.Enabled")));
			this.labelFilterDefinition_.Font = ((System.Drawing.Font)(resources.GetObject("labelFilterDefinition_.Font")));
			this.labelFilterDefinition_.Image = ((System.Drawing.Image)(resources.GetObject("labelFilterDefinition_.Image")));
			this.labelFilterDefinition_.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFilterDefinition_.ImageAlign")));
			this.labelFilterDefinition_.ImageIndex = ((int)(resources.GetObject("labelFilterDefinition_.ImageIndex")));
			this.labelFilterDefinition_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelFilterDefinition_.ImeMode")));
			this.labelFilterDefinition_.Location = ((System.Drawing.Point)(resources.GetObject("labelFilterDefinition_.Location")));
			this.labelFilterDefinition_.Name = "labelFilterDefinition_";
			this.labelFilterDefinition_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelFilterDefinition_.RightToLeft")));
			this.labelFilterDefinition_.Size = ((System.Drawing.Size)(resources.GetObject("labelFilterDefinition_.Size")));
			this.labelFilterDefinition_.TabIndex = ((int)(resources.GetObject("labelFilterDefinition_.TabIndex")));
			this.labelFilterDefinition_.Text = resources.GetString("labelFilterDefinition_.Text");
			this.labelFilterDefinition_.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFilterDefinition_.TextAlign")));
			this.labelFilterDefinition_.Visible = ((bool)(resources.GetObject("labelFilterDefinition_.Visible")));
			// 
			// btnHelp_
			// 
			this.btnHelp_.AccessibleDescription = ((string)(resources.GetObject("btnHelp_.AccessibleDescription")));
			this.btnHelp_.AccessibleName = ((string)(resources.GetObject("btnHelp_.AccessibleName")));
			this.btnHelp_.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnHelp_.Anchor")));
			this.btnHelp_.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnHelp_.BackgroundImage")));
			this.btnHelp_.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnHelp_.Dock")));
			this.btnHelp_.Enabled = ((bool)(resources.GetObject("btnHelp_.Enabled")));
			this.btnHelp_.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnHelp_.FlatStyle")));
			this.btnHelp_.Font = ((System.Drawing.Font)(resources.GetObject("btnHelp_.Font")));
			this.btnHelp_.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp_.Image")));
			this.btnHelp_.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnHelp_.ImageAlign")));
			this.btnHelp_.ImageIndex = ((int)(resources.GetObject("btnHelp_.ImageIndex")));
			this.btnHelp_.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnHelp_.ImeMode")));
			this.btnHelp_.Location = ((System.Drawing.Point)(resources.GetObject("btnHelp_.Location")));
			this.btnHelp_.Name = "btnHelp_";
			this.btnHelp_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnHelp_.RightToLeft")));
			this.btnHelp_.Size = ((System.Drawing.Size)(resources.GetObject("btnHelp_.Size")));
			this.btnHelp_.TabIndex = ((int)(resources.GetObject("btnHelp_.TabIndex")));
			this.btnHelp_.Text = resources.GetString("btnHelp_.Text");
			this.btnHelp_.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnHelp_.TextAlign")));
			this.btnHelp_.Visible = ((bool)(resources.GetObject("btnHelp_.Visible")));
			this.btnHelp_.Click += new System.EventHandler(this.btnHelp__Click);
			// 
			// textBoxFilterExpression
			// 
			this.textBoxFilterExpression.AccessibleDescription = ((string)(resources.GetObject("textBoxFilterExpression.AccessibleDescription")));
			this.textBoxFilterExpression.AccessibleName = ((string)(resources.GetObject("textBoxFilterExpression.AccessibleName")));
			this.textBoxFilterExpression.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxFilterExpression.Anchor")));
			this.textBoxFilterExpression.AutoSize = ((bool)(resources.GetObject("textBoxFilterExpression.AutoSize")));
			this.textBoxFilterExpression.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBoxFilterExpression.BackgroundImage")));
			this.textBoxFilterExpression.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxFilterExpression.Dock")));
			this.textBoxFilterExpression.Enabled = ((bool)(resources.GetObject("textBoxFilterExpression.Enabled")));
			this.textBoxFilterExpression.Font = ((System.Drawing.Font)(resources.GetObject("textBoxFilterExpression.Font")));
			this.textBoxFilterExpression.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxFilterExpression.ImeMode")));
			this.textBoxFilterExpression.Location = ((System.Drawing.Point)(resources.GetObject("textBoxFilterExpression.Location")));
			this.textBoxFilterExpression.MaxLength = ((int)(resources.GetObject("textBoxFilterExpression.MaxLength")));
			this.textBoxFilterExpression.Multiline = ((bool)(resources.GetObject("textBoxFilterExpression.Multiline")));
			this.textBoxFilterExpression.Name = "textBoxFilterExpression";
			this.textBoxFilterExpression.PasswordChar = ((char)(resources.GetObject("textBoxFilterExpression.PasswordChar")));
			this.textBoxFilterExpression.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxFilterExpression.RightToLeft")));
			this.textBoxFilterExpression.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBoxFilterExpression.ScrollBars")));
			this.textBoxFilterExpression.Size = ((System.Drawing.Size)(resources.GetObject("textBoxFilterExpression.Size")));
			this.textBoxFilterExpression.TabIndex = ((int)(resources.GetObject("textBoxFilterExpression.TabIndex")));
			this.textBoxFilterExpression.TabStop = false;
			this.textBoxFilterExpression.Text = resources.GetString("textBoxFilterExpression.Text");
			this.textBoxFilterExpression.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxFilterExpression.TextAlign")));
			this.textBoxFilterExpression.Visible = ((bool)(resources.GetObject("textBoxFilterExpression.Visible")));
			this.textBoxFilterExpression.WordWrap = ((bool)(resources.GetObject("textBoxFilterExpression.WordWrap")));
			// 
			// cmRowHeader_
			// 
			this.cmRowHeader_.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.ID_FILTERCTX_DUPLICATE,
																						 this.ID_FILTERCTX_DELETEROW});
			this.cmRowHeader_.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmRowHeader_.RightToLeft")));
			// 
			// ID_FILTERCTX_DUPLICATE
			// 
			this.ID_FILTERCTX_DUPLICATE.Enabled = ((bool)(resources.GetObject("ID_FILTERCTX_DUPLICATE.Enabled")));
			this.ID_FILTERCTX_DUPLICATE.Index = 0;
			this.ID_FILTERCTX_DUPLICATE.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("ID_FILTERCTX_DUPLICATE.Shortcut")));
			this.ID_FILTERCTX_DUPLICATE.ShowShortcut = ((bool)(resources.GetObject("ID_FILTERCTX_DUPLICATE.ShowShortcut")));
			this.ID_FILTERCTX_DUPLICATE.Text = resources.GetString("ID_FILTERCTX_DUPLICATE.Text");
			this.ID_FILTERCTX_DUPLICATE.Visible = ((bool)(resources.GetObject("ID_FILTERCTX_DUPLICATE.Visible")));
			this.ID_FILTERCTX_DUPLICATE.Click += new System.EventHandler(this.ID_FILTERCTX_DUPLICATE_Click);
			// 
			// ID_FILTERCTX_DELETEROW
			// 
			this.ID_FILTERCTX_DELETEROW.Enabled = ((bool)(resources.GetObject("ID_FILTERCTX_DELETEROW.Enabled")));
			this.ID_FILTERCTX_DELETEROW.Index = 1;
			this.ID_FILTERCTX_DELETEROW.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("ID_FILTERCTX_DELETEROW.Shortcut")));
			this.ID_FILTERCTX_DELETEROW.ShowShortcut = ((bool)(resources.GetObject("ID_FILTERCTX_DELETEROW.ShowShortcut")));
			this.ID_FILTERCTX_DELETEROW.Text = resources.GetString("ID_FILTERCTX_DELETEROW.Text");
			this.ID_FILTERCTX_DELETEROW.Visible = ((bool)(resources.GetObject("ID_FILTERCTX_DELETEROW.Visible")));
			this.ID_FILTERCTX_DELETEROW.Click += new System.EventHandler(this.ID_FILTERCTX_DELETEROW_Click);
			// 
			// FilterEditor
			// 
			this.AcceptButton = this.btnOK_;
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.btnCancel_;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.textBoxFilterExpression);
			this.Controls.Add(this.editName_);
			this.Controls.Add(this.btnHelp_);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnOK_);
			this.Controls.Add(this.btnCancel_);
			this.Controls.Add(this.labelName_);
			this.Controls.Add(this.labelFilterDefinition_);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "FilterEditor";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridPreview_)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridFilter_)).EndInit();
			this.ResumeLayout(false);

		}

		internal FilterEditor(LayerManagerControl lmc, LayerViewManager mgr, LayerFilterProxy filter, System.Windows.Forms.ImageList imageList, ContextMenu headerMenu, bool modal)
		{
			bModal_ = modal;
			mgr_ = mgr;
			helpProvider_ = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
			// helpProvider_ must exist before the Add calls below, which reference controls that
			// InitializeComponent creates.
			InitializeComponent();

			gridPreview_.Flavorize(modal);

			helpProvider_.Add(editName_, HIDC_LAYERFILTERPROPERTIES_EDITBOX);
			helpProvider_.Add(gridFilter_, HIDC_LAYERFILTERPROPERTIES_FILTER_GRID);
			helpProvider_.Add(gridPreview_, HIDC_LAYERFILTERPROPERTIES_PREVIEW_LISTVIEW);
			helpProvider_.Add(btnOK_, Autodesk.AutoCAD.Internal.Forms.HelpProvider.HIDOK);
			helpProvider_.Add(btnCancel_, Autodesk.AutoCAD.Internal.Forms.HelpProvider.HIDCANCEL);
			helpProvider_.Add(btnHelp_, Autodesk.AutoCAD.Internal.Forms.HelpProvider.HIDHELP);

			helpProvider_.HelpTopic = "LayerFilterPropertiesDialog";

			cmColumnHeader_ = headerMenu;

			filter_ = filter;
			filterView_ = new FilterView(mgr_);
			// One FilterComponent per AND group; a null tree leaves the criteria list empty.
			AndExpression[] expressions =
				filter_.RealFilter.GetFilterExpressionTree();
			if (expressions != null)
			{
				foreach (AndExpression ae in expressions)
				{
					filterView_.Add(new FilterComponent(ae, mgr_));
				}

			}
			// Subscribed after the initial rows are added, so loading the existing groups does not
			// trigger UpdateFilter.
			filterView_.ListChanged +=
				new ListChangedEventHandler(this.filterView__ListChanged);

			gridFilter_.InitializeColumns(filterView_, imageList,
				mgr.CurrentDatabase.TileMode,
				mgr.CurrentDatabase.PlotStyleMode,
				mgr.LinetypeCache);
			gridFilter_.HorizontalScrollBar.ValueChanged +=
				new EventHandler(this.gridFilter__HorizontalScrollBarValueChanged);

			layerView_ = new LayerView(mgr);
			// Fills the preview with the layers that currently match the filter.
			layerView_.ImmediateSyncing(filter, false, false);
			gridPreview_.InitializeColumns(lmc, mgr, layerView_, imageList, true);

			gridFilter_.ColumnVisibleChanged +=
				new EventHandler(this.gridFilter__ColumnVisibleChanged);
			gridFilter_.ColumnWidthChangedForward +=
				new EventHandler(this.gridFilter__ColumnWidthChanged);
			gridFilter_.ColumnDisplayIndexChangedForward +=
				new EventHandler(this.gridFilter__ColumnDisplayIndexChanged);

			editName_.Text = filter.Name;
			textBoxFilterExpression.Text = filter.RealFilter.FilterExpression;
			// Kept so Cancel can put back the expression that was in force when the dialog opened.
			originalExpression_ = textBoxFilterExpression.Text;
		}

		private LayerGrid gridPreview_;
		private LayerViewManager mgr_;
		private LayerFilterProxy filter_;
		private LayerView layerView_;
		private System.Windows.Forms.Label label1;
		private FilterView filterView_;
		private ContextMenu cmColumnHeader_;

		/// <summary>
		/// Configuration subsection names; OnLoad and OnClosed pick one from TileMode, so each mode
		/// keeps its own column layout.
		/// </summary>
		private const string globalColumnSets_ = "GlobalColumnSets";
		private const string viewportColumnSets_ = "ViewportColumnSets";
		private bool bModal_;
		/// <summary>
		/// Set only by OK; OnClosed saves the layout only when it is true.
		/// </summary>
		private bool okClosed_;

		private void btnOK__Click(object sender, System.EventArgs e)
		{
			okClosed_ = true;
			filter_.Name = editName_.Text;
			try
			{
				string expression = textBoxFilterExpression.Text;
				// A blank or whitespace-only expression is stored as null.
				if (expression.Trim().Length == 0)
				{
					expression = null;
				}
				// Any AutoCAD exception from this setter is ignored, and the OK button's
				// DialogResult still closes the form.
				filter_.RealFilter.FilterExpression = expression;
			}
			catch (Autodesk.AutoCAD.Runtime.Exception)
			{
			}
		}

		private string originalExpression_;

		/// <summary>
		/// Rebuilds the expression by joining the rows with " OR ". For rows "A", "", "B" the
		/// result is "A OR B". Only the first row is added without the emptiness check, and the
		/// sb.Length test keeps a leading " OR " from appearing when that row is empty.
		/// </summary>
		internal void UpdateFilter()
		{
			StringBuilder sb = new StringBuilder();
			int count = filterView_.Count;
			if (count > 0)
			{
				sb.Append(((FilterComponent)filterView_[0]).Expression.Trim());
				for (int i = 1; i < count; i++)
				{
					string expr =
						((FilterComponent)filterView_[i]).Expression.Trim();
					if (expr.Length > 0)
					{
						if (sb.Length > 0)
						{
							sb.Append(" OR ");
						}
						sb.Append(expr);
					}
				}
			}

			string ls = sb.ToString();
			if (ls.Trim().Length == 0)
			{
				ls = null;
			}
			// Compared with the stored value so an unchanged expression triggers no write and no
			// preview re-sync.
			if (ls != filter_.RealFilter.FilterExpression)
			{
				try
				{
					filter_.RealFilter.FilterExpression = ls;
				}
				catch (Autodesk.AutoCAD.Runtime.Exception)
				{
				}
				// The text box and preview are updated even when the setter above threw.
				textBoxFilterExpression.Text = ls;
				layerView_.ImmediateSyncing(filter_, false, false);
			}
		}

		private void filterView__ListChanged(object sender, ListChangedEventArgs e)
		{
			UpdateFilter();
		}

		protected override void OnLoad(EventArgs e)
		{
			CenterToParent();

			base.OnLoad(e);

			using (IConfigurationSection configuration = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenDialogSection(this))
			{
				int x = splitter_.SplitPosition;
				splitter_.SplitPosition =
					(int)configuration.ReadProperty("SplitPosition", x);

				bool tileMode = mgr_.CurrentDatabase.TileMode;
				string colSetName =
					tileMode ? globalColumnSets_ : viewportColumnSets_;

				using (IConfigurationSection columnConfiguration = configuration.CreateSubsection(colSetName))
				{
					const string prefixWidth = "FilterDefaultColumnWidth_";
					const string prefixVisible = "FilterDefaultColumnVisible_";
					const string prefixIndex = "FilterDefaultColumnIndex_";

					// DisableAdjustColumn stays on while every column is set, then EnsureFullWidth
					// runs once afterward.
					gridFilter_.DisableAdjustColumn = true;
					foreach (DataGridViewColumn col in gridFilter_.Columns)
					{
						string colName = col.DataPropertyName;

						// Defaults come from LocalResources keys built from the prefix plus the
						// column's DataPropertyName, and the stored configuration overrides them.
						int intValue = int.Parse(LocalResources.GetString(prefixWidth + colName));
						col.Width = (int)columnConfiguration.ReadProperty(colName + "Width", intValue);

						bool boolValue = bool.Parse(LocalResources.GetString(prefixVisible + colName));
						col.Visible = (bool)columnConfiguration.ReadProperty(colName + "Visible", boolValue);

						int index = int.Parse(LocalResources.GetString(prefixIndex + colName));
						index = (int)columnConfiguration.ReadProperty(colName + "Index", index);
						int count = gridFilter_.ColumnCount;
						// A stored index past the end is clamped. With 8 columns, a saved index of
						// 10 becomes 7.
						col.DisplayIndex = (index < count) ? index : count - 1;
					}
					gridFilter_.DisableAdjustColumn = false;
					gridFilter_.EnsureFullWidth();
					// Runs passes 0, 1 and 2 so the preview receives widths, then visibility, then
					// display order.
					for (int i = 0; i < 3; i++)
					{
						SyncColumnSettings(i);
					}
				}
			}

			EnsureFiltersVisible();
			editName_.Select();
			editName_.SelectAll();
			gridFilter_.CurrentCell = null;
			gridPreview_.CurrentCell = null;
		}

		protected override void OnClosed(EventArgs e)
		{
			// Cancel or any other close leaves the saved layout untouched.
			if (!okClosed_) { base.OnClosed(e); return; }
			using (IConfigurationSection configuration = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenDialogSection(this))
			{
				configuration.WriteProperty("SplitPosition", splitter_.SplitPosition);

				bool tileMode = mgr_.CurrentDatabase.TileMode;
				string colSetName =
					tileMode ? globalColumnSets_ : viewportColumnSets_;

				using (IConfigurationSection columnConfiguration = configuration.CreateSubsection(colSetName))
				{
					foreach (DataGridViewColumn col in gridFilter_.Columns)
					{
						string colName = col.DataPropertyName;
						columnConfiguration.WriteProperty(colName + "Width", col.Width);
						columnConfiguration.WriteProperty(colName + "Visible", col.Visible);
						columnConfiguration.WriteProperty(colName + "Index", col.DisplayIndex);
					}
				}
			}

			base.OnClosed (e);
		}

		private void gridFilter__ContextMenuPopping(object sender, BaseGrid.ContextMenuPoppingEventArgs e)
		{
			// Cleared first so hit types not handled below, such as empty space, show no menu.
			e.Menu = null;
			switch (e.HitTestInfo.Type)
			{
				case DataGridViewHitTestType.ColumnHeader:
					e.Menu = cmColumnHeader_;
					break;
				case DataGridViewHitTestType.Cell:
				case DataGridViewHitTestType.RowHeader:
					// Rows at or past the bound list's count get no row menu, and clickRow_ keeps
					// its earlier value.
					if (e.HitTestInfo.RowIndex < gridFilter_.ListManager.Count)
					{
						e.Menu = cmRowHeader_;
						clickRow_ = e.HitTestInfo.RowIndex;
					}
					break;
			}
		}

		private void ID_FILTERCTX_DUPLICATE_Click(object sender, System.EventArgs e)
		{
			FilterComponent f = (FilterComponent)gridFilter_.ListManager.List[clickRow_];
			if (!f.IsEmpty)
			{
				// Appends a clone at the end of the list. Empty rows are not duplicated. The list
				// change reaches UpdateFilter through ListChanged.
				gridFilter_.ListManager.List.Add(f.Clone());
			}
		}

		private void ID_FILTERCTX_DELETEROW_Click(object sender, System.EventArgs e)
		{
			// The last remaining row is never removed. This handler removes the row stored in
			// clickRow_.
			if (gridFilter_.ListManager.List.Count > 1 && clickRow_ < gridFilter_.ListManager.List.Count)
			{
				gridFilter_.ListManager.List.RemoveAt(clickRow_);
			}
		}

		private void btnHelp__Click(object sender, System.EventArgs e)
		{
			helpProvider_.InvokeHelp("LayerFilterPropertiesDialog");
		}

		private void editName__Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling keeps focus in the name box until ValidateName accepts the text. Cancel
			// skips this check because its CausesValidation is false.
			e.Cancel = !filter_.FilterRecord.ValidateName(editName_.Text);
		}

		private void btnCancel__Click(object sender, System.EventArgs e)
		{
			// A TextBox returns an empty string for a null expression, so an empty original is
			// turned back into null here.
			filter_.RealFilter.FilterExpression =
				(originalExpression_.Length == 0) ?
				null : originalExpression_;
		}
		private void EnsureFiltersVisible()
		{
			// Computes how far the filter grid falls short of the needed height. With a header
			// height of 20, 3 rows and a grid 100 high, (22 × 7) − 100 = 54, so the divider moves
			// down 54.
			int v = (gridFilter_.ColumnHeadersHeight + 2)
				* (filterView_.Count + 4) - gridFilter_.Height;
			if (v > 0)
			{
				splitter_.SplitPosition += v;
			}
			// If the preview is left under 30 pixels tall, the whole form grows by 30.
			if (gridPreview_.Height < 30)
			{
				Height += 30;
			}
		}

		private void gridFilter__HorizontalScrollBarValueChanged(object sender, System.EventArgs e)
		{
			// Scrolls the preview to the filter grid's horizontal position so their columns stay
			// lined up.
			gridPreview_.InvokeScroll(sender,
				new ScrollEventArgs(ScrollEventType.ThumbPosition,
				gridFilter_.HorizontalScrollBar.Value));
		}

		/// <summary>
		/// Copies widths from the filter grid to the preview by column index, plus visibility for
		/// pass 1 or display order for pass 2. Both grids must have matching columns at the same
		/// indices. At least one filter column must be visible.
		/// </summary>
		private void SyncColumnSettings(int index)
		{
			gridPreview_.DisableAdjustColumn = true;
			DataGridViewColumnCollection fcs = gridFilter_.Columns;
			DataGridViewColumnCollection pcs = gridPreview_.Columns;
			int target = -1;
			for (int i = 0; i < fcs.Count; i++)
			{
				pcs[i].Width = fcs[i].Width;
				switch (index)
				{
					case 1:
						pcs[i].Visible = fcs[i].Visible;
						break;
					case 2:
						pcs[i].DisplayIndex = fcs[i].DisplayIndex;
						break;
				}
				if (fcs[i].Visible)
				{
					// Finds the leftmost visible filter column, the one with the smallest
					// DisplayIndex.
					if (target == -1 || fcs[i].DisplayIndex < fcs[target].DisplayIndex)
					{
						target = i;
					}
				}
			}
			// The matching preview column is widened by the filter grid's row-header width. With a
			// header of 40 and a column of 100, the preview column becomes 140.
			pcs[target].Width = fcs[target].Width + gridFilter_.RowHeadersWidth;
			gridPreview_.DisableAdjustColumn = false;
		}

		private void gridFilter__ColumnWidthChanged(object sender, System.EventArgs e)
		{
			SyncColumnSettings(0);
		}

		private void gridFilter__ColumnVisibleChanged(object sender, System.EventArgs e)
		{
			SyncColumnSettings(1);
		}

		private void gridFilter__ColumnDisplayIndexChanged(object sender, System.EventArgs e)
		{
			SyncColumnSettings(2);
		}
	}
}
