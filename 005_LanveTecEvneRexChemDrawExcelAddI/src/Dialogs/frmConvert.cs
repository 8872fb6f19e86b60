/*
 * Lists the workbook's worksheets whose stored version differs from Globals.CdxlVersion as
 * checkable rows with name, type and action columns. Convert mode lists only plain Excel sheets,
 * and upgrade mode lists only EvneRex sheets. The list is rebuilt on Load. Checking any row
 * enables OK, and OK copies the checked sheets into SelectedSheets. In upgrade mode, leaving a
 * listed sheet unchecked shows a warning once. FillWorksheetList raises the warning flag while it
 * checks rows itself, so the warning reacts only to the user's changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    /// <summary>
    /// This is the Custom Dialog Used in Convert and Upgrade
    /// </summary>
    internal class frmConvert : BaseDialog 
    {
        /// <summary>
        /// List of Worksheet Selected for Upgrade or Conversion
        /// </summary>
        public List<Excel.Worksheet> SelectedSheets { get; private set; }

        /// <summary>
        /// True lists plain Excel sheets for conversion. False lists EvneRex sheets for upgrade.
        /// </summary>
        private bool _convertMode;
        /// <summary>
        /// Set once the upgrade warning has been shown, and also held true while the list is being
        /// filled, to suppress the warning.
        /// </summary>
        private bool _upgradeWarningDisplayed;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblWorksheet;
        private System.Windows.Forms.CheckBox chkSelectAll;
        private System.Windows.Forms.ListView lvWorksheets;
        private System.Windows.Forms.ColumnHeader nameColumn;
        private System.Windows.Forms.ColumnHeader typeColumn;
        private System.Windows.Forms.ColumnHeader actionColumn;
        private System.Windows.Forms.ImageList imageList;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="convert">Whether this is for Conversion or For Upgrade</param>
        public frmConvert(bool convert)
        {
            InitializeComponent();
            // The column names serve as localization keys in LocalizeSpecial.
            this.nameColumn.Name = "nameColumn";
            this.typeColumn.Name = "typeColumn";
            this.actionColumn.Name = "actionColumn";
            _convertMode = convert;
            SelectedSheets = new List<Excel.Worksheet>();
            // Select All checks or unchecks every row, and each change raises ItemChecked, which
            // updates the OK button.
            chkSelectAll.CheckedChanged += (sender, e) => SelectSheets(chkSelectAll.Checked);
            // The list is built when the form loads, using the mode given to the constructor.
            this.Load += (sender, e) => FillWorksheetList(convert);
        }

        /// <summary>
        /// List View item Check or UnCheck
        /// </summary>
        /// <param name="sender">Source of Event</param>
        /// <param name="e">Event Data</param>
        private void lvWorksheets_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // If atleast one sheet is selected then enable the convert button
            BaseOKButton.Enabled = lvWorksheets.CheckedItems.Count > 0;
            // Warns once in upgrade mode when fewer rows are checked than listed, for example 2 of
            // 3.
            if (!_convertMode && lvWorksheets.Items.Count > lvWorksheets.CheckedItems.Count && !_upgradeWarningDisplayed)
            {
                MessageBox.Show(Resources.Msg_UpgradeWarning, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _upgradeWarningDisplayed = true;
            }
        }

        /// <summary>
        /// Check or Uncheck all the worksheet
        /// </summary>
        /// <param name="select">Check or Uncheck</param>
        private void SelectSheets(bool select)
        {
            for (int i = 0; i < lvWorksheets.Items.Count; i++)
            {
                lvWorksheets.Items[i].Checked = select;
            }
        }

        /// <summary>
        /// Called when user click on convert button
        /// </summary>
        /// <param name="sender">Source of Event</param>
        /// <param name="e">Event Data</param>
        private void btnConvert_Click(object sender, EventArgs e)
        {
            // Each row's Tag holds the worksheet stored when the row was added, so SelectedSheets
            // follows the order of the checked rows.
            foreach (ListViewItem item in lvWorksheets.CheckedItems)
            {
                SelectedSheets.Add(item.Tag as Excel.Worksheet);
            }
        }

        /// <summary>
        /// Fills the list with the worksheets to process
        /// </summary>
        /// <param name="convert">Whether this is for Conversion or For Upgrade</param>
        private void FillWorksheetList(bool convert)
        {
            try
            {
                // Checking rows below fires ItemChecked, so setting the flag first stops the
                // upgrade warning from appearing during the fill.
                _upgradeWarningDisplayed = true;
                lvWorksheets.Items.Clear();
                foreach (Excel.Worksheet sheet in ClassFactory.ThisApplication.Worksheets)
                {
                    CdxlSheetProperty cdxlProperty = sheet.GetCdxlProperty();
                    // Only get the worksheets not of the current version
                    if (cdxlProperty.Version != Globals.CdxlVersion)
                    {
                        // Convert lists only non-EvneRex sheets. Upgrade lists only EvneRex
                        // sheets.
                        if (convert && cdxlProperty.SheetType != EvneRexSheetType.NonCS)
                            continue;
                        if (!convert && cdxlProperty.SheetType == EvneRexSheetType.NonCS)
                            continue;
                        // Image 0 marks a plain Excel sheet and image 1 a EvneRex sheet,
                        // matching the image list order.
                        ListViewItem lvItem = lvWorksheets.Items.Add(new ListViewItem() { Tag = sheet, Text = sheet.Name, ImageIndex = cdxlProperty.SheetType == EvneRexSheetType.NonCS ? 0 : 1 });
                        System.ComponentModel.DescriptionAttribute[] desc;
                        // The Type column shows the Description attribute of the enum member named
                        // by SheetType, or "Unknown Worksheet" when the member has none.
                        if ((desc = typeof(EvneRexSheetType).GetField(cdxlProperty.SheetType.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[]).Length > 0)
                            lvItem.SubItems.Add(desc[0].Description);
                        else
                            lvItem.SubItems.Add("Unknown Worksheet");
                        // The Action column text depends on the sheet type: one text for both
                        // Version12 and PreVersion12, separate texts for NonCS and Obsolete, and a
                        // fourth for every other type.
                        if (cdxlProperty.SheetType == EvneRexSheetType.Version12 || cdxlProperty.SheetType == EvneRexSheetType.PreVersion12)
                            lvItem.SubItems.Add(Resources.ConvertAction1);
                        else if (cdxlProperty.SheetType == EvneRexSheetType.NonCS)
                            lvItem.SubItems.Add(Resources.ConvertAction2);
                        else if (cdxlProperty.SheetType == EvneRexSheetType.Obsolete)
                            lvItem.SubItems.Add(Resources.ConvertAction3);
                        else
                            lvItem.SubItems.Add(Resources.ConvertAction4);
                        // Default checks: convert mode pre-checks only the active sheet, and
                        // upgrade mode pre-checks every listed sheet.
                        if (cdxlProperty.SheetType == EvneRexSheetType.NonCS)
                        {
                            // The cast to object makes this a reference comparison between the
                            // active sheet and the sheet in the loop.
                            if (convert && (object)ClassFactory.ThisApplication.ActiveSheet == sheet)
                                lvItem.Checked = true;
                        }
                        else if (!convert)
                            lvItem.Checked = true;
                    }
                }
                // A width of -2 sizes the Action column to its header, and because it is the last
                // column it stretches to fill the remaining width.
                lvWorksheets.Columns[2].Width = -2;
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the dialog still opens showing any rows
                // added before the failure.
                Logger.WriteLog("frmConvert::FillWorksheetList", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {
                // Cleared in finally so that user changes after loading can raise the warning,
                // even when filling failed.
                _upgradeWarningDisplayed = false;
            }
        }
        public override void LocalizeSpecial(Control ctl)
        {
            // Column headers are not child controls, so each header's text is looked up by its
            // Name, with the current text as fallback.
            if (ctl == this.lvWorksheets)
            {
                foreach (ColumnHeader cHeader in this.lvWorksheets.Columns)
                {
                    cHeader.Text = LocalizationProvider.GetLocalizedString(cHeader.Name, cHeader.Text);
                }

            }
        }
        #region Dispose and InitializeComponent Methods
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConvert));
            this.lblWorksheet = new System.Windows.Forms.Label();
            this.chkSelectAll = new System.Windows.Forms.CheckBox();
            this.lvWorksheets = new System.Windows.Forms.ListView();
            this.nameColumn = new System.Windows.Forms.ColumnHeader();
            this.typeColumn = new System.Windows.Forms.ColumnHeader();
            this.actionColumn = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            this.BaseOKButton.Enabled = false;
            this.BaseOKButton.Location = new System.Drawing.Point(332, 221);
            this.BaseOKButton.TabIndex = 7;
            this.BaseOKButton.Click += new System.EventHandler(this.btnConvert_Click);
            // 
            // BaseCancelButton
            // 
            this.BaseCancelButton.Location = new System.Drawing.Point(438, 221);
            this.BaseCancelButton.TabIndex = 8;
            // 
            // BaseHelp
            // 
            this.BaseHelp.Location = new System.Drawing.Point(12, 221);
            // 
            // lblWorksheet
            // 
            this.lblWorksheet.AutoSize = true;
            this.lblWorksheet.Location = new System.Drawing.Point(10, 17);
            this.lblWorksheet.Name = "lblWorksheet";
            this.lblWorksheet.Size = new System.Drawing.Size(155, 13);
            this.lblWorksheet.TabIndex = 0;
            this.lblWorksheet.Text = "Select &worksheet(s) to process:";
            // 
            // chkSelectAll
            // 
            this.chkSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkSelectAll.AutoSize = true;
            this.chkSelectAll.Location = new System.Drawing.Point(469, 13);
            this.chkSelectAll.Name = "chkSelectAll";
            this.chkSelectAll.Size = new System.Drawing.Size(70, 17);
            this.chkSelectAll.TabIndex = 2;
            this.chkSelectAll.Text = "&Select All";
            this.chkSelectAll.UseVisualStyleBackColor = true;
            // 
            // lvWorksheets
            // 
            this.lvWorksheets.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvWorksheets.CheckBoxes = true;
            this.lvWorksheets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumn,
            this.typeColumn,
            this.actionColumn});
            this.lvWorksheets.FullRowSelect = true;
            this.lvWorksheets.GridLines = true;
            this.lvWorksheets.Location = new System.Drawing.Point(12, 33);
            this.lvWorksheets.MultiSelect = false;
            this.lvWorksheets.Name = "lvWorksheets";
            this.lvWorksheets.Size = new System.Drawing.Size(527, 182);
            this.lvWorksheets.SmallImageList = this.imageList;
            this.lvWorksheets.TabIndex = 9;
            this.lvWorksheets.UseCompatibleStateImageBehavior = false;
            this.lvWorksheets.View = System.Windows.Forms.View.Details;
            this.lvWorksheets.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvWorksheets_ItemChecked);
            // 
            // nameColumn
            // 
            this.nameColumn.Text = "Sheet Name";
            this.nameColumn.Width = 183;
            // 
            // typeColumn
            // 
            this.typeColumn.Text = "Sheet Type";
            this.typeColumn.Width = 151;
            // 
            // actionColumn
            // 
            this.actionColumn.Text = "Action";
            this.actionColumn.Width = 189;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "excel.png");
            this.imageList.Images.SetKeyName(1, "New.bmp");
            // 
            // frmConvert
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.ClientSize = new System.Drawing.Size(550, 256);
            this.Controls.Add(this.lvWorksheets);
            this.Controls.Add(this.chkSelectAll);
            this.Controls.Add(this.lblWorksheet);
            this.Name = "frmConvert";
            this.Tag = "GENERAL:6";
            this.Text = "Convert & Upgrade Worksheets";
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.lblWorksheet, 0);
            this.Controls.SetChildIndex(this.chkSelectAll, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.lvWorksheets, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
        #endregion
    }
}
