namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
	partial class frmPlates
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tpConfigure = new System.Windows.Forms.TabPage();
			this.lblLine1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblCompoundText = new System.Windows.Forms.Label();
			this.lblEmptyText = new System.Windows.Forms.Label();
			this.lblEmpty = new System.Windows.Forms.Label();
			this.lblOrangeText = new System.Windows.Forms.Label();
			this.lblOrange = new System.Windows.Forms.Label();
			this.lblCompound = new System.Windows.Forms.Label();
			this.platesConfigure = new PlatesControl();
			this.nudColumns = new System.Windows.Forms.NumericUpDown();
			this.nudRows = new System.Windows.Forms.NumericUpDown();
			this.lblColumn = new System.Windows.Forms.Label();
			this.lblRows = new System.Windows.Forms.Label();
			this.lblConfigure = new System.Windows.Forms.Label();
			this.cboConfigType = new System.Windows.Forms.ComboBox();
			this.tpBrowse = new System.Windows.Forms.TabPage();
			this.platesBrowse = new PlatesControl();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lblCompoundText2 = new System.Windows.Forms.Label();
			this.lblEmptyText2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblOrangeText2 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lblPlateTotal = new System.Windows.Forms.Label();
			this.nudPlateNumber = new System.Windows.Forms.NumericUpDown();
			this.lblPlate = new System.Windows.Forms.Label();
			this.tabControl.SuspendLayout();
			this.tpConfigure.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudColumns)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudRows)).BeginInit();
			this.tpBrowse.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudPlateNumber)).BeginInit();
			this.SuspendLayout();
			// 
			// BaseOKButton
			// 
			this.BaseOKButton.Location = new System.Drawing.Point(369, 404);
			this.BaseOKButton.TabIndex = 1;
			// 
			// BaseCancelButton
			// 
			this.BaseCancelButton.Location = new System.Drawing.Point(475, 404);
			this.BaseCancelButton.TabIndex = 2;
			// 
			// BaseHelp
			// 
			this.BaseHelp.Location = new System.Drawing.Point(11, 404);
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tpConfigure);
			this.tabControl.Controls.Add(this.tpBrowse);
			this.tabControl.Location = new System.Drawing.Point(11, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(564, 384);
			this.tabControl.TabIndex = 0;
			// 
			// tpConfigure
			// 
			this.tpConfigure.Controls.Add(this.lblLine1);
			this.tpConfigure.Controls.Add(this.panel1);
			this.tpConfigure.Controls.Add(this.platesConfigure);
			this.tpConfigure.Controls.Add(this.nudColumns);
			this.tpConfigure.Controls.Add(this.nudRows);
			this.tpConfigure.Controls.Add(this.lblColumn);
			this.tpConfigure.Controls.Add(this.lblRows);
			this.tpConfigure.Controls.Add(this.lblConfigure);
			this.tpConfigure.Controls.Add(this.cboConfigType);
			this.tpConfigure.Location = new System.Drawing.Point(4, 22);
			this.tpConfigure.Name = "tpConfigure";
			this.tpConfigure.Padding = new System.Windows.Forms.Padding(3);
			this.tpConfigure.Size = new System.Drawing.Size(556, 358);
			this.tpConfigure.TabIndex = 1;
			this.tpConfigure.Text = "Configure";
			this.tpConfigure.UseVisualStyleBackColor = true;
			// 
			// lblLine1
			// 
			this.lblLine1.BackColor = System.Drawing.Color.Gray;
			this.lblLine1.Location = new System.Drawing.Point(6, 33);
			this.lblLine1.Name = "lblLine1";
			this.lblLine1.Size = new System.Drawing.Size(544, 3);
			this.lblLine1.TabIndex = 6;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lblCompoundText);
			this.panel1.Controls.Add(this.lblEmptyText);
			this.panel1.Controls.Add(this.lblEmpty);
			this.panel1.Controls.Add(this.lblOrangeText);
			this.panel1.Controls.Add(this.lblOrange);
			this.panel1.Controls.Add(this.lblCompound);
			this.panel1.Location = new System.Drawing.Point(6, 39);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(544, 20);
			this.panel1.TabIndex = 7;
			// 
			// lblCompoundText
			// 
			this.lblCompoundText.AutoSize = true;
			this.lblCompoundText.Location = new System.Drawing.Point(206, 3);
			this.lblCompoundText.Name = "lblCompoundText";
			this.lblCompoundText.Size = new System.Drawing.Size(82, 13);
			this.lblCompoundText.TabIndex = 5;
			this.lblCompoundText.Text = "Compound Well";
			// 
			// lblEmptyText
			// 
			this.lblEmptyText.AutoSize = true;
			this.lblEmptyText.Location = new System.Drawing.Point(112, 3);
			this.lblEmptyText.Name = "lblEmptyText";
			this.lblEmptyText.Size = new System.Drawing.Size(60, 13);
			this.lblEmptyText.TabIndex = 3;
			this.lblEmptyText.Text = "Empty Well";
			// 
			// lblEmpty
			// 
			this.lblEmpty.BackColor = System.Drawing.Color.White;
			this.lblEmpty.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblEmpty.Location = new System.Drawing.Point(96, 5);
			this.lblEmpty.Name = "lblEmpty";
			this.lblEmpty.Size = new System.Drawing.Size(10, 10);
			this.lblEmpty.TabIndex = 2;
			// 
			// lblOrangeText
			// 
			this.lblOrangeText.AutoSize = true;
			this.lblOrangeText.Location = new System.Drawing.Point(21, 3);
			this.lblOrangeText.Name = "lblOrangeText";
			this.lblOrangeText.Size = new System.Drawing.Size(64, 13);
			this.lblOrangeText.TabIndex = 1;
			this.lblOrangeText.Text = "Control Well";
			// 
			// lblOrange
			// 
			this.lblOrange.BackColor = System.Drawing.Color.Orange;
			this.lblOrange.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblOrange.Location = new System.Drawing.Point(5, 5);
			this.lblOrange.Name = "lblOrange";
			this.lblOrange.Size = new System.Drawing.Size(10, 10);
			this.lblOrange.TabIndex = 0;
			// 
			// lblCompound
			// 
			this.lblCompound.BackColor = System.Drawing.Color.Green;
			this.lblCompound.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblCompound.Location = new System.Drawing.Point(190, 5);
			this.lblCompound.Name = "lblCompound";
			this.lblCompound.Size = new System.Drawing.Size(10, 10);
			this.lblCompound.TabIndex = 4;
			// 
			// platesConfigure
			// 
			this.platesConfigure.AutoScroll = true;
			this.platesConfigure.AutoScrollMinSize = new System.Drawing.Size(37, 37);
			this.platesConfigure.BackColor = System.Drawing.Color.White;
			this.platesConfigure.Columns = 1;
			this.platesConfigure.ConfigureMode = false;
			this.platesConfigure.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.platesConfigure.Location = new System.Drawing.Point(6, 67);
			this.platesConfigure.Name = "platesConfigure";
			this.platesConfigure.Rows = 1;
			this.platesConfigure.Size = new System.Drawing.Size(544, 285);
			this.platesConfigure.TabIndex = 8;
			this.platesConfigure.Text = "platesControl1";
			// 
			// nudColumns
			// 
			this.nudColumns.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.nudColumns.Location = new System.Drawing.Point(414, 6);
			this.nudColumns.Maximum = new decimal(new int[] {
			50,
			0,
			0,
			0});
			this.nudColumns.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.nudColumns.Name = "nudColumns";
			this.nudColumns.Size = new System.Drawing.Size(48, 23);
			this.nudColumns.TabIndex = 5;
			this.nudColumns.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.nudColumns.ValueChanged += new System.EventHandler(this.nudRows_ValueChanged);
			// 
			// nudRows
			// 
			this.nudRows.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.nudRows.Location = new System.Drawing.Point(308, 6);
			this.nudRows.Maximum = new decimal(new int[] {
			50,
			0,
			0,
			0});
			this.nudRows.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.nudRows.Name = "nudRows";
			this.nudRows.Size = new System.Drawing.Size(48, 23);
			this.nudRows.TabIndex = 3;
			this.nudRows.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.nudRows.ValueChanged += new System.EventHandler(this.nudRows_ValueChanged);
			this.nudRows.Leave += new System.EventHandler(this.nudRows_Leave);
			this.nudRows.KeyUp += new System.Windows.Forms.KeyEventHandler(this.nudRows_KeyUp);
			// 
			// lblColumn
			// 
			this.lblColumn.AutoSize = true;
			this.lblColumn.Location = new System.Drawing.Point(362, 11);
			this.lblColumn.Name = "lblColumn";
			this.lblColumn.Size = new System.Drawing.Size(45, 13);
			this.lblColumn.TabIndex = 4;
			this.lblColumn.Text = "Column:";
			// 
			// lblRows
			// 
			this.lblRows.AutoSize = true;
			this.lblRows.Location = new System.Drawing.Point(265, 11);
			this.lblRows.Name = "lblRows";
			this.lblRows.Size = new System.Drawing.Size(37, 13);
			this.lblRows.TabIndex = 2;
			this.lblRows.Text = "Rows:";
			// 
			// lblConfigure
			// 
			this.lblConfigure.AutoSize = true;
			this.lblConfigure.Location = new System.Drawing.Point(9, 11);
			this.lblConfigure.Name = "lblConfigure";
			this.lblConfigure.Size = new System.Drawing.Size(86, 13);
			this.lblConfigure.TabIndex = 0;
			this.lblConfigure.Text = "&Configuration Of:";
			// 
			// cboConfigType
			// 
			this.cboConfigType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboConfigType.FormattingEnabled = true;
			this.cboConfigType.Location = new System.Drawing.Point(106, 7);
			this.cboConfigType.Name = "cboConfigType";
			this.cboConfigType.Size = new System.Drawing.Size(145, 21);
			this.cboConfigType.TabIndex = 1;
			this.cboConfigType.SelectedIndexChanged += new System.EventHandler(this.cboConfigType_SelectedIndexChanged);
			// 
			// tpBrowse
			// 
			this.tpBrowse.Controls.Add(this.platesBrowse);
			this.tpBrowse.Controls.Add(this.panel2);
			this.tpBrowse.Controls.Add(this.label7);
			this.tpBrowse.Controls.Add(this.lblPlateTotal);
			this.tpBrowse.Controls.Add(this.nudPlateNumber);
			this.tpBrowse.Controls.Add(this.lblPlate);
			this.tpBrowse.Location = new System.Drawing.Point(4, 22);
			this.tpBrowse.Name = "tpBrowse";
			this.tpBrowse.Padding = new System.Windows.Forms.Padding(3);
			this.tpBrowse.Size = new System.Drawing.Size(556, 358);
			this.tpBrowse.TabIndex = 0;
			this.tpBrowse.Text = "Browse";
			this.tpBrowse.UseVisualStyleBackColor = true;
			// 
			// platesBrowse
			// 
			this.platesBrowse.AutoScroll = true;
			this.platesBrowse.AutoScrollMinSize = new System.Drawing.Size(37, 37);
			this.platesBrowse.BackColor = System.Drawing.Color.White;
			this.platesBrowse.Columns = 1;
			this.platesBrowse.ConfigureMode = false;
			this.platesBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.platesBrowse.Location = new System.Drawing.Point(6, 70);
			this.platesBrowse.Name = "platesBrowse";
			this.platesBrowse.Rows = 1;
			this.platesBrowse.Size = new System.Drawing.Size(544, 282);
			this.platesBrowse.TabIndex = 30;
			this.platesBrowse.ButtonClicked += new PlatesControl.PlateButtonClickHandler(this.platesBrowse_ButtonClicked);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lblCompoundText2);
			this.panel2.Controls.Add(this.lblEmptyText2);
			this.panel2.Controls.Add(this.label4);
			this.panel2.Controls.Add(this.lblOrangeText2);
			this.panel2.Controls.Add(this.label6);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Location = new System.Drawing.Point(6, 44);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(544, 20);
			this.panel2.TabIndex = 28;
			// 
			// lblCompoundText2
			// 
			this.lblCompoundText2.AutoSize = true;
			this.lblCompoundText2.Location = new System.Drawing.Point(206, 3);
			this.lblCompoundText2.Name = "lblCompoundText2";
			this.lblCompoundText2.Size = new System.Drawing.Size(82, 13);
			this.lblCompoundText2.TabIndex = 5;
			this.lblCompoundText2.Text = "Compound Well";
			// 
			// lblEmptyText2
			// 
			this.lblEmptyText2.AutoSize = true;
			this.lblEmptyText2.Location = new System.Drawing.Point(112, 3);
			this.lblEmptyText2.Name = "lblEmptyText2";
			this.lblEmptyText2.Size = new System.Drawing.Size(60, 13);
			this.lblEmptyText2.TabIndex = 3;
			this.lblEmptyText2.Text = "Empty Well";
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.White;
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label4.Location = new System.Drawing.Point(96, 5);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(10, 10);
			this.label4.TabIndex = 2;
			// 
			// lblOrangeText2
			// 
			this.lblOrangeText2.AutoSize = true;
			this.lblOrangeText2.Location = new System.Drawing.Point(21, 3);
			this.lblOrangeText2.Name = "lblOrangeText2";
			this.lblOrangeText2.Size = new System.Drawing.Size(64, 13);
			this.lblOrangeText2.TabIndex = 1;
			this.lblOrangeText2.Text = "Control Well";
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.Color.Orange;
			this.label6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label6.Location = new System.Drawing.Point(5, 5);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(10, 10);
			this.label6.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Green;
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label2.Location = new System.Drawing.Point(190, 5);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(10, 10);
			this.label2.TabIndex = 4;
			// 
			// label7
			// 
			this.label7.BackColor = System.Drawing.Color.Gray;
			this.label7.Location = new System.Drawing.Point(6, 36);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(544, 3);
			this.label7.TabIndex = 29;
			// 
			// lblPlateTotal
			// 
			this.lblPlateTotal.AutoSize = true;
			this.lblPlateTotal.Location = new System.Drawing.Point(101, 14);
			this.lblPlateTotal.Name = "lblPlateTotal";
			this.lblPlateTotal.Size = new System.Drawing.Size(87, 13);
			this.lblPlateTotal.TabIndex = 27;
			this.lblPlateTotal.Text = "of total {0} plates";
			this.lblPlateTotal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nudPlateNumber
			// 
			this.nudPlateNumber.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.nudPlateNumber.Location = new System.Drawing.Point(46, 9);
			this.nudPlateNumber.Name = "nudPlateNumber";
			this.nudPlateNumber.Size = new System.Drawing.Size(50, 23);
			this.nudPlateNumber.TabIndex = 26;
			this.nudPlateNumber.ValueChanged += new System.EventHandler(this.nudPlateNumber_ValueChanged);
			// 
			// lblPlate
			// 
			this.lblPlate.AutoSize = true;
			this.lblPlate.Location = new System.Drawing.Point(9, 14);
			this.lblPlate.Name = "lblPlate";
			this.lblPlate.Size = new System.Drawing.Size(34, 13);
			this.lblPlate.TabIndex = 25;
			this.lblPlate.Text = "Plate:";
			this.lblPlate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// frmPlates
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.BaseCancelButton;
			this.ClientSize = new System.Drawing.Size(587, 439);
			this.Controls.Add(this.tabControl);
			this.Name = "frmPlates";
			this.Text = "{0} Plates";
			this.Load += new System.EventHandler(this.frmPlates_Load);
			this.Controls.SetChildIndex(this.BaseOKButton, 0);
			this.Controls.SetChildIndex(this.BaseCancelButton, 0);
			this.Controls.SetChildIndex(this.BaseHelp, 0);
			this.Controls.SetChildIndex(this.tabControl, 0);
			this.tabControl.ResumeLayout(false);
			this.tpConfigure.ResumeLayout(false);
			this.tpConfigure.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudColumns)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudRows)).EndInit();
			this.tpBrowse.ResumeLayout(false);
			this.tpBrowse.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudPlateNumber)).EndInit();
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tpBrowse;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label lblCompoundText2;
		private System.Windows.Forms.Label lblEmptyText2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblOrangeText2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label lblPlateTotal;
		private System.Windows.Forms.NumericUpDown nudPlateNumber;
		private System.Windows.Forms.Label lblPlate;
		private System.Windows.Forms.TabPage tpConfigure;
		private PlatesControl platesBrowse;
		private System.Windows.Forms.Label lblLine1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblCompoundText;
		private System.Windows.Forms.Label lblEmptyText;
		private System.Windows.Forms.Label lblEmpty;
		private System.Windows.Forms.Label lblOrangeText;
		private System.Windows.Forms.Label lblOrange;
		private System.Windows.Forms.Label lblCompound;
		private PlatesControl platesConfigure;
		private System.Windows.Forms.NumericUpDown nudColumns;
		private System.Windows.Forms.NumericUpDown nudRows;
		private System.Windows.Forms.Label lblColumn;
		private System.Windows.Forms.Label lblRows;
		private System.Windows.Forms.Label lblConfigure;
		private System.Windows.Forms.ComboBox cboConfigType;
	}
}
