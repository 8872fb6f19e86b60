/*
 * Lets the user pick an output file, page through it as text and tick which properties to read
 * from it. The constructor lists the name of each TProperty in the given collection, and
 * SelectedProperties later maps the ticked names back through the same collection. Choosing a file
 * records its length and loads a preview from the start. The scrollbar then turns its position
 * into a byte offset for the next preview. Ticking a UV/Visible, IR or Raman spectrum shows a
 * button that opens a simulation panel, built on first use and then reused.
 */
using System;
using System.IO;

namespace LanveTec.EvneRex.DriverShared
{

	/// <summary>
	/// Dialog for choosing an output file, previewing it and selecting the properties
	/// to be read from it.
	/// </summary>
	public class ParseOutput : System.Windows.Forms.Form
	{
		private LanveTec.EvneRex.COEA.IProperties properties;
		private System.Windows.Forms.CheckedListBox chklstProperties;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox chkAllProperties;
		private LanveTec.EvneRex.DriverShared.ScriptEditor sePreview;
		private System.Windows.Forms.Button btnSpectrumSimulation;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string fileFilters;

		private System.Windows.Forms.TextBox txtFilename;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.VScrollBar vsrcPreview;
		/// <summary>
		/// Byte length of the chosen file, zero until one is picked; it scales the scrollbar
		/// position into a file offset.
		/// </summary>
		private long fileLength = 0;
		private SpectrumSimulationPanel popupSpectrumSimulation = null;
		/// <summary>
		/// Created on first use from the ticked spectrum type unless a caller has set it
		/// beforehand, and kept afterwards even if the ticks change.
		/// </summary>
		public SpectrumSimulator spectrumSimulator;
	
		public ParseOutput(LanveTec.EvneRex.COEA.IProperties props, string filefilters) : base()
		{
			InitializeComponent();
			properties = props;
			//add all properties to the default select list
			for (int i=0; i<props.Count; i++)
			{
				TProperty tprop = props.Nth(i) as TProperty;
				if(tprop != null)
				{
					chklstProperties.Items.Add(tprop.Name);
				}
			}
			fileFilters = filefilters;
		}

		public TProperty[] SelectedProperties()
		{
			System.Collections.Generic.List<TProperty> list = new System.Collections.Generic.List<TProperty>();
			for(int i=0; i<chklstProperties.CheckedItems.Count; i++)
			{
				// This is an explicit cast, so a found item that is not a TProperty raises an
				// exception rather than being skipped.
				TProperty tp = (TProperty) properties.Which(chklstProperties.CheckedItems[i].ToString());
				list.Add(tp);
			}
			TProperty[] props = new TProperty[list.Count];
			list.CopyTo(props, 0);
			return props;
		}

