/*
 * Builds the route-section editor for one Gaussian job: a three-tab user control whose combo
 * boxes, check boxes and property list are filled from an embedded GaussConfig resource and from
 * the driver's property set. Choosing a job type narrows the method list, enables the matching
 * advanced options and rebuilds the property list. Choosing a method then resets the basis-set
 * list, and the chosen basis-set entry fills the polarization and diffuse lists. GetRoutine reads
 * the final state of all these controls to emit the '#' keyword group, and SelectedProperties
 * returns the properties to compute. The isProgramming flag silences the selection handlers while
 * CopyFrom clones another instance, and RegControl stores chosen values as defaults.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;
using Set = LanveTec.EvneRex.COEA.Set<string>;

namespace LanveTec.EvneRex.GaussianDriver
{
    /// <summary>
    /// Holds one set of Gaussian job settings; it is built with a Driver, whose properties feed the
    /// property list and add keywords to the route.
    /// </summary>
    public class Link1 : UserControl
    {
        #region memberShip

        /// <summary>
        /// Splits the key list from the value in a config line, and the polarization part from the
        /// diffuse part of a basis-set entry; only the first ':' counts in each case.
        /// </summary>
        public static char kKeySeparator = ':';
        /// <summary>
        /// Placeholder item kept at index 0 of optional combo boxes; GetRoutine and the handlers
        /// read it as "no option chosen".
        /// </summary>
        public static string kNone = "[None]";
        /// <summary>
        /// Separates the items of a config list, such as several method names on one line.
        /// </summary>
        public static char kValueSeparator = ';';
        private System.Windows.Forms.Label label11;
        /// <summary>
        /// Pairs a job type with the property that the job type itself implies; SelectedProperties
        /// puts that property ahead of the user-checked ones.
        /// </summary>
        internal class JobDescriptor
        {
            public string[] Keywords;
            public TProperty Property;

            public JobDescriptor(string[] keywords, TProperty prop)
            {
                Keywords = keywords;
                Property = prop;
            }
        }

        private System.Windows.Forms.TabControl tbMain;
        private System.Windows.Forms.ComboBox cmbMethod;
        private System.Windows.Forms.ComboBox cmbWaveFunction;
        private System.Windows.Forms.ComboBox cmbBasisSet;
        private System.Windows.Forms.ComboBox cmbDiffuse;
        private System.Windows.Forms.ComboBox cmbSolvation;
        private System.Windows.Forms.CheckBox chkUseTight;
        private System.Windows.Forms.ComboBox cmbJobType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckedListBox chklstProperties;
        /// <summary>
        /// True while CopyPanel copies values between instances, so the job type, method and basis
        /// set handlers return early instead of rebuilding the lists being copied.
        /// </summary>
        private bool isProgramming;
        /// <summary>
        /// The three popups are created on first use by ShowDFT, ShowCASSCF and ShowTD and then
        /// reused, so panel settings persist between openings.
        /// </summary>
        private PopupContainer popupDFT;
        private PopupContainer popupCASSCF;
        private PopupContainer popupTD;

        public const string kLink1 = "--Link1--";
        const string kSolventWater = "Water";
        const string kSolvationDipole = "Dipole";
        const string kSolvationCOSMORS = "COSMORS";
        const string kDFT = "DFT";
        const string kCASSCF = "CASSCF";
        const string kDefaultMethod = "HF";
        const string kDefaultBasisSet = "6-31G";

        /// <summary>
        /// Maps a job keyword such as Opt or Freq to its ';'-separated list of allowed methods,
        /// read from the jobs section of GaussConfig.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> gaJobTypeMethods = new Dictionary<string, string>();
        /// <summary>
        /// Maps each basis-set name to its 'polarization:diffuse' option text; ChooseBasisSet
        /// parses that text into the polar and diffuse combo boxes.
        /// </summary>
        PairList<string, string> gaBasisSets = new PairList<string, string>();

        /// <summary>
        /// These four dictionaries act as name sets whose values are null: methods with no basis
        /// set, methods with no wave-function choice, molecular-mechanics methods and
        /// semi-empirical methods.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> gaNoBasisSetMethods = new Dictionary<string, string>();
        private System.Collections.Generic.Dictionary<string, string> gaNoWaveFunMethods = new Dictionary<string, string>();
        private System.Collections.Generic.Dictionary<string, string> gaMethodsMM = new Dictionary<string, string>();
        private System.Collections.Generic.Dictionary<string, string> gaMethodsSemiExp = new Dictionary<string, string>();

        /// <summary>
        /// Keyed by the job-type names shown in cmbJobType; InitDescriptors fills it once, before
        /// the job-type combo is populated from its keys.
        /// </summary>
        Dictionary<string, JobDescriptor> jobTypeDescriptor = new Dictionary<string, JobDescriptor>();
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ComboBox cmbForceConstants;
        private System.Windows.Forms.ComboBox cmbPolarHeavy;
        private System.Windows.Forms.ComboBox cmbPolarHydrogen;

        private Driver driver;
        /// <summary>
        /// Handles the controls registered in the constructor under the driver's name;
        /// Gaussian_Load calls ReadReg and SetAsDefault calls SaveReg.
        /// </summary>
        RegControl regControl;
        private System.Windows.Forms.Label lblTemperature;
        private System.Windows.Forms.NumericUpDown numPressure;
        private System.Windows.Forms.Label lblPressure;
        private System.Windows.Forms.NumericUpDown numTemperature;
        private System.Windows.Forms.ComboBox cmbPopulation;
        private System.Windows.Forms.Label lblPopulation;
        private System.Windows.Forms.Label lblSolvation;
        private System.Windows.Forms.Label lblForceConstants;
        private System.Windows.Forms.Label lblPolarHydrogen;
        private System.Windows.Forms.Label lblDiffuse;
        private System.Windows.Forms.Label lblBasisSet;
        private System.Windows.Forms.Label lblPolarHeavy;
        private System.Windows.Forms.Label lblJobType;
        private System.Windows.Forms.Label lblMethod;
        private System.Windows.Forms.Label lblWaveFunction;

        private TabPage Routine;
        private CheckBox chkAllProperties;
        private CheckBox chkAvgEqH;
        private TabPage Advanced;
        private TabPage Properties;
        private Label lblNMRMethod;
        private ComboBox cmbNMRMethod;
        private ComboBox cmbSolvent;
        private Label lblSolvent;
        private CheckBox chkFreqCheck;
        private CheckBox chkTD;
        private Button btnTD;
        private Button btnMethod;


        /// <summary>
        /// Order matters: InitializeComponent must create the controls before RegControl registers
        /// them, and ReadGaussConfig must run before the lists it feeds are filled.
        /// </summary>
        public Link1(Driver _driver)
        : base()
        {
            driver = _driver;

            InitializeComponent();

            regControl = new RegControl(driver.Name);
            regControl.AddControl(chkAvgEqH);
            regControl.AddControl(chkFreqCheck);
            regControl.AddControl(chkTD);
            regControl.AddControl(chkUseTight);
            regControl.AddControl(cmbBasisSet);
            regControl.AddControl(cmbDiffuse);
            regControl.AddControl(cmbForceConstants);
            regControl.AddControl(cmbMethod);
            regControl.AddControl(cmbNMRMethod);
            regControl.AddControl(cmbSolvation);
            regControl.AddControl(cmbSolvent);
            regControl.AddControl(cmbPopulation);
            regControl.AddControl(cmbPolarHeavy);
            regControl.AddControl(cmbPolarHydrogen);
            regControl.AddControl(cmbWaveFunction);
            regControl.AddControl(numTemperature);
            regControl.AddControl(numPressure);

            // The out arrays stay null when the resource is missing or its file ends early, so
            // each list below is filled only when its array is non-null.
            string[] basissolvmethods = null;
            string[] pops = null;
            string[] nmrmethods = null;
            string[] solvents = null;
            ReadGaussConfig(typeof(Driver), gaJobTypeMethods, gaBasisSets,
                out basissolvmethods, gaNoBasisSetMethods, out pops, gaMethodsMM, gaMethodsSemiExp, out nmrmethods, gaNoWaveFunMethods, out solvents);
            if (pops != null)
            {
                cmbPopulation.Items.AddRange(pops);
                // kNone goes in front after AddRange, so index 0 means no population analysis; the
                // solvation list follows the same pattern.
                cmbPopulation.Items.Insert(0, kNone);
                cmbPopulation.SelectedIndex = 0;
            }

            if (basissolvmethods != null)
            {
                cmbSolvation.Items.AddRange(basissolvmethods);
                cmbSolvation.Items.Insert(0, kNone);
                cmbSolvation.SelectedIndex = 0;
            }

            if (solvents != null)
            {
                cmbSolvent.Items.AddRange(solvents);
                // Water is selected by its text; if the config lists no such solvent, the
                // selection is left unchanged.
                cmbSolvent.SelectedItem = kSolventWater;
            }

            if (nmrmethods != null)
            {
                cmbNMRMethod.Items.AddRange(nmrmethods);
                // Index 1 is the default NMR method, so the config line needs at least two entries
                // or this assignment throws.
                cmbNMRMethod.SelectedIndex = 1;
            }

            InitDescriptors();

            // The job list comes from the descriptor keys; cmbJobType is sorted, so the list shows
            // them alphabetically rather than in insertion order.
            string[] jobs = new string[jobTypeDescriptor.Count];
            jobTypeDescriptor.Keys.CopyTo(jobs, 0);
            cmbJobType.Items.AddRange(jobs);
        }

        /// <summary>
        /// Clones another instance tab by tab. TabPage derives from Panel, and tabs are paired by
        /// index and children by name, so both instances must have the same layout.
        /// </summary>
        public void CopyFrom(Link1 link)
        {
            for (int ii = 0; ii < tbMain.Controls.Count; ++ii)
            {
                CopyPanel(link.tbMain.Controls[ii] as Panel, tbMain.Controls[ii] as Panel);
            }
            tbMain.SelectedIndex = link.tbMain.SelectedIndex;
        }

        /// <summary>
        /// Copies combo items and selection, radio and checked-list state, and Enabled flags from
        /// src to dest, matching children by Name; a null panel is skipped. isProgramming is set
        /// around the copy so index changes here do not re-run ChooseJobType or the method and
        /// basis-set handlers.
        /// </summary>
        void CopyPanel(Panel src, Panel dest)
        {
            if (src == null || dest == null)
                return;
            // Child names must be unique within a panel, since Dictionary.Add throws on a
            // duplicate, and each dest child needs a src child of the same name.
            Dictionary<string, Control> controls = new Dictionary<string, Control>();
            foreach (Control ctrl in src.Controls)
            {
                controls.Add(ctrl.Name, ctrl);
            }
            isProgramming = true;
            foreach (Control ctrl in dest.Controls)
            {
                Control cc = controls[ctrl.Name];
                if (ctrl is ComboBox)
                {
                    ComboBox combo = cc as ComboBox;
                    string[] items = new string[combo.Items.Count];
                    combo.Items.CopyTo(items, 0);
                    ComboBox combodest = ctrl as ComboBox;
                    combodest.Items.Clear();
                    combodest.Items.AddRange(items);
                    // Items are copied before the index so that the same index points at the same
                    // text in both lists.
                    combodest.SelectedIndex = combo.SelectedIndex;
                }
                else if (ctrl is RadioButton)
                {
                    (ctrl as RadioButton).Checked = (cc as RadioButton).Checked;
                }
                else if (ctrl is CheckedListBox)
                {
                    CheckedListBox checklist = cc as CheckedListBox;
                    String[] items = new string[checklist.Items.Count];
                    checklist.Items.CopyTo(items, 0);
                    CheckedListBox chkdest = ctrl as CheckedListBox;
                    chkdest.Items.Clear();
                    chkdest.Items.AddRange(items);

                    // Checks are re-applied by index, which works because the item list was just
                    // copied in the same order.
                    for (int ii = 0; ii < checklist.CheckedIndices.Count; ii++)
                        chkdest.SetItemChecked(checklist.CheckedIndices[ii], true);
                }
                // Enabled is copied for every child, including labels and check boxes whose values
                // are not copied.
                ctrl.Enabled = cc.Enabled;
            }
            isProgramming = false;
        }

        /// <summary>
        /// Only Minimization and transition-state optimization carry a property of their own; the
        /// other five job types get a descriptor with no property.
        /// </summary>
        void InitDescriptors()
        {
            jobTypeDescriptor.Add(TDriver.kMinimization, new JobDescriptor(null, driver.Properties().Which(TDriver.kMinimization) as TProperty));
            jobTypeDescriptor.Add(TDriver.kOptimizeToTransitionState, new JobDescriptor(null, driver.Properties().Which(TDriver.kOptimizeToTransitionState) as TProperty));

            jobTypeDescriptor.Add(TDriver.kComputeProperties, new JobDescriptor(null, null));
            jobTypeDescriptor.Add(TDriver.kFrequency, new JobDescriptor(null, null));
            jobTypeDescriptor.Add(TDriver.kPredictNMR, new JobDescriptor(null, null));
            jobTypeDescriptor.Add(TDriver.kPredictIRRaman, new JobDescriptor(null, null));
            jobTypeDescriptor.Add(TDriver.kPredictUVVis, new JobDescriptor(null, null));
        }

        #region basis set and its sub routines

        /// <summary>
        /// Rebuilds the basis-set list for a method and keeps the current basis set, falling back
        /// to 6-31G and then to index 0. If the method needs no basis set, or cmbMethod holds a
        /// molecular-mechanics method, the list is disabled and ChooseBasisSet(null) clears the
        /// polar and diffuse lists.
        /// </summary>
        protected void SetBasisSets(string method)
        {
            string basisset = (cmbBasisSet.SelectedItem == null ? null : cmbBasisSet.SelectedItem.ToString());
            if (basisset == null || basisset.Length == 0)
            {
                basisset = kDefaultBasisSet;
            }
            cmbBasisSet.Items.Clear();
            bool feng = gaNoBasisSetMethods.ContainsKey(method) || gaMethodsMM.ContainsKey(cmbMethod.Text);
            lblBasisSet.Enabled = cmbBasisSet.Enabled = !feng;

            if (cmbBasisSet.Enabled)
            {
                string[] basises = new string[gaBasisSets.Count];
                gaBasisSets.Keys.CopyTo(basises, 0);
                cmbBasisSet.Items.AddRange(basises);
                // Setting the selection fires cmbBasisSet_SelectedIndexChanged, which calls
                // ChooseBasisSet for the chosen entry unless isProgramming is set.
                cmbBasisSet.SelectedItem = basisset;
                if (cmbBasisSet.SelectedIndex < 0)
                    cmbBasisSet.SelectedIndex = 0; // zero must be the default basis set
            }
            else
            {
                ChooseBasisSet(null);
            }
        }

        /// <summary>
        /// Appends polarization choices expanded from a compact spec whose first character is a
        /// count from 2 to 9. For each prefix of the rest, it adds the prefix alone and then with
        /// multipliers 2 up to the count. For example, '3df' adds d, 2d, 3d, df, 2df, 3df. Any
        /// other string, including a single character, is appended unchanged.
        /// </summary>
        void EnumPolarFun(ComboBox comb, string s)
        {
            if (s.Length > 1 && s[0] >= '2' && s[0] <= '9')
            {
                string rs = s.Substring(1);
                for (int ii = 0; ii < rs.Length; ++ii)
                {
                    string sub = rs.Substring(0, ii + 1);
                    for (int jj = 1; jj <= s[0] - '0'; ++jj)
                    {
                        comb.Items.Insert(comb.Items.Count, ((jj == 1 ? "" : jj.ToString()) + sub));
                    }
                }
            }
            else
            {
                comb.Items.Insert(comb.Items.Count, s);
            }
        }

        /// <summary>
        /// Refills both polarization lists from the basis set's specs and keeps the previous
        /// selections when they still exist. A spec may be wrapped in parentheses and may hold a
        /// heavy-atom part and a hydrogen part split by a comma. So '(3df,3pd)' expands 3df into
        /// the heavy list and 3pd into the hydrogen list; without a comma only the heavy list
        /// grows.
        /// </summary>
        void SetPolarFun(string[] polars)
        {
            string strHeavy = cmbPolarHeavy.SelectedItem == null ? null : cmbPolarHeavy.SelectedItem.ToString();
            string strHydrogen = cmbPolarHydrogen.SelectedItem == null ? null : cmbPolarHydrogen.SelectedItem.ToString();

            cmbPolarHeavy.Items.Clear();
            cmbPolarHydrogen.Items.Clear();
            if (polars != null)
            {
                foreach (string ss in polars)
                {
                    string s = ss;
                    if (s.Length != 0)
                    {
                        // Parentheses are stripped only when the text is longer than two
                        // characters, so '()' passes through unchanged.
                        if (s.Length > 2 && s[0] == '(' && s[s.Length - 1] == ')')
                            s = s.Substring(1, s.Length - 2);

                        int n = s.IndexOf(',');
                        if (n > 0)
                        {
                            EnumPolarFun(cmbPolarHeavy, s.Substring(0, n));
                            EnumPolarFun(cmbPolarHydrogen, s.Substring(n + 1));
                        }
                        else
                        {
                            EnumPolarFun(cmbPolarHeavy, s);
                        }
                    }
                }
            }
            // Heavy-atom options decide enablement here; the hydrogen list's Enabled state is set
            // by cmbPolarHeavy_SelectedIndexChanged, which fires when the heavy selection is set
            // below.
            lblPolarHeavy.Enabled = cmbPolarHeavy.Enabled = cmbPolarHeavy.Items.Count > 0;
            if (cmbPolarHeavy.Enabled)
            {
                // kNone is inserted after the expansion so that it sits at index 0, the fallback
                // when the old selection is gone.
                cmbPolarHeavy.Items.Insert(0, kNone);
                if (strHeavy != null)
                    cmbPolarHeavy.SelectedItem = strHeavy;
                if (cmbPolarHeavy.SelectedIndex == -1)
                    cmbPolarHeavy.SelectedIndex = 0;
            }
            if (cmbPolarHydrogen.Items.Count > 0)
            {
                cmbPolarHydrogen.Items.Insert(0, kNone);
                if (strHydrogen != null)
                    cmbPolarHydrogen.SelectedItem = strHydrogen;
                if (cmbPolarHydrogen.SelectedIndex == -1)
                    cmbPolarHydrogen.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Refills the diffuse list with kNone first and then each option from the basis-set spec,
        /// and disables the list when the spec is empty. A '++' entry expands into both '+' and
        /// '++', so the spec '++' yields [None], +, ++. The previous choice is kept when still
        /// present, else index 0 is selected.
        /// </summary>
        void SetDiffuseFun(string[] ss)
        {
            string str = cmbDiffuse.SelectedItem == null ? null : cmbDiffuse.SelectedItem.ToString();

            cmbDiffuse.Items.Clear();

            lblDiffuse.Enabled = cmbDiffuse.Enabled = (ss != null && ss.Length != 0);
            if (cmbDiffuse.Enabled)
            {
                int nn = 0;
                cmbDiffuse.Items.Insert(nn++, kNone);
                foreach (string s in ss)
                {
                    if (s == "++")
                    {
                        cmbDiffuse.Items.Insert(nn++, "+");
                        cmbDiffuse.Items.Insert(nn++, "++");
                    }
                    else
                    {
                        cmbDiffuse.Items.Insert(nn++, s);
                    }
                }
                if (str != null)
                    cmbDiffuse.SelectedItem = str;
                if (cmbDiffuse.SelectedIndex == -1)
                    cmbDiffuse.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Splits the basis-set entry at the first ':' into a polarization part and a diffuse part,
        /// each a ';'-separated list; an entry with no ':' is all polarization. For example,
        /// 'X;Y:++' gives polars 'X;Y' and diffuse '++'. A null name or an empty entry clears and
        /// disables all three option lists.
        /// </summary>
        protected void ChooseBasisSet(string basisset)
        {
            string str = (basisset == null ? null : gaBasisSets[basisset]);
            if (str != null && str.Length > 0)
            {
                string polars = "";
                string diffuse = "";
                int nn = str.IndexOf(kKeySeparator);
                if (nn < 0)
                    polars = str;
                else
                {
                    polars = str.Substring(0, nn).Trim();
                    diffuse = str.Substring(nn + 1).Trim();
                }
                SetPolarFun(TextParser.Split(polars, kValueSeparator));
                SetDiffuseFun(TextParser.Split(diffuse, kValueSeparator));
            }
            else
            {
                cmbPolarHeavy.Items.Clear();
                cmbPolarHydrogen.Items.Clear();
                cmbDiffuse.Items.Clear();

                lblPolarHeavy.Enabled = cmbPolarHeavy.Enabled = false;
                lblPolarHydrogen.Enabled = cmbPolarHydrogen.Enabled = false;
                lblDiffuse.Enabled = cmbDiffuse.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// Maps a job-type name to its Gaussian keyword (Opt, NMR, SP, TD or Freq), or to null for
        /// any other name. With a null group it only returns the keyword, which is how
        /// ChooseJobType uses it; with a group it also creates the keyword there, with options read
        /// from the current controls.
        /// </summary>
        string JobTypeKeyword(string jt, KeywordGroup kgs)
        {
            string keyword = null;
            if (jt == TDriver.kMinimization)
            {
                keyword = "Opt";
                if (kgs != null)
                {
                    Keyword kw = kgs.Create(keyword);
                    // Index 0 of the force-constant list adds no option; indices 1 and 2 add
                    // CalcFC and CalcAll.
                    if (cmbForceConstants.SelectedIndex == 1)
                        kw.Add("CalcFC");
                    else if (cmbForceConstants.SelectedIndex == 2)
                        kw.Add("CalcAll");

                    // Z-matrix is added only when the top-level form is a Gaussian whose
                    // UseZMatrix is true.
                    Gaussian gaussian = this.TopLevelControl as Gaussian;
                    if (gaussian != null && gaussian.UseZMatrix)
                        kw.Add("Z-matrix");
                }
            }
            else if (jt == TDriver.kOptimizeToTransitionState)
            {
                keyword = "Opt";
                if (kgs != null)
                {
                    Keyword kw = kgs.Create(keyword);
                    kw.Add("TS");
                    kw.Add("CalcAll");
                    kw.Add("noeigentest");
                }
            }
            else if (jt == TDriver.kPredictNMR)
            {
                keyword = "NMR";
                if (kgs != null)
                    kgs.Create(keyword, cmbNMRMethod.SelectedItem.ToString());
            }
            else if (jt == TDriver.kComputeProperties)
            {
                // SP creates nothing in the group; only the returned keyword is used.
                keyword = "SP";
            }
            else if (jt == TDriver.kPredictUVVis)
            {
                keyword = "TD";
                if (kgs != null)
                    kgs.Create(keyword);
            }
            else if (jt == TDriver.kFrequency || jt == TDriver.kPredictIRRaman)
            {
                keyword = "Freq";
                if (kgs != null)
                {
                    Keyword kw = kgs.Create(keyword);
                    // Temperature and pressure are written only when both spin boxes are enabled
                    // and at least one differs from 298.15 or 1.0; for example, values 300 and 1
                    // give Temperature=300.000 and Pressure=1.000.
                    if (numTemperature.Enabled == true && numPressure.Enabled == true)
                    {
                        if (numTemperature.Value != (decimal)298.15 || numPressure.Value != (decimal)1.0)
                        {
                            kw.Add("Temperature", numTemperature.Value.ToString("0.000"));
                            kw.Add("Pressure", numPressure.Value.ToString("0.000"));
                        }
                    }
                }
            }
            return keyword;
        }

        /// <summary>
        /// Applies a job type: swaps in its method list, then sets which advanced options,
        /// solvation models and properties apply. A name that JobTypeKeyword maps to null changes
        /// nothing.
        /// </summary>
        protected void ChooseJobType(string jt)
        {
            string method = JobTypeKeyword(jt, null);
            if (method != null)
            {
                // The lookup uses the job keyword, so Frequency and IR/Raman share the Freq list,
                // and both optimizations share the Opt list.
                string methods = gaJobTypeMethods[method];
                if (methods != null)
                {
                    string strKeep = cmbMethod.SelectedItem == null ? null : cmbMethod.SelectedItem.ToString();
                    if (strKeep == null || strKeep.Length == 0)
                        strKeep = kDefaultMethod;
                    cmbMethod.Items.Clear();

                    string[] ss = TextParser.Split(methods, kValueSeparator);
                    if (ss != null && ss.Length > 0)
                    {
                        // A customised DFT string (one that starts with DFT and is longer than it)
                        // replaces the plain DFT entry, so the user's DFT setup survives the
                        // rebuild.
                        if (strKeep.IndexOf(kDFT) == 0 && strKeep.Length > kDFT.Length)
                        {
                            for (int ii = 0; ii < ss.Length; ++ii)
                            {
                                if (ss[ii] == kDFT)
                                {
                                    ss[ii] = strKeep; // keep the modified DFT list
                                    break;
                                }
                            }
                        }
                        // IR/Raman prediction drops molecular-mechanics methods; they are set to
                        // null here and skipped when the combo is filled.
                        if (jt == TDriver.kPredictIRRaman)
                        {
                            for (int ii = 0; ii < ss.Length; ++ii)
                            {
                                if (gaMethodsMM.ContainsKey(ss[ii]))
                                    ss[ii] = null;
                            }
                        }
                        foreach (string s in ss)
                        {
                            if (s != null)
                                cmbMethod.Items.Add(s);
                        }

                        // Setting the selection fires cmbMethod_SelectedIndexChanged, which
                        // updates basis sets and properties for the kept or first method.
                        cmbMethod.SelectedItem = strKeep;
                        if (cmbMethod.SelectedIndex == -1)
                            cmbMethod.SelectedIndex = 0;
                    }
                }
                // Each flag below enables a group of controls for the job types it fits.
                bool feng;
                feng = (jt == TDriver.kMinimization || jt == TDriver.kOptimizeToTransitionState);
                lblForceConstants.Enabled = cmbForceConstants.Enabled = feng;
                chkUseTight.Enabled = feng;
                feng = (jt == TDriver.kFrequency);
                lblTemperature.Enabled = numTemperature.Enabled = feng;
                lblPressure.Enabled = numPressure.Enabled = feng;
                lblPopulation.Enabled = cmbPopulation.Enabled = !feng;

                feng = (jt == TDriver.kPredictNMR);
                chkAvgEqH.Enabled = feng;
                cmbNMRMethod.Enabled = feng;
                lblNMRMethod.Enabled = feng;

                // This assignment decides the final state of the population controls: they are
                // enabled for single point and both optimizations only.
                feng = (jt == TDriver.kComputeProperties || jt == TDriver.kMinimization || jt == TDriver.kOptimizeToTransitionState);
                lblPopulation.Enabled = cmbPopulation.Enabled = feng;

                feng = (jt == TDriver.kMinimization || jt == TDriver.kOptimizeToTransitionState);
                chkFreqCheck.Enabled = feng;

                // solvation type
                bool bIPCM = true, bSCIPCM = true, bSCRF = true;
                // IPCM is offered only for single point; NMR drops SCIPCM, and NMR with GIAO also
                // drops the Dipole model. When the solvation list is disabled, all flags stay
                // true, but ShowSolvation then changes nothing.
                if (cmbSolvation.Enabled)
                {
                    if (jt != TDriver.kComputeProperties)
                        bIPCM = false;
                    if (jt == TDriver.kPredictNMR)
                    {
                        bSCIPCM = false;
                        if (cmbNMRMethod.Text == "GIAO")
                            bSCRF = false;
                    }
                }
                ShowSolvation("IPCM", bIPCM);
                ShowSolvation("SCIPCM", bSCIPCM);
                ShowSolvation(kSolvationDipole, bSCRF);

                // Runs last so the property filter sees the enablement just set, such as that of
                // chkFreqCheck.
                UpdatePropertyList();
            }
        }

        /// <summary>
        /// Adds or removes one solvation model, only while the list is enabled; if removing the
        /// selected model leaves no selection, kNone is selected.
        /// </summary>
        void ShowSolvation(string s, bool show)
        {
            if (cmbSolvation.Enabled)
            {
                if (show)
                {
                    if (!cmbSolvation.Items.Contains(s))
                        cmbSolvation.Items.Add(s);
                }
                else if (cmbSolvation.Items.Contains(s))
                {
                    cmbSolvation.Items.Remove(s);
                    if (cmbSolvation.SelectedIndex < 0)
                        cmbSolvation.SelectedItem = kNone;
                }
            }
        }

        /// <summary>
        /// Rebuilds the property checklist from the driver's properties, showing only those that
        /// fit the current job type and method, and keeps check marks by name. Frequency properties
        /// follow the job type or the frequency-check box, spectra need their prediction job, and
        /// the rest show for single point and the optimizations. Polarizability is dropped for
        /// semi-empirical methods, and properties that are not MM-compatible are dropped for
        /// molecular-mechanics methods.
        /// </summary>
        protected void UpdatePropertyList()
        {
            string jt = cmbJobType.Text;
            string mt = cmbMethod.Text;

            if (mt.IndexOf(kDFT) == 0)
                mt = kDFT; // "DFT(...)" is special method string
            // backup properties in the list
            Set kept = new Set();
            for (int ii = 0; ii < chklstProperties.CheckedItems.Count; ++ii)
            {
                kept.Add(chklstProperties.CheckedItems[ii].ToString());
            }

            chklstProperties.Items.Clear();

            IProperties props = driver.Properties();
            // For the three prediction jobs, every shown property is checked whatever its earlier
            // state.
            bool feng = (jt == TDriver.kPredictNMR || jt == TDriver.kPredictUVVis || jt == TDriver.kPredictIRRaman);

            for (int ii = 0; ii < props.Count; ++ii)
            {
                TProperty prop = (TProperty)props.Nth(ii);

                // Input and output keyword properties are never listed.
                if (prop.Class == PropertyClass.kInputKeyword || prop.Class == PropertyClass.kOutputKeyword)
                    continue;

                bool show = false;
                if (prop is FreqProperty)
                {
                    if (prop is IRSpectrum)
                        show = (jt == TDriver.kPredictIRRaman);
                    else if (prop is RamanSpectrum)
                        show = (jt == TDriver.kPredictIRRaman && !gaMethodsSemiExp.ContainsKey(mt));
                    else
                        show = (jt == TDriver.kFrequency || chkFreqCheck.Enabled && chkFreqCheck.Checked);
                }
                else
                    if (prop is NMR)
                        show = (jt == TDriver.kPredictNMR);
                    else
                        if (prop is UVVisible)
                            show = (jt == TDriver.kPredictUVVis);
                        else
                        {
                            show = (jt == TDriver.kComputeProperties || jt == TDriver.kMinimization || jt == TDriver.kOptimizeToTransitionState);
                            // Single point with BD or MP5 omits the RMS force property.
                            if (jt == TDriver.kComputeProperties && prop is RMSForce)
                            {
                                if (cmbMethod.Text == "BD" || cmbMethod.Text == "MP5")
                                    show = false;
                            }
                        }

                if (show) show = !(prop is Polar && gaMethodsSemiExp.ContainsKey(mt));
                if (show) show = !(gaMethodsMM.ContainsKey(mt) && !(prop as GaussianProperty).IsMMCompatible());

                if (show)
                {
                    // select and deselect state are not changed.
                    CheckState state = (!feng && !kept.Contains(prop.Name)) ? CheckState.Unchecked : CheckState.Checked;
                    chklstProperties.Items.Add(prop.Name, state);
                }
            }

            // Disabling chkAllProperties first makes its CheckedChanged handler return early, so
            // syncing the box here does not re-check every item. An empty list leaves it
            // unchecked.
            chkAllProperties.Enabled = false;
            chkAllProperties.Checked = (chklstProperties.CheckedItems.Count == chklstProperties.Items.Count && chklstProperties.Items.Count != 0);
            chkAllProperties.Enabled = true;
        }

        /// <summary>
        /// Reads the three DFT lists from the embedded GaussConfig resource. After the '#DFT' line
        /// it skips two lines before each data line, taking the exchange, correlation and hybrid
        /// lists in that order. A list stays null if the resource or its line is missing.
        /// </summary>
        internal static void ReadGaussDFT(System.Type type, out string[] dftExchanges, out string[] dftCorrelations, out string[] dftHybrids)
        {
            dftExchanges = null;
            dftCorrelations = null;
            dftHybrids = null;

            // The resource name is the assembly's simple name plus '.GaussConfig', so the file
            // must be embedded under exactly that name.
            string sss = type.Assembly.GetName().Name + ".GaussConfig";
            Stream stream = type.Assembly.GetManifestResourceStream(sss);

            if (stream != null)
            {
                StreamReader sr = new StreamReader(stream);
                string sLine = "";
                if (TextParser.SearchLine(sr, "#DFT", ref sLine))
                {
                    sr.ReadLine();
                    sr.ReadLine();
                    sLine = sr.ReadLine();
                    if (sLine != null)
                    {
                        dftExchanges = TextParser.Split(sLine, kValueSeparator);
                    }

                    sr.ReadLine();
                    sr.ReadLine();
                    sLine = sr.ReadLine();
                    if (sLine != null)
                    {
                        dftCorrelations = TextParser.Split(sLine, kValueSeparator);
                    }

                    sr.ReadLine();
                    sr.ReadLine();
                    sLine = sr.ReadLine();
                    if (sLine != null)
                    {
                        dftHybrids = TextParser.Split(sLine, kValueSeparator);
                    }
                }
            }
        }

        /// <summary>
        /// Overload for callers that need only jobs, basis sets, solvation models and solvents; the
        /// other outputs go into local variables that are then dropped.
        /// </summary>
        internal static void ReadGaussConfig(System.Type type, System.Collections.Generic.Dictionary<string, string> jobs, PairList<string, string> basissets,
            out string[] solventmodels, out string[] solvents)
        {
            Dictionary<string, string> nobasissetMethods = new Dictionary<string, string>();
            string[] populations;

            Dictionary<string, string> mmmethods = new Dictionary<string, string>();
            Dictionary<string, string> semimethods = new Dictionary<string, string>();
            string[] nmrmethods;

            Dictionary<string, string> noWaveFunMethods = new Dictionary<string, string>();

            ReadGaussConfig(type, jobs, basissets, out solventmodels, nobasissetMethods, out populations, mmmethods, semimethods, out nmrmethods, noWaveFunMethods, out solvents);
        }

        /// <summary>
        /// Parses GaussConfig by line position, not by section name. It reads a header, job lines
        /// up to a blank line, a header and basis-set lines up to a blank line, a header and one
        /// solvation line. Then come seven sections of blank line, header and one data line each:
        /// no-basis-set methods, populations, MM, semi-empirical, NMR, no-wave-function methods and
        /// solvents. Adding or moving a line in the file shifts every later section.
        /// </summary>
        internal static void ReadGaussConfig(System.Type type, Dictionary<string, string> jobs, PairList<string, string> basissets,
            out string[] solventmodels, Dictionary<string, string> nobasissetMethods, out string[] populations, Dictionary<string, string> mmmethods, Dictionary<string, string> semimethods, out string[] nmrMethods,
             Dictionary<string, string> noWaveFunMethods, out string[] solvents)
        {
            // Collections are cleared and outputs nulled first, so a missing resource yields empty
            // results rather than stale ones.
            jobs.Clear();
            basissets.Clear();
            nobasissetMethods.Clear();
            populations = null;
            solventmodels = null;
            mmmethods.Clear();
            semimethods.Clear();
            nmrMethods = null;
            noWaveFunMethods.Clear();
            solvents = null;

            string sss = type.Assembly.GetName().Name + ".GaussConfig";
            Stream stream = type.Assembly.GetManifestResourceStream(sss);

            if (stream != null)
            {
                StreamReader sr = new StreamReader(stream);
                // The first line is a header and is discarded.
                string sLine = sr.ReadLine();

                // section Jobs
                sLine = sr.ReadLine();
                while (sLine != null && sLine.Length > 0)
                {
                    ParseLine(sLine, jobs);
                    sLine = sr.ReadLine();
                }

                // section Basis sets
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                while (sLine != null && sLine.Length > 0)
                {
                    ParseLine(sLine, basissets);
                    sLine = sr.ReadLine();
                }

                // section Solvation
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                if (sLine != null)
                    solventmodels = TextParser.Split(sLine, kValueSeparator);

                //section Basis sets in which consider no polar/diffuse funtions
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                if (sLine != null)
                {
                    // The set sections use Dictionary.Add, so a name repeated on one line throws
                    // ArgumentException.
                    string[] nobasisset = TextParser.Split(sLine, kValueSeparator);
                    foreach (string s in nobasisset)
                    {
                        nobasissetMethods.Add(s, null);
                    }
                }

                // section Population Analysis
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                if (sLine != null)
                    populations = TextParser.Split(sLine, kValueSeparator);

                // section MM methods
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                if (sLine != null)
                {
                    string[] mms = TextParser.Split(sLine, kValueSeparator);
                    foreach (string s in mms)
                    {
                        mmmethods.Add(s, null);
                    }
                }

                // section Semi-empirical methods
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                if (sLine != null)
                {
                    string[] semis = TextParser.Split(sLine, kValueSeparator);
                    foreach (string s in semis)
                    {
                        semimethods.Add(s, null);
                    }
                }

                // section NMR Method
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                if (sLine != null)
                    nmrMethods = TextParser.Split(sLine, kValueSeparator);

                // section no wave function methods
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                if (sLine != null)
                {
                    string[] sses = TextParser.Split(sLine, kValueSeparator);
                    foreach (string s in sses)
                    {
                        noWaveFunMethods.Add(s, null);
                    }
                }

                // section gaussian solvents
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                sLine = sr.ReadLine();
                if (sLine != null)
                    solvents = TextParser.Split(sLine, kValueSeparator);

                // The stream is closed on this path, after all sections are read.
                stream.Close();
            }
        }

        /// <summary>
        /// Parses 'a;b;c: value' into one entry per name on the left, all sharing the trimmed right
        /// side; for example, 'Opt;SP: HF;DFT' maps both Opt and SP to 'HF;DFT'. Blank lines, lines
        /// starting with '#', and lines whose ':' is first or last are ignored. A name already
        /// present makes Add throw.
        /// </summary>
        private static void ParseLine(string s, Dictionary<string, string> methods)
        {
            s = s.Trim();

            if (s != null && s.Length > 0 && s[0] != '#')
            {
                int n = s.IndexOf(kKeySeparator);
                if (n > 0 && n < s.Length - 1)
                {
                    string s1 = s.Substring(0, n).Trim();
                    string s2 = s.Substring(n + 1).Trim();

                    string[] members = TextParser.Split(s1, kValueSeparator);
                    foreach (string member in members)
                    {
                        methods.Add(member.Trim(), s2);
                    }
                }
            }
        }

        /// <summary>
        /// Same parsing as the dictionary overload, but adds into a PairList; how a repeated name
        /// behaves depends on PairList.Add.
        /// </summary>
        private static void ParseLine(string s, PairList<string, string> methods)
        {
            s = s.Trim();

            if (s != null && s.Length > 0 && s[0] != '#')
            {
                int n = s.IndexOf(kKeySeparator);
                if (n > 0 && n < s.Length - 1)
                {
                    string s1 = s.Substring(0, n).Trim();
                    string s2 = s.Substring(n + 1).Trim();

                    string[] members = TextParser.Split(s1, kValueSeparator);
                    foreach (string member in members)
                    {
                        methods.Add(member.Trim(), s2);
                    }
                }
            }
        }

        #endregion membership

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only when called through Dispose, not from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Link1));
            this.tbMain = new System.Windows.Forms.TabControl();
            this.Routine = new System.Windows.Forms.TabPage();
            this.btnMethod = new System.Windows.Forms.Button();
            this.chkFreqCheck = new System.Windows.Forms.CheckBox();
            this.cmbPolarHeavy = new System.Windows.Forms.ComboBox();
            this.cmbPolarHydrogen = new System.Windows.Forms.ComboBox();
            this.lblPolarHydrogen = new System.Windows.Forms.Label();
            this.cmbJobType = new System.Windows.Forms.ComboBox();
            this.lblJobType = new System.Windows.Forms.Label();
            this.cmbMethod = new System.Windows.Forms.ComboBox();
            this.lblMethod = new System.Windows.Forms.Label();
            this.lblDiffuse = new System.Windows.Forms.Label();
            this.lblBasisSet = new System.Windows.Forms.Label();
            this.cmbBasisSet = new System.Windows.Forms.ComboBox();
            this.cmbDiffuse = new System.Windows.Forms.ComboBox();
            this.lblPolarHeavy = new System.Windows.Forms.Label();
            this.lblWaveFunction = new System.Windows.Forms.Label();
            this.cmbWaveFunction = new System.Windows.Forms.ComboBox();
            this.chkTD = new System.Windows.Forms.CheckBox();
            this.btnTD = new System.Windows.Forms.Button();
            this.Advanced = new System.Windows.Forms.TabPage();
            this.chkUseTight = new System.Windows.Forms.CheckBox();
            this.lblForceConstants = new System.Windows.Forms.Label();
            this.cmbSolvation = new System.Windows.Forms.ComboBox();
            this.cmbPopulation = new System.Windows.Forms.ComboBox();
            this.lblTemperature = new System.Windows.Forms.Label();
            this.numPressure = new System.Windows.Forms.NumericUpDown();
            this.cmbForceConstants = new System.Windows.Forms.ComboBox();
            this.lblPressure = new System.Windows.Forms.Label();
            this.lblPopulation = new System.Windows.Forms.Label();
            this.numTemperature = new System.Windows.Forms.NumericUpDown();
            this.lblSolvation = new System.Windows.Forms.Label();
            this.chkAvgEqH = new System.Windows.Forms.CheckBox();
            this.lblNMRMethod = new System.Windows.Forms.Label();
            this.cmbNMRMethod = new System.Windows.Forms.ComboBox();
            this.cmbSolvent = new System.Windows.Forms.ComboBox();
            this.lblSolvent = new System.Windows.Forms.Label();
            this.Properties = new System.Windows.Forms.TabPage();
            this.chkAllProperties = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.chklstProperties = new System.Windows.Forms.CheckedListBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tbMain.SuspendLayout();
            this.Routine.SuspendLayout();
            this.Advanced.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPressure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTemperature)).BeginInit();
            this.Properties.SuspendLayout();
            this.SuspendLayout();
            //
            // tbMain
            //
            this.tbMain.Controls.Add(this.Routine);
            this.tbMain.Controls.Add(this.Advanced);
            this.tbMain.Controls.Add(this.Properties);
            resources.ApplyResources(this.tbMain, "tbMain");
            this.tbMain.Multiline = true;
            this.tbMain.Name = "tbMain";
            this.tbMain.SelectedIndex = 0;
            //
            // Routine
            //
            this.Routine.BackColor = System.Drawing.SystemColors.Control;
            this.Routine.Controls.Add(this.btnMethod);
            this.Routine.Controls.Add(this.chkFreqCheck);
            this.Routine.Controls.Add(this.cmbPolarHeavy);
            this.Routine.Controls.Add(this.cmbPolarHydrogen);
            this.Routine.Controls.Add(this.lblPolarHydrogen);
            this.Routine.Controls.Add(this.cmbJobType);
            this.Routine.Controls.Add(this.lblJobType);
            this.Routine.Controls.Add(this.cmbMethod);
            this.Routine.Controls.Add(this.lblMethod);
            this.Routine.Controls.Add(this.lblDiffuse);
            this.Routine.Controls.Add(this.lblBasisSet);
            this.Routine.Controls.Add(this.cmbBasisSet);
            this.Routine.Controls.Add(this.cmbDiffuse);
            this.Routine.Controls.Add(this.lblPolarHeavy);
            this.Routine.Controls.Add(this.lblWaveFunction);
            this.Routine.Controls.Add(this.cmbWaveFunction);
            this.Routine.Controls.Add(this.chkTD);
            this.Routine.Controls.Add(this.btnTD);
            resources.ApplyResources(this.Routine, "Routine");
            this.Routine.Name = "Routine";
            //
            // btnMethod
            //
            resources.ApplyResources(this.btnMethod, "btnMethod");
            this.btnMethod.Name = "btnMethod";
            this.toolTip1.SetToolTip(this.btnMethod, resources.GetString("btnMethod.ToolTip"));
            this.btnMethod.Click += new System.EventHandler(this.btnMethod_Click);
            this.btnMethod.Visible = false;
            //
            // chkFreqCheck
            //
            resources.ApplyResources(this.chkFreqCheck, "chkFreqCheck");
            this.chkFreqCheck.Name = "chkFreqCheck";
            this.chkFreqCheck.CheckedChanged += new System.EventHandler(this.chkFreqCheck_CheckedChanged);
            //
            // cmbPolarHeavy
            //
            this.cmbPolarHeavy.BackColor = System.Drawing.SystemColors.Window;
            this.cmbPolarHeavy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbPolarHeavy, "cmbPolarHeavy");
            this.cmbPolarHeavy.Name = "cmbPolarHeavy";
            this.cmbPolarHeavy.SelectedIndexChanged += new System.EventHandler(this.cmbPolarHeavy_SelectedIndexChanged);
            //
            // cmbPolarHydrogen
            //
            this.cmbPolarHydrogen.BackColor = System.Drawing.SystemColors.Window;
            this.cmbPolarHydrogen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbPolarHydrogen, "cmbPolarHydrogen");
            this.cmbPolarHydrogen.Name = "cmbPolarHydrogen";
            //
            // lblPolarHydrogen
            //
            this.lblPolarHydrogen.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblPolarHydrogen, "lblPolarHydrogen");
            this.lblPolarHydrogen.Name = "lblPolarHydrogen";
            //
            // cmbJobType
            //
            this.cmbJobType.BackColor = System.Drawing.SystemColors.Window;
            this.cmbJobType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbJobType, "cmbJobType");
            this.cmbJobType.Name = "cmbJobType";
            this.cmbJobType.Sorted = true;
            this.cmbJobType.SelectedIndexChanged += new System.EventHandler(this.cmbJobType_SelectedIndexChanged);
            //
            // lblJobType
            //
            this.lblJobType.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblJobType, "lblJobType");
            this.lblJobType.Name = "lblJobType";
            //
            // cmbMethod
            //
            this.cmbMethod.BackColor = System.Drawing.SystemColors.Window;
            this.cmbMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbMethod, "cmbMethod");
            this.cmbMethod.Name = "cmbMethod";
            this.cmbMethod.Sorted = true;
            this.cmbMethod.SelectedIndexChanged += new System.EventHandler(this.cmbMethod_SelectedIndexChanged);
            //
            // lblMethod
            //
            this.lblMethod.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblMethod, "lblMethod");
            this.lblMethod.Name = "lblMethod";
            //
            // lblDiffuse
            //
            this.lblDiffuse.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblDiffuse, "lblDiffuse");
            this.lblDiffuse.Name = "lblDiffuse";
            //
            // lblBasisSet
            //
            this.lblBasisSet.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblBasisSet, "lblBasisSet");
            this.lblBasisSet.Name = "lblBasisSet";
            //
            // cmbBasisSet
            //
            this.cmbBasisSet.BackColor = System.Drawing.SystemColors.Window;
            this.cmbBasisSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbBasisSet, "cmbBasisSet");
            this.cmbBasisSet.Name = "cmbBasisSet";
            this.cmbBasisSet.SelectedIndexChanged += new System.EventHandler(this.cmbBasisSet_SelectedIndexChanged);
            //
            // cmbDiffuse
            //
            this.cmbDiffuse.BackColor = System.Drawing.SystemColors.Window;
            this.cmbDiffuse.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbDiffuse, "cmbDiffuse");
            this.cmbDiffuse.Name = "cmbDiffuse";
            //
            // lblPolarHeavy
            //
            this.lblPolarHeavy.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblPolarHeavy, "lblPolarHeavy");
            this.lblPolarHeavy.Name = "lblPolarHeavy";
            //
            // lblWaveFunction
            //
            this.lblWaveFunction.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblWaveFunction, "lblWaveFunction");
            this.lblWaveFunction.Name = "lblWaveFunction";
            //
            // cmbWaveFunction
            //
            this.cmbWaveFunction.BackColor = System.Drawing.SystemColors.Window;
            this.cmbWaveFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbWaveFunction, "cmbWaveFunction");
            this.cmbWaveFunction.Items.AddRange(new object[] {
			resources.GetString("cmbWaveFunction.Items"),
			resources.GetString("cmbWaveFunction.Items1"),
			resources.GetString("cmbWaveFunction.Items2")});
            this.cmbWaveFunction.Name = "cmbWaveFunction";
            //
            // chkTD
            //
            resources.ApplyResources(this.chkTD, "chkTD");
            this.chkTD.Name = "chkTD";
            //
            // btnTD
            //
            resources.ApplyResources(this.btnTD, "btnTD");
            this.btnTD.Name = "btnTD";
            this.toolTip1.SetToolTip(this.btnTD, resources.GetString("btnTD.ToolTip"));
            this.btnTD.Click += new System.EventHandler(this.btnTD_Click);
            //
            // Advanced
            //
            this.Advanced.Controls.Add(this.chkUseTight);
            this.Advanced.Controls.Add(this.lblForceConstants);
            this.Advanced.Controls.Add(this.cmbSolvation);
            this.Advanced.Controls.Add(this.cmbPopulation);
            this.Advanced.Controls.Add(this.lblTemperature);
            this.Advanced.Controls.Add(this.numPressure);
            this.Advanced.Controls.Add(this.cmbForceConstants);
            this.Advanced.Controls.Add(this.lblPressure);
            this.Advanced.Controls.Add(this.lblPopulation);
            this.Advanced.Controls.Add(this.numTemperature);
            this.Advanced.Controls.Add(this.lblSolvation);
            this.Advanced.Controls.Add(this.chkAvgEqH);
            this.Advanced.Controls.Add(this.lblNMRMethod);
            this.Advanced.Controls.Add(this.cmbNMRMethod);
            this.Advanced.Controls.Add(this.cmbSolvent);
            this.Advanced.Controls.Add(this.lblSolvent);
            resources.ApplyResources(this.Advanced, "Advanced");
            this.Advanced.Name = "Advanced";
            //
            // chkUseTight
            //
            this.chkUseTight.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.chkUseTight, "chkUseTight");
            this.chkUseTight.Name = "chkUseTight";
            this.chkUseTight.UseVisualStyleBackColor = false;
            //
            // lblForceConstants
            //
            this.lblForceConstants.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblForceConstants, "lblForceConstants");
            this.lblForceConstants.Name = "lblForceConstants";
            //
            // cmbSolvation
            //
            this.cmbSolvation.BackColor = System.Drawing.SystemColors.Window;
            this.cmbSolvation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbSolvation, "cmbSolvation");
            this.cmbSolvation.Name = "cmbSolvation";
            this.cmbSolvation.Sorted = true;
            this.cmbSolvation.SelectedIndexChanged += new System.EventHandler(this.cmbSolvation_SelectedIndexChanged);
            //
            // cmbPopulation
            //
            this.cmbPopulation.BackColor = System.Drawing.SystemColors.Window;
            this.cmbPopulation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbPopulation, "cmbPopulation");
            this.cmbPopulation.Name = "cmbPopulation";
            this.cmbPopulation.Sorted = true;
            //
            // lblTemperature
            //
            this.lblTemperature.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblTemperature, "lblTemperature");
            this.lblTemperature.Name = "lblTemperature";
            //
            // numPressure
            //
            this.numPressure.BackColor = System.Drawing.SystemColors.Window;
            this.numPressure.DecimalPlaces = 2;
            this.numPressure.Increment = new decimal(new int[] {
			1,
			0,
			0,
			65536});
            resources.ApplyResources(this.numPressure, "numPressure");
            this.numPressure.Maximum = new decimal(new int[] {
			10000,
			0,
			0,
			0});
            this.numPressure.Name = "numPressure";
            this.numPressure.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
            //
            // cmbForceConstants
            //
            this.cmbForceConstants.BackColor = System.Drawing.SystemColors.Window;
            this.cmbForceConstants.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbForceConstants, "cmbForceConstants");
            this.cmbForceConstants.Items.AddRange(new object[] {
			resources.GetString("cmbForceConstants.Items"),
			resources.GetString("cmbForceConstants.Items1"),
			resources.GetString("cmbForceConstants.Items2")});
            this.cmbForceConstants.Name = "cmbForceConstants";
            //
            // lblPressure
            //
            this.lblPressure.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblPressure, "lblPressure");
            this.lblPressure.Name = "lblPressure";
            //
            // lblPopulation
            //
            this.lblPopulation.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblPopulation, "lblPopulation");
            this.lblPopulation.Name = "lblPopulation";
            //
            // numTemperature
            //
            this.numTemperature.BackColor = System.Drawing.SystemColors.Window;
            this.numTemperature.DecimalPlaces = 2;
            resources.ApplyResources(this.numTemperature, "numTemperature");
            this.numTemperature.Maximum = new decimal(new int[] {
			100000,
			0,
			0,
			0});
            this.numTemperature.Name = "numTemperature";
            this.numTemperature.Value = new decimal(new int[] {
			298150,
			0,
			0,
			196608});
            //
            // lblSolvation
            //
            this.lblSolvation.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblSolvation, "lblSolvation");
            this.lblSolvation.Name = "lblSolvation";
            //
            // chkAvgEqH
            //
            this.chkAvgEqH.Checked = true;
            this.chkAvgEqH.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkAvgEqH, "chkAvgEqH");
            this.chkAvgEqH.Name = "chkAvgEqH";
            //
            // lblNMRMethod
            //
            this.lblNMRMethod.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblNMRMethod, "lblNMRMethod");
            this.lblNMRMethod.Name = "lblNMRMethod";
            //
            // cmbNMRMethod
            //
            this.cmbNMRMethod.BackColor = System.Drawing.SystemColors.Window;
            this.cmbNMRMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbNMRMethod, "cmbNMRMethod");
            this.cmbNMRMethod.Name = "cmbNMRMethod";
            this.cmbNMRMethod.Sorted = true;
            this.cmbNMRMethod.SelectedIndexChanged += new System.EventHandler(this.cmbNMRMethod_SelectedIndexChanged);
            //
            // cmbSolvent
            //
            this.cmbSolvent.BackColor = System.Drawing.SystemColors.Window;
            this.cmbSolvent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbSolvent, "cmbSolvent");
            this.cmbSolvent.Name = "cmbSolvent";
            this.cmbSolvent.Sorted = true;
            //
            // lblSolvent
            //
            this.lblSolvent.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblSolvent, "lblSolvent");
            this.lblSolvent.Name = "lblSolvent";
            //
            // Properties
            //
            this.Properties.BackColor = System.Drawing.SystemColors.Control;
            this.Properties.Controls.Add(this.chkAllProperties);
            this.Properties.Controls.Add(this.label11);
            this.Properties.Controls.Add(this.chklstProperties);
            resources.ApplyResources(this.Properties, "Properties");
            this.Properties.Name = "Properties";
            //
            // chkAllProperties
            //
            resources.ApplyResources(this.chkAllProperties, "chkAllProperties");
            this.chkAllProperties.Name = "chkAllProperties";
            this.chkAllProperties.CheckedChanged += new System.EventHandler(this.chkAllProperties_CheckedChanged);
            //
            // label11
            //
            this.label11.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            //
            // chklstProperties
            //
            this.chklstProperties.BackColor = System.Drawing.SystemColors.Window;
            this.chklstProperties.CheckOnClick = true;
            resources.ApplyResources(this.chklstProperties, "chklstProperties");
            this.chklstProperties.Name = "chklstProperties";
            this.chklstProperties.Sorted = true;
            //
            // Link1
            //
            this.Controls.Add(this.tbMain);
            resources.ApplyResources(this, "$this");
            this.Name = "Link1";
            this.Load += new System.EventHandler(this.Gaussian_Load);
            this.tbMain.ResumeLayout(false);
            this.Routine.ResumeLayout(false);
            this.Advanced.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numPressure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTemperature)).EndInit();
            this.Properties.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


        #region MyEvents

        /// <summary>
        /// Sets the default wave-function and force-constant selections before regControl.ReadReg
        /// is called for the registered controls.
        /// </summary>
        private void Gaussian_Load(object sender, System.EventArgs e)
        {
            cmbWaveFunction.SelectedIndex = 0;
            cmbForceConstants.SelectedIndex = 0;

            regControl.ReadReg();
        }


        /// <summary>
        /// Ignored while CopyPanel runs. TD options are offered only for single point; the method
        /// handler fired from ChooseJobType also sets them, and this line runs after it, so it
        /// decides.
        /// </summary>
        private void cmbJobType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (isProgramming)
                return;

            ChooseJobType(cmbJobType.Text);
            chkTD.Enabled = btnTD.Enabled = (cmbJobType.Text == TDriver.kComputeProperties);
        }

        /// <summary>
        /// Reacts to a new method: refreshes basis sets, disables the wave function for
        /// no-wave-function and MM methods, greys the solvation label for MM methods, shows the
        /// settings button for DFT and CASSCF, and refreshes properties.
        /// </summary>
        private void cmbMethod_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (isProgramming)
                return;

            // A selection must exist here; the method name comes from the selected item, while
            // SetBasisSets is given the combo text.
            string method = cmbMethod.SelectedItem.ToString();
            SetBasisSets(cmbMethod.Text);

            bool feng = gaNoWaveFunMethods.ContainsKey(method) || gaMethodsMM.ContainsKey(method);
            lblWaveFunction.Enabled = cmbWaveFunction.Enabled = !feng;

            lblSolvation.Enabled = !gaMethodsMM.ContainsKey(method);

            bool isdft = (method.IndexOf(kDFT) == 0);
            if (isdft || method == kCASSCF)
            {
                // The popup opens automatically only for the plain DFT entry or for CASSCF; a
                // customised DFT string only shows the button.
                if (method == kDFT)
                    ShowDFT(true);
                else if (method == kCASSCF)
                    ShowCASSCF(true);
                this.btnMethod.Show();
            }
            else
                this.btnMethod.Hide();
            // TD is enabled here for DFT and HF, whatever the job type.
            chkTD.Enabled = btnTD.Enabled = (isdft || method == kDefaultMethod);

            UpdatePropertyList();
        }

        /// <summary>
        /// Creates the popup once, anchored to cmbMethod, and reuses it; calling with false after
        /// creation lets GetRoutine read the panel without showing it.
        /// </summary>
        void ShowDFT(bool show)
        {
            if (popupDFT == null)
                popupDFT = new PopupContainer(new DFT(this), this.cmbMethod);
            popupDFT.ShowPopup(show);
        }

        void ShowCASSCF(bool show)
        {
            if (popupCASSCF == null)
                popupCASSCF = new PopupContainer(new CASSCF(), this.cmbMethod);
            popupCASSCF.ShowPopup(show);
        }

        /// <summary>
        /// Same pattern for the TD options panel, anchored to chkTD.
        /// </summary>
        void ShowTD(bool show)
        {
            if (popupTD == null)
                popupTD = new PopupContainer(new TD(this), this.chkTD);
            popupTD.ShowPopup(show);
        }

        private void cmbBasisSet_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (isProgramming)
                return;

            ChooseBasisSet(cmbBasisSet.Text);
        }

        /// <summary>
        /// Returns the properties to compute. The job type's own property comes first when there is
        /// one, then each checked item resolved by name through the driver, then Frequencies when
        /// the frequency check is on. Names the driver cannot resolve are skipped.
        /// </summary>
        internal TProperty[] SelectedProperties()
        {
            List<TProperty> props = new List<TProperty>();
            // A job type must be selected; jd.Property is null for all but the two optimization
            // types.
            JobDescriptor jd = jobTypeDescriptor[cmbJobType.Text];
            if (jd != null && jd.Property != null)
                props.Add(jd.Property);
            IProperties all = driver.Properties();
            foreach (string sProperty in chklstProperties.CheckedItems)
            {
                TProperty p = all.Which(sProperty) as TProperty;
                if (p != null)
                {
                    // NMRH1 takes the averaging flag from the NMR options here, so the setting
                    // reaches only properties returned by this call.
                    NMRH1 hh = p as NMRH1;
                    if (hh != null)
                        hh.AverageEquivalentH = chkAvgEqH.Checked;

                    props.Add(p);
                }
            }

            if (chkFreqCheck.Enabled && chkFreqCheck.Checked)
            {
                TProperty freq = all.Which("Frequencies") as TProperty;
                if (freq != null)
                    props.Add(freq);
            }

            return props.ToArray();
        }

        /// <summary>
        /// Index 0 of the wave-function list counts as closed shell.
        /// </summary>
        public bool IsCloseShell()
        {
            return (cmbWaveFunction.SelectedIndex == 0);
        }

        /// <summary>
        /// Builds the '#' route group: a method/basis token, then SCRF, SCF, the job keyword with
        /// options, Pop, Freq and Test, then property keywords from the driver. extraLines is
        /// non-null only for the COSMORS solvation model.
        /// </summary>
        public void GetRoutine(LanveTec.EvneRex.DriverShared.KeywordGroups kgs, out string extraLines)
        {
            extraLines = null;
            LanveTec.EvneRex.DriverShared.KeywordGroup kwGroup = kgs.Create("#", "\n", " ");

            // Starts as null; C# string concatenation treats null as empty, so the first += yields
            // just the appended text.
            string sRoutine = null;
            if (cmbWaveFunction.Enabled)
            {
                // Only the text before the first '-' of the wave-function entry is emitted.
                int n = cmbWaveFunction.Text.IndexOf('-');
                if (n >= 0)
                    sRoutine += cmbWaveFunction.Text.Substring(0, n);
                else
                    sRoutine += cmbWaveFunction.Text;
            }

            if (cmbMethod.Text.IndexOf(kDFT) == 0)
            {
                // The DFT panel is created hidden if the user never opened it, so its default
                // method is used.
                if (popupDFT == null)
                    ShowDFT(false);
                sRoutine += ((DFT)popupDFT.ContentPanel).GetDFTMethod();
            }
            else if (cmbMethod.Text == kCASSCF)
            {
                if (popupCASSCF == null)
                    ShowCASSCF(false);
                CASSCF panel = (CASSCF)popupCASSCF.ContentPanel;
                // CASSCF is written as CASSCF(electrons,orbitals); for example, a panel with 4 and
                // 4 gives CASSCF(4,4).
                sRoutine = sRoutine + cmbMethod.Text + "(" + panel.Electrons().ToString() + "," + panel.Orbitals().ToString() + ")";
            }
            else
            {
                string method = cmbMethod.Text;
                // MP5 is emitted as UMP5 and GVB as GVB(0); other methods are emitted verbatim.
                if (method == "MP5")
                {
                    sRoutine = sRoutine + "U" + method;
                }
                else if (method == "GVB")
                {
                    sRoutine = sRoutine + cmbMethod.Text + "(0)";
                }
                else
                {
                    sRoutine += method;
                }
            }

            // The basis-set text is built only when its list is enabled, so no-basis-set and MM
            // methods get just the method token.
            if (cmbBasisSet.Enabled)
            {
                string sBasisSet = cmbBasisSet.Text;
                // A diffuse option ending with '-' is written in front of the basis name; '+' or
                // '++' is placed inside it by TextParser.InsertDiffuse.
                if (cmbDiffuse.Enabled)
                {
                    string sTmp = cmbDiffuse.Text.Trim();
                    if (sTmp.Length > 0 && sTmp != kNone)
                    {
                        if (sTmp[sTmp.Length - 1] == '-')
                            sBasisSet = sTmp + sBasisSet;
                        else if (sTmp == "+" || sTmp == "++")
                            sBasisSet = TextParser.InsertDiffuse(sBasisSet, sTmp);
                    }
                }
                if (cmbPolarHeavy.Enabled)
                {
                    string sTmp = cmbPolarHeavy.Text.Trim();
                    if (sTmp.Length > 0 && sTmp != kNone)
                    {
                        // Hydrogen functions are added only when heavy-atom functions are chosen,
                        // joined by a comma. Star options and UGBS take the text directly, others
                        // take it in parentheses: 6-31G with d and p gives 6-31G(d,p), and with
                        // '*' gives 6-31G*.
                        if (cmbPolarHydrogen.Enabled)
                        {
                            string sHydrogen = cmbPolarHydrogen.Text.Trim();
                            if (sHydrogen.Length > 0 && sHydrogen != kNone)
                                sTmp += "," + sHydrogen;
                        }
                        if (sTmp[0] == '*' || sBasisSet == "UGBS")
                            sBasisSet += sTmp;
                        else
                            sBasisSet = sBasisSet + "(" + sTmp + ")";
                    }
                }
                sRoutine = sRoutine + "/" + sBasisSet;
            }

            // TD goes ahead of the method token, as 'TD=options method/basis', and '=options' is
            // left out when the panel adds none.
            if (chkTD.Enabled && chkTD.Checked)
            {
                string cc = "TD";
                Keyword kw = new Keyword("");
                if (popupTD == null)
                    ShowTD(false);
                ((TD)popupTD.ContentPanel).GetKeyword(kw);
                string s = kw.ToString();
                if (s.Length > 0)
                    cc += "=" + s;
                sRoutine = cc + " " + sRoutine;
            }
            kwGroup.Create("", sRoutine);

            if (cmbSolvation.Enabled && cmbSolvation.Text != kNone)
            {
                // Dipole adds A0=1.0, COSMO is written as CPCM, and the solvent is always named;
                // COSMORS also returns 'my.cosmo\n' as extra input lines.
                Keyword kw = kwGroup.Create("SCRF");
                if (cmbSolvation.Text == kSolvationDipole)
                    kw.Add("A0", "1.0");
                kw.Add(cmbSolvation.Text == "COSMO" ? "CPCM" : cmbSolvation.Text);
                kw.Add("Solvent", cmbSolvent.Text);
                if (cmbSolvation.Text == kSolvationCOSMORS)
                    extraLines = "my.cosmo\n";
            }

            if (chkUseTight.Enabled && chkUseTight.Checked)
            {
                kwGroup.Create("SCF", "Tight");
            }


            // Called with the group so that the job keyword and its options are created from the
            // current controls.
            JobTypeKeyword(cmbJobType.Text, kwGroup);

            if (cmbPopulation.Enabled && cmbPopulation.Text != null && cmbPopulation.Text != kNone)
                kwGroup.Create("Pop", cmbPopulation.Text);

            if (chkFreqCheck.Enabled && chkFreqCheck.Checked)
                kwGroup.Create("Freq");

            // Let other property contribute keywords
            kwGroup.Create("Test");
            // Properties may add their own keywords to kgs.
            driver.AddPropertyKeywords(chklstProperties, kgs);

            // Force is dropped whenever Opt is present.
            if (kwGroup.Contains("Opt"))
                kwGroup.Remove("Force");
        }

        internal void SetAsDefault()
        {
            // Stores the current values of the registered controls through regControl;
            // Gaussian_Load reads them back on the next load.
            regControl.SaveReg();
        }

        /// <summary>
        /// Applies the all-properties box to each item, but only while the box is enabled;
        /// UpdatePropertyList disables it while syncing its state.
        /// </summary>
        private void chkAllProperties_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!chkAllProperties.Enabled)
                return;
            bool check = chkAllProperties.Checked;
            for (int ii = 0; ii < chklstProperties.Items.Count; ++ii)
                chklstProperties.SetItemChecked(ii, check);
        }

        /// <summary>
        /// The getter needs a selected job type. The setter selects the value in cmbJobType, whose
        /// handler runs ChooseJobType. It then switches to the Properties tab for single point and
        /// Frequency and to Routine otherwise. Pressure and temperature are enabled only for
        /// Frequency, set after the handler has run.
        /// </summary>
        public string JobType
        {
            get
            {
                return cmbJobType.SelectedItem.ToString();
            }
            set
            {
                bool bFrequency = (value == TDriver.kFrequency);
                cmbJobType.SelectedItem = value;
                if (value == TDriver.kComputeProperties || bFrequency)
                    ControlUtil.SelectTab(this.tbMain, "Properties");
                else
                    ControlUtil.SelectTab(this.tbMain, "Routine");

                numPressure.Enabled = bFrequency;
                numTemperature.Enabled = bFrequency;
            }
        }

        /// <summary>
        /// Rewrites the first method entry that starts with DFT as 'DFT = ' plus the DFT panel's
        /// method; does nothing if the DFT popup has never been created.
        /// </summary>
        public void UpdateDFT()
        {
            if (popupDFT == null) return;
            for (int ii = 0; ii < cmbMethod.Items.Count; ++ii)
            {
                if (cmbMethod.Items[ii].ToString().IndexOf(kDFT) == 0)
                {
                    cmbMethod.Items[ii] = "DFT = " + ((DFT)popupDFT.ContentPanel).GetDFTMethod();
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps the solvent list in step with the model; GetRoutine writes the solvent only when a
        /// model other than kNone is active.
        /// </summary>
        private void cmbSolvation_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            cmbSolvent.Enabled = (cmbSolvation.Text != kNone);
        }

        /// <summary>
        /// Toggles the settings popup for DFT or CASSCF; a popup not yet created counts as hidden.
        /// </summary>
        private void btnMethod_Click(object sender, System.EventArgs e)
        {
            if (cmbMethod.Text.IndexOf(kDFT) == 0)
            {
                ShowDFT(popupDFT == null || !popupDFT.Visible);
            }
            else if (cmbMethod.Text == kCASSCF)
            {
                ShowCASSCF(popupCASSCF == null || !popupCASSCF.Visible);
            }
        }

        /// <summary>
        /// Hydrogen polarization becomes selectable only after a heavy-atom option other than kNone
        /// is chosen, which matches how GetRoutine nests the hydrogen part.
        /// </summary>
        private void cmbPolarHeavy_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bool feng = cmbPolarHeavy.Enabled && cmbPolarHeavy.Text != null && cmbPolarHeavy.Text != kNone;
            cmbPolarHydrogen.Enabled = lblPolarHydrogen.Enabled = feng;
        }

        /// <summary>
        /// GIAO removes the Dipole solvation model, the same rule ChooseJobType applies for NMR
        /// jobs.
        /// </summary>
        private void cmbNMRMethod_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bool feng = true;
            if (cmbNMRMethod.Text == "GIAO")
                feng = false;
            ShowSolvation(kSolvationDipole, feng);
        }

        /// <summary>
        /// Toggles the TD options popup; a popup not yet created counts as hidden.
        /// </summary>
        private void btnTD_Click(object sender, System.EventArgs e)
        {
            ShowTD(popupTD == null || !popupTD.Visible);
        }

        /// <summary>
        /// Frequency properties depend on this box, so the list is rebuilt.
        /// </summary>
        private void chkFreqCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdatePropertyList();
        }
        #endregion MyEvents
    }
}
