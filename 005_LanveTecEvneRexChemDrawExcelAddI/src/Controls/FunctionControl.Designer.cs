namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Controls
{
    partial class FunctionControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Misc", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("ChemPropPro", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("ChemPropStd", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup4 = new System.Windows.Forms.ListViewGroup("LogP", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup5 = new System.Windows.Forms.ListViewGroup("Molecular Networks", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup6 = new System.Windows.Forms.ListViewGroup("Molecular Topology", System.Windows.Forms.HorizontalAlignment.Left);
            this.lstFunctions = new System.Windows.Forms.ListView();
            this.columnFunction = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lstFunctions
            // 
            this.lstFunctions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstFunctions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnFunction});
            this.lstFunctions.FullRowSelect = true;
            this.lstFunctions.GridLines = true;
            listViewGroup1.Header = "Misc";
            listViewGroup1.Name = "Misc";
            listViewGroup2.Header = "ChemPropPro";
            listViewGroup2.Name = "ChemPropPro";
            listViewGroup3.Header = "ChemPropStd";
            listViewGroup3.Name = "ChemPropStd";
            listViewGroup4.Header = "LogP";
            listViewGroup4.Name = "LogP";
            listViewGroup5.Header = "Molecular Networks";
            listViewGroup5.Name = "Molecular Networks";
            listViewGroup6.Header = "Molecular Topology";
            listViewGroup6.Name = "Molecular Topology";
            this.lstFunctions.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3,
            listViewGroup4,
            listViewGroup5,
            listViewGroup6});
            this.lstFunctions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstFunctions.HideSelection = false;
            this.lstFunctions.Location = new System.Drawing.Point(0, 0);
            this.lstFunctions.MultiSelect = false;
            this.lstFunctions.Name = "lstFunctions";
            this.lstFunctions.ShowItemToolTips = true;
            this.lstFunctions.Size = new System.Drawing.Size(310, 521);
            this.lstFunctions.TabIndex = 2;
            this.lstFunctions.UseCompatibleStateImageBehavior = false;
            this.lstFunctions.View = System.Windows.Forms.View.Details;
            this.lstFunctions.DoubleClick += new System.EventHandler(this.lstFunctions_DoubleClick);
            // 
            // columnFunction
            // 
            this.columnFunction.Text = "Function Name";
            this.columnFunction.Width = 296;
            // 
            // FunctionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lstFunctions);
            this.Name = "FunctionControl";
            this.Size = new System.Drawing.Size(310, 543);
            this.Tag = "GENERAL:8";
            this.Load += new System.EventHandler(this.FunctionControl_Load);
            this.Controls.SetChildIndex(this.lstFunctions, 0);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.ListView lstFunctions;
        private System.Windows.Forms.ColumnHeader columnFunction;
    }
}