		public string Filename()
		{
			return txtFilename.Text;
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParseOutput));
			this.chklstProperties = new System.Windows.Forms.CheckedListBox();
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.btnSpectrumSimulation = new System.Windows.Forms.Button();
			this.chkAllProperties = new System.Windows.Forms.CheckBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.vsrcPreview = new System.Windows.Forms.VScrollBar();
			this.sePreview = new  ScriptEditor();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// chklstProperties
			// 
			this.chklstProperties.BackColor = System.Drawing.SystemColors.Window;
			this.chklstProperties.CheckOnClick = true;
			resources.ApplyResources(this.chklstProperties, "chklstProperties");
			this.chklstProperties.MultiColumn = true;
			this.chklstProperties.Name = "chklstProperties";
			this.chklstProperties.Sorted = true;
			this.chklstProperties.SelectedIndexChanged += new System.EventHandler(this.chklstProperties_SelectedIndexChanged);
			// 
			// txtFilename
			// 
			resources.ApplyResources(this.txtFilename, "txtFilename");
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.ReadOnly = true;
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// btnSpectrumSimulation
			// 
			resources.ApplyResources(this.btnSpectrumSimulation, "btnSpectrumSimulation");
			this.btnSpectrumSimulation.Name = "btnSpectrumSimulation";
			this.btnSpectrumSimulation.Click += new System.EventHandler(this.btnSpectrumSimulation_Click);
			// 
			// chkAllProperties
			// 
			resources.ApplyResources(this.chkAllProperties, "chkAllProperties");
			this.chkAllProperties.Name = "chkAllProperties";
			this.chkAllProperties.CheckedChanged += new System.EventHandler(this.chkAllProperties_CheckedChanged);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.chkAllProperties);
			this.tabPage1.Controls.Add(this.chklstProperties);
			this.tabPage1.Controls.Add(this.btnSpectrumSimulation);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Click += new System.EventHandler(this.tabPage1_Click);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.sePreview);
			this.tabPage2.Controls.Add(this.vsrcPreview);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			// 
			// vsrcPreview
			// 
			resources.ApplyResources(this.vsrcPreview, "vsrcPreview");
			this.vsrcPreview.Maximum = 1000;
			this.vsrcPreview.Name = "vsrcPreview";
			this.vsrcPreview.ValueChanged += new System.EventHandler(this.vsrcPreview_ValueChanged);
			// 
			// sePreview
			// 
			this.sePreview.Data = "";
			resources.ApplyResources(this.sePreview, "sePreview");
			this.sePreview.Name = "sePreview";
			this.sePreview.ReadOnly = true;
			this.sePreview.StartLine = ((long)(0));
			// 
			// ParseOutput
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtFilename);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button3);			
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ParseOutput";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ParseOutput_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void chkAllProperties_CheckedChanged(object sender, System.EventArgs e)
		{
			bool val = chkAllProperties.Checked;
			for(int i=0; i<chklstProperties.Items.Count; i++)
			{
				chklstProperties.SetItemChecked(i, val);
			}
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();		
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
			fd.Filter = fileFilters;
			fd.FilterIndex = 0;
			fd.RestoreDirectory = true;
			fd.FileName = txtFilename.Text;

			if(fd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				if(File.Exists(fd.FileName))
				{
					txtFilename.Text = fd.FileName;
					// The length is stored before the first preview so later scrollbar moves map
					// onto this file.
					fileLength = new FileInfo(fd.FileName).Length;
					LoadPreview(0);
				}
			}
			fd.Dispose();
		}

		private void LoadPreview(long previewPos)
		{
			if(File.Exists(txtFilename.Text))
			{
				HalfFileStream file = HalfFileStream.OpenSharedFile(txtFilename.Text);
				// A 5 KB window is read from previewPos and decoded as ASCII.
				int BufLen = 1024 * 5;
				byte[] Preview = new byte[BufLen];
				file.Position = previewPos;
				file.Read(Preview, 0, BufLen);
				string text = System.Text.Encoding.ASCII.GetString(Preview);
				int p0 = 0;
				int p1 = text.IndexOf('\n', p0);
				// Away from the start the offset usually lands mid-line, so text up to the first
				// newline is dropped and the preview begins on a whole line. If the window has no
				// newline, p0 stays 0 and the whole window is shown.
				if (previewPos != 0)
				{
					p0 = p1 + 1;
					p1 = text.IndexOf('\n', p0);
				}
				sePreview.Text = "";
				int count = 0;
				string tmpText = "";
				while(p1 >= 0)
				{
					count++;
					p1++;
					tmpText += text.Substring(p0, p1-p0);
					p0 = p1;
					// At most 19 full lines are kept.
					if((count) >= 19)
						break;
					p1 = text.IndexOf('\n', p0);
				}
				// If fewer than 19 lines were found, the unfinished tail after the last newline is
				// added too; otherwise " ..." marks that more text follows.
				if( ((count) < 19) || (p1 < 0))
				{
					tmpText += text.Substring(p0);
					p0 = text.Length;
				}
				else
					tmpText += " ...";

				previewPos += p0;
				sePreview.Text = tmpText;

				file.Close();
			}
		}

        private void vsrcPreview_ValueChanged(object sender, System.EventArgs e)
		{
			// Long arithmetic maps the 0 to 1000 scrollbar onto a byte offset; for example, a
			// 20000-byte file at value 500 previews from byte 10000.
			LoadPreview( fileLength * vsrcPreview.Value / vsrcPreview.Maximum );
		}

		private void ParseOutput_Load(object sender, System.EventArgs e)
		{
			CenterToParent();
		}

		private void tabPage1_Click(object sender, System.EventArgs e)
		{
		
		}
		
		private void chklstProperties_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnSpectrumSimulation.Visible = false;
			int whatSpectrum = (int) WhatSpectrum();
			if(whatSpectrum != (int) SpectrumSimulationSpType.kNone)
			{
				btnSpectrumSimulation.Visible = true;
			}
		}

		private void btnSpectrumSimulation_Click(object sender, System.EventArgs e)
		{
			ShowSpectrumSimulation(!(popupSpectrumSimulation != null && popupSpectrumSimulation.Visible));
		}

		private void ShowSpectrumSimulation(bool show)
		{
			if(spectrumSimulator == null)
			{
				spectrumSimulator = new SpectrumSimulator(WhatSpectrum());
			}
			if(popupSpectrumSimulation == null)
			{
				popupSpectrumSimulation = new SpectrumSimulationPanel(spectrumSimulator);
			}
			// Opened modally on each click, showing the same panel and simulator instances every
			// time.
			popupSpectrumSimulation.ShowDialog();
		}

		private SpectrumSimulationSpType WhatSpectrum()
		{
			// The first ticked spectrum name in list order wins; the list is sorted, so with IR
			// and Raman both ticked this returns kIR.
			for(int i=0; i<chklstProperties.CheckedItems.Count; i++)
			{
				switch(chklstProperties.CheckedItems[i].ToString())
				{
					case "UV/Visible Spectrum":
						return SpectrumSimulationSpType.kUV;
                        
					case "Raman Spectrum":
						return SpectrumSimulationSpType.kIRRaman;

					case "IR Spectrum":
						return SpectrumSimulationSpType.kIR;
				}
			}
			return SpectrumSimulationSpType.kNone;
		}
	}
}
