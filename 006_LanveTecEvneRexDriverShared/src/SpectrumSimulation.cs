/*
 * Holds a Windows Forms dialog that edits the settings of a shared SpectrumSimulator, and the
 * simulator that turns a set of peaks (position to height) into an evenly sampled, broadened
 * spectrum. The dialog's constructor loads the simulator's public fields into its controls, and
 * the OK button pushes the edited values back through OnHide and SetParams. CreatePlotConv reads
 * those same fields, so any settings change must happen before a plot is built. It converts the
 * peaks into the display unit, asks GetFreqRange for the sampling grid, sums a Lorentzian or
 * Gaussian per peak at every grid point, then normalizes the samples and trims the flat edges.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Dialog bound to one SpectrumSimulator instance; the constructor loads the settings, Cancel
	/// discards them and OK writes them back.
	/// </summary>
	public class SpectrumSimulationPanel : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button butClose;
        private System.Windows.Forms.Button butCancel;
        private System.Windows.Forms.RadioButton rdoLorentzian;
        private System.Windows.Forms.RadioButton rdoGaussian;
        private System.Windows.Forms.GroupBox grpFunctionType;
        private System.Windows.Forms.GroupBox grpEnergyUnit;
        private System.Windows.Forms.RadioButton rdoEnergyEv;
        private System.Windows.Forms.RadioButton rdoEnergyNm;
        private System.Windows.Forms.RadioButton rdoEnergyWaveNumber;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblSpectrumPeakWidth;
        private System.Windows.Forms.Label lblSpectrumPeakWidthUnits;
        private System.Windows.Forms.NumericUpDown numSpectrumPeakWidth;
        private System.Windows.Forms.GroupBox grpNormalization;
        private System.Windows.Forms.RadioButton rdoNormMax;
        private System.Windows.Forms.RadioButton rdoNormSurf;
        private System.Windows.Forms.RadioButton rdoNormAbs;
        /// <summary>
        /// Copy of the simulator's width taken before InitializeComponent, so it survives the unit
        /// radios resetting the numeric box during setup.
        /// </summary>
        private double peakWidth;
        /// <summary>
        /// Shared instance: read in the constructor and written only in OnHide.
        /// </summary>
        private SpectrumSimulator simulator;

        public SpectrumSimulationPanel(SpectrumSimulator _simulator)
        {
            simulator = _simulator;
            peakWidth = simulator.peakWidth;
            InitializeComponent();
            //order of building radio button's checked property is very important to get the right checked
            //status
            rdoLorentzian.Enabled = rdoGaussian.Enabled = true;
            // The designer leaves Lorentzian checked, so checking Gaussian here unchecks it
            // through the group box; a false result leaves Lorentzian selected.
            rdoGaussian.Checked = simulator.functionType == SpectrumSimulationFunctionType.kGaussian;
            rdoEnergyEv.Enabled = rdoEnergyNm.Enabled = rdoEnergyWaveNumber.Enabled = true;
            // Checking a unit radio raises energyUnit_CheckedChanged, which overwrites the width
            // with that unit's default. For kNm the designer already checked Wavelength, so
            // nothing fires and the label stays "nm".
            switch (simulator.energyUnits)
            {
                case SpectrumSimulationEnergyUnits.kEv:
                    rdoEnergyEv.Checked = true;
                    break;
                case SpectrumSimulationEnergyUnits.kNm:
                    rdoEnergyNm.Checked = true;
                    break;
                case SpectrumSimulationEnergyUnits.kWaveNumber:
                    rdoEnergyWaveNumber.Checked = true;
                    break;
            }
            switch (simulator.normalizeTo)
            {
                case SpectrumSimulationNormalizeTo.kNothing:
                    rdoNormAbs.Checked = true;
                    break;
                case SpectrumSimulationNormalizeTo.kMaxPeak:
                    rdoNormMax.Checked = true;
                    break;
                case SpectrumSimulationNormalizeTo.kSurface:
                    rdoNormSurf.Checked = true;
                    break;
            }
            // Applied after the radios so the stored width wins over unit defaults; it must lie in
            // the control's 0 to 50000 range or NumericUpDown throws ArgumentOutOfRangeException.
            numSpectrumPeakWidth.Value = (decimal)peakWidth;

            // Wavelength is only offered for UV spectra.
            if (simulator.spectrumType != SpectrumSimulationSpType.kUV)
            {
                rdoEnergyNm.Enabled = false;
            }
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.butClose = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.grpFunctionType = new System.Windows.Forms.GroupBox();
            this.rdoLorentzian = new System.Windows.Forms.RadioButton();
            this.rdoGaussian = new System.Windows.Forms.RadioButton();
            this.grpEnergyUnit = new System.Windows.Forms.GroupBox();
            this.rdoEnergyEv = new System.Windows.Forms.RadioButton();
            this.rdoEnergyNm = new System.Windows.Forms.RadioButton();
            this.rdoEnergyWaveNumber = new System.Windows.Forms.RadioButton();
            this.lblSpectrumPeakWidth = new System.Windows.Forms.Label();
            this.lblSpectrumPeakWidthUnits = new System.Windows.Forms.Label();
            this.numSpectrumPeakWidth = new System.Windows.Forms.NumericUpDown();
            this.grpNormalization = new System.Windows.Forms.GroupBox();
            this.rdoNormAbs = new System.Windows.Forms.RadioButton();
            this.rdoNormMax = new System.Windows.Forms.RadioButton();
            this.rdoNormSurf = new System.Windows.Forms.RadioButton();
            this.panel2.SuspendLayout();
            this.grpFunctionType.SuspendLayout();
            this.grpEnergyUnit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSpectrumPeakWidth)).BeginInit();
            this.grpNormalization.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(310, 296);
            this.panel1.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.butClose);
            this.panel2.Controls.Add(this.butCancel);
            this.panel2.Controls.Add(this.grpFunctionType);
            this.panel2.Controls.Add(this.grpEnergyUnit);
            this.panel2.Controls.Add(this.lblSpectrumPeakWidth);
            this.panel2.Controls.Add(this.lblSpectrumPeakWidthUnits);
            this.panel2.Controls.Add(this.numSpectrumPeakWidth);
            this.panel2.Controls.Add(this.grpNormalization);
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(310, 296);
            this.panel2.TabIndex = 0;
            this.panel2.TabStop = true;
            // 
            // butClose
            // 
            this.butClose.Location = new System.Drawing.Point(60, 265);
            this.butClose.Name = "butClose";
            this.butClose.Size = new System.Drawing.Size(38, 22);
            this.butClose.TabIndex = 0;
            this.butClose.Text = "OK";
            this.butClose.Click += new System.EventHandler(this.butOK_Click);
            // 
            // butCancel
            // 
            this.butCancel.Location = new System.Drawing.Point(120, 265);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(60, 22);
            this.butCancel.TabIndex = 0;
            this.butCancel.Text = "Cancel";
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // grpFunctionType
            // 
            this.grpFunctionType.Controls.Add(this.rdoLorentzian);
            this.grpFunctionType.Controls.Add(this.rdoGaussian);
            this.grpFunctionType.Location = new System.Drawing.Point(3, 14);
            this.grpFunctionType.Name = "grpFunctionType";
            this.grpFunctionType.Size = new System.Drawing.Size(224, 60);
            this.grpFunctionType.TabIndex = 15;
            this.grpFunctionType.TabStop = false;
            this.grpFunctionType.Text = "Function Type";
            // 
            // rdoLorentzian
            // 
            this.rdoLorentzian.BackColor = System.Drawing.SystemColors.Control;
            this.rdoLorentzian.Checked = true;
            this.rdoLorentzian.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoLorentzian.Location = new System.Drawing.Point(8, 16);
            this.rdoLorentzian.Name = "rdoLorentzian";
            this.rdoLorentzian.Size = new System.Drawing.Size(208, 16);
            this.rdoLorentzian.TabIndex = 11;
            this.rdoLorentzian.TabStop = true;
            this.rdoLorentzian.Text = "Lorentzian";
            this.rdoLorentzian.UseVisualStyleBackColor = false;
            // 
            // rdoGaussian
            // 
            this.rdoGaussian.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoGaussian.Location = new System.Drawing.Point(8, 32);
            this.rdoGaussian.Name = "rdoGaussian";
            this.rdoGaussian.Size = new System.Drawing.Size(208, 16);
            this.rdoGaussian.TabIndex = 10;
            this.rdoGaussian.Text = "Gaussian";
            // 
            // grpEnergyUnit
            // 
            this.grpEnergyUnit.Controls.Add(this.rdoEnergyNm);
            this.grpEnergyUnit.Controls.Add(this.rdoEnergyEv);
            this.grpEnergyUnit.Controls.Add(this.rdoEnergyWaveNumber);
            this.grpEnergyUnit.Location = new System.Drawing.Point(3, 85);
            this.grpEnergyUnit.Name = "grpEnergyUnit";
            this.grpEnergyUnit.Size = new System.Drawing.Size(224, 70);
            this.grpEnergyUnit.TabIndex = 25;
            this.grpEnergyUnit.TabStop = false;
            this.grpEnergyUnit.Text = "Units";
            // 
            // rdoEnergyNm
            // 
            this.rdoEnergyNm.BackColor = System.Drawing.SystemColors.Control;
            this.rdoEnergyNm.Checked = true;
            this.rdoEnergyNm.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoEnergyNm.Location = new System.Drawing.Point(8, 16);
            this.rdoEnergyNm.Name = "rdoEnergyNm";
            this.rdoEnergyNm.Size = new System.Drawing.Size(208, 16);
            this.rdoEnergyNm.TabIndex = 22;
            this.rdoEnergyNm.TabStop = true;
            this.rdoEnergyNm.Text = "Wavelength";
            this.rdoEnergyNm.UseVisualStyleBackColor = false;
            this.rdoEnergyNm.CheckedChanged += new System.EventHandler(this.energyUnit_CheckedChanged);
            // 
            // rdoEnergyEv
            // 
            this.rdoEnergyEv.BackColor = System.Drawing.SystemColors.Control;
            this.rdoEnergyEv.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoEnergyEv.Location = new System.Drawing.Point(8, 32);
            this.rdoEnergyEv.Name = "rdoEnergyEv";
            this.rdoEnergyEv.Size = new System.Drawing.Size(208, 16);
            this.rdoEnergyEv.TabIndex = 21;
            this.rdoEnergyEv.TabStop = true;
            this.rdoEnergyEv.Text = "Electron Volts";
            this.rdoEnergyEv.UseVisualStyleBackColor = false;
            this.rdoEnergyEv.CheckedChanged += new System.EventHandler(this.energyUnit_CheckedChanged);
            // 
            // rdoEnergyWaveNumber
            // 
            this.rdoEnergyWaveNumber.BackColor = System.Drawing.SystemColors.Control;
            this.rdoEnergyWaveNumber.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoEnergyWaveNumber.Location = new System.Drawing.Point(8, 48);
            this.rdoEnergyWaveNumber.Name = "rdoEnergyWaveNumber";
            this.rdoEnergyWaveNumber.Size = new System.Drawing.Size(208, 16);
            this.rdoEnergyWaveNumber.TabIndex = 23;
            this.rdoEnergyWaveNumber.TabStop = true;
            this.rdoEnergyWaveNumber.Text = "Wavenumbers";
            this.rdoEnergyWaveNumber.UseVisualStyleBackColor = false;
            this.rdoEnergyWaveNumber.CheckedChanged += new System.EventHandler(this.energyUnit_CheckedChanged);
            // 
            // lblSpectrumPeakWidth
            // 
            this.lblSpectrumPeakWidth.Location = new System.Drawing.Point(8, 165);
            this.lblSpectrumPeakWidth.Name = "lblSpectrumPeakWidth";
            this.lblSpectrumPeakWidth.Size = new System.Drawing.Size(116, 18);
            this.lblSpectrumPeakWidth.TabIndex = 28;
            this.lblSpectrumPeakWidth.Text = "Spectrum peak width:";
            // 
            // lblSpectrumPeakWidthUnits
            // 
            this.lblSpectrumPeakWidthUnits.Location = new System.Drawing.Point(191, 166);
            this.lblSpectrumPeakWidthUnits.Name = "lblSpectrumPeakWidthUnits";
            this.lblSpectrumPeakWidthUnits.Size = new System.Drawing.Size(36, 21);
            this.lblSpectrumPeakWidthUnits.TabIndex = 29;
            this.lblSpectrumPeakWidthUnits.Text = "nm";
            // 
            // numSpectrumPeakWidth
            // 
            this.numSpectrumPeakWidth.DecimalPlaces = 2;
            this.numSpectrumPeakWidth.Location = new System.Drawing.Point(125, 163);
            this.numSpectrumPeakWidth.Maximum = new decimal(new int[] {
            50000,
            0,
            0,
            0});
            this.numSpectrumPeakWidth.Name = "numSpectrumPeakWidth";
            this.numSpectrumPeakWidth.Size = new System.Drawing.Size(60, 20);
            this.numSpectrumPeakWidth.TabIndex = 27;
            this.numSpectrumPeakWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numSpectrumPeakWidth.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // grpNormalization
            // 
            this.grpNormalization.Controls.Add(this.rdoNormAbs);
            this.grpNormalization.Controls.Add(this.rdoNormMax);
            this.grpNormalization.Controls.Add(this.rdoNormSurf);
            this.grpNormalization.Location = new System.Drawing.Point(3, 190);
            this.grpNormalization.Name = "grpNormalization";
            this.grpNormalization.Size = new System.Drawing.Size(224, 70);
            this.grpNormalization.TabIndex = 35;
            this.grpNormalization.TabStop = false;
            this.grpNormalization.Text = "Normalization";
            // 
            // rdoNormAbs
            // 
            this.rdoNormAbs.BackColor = System.Drawing.SystemColors.Control;
            this.rdoNormAbs.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoNormAbs.Location = new System.Drawing.Point(8, 16);
            this.rdoNormAbs.Name = "rdoNormAbs";
            this.rdoNormAbs.Size = new System.Drawing.Size(208, 16);
            this.rdoNormAbs.TabIndex = 31;
            this.rdoNormAbs.TabStop = true;
            this.rdoNormAbs.Text = "No normalization";
            this.rdoNormAbs.UseVisualStyleBackColor = false;
            // 
            // rdoNormMax
            // 
            this.rdoNormMax.BackColor = System.Drawing.SystemColors.Control;
            this.rdoNormMax.Checked = true;
            this.rdoNormMax.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoNormMax.Location = new System.Drawing.Point(8, 32);
            this.rdoNormMax.Name = "rdoNormMax";
            this.rdoNormMax.Size = new System.Drawing.Size(208, 16);
            this.rdoNormMax.TabIndex = 32;
            this.rdoNormMax.TabStop = true;
            this.rdoNormMax.Text = "Normalize to highest peak";
            this.rdoNormMax.UseVisualStyleBackColor = false;
            // 
            // rdoNormSurf
            // 
            this.rdoNormSurf.BackColor = System.Drawing.SystemColors.Control;
            this.rdoNormSurf.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rdoNormSurf.Location = new System.Drawing.Point(8, 48);
            this.rdoNormSurf.Name = "rdoNormSurf";
            this.rdoNormSurf.Size = new System.Drawing.Size(208, 16);
            this.rdoNormSurf.TabIndex = 33;
            this.rdoNormSurf.TabStop = true;
            this.rdoNormSurf.Text = "Normalize to unity surface";
            this.rdoNormSurf.UseVisualStyleBackColor = false;
            // 
            // SpectrumSimulationPanel
            // 
            this.ClientSize = new System.Drawing.Size(320, 296);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "SpectrumSimulationPanel";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Spectrum simulation";
            this.Load += new System.EventHandler(this.SpectrumSimulationPanel_Load);
            this.panel2.ResumeLayout(false);
            this.grpFunctionType.ResumeLayout(false);
            this.grpEnergyUnit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numSpectrumPeakWidth)).EndInit();
            this.grpNormalization.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void SpectrumSimulationPanel_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Shared by the three unit radios. It resets the width to the simulator's default for the
        /// selected unit, discarding any typed width; for a UV simulator, picking Wavenumbers sets
        /// 8000 and "cm-1". It can run for both the radio losing and the one gaining the check, but
        /// it reads the current state each time.
        /// </summary>
        private void energyUnit_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rdoEnergyEv.Checked)
            {
                lblSpectrumPeakWidthUnits.Text = "eV";
                numSpectrumPeakWidth.Value = (decimal)simulator.kDefaultWidth_eV;
            }
            else if (rdoEnergyNm.Checked)
            {
                lblSpectrumPeakWidthUnits.Text = "nm";
                numSpectrumPeakWidth.Value = (decimal)simulator.kDefaultWidth_Nm;
            }
            if (rdoEnergyWaveNumber.Checked)
            {
                lblSpectrumPeakWidthUnits.Text = "cm-1";
                numSpectrumPeakWidth.Value = (decimal)simulator.kDefaultWidth_cm;
            }
            // Widths under 0.1 get three decimals, so the IR/Raman eV default 0.01 still shows its
            // digit.
            numSpectrumPeakWidth.DecimalPlaces = (double)numSpectrumPeakWidth.Value >= 0.1 ? 2 : 3;
        }

        private void butOK_Click(object sender, System.EventArgs e)
        {
            this.Hide();//Do not allow button click event to get processed if the form is being
                //shown as ShowDialog is not working in ActiveDocument
            OnHide();
        }

        /// <summary>
        /// Hides without calling OnHide, so the simulator keeps its old settings while the controls
        /// keep the edits.
        /// </summary>
        private void butCancel_Click(object sender, System.EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Maps the radios to enums; an unchecked first choice falls back to the last one:
        /// Gaussian, Wavenumbers, or surface normalization.
        /// </summary>
        public void OnHide()
        {
            simulator.SetParams((double)numSpectrumPeakWidth.Value,
                rdoLorentzian.Checked ? SpectrumSimulationFunctionType.kLorentzian : SpectrumSimulationFunctionType.kGaussian,
                rdoEnergyEv.Checked ? SpectrumSimulationEnergyUnits.kEv : rdoEnergyNm.Checked ? SpectrumSimulationEnergyUnits.kNm : SpectrumSimulationEnergyUnits.kWaveNumber,
                rdoNormAbs.Checked ? SpectrumSimulationNormalizeTo.kNothing : rdoNormMax.Checked ? SpectrumSimulationNormalizeTo.kMaxPeak : SpectrumSimulationNormalizeTo.kSurface);
        }
    }
}
namespace LanveTec.EvneRex.DriverShared {
    /// <summary>
    /// Holds the broadening settings and per-unit defaults, and builds sampled spectra from peak
    /// lists.
    /// </summary>
    public class SpectrumSimulator {
        /// <summary>
        /// The four fields below are the settings read by CreatePlotConv and replaced by SetParams.
        /// </summary>
        public SpectrumSimulationFunctionType functionType;
        public SpectrumSimulationEnergyUnits energyUnits;
        public SpectrumSimulationNormalizeTo normalizeTo;
        public double peakWidth;
        /// <summary>
        /// Fixed at construction; it picks which default and resolution constants get copied.
        /// </summary>
        public SpectrumSimulationSpType spectrumType;
        /// <summary>
        /// Starting widths per unit, used by the dialog when the unit changes.
        /// </summary>
        public double kDefaultWidth_Nm;
        public double kDefaultWidth_eV;
        public double kDefaultWidth_cm;

        /// <summary>
        /// Sampling step per unit; CreatePlotConv hands the chosen one back to its caller.
        /// </summary>
        public double kResolution_Nm;
        public double kResolution_eV;
        public double kResolution_cm;
        /// <summary>
        /// UV defaults, with wavelength as the primary unit.
        /// </summary>
        private const double kUVDefaultWidth_Nm = 20;
        private const double kUVDefaultWidth_eV = 1;
        private const double kUVDefaultWidth_cm = 8000;
        /// <summary>
        /// Shared by kIR and kIRRaman.
        /// </summary>
        private const double kIRRamanDefaultWidth_Nm = 0.01;
        private const double kIRRamanDefaultWidth_eV = 0.01;
        private const double kIRRamanDefaultWidth_cm = 80;

        private const double kUVResolution_Nm = 0.05;
        private const double kUVResolution_eV = 0.005;
        private const double kUVResolution_cm = 40;
        private const double kIRRamanResolution_Nm = 0.001;
        private const double kIRRamanResolution_eV = 0.0002;
        private const double kIRRamanResolution_cm = 1;

        /// <summary>
        /// functionType is not set here and keeps its enum default. A type outside the three cases
        /// leaves every width and resolution at zero.
        /// </summary>
        public SpectrumSimulator(SpectrumSimulationSpType _spType) {
            spectrumType = _spType;
            switch(spectrumType) {
                case SpectrumSimulationSpType.kUV:
                    kDefaultWidth_cm = kUVDefaultWidth_cm;
                    kDefaultWidth_eV = kUVDefaultWidth_eV;
                    kDefaultWidth_Nm = kUVDefaultWidth_Nm;
                    kResolution_cm = kUVResolution_cm;
                    kResolution_eV = kUVResolution_eV;
                    kResolution_Nm = kUVResolution_Nm;
                    energyUnits = SpectrumSimulationEnergyUnits.kNm;
                    peakWidth = kDefaultWidth_Nm;
                    normalizeTo = SpectrumSimulationNormalizeTo.kMaxPeak;
                    break;
                // kIR and kIRRaman set identical values: wavenumber units, no normalization.
                case SpectrumSimulationSpType.kIR:
                    kDefaultWidth_cm = kIRRamanDefaultWidth_cm;
                    kDefaultWidth_eV = kIRRamanDefaultWidth_eV;
                    kDefaultWidth_Nm = kIRRamanDefaultWidth_Nm;
                    kResolution_cm = kIRRamanResolution_cm;
                    kResolution_eV = kIRRamanResolution_eV;
                    kResolution_Nm = kIRRamanResolution_Nm;
                    energyUnits = SpectrumSimulationEnergyUnits.kWaveNumber;
                    peakWidth = kDefaultWidth_cm;
                    normalizeTo = SpectrumSimulationNormalizeTo.kNothing;
                    break;
                case SpectrumSimulationSpType.kIRRaman:
                    kDefaultWidth_cm = kIRRamanDefaultWidth_cm;
                    kDefaultWidth_eV = kIRRamanDefaultWidth_eV;
                    kDefaultWidth_Nm = kIRRamanDefaultWidth_Nm;
                    kResolution_cm = kIRRamanResolution_cm;
                    kResolution_eV = kIRRamanResolution_eV;
                    kResolution_Nm = kIRRamanResolution_Nm;
                    energyUnits = SpectrumSimulationEnergyUnits.kWaveNumber;
                    peakWidth = kDefaultWidth_cm;
                    normalizeTo = SpectrumSimulationNormalizeTo.kNothing;
                    break;
            }
            
        }

        /// <summary>
        /// Stores the values unchanged, with no range checks.
        /// </summary>
        public void SetParams(double _peakWidth
                , SpectrumSimulationFunctionType _functionType
                , SpectrumSimulationEnergyUnits _energyUnits
                , SpectrumSimulationNormalizeTo _normalizeTo) {
            peakWidth = _peakWidth;
            functionType = _functionType;
            energyUnits = _energyUnits;
            normalizeTo = _normalizeTo;
        }

        /// <summary>
        /// peaks maps position (in inputUnits) to height. On return, resolution is the grid step
        /// and startPos the abscissa of the first returned sample. A negative startPos on input
        /// means start from the lowest peak, and minEndPos forces the grid to reach at least that
        /// position. yoff is added to every sample after normalization.
        /// </summary>
        public double[] CreatePlotConv(SortedDictionary<double, double> peaks
            , SpectrumSimulationEnergyUnits inputUnits
            , ref double resolution
            , ref double startPos
            , double minEndPos
            , double yoff) {
            // No samples: returns null and leaves the ref arguments unchanged.
            if (peaks.Count == 0)
                return null;
            // The step follows the display unit, not the input unit.
            switch (energyUnits) {
                case SpectrumSimulationEnergyUnits.kEv:
                    resolution = kResolution_eV;
                    break;
                case SpectrumSimulationEnergyUnits.kNm:
                    resolution = kResolution_Nm;
                    break;
                case SpectrumSimulationEnergyUnits.kWaveNumber:
                    resolution = kResolution_cm;
                    break;
            }
            // Conversion builds a new dictionary, so the caller's peaks are not modified.
            if (inputUnits != energyUnits)
                peaks = ConvertInput(peaks, inputUnits, energyUnits);
            // Treat all the given peak as delta-functions, convoluted with
            // either a lorentzian or a gaussian function having the specified
            // full width at half maximum.
            double halfwidth = peakWidth * 0.5;
            // Scaling by 1/π gives each Lorentzian an area equal to its peak height rather than a
            // center value equal to it.
            double density = 1.0 / Math.PI;
            // Makes the Gaussian fall to half at halfwidth from the center: width 20 gives
            // halfwidth 10, ke ≈ 144.27, and exp(-100/144.27) = 0.5.
            double ke = halfwidth * halfwidth / Math.Log(2.0);
            // The grid extends three full widths beyond the outermost peaks so the tails are
            // included.
            double totalHalfWidth = 3.0 * peakWidth;
            // Also moves startPos onto a grid point.
            int freqRange = GetFreqRange(peaks, resolution, totalHalfWidth,ref startPos, minEndPos);
            ArrayList ints = new ArrayList(), vals = new ArrayList();
            double freq = startPos, maxInt = 0.0, intensity = 0.0, surface = 0.0;

            for (int i = 0; i < freqRange; i++) {
                intensity = 0.0;
                // Evaluate the convolution function at this frequency.
                foreach (KeyValuePair<double, double> peak in peaks) {
                    switch (functionType) {
                        case SpectrumSimulationFunctionType.kLorentzian:
                            // At the center a unit peak reaches 1/(π·halfwidth): width 20 gives
                            // about 0.0318.
                            intensity += peak.Value * density * halfwidth /
                                (Math.Pow((freq - peak.Key), 2) + halfwidth * halfwidth);
                            break;
                        case SpectrumSimulationFunctionType.kGaussian:
                            intensity += peak.Value *
                                Math.Exp(-1.0 * Math.Pow((freq - peak.Key), 2) / ke);
                            break;
                    }
                }
                ints.Add(intensity);
                vals.Add(freq);
                maxInt = Math.Max(intensity, maxInt);
                // A plain sum with no step factor, so kSurface makes the normalized samples
                // (before yoff) sum to 1.
                surface += intensity;
                freq += resolution;
            }
            
            //Identification of main profile abscissa resize
            int iMin = 0, iMax = freqRange; //some variable to identify the abscissa position of start and end of the new graph profile
            // A near-zero maximum skips normalization, yoff and trimming, and returns the whole
            // grid with startPos as GetFreqRange set it.
            if (Math.Abs(maxInt) >= 1e-7) {
                double normFactor = 1.0;
                switch (normalizeTo) {
                    case SpectrumSimulationNormalizeTo.kMaxPeak:
                        normFactor = 1.0 / maxInt;
                        break;
                    case SpectrumSimulationNormalizeTo.kSurface:
                        normFactor = 1.0 / surface;
                        break;
                    case SpectrumSimulationNormalizeTo.kNothing:
                        break;
                }
                //fill up new nomalized result
                for (int i = 0; i < freqRange; i++)
                    ints[i] = yoff + ((double)ints[i]) * normFactor;

                //find out the limits for the new displayable Y range contour starting/ending from 0.005 to the left and from the right up to 0.005
                //the most oppening extram peaks
                double validContourBoundary = kUVResolution_eV;
                // With kMaxPeak the highest sample is 1, so the cut is 0.005 of the peak height.
                // Otherwise 0.005 is scaled by the normalized maximum. The comparison is made against
                // values that already include yoff.
                if (normalizeTo != SpectrumSimulationNormalizeTo.kMaxPeak)
                {
                    //(Current value * Surface) / Surface = 0.005 is the implicit procedure for finding the minimum Y value for the valid contour
                    validContourBoundary *= maxInt * normFactor;
                }
                // Scans inward from both ends together, one sample from each side per pass, until
                // both edges are found. This relies on some sample reaching the boundary; with
                // positive heights and a yoff of zero or more, the highest sample always does.
                int ixMin = 0, ixMax = freqRange - 1;
                iMin = -1;
                while (iMin == -1 || iMax == freqRange)
                {
                    if (iMin == -1 && ((double)ints[ixMin]) >= validContourBoundary)
                    {
                        iMin = ixMin;
                        // Moves startPos to the first kept sample so the caller can place yData.
                        startPos = (double)vals[ixMin];
                    }
                    if (iMax == freqRange && ((double)ints[ixMax]) >= validContourBoundary)
                    {
                        iMax = ixMax;
                    }
                    ixMin += 1;
                    ixMax -= 1;
                }
                // Inclusive count: 5601 samples with edges found at 120 and 5480 leave 5361.
                freqRange = iMax - iMin + 1;
            }
            double[] yData = new double[freqRange];//we don't want to have any abscissa random value in the yData array
            for (int i = 0; i < freqRange; i++) {
                yData[i] = (double)ints[iMin + i];
            }
            return yData;
        }

        /// <summary>
        /// Returns the number of grid points and writes the grid origin into startPos. peaks must
        /// not be empty, since the first MoveNext result is not checked.
        /// </summary>
        protected int GetFreqRange(SortedDictionary<double, double> peaks
            , double resolution
            , double totalHalfWidth
            , ref double startPos
            , double minEndPos)
        {
            //************* found out smallest and biggest abscissa values from the input list of points
            double start = startPos;
            double end = 0.0;
            SortedDictionary<double, double>.Enumerator it = peaks.GetEnumerator();
            it.MoveNext();
            double absc = it.Current.Key;
            // SortedDictionary enumerates keys in ascending order, so this is the lowest peak.
            if (start < 0.0)
            {
                start = absc;
            }
            // Walks to the last key, the highest peak.
            while (it.MoveNext())
            {
                absc = it.Current.Key;
            }
            end = absc;
            if (end < minEndPos) {//Force ending at the minimum end position to match UV and IR-Raman range
                end = minEndPos;
            }
            int firstPos;
            if (start > 0.0)
            {
                // Grid index of start minus the margin, clamped at zero, then lowered to a
                // multiple of 100, or by a further 100 if already aligned. UV at 0.05 nm, width
                // 20, lowest peak 250: (250-60)/0.05 = 3800, then 3700, so startPos is 185. A
                // start within the margin gives index 0, then -100. Convert.ToInt32 rounds half to
                // even and throws OverflowException outside the int range.
                firstPos = Convert.ToInt32((start > totalHalfWidth ? start - totalHalfWidth : 0.0) / resolution);
                if (firstPos % 100 == 0)
                {
                    firstPos -= 100;
                }
                else
                {
                    firstPos -= firstPos % 100;
                }
            }
            else
            {
                // A start of zero or below takes the margin off without clamping and is then
                // shifted further down.
                firstPos = Convert.ToInt32((start - totalHalfWidth) / resolution);
                if (firstPos % 100 == 0)
                {
                    firstPos -= 100;
                }
                else
                {
                    firstPos -= 100 - (firstPos % 100);
                }
            }
            startPos = resolution * firstPos;
            // Raised to the next multiple of 100, strictly above: highest peak 400, (400+60)/0.05
            // = 9200, then 9300.
            int finalPos = Convert.ToInt32((end + totalHalfWidth) / resolution);
            if (finalPos % 100 == 0)
            {
                finalPos += 100;
            }
            else
            {
                finalPos += 100 - (finalPos % 100);
            }
            // Inclusive: 9300 - 3700 + 1 = 5601 points, covering 185 to 465 nm.
            return (finalPos - firstPos) + 1;
        }

        /// <summary>
        /// Converts into the simulator's current display unit.
        /// </summary>
        public SortedDictionary<double, double> ConvertInputToUnit(SortedDictionary<double, double> input, SpectrumSimulationEnergyUnits inputFormat) {
            return ConvertInput(input, inputFormat, energyUnits);
        }

        /// <summary>
        /// Only keys are converted and heights are kept. Reciprocal conversions reverse the order,
        /// but the new SortedDictionary sorts the keys ascending again. Two positions that map to
        /// the same key make Add throw ArgumentException.
        /// </summary>
        private SortedDictionary<double, double> ConvertInput(SortedDictionary<double, double> input, SpectrumSimulationEnergyUnits inputFormat, SpectrumSimulationEnergyUnits outputFormat) {
            SortedDictionary<double, double> convertedInput = new SortedDictionary<double, double>();
            SortedDictionary<double, double>.Enumerator i = input.GetEnumerator();
            while (i.MoveNext()) {
                convertedInput.Add(ConvertEnergy(i.Current.Key, inputFormat, outputFormat), i.Current.Value);
            }
            return convertedInput;
        }

        /// <summary>
        /// Single-value counterpart of ConvertInputToUnit.
        /// </summary>
        public double ConvertEnergyToUnit(double input, SpectrumSimulationEnergyUnits inputFormat) {
            return ConvertEnergy(input, inputFormat, energyUnits);
        }

        /// <summary>
        /// Each conversion either multiplies the input by a factor or divides the factor by the
        /// input; identical units, and unmatched pairs, leave factor 1 with multiplication, so the
        /// value comes back unchanged.
        /// </summary>
        private double ConvertEnergy(double input, SpectrumSimulationEnergyUnits inputFormat, SpectrumSimulationEnergyUnits outputFormat) {
            bool inverse = false;
            double conversionFactor = 1.0;
            switch (inputFormat) {
                case SpectrumSimulationEnergyUnits.kEv:
                    switch (outputFormat) {
                        case SpectrumSimulationEnergyUnits.kEv:
                            break;
                        case SpectrumSimulationEnergyUnits.kWaveNumber:
                            conversionFactor = 8065.544450;
                            break;
                        case SpectrumSimulationEnergyUnits.kNm:
                            // Reciprocal: 2 eV gives 1239.84 / 2 ≈ 619.9 nm.
                            conversionFactor = 1239.8424121;
                            inverse = true;
                            break;
                    }
                    break;
                case SpectrumSimulationEnergyUnits.kNm:
                    switch (outputFormat) {
                        case SpectrumSimulationEnergyUnits.kEv:
                            inverse = true;
                            conversionFactor = 1239.8424121;
                            break;
                        case SpectrumSimulationEnergyUnits.kWaveNumber:
                            inverse = true;
                            // Reciprocal: 500 nm gives about 20000 cm-1.
                            conversionFactor = 10000004.08578777;
                            break;
                    }
                    break;
                case SpectrumSimulationEnergyUnits.kWaveNumber:
                    switch (outputFormat) {
                        case SpectrumSimulationEnergyUnits.kWaveNumber:
                            break;
                        case SpectrumSimulationEnergyUnits.kEv:
                            // 1000 cm-1 gives about 0.124 eV.
                            conversionFactor = 0.00012398419055269108;
                            break;
                        case SpectrumSimulationEnergyUnits.kNm:
                            inverse = true;
                            conversionFactor = 10000004.08578777;
                            break;
                    }
                    break;
            }
            if (!inverse)
                return conversionFactor * input;
            // A zero input in a reciprocal case yields infinity instead of throwing, since this is
            // double division.
            return conversionFactor / input;
        }
    }
}
