namespace LanveTec
{
    partial class AutoDockUI
    {
        // The one button the layout adds: the receptor tab's "Edit Script" for its handler.
        private System.Windows.Forms.Button button_GenerateEditPrepareReceptorScript;

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the docking window: seven tabs above a status log, the workers that run the
        /// steps, and the watcher of the work folder.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.fileSystemWatcher_WorkFolderEmpty = new System.IO.FileSystemWatcher();
            this.backgroundWorkerAutoDock = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerAutoGrid = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_PrepareLigand = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_PrepareReceptor = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_PreparePreReceptor = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_PrepareGPF = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_PrepareDPF = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_writeConformation = new System.ComponentModel.BackgroundWorker();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabReceptor = new System.Windows.Forms.TabPage();
            this.tabLigand = new System.Windows.Forms.TabPage();
            this.tabDefineGroup = new System.Windows.Forms.TabPage();
            this.tabPrepareGPF = new System.Windows.Forms.TabPage();
            this.tabPrepareDPF = new System.Windows.Forms.TabPage();
            this.tabRunAutoDock = new System.Windows.Forms.TabPage();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.groupBox22 = new System.Windows.Forms.GroupBox();
            this.statusTxtBox = new System.Windows.Forms.RichTextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button_saveLog = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button_LoadReceptorFile = new System.Windows.Forms.Button();
            this.button_ImportReceptorFromChem3D = new System.Windows.Forms.Button();
            this.checkBox_Receptor_PreserveCharge = new System.Windows.Forms.CheckBox();
            this.label_ReceptorFile = new System.Windows.Forms.Label();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.receptorCommandText = new ScriptEditor();
            this.button_RunPrepareReceptorScript = new System.Windows.Forms.Button();
            this.button_GenerateEditPrepareReceptorScript = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.button_LoadLigandFiles = new System.Windows.Forms.Button();
            this.button_LoadLigandFromChem3D = new System.Windows.Forms.Button();
            this.listView_Ligands = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.ligandCommandText = new ScriptEditor();
            this.button_RunPrepareLigandScript = new System.Windows.Forms.Button();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.AddNewGroup = new System.Windows.Forms.Button();
            this.panelDefineControls = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.numericUpDown_centerX = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_centerY = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_centerZ = new System.Windows.Forms.NumericUpDown();
            this.button_defineGridCenterFromChem3DSelection = new System.Windows.Forms.Button();
            this.groupBox14 = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.numericUpDown_numberOfPointsX = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_numberOfPointsY = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_numberOfPointsZ = new System.Windows.Forms.NumericUpDown();
            this.checkBox_GridBoxDefault = new System.Windows.Forms.CheckBox();
            this.groupBox15 = new System.Windows.Forms.GroupBox();
            this.label19 = new System.Windows.Forms.Label();
            this.textBox_spacing = new System.Windows.Forms.TextBox();
            this.groupBox16 = new System.Windows.Forms.GroupBox();
            this.checkBox_DisplayGridBox = new System.Windows.Forms.CheckBox();
            this.buttonColor = new ColorButton();
            this.groupBox17 = new System.Windows.Forms.GroupBox();
            this.maskedTextBox_templateGPF = new System.Windows.Forms.MaskedTextBox();
            this.button_editTemplateGPF = new System.Windows.Forms.Button();
            this.groupBox18 = new System.Windows.Forms.GroupBox();
            this.gpfCommandtxt = new ScriptEditor();
            this.button_runPrepareGPF = new System.Windows.Forms.Button();
            this.groupBox25 = new System.Windows.Forms.GroupBox();
            this.txtBox_GPF = new System.Windows.Forms.MaskedTextBox();
            this.buttonEditGPF = new System.Windows.Forms.Button();
            this.groupBox26 = new System.Windows.Forms.GroupBox();
            this.button4 = new System.Windows.Forms.Button();
            this.textAutoGridOutput = new System.Windows.Forms.TextBox();
            this.textAutoGridError = new System.Windows.Forms.TextBox();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.Parameters = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDown_population = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_evaluations = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_generations = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_docking = new System.Windows.Forms.NumericUpDown();
            this.groupBox19 = new System.Windows.Forms.GroupBox();
            this.maskedTextBox_template_dpf = new System.Windows.Forms.MaskedTextBox();
            this.button_editTemplateDPF = new System.Windows.Forms.Button();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.ligandDPFCommandText = new ScriptEditor();
            this.button_prepareDPF = new System.Windows.Forms.Button();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.listBox_Ligands = new System.Windows.Forms.ListBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.maskedTextBox_editDPF = new System.Windows.Forms.MaskedTextBox();
            this.buttonEditDPF = new System.Windows.Forms.Button();
            this.groupBox20 = new System.Windows.Forms.GroupBox();
            this.buttonRunAutoDock = new System.Windows.Forms.Button();
            this.groupBox21 = new System.Windows.Forms.GroupBox();
            this.scriptEditor2 = new ScriptEditor();
            this.groupBox23 = new System.Windows.Forms.GroupBox();
            this.groupbox_AtodockPath = new System.Windows.Forms.GroupBox();
            this.button_SetAutoDockPath = new System.Windows.Forms.Button();
            this.linkLabel_downloadAutoDock = new System.Windows.Forms.LinkLabel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ad_executables = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ad_script_path_grid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ad_status_grid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button_SetAutoDockToolsDirectory = new System.Windows.Forms.Button();
            this.linkLabel_downloadADT = new System.Windows.Forms.LinkLabel();
            this.dataGridView2 = new System.Windows.Forms.DataGridView();
            this.ad_scripts_grid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ad_mglscripts_path = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ad_scripts_status_grid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox_WorkingDir = new System.Windows.Forms.GroupBox();
            this.textBox_WorkingDirectory = new System.Windows.Forms.TextBox();
            this.button_ChangeWorkingDirectory = new System.Windows.Forms.Button();
            this.button_browseWorkFolder = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher_WorkFolderEmpty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_centerX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_centerY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_centerZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_numberOfPointsX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_numberOfPointsY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_numberOfPointsZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_population)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_evaluations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_generations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_docking)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabReceptor.SuspendLayout();
            this.tabLigand.SuspendLayout();
            this.tabDefineGroup.SuspendLayout();
            this.tabPrepareGPF.SuspendLayout();
            this.tabPrepareDPF.SuspendLayout();
            this.tabRunAutoDock.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.groupBox22.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox13.SuspendLayout();
            this.groupBox14.SuspendLayout();
            this.groupBox15.SuspendLayout();
            this.groupBox16.SuspendLayout();
            this.groupBox17.SuspendLayout();
            this.groupBox18.SuspendLayout();
            this.groupBox25.SuspendLayout();
            this.groupBox26.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.Parameters.SuspendLayout();
            this.groupBox19.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox20.SuspendLayout();
            this.groupBox21.SuspendLayout();
            this.groupBox23.SuspendLayout();
            this.groupbox_AtodockPath.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox_WorkingDir.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(103, 26);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            // 
            // fileSystemWatcher_WorkFolderEmpty
            // 
            this.fileSystemWatcher_WorkFolderEmpty.EnableRaisingEvents = true;
            this.fileSystemWatcher_WorkFolderEmpty.SynchronizingObject = this;
            this.fileSystemWatcher_WorkFolderEmpty.Deleted += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_WorkFolderEmpty_Deleted);
            // 
            // backgroundWorkerAutoDock
            // 
            this.backgroundWorkerAutoDock.WorkerReportsProgress = true;
            this.backgroundWorkerAutoDock.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerAutoDock_DoWork);
            this.backgroundWorkerAutoDock.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerAutoDock_ProgressChanged);
            this.backgroundWorkerAutoDock.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerAutoDock_RunWorkerCompleted);
            // 
            // backgroundWorkerAutoGrid
            // 
            this.backgroundWorkerAutoGrid.WorkerReportsProgress = true;
            this.backgroundWorkerAutoGrid.DoWork += new System.ComponentModel.DoWorkEventHandler(this.AutoGrid_DoWork);
            this.backgroundWorkerAutoGrid.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.AutoGrid_ProgressChanged);
            this.backgroundWorkerAutoGrid.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.AutoGrid_RunWorkerCompleted);
            // 
            // backgroundWorker_PrepareLigand
            // 
            this.backgroundWorker_PrepareLigand.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_PrepareLigand_DoWork);
            this.backgroundWorker_PrepareLigand.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_PrepareLigand_RunWorkerCompleted);
            // 
            // backgroundWorker_PrepareReceptor
            // 
            this.backgroundWorker_PrepareReceptor.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_PrepareReceptor_DoWork);
            this.backgroundWorker_PrepareReceptor.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_PrepareReceptor_RunWorkerCompleted);
            // 
            // backgroundWorker_PreparePreReceptor
            // 
            this.backgroundWorker_PreparePreReceptor.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_PreparePreReceptor_DoWork);
            this.backgroundWorker_PreparePreReceptor.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_PreparePreReceptor_RunWorkerCompleted);
            // 
            // backgroundWorker_PrepareGPF
            // 
            this.backgroundWorker_PrepareGPF.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_PrepareGPF_DoWork);
            this.backgroundWorker_PrepareGPF.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_PrepareGPF_RunWorkerCompleted);
            // 
            // backgroundWorker_PrepareDPF
            // 
            this.backgroundWorker_PrepareDPF.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_PrepareDPF_DoWork);
            this.backgroundWorker_PrepareDPF.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_PrepareDPF_RunWorkerCompleted);
            // 
            // backgroundWorker_writeConformation
            // 
            this.backgroundWorker_writeConformation.WorkerReportsProgress = true;
            this.backgroundWorker_writeConformation.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_writeConformation_DoWork);
            this.backgroundWorker_writeConformation.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_writeConformation_ProgressChanged);
            this.backgroundWorker_writeConformation.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_writeConformation_RunWorkerCompleted);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.tabControl1);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox22);
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Size = new System.Drawing.Size(780, 720);
            this.splitContainer1.SplitterDistance = 476;
            this.splitContainer1.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabReceptor);
            this.tabControl1.Controls.Add(this.tabLigand);
            this.tabControl1.Controls.Add(this.tabDefineGroup);
            this.tabControl1.Controls.Add(this.tabPrepareGPF);
            this.tabControl1.Controls.Add(this.tabPrepareDPF);
            this.tabControl1.Controls.Add(this.tabRunAutoDock);
            this.tabControl1.Controls.Add(this.tabGeneral);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(780, 476);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.Tab_selected);
            // 
            // tabReceptor
            // 
            this.tabReceptor.Controls.Add(this.groupBox3);
            this.tabReceptor.Controls.Add(this.groupBox8);
            this.tabReceptor.Location = new System.Drawing.Point(4, 22);
            this.tabReceptor.Name = "tabReceptor";
            this.tabReceptor.Padding = new System.Windows.Forms.Padding(3);
            this.tabReceptor.Size = new System.Drawing.Size(772, 450);
            this.tabReceptor.TabIndex = 0;
            this.tabReceptor.Text = "Receptor";
            this.tabReceptor.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.button_LoadReceptorFile);
            this.groupBox3.Controls.Add(this.button_ImportReceptorFromChem3D);
            this.groupBox3.Controls.Add(this.checkBox_Receptor_PreserveCharge);
            this.groupBox3.Controls.Add(this.label_ReceptorFile);
            this.groupBox3.Location = new System.Drawing.Point(8, 6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(756, 96);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.Text = "Receptor";
            this.groupBox3.TabStop = false;
            // 
            // button_LoadReceptorFile
            // 
            this.button_LoadReceptorFile.Location = new System.Drawing.Point(10, 22);
            this.button_LoadReceptorFile.Name = "button_LoadReceptorFile";
            this.button_LoadReceptorFile.Size = new System.Drawing.Size(180, 28);
            this.button_LoadReceptorFile.TabIndex = 0;
            this.button_LoadReceptorFile.Text = "Load Receptor File...";
            this.button_LoadReceptorFile.UseVisualStyleBackColor = true;
            // 
            // button_ImportReceptorFromChem3D
            // 
            this.button_ImportReceptorFromChem3D.Location = new System.Drawing.Point(200, 22);
            this.button_ImportReceptorFromChem3D.Name = "button_ImportReceptorFromChem3D";
            this.button_ImportReceptorFromChem3D.Size = new System.Drawing.Size(200, 28);
            this.button_ImportReceptorFromChem3D.TabIndex = 1;
            this.button_ImportReceptorFromChem3D.Text = "Import Receptor from Model";
            this.button_ImportReceptorFromChem3D.UseVisualStyleBackColor = true;
            // 
            // checkBox_Receptor_PreserveCharge
            // 
            this.checkBox_Receptor_PreserveCharge.AutoSize = true;
            this.checkBox_Receptor_PreserveCharge.Location = new System.Drawing.Point(420, 27);
            this.checkBox_Receptor_PreserveCharge.Name = "checkBox_Receptor_PreserveCharge";
            this.checkBox_Receptor_PreserveCharge.Size = new System.Drawing.Size(200, 17);
            this.checkBox_Receptor_PreserveCharge.TabIndex = 2;
            this.checkBox_Receptor_PreserveCharge.Text = "Preserve input charges (-C)";
            this.checkBox_Receptor_PreserveCharge.UseVisualStyleBackColor = true;
            this.checkBox_Receptor_PreserveCharge.CheckedChanged += new System.EventHandler(this.checkBox_Receptor_PreserveCharge_CheckedChanged);
            // 
            // label_ReceptorFile
            // 
            this.label_ReceptorFile.Location = new System.Drawing.Point(10, 62);
            this.label_ReceptorFile.Name = "label_ReceptorFile";
            this.label_ReceptorFile.Size = new System.Drawing.Size(736, 26);
            this.label_ReceptorFile.TabIndex = 3;
            this.label_ReceptorFile.Text = "Receptor: none";
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.receptorCommandText);
            this.groupBox8.Controls.Add(this.button_RunPrepareReceptorScript);
            this.groupBox8.Controls.Add(this.button_GenerateEditPrepareReceptorScript);
            this.groupBox8.Location = new System.Drawing.Point(8, 108);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(756, 334);
            this.groupBox8.TabIndex = 1;
            this.groupBox8.Text = "Receptor Preparation Script";
            this.groupBox8.TabStop = false;
            // 
            // receptorCommandText
            // 
            this.receptorCommandText.Location = new System.Drawing.Point(10, 20);
            this.receptorCommandText.Name = "receptorCommandText";
            this.receptorCommandText.Size = new System.Drawing.Size(736, 264);
            this.receptorCommandText.TabIndex = 0;
            this.receptorCommandText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.receptorCommandText.StartLine = ((long)(0));
            this.receptorCommandText.ReadOnly = false;
            this.receptorCommandText.KeyDownHandler += new System.EventHandler(this.receptorCommandText_KeyDown);
            this.receptorCommandText.DataChanged += new System.EventHandler(this.receptorCommandText_DataChanged);
            // 
            // button_RunPrepareReceptorScript
            // 
            this.button_RunPrepareReceptorScript.Location = new System.Drawing.Point(10, 294);
            this.button_RunPrepareReceptorScript.Name = "button_RunPrepareReceptorScript";
            this.button_RunPrepareReceptorScript.Size = new System.Drawing.Size(180, 30);
            this.button_RunPrepareReceptorScript.TabIndex = 1;
            this.button_RunPrepareReceptorScript.Text = "Prepare Receptor";
            this.button_RunPrepareReceptorScript.UseVisualStyleBackColor = true;
            this.button_RunPrepareReceptorScript.Click += new System.EventHandler(this.button_RunPrepareReceptorScript_Click);
            // 
            // button_GenerateEditPrepareReceptorScript
            // 
            this.button_GenerateEditPrepareReceptorScript.Location = new System.Drawing.Point(200, 294);
            this.button_GenerateEditPrepareReceptorScript.Name = "button_GenerateEditPrepareReceptorScript";
            this.button_GenerateEditPrepareReceptorScript.Size = new System.Drawing.Size(180, 30);
            this.button_GenerateEditPrepareReceptorScript.TabIndex = 2;
            this.button_GenerateEditPrepareReceptorScript.Text = "Edit Script...";
            this.button_GenerateEditPrepareReceptorScript.UseVisualStyleBackColor = true;
            this.button_GenerateEditPrepareReceptorScript.Click += new System.EventHandler(this.button_GenerateEditPrepareReceptorScript_Click);
            // 
            // tabLigand
            // 
            this.tabLigand.Controls.Add(this.groupBox4);
            this.tabLigand.Controls.Add(this.groupBox5);
            this.tabLigand.Location = new System.Drawing.Point(4, 22);
            this.tabLigand.Name = "tabLigand";
            this.tabLigand.Padding = new System.Windows.Forms.Padding(3);
            this.tabLigand.Size = new System.Drawing.Size(772, 450);
            this.tabLigand.TabIndex = 1;
            this.tabLigand.Text = "Ligand";
            this.tabLigand.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.button_LoadLigandFiles);
            this.groupBox4.Controls.Add(this.button_LoadLigandFromChem3D);
            this.groupBox4.Controls.Add(this.listView_Ligands);
            this.groupBox4.Location = new System.Drawing.Point(8, 6);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(756, 230);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.Text = "Ligands";
            this.groupBox4.TabStop = false;
            // 
            // button_LoadLigandFiles
            // 
            this.button_LoadLigandFiles.Location = new System.Drawing.Point(10, 22);
            this.button_LoadLigandFiles.Name = "button_LoadLigandFiles";
            this.button_LoadLigandFiles.Size = new System.Drawing.Size(180, 28);
            this.button_LoadLigandFiles.TabIndex = 0;
            this.button_LoadLigandFiles.Text = "Load Ligand Files...";
            this.button_LoadLigandFiles.UseVisualStyleBackColor = true;
            // 
            // button_LoadLigandFromChem3D
            // 
            this.button_LoadLigandFromChem3D.Location = new System.Drawing.Point(200, 22);
            this.button_LoadLigandFromChem3D.Name = "button_LoadLigandFromChem3D";
            this.button_LoadLigandFromChem3D.Size = new System.Drawing.Size(200, 28);
            this.button_LoadLigandFromChem3D.TabIndex = 1;
            this.button_LoadLigandFromChem3D.Text = "Import Ligand from Model";
            this.button_LoadLigandFromChem3D.UseVisualStyleBackColor = true;
            // 
            // listView_Ligands
            // 
            this.listView_Ligands.CheckBoxes = true;
            this.listView_Ligands.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.listView_Ligands.FullRowSelect = true;
            this.listView_Ligands.UseCompatibleStateImageBehavior = false;
            this.listView_Ligands.View = System.Windows.Forms.View.Details;
            this.listView_Ligands.Location = new System.Drawing.Point(10, 58);
            this.listView_Ligands.Name = "listView_Ligands";
            this.listView_Ligands.Size = new System.Drawing.Size(736, 164);
            this.listView_Ligands.TabIndex = 2;
            this.listView_Ligands.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.updateLigandsOnCheckedChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Ligand";
            this.columnHeader1.Width = 130;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Torsions";
            this.columnHeader2.Width = 70;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Input File";
            this.columnHeader3.Width = 270;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Output File";
            this.columnHeader4.Width = 250;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.ligandCommandText);
            this.groupBox5.Controls.Add(this.button_RunPrepareLigandScript);
            this.groupBox5.Location = new System.Drawing.Point(8, 242);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(756, 200);
            this.groupBox5.TabIndex = 1;
            this.groupBox5.Text = "Ligand Preparation Script";
            this.groupBox5.TabStop = false;
            // 
            // ligandCommandText
            // 
            this.ligandCommandText.Location = new System.Drawing.Point(10, 20);
            this.ligandCommandText.Name = "ligandCommandText";
            this.ligandCommandText.Size = new System.Drawing.Size(736, 134);
            this.ligandCommandText.TabIndex = 0;
            this.ligandCommandText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ligandCommandText.StartLine = ((long)(0));
            this.ligandCommandText.ReadOnly = false;
            this.ligandCommandText.KeyDownHandler += new System.EventHandler(this.ligandCommandText_KeyDown);
            this.ligandCommandText.DataChanged += new System.EventHandler(this.ligandCommandText_DataChanged);
            // 
            // button_RunPrepareLigandScript
            // 
            this.button_RunPrepareLigandScript.Location = new System.Drawing.Point(10, 162);
            this.button_RunPrepareLigandScript.Name = "button_RunPrepareLigandScript";
            this.button_RunPrepareLigandScript.Size = new System.Drawing.Size(180, 30);
            this.button_RunPrepareLigandScript.TabIndex = 1;
            this.button_RunPrepareLigandScript.Text = "Prepare Ligands";
            this.button_RunPrepareLigandScript.UseVisualStyleBackColor = true;
            this.button_RunPrepareLigandScript.Click += new System.EventHandler(this.button_RunPrepareLigandScript_Click);
            // 
            // tabDefineGroup
            // 
            this.tabDefineGroup.Controls.Add(this.groupBox12);
            this.tabDefineGroup.Location = new System.Drawing.Point(4, 22);
            this.tabDefineGroup.Name = "tabDefineGroup";
            this.tabDefineGroup.Padding = new System.Windows.Forms.Padding(3);
            this.tabDefineGroup.Size = new System.Drawing.Size(772, 450);
            this.tabDefineGroup.TabIndex = 2;
            this.tabDefineGroup.Text = "Define Groups";
            this.tabDefineGroup.UseVisualStyleBackColor = true;
            // 
            // groupBox12
            // 
            this.groupBox12.Controls.Add(this.AddNewGroup);
            this.groupBox12.Controls.Add(this.panelDefineControls);
            this.groupBox12.Location = new System.Drawing.Point(8, 6);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Size = new System.Drawing.Size(756, 436);
            this.groupBox12.TabIndex = 0;
            this.groupBox12.Text = "Named Groups";
            this.groupBox12.TabStop = false;
            // 
            // AddNewGroup
            // 
            this.AddNewGroup.Location = new System.Drawing.Point(10, 22);
            this.AddNewGroup.Name = "AddNewGroup";
            this.AddNewGroup.Size = new System.Drawing.Size(200, 28);
            this.AddNewGroup.TabIndex = 0;
            this.AddNewGroup.Text = "Add Group from Selection";
            this.AddNewGroup.UseVisualStyleBackColor = true;
            this.AddNewGroup.Click += new System.EventHandler(this.AddNewGroup_Click);
            // 
            // panelDefineControls
            // 
            // The rows are laid out from this panel's own position: headers at its top - 30,
            // the first row 77 pixels into it (AddControls, DefineLabels).
            this.panelDefineControls.Enabled = false;
            this.panelDefineControls.Location = new System.Drawing.Point(10, 67);
            this.panelDefineControls.Name = "panelDefineControls";
            this.panelDefineControls.Size = new System.Drawing.Size(736, 362);
            this.panelDefineControls.TabIndex = 1;
            // 
            // tabPrepareGPF
            // 
            this.tabPrepareGPF.Controls.Add(this.groupBox1);
            this.tabPrepareGPF.Controls.Add(this.groupBox17);
            this.tabPrepareGPF.Controls.Add(this.groupBox18);
            this.tabPrepareGPF.Controls.Add(this.groupBox25);
            this.tabPrepareGPF.Controls.Add(this.groupBox26);
            this.tabPrepareGPF.Location = new System.Drawing.Point(4, 22);
            this.tabPrepareGPF.Name = "tabPrepareGPF";
            this.tabPrepareGPF.Padding = new System.Windows.Forms.Padding(3);
            this.tabPrepareGPF.Size = new System.Drawing.Size(772, 450);
            this.tabPrepareGPF.TabIndex = 3;
            this.tabPrepareGPF.Text = "Prepare GPF";
            this.tabPrepareGPF.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox13);
            this.groupBox1.Controls.Add(this.groupBox14);
            this.groupBox1.Controls.Add(this.groupBox15);
            this.groupBox1.Controls.Add(this.groupBox16);
            this.groupBox1.Location = new System.Drawing.Point(8, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(370, 278);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.Text = "Grid Box";
            this.groupBox1.TabStop = false;
            // 
            // groupBox13
            // 
            this.groupBox13.Controls.Add(this.label11);
            this.groupBox13.Controls.Add(this.numericUpDown_centerX);
            this.groupBox13.Controls.Add(this.label12);
            this.groupBox13.Controls.Add(this.numericUpDown_centerY);
            this.groupBox13.Controls.Add(this.label13);
            this.groupBox13.Controls.Add(this.numericUpDown_centerZ);
            this.groupBox13.Controls.Add(this.button_defineGridCenterFromChem3DSelection);
            this.groupBox13.Location = new System.Drawing.Point(8, 18);
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.Size = new System.Drawing.Size(354, 84);
            this.groupBox13.TabIndex = 0;
            this.groupBox13.Text = "Grid Center";
            this.groupBox13.TabStop = false;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(10, 24);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(14, 13);
            this.label11.Text = "X";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(122, 24);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(14, 13);
            this.label12.Text = "Y";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(234, 24);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(14, 13);
            this.label13.Text = "Z";
            // 
            // numericUpDown_centerX
            // 
            this.numericUpDown_centerX.DecimalPlaces = 3;
            this.numericUpDown_centerX.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numericUpDown_centerX.Location = new System.Drawing.Point(26, 20);
            this.numericUpDown_centerX.Name = "numericUpDown_centerX";
            this.numericUpDown_centerX.Size = new System.Drawing.Size(90, 22);
            this.numericUpDown_centerX.TabIndex = 0;
            this.numericUpDown_centerX.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numericUpDown_centerX.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.numericUpDown_centerX.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // numericUpDown_centerY
            // 
            this.numericUpDown_centerY.DecimalPlaces = 3;
            this.numericUpDown_centerY.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numericUpDown_centerY.Location = new System.Drawing.Point(138, 20);
            this.numericUpDown_centerY.Name = "numericUpDown_centerY";
            this.numericUpDown_centerY.Size = new System.Drawing.Size(90, 22);
            this.numericUpDown_centerY.TabIndex = 1;
            this.numericUpDown_centerY.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numericUpDown_centerY.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.numericUpDown_centerY.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // numericUpDown_centerZ
            // 
            this.numericUpDown_centerZ.DecimalPlaces = 3;
            this.numericUpDown_centerZ.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numericUpDown_centerZ.Location = new System.Drawing.Point(250, 20);
            this.numericUpDown_centerZ.Name = "numericUpDown_centerZ";
            this.numericUpDown_centerZ.Size = new System.Drawing.Size(90, 22);
            this.numericUpDown_centerZ.TabIndex = 2;
            this.numericUpDown_centerZ.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numericUpDown_centerZ.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.numericUpDown_centerZ.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // button_defineGridCenterFromChem3DSelection
            // 
            this.button_defineGridCenterFromChem3DSelection.Location = new System.Drawing.Point(10, 50);
            this.button_defineGridCenterFromChem3DSelection.Name = "button_defineGridCenterFromChem3DSelection";
            this.button_defineGridCenterFromChem3DSelection.Size = new System.Drawing.Size(240, 26);
            this.button_defineGridCenterFromChem3DSelection.TabIndex = 3;
            this.button_defineGridCenterFromChem3DSelection.Text = "Center on Model Selection";
            this.button_defineGridCenterFromChem3DSelection.UseVisualStyleBackColor = true;
            // 
            // groupBox14
            // 
            this.groupBox14.Controls.Add(this.label14);
            this.groupBox14.Controls.Add(this.numericUpDown_numberOfPointsX);
            this.groupBox14.Controls.Add(this.label15);
            this.groupBox14.Controls.Add(this.numericUpDown_numberOfPointsY);
            this.groupBox14.Controls.Add(this.label16);
            this.groupBox14.Controls.Add(this.numericUpDown_numberOfPointsZ);
            this.groupBox14.Controls.Add(this.checkBox_GridBoxDefault);
            this.groupBox14.Location = new System.Drawing.Point(8, 106);
            this.groupBox14.Name = "groupBox14";
            this.groupBox14.Size = new System.Drawing.Size(354, 84);
            this.groupBox14.TabIndex = 1;
            this.groupBox14.Text = "Number of Points";
            this.groupBox14.TabStop = false;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(10, 24);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(14, 13);
            this.label14.Text = "X";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(122, 24);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(14, 13);
            this.label15.Text = "Y";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(234, 24);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(14, 13);
            this.label16.Text = "Z";
            // 
            // numericUpDown_numberOfPointsX
            // 
            this.numericUpDown_numberOfPointsX.Location = new System.Drawing.Point(26, 20);
            this.numericUpDown_numberOfPointsX.Name = "numericUpDown_numberOfPointsX";
            this.numericUpDown_numberOfPointsX.Size = new System.Drawing.Size(90, 22);
            this.numericUpDown_numberOfPointsX.TabIndex = 0;
            this.numericUpDown_numberOfPointsX.Maximum = new decimal(new int[] { 126, 0, 0, 0 });
            this.numericUpDown_numberOfPointsX.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDown_numberOfPointsX.Value = new decimal(new int[] { 40, 0, 0, 0 });
            // 
            // numericUpDown_numberOfPointsY
            // 
            this.numericUpDown_numberOfPointsY.Location = new System.Drawing.Point(138, 20);
            this.numericUpDown_numberOfPointsY.Name = "numericUpDown_numberOfPointsY";
            this.numericUpDown_numberOfPointsY.Size = new System.Drawing.Size(90, 22);
            this.numericUpDown_numberOfPointsY.TabIndex = 1;
            this.numericUpDown_numberOfPointsY.Maximum = new decimal(new int[] { 126, 0, 0, 0 });
            this.numericUpDown_numberOfPointsY.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDown_numberOfPointsY.Value = new decimal(new int[] { 40, 0, 0, 0 });
            // 
            // numericUpDown_numberOfPointsZ
            // 
            this.numericUpDown_numberOfPointsZ.Location = new System.Drawing.Point(250, 20);
            this.numericUpDown_numberOfPointsZ.Name = "numericUpDown_numberOfPointsZ";
            this.numericUpDown_numberOfPointsZ.Size = new System.Drawing.Size(90, 22);
            this.numericUpDown_numberOfPointsZ.TabIndex = 2;
            this.numericUpDown_numberOfPointsZ.Maximum = new decimal(new int[] { 126, 0, 0, 0 });
            this.numericUpDown_numberOfPointsZ.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDown_numberOfPointsZ.Value = new decimal(new int[] { 40, 0, 0, 0 });
            // 
            // checkBox_GridBoxDefault
            // 
            this.checkBox_GridBoxDefault.AutoSize = true;
            this.checkBox_GridBoxDefault.Location = new System.Drawing.Point(10, 54);
            this.checkBox_GridBoxDefault.Name = "checkBox_GridBoxDefault";
            this.checkBox_GridBoxDefault.Size = new System.Drawing.Size(220, 17);
            this.checkBox_GridBoxDefault.TabIndex = 3;
            this.checkBox_GridBoxDefault.Text = "Default grid box (work area)";
            this.checkBox_GridBoxDefault.UseVisualStyleBackColor = true;
            this.checkBox_GridBoxDefault.CheckedChanged += new System.EventHandler(this.checkBox_GridBoxDefault_CheckedChanged);
            // 
            // groupBox15
            // 
            this.groupBox15.Controls.Add(this.label19);
            this.groupBox15.Controls.Add(this.textBox_spacing);
            this.groupBox15.Location = new System.Drawing.Point(8, 194);
            this.groupBox15.Name = "groupBox15";
            this.groupBox15.Size = new System.Drawing.Size(170, 76);
            this.groupBox15.TabIndex = 2;
            this.groupBox15.Text = "Spacing";
            this.groupBox15.TabStop = false;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(10, 28);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(56, 13);
            this.label19.Text = "Angstrom";
            // 
            // textBox_spacing
            // 
            this.textBox_spacing.Location = new System.Drawing.Point(72, 24);
            this.textBox_spacing.Name = "textBox_spacing";
            this.textBox_spacing.Size = new System.Drawing.Size(86, 22);
            this.textBox_spacing.TabIndex = 0;
            this.textBox_spacing.Text = "0.375";
            this.textBox_spacing.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_spacing_KeyUp);
            // 
            // groupBox16
            // 
            this.groupBox16.Controls.Add(this.checkBox_DisplayGridBox);
            this.groupBox16.Controls.Add(this.buttonColor);
            this.groupBox16.Location = new System.Drawing.Point(184, 194);
            this.groupBox16.Name = "groupBox16";
            this.groupBox16.Size = new System.Drawing.Size(178, 76);
            this.groupBox16.TabIndex = 3;
            this.groupBox16.Text = "Display";
            this.groupBox16.TabStop = false;
            // 
            // checkBox_DisplayGridBox
            // 
            this.checkBox_DisplayGridBox.AutoSize = true;
            this.checkBox_DisplayGridBox.Checked = true;
            this.checkBox_DisplayGridBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_DisplayGridBox.Location = new System.Drawing.Point(10, 28);
            this.checkBox_DisplayGridBox.Name = "checkBox_DisplayGridBox";
            this.checkBox_DisplayGridBox.Size = new System.Drawing.Size(100, 17);
            this.checkBox_DisplayGridBox.TabIndex = 0;
            this.checkBox_DisplayGridBox.Text = "Show grid box";
            this.checkBox_DisplayGridBox.UseVisualStyleBackColor = true;
            this.checkBox_DisplayGridBox.CheckedChanged += new System.EventHandler(this.checkBox_DisplayGridBox_CheckedChanged);
            // 
            // buttonColor
            // 
            this.buttonColor.Location = new System.Drawing.Point(116, 22);
            this.buttonColor.Name = "buttonColor";
            this.buttonColor.Size = new System.Drawing.Size(50, 28);
            this.buttonColor.TabIndex = 1;
            // 
            // groupBox17
            // 
            this.groupBox17.Controls.Add(this.maskedTextBox_templateGPF);
            this.groupBox17.Controls.Add(this.button_editTemplateGPF);
            this.groupBox17.Location = new System.Drawing.Point(386, 6);
            this.groupBox17.Name = "groupBox17";
            this.groupBox17.Size = new System.Drawing.Size(378, 62);
            this.groupBox17.TabIndex = 1;
            this.groupBox17.Text = "Template GPF";
            this.groupBox17.TabStop = false;
            // 
            // maskedTextBox_templateGPF
            // 
            this.maskedTextBox_templateGPF.Location = new System.Drawing.Point(10, 26);
            this.maskedTextBox_templateGPF.Name = "maskedTextBox_templateGPF";
            this.maskedTextBox_templateGPF.Size = new System.Drawing.Size(256, 22);
            this.maskedTextBox_templateGPF.TabIndex = 0;
            this.maskedTextBox_templateGPF.ReadOnly = true;
            // 
            // button_editTemplateGPF
            // 
            this.button_editTemplateGPF.Location = new System.Drawing.Point(274, 23);
            this.button_editTemplateGPF.Name = "button_editTemplateGPF";
            this.button_editTemplateGPF.Size = new System.Drawing.Size(96, 26);
            this.button_editTemplateGPF.TabIndex = 1;
            this.button_editTemplateGPF.Text = "Edit...";
            this.button_editTemplateGPF.UseVisualStyleBackColor = true;
            this.button_editTemplateGPF.Click += new System.EventHandler(this.button_editTemplateGPF_Click);
            // 
            // groupBox18
            // 
            this.groupBox18.Controls.Add(this.gpfCommandtxt);
            this.groupBox18.Controls.Add(this.button_runPrepareGPF);
            this.groupBox18.Location = new System.Drawing.Point(386, 72);
            this.groupBox18.Name = "groupBox18";
            this.groupBox18.Size = new System.Drawing.Size(378, 150);
            this.groupBox18.TabIndex = 2;
            this.groupBox18.Text = "GPF Preparation Script";
            this.groupBox18.TabStop = false;
            // 
            // gpfCommandtxt
            // 
            this.gpfCommandtxt.Location = new System.Drawing.Point(10, 18);
            this.gpfCommandtxt.Name = "gpfCommandtxt";
            this.gpfCommandtxt.Size = new System.Drawing.Size(360, 90);
            this.gpfCommandtxt.TabIndex = 0;
            this.gpfCommandtxt.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gpfCommandtxt.StartLine = ((long)(0));
            this.gpfCommandtxt.ReadOnly = false;
            this.gpfCommandtxt.KeyDownHandler += new System.EventHandler(this.gpfCommandtxt_KeyDown);
            this.gpfCommandtxt.DataChanged += new System.EventHandler(this.gpfCommandtxt_DataChanged);
            // 
            // button_runPrepareGPF
            // 
            this.button_runPrepareGPF.Location = new System.Drawing.Point(10, 114);
            this.button_runPrepareGPF.Name = "button_runPrepareGPF";
            this.button_runPrepareGPF.Size = new System.Drawing.Size(150, 28);
            this.button_runPrepareGPF.TabIndex = 1;
            this.button_runPrepareGPF.Text = "Prepare GPF";
            this.button_runPrepareGPF.UseVisualStyleBackColor = true;
            this.button_runPrepareGPF.Click += new System.EventHandler(this.button_runPrepareGPF_Click);
            // 
            // groupBox25
            // 
            this.groupBox25.Controls.Add(this.txtBox_GPF);
            this.groupBox25.Controls.Add(this.buttonEditGPF);
            this.groupBox25.Location = new System.Drawing.Point(386, 226);
            this.groupBox25.Name = "groupBox25";
            this.groupBox25.Size = new System.Drawing.Size(378, 62);
            this.groupBox25.TabIndex = 3;
            this.groupBox25.Text = "Grid Parameter File";
            this.groupBox25.TabStop = false;
            // 
            // txtBox_GPF
            // 
            this.txtBox_GPF.Location = new System.Drawing.Point(10, 26);
            this.txtBox_GPF.Name = "txtBox_GPF";
            this.txtBox_GPF.Size = new System.Drawing.Size(256, 22);
            this.txtBox_GPF.TabIndex = 0;
            this.txtBox_GPF.ReadOnly = true;
            // 
            // buttonEditGPF
            // 
            this.buttonEditGPF.Location = new System.Drawing.Point(274, 23);
            this.buttonEditGPF.Name = "buttonEditGPF";
            this.buttonEditGPF.Size = new System.Drawing.Size(96, 26);
            this.buttonEditGPF.TabIndex = 1;
            this.buttonEditGPF.Text = "Edit...";
            this.buttonEditGPF.UseVisualStyleBackColor = true;
            this.buttonEditGPF.Click += new System.EventHandler(this.buttonEditGPF_Click);
            // 
            // groupBox26
            // 
            this.groupBox26.Controls.Add(this.button4);
            this.groupBox26.Controls.Add(this.textAutoGridOutput);
            this.groupBox26.Controls.Add(this.textAutoGridError);
            this.groupBox26.Location = new System.Drawing.Point(8, 290);
            this.groupBox26.Name = "groupBox26";
            this.groupBox26.Size = new System.Drawing.Size(756, 152);
            this.groupBox26.TabIndex = 4;
            this.groupBox26.Text = "AutoGrid";
            this.groupBox26.TabStop = false;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(10, 22);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(150, 28);
            this.button4.TabIndex = 0;
            this.button4.Text = "Run AutoGrid";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.buttonRunAutoGrid_Click);
            // 
            // textAutoGridOutput
            // 
            this.textAutoGridOutput.Multiline = true;
            this.textAutoGridOutput.ReadOnly = true;
            this.textAutoGridOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textAutoGridOutput.Location = new System.Drawing.Point(170, 22);
            this.textAutoGridOutput.Name = "textAutoGridOutput";
            this.textAutoGridOutput.Size = new System.Drawing.Size(284, 120);
            this.textAutoGridOutput.TabIndex = 1;
            // 
            // textAutoGridError
            // 
            this.textAutoGridError.Multiline = true;
            this.textAutoGridError.ReadOnly = true;
            this.textAutoGridError.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textAutoGridError.Location = new System.Drawing.Point(464, 22);
            this.textAutoGridError.Name = "textAutoGridError";
            this.textAutoGridError.Size = new System.Drawing.Size(284, 120);
            this.textAutoGridError.TabIndex = 2;
            // 
            // tabPrepareDPF
            // 
            this.tabPrepareDPF.Controls.Add(this.groupBox9);
            this.tabPrepareDPF.Controls.Add(this.groupBox10);
            this.tabPrepareDPF.Location = new System.Drawing.Point(4, 22);
            this.tabPrepareDPF.Name = "tabPrepareDPF";
            this.tabPrepareDPF.Padding = new System.Windows.Forms.Padding(3);
            this.tabPrepareDPF.Size = new System.Drawing.Size(772, 450);
            this.tabPrepareDPF.TabIndex = 4;
            this.tabPrepareDPF.Text = "Prepare DPF";
            this.tabPrepareDPF.UseVisualStyleBackColor = true;
            this.tabPrepareDPF.Enter += new System.EventHandler(this.tabPrepaareDPF_Enter);
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.Parameters);
            this.groupBox9.Controls.Add(this.groupBox19);
            this.groupBox9.Location = new System.Drawing.Point(8, 6);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(756, 164);
            this.groupBox9.TabIndex = 0;
            this.groupBox9.Text = "Docking Parameters";
            this.groupBox9.TabStop = false;
            // 
            // Parameters
            // 
            this.Parameters.Controls.Add(this.label1);
            this.Parameters.Controls.Add(this.numericUpDown_population);
            this.Parameters.Controls.Add(this.label2);
            this.Parameters.Controls.Add(this.numericUpDown_evaluations);
            this.Parameters.Controls.Add(this.label3);
            this.Parameters.Controls.Add(this.numericUpDown_generations);
            this.Parameters.Controls.Add(this.label4);
            this.Parameters.Controls.Add(this.numericUpDown_docking);
            this.Parameters.Location = new System.Drawing.Point(8, 18);
            this.Parameters.Name = "Parameters";
            this.Parameters.Size = new System.Drawing.Size(370, 138);
            this.Parameters.TabIndex = 0;
            this.Parameters.Text = "Genetic Algorithm";
            this.Parameters.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.Text = "Population size";
            // 
            // numericUpDown_population
            // 
            this.numericUpDown_population.Location = new System.Drawing.Point(200, 20);
            this.numericUpDown_population.Name = "numericUpDown_population";
            this.numericUpDown_population.Size = new System.Drawing.Size(160, 22);
            this.numericUpDown_population.TabIndex = 0;
            this.numericUpDown_population.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numericUpDown_population.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_population.Value = new decimal(new int[] { 150, 0, 0, 0 });
            this.numericUpDown_population.ValueChanged += new System.EventHandler(this.numericUpDown_population_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 13);
            this.label2.Text = "Energy evaluations";
            // 
            // numericUpDown_evaluations
            // 
            this.numericUpDown_evaluations.Location = new System.Drawing.Point(200, 48);
            this.numericUpDown_evaluations.Name = "numericUpDown_evaluations";
            this.numericUpDown_evaluations.Size = new System.Drawing.Size(160, 22);
            this.numericUpDown_evaluations.TabIndex = 1;
            this.numericUpDown_evaluations.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
            this.numericUpDown_evaluations.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_evaluations.Value = new decimal(new int[] { 2500000, 0, 0, 0 });
            this.numericUpDown_evaluations.ValueChanged += new System.EventHandler(this.numericUpDown_evaluations_ValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 13);
            this.label3.Text = "Generations";
            // 
            // numericUpDown_generations
            // 
            this.numericUpDown_generations.Location = new System.Drawing.Point(200, 76);
            this.numericUpDown_generations.Name = "numericUpDown_generations";
            this.numericUpDown_generations.Size = new System.Drawing.Size(160, 22);
            this.numericUpDown_generations.TabIndex = 2;
            this.numericUpDown_generations.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            this.numericUpDown_generations.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_generations.Value = new decimal(new int[] { 27000, 0, 0, 0 });
            this.numericUpDown_generations.ValueChanged += new System.EventHandler(this.numericUpDown_generations_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 13);
            this.label4.Text = "Docking runs";
            // 
            // numericUpDown_docking
            // 
            this.numericUpDown_docking.Location = new System.Drawing.Point(200, 104);
            this.numericUpDown_docking.Name = "numericUpDown_docking";
            this.numericUpDown_docking.Size = new System.Drawing.Size(160, 22);
            this.numericUpDown_docking.TabIndex = 3;
            this.numericUpDown_docking.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDown_docking.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_docking.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this.numericUpDown_docking.ValueChanged += new System.EventHandler(this.numericUpDown_docking_ValueChanged);
            // 
            // groupBox19
            // 
            this.groupBox19.Controls.Add(this.maskedTextBox_template_dpf);
            this.groupBox19.Controls.Add(this.button_editTemplateDPF);
            this.groupBox19.Location = new System.Drawing.Point(386, 18);
            this.groupBox19.Name = "groupBox19";
            this.groupBox19.Size = new System.Drawing.Size(362, 62);
            this.groupBox19.TabIndex = 1;
            this.groupBox19.Text = "Template DPF";
            this.groupBox19.TabStop = false;
            // 
            // maskedTextBox_template_dpf
            // 
            this.maskedTextBox_template_dpf.Location = new System.Drawing.Point(10, 26);
            this.maskedTextBox_template_dpf.Name = "maskedTextBox_template_dpf";
            this.maskedTextBox_template_dpf.Size = new System.Drawing.Size(240, 22);
            this.maskedTextBox_template_dpf.TabIndex = 0;
            this.maskedTextBox_template_dpf.ReadOnly = true;
            // 
            // button_editTemplateDPF
            // 
            this.button_editTemplateDPF.Location = new System.Drawing.Point(258, 23);
            this.button_editTemplateDPF.Name = "button_editTemplateDPF";
            this.button_editTemplateDPF.Size = new System.Drawing.Size(96, 26);
            this.button_editTemplateDPF.TabIndex = 1;
            this.button_editTemplateDPF.Text = "Edit...";
            this.button_editTemplateDPF.UseVisualStyleBackColor = true;
            this.button_editTemplateDPF.Click += new System.EventHandler(this.button_editTemplateDPF_Click);
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.ligandDPFCommandText);
            this.groupBox10.Controls.Add(this.button_prepareDPF);
            this.groupBox10.Location = new System.Drawing.Point(8, 176);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new System.Drawing.Size(756, 266);
            this.groupBox10.TabIndex = 1;
            this.groupBox10.Text = "DPF Preparation Script";
            this.groupBox10.TabStop = false;
            // 
            // ligandDPFCommandText
            // 
            this.ligandDPFCommandText.Location = new System.Drawing.Point(10, 20);
            this.ligandDPFCommandText.Name = "ligandDPFCommandText";
            this.ligandDPFCommandText.Size = new System.Drawing.Size(736, 200);
            this.ligandDPFCommandText.TabIndex = 0;
            this.ligandDPFCommandText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ligandDPFCommandText.StartLine = ((long)(0));
            this.ligandDPFCommandText.ReadOnly = false;
            this.ligandDPFCommandText.KeyDownHandler += new System.EventHandler(this.ligandDPFCommandText_KeyDown);
            this.ligandDPFCommandText.DataChanged += new System.EventHandler(this.ligandDPFCommandText_DataChanged);
            // 
            // button_prepareDPF
            // 
            this.button_prepareDPF.Location = new System.Drawing.Point(10, 228);
            this.button_prepareDPF.Name = "button_prepareDPF";
            this.button_prepareDPF.Size = new System.Drawing.Size(150, 30);
            this.button_prepareDPF.TabIndex = 1;
            this.button_prepareDPF.Text = "Prepare DPF";
            this.button_prepareDPF.UseVisualStyleBackColor = true;
            this.button_prepareDPF.Click += new System.EventHandler(this.button_prepareDPF_Click);
            // 
            // tabRunAutoDock
            // 
            this.tabRunAutoDock.Controls.Add(this.groupBox11);
            this.tabRunAutoDock.Location = new System.Drawing.Point(4, 22);
            this.tabRunAutoDock.Name = "tabRunAutoDock";
            this.tabRunAutoDock.Padding = new System.Windows.Forms.Padding(3);
            this.tabRunAutoDock.Size = new System.Drawing.Size(772, 450);
            this.tabRunAutoDock.TabIndex = 5;
            this.tabRunAutoDock.Text = "Run AutoDock";
            this.tabRunAutoDock.UseVisualStyleBackColor = true;
            this.tabRunAutoDock.Enter += new System.EventHandler(this.tabPrepaareDPF_Enter);
            // 
            // groupBox11
            // 
            this.groupBox11.Controls.Add(this.groupBox6);
            this.groupBox11.Controls.Add(this.groupBox7);
            this.groupBox11.Controls.Add(this.groupBox20);
            this.groupBox11.Controls.Add(this.groupBox21);
            this.groupBox11.Location = new System.Drawing.Point(8, 6);
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.Size = new System.Drawing.Size(756, 436);
            this.groupBox11.TabIndex = 0;
            this.groupBox11.Text = "Docking";
            this.groupBox11.TabStop = false;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.listBox_Ligands);
            this.groupBox6.Location = new System.Drawing.Point(8, 18);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(320, 410);
            this.groupBox6.TabIndex = 0;
            this.groupBox6.Text = "Ligands";
            this.groupBox6.TabStop = false;
            // 
            // listBox_Ligands
            // 
            this.listBox_Ligands.FormattingEnabled = true;
            this.listBox_Ligands.Location = new System.Drawing.Point(10, 20);
            this.listBox_Ligands.Name = "listBox_Ligands";
            this.listBox_Ligands.Size = new System.Drawing.Size(300, 380);
            this.listBox_Ligands.TabIndex = 0;
            this.listBox_Ligands.SelectedIndexChanged += new System.EventHandler(this.listBox_Ligands_SelectedIndexChanged);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.maskedTextBox_editDPF);
            this.groupBox7.Controls.Add(this.buttonEditDPF);
            this.groupBox7.Location = new System.Drawing.Point(336, 18);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(412, 62);
            this.groupBox7.TabIndex = 1;
            this.groupBox7.Text = "Docking Parameter File";
            this.groupBox7.TabStop = false;
            // 
            // maskedTextBox_editDPF
            // 
            this.maskedTextBox_editDPF.Location = new System.Drawing.Point(10, 26);
            this.maskedTextBox_editDPF.Name = "maskedTextBox_editDPF";
            this.maskedTextBox_editDPF.Size = new System.Drawing.Size(290, 22);
            this.maskedTextBox_editDPF.TabIndex = 0;
            this.maskedTextBox_editDPF.ReadOnly = true;
            // 
            // buttonEditDPF
            // 
            this.buttonEditDPF.Location = new System.Drawing.Point(308, 23);
            this.buttonEditDPF.Name = "buttonEditDPF";
            this.buttonEditDPF.Size = new System.Drawing.Size(96, 26);
            this.buttonEditDPF.TabIndex = 1;
            this.buttonEditDPF.Text = "Edit...";
            this.buttonEditDPF.UseVisualStyleBackColor = true;
            this.buttonEditDPF.Click += new System.EventHandler(this.buttonEditDPF_Click);
            // 
            // groupBox20
            // 
            this.groupBox20.Controls.Add(this.buttonRunAutoDock);
            this.groupBox20.Location = new System.Drawing.Point(336, 86);
            this.groupBox20.Name = "groupBox20";
            this.groupBox20.Size = new System.Drawing.Size(412, 72);
            this.groupBox20.TabIndex = 2;
            this.groupBox20.Text = "Run";
            this.groupBox20.TabStop = false;
            // 
            // buttonRunAutoDock
            // 
            this.buttonRunAutoDock.Location = new System.Drawing.Point(10, 24);
            this.buttonRunAutoDock.Name = "buttonRunAutoDock";
            this.buttonRunAutoDock.Size = new System.Drawing.Size(200, 34);
            this.buttonRunAutoDock.TabIndex = 0;
            this.buttonRunAutoDock.Text = "Run AutoDock";
            this.buttonRunAutoDock.UseVisualStyleBackColor = true;
            this.buttonRunAutoDock.Click += new System.EventHandler(this.buttonRunAutoDock_Click);
            // 
            // groupBox21
            // 
            this.groupBox21.Controls.Add(this.scriptEditor2);
            this.groupBox21.Location = new System.Drawing.Point(336, 164);
            this.groupBox21.Name = "groupBox21";
            this.groupBox21.Size = new System.Drawing.Size(412, 150);
            this.groupBox21.TabIndex = 3;
            this.groupBox21.Text = "Script";
            this.groupBox21.TabStop = false;
            // Declared, and used by no code: kept hidden.
            this.groupBox21.Visible = false;
            // 
            // scriptEditor2
            // 
            this.scriptEditor2.Location = new System.Drawing.Point(10, 20);
            this.scriptEditor2.Name = "scriptEditor2";
            this.scriptEditor2.Size = new System.Drawing.Size(392, 120);
            this.scriptEditor2.TabIndex = 0;
            this.scriptEditor2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.scriptEditor2.StartLine = ((long)(0));
            this.scriptEditor2.ReadOnly = false;
            // 
            // tabGeneral
            // 
            this.tabGeneral.Controls.Add(this.groupBox23);
            this.tabGeneral.Controls.Add(this.groupBox_WorkingDir);
            this.tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabGeneral.Size = new System.Drawing.Size(772, 450);
            this.tabGeneral.TabIndex = 6;
            this.tabGeneral.Text = "General";
            this.tabGeneral.UseVisualStyleBackColor = true;
            // 
            // groupBox23
            // 
            this.groupBox23.Controls.Add(this.groupbox_AtodockPath);
            this.groupBox23.Controls.Add(this.groupBox2);
            this.groupBox23.Location = new System.Drawing.Point(8, 6);
            this.groupBox23.Name = "groupBox23";
            this.groupBox23.Size = new System.Drawing.Size(756, 340);
            this.groupBox23.TabIndex = 0;
            this.groupBox23.Text = "Installation";
            this.groupBox23.TabStop = false;
            // 
            // groupbox_AtodockPath
            // 
            this.groupbox_AtodockPath.Controls.Add(this.button_SetAutoDockPath);
            this.groupbox_AtodockPath.Controls.Add(this.linkLabel_downloadAutoDock);
            this.groupbox_AtodockPath.Controls.Add(this.dataGridView1);
            this.groupbox_AtodockPath.Location = new System.Drawing.Point(8, 18);
            this.groupbox_AtodockPath.Name = "groupbox_AtodockPath";
            this.groupbox_AtodockPath.Size = new System.Drawing.Size(740, 128);
            this.groupbox_AtodockPath.TabIndex = 0;
            this.groupbox_AtodockPath.Text = "AutoDock";
            this.groupbox_AtodockPath.TabStop = false;
            // 
            // button_SetAutoDockPath
            // 
            this.button_SetAutoDockPath.Location = new System.Drawing.Point(10, 20);
            this.button_SetAutoDockPath.Name = "button_SetAutoDockPath";
            this.button_SetAutoDockPath.Size = new System.Drawing.Size(180, 28);
            this.button_SetAutoDockPath.TabIndex = 0;
            this.button_SetAutoDockPath.Text = "Set AutoDock Path...";
            this.button_SetAutoDockPath.UseVisualStyleBackColor = true;
            this.button_SetAutoDockPath.Click += new System.EventHandler(this.button_SetAutoDockPath_Click);
            // 
            // linkLabel_downloadAutoDock
            // 
            this.linkLabel_downloadAutoDock.AutoSize = true;
            this.linkLabel_downloadAutoDock.Location = new System.Drawing.Point(560, 27);
            this.linkLabel_downloadAutoDock.Name = "linkLabel_downloadAutoDock";
            this.linkLabel_downloadAutoDock.Size = new System.Drawing.Size(133, 13);
            this.linkLabel_downloadAutoDock.TabIndex = 1;
            this.linkLabel_downloadAutoDock.Text = "Download AutoDock 4.2.3";
            this.linkLabel_downloadAutoDock.TabStop = true;
            this.linkLabel_downloadAutoDock.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_downloadAutoDock_LinkClicked);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ad_executables,
            this.ad_script_path_grid,
            this.ad_status_grid});
            this.dataGridView1.Location = new System.Drawing.Point(10, 54);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(720, 66);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.ReadOnly = true;
            // 
            // ad_executables
            // 
            this.ad_executables.HeaderText = "Executable";
            this.ad_executables.Name = "ad_executables";
            this.ad_executables.ReadOnly = true;
            this.ad_executables.Width = 110;
            // 
            // ad_script_path_grid
            // 
            this.ad_script_path_grid.HeaderText = "Path";
            this.ad_script_path_grid.Name = "ad_script_path_grid";
            this.ad_script_path_grid.ReadOnly = true;
            this.ad_script_path_grid.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            // 
            // ad_status_grid
            // 
            this.ad_status_grid.HeaderText = "Status";
            this.ad_status_grid.Name = "ad_status_grid";
            this.ad_status_grid.ReadOnly = true;
            this.ad_status_grid.Width = 90;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.button_SetAutoDockToolsDirectory);
            this.groupBox2.Controls.Add(this.linkLabel_downloadADT);
            this.groupBox2.Controls.Add(this.dataGridView2);
            this.groupBox2.Location = new System.Drawing.Point(8, 150);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(740, 182);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.Text = "AutoDockTools";
            this.groupBox2.TabStop = false;
            // 
            // button_SetAutoDockToolsDirectory
            // 
            this.button_SetAutoDockToolsDirectory.Location = new System.Drawing.Point(10, 20);
            this.button_SetAutoDockToolsDirectory.Name = "button_SetAutoDockToolsDirectory";
            this.button_SetAutoDockToolsDirectory.Size = new System.Drawing.Size(180, 28);
            this.button_SetAutoDockToolsDirectory.TabIndex = 0;
            this.button_SetAutoDockToolsDirectory.Text = "Set AutoDockTools Path...";
            this.button_SetAutoDockToolsDirectory.UseVisualStyleBackColor = true;
            this.button_SetAutoDockToolsDirectory.Click += new System.EventHandler(this.button_SetAutoDockToolsDirectory_Click);
            // 
            // linkLabel_downloadADT
            // 
            this.linkLabel_downloadADT.AutoSize = true;
            this.linkLabel_downloadADT.Location = new System.Drawing.Point(560, 27);
            this.linkLabel_downloadADT.Name = "linkLabel_downloadADT";
            this.linkLabel_downloadADT.Size = new System.Drawing.Size(159, 13);
            this.linkLabel_downloadADT.TabIndex = 1;
            this.linkLabel_downloadADT.Text = "Download AutoDockTools 1.5.4";
            this.linkLabel_downloadADT.TabStop = true;
            this.linkLabel_downloadADT.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_downloadADT_LinkClicked);
            // 
            // dataGridView2
            // 
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.RowHeadersVisible = false;
            this.dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ad_scripts_grid,
            this.ad_mglscripts_path,
            this.ad_scripts_status_grid});
            this.dataGridView2.Location = new System.Drawing.Point(10, 54);
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.Size = new System.Drawing.Size(720, 120);
            this.dataGridView2.TabIndex = 2;
            this.dataGridView2.ReadOnly = true;
            // 
            // ad_scripts_grid
            // 
            this.ad_scripts_grid.HeaderText = "Script";
            this.ad_scripts_grid.Name = "ad_scripts_grid";
            this.ad_scripts_grid.ReadOnly = true;
            this.ad_scripts_grid.Width = 200;
            // 
            // ad_mglscripts_path
            // 
            this.ad_mglscripts_path.HeaderText = "Folder";
            this.ad_mglscripts_path.Name = "ad_mglscripts_path";
            this.ad_mglscripts_path.ReadOnly = true;
            this.ad_mglscripts_path.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            // 
            // ad_scripts_status_grid
            // 
            this.ad_scripts_status_grid.HeaderText = "Status";
            this.ad_scripts_status_grid.Name = "ad_scripts_status_grid";
            this.ad_scripts_status_grid.ReadOnly = true;
            this.ad_scripts_status_grid.Width = 90;
            // 
            // groupBox_WorkingDir
            // 
            this.groupBox_WorkingDir.Controls.Add(this.textBox_WorkingDirectory);
            this.groupBox_WorkingDir.Controls.Add(this.button_ChangeWorkingDirectory);
            this.groupBox_WorkingDir.Controls.Add(this.button_browseWorkFolder);
            this.groupBox_WorkingDir.Location = new System.Drawing.Point(8, 352);
            this.groupBox_WorkingDir.Name = "groupBox_WorkingDir";
            this.groupBox_WorkingDir.Size = new System.Drawing.Size(756, 62);
            this.groupBox_WorkingDir.TabIndex = 1;
            this.groupBox_WorkingDir.Text = "Work Folder";
            this.groupBox_WorkingDir.TabStop = false;
            // 
            // textBox_WorkingDirectory
            // 
            this.textBox_WorkingDirectory.Location = new System.Drawing.Point(10, 26);
            this.textBox_WorkingDirectory.Name = "textBox_WorkingDirectory";
            this.textBox_WorkingDirectory.Size = new System.Drawing.Size(530, 22);
            this.textBox_WorkingDirectory.TabIndex = 0;
            this.textBox_WorkingDirectory.ReadOnly = true;
            // 
            // button_ChangeWorkingDirectory
            // 
            this.button_ChangeWorkingDirectory.Location = new System.Drawing.Point(548, 23);
            this.button_ChangeWorkingDirectory.Name = "button_ChangeWorkingDirectory";
            this.button_ChangeWorkingDirectory.Size = new System.Drawing.Size(96, 26);
            this.button_ChangeWorkingDirectory.TabIndex = 1;
            this.button_ChangeWorkingDirectory.Text = "Change...";
            this.button_ChangeWorkingDirectory.UseVisualStyleBackColor = true;
            this.button_ChangeWorkingDirectory.Click += new System.EventHandler(this.button_ChangeWorkingDirectory_Click);
            // 
            // button_browseWorkFolder
            // 
            this.button_browseWorkFolder.Location = new System.Drawing.Point(650, 23);
            this.button_browseWorkFolder.Name = "button_browseWorkFolder";
            this.button_browseWorkFolder.Size = new System.Drawing.Size(96, 26);
            this.button_browseWorkFolder.TabIndex = 2;
            this.button_browseWorkFolder.Text = "Open";
            this.button_browseWorkFolder.UseVisualStyleBackColor = true;
            this.button_browseWorkFolder.Click += new System.EventHandler(this.button_browseWorkFolder_Click);
            // 
            // groupBox22
            // 
            this.groupBox22.Controls.Add(this.statusTxtBox);
            this.groupBox22.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox22.Location = new System.Drawing.Point(0, 0);
            this.groupBox22.Name = "groupBox22";
            this.groupBox22.Size = new System.Drawing.Size(780, 204);
            this.groupBox22.TabIndex = 0;
            this.groupBox22.Text = "Status";
            this.groupBox22.TabStop = false;
            // 
            // statusTxtBox
            // 
            this.statusTxtBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusTxtBox.Location = new System.Drawing.Point(3, 16);
            this.statusTxtBox.Name = "statusTxtBox";
            this.statusTxtBox.Size = new System.Drawing.Size(774, 185);
            this.statusTxtBox.TabIndex = 0;
            this.statusTxtBox.Text = "";
            this.statusTxtBox.ReadOnly = true;
            this.statusTxtBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.statusTxtBox_MouseUp);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button_saveLog);
            this.panel1.Controls.Add(this.button6);
            this.panel1.Controls.Add(this.buttonClose);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 204);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(780, 36);
            this.panel1.TabIndex = 1;
            // 
            // button_saveLog
            // 
            this.button_saveLog.Location = new System.Drawing.Point(6, 5);
            this.button_saveLog.Name = "button_saveLog";
            this.button_saveLog.Size = new System.Drawing.Size(110, 26);
            this.button_saveLog.TabIndex = 0;
            this.button_saveLog.Text = "Save Log";
            this.button_saveLog.UseVisualStyleBackColor = true;
            this.button_saveLog.Click += new System.EventHandler(this.button_saveLog_Click);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(122, 5);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(110, 26);
            this.button6.TabIndex = 1;
            this.button6.Text = "Clear Log";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(664, 5);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(110, 26);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click_1);
            // 
            // AutoDockUI
            // 
            this.ClientSize = new System.Drawing.Size(780, 720);
            this.Controls.Add(this.splitContainer1);
            this.Name = "AutoDockUI";
            this.Text = "AutoDock Interface";
            this.Load += new System.EventHandler(this.AutoDockUI_Load);
            this.Shown += new System.EventHandler(this.AutoDockUI_Shown);
            this.contextMenuStrip1.ResumeLayout(false);
            this.groupBox_WorkingDir.ResumeLayout(false);
            this.groupBox_WorkingDir.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupbox_AtodockPath.ResumeLayout(false);
            this.groupbox_AtodockPath.PerformLayout();
            this.groupBox23.ResumeLayout(false);
            this.groupBox23.PerformLayout();
            this.groupBox21.ResumeLayout(false);
            this.groupBox21.PerformLayout();
            this.groupBox20.ResumeLayout(false);
            this.groupBox20.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox11.ResumeLayout(false);
            this.groupBox11.PerformLayout();
            this.groupBox10.ResumeLayout(false);
            this.groupBox10.PerformLayout();
            this.groupBox19.ResumeLayout(false);
            this.groupBox19.PerformLayout();
            this.Parameters.ResumeLayout(false);
            this.Parameters.PerformLayout();
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.groupBox26.ResumeLayout(false);
            this.groupBox26.PerformLayout();
            this.groupBox25.ResumeLayout(false);
            this.groupBox25.PerformLayout();
            this.groupBox18.ResumeLayout(false);
            this.groupBox18.PerformLayout();
            this.groupBox17.ResumeLayout(false);
            this.groupBox17.PerformLayout();
            this.groupBox16.ResumeLayout(false);
            this.groupBox16.PerformLayout();
            this.groupBox15.ResumeLayout(false);
            this.groupBox15.PerformLayout();
            this.groupBox14.ResumeLayout(false);
            this.groupBox14.PerformLayout();
            this.groupBox13.ResumeLayout(false);
            this.groupBox13.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.groupBox22.ResumeLayout(false);
            this.groupBox22.PerformLayout();
            this.tabGeneral.ResumeLayout(false);
            this.tabGeneral.PerformLayout();
            this.tabRunAutoDock.ResumeLayout(false);
            this.tabRunAutoDock.PerformLayout();
            this.tabPrepareDPF.ResumeLayout(false);
            this.tabPrepareDPF.PerformLayout();
            this.tabPrepareGPF.ResumeLayout(false);
            this.tabPrepareGPF.PerformLayout();
            this.tabDefineGroup.ResumeLayout(false);
            this.tabDefineGroup.PerformLayout();
            this.tabLigand.ResumeLayout(false);
            this.tabLigand.PerformLayout();
            this.tabReceptor.ResumeLayout(false);
            this.tabReceptor.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_docking)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_generations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_evaluations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_population)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_numberOfPointsZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_numberOfPointsY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_numberOfPointsX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_centerZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_centerY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_centerX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher_WorkFolderEmpty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
