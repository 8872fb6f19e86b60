/*
 * Keeps the user-defined atom groups of the Define Groups tab and the AutoDock grid and docking
 * template files in step with the form. Each group is a row of controls inside a GroupBox whose
 * name ends in a numeric suffix. Leaving, filling or deleting a row updates dictDefinedGroup and
 * dictGroupName under a key built from that suffix, and WriteDefinedGroupToFile and Tab_selected
 * save and reload those entries through NamedGroups.json. template.gpf and template.dpf are
 * written from numeric controls, rewritten line by line when settings change, and read back into
 * the controls. updateTemplateGPFStatus and updateTemplateDPFStatus mark whether a template
 * already matches the controls, and each prepare button refreshes its template before it writes a
 * batch file of prepare_gpf4.py or prepare_dpf4.py commands and starts a background worker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace LanveTec
{
    public partial class AutoDockUI : AutoDock     
    {
        #region Non UI Code for GetStructure
        /// <summary>
        /// When focus leaves a group row's GroupBox, reads that row's controls back into a
        /// DefinedGroup. It stores the group in dictDefinedGroup and its name in dictGroupName,
        /// both keyed by "txtAtomName" + suffix + "txtGrpName" + suffix, so row 3 uses
        /// "txtAtomName3txtGrpName3". An earlier entry for the same row is replaced, so leaving a
        /// row repeatedly keeps one entry per row.
        /// </summary>
        private void grpControl_Leave(object sender, EventArgs e)
        {
            string name = ((GroupBox)sender).Name;
            // "grpControl" is ten characters long, so removing the first ten leaves the row's
            // numeric suffix: "grpControl3" gives "3". The same suffix ends the name of every
            // control inside that row.
            string nameSymbolSel = name.Remove(0, 10);
            GroupBox groups = null;
            // When the panel has no box of that name, groups stays null and the method stores
            // nothing.
            if (panelDefineControls.Controls.ContainsKey("grpControl" + nameSymbolSel))
            {
                Control[] control = panelDefineControls.Controls.Find("grpControl" + nameSymbolSel, true);
                if (control.Length != 0)
                {
                    groups = (GroupBox)control[0];
                }
                else
                {
                    return;
                }
            }
            string atomName = null;
            string groupName = null;
            float raduis = 0;
            bool posinside = false;
            bool posOutside = false;

            if (groups != null)
            {
                // Controls are matched by exact name. A field whose control is absent keeps its
                // default: null text, radius 0 and both zones false.
                foreach (Control control in groups.Controls)
                {

                    if (control.Name.CompareTo("txtAtomName" + nameSymbolSel) == 0)
                    {
                        atomName = control.Text;
                    }
                    else if (control.Name.CompareTo("txtGrpName" + nameSymbolSel) == 0)
                    {
                        groupName = control.Text;
                    }
                    else if (control.Name.CompareTo("txtRadius" + nameSymbolSel) == 0)
                    {
                        // An empty or unparsable radius is stored as 0 rather than rejected here;
                        // typed characters are filtered separately by txtRadius_TextChanged.
                        if (control.Text == "")
                            raduis = 0;
                        else if (!float.TryParse(control.Text, out raduis))
                            raduis = 0;
                    }
                    else if (control.Name.CompareTo("ChkPosInside" + nameSymbolSel) == 0)
                    {
                        RadioButton chkInside = (RadioButton)control;

                        if (chkInside.Checked == true)
                            posinside = true;
                        else
                            posinside = false;

                    }
                    else if (control.Name.CompareTo("ChkPosOutside" + nameSymbolSel) == 0)
                    {
                        RadioButton chkOutside = (RadioButton)control;

                        if (chkOutside.Checked == true)
                            posOutside = true;
                        else
                            posOutside = false;
                    }
                }
                DefinedGroup dGroup = new DefinedGroup();
                dGroup.atomName = atomName;
                dGroup.Groupname = groupName;
                dGroup.raduis = raduis;
                dGroup.posinside = posinside;
                dGroup.posOutside = posOutside;

                lstgroupName.Add(groupName);
                // Removing first keeps Dictionary.Add from throwing on an existing key. The two
                // dictionaries are removed from and added to together, so they stay keyed alike.
                if (dictDefinedGroup.ContainsKey("txtAtomName" + nameSymbolSel + "txtGrpName" + nameSymbolSel))
                {
                    dictDefinedGroup.Remove("txtAtomName" + nameSymbolSel + "txtGrpName" + nameSymbolSel);
                    dictGroupName.Remove("txtAtomName" + nameSymbolSel + "txtGrpName" + nameSymbolSel);
                }
                dictDefinedGroup.Add("txtAtomName" + nameSymbolSel + "txtGrpName" + nameSymbolSel, dGroup);
                dictGroupName.Add("txtAtomName" + nameSymbolSel + "txtGrpName" + nameSymbolSel, groupName);
            }
        }

        /// <summary>
        /// Returns true when no character falls outside the ASCII letters and digits. "abc1" passes
        /// and "ab-c" fails; an empty string passes because nothing matches.
        /// </summary>
        public bool IsAlphaNumeric(string strToCheck)
        {
            Regex objNotAlphaPattern = new Regex("[^a-zA-Z0-9]");
            return !objNotAlphaPattern.IsMatch(strToCheck);
        }

        /// <summary>
        /// Same test limited to ASCII letters: "abc" passes, "abc1" fails and "" passes.
        /// </summary>
        public bool IsAlpha(string strToCheck)
        {
            Regex objNotAlphaPattern = new Regex("[^a-zA-Z]");
            return !objNotAlphaPattern.IsMatch(strToCheck);
        }

        /// <summary>
        /// Handles a row's delete button. "btnDeleteGroup" has fourteen characters, so
        /// "btnDeleteGroup3" yields suffix "3". The row's stored data is dropped first and the
        /// group is then reported through RemoveGroupFromC3XML. Only after that are the controls
        /// removed and the later rows moved up.
        /// </summary>
        private void btnDeleteGroup_Click(object sender, EventArgs e)
        {

            string name = ((Button)sender).Name;
            string nameSymbolSel = name.Remove(0, 14);

            if (dictDefinedGroup.ContainsKey("txtAtomName" + nameSymbolSel + "txtGrpName" + nameSymbolSel))
            {
                dictDefinedGroup.Remove("txtAtomName" + nameSymbolSel + "txtGrpName" + nameSymbolSel);
                dictGroupName.Remove("txtAtomName" + nameSymbolSel + "txtGrpName" + nameSymbolSel);
            }
            RemoveGroupFromC3XML(name);
            DeleteTheControls(nameSymbolSel);

        }

        /// <summary>
        /// Looks up the row suffix in controlIDGroupID to get the group id as text, converts it to
        /// an integer and raises C3XMLAtomPropertyEvent with it. It takes the full button name and
        /// strips the same fourteen characters itself. A missing key, a non-numeric id or an event
        /// with no handlers raises an exception that the empty catch swallows, so the row is still
        /// deleted afterwards.
        /// </summary>
        private void RemoveGroupFromC3XML(string name)
        {

            try
            {
                string nameSymbolSel = name.Remove(0, 14);
                string ids = controlIDGroupID[nameSymbolSel];
                int id = Convert.ToInt32(ids);
                this.C3XMLAtomPropertyEvent.Invoke(id);
            }
            catch
            {
            }

            
        }

        /// <summary>
        /// Finds the row's GroupBox by name. Later rows are moved before the box is removed,
        /// because ArrangeRemainingData needs the deleted box's location as the first free slot.
        /// </summary>
        private void DeleteTheControls(string nameSymbolSel)
        {
            if (panelDefineControls.Controls.ContainsKey("grpControl" + nameSymbolSel))
            {
                Control[] control = panelDefineControls.Controls.Find("grpControl" + nameSymbolSel, true);
                GroupBox groups = null;
                if (control.Length != 0)
                {
                    groups = (GroupBox)control[0];
                }
                else
                {
                    return;
                }
                ArrangeRemainingData(nameSymbolSel, groups.Location);
                panelDefineControls.Controls.Remove(groups);
            }
        }
        /// <summary>
        /// Moves every remaining row after the deleted one up by one slot, with each box taking the
        /// location of the box before it. It walks suffixes from the deleted suffix plus one up to
        /// nameSymbol minus one. Suffixes whose box was deleted earlier are skipped by the
        /// ContainsKey test, and boxes keep their names, so suffixes are never renumbered. The last
        /// vacated location is left in the shared x and y fields.
        /// </summary>
        private void ArrangeRemainingData(string nameSymbolSel, Point location)
        {
            int data1 = Convert.ToInt32(nameSymbolSel) + 1;
            Point p1 = new Point(0, 0);
            p1 = location;
            Point p2 = new Point(0, 0);
            int countValue = 0;
            // Example: row 1 is deleted at (0,30), and rows 2 and 3 sit at (0,60) and (0,90). Row
            // 2 moves to (0,30) and row 3 to (0,60), leaving p2 at (0,90), which becomes x=0,
            // y=90.
            for (int i = data1; i < nameSymbol; i++)
            {
                if (panelDefineControls.Controls.ContainsKey("grpControl" + i.ToString()))
                {
                    Control[] control = panelDefineControls.Controls.Find("grpControl" + i.ToString(), true);
                    GroupBox groups = null;
                    if (control.Length != 0)
                    {
                        groups = (GroupBox)control[0];
                    }
                    else
                    {
                        // If a name is listed but Find returns nothing, the method returns at once
                        // and leaves x and y unchanged.
                        return;
                    }
                    if (groups != null)
                    {
                        p2 = groups.Location;
                        groups.Location = p1;
                        p1 = p2;

                        countValue++;
                    }



                }
            }
            // When no later row was moved, the free slot is the deleted row's own location.
            if (countValue == 0)
            {

                p2 = location;
            }
            x = p2.X;
            y = p2.Y;

        }
        /// <summary>
        /// Accepts strings made of digits and dots with at most one dot. "2.5" and "25" pass,
        /// "2.5.1" fails the second pattern and "2a" fails the first. An empty string and a lone
        /// "." also pass, since neither pattern matches them.
        /// </summary>
        public bool IsPositiveNumber(string strNumber)
        {
            Regex objNotPositivePattern = new Regex("[^0-9.]");
            Regex objNotNumberPattern = new Regex("[0-9]*[.][0-9]*[.][0-9]*");
            return !objNotPositivePattern.IsMatch(strNumber) && !objNotNumberPattern.IsMatch(strNumber);
        }


        /// <summary>
        /// Checks each edit of a radius box. On an invalid value the last character is dropped, so
        /// "2a" becomes "2". If nothing is left, as with a single "a", the box is cleared and a
        /// second message asks for a radius above zero. Assigning Text raises TextChanged again, so
        /// the new text is checked by this same handler.
        /// </summary>
        private void txtRadius_TextChanged(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            string name = ((TextBox)sender).Name;
            if (!IsPositiveNumber(txt.Text))
            {
                MessageBox.Show("Invalid entry", "ChemBio3D Ultra", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                string mystr = txt.Text;
                int lenLabel = mystr.Length;

                if (lenLabel > 1)
                    mystr = mystr.Remove(lenLabel - 1, 1);

                else
                    mystr = "";

                if (mystr == "")
                {
                    txt.Text = "";
                    MessageBox.Show("Invalid Value, Enter the radius > 0", "ChemBio3D Ultra", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                txt.Text = mystr;
            }
        }


        /// <summary>
        /// Filters group names as they are typed by checking the character just before the caret.
        /// The first character must be a letter and any later one a letter or digit; otherwise the
        /// character is removed. With the caret at position 0 there is no typed character to check,
        /// so the handler returns.
        /// </summary>
        private void txtGrpName_TextChanged(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            int posCurrentText = txt.SelectionStart;
            if (posCurrentText <= 0)
                return;
            else
            {
                int pos = txt.SelectionStart - 1;
                char c = txt.Text[pos];
                if (pos == 0 && !char.IsLetter(c))
                {

                    txt.Text = txt.Text.Remove(pos, 1); //delete the leading number
                }
                else if (pos >= 1 && !char.IsLetterOrDigit(c))
                {
                    txt.Text = txt.Text.Remove(pos, 1);
                }
                txt.SelectionStart = pos + 1;
            }
        }

        /// <summary>
        /// Rebuilds the group rows from NamedGroups.json in the working directory when the Define
        /// Groups tab is selected.
        /// </summary>
        private void Tab_selected(object sender, EventArgs e)
        {

            TabPage tabselect = tabControl1.SelectedTab;
            // Only loads the saved groups while no groups are defined, so selecting the tab again
            // does not add duplicate rows.
            if (tabselect.Text == "Define Groups" && dictDefinedGroup.Count <= 0)
            {
                if (File.Exists(WorkingDIR + "NamedGroups.json"))
                {
                    // Each saved group becomes one row of the form below.
                    DefinedGroups saved = (DefinedGroups)createJSONObjectBy<DefinedGroups>(WorkingDIR + "NamedGroups.json");
                    // Each saved group is flattened into one comma-separated line. The first
                    // column holds the atom details joined by ".", the atom poses joined by
                    // newlines and the group id, separated by ":". For atoms C1 and C2, one pose p
                    // and id 7 it reads "C1.C2:p:7", and WriteDefinedGroupToFile splits it back on
                    // ":" and ".". The booleans become "True" or "False", which
                    // SetOtherValuesToControls tests against.
                    string[] readText = saved.namedgroups.Select(g => String.Join(",", String.Join(".", g.atomDetails) + ":" + String.Join("\n", g.atomPose) + ":" + g.groupID, g.name, g.inside, g.outside, g.radius)).ToArray();
                    string[] datavalues;
                    foreach (string _ in readText)
                    {
                        // Each row is atom names, group name, inside flag, outside flag,
                        // radius, in that column order.
                        datavalues = _.Split(',');
                        // The header labels and the tooltip are created once. DefineLabels sets
                        // ActiveGroup to true, so later rows skip this block.
                        if (ActiveGroup == false)
                        {
                            panelDefineControls.Enabled = true;

                            DefineLabels();

                            toolTip = new ToolTip();
                        }
                        // AddControls receives the encoded atom column. The row it creates is
                        // expected to carry suffix nameSymbol - 1, the suffix that
                        // SetOtherValuesToControls then fills in.
                        AddControls(datavalues[0]);

                        SetOtherValuesToControls(nameSymbol - 1, _);

                    }
                }
            }
        }

        /// <summary>
        /// Fills an existing row's controls from one saved line and registers the same values in
        /// dictDefinedGroup and dictGroupName under the row key, replacing any entry already there.
        /// Columns 2 and 3 leave a radio button unchecked only when the text is exactly "False";
        /// any other text checks it. The radius column goes through Convert.ToSingle, so a
        /// non-numeric value throws here.
        /// </summary>
        private void SetOtherValuesToControls(int nameSymbolData, string values)
        {
            string[] datavalues;
            datavalues = values.Split(',');
            if (panelDefineControls.Controls.ContainsKey("grpControl" + nameSymbolData.ToString()))
            {
                Control[] controls = panelDefineControls.Controls.Find("grpControl" + nameSymbolData.ToString(), true);
                GroupBox groups = null;
                if (controls.Length != 0)
                {
                    groups = (GroupBox)controls[0];
                }
                else
                {
                    return;
                }
                DefinedGroup dGroup = new DefinedGroup();
                if (groups != null)
                {
                    Control.ControlCollection uiControl = groups.Controls;

                    foreach (Control control in uiControl)
                    {
                        if (control.Name == "txtAtomName" + nameSymbolData.ToString())
                        {
                            control.Text = datavalues[0];
                            dGroup.atomName = datavalues[0];
                        }
                        if (control.Name == "txtGrpName" + nameSymbolData.ToString())
                        {
                            control.Text = datavalues[1];
                            dGroup.Groupname = datavalues[1];
                        }
                        if (control.Name == "txtRadius" + nameSymbolData.ToString())
                        {
                            control.Text = datavalues[4];
                            dGroup.raduis = Convert.ToSingle(datavalues[4]);
                        }
                        if (control.Name == "ChkPosInside" + nameSymbolData.ToString())
                        {
                            RadioButton chkInside = (RadioButton)control;
                            if (datavalues[2] == "False")
                                chkInside.Checked = false;
                            else
                                chkInside.Checked = true;
                            dGroup.posinside = chkInside.Checked;

                        }
                        if (control.Name == "ChkPosOutside" + nameSymbolData.ToString())
                        {
                            RadioButton chkOutside = (RadioButton)control;
                            if (datavalues[3] == "False")
                                chkOutside.Checked = false;
                            else
                                chkOutside.Checked = true;
                            dGroup.posOutside = chkOutside.Checked;
                        }
                    }

                    if (dictDefinedGroup.ContainsKey("txtAtomName" + nameSymbolData + "txtGrpName" + nameSymbolData))
                    {
                        dictDefinedGroup.Remove("txtAtomName" + nameSymbolData + "txtGrpName" + nameSymbolData);
                        dictGroupName.Remove("txtAtomName" + nameSymbolData + "txtGrpName" + nameSymbolData);
                    }
                    dictDefinedGroup.Add("txtAtomName" + nameSymbolData + "txtGrpName" + nameSymbolData, dGroup);

                    dictGroupName.Add("txtAtomName" + nameSymbolData + "txtGrpName" + nameSymbolData, dGroup.Groupname);

                }
            }
        }

        /// <summary>
        /// Adds the six column header labels in one row at the shared y, starting at the shared x.
        /// Each label advances x by a fixed width step plus an 8-pixel gap. Starting from x=0 the
        /// labels land at 0, 108, 216, 264, 322 and 380, and x ends at 380 because the last label
        /// does not advance it.
        /// </summary>
        private void DefineLabels()
        {
            Label label1 = new Label();
            label1.Text = "Atom Names(<=20)";
            label1.SetBounds(x, y, 100, 30);
            label1.Visible = true;
            label1.Enabled = true;
            panelDefineControls.Controls.Add(label1);

            x = x + 100 + 8;
            Label label2 = new Label();
            label2.Text = "Group Name(<=10)";
            label2.SetBounds(x, y, 100, 30);
            label2.Visible = true;
            label2.Enabled = true;
            panelDefineControls.Controls.Add(label2);

            x = x + 100 + 8;
            Label label3 = new Label();
            label3.Text = "Radius(A)";
            label3.SetBounds(x, y, 50, 30);
            label3.Visible = true;
            label3.Enabled = true;
            panelDefineControls.Controls.Add(label3);

            x = x + 40 + 8;
            Label label4 = new Label();
            label4.Text = "Exclusion Zone";
            label4.SetBounds(x, y, 55, 40);
            label4.Visible = true;
            label4.Enabled = true;
            panelDefineControls.Controls.Add(label4);
            x = x + 50 + 8;
            Label label5 = new Label();
            label5.Text = "Inclusion Zone";
            label5.SetBounds(x, y, 50, 40);
            label5.Visible = true;
            label5.Enabled = true;
            panelDefineControls.Controls.Add(label5);
            x = x + 50 + 8;
            Label label6 = new Label();
            label6.Text = "Delete Group?";
            label6.SetBounds(x, y, 50, 30);
            label6.Visible = true;
            label6.Enabled = true;
            panelDefineControls.Controls.Add(label6);

            // Marks the header as created so Tab_selected does not add a second set.
            ActiveGroup = true;
        }

       

        /// <summary>
        /// Serializes every entry of dictDefinedGroup into NamedGroups.json, overwriting the file,
        /// in the shape that Tab_selected reads back. Nothing is written when no group is defined.
        /// Any exception, including one from a malformed atom field, aborts the whole write and is
        /// reported through ErrorStatusLog.
        /// </summary>
        public void WriteDefinedGroupToFile()
        {
            try
            {
                String atomDetailFile = null;
            if(dictDefinedGroup.Count>0)
            {
                if (WorkingDIR != null)
                    atomDetailFile = WorkingDIR + "NamedGroups.json";
                ICollection definedG = this.dictDefinedGroup.Values;
               
                    DefinedGroups groups = new DefinedGroups();
                    groups.namedgroups = new List<NamedgroupProperties>();
                    foreach(Object obj in definedG)
                {
                    DefinedGroup dGroup = (DefinedGroup)obj;
                    string readtext = dGroup.atomName.Trim();
                    NamedgroupProperties grp = new NamedgroupProperties();
                    grp.atomDetails = new List<string>();
                    grp.atomPose = new List<string>();

                    grp.name = dGroup.Groupname;
                    grp.inside = dGroup.posinside;
                    grp.outside = dGroup.posOutside;
                    grp.radius = dGroup.raduis;
                    {
                    string[] datavalues;
                    // The atom field is expected in the form "atoms:poses:id". Without at least
                    // one ":" the index datavalues[1] is out of range, and the outer catch ends
                    // the write.
                    datavalues = (readtext.Split(':'));
                    string[] splitValues = datavalues[0].Split('.');
                        
                    grp.atomDetails = splitValues.ToList<string>();
                        // List.Remove drops only the first empty entry, which is the one a
                        // trailing "." produces. "C1.C2." splits to C1, C2 and "", and C1 and C2
                        // are kept.
                        if (grp.atomDetails.Contains(""))
                            grp.atomDetails.Remove("");
                    // A missing or non-numeric id falls back to 0 instead of aborting the group.
                    try
                    {
                            grp.groupID = Convert.ToInt32(datavalues[2]);
                    }
                    catch
                    {
                             grp.groupID = 0;
                    }
                    // Poses are split on newlines, the separator Tab_selected uses when it joins
                    // them on load.
                    string[] splitvalues1 = datavalues[1].Split('\n');
                        grp.atomPose = splitvalues1.ToList<string>();
                        if(grp.atomPose.Contains(""))
                            grp.atomPose.Remove("");
                    }
                    groups.namedgroups.Add(grp);
                }
                {
                    System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    {
                    // The serializer turns the whole DefinedGroups object, with its namedgroups
                    // list, into one JSON string.
                    string result = serializer.Serialize(groups);
                    File.WriteAllText(atomDetailFile, result);
                    }
                }
            }
            }
            catch
            {
                ErrorStatusLog("Defined groups data could not be identified due to some internal error.");
            }
        }
        #endregion

        /// <summary>
        /// Mirrors the check box into showGridBox; nothing is redrawn here.
        /// </summary>
        private void checkBox_DisplayGridBox_CheckedChanged(object sender, EventArgs e)
        {
            showGridBox = checkBox_DisplayGridBox.Checked;
        }

        #region UI features and events for Template GPF

        /// <summary>
        /// Writes template.gpf from the grid controls and builds the prepare_gpf4.py command
        /// without running it. The command is shown in gpfCommandtxt, where writeGpfCommand and the
        /// GPF background worker pick it up. Returns silently until a receptor is prepared. Any
        /// exception is swallowed, and a failure before the status flags are set leaves them as
        /// they were.
        /// </summary>
        public void createTemplateGPF()
        {
            if (receptor == null || !receptorPrepared)
            {
                return;
            }

            try
            {
                String gpfTemplateFileName = String.Format("{0}{1}", workingDIR, "template.gpf");

                if (File.Exists(gpfTemplateFileName))
                {
                    File.Delete(gpfTemplateFileName);
                }

                StreamWriter strmTemplate = new StreamWriter(gpfTemplateFileName);

                // The template holds three lines, such as "npts 40 40 40", "spacing 0.375" and
                // "gridcenter 1.500 -2.000 3.250". updateTemplateGPF later finds these lines by
                // their keywords.
                string npts = String.Format("{0} {1} {2} {3}", "npts", numericUpDown_numberOfPointsX.Value, numericUpDown_numberOfPointsY.Value, numericUpDown_numberOfPointsZ.Value);
                strmTemplate.WriteLine(npts);
                string gridSpace = String.Format("{0} {1:0.00}", "spacing", textBox_spacing.Text);
                strmTemplate.WriteLine(gridSpace);
                string gridCenter = String.Format("{0} {1:0.000} {2:0.000} {3:0.000}", "gridcenter", numericUpDown_centerX.Value, numericUpDown_centerY.Value, numericUpDown_centerZ.Value);
                strmTemplate.WriteLine(gridCenter);

                strmTemplate.Close();

                // Both flags are set only after the file is closed, so a write that throws does
                // not set them and the next action tries again.
                updateTemplateGPFStatus = true;
                templateGPFCreated = true;

                // An empty outputFileName falls back to workingDIR + receptor name + ".pdbqt".
                string fileName = (receptor.outputFileName == "" ? workingDIR + receptor.name + ".pdbqt" : receptor.outputFileName);
                string gpf = receptor.name + ".gpf";
                string outputDir = workingDIR;

                // The command runs the configured python interpreter on the prepare_gpf4.py path
                // from pythonScripts. It passes the receptor (-r), the template (-i), the output
                // gpf name (-o) and the output directory (-d). receptor.gpfFileName keeps only the
                // bare name, without the directory.
                string command = String.Format("{0} {1} -r {2} -i {3} -o {4} -d {5}", python, pythonScripts["prepare_gpf4.py"], fileName, gpfTemplateFileName, gpf, outputDir);

                this.maskedTextBox_templateGPF.Text = (workingDIR + "template.gpf");
                this.gpfCommandtxt.Text = command;
                receptor.gpfFileName = gpf;
        }
            catch
            {
            }
        }

        /// <summary>
        /// Rewrites template.gpf in place. Each line containing "gridcenter", "spacing" or "npts"
        /// is replaced by a freshly formatted line from the controls, and other lines are copied,
        /// so hand edits to other keys survive. When none of these lines exists the file is left
        /// untouched and the status flag is not set. When the file is missing, createTemplateGPF
        /// writes a new one.
        /// </summary>
        public void updateTemplateGPF()
        {
            if (receptor == null || !receptorPrepared)
            {
                return;
            }

            try
            {
                String gpfTemplateFileName = String.Format("{0}{1}", workingDIR, "template.gpf");

                if (File.Exists(gpfTemplateFileName))
                {
                    string[] existingLines = File.ReadAllLines(gpfTemplateFileName);
                    string gridCenterS = "gridcenter";
                    string gridSpacingS = "spacing";
                    string nptsS = "npts";

                    string npts = String.Format("{0} {1} {2} {3}", "npts", numericUpDown_numberOfPointsX.Value, numericUpDown_numberOfPointsY.Value, numericUpDown_numberOfPointsZ.Value);
                    string gridSpace = String.Format("{0} {1:0.00}", "spacing", textBox_spacing.Text);
                    string gridCenter = String.Format("{0} {1:0.000} {2:0.000} {3:0.000}", "gridcenter", numericUpDown_centerX.Value, numericUpDown_centerY.Value, numericUpDown_centerZ.Value);

                    string[] lines = new string[existingLines.Length];
                    bool lineFound = false;
                    int j;
                    for (j = 0; j < existingLines.Count(); j++)
                    {
                        // Matching uses Contains, so a line is replaced when the keyword appears
                        // anywhere in it. The checks run in the order gridcenter, spacing, npts,
                        // and the first hit wins.
                        if (existingLines[j].Contains(gridCenterS))
                        {
                            lines[j] = gridCenter;
                            lineFound = true;
                            continue;
                        }

                        if (existingLines[j].Contains(gridSpacingS))
                        {
                            lines[j] = gridSpace;
                            lineFound = true;
                            continue;
                        }

                        if (existingLines[j].Contains(nptsS))
                        {
                            lines[j] = npts;
                            lineFound = true;
                            continue;
                        }

                        lines[j] = existingLines[j];
                    }

                    if (!lineFound)
                    {
                        return;
                    }

                    for (int i = j + 1; i < existingLines.Count(); i++)
                    {
                        lines[i - 1] = existingLines[i];
                    }

                    File.WriteAllLines(gpfTemplateFileName, lines);

                    updateTemplateGPFStatus = true;
                }
                else
                {
                    createTemplateGPF();
                }
            }
            catch
            {
            }
        }

        

        /// <summary>
        /// Reads template.gpf back into the grid controls after LigandDict parses it. If the parser
        /// reports an error, the method logs a message and stops.
        /// </summary>
        public void updateGridSettingsFromTemplateFile()
        {
            if (receptor == null || !receptorPrepared)
            {
                return;
            }

            try
            {
                string gpfTemplateFileName = workingDIR + "template.gpf";

                if (File.Exists(gpfTemplateFileName))
                {
                    LigandDict gpft = new LigandDict(gpfTemplateFileName);

                    gpft.LDParse();
                    if (gpft.error != null)
                    {
                        ErrorStatusLog("Error in template file. Please verify the file template.gpf in the working directory.");
                        return;
                    }
                    bool templateFileEdited = false;

                    // Grid center values are assigned as parsed. A value outside a NumericUpDown's
                    // Minimum..Maximum range makes the assignment throw, and the catch below then
                    // skips the remaining parameters.
                    foreach (string parameter in gpft.gpfParameters.Keys)
                    {
                        switch (parameter)
                        {
                            case "gridcenter":
                               numericUpDown_centerX.Value= (decimal)gpft.gpfParameters[parameter][0];
                            numericUpDown_centerY.Value= (decimal)gpft.gpfParameters[parameter][1];
                            numericUpDown_centerZ.Value= (decimal)gpft.gpfParameters[parameter][2];    
                                break;
                            case "spacing":
                                textBox_spacing.Text = gpft.gpfParameters[parameter][0].ToString();
                                break;
                            // Each of the three point counts is clamped on its own to its min and
                            // max fields and logged when changed. An X count above maxNPTSX
                            // becomes maxNPTSX, while in-range Y and Z values are kept.
                            case "npts":
                                if ((decimal)gpft.gpfParameters[parameter][0] > maxNPTSX)
                                {
                                    numericUpDown_numberOfPointsX.Value = maxNPTSX;
                                    templateFileEdited = true;
                                    ErrorStatusLog("Number of points set in the template file for X direction of the grid exceeds the maximum limit. Setting to the maximum value.");
                                }
                                 else if((decimal)gpft.gpfParameters[parameter][0] < minNPTSX)
                                {
                                    numericUpDown_numberOfPointsX.Value = minNPTSX;
                                    templateFileEdited = true;
                                    ErrorStatusLog("Number of points set in the template file for X direction of the grid is less than the minimum value. Setting to the minimum value.");
                                   }
                                else
                                {
                                    numericUpDown_numberOfPointsX.Value = (decimal)gpft.gpfParameters[parameter][0];
                                }

                                if ((decimal)gpft.gpfParameters[parameter][1] > maxNPTSY)
                                {
                                    numericUpDown_numberOfPointsY.Value = maxNPTSY;
                                    templateFileEdited = true;
                                    ErrorStatusLog("Number of points set in the template file for Y direction of the grid exceeds the maximum limit. Setting to the maximum value.");
                                }
                                else if((decimal)gpft.gpfParameters[parameter][1] < minNPTSY)
                                {
                                    numericUpDown_numberOfPointsY.Value = minNPTSY;
                                    templateFileEdited = true;
                                    ErrorStatusLog("Number of points set in the template file for Y direction of the grid is less than the minimum value. Setting to the minimum value.");
                                }
                                else
                                {
                                    numericUpDown_numberOfPointsY.Value = (decimal)gpft.gpfParameters[parameter][1];
                                }

                                if ((decimal)gpft.gpfParameters[parameter][2] > maxNPTSZ)
                                {
                                    numericUpDown_numberOfPointsZ.Value = maxNPTSZ;
                                    templateFileEdited = true;
                                    ErrorStatusLog("Number of points set in the template file for Z direction of the grid exceeds the maximum limit. Setting to the maximum value.");
                                }
                                else if((decimal)gpft.gpfParameters[parameter][2] < minNPTSZ)
                                {
                                    numericUpDown_numberOfPointsZ.Value = minNPTSZ;
                                    templateFileEdited = true;
                                    ErrorStatusLog("Number of points set in the template file for Z direction of the grid is less than the minimum value. Setting to the minimum value.");
                                }
                                else
                                {
                                    numericUpDown_numberOfPointsZ.Value = (decimal)gpft.gpfParameters[parameter][2];
                                }
                                break;
                        }
                    }

                    // A clamped value leaves the file disagreeing with the controls, so the
                    // template is rewritten from them.
                    if (templateFileEdited)
                    {
                        updateTemplateGPF();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Makes sure the template matches the controls, then opens it in Notepad. WaitForExit
        /// blocks the UI thread until Notepad is closed. The warning is logged afterwards whether
        /// or not the file existed, and the edited file is not read back here.
        /// </summary>
        private void button_editTemplateGPF_Click(object sender, EventArgs e)
        {
            if (receptor == null || !receptorPrepared)
            {
                ErrorStatusLog("Please prepare the receptor pdbqt file.");
                return;
            }

            if (!updateTemplateGPFStatus)
            {
                updateTemplateGPF();
            }

            string templateDPFFile = workingDIR + "template.gpf";

            if (File.Exists(templateDPFFile))
            {
                try
                {
                    Process myProcess = new Process();
                    myProcess.StartInfo.FileName = "notepad.exe";
                    myProcess.StartInfo.Arguments = templateDPFFile;
                    myProcess.Start();
                    myProcess.WaitForExit();
                }
                catch
                {
                }
            }

            ErrorStatusLog("You are modifying the script manually. If done incorrectly, this may cause the job to not be performed properly.");
        }

        /// <summary>
        /// Executes the batch file to prepare the grid parameter file.
        /// </summary>
        private void button_runPrepareGPF_Click(object sender, EventArgs e)
        {
            if (receptor == null || !receptorPrepared)
            {
                ErrorStatusLog("Please prepare the receptor pdbqt file.");
                return;
            }

            // Refreshes template.gpf before the command that reads it is written to the batch file
            // and run.
            if (!updateTemplateGPFStatus)
            {
                updateTemplateGPF();
            }

            try
            {
                if (gpfCommandtxt.Text.Trim() != "")
                {
                    writeGpfCommand();
                    // IsBusy prevents a second start while a run is in progress. The button is
                    // disabled here and is not re-enabled in this method.
                    if (!backgroundWorker_PrepareGPF.IsBusy)
                    {
                        button_runPrepareGPF.Enabled = false;
                        backgroundWorker_PrepareGPF.RunWorkerAsync();
                    }
                }
                else
                {
                    ErrorStatusLog("Please create the commands for grid parameter file creation.");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the command for preparation of gpf file in the batch file.
        /// </summary>
        private void writeGpfCommand()
        {
            try
            {
                // The batch file is rebuilt from scratch each time and holds exactly the text
                // shown in gpfCommandtxt, so manual edits to that box are what runs.
                String gpfBatchFile = String.Format(@"{0}\{1}", workingDIR, "prepareGPF.bat");
                if (File.Exists(gpfBatchFile))
                {
                    File.Delete(gpfBatchFile);
                }

                StreamWriter strmGPFBatch = new StreamWriter(gpfBatchFile);

                strmGPFBatch.WriteLine(gpfCommandtxt.Text);

                strmGPFBatch.Close();
            }
            catch
            {
            }
        }

        #endregion

        #region UI features and events for Prepare DPF

        /// <summary>
        /// Performs the same in-place rewrite as updateTemplateGPF for the four genetic algorithm
        /// keys ga_pop_size, ga_num_evals, ga_num_generations and ga_run, producing lines such as
        /// "ga_run 10". It runs only once ligands are prepared and falls back to createTemplateDPF
        /// when the file is missing.
        /// </summary>
        public void updateTemplateDPF()
        {
            if (!ligandsPrepared)
            {
                return;
            }

            try
            {
                String dpfTemplateFileName = String.Format("{0}{1}", workingDIR, "template.dpf");

                if (File.Exists(dpfTemplateFileName))
                {
                    string[] existingLines = File.ReadAllLines(dpfTemplateFileName);
                    string popSizeS = "ga_pop_size";
                    string evalS = "ga_num_evals";
                    string generationsS = "ga_num_generations";
                    string dockingLevelS = "ga_run";

                    string dockingLevel = String.Format("{0} {1}", "ga_run", numericUpDown_docking.Value);
                    string evaluation = String.Format("{0} {1}", "ga_num_evals", numericUpDown_evaluations.Value);
                    string generations = String.Format("{0} {1}", "ga_num_generations", numericUpDown_generations.Value);
                    string population = String.Format("{0} {1}", "ga_pop_size", numericUpDown_population.Value);

                    string[] lines = new string[existingLines.Length];
                    bool lineFound = false;
                    int j;
                    for (j = 0; j < existingLines.Count(); j++)
                    {
                        // The checks go in the order population, evaluations, generations, run,
                        // and a line is replaced by the first key it contains.
                        if (existingLines[j].Contains(popSizeS))
                        {
                            lines[j] = population;
                            lineFound = true;
                            continue;
                        }

                        if (existingLines[j].Contains(evalS))
                        {
                            lines[j] = evaluation;
                            lineFound = true;
                            continue;
                        }

                        if (existingLines[j].Contains(generationsS))
                        {
                            lines[j] = generations;
                            lineFound = true;
                            continue;
                        }

                        if (existingLines[j].Contains(dockingLevelS))
                        {
                            lines[j] = dockingLevel;
                            lineFound = true;
                            continue;
                        }

                        lines[j] = existingLines[j];
                    }

                    if (!lineFound)
                    {
                        return;
                    }

                    for (int i = j + 1; i < existingLines.Count(); i++)
                    {
                        lines[i - 1] = existingLines[i];
                    }

                    File.WriteAllLines(dpfTemplateFileName, lines);

                    updateTemplateDPFStatus = true;
                }
                else
                {
                    createTemplateDPF();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the docking controls from template.dpf. The values are clamped to each control's
        /// range, and the parse error is reported only afterwards.
        /// </summary>
        public void updateDPFSettingsFromTemplateFile()
        {
            string dpfTemplateFileName = workingDIR + "template.dpf";

            if (File.Exists(dpfTemplateFileName))
            {
                LigandDict dpft = new LigandDict(dpfTemplateFileName);

                dpft.LDParse();

                // Only the four GA keys are applied; any other parameter in the file is ignored.
                foreach (string parameter in dpft.dpfParameters.Keys)
                {
                    switch (parameter)
                    {
                        case "ga_run":
                            numericUpDown_docking.Value = clampToRange(numericUpDown_docking, dpft.dpfParameters[parameter]);
                            break;
                        case "ga_num_evals":
                            numericUpDown_evaluations.Value = clampToRange(numericUpDown_evaluations, dpft.dpfParameters[parameter]);
                            break;
                        case "ga_num_generations":
                            numericUpDown_generations.Value = clampToRange(numericUpDown_generations, dpft.dpfParameters[parameter]);
                            break;
                        case "ga_pop_size":
                            numericUpDown_population.Value = clampToRange(numericUpDown_population, dpft.dpfParameters[parameter]);
                            break;
                    }
                }
                if (dpft.error != null)
                {
                    ErrorStatusLog("Error in template file. Please verify the file template.dpf in the working directory.");
                }
            }
        }

        /// <summary>
        /// Bounds a value to the control's range so that assigning Value cannot throw. With Minimum
        /// 1 and Maximum 100, 250 becomes 100, -5 becomes 1 and 42 stays 42.
        /// </summary>
        private static decimal clampToRange(NumericUpDown control, decimal value)
        {
            return Math.Min(control.Maximum, Math.Max(control.Minimum, value));
        }

        /// <summary>
        /// Requires a prepared receptor and prepared ligands, then refreshes template.dpf. It
        /// writes the ligand commands to prepareDPF.bat and starts the DPF background worker unless
        /// a run is already in progress.
        /// </summary>
        private void button_prepareDPF_Click(object sender, EventArgs e)
        {
            if (receptor == null || !receptorPrepared)
            {
                ErrorStatusLog("Please prepare the receptor pdbqt file.");
                return;
            }

            if (!ligandsPrepared)
            {
                ErrorStatusLog("Please prepare the ligand pdbqt file(s).");
                return;
            }

            if (!updateTemplateDPFStatus)
            {
                updateTemplateDPF();
            }

            

            if (ligandDPFCommandText.Text.Trim() != "")
            {
                writeLigandDPFCommand();
                if (!backgroundWorker_PrepareDPF.IsBusy)
                {
                    button_prepareDPF.Enabled = false;
                    backgroundWorker_PrepareDPF.RunWorkerAsync();
                }
            }
            else
            {
                ErrorStatusLog("Please create the commands for docking parameter file creation.");
            }
        }

        /// <summary>
        /// Writes the batch file containing commands of preparation of dpf for ligands
        /// </summary>
        private void writeLigandDPFCommand()
        {
            // The batch file gets the whole text of ligandDPFCommandText, one command per ligand
            // as built by updateDPFCommands.
            String ligandDPFBatchFile = String.Format(@"{0}\{1}", workingDIR, "prepareDPF.bat");
            if (File.Exists(ligandDPFBatchFile))
            {
                File.Delete(ligandDPFBatchFile);
            }

            StreamWriter strmLigandDPFBatch = new StreamWriter(ligandDPFBatchFile);

            strmLigandDPFBatch.WriteLine(ligandDPFCommandText.Text);

            strmLigandDPFBatch.Close();
        }

        /// <summary>
        /// Entering the Prepare DPF or Run AutoDock tab brings the docking commands and the
        /// ligand list up to date. The commands name the template, so it is written first.
        /// </summary>
        private void tabPrepaareDPF_Enter(object sender, EventArgs e)
        {
            if (receptor == null || !receptorPrepared)
            {
                return;
            }
            if (!updateTemplateDPFStatus)
            {
                updateTemplateDPF();
            }
            // updateDPFCommands returns without changes until ligands are prepared, since this
            // handler checks only the receptor.
            updateDPFCommands();
            prepareAutodockFiles();
        }

        /// <summary>
        /// Writes template.dpf with the four GA lines from the controls and records its path in
        /// dpfTemplateFile. updateDPFCommands places that field after -i in every ligand command,
        /// so commands built before this runs use whatever the field held.
        /// </summary>
        public void createTemplateDPF()
        {
            if (ligands == null || !ligandsPrepared)
            {
                return;
            }

            dpfTemplateFile = String.Format("{0}{1}", workingDIR, "template.dpf");

            if (File.Exists(dpfTemplateFile))
            {
                File.Delete(dpfTemplateFile);
            }

            StreamWriter strmTemplate = new StreamWriter(dpfTemplateFile);

            string population = String.Format("{0} {1}", "ga_pop_size", numericUpDown_population.Value);
            strmTemplate.WriteLine(population);
            string evaluation = String.Format("{0} {1}", "ga_num_evals", numericUpDown_evaluations.Value);
            strmTemplate.WriteLine(evaluation);
            string generations = String.Format("{0} {1}", "ga_num_generations", numericUpDown_generations.Value);
            strmTemplate.WriteLine(generations);
            string dockingLevel = String.Format("{0} {1}", "ga_run", numericUpDown_docking.Value);
            strmTemplate.WriteLine(dockingLevel);

            strmTemplate.Close();

            this.maskedTextBox_template_dpf.Text = (workingDIR + "template.dpf");
            updateTemplateDPFStatus = true;
            templateDPFCreated = true;
        }

        /// <summary>
        /// Rebuilds ligandDPFCommandText from scratch, with one prepare_dpf4.py line per ligand
        /// that is checked and whose input file exists. Other ligands get no command and keep their
        /// old dpfFileName. For a ligand named lig1 the output is workingDIR + "lig1.dpf", while
        /// ligand.dpfFileName stores just "lig1.dpf". Clearing ligandListChanged records that the
        /// text now matches the ligand list.
        /// </summary>
        public void updateDPFCommands()
        {
            if (ligands == null || !ligandsPrepared)
            {
                return;
            }

            this.ligandDPFCommandText.Text = "";

            foreach (Ligand ligand in ligands)
            {
                if (ligand.isChecked && (ligand.inputFileName != "" && File.Exists(ligand.inputFileName)))
                {
                    string receptorFileName = (receptor.outputFileName == "" ? workingDIR + receptor.name + ".pdbqt" : receptor.outputFileName);
                    string dpfFile = ligand.name + ".dpf";
                    string ligFilename = workingDIR + ligand.outputFileName;

                    string dpfFilename = workingDIR + dpfFile;
                    string command = String.Format("{0} {1} -r {2} -i {3} -o {4} -l {5}", python, pythonScripts["prepare_dpf4.py"], receptorFileName, dpfTemplateFile, dpfFilename, ligFilename);

                    ligandDPFCommandText.Text += command + "\n";

                    ligand.dpfFileName = dpfFile;
                }
            }

            ligandListChanged = false;

        }

        /// <summary>
        /// Edit the template.dpf manually from the GUI
        /// </summary>
        private void button_editTemplateDPF_Click(object sender, EventArgs e)
        {
            // Follows the same flow as the GPF edit button but also requires prepared ligands.
            // Notepad blocks the UI thread until it is closed.
            if (receptor == null || !receptorPrepared)
            {
                ErrorStatusLog("Please prepare the receptor pdbqt file.");
                return;
            }

            if (!ligandsPrepared)
            {
                ErrorStatusLog("Please prepare the ligand pdbqt file(s).");
                return;
            }

            if (!updateTemplateDPFStatus)
            {
                updateTemplateDPF();
            }

            string templateDPFFile = workingDIR + "template.dpf";

            if (File.Exists(templateDPFFile))
            {
                Process myProcess = new Process();
                myProcess.StartInfo.FileName = "notepad.exe";
                myProcess.StartInfo.Arguments = templateDPFFile;
                myProcess.Start();
                myProcess.WaitForExit();
            }

            ErrorStatusLog("You are modifying the script manually. If done incorrectly, this may cause the job to not be performed properly.");
        }

        /// <summary>
        /// Event when the value of the numeric up/ down control for population changes in UI
        /// </summary>
        private void numericUpDown_population_ValueChanged(object sender, EventArgs e)
        {
            // Clearing the flag makes the next prepare, edit or tab entry rewrite template.dpf
            // from the controls before the file is used.
            setUpdateDPFTemplateStatus(false);
        }

        /// <summary>
        /// Event when the value of the numeric up/ down control for evaluations changes in UI
        /// </summary>
        private void numericUpDown_evaluations_ValueChanged(object sender, EventArgs e)
        {
            // Works like the population handler: the new evaluation count reaches template.dpf on
            // the next refresh.
            setUpdateDPFTemplateStatus(false);
        }

        #endregion
       
    }
}
