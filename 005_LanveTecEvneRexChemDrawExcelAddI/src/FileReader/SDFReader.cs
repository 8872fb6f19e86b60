namespace LanveTec.EvneRex.ChemDrawExcelAddIn.FileReader
{
    using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
    using Globals = LanveTec.EvneRex.ChemDrawExcelAddIn.Globals;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Reader for SD Files
    /// </summary>
    class SDFReader : IFileReader
    {
        #region Members
        /// <summary>
        /// Stays 0 until Init has counted the structures in the file.
        /// </summary>
        int _recordCount = 0;
        /// <summary>
        /// Index into _fieldList of the field named "formula" in any letter case, or -1 when there
        /// is none or Init has not run.
        /// </summary>
        int _formulaFieldIndex = -1;
        /// <summary>
        /// Null until Init gets past both the empty-file check and the import prompt, so FieldCount
        /// throws before then.
        /// </summary>
        List<string> _fieldList;
        MDLSDFileReaderWrapper _mdlSDFileReader;
        #endregion

        #region IFileReader Members

        /// <summary>
        /// Returns the count of records read
        /// </summary>
        public int RecordCount
        {
            get { return _recordCount; }
        }

        /// <summary>
        /// Return the field count
        /// </summary>
        public int FieldCount
        {
            // Valid only after Init has returned true; before that _fieldList is null and this
            // throws.
            get { return _fieldList.Count; }
        }

        /// <summary>
        /// Return the list of properties
        /// </summary>
        public List<string> FieldList
        {
            get { return _fieldList; }
        }

        /// <summary>
        /// Return the index of formula field if exists
        /// </summary>
        public int FormulaFieldIndex
        {
            get { return _formulaFieldIndex; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SDFReader"/> class.
        /// </summary>
        public SDFReader()
        {
            _formulaFieldIndex = -1;
        }
        /// <summary>
        /// Initializes the reader.
        /// </summary>
        /// <param name="filename">Full path to the input file
        /// including the file name</param>
        /// <returns>
        /// Returns true if the field information and structure count
        /// have been successfully retrieved from the input filename
        /// </returns>
        public bool Init(string filename)
        {
            // The two settings pick one of four escape modes: stereo flags on or off, crossed with
            // whether the default absolute flag is added.
            bool showStereoFlags = Globals.ShowMDLTopLevelStereoFlags;
            bool suppressDefaultAbs = Globals.SuppressSettingDefAbsESC;
            MDLSDFileReaderWrapper.MDLReadESCMode escMode;
            if (showStereoFlags)
            {
                escMode = suppressDefaultAbs
                    ? MDLSDFileReaderWrapper.MDLReadESCMode.kMDLReadESCAsStereoFlagWithoutAddingDefaultAbs
                    : MDLSDFileReaderWrapper.MDLReadESCMode.kMDLReadESCAsStereoFlag;
            }
            else
            {
                escMode = suppressDefaultAbs
                    ? MDLSDFileReaderWrapper.MDLReadESCMode.kMDLReadESCWithoutAddingDefaultAbs
                    : MDLSDFileReaderWrapper.MDLReadESCMode.kMDLReadESCAsNormal;
            }
            // The reader is created before the record count is known and is kept even when Init
            // returns false, so the caller still has to dispose it.
            _mdlSDFileReader = new MDLSDFileReaderWrapper(filename, true, escMode);
            // Counting comes first so an empty file or an import that is turned down returns
            // before the field list is read.
            _recordCount = _mdlSDFileReader.CountStructures();
            if (_recordCount == 0)
            {
                MessageBox.Show(Resources.LoadFileNoRecords, Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Files with more records than the AskIfImportingCount setting need a Yes from the
            // user; a count equal to the setting imports without asking.
            if (_recordCount > Properties.Settings.Default.AskIfImportingCount)
            {
                DialogResult retVal = MessageBox.Show(
                    String.Format(Resources.Msg_ConfirmImport, _recordCount),
                    Resources.MsgBoxTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
                if (DialogResult.No == retVal)
                {
                    return false;
                }
            }
            List<SDFieldInfo> sdFields = _mdlSDFileReader.GetFieldList();
            // Fields are put in FieldOrder order, so column order follows the file and not the
            // order the wrapper returned them in.
            sdFields.Sort(delegate(SDFieldInfo x, SDFieldInfo y)
            {
                // Subtraction is used as the comparer, which keeps the right sign only while the
                // FieldOrder values are small enough not to overflow.
                return x.FieldOrder - y.FieldOrder;
            });
            _fieldList = sdFields.ConvertAll<string>(
                delegate(SDFieldInfo x)
                {
                    return x.FieldName;
                }
                );
            // Case-insensitive match, so "Formula" and "FORMULA" are also found; only the first
            // match is used.
            _formulaFieldIndex = _fieldList.FindIndex(delegate(string x)
                {
                    return
                        String.Compare(x, "formula", true) == 0;
                }
                );
            return true;
        }

        /// <summary>
        /// Returns the next molecule of the file
        /// </summary>
        /// <returns>Returns a record containing the data, properties
        /// and other inforamtion needed to insert the data in a table.
        /// </returns>
        public FileReaderRecord GetNextMolecule()
        {
            // On any failure the partly filled record is still returned rather than null, since
            // result is set before the read.
            FileReaderRecord result = null;
            try
            {
                result = new FileReaderRecord();
                MDLMolRecord record = _mdlSDFileReader.ReadNextMolecule();
                // Records with no structure file name get no Data and nothing to delete.
                if (String.IsNullOrEmpty(record.FileName) == false)
                {
                    result.Data = Globals.GetCDXFromFile(record.FileName);
                    // The structure file is removed as soon as its CDX data is loaded.
                    File.Delete(record.FileName);
                }
                result.Name = record.Name;
                result.Properties = record.Properties;
                result.FormulaString = record.Formula;
                result.FormulaFormatFlags = null;
                //Add non displayed properties
                result.Properties.Add("<<mdl-info>>", record.Info);
                result.Properties.Add("<<mdl-comment>>", record.Comment);
            }
            catch (Exception e)
            {
                Trace.WriteLine("SDFReader::GetNextMolecule>" + e.Message);
            }
            return result;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Release is called only if Init created the reader; calling Dispose twice calls Release
        /// twice.
        /// </summary>
        public void Dispose()
        {
           if (_mdlSDFileReader != null)
                _mdlSDFileReader.Release();
        }

        #endregion
    }
}
