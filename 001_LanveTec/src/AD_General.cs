/*
 * Shows a settings window where the user picks the AutoDock executables folder and the
 * AutoDockTools scripts folder. It checks that the expected files exist there and stores each
 * accepted folder in the registry through the inherited checkRegistry and writeToRegistry helpers.
 * The constructor reads both stored folders back and reports in two labels what is present or
 * missing. The two path buttons re-check and re-save a folder on demand. Two link labels open
 * their download addresses with the shell.
 */
namespace LanveTec
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class AD_General : AutoDock
    {
        private System.ComponentModel.IContainer components;
        private LinkLabel linkLabel_downloadAutoDock;
        private LinkLabel linkLabel_downloadADT;
        private Label labelAutodockExe;
        private Button button1;
        private Button button_AutodockTools;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Label label_AutodockToolsDir;
        /// <summary>
        /// Starts at the user's Documents folder, then holds the last folder chosen in the AutoDock
        /// dialog, even when that folder lacked the executables.
        /// </summary>
        public String autoDockDir;
        /// <summary>
        /// Set only from the AutoDockTools dialog; the constructor reads the stored tools folder
        /// into a local variable, so this field stays unset until the user picks a folder.
        /// </summary>
        public String autoDockToolsDir;
        /// <summary>
        /// autoDockExe and autoGridExe are built only in button1_Click, by appending the executable
        /// names to the chosen folder.
        /// </summary>
        public String autoDockExe;
        public String autoGridExe;

        /**
         * Clean up any resources being used.
         */
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /**
         * Required method for Designer support - do not modify
         * the contents of this method with the code editor.
         */
        private void InitializeComponent()
        {
            this.linkLabel_downloadAutoDock = new System.Windows.Forms.LinkLabel();
            this.linkLabel_downloadADT = new System.Windows.Forms.LinkLabel();
            this.labelAutodockExe = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button_AutodockTools = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label_AutodockToolsDir = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // linkLabel_downloadAutoDock
            // 
            this.linkLabel_downloadAutoDock.AutoSize = true;
            this.linkLabel_downloadAutoDock.Location = new System.Drawing.Point(398, 16);
            this.linkLabel_downloadAutoDock.Name = "linkLabel_downloadAutoDock";
            this.linkLabel_downloadAutoDock.Size = new System.Drawing.Size(133, 13);
            this.linkLabel_downloadAutoDock.TabIndex = 0;
            this.linkLabel_downloadAutoDock.TabStop = true;
            this.linkLabel_downloadAutoDock.Text = "Download AutoDock 4.2.3";
            this.linkLabel_downloadAutoDock.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_downloadAutoDock_LinkClicked);
            // 
            // linkLabel_downloadADT
            // 
            this.linkLabel_downloadADT.AutoSize = true;
            this.linkLabel_downloadADT.Location = new System.Drawing.Point(372, 16);
            this.linkLabel_downloadADT.Name = "linkLabel_downloadADT";
            this.linkLabel_downloadADT.Size = new System.Drawing.Size(159, 13);
            this.linkLabel_downloadADT.TabIndex = 1;
            this.linkLabel_downloadADT.TabStop = true;
            this.linkLabel_downloadADT.Text = "Download AutoDockTools 1.5.4";
            this.linkLabel_downloadADT.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_downloadADT_LinkClicked);
            // 
            // labelAutodockExe
            // 
            this.labelAutodockExe.MaximumSize = new System.Drawing.Size(530, 0);
            this.labelAutodockExe.AutoSize = true;
            this.labelAutodockExe.Location = new System.Drawing.Point(9, 56);
            this.labelAutodockExe.Name = "labelAutodockExe";
            this.labelAutodockExe.Size = new System.Drawing.Size(71, 13);
            this.labelAutodockExe.TabIndex = 2;
            this.labelAutodockExe.Text = "Not Specified";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(6, 19);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(176, 34);
            this.button1.TabIndex = 4;
            this.button1.Text = "Set AutoDock Path";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button_AutodockTools
            // 
            this.button_AutodockTools.Location = new System.Drawing.Point(12, 19);
            this.button_AutodockTools.Name = "button_AutodockTools";
            this.button_AutodockTools.Size = new System.Drawing.Size(170, 32);
            this.button_AutodockTools.TabIndex = 5;
            this.button_AutodockTools.Text = "Set AutoDockTools Path";
            this.button_AutodockTools.UseVisualStyleBackColor = true;
            this.button_AutodockTools.Click += new System.EventHandler(this.button_AutodockTools_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.labelAutodockExe);
            this.groupBox1.Controls.Add(this.linkLabel_downloadAutoDock);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(537, 118);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "AutoDock";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label_AutodockToolsDir);
            this.groupBox2.Controls.Add(this.linkLabel_downloadADT);
            this.groupBox2.Controls.Add(this.button_AutodockTools);
            this.groupBox2.Location = new System.Drawing.Point(12, 155);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(537, 118);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "AutoDockTools";
            // 
            // label_AutodockToolsDir
            // 
            this.label_AutodockToolsDir.MaximumSize = new System.Drawing.Size(530, 0);
            this.label_AutodockToolsDir.AutoSize = true;
            this.label_AutodockToolsDir.Location = new System.Drawing.Point(9, 54);
            this.label_AutodockToolsDir.Name = "label_AutodockToolsDir";
            this.label_AutodockToolsDir.Size = new System.Drawing.Size(211, 13);
            this.label_AutodockToolsDir.TabIndex = 6;
            this.label_AutodockToolsDir.Text = "Specify the folder of AutoDockTools scripts";
            // 
            // AD_General
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(561, 282);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.Name = "AD_General";
            this.Text = "AutoDock";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        public AD_General()
        {

            InitializeComponent();

            autoDockDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            String autodockEXEDir, autodockToolsDir;
            // A non-empty result means a folder was saved earlier, and each executable is then
            // checked on disk.
            autodockEXEDir = checkRegistry(AutoDockPaths.regAutodockKey, "EXEPath");
            if (autodockEXEDir != "")
            {
                // Either missing file adds the shared "not found." ending.
                bool anyMissing = false, autodockMissing = false, autogridMissing = false;
                labelAutodockExe.Text = autodockEXEDir;
                if (!System.IO.File.Exists(autodockEXEDir + "\\autodock4.exe"))
                {
                    labelAutodockExe.Text += " - autodock4.exe ";
                    anyMissing = autodockMissing = true;
                }
                if (!System.IO.File.Exists(autodockEXEDir + "\\autogrid4.exe"))
                {
                    labelAutodockExe.Text += " - autogrid4.exe";
                    anyMissing = autogridMissing = true;
                }

                if (anyMissing)
                {
                    labelAutodockExe.Text += " not found.";
                    anyMissing = false;
                }

                // With only autogrid4.exe missing, the label ends "path - autogrid4.exe not
                // found.". When both are missing, the piecemeal text would list both names with
                // dashes, so it is replaced by one combined sentence.
                if (autodockMissing & autogridMissing)
                {
                    labelAutodockExe.Text = autodockEXEDir + ": autodock4.exe and autogrid4.exe not found";
                }
            }

            autodockToolsDir = checkRegistry(AutoDockPaths.regAutodockKey, "TOOLSPath");
            if (autodockToolsDir != "")
            {
                label_AutodockToolsDir.Text = autodockToolsDir;
                // Here only the existence of the Utilities24 subfolder is checked; the button
                // handler also counts its files.
                String scopeDir = autodockToolsDir + "\\MGLToolsPckgs\\AutoDockTools\\Utilities24\\";
                if (!System.IO.Directory.Exists(scopeDir))
                {
                    label_AutodockToolsDir.ForeColor = System.Drawing.Color.Red;
                    label_AutodockToolsDir.Text = "Autodock Tools or required scripts not installed in " + scopeDir;
                }
            }

            // The designer's default link is swapped for one covering the whole text, whose
            // LinkData carries the download address that the click handlers read back.
            linkLabel_downloadAutoDock.Links.Remove(linkLabel_downloadAutoDock.Links[0]);
            linkLabel_downloadAutoDock.Links.Add(0, linkLabel_downloadAutoDock.Text.Length, "http://autodock.scripps.edu/downloads/previous-releases/autodock-4-2.3-1");
            linkLabel_downloadADT.Links.Remove(linkLabel_downloadADT.Links[0]);
            linkLabel_downloadADT.Links.Add(0, linkLabel_downloadADT.Text.Length, "http://mgltools.scripps.edu/downloads/previous-releases/mgltools-1-5.4/mgltools-1-5.4");

        }


        private void button1_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog selectPath = new FolderBrowserDialog();
            // Reopens at the previously chosen folder, or at Documents on first use.
            selectPath.SelectedPath = autoDockDir;
            if (selectPath.ShowDialog() == DialogResult.OK)
            {
                autoDockDir = selectPath.SelectedPath;
                autoDockExe = autoDockDir + "\\autodock4.exe";
                autoGridExe = autoDockDir + "\\autogrid4.exe";
                // The registry is written only when both executables are present, and the label
                // turns black only if that write reports success; on a failed write the label
                // keeps its old text.
                if (System.IO.File.Exists(autoDockExe) && System.IO.File.Exists(autoGridExe))
                {
                    if (writeToRegistry(AutoDockPaths.regAutodockKey, "EXEPath", autoDockDir))
                    {
                        labelAutodockExe.ForeColor = System.Drawing.Color.Black;
                        labelAutodockExe.Text = autoDockExe + ", " + autoGridExe;
                    }
                }
                else
                {
                    labelAutodockExe.ForeColor = System.Drawing.Color.Red;
                    labelAutodockExe.Text = "autodock4.exe and autogrid4.exe not found in the specified folder";
                }

            }
        }


        private void button_AutodockTools_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog selectPath = new FolderBrowserDialog();
            selectPath.SelectedPath = autoDockToolsDir;
            if (selectPath.ShowDialog() == DialogResult.OK)
            {
                autoDockToolsDir = selectPath.SelectedPath;
                String scopeDir = autoDockToolsDir + "\\MGLToolsPckgs\\AutoDockTools\\Utilities24\\";
                // Accepts the folder only when the Utilities24 scripts folder exists and holds
                // more than seven files; a folder with seven or fewer files is rejected and the
                // label turns red.
                if (System.IO.Directory.Exists(scopeDir) && System.IO.Directory.GetFiles(scopeDir).Length > 7)
                {
                    if (writeToRegistry(AutoDockPaths.regAutodockKey, "TOOLSPath", autoDockToolsDir))
                    {
                        label_AutodockToolsDir.ForeColor = System.Drawing.Color.Black;
                        label_AutodockToolsDir.Text = "Required scripts found at: \n" + scopeDir;
                    }
                }
                else
                {
                    label_AutodockToolsDir.ForeColor = System.Drawing.Color.Red;
                    label_AutodockToolsDir.Text = "AutoDock Tools or required scripts not found at: \n" + scopeDir;
                }
            }
        }

        #region "LinkClick Ev Handlers"
        private void linkLabel_downloadAutoDock_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Marks the clicked link as visited so it redraws in the visited color, then starts
            // its LinkData address through the shell.
            linkLabel_downloadAutoDock.Links[linkLabel_downloadAutoDock.Links.IndexOf(e.Link)].Visited = true;
            // Navigate to a URL.
            string adUrl = e.Link.LinkData as string;
            System.Diagnostics.Process.Start(adUrl);
        }

        private void linkLabel_downloadADT_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkLabel_downloadADT.Links[linkLabel_downloadADT.Links.IndexOf(e.Link)].Visited = true;
            // Navigate to a URL.
            string adtUrl = e.Link.LinkData as string;
            System.Diagnostics.Process.Start(adtUrl);

        }
        #endregion

    }
}
