/*
 * Provides a script text editor with a line-number gutter: txtEditor holds the text, and txtHeader
 * is a disabled, right-to-left box placed to its left. Size and layout events stretch the panel
 * and editor to fill the control. Scrolling, content resizing and header resizing all rebuild the
 * gutter numbers from the editor's first visible line plus StartLine. The inner editor's
 * TextChanged and KeyDown are re-raised as DataChanged and KeyDown, and Ctrl+V is handled here.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanveTec.EvneRex.DriverShared
{
	public class ScriptEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RichTextBox txtEditor;
		private System.Windows.Forms.RichTextBox txtHeader;
		private System.ComponentModel.Container components = null;

		public ScriptEditor()
		{
			// This call is required by the Windows.Forms Designer.
			this.InitializeComponent();
		}

		public string Data
		{
			get{return txtEditor.Text;}
			set{this.txtEditor.Text = value;}
		}

        public override string Text
		{
			get{return this.Data;}
			set{this.Data = value;}
		}

		public bool ReadOnly
		{
			get {return this.txtEditor.ReadOnly;}
			set 
			{
				this.txtEditor.ReadOnly = value;
                // A read-only editor gives the panel the editor's background; otherwise the panel
                // takes the control's own background.
                panel1.BackColor = value ? this.txtEditor.BackColor : this.BackColor;
			}
		}

		private long startLine = 0;
		/// <summary>
		/// Offset added to every gutter number; changing it does not redraw the gutter until the
		/// next scroll or resize.
		/// </summary>
		public long StartLine
		{
			get {return startLine;}
			set {startLine = value;}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtEditor = new System.Windows.Forms.RichTextBox();
            this.txtHeader = new System.Windows.Forms.RichTextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.txtEditor);
            this.panel1.Controls.Add(this.txtHeader);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(136, 120);
            this.panel1.TabIndex = 1;
            // 
            // txtEditor
            // 
            this.txtEditor.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtEditor.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtEditor.Location = new System.Drawing.Point(40, 0);
            this.txtEditor.Name = "txtEditor";
            this.txtEditor.Size = new System.Drawing.Size(64, 80);
            this.txtEditor.TabIndex = 2;
            this.txtEditor.Text = "";
            this.txtEditor.WordWrap = false;
            this.txtEditor.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.txtEditor_ContentsResized);
            this.txtEditor.TextChanged += new System.EventHandler(this.txtEditor_TextChanged);
            this.txtEditor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtEditor_KeyDown);
            this.txtEditor.VScroll += new System.EventHandler(this.txtEditor_VScroll);
            // 
            // txtHeader
            // 
            this.txtHeader.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtHeader.Enabled = false;
            this.txtHeader.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHeader.Location = new System.Drawing.Point(0, 0);
            this.txtHeader.Name = "txtHeader";
            this.txtHeader.ReadOnly = true;
            this.txtHeader.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txtHeader.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.txtHeader.Size = new System.Drawing.Size(32, 80);
            this.txtHeader.TabIndex = 2;
            this.txtHeader.Text = "";
            this.txtHeader.WordWrap = false;
            this.txtHeader.SizeChanged += new System.EventHandler(this.txtHeader_SizeChanged);
            // 
            // ScriptEditor
            // 
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Name = "ScriptEditor";
            this.Size = new System.Drawing.Size(160, 136);
            this.Load += new System.EventHandler(this.ScriptEditor_Load);
            this.SizeChanged += new System.EventHandler(this.ScriptEditor_SizeChanged);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.ScriptEditor_Layout);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private void ScriptEditor_Load(object sender, System.EventArgs e)
		{
		}

		private void ScriptEditor_SizeChanged(object sender, System.EventArgs e)
		{
            this.UpdateLayout();
		}

        public void UpdateLayout()
        {
            this.panel1.Width = this.Width;
            this.panel1.Height = this.Height;
            // Both boxes get the panel's client height so gutter rows stay level with editor
            // lines.
            this.txtEditor.Height = txtHeader.Height = this.panel1.ClientSize.Height;
            // The editor starts 40 pixels in, so a client width of 134 gives 94; narrower panels
            // clamp the width to 0 instead of going negative.
            int width = this.panel1.ClientSize.Width - this.txtEditor.Left;
            this.txtEditor.Width = width >= 0 ? width : 0;
        }

		private void txtHeader_SizeChanged(object sender, System.EventArgs e)
		{
			txtHeader.Text = "";

			// Adds one and then the offset, so a first visible line of 0 with StartLine 10 starts
			// the gutter at 11.
			long firstLine = WinAPIs.GetFirstVisibleLine( txtEditor ) + 1 + startLine;
			// Assumes 14 pixels per row: a height of 80 gives 80/14 = 5, plus 1, so 6 numbers.
			long count = txtHeader.Height / 14 + 1;
			
			for (int i = 0; i < count; i++)
			{
				txtHeader.Text += (firstLine + i).ToString() + "\r\n";
			}
		}

		public event EventHandler DataChanged;

        private void txtEditor_TextChanged(object sender, System.EventArgs e)
		{
			if (this.DataChanged != null)
			{
				this.DataChanged(sender, e);
			}
		}

		/// <summary>
		/// Hides the inherited KeyDown so subscribers receive the inner editor's keys with the
		/// editor as sender.
		/// </summary>
		public new event EventHandler KeyDown;

        private void txtEditor_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (this.KeyDown != null)
				this.KeyDown(sender, e);
		}

		private void txtEditor_VScroll(object sender, System.EventArgs e)
		{
			// Scrolling shifts the first visible line, so the numbers are rebuilt.
			this.txtHeader_SizeChanged(null, EventArgs.Empty);
		}

		private void txtEditor_ContentsResized(object sender, System.Windows.Forms.ContentsResizedEventArgs e)
		{
			this.txtHeader_SizeChanged(null, EventArgs.Empty);
		}

		private void ScriptEditor_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			this.UpdateLayout();
		}

		protected override bool ProcessCmdKey(ref Message m, Keys keyData)
		{
			// Repair ctr + V
			if ((keyData & Keys.KeyCode) == Keys.V && 
				(keyData & Keys.Modifiers & Keys.Control) != 0 )
			{
				// Clipboard text is inserted as plain text only; returning true consumes Ctrl+V
				// even when the editor is read-only and nothing is pasted.
				string data = Clipboard.GetText();
				if (data != null && !this.txtEditor.ReadOnly)
					this.txtEditor.SelectedText = data;

				return true;
			}

			return base.ProcessCmdKey (ref m, keyData);
		}
	}
}
