using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Borderless window that shows a PopupPanel below the control it is aligned to.
	/// </summary>
	public class PopupContainer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button butClose;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		protected PopupPanel popupPanel;
		protected Control alignTo;

		public PopupContainer(PopupPanel _content, Control alignto) : base()
		{
			popupPanel = _content;
			alignTo = alignto;
			// Added before InitializeComponent, so butClose comes after it in the controls
			// collection.
			Controls.Add(popupPanel);
			popupPanel.Parent = this;
			
			InitializeComponent();

			popupPanel.Left = 0;
			popupPanel.Top = 0;
			Width = popupPanel.Width;
			Height = popupPanel.Height;

			// Places the button at the top right, with a right margin twice its top offset. For
			// example, 292 - 32 - 8*2 = 244.
			butClose.Left = Width - butClose.Width - butClose.Top * 2 ;
			
			// Shows at zero size and hides at once, so the window is created without being seen.
			Width = 0;//The popup window should be invisible now.
			Height = 0;
			base.Show();
			Hide(); 
			Width = popupPanel.Width;
			Height = popupPanel.Height;

			// Puts the panel behind butClose so the button stays visible.
			popupPanel.SendToBack(); 
		}

		public System.Windows.Forms.UserControl ContentPanel
		{
			get
			{
				return popupPanel;
			}
		}

		public void ShowPopup(bool show)
		{
			if(show && !Visible)
			{
				//When activiting the popup panel, check where can it locate at.
				Point p = alignTo.Parent.PointToScreen(new Point(alignTo.Left, alignTo.Top));
                                                     
				Left = p.X;
				Top = p.Y + alignTo.Height + 2;

				base.Show();
				popupPanel.OnShow();
			}
			else if(!show && Visible)
			{
				// Goes through the same path as the ok button, so OnHide always follows Hide.
				butClose_Click(null, EventArgs.Empty);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.butClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// butClose
			// 
			this.butClose.Location = new System.Drawing.Point(8, 8);
			this.butClose.Name = "butClose";
			this.butClose.Size = new System.Drawing.Size(32, 16);
			this.butClose.TabIndex = 0;
			this.butClose.Text = "ok";
			this.butClose.Click += new System.EventHandler(this.butClose_Click);
			// 
			// PopupContainer
			// 
            
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.butClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopupContainer";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Deactivate += new System.EventHandler(this.PopupContainer_Deactivate);
			this.ResumeLayout(false);

		}
		#endregion

		private void PopupContainer_Deactivate(object sender, System.EventArgs e)
		{
			if(alignTo != null)
			{
				alignTo.Focus(); //Commit the change which user has made to the panel
			}

			// Losing activation hides the popup just as the ok button does.
			butClose_Click(null, EventArgs.Empty);
		}

		private void butClose_Click(object sender, System.EventArgs e)
		{
			Hide();
			popupPanel.OnHide();
		}
	}
}
