/*
 * A user control that pairs a RichTextBox editor with a narrow, disabled RichTextBox showing line
 * numbers, both inside a bordered panel. Resize and layout events call UpdateLayout to stretch the
 * panel and the editor. Scrolling, content resizing and header resizing rebuild the number column
 * from the editor's first visible line plus StartLine. Text and key events from the editor are
 * raised again as DataChanged and KeyDownHandler, and Ctrl+V is intercepted to paste clipboard
 * text as plain text.
 */
namespace LanveTec
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class ScriptEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RichTextBox txtEditor;
		private System.Windows.Forms.RichTextBox txtHeader;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ScriptEditor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// get/set the script text
		/// </summary>
		public string Data
		{
			get
			{
				return this.txtEditor.Text;
			}
			set
			{
				this.txtEditor.Text = value;
			}
		}

		/// <summary>
		/// get/set the script text
		/// </summary>
		public override string Text
		{
			get
			{
				return this.Data;
			}
			set
			{
				this.Data = value;
			}
		}

		/// <summary>
		/// get/set the read-only status of the script
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return this.txtEditor.ReadOnly;
			}
			set
			{
				this.txtEditor.ReadOnly = value;
				// A read-only editor gives the panel the editor's background so the frame looks
				// uniform; otherwise the panel uses the control's own color.
				this.panel1.BackColor = value ? this.txtEditor.BackColor : this.BackColor;
			}
		}

		/// <summary>
		/// Offset added to every displayed line number; a change shows only on the next scroll,
		/// content resize or header resize.
		/// </summary>
		private long startLine = 0;
		/// <summary>
		/// The starting line number of the script, used to set initial values of the line number column
		/// </summary>
		public long StartLine
		{
			get
			{
				return this.startLine;
			}
			set
			{
				startLine = value;
			}
		}

		/// <summary>
		/// Raised with the inner RichTextBox as sender whenever its text changes.
		/// </summary>
		public event EventHandler DataChanged;

		public event EventHandler KeyDownHandler;

		/// <summary> 
		/// Clean up any resources being used.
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

		#region Designer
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
			this.txtEditor.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			this.txtHeader.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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

		/// <summary>
		/// Recalculates the positions and sizes of controls of the UserControl
		/// </summary>
		public void UpdateLayout()
		{
			this.panel1.Width = this.Width;
			this.panel1.Height = this.Height;
			// Both boxes share the panel's inner height, so the number column lines up with the
			// editor rows.
			this.txtEditor.Height = this.txtHeader.Height = this.panel1.ClientSize.Height;
			int w = this.panel1.ClientSize.Width - this.txtEditor.Left;
			// The editor starts 40 pixels in, after the number column; a client width of 30 would
			// give -10, so the width is clamped to 0.
			this.txtEditor.Width = w >= 0 ? w : 0;
		}

		private void txtHeader_SizeChanged(object sender, System.EventArgs e)
		{
            // Rebuilds the number column from scratch: with a Height of 80, count is 80/14 + 1 =
            // 6, and with a first visible line index of 0 and StartLine 10 the column shows 11 to
            // 16.
            this.txtHeader.Text = "";
			long first = WinAPIs.GetFirstVisibleLine(this.txtEditor) + 1 + this.startLine;
			long count = this.txtHeader.Height / 14 + 1;
			for(int i = 0; i < count; i++)
				this.txtHeader.Text += (first + i) + "\r\n";
		}

		private void txtEditor_TextChanged(object sender, System.EventArgs e)
		{
			if(this.DataChanged != null)
				this.DataChanged(sender, e);
		}

		private void txtEditor_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(this.KeyDownHandler != null)
				this.KeyDownHandler(sender, e);
		}

		private void txtEditor_VScroll(object sender, System.EventArgs e)
		{
			// Scrolling changes the first visible line, so the numbers are regenerated to stay
			// aligned with the text.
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

        //Used to capture Ctrl + V key to paste clipboard text as plain text
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            // The key part must be V with Control held; the keystroke is reported as handled even
            // when the editor is read-only, so the RichTextBox's own paste, which could bring
            // formatting, never runs.
            if ((keyData & (Keys.F16 | Keys.F17)) == Keys.V && ((keyData & Keys.Control) != 0))
            {
                string clipText = Clipboard.GetText();
                if (clipText != null && !txtEditor.ReadOnly)
                {
                    txtEditor.SelectedText = clipText;
                }
                return true;
            }
            return base.ProcessCmdKey(ref m, keyData);
        }
	}
}
