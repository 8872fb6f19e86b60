/*
 * Supplies FileReaderRecord objects one at a time through IFileReader. InMemoryReader hands out
 * records that its caller added, in the order they were added. ChemFinderReader opens a file
 * through ChemFinder; for a CFXML file it imports into a temporary database first. It caches the
 * field names once, and GetNextMolecule reads the current recordset row and then advances. Init
 * has to run before any reads. Dispose quits ChemFinder only when this reader started it, then
 * deletes the temporary folder and releases the COM objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;

using LanveTec.EvneRex.Interop.ChemFinder;
using LanveTec.EvneRex.ChemDrawExcelAddIn.ClipboardHelper;
using LanveTec.EvneRex.ChemDrawExcelAddIn;

using DataObject = LanveTec.EvneRex.Interop.ChemFinder.DataObject;
using System.Windows.Forms;


namespace LanveTec.EvneRex.ChemDrawExcelAddIn.FileReader
{
    /// <summary>
    /// _currentIndex only moves forward, so a record that has been returned cannot be read again.
    /// </summary>
    internal class InMemoryReader : IFileReader
    {
        int _currentIndex;
        int _formulaFieldIndex;
        List<String> _fieldList;
        List<FileReaderRecord> _records;


        public InMemoryReader()
        {
            _currentIndex = 0;
            _formulaFieldIndex = -1;
            _fieldList = new List<string>();
            _records = new List<FileReaderRecord>();
        }

        public int RecordCount
        {
            get { return _records.Count; }
        }

        public int FieldCount
        {
            get { return _fieldList.Count; }
        }

        public List<String> FieldList
        {
            get { return _fieldList; }
        }

        public int FormulaFieldIndex
        {
            get { return _formulaFieldIndex; }
            set { _formulaFieldIndex = value; }
        }

        //This one is dummy
        public Boolean Init(string filename)
        {
            return true;
        }


        /// <summary>
        /// Returns null once every record has been handed out.
        /// </summary>
        public FileReaderRecord GetNextMolecule()
        {
            if (_currentIndex < _records.Count)
            {
                return _records[_currentIndex++];
            }
            return null;
        }

        public void Dispose()
        {
        }

        public List<FileReaderRecord> Records
        {
            get { return _records; }
        }

        /// <summary>
        /// Each record gets its own empty Properties dictionary so that AddProperty can add to it
        /// straight away.
        /// </summary>
        public void AddRecord(byte[] data, string displayText = null)
        {
            _records.Add(new FileReaderRecord { Data = data, FormulaString = displayText, Properties = new Dictionary<string, object>() });
        }

        /// <summary>
        /// An index at or past the end is ignored. Adding a key the record already has throws,
        /// because Dictionary.Add rejects duplicate keys.
        /// </summary>
        public void AddProperty(int recordIndex, string key, object value)
        {
            if (recordIndex < _records.Count)
            {
                _records[recordIndex].Properties.Add(key, value);
            }
        }
    }

    internal class ChemFinderReader : IFileReader
    {
        bool _weStartedIt;
        string _tempDbFolder;
        Document _cfDoc;
        LanveTec.EvneRex.Interop.ChemFinder.Application _cfApp;
        Recordset _cfRecordset;
        List<String> _fieldList;
        int _formulaFieldIndex;
        /// <summary>
        /// The 1-based index of the first structure column, or -1 when the document has none.
        /// </summary>
        int _structureFieldIndex = -1;
        /// <summary>
        /// Holds every field name with its underscores trimmed, structure columns included. Its
        /// count bounds the field loop in GetNextMolecule.
        /// </summary>
        List<String> _actualFieldList;

        public ChemFinderReader()
        {
            _formulaFieldIndex = -1;
            _fieldList = new List<string>();
            _actualFieldList = new List<string>();
        }

        public int RecordCount { get { return _cfRecordset.RecordCount; } }

        /// <summary>
        /// Only the first structure column is subtracted: 5 fields with one structure column give
        /// 4. A second structure column would still be counted.
        /// </summary>
        public int FieldCount
        {
            get
            {
                Fields fields = _cfDoc.Fields;
                int count = fields.Count;
                Marshal.FinalReleaseComObject(fields);
                return count - (_structureFieldIndex == -1 ? 0 : 1);
            }
        }

        public List<String> FieldList { get { return _fieldList; } }

        public int FormulaFieldIndex { get { return _formulaFieldIndex; } }

        /// <summary>
        /// Export runs Init itself and returns null when Init fails. Otherwise it returns a
        /// temp-folder path with the same base name, and any old file at that path is deleted
        /// first: data.cfx with "sdf" gives data.sdf.
        /// </summary>
        public string Export(string filename, string targetExtension)
        {
            string tempFile = null;
            if (this.Init(filename))
            {
                // The target extension replaces the file name's extension, whatever its case.
                tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(Path.ChangeExtension(filename, targetExtension)));
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
                _cfDoc.Export(tempFile);
            }
            return tempFile;

        }

        /// <summary>
        /// Returns false when ChemFinder cannot be obtained. A ChemFinder started here is hidden,
        /// and interactive mode is switched off before any document is opened.
        /// </summary>
        public Boolean Init(string filename)
        {
            _weStartedIt = ClassFactory.CommandHandler.GetChemFinderApp(out _cfApp);
            if (_cfApp == null)
            {
                MessageBox.Show(Resources.Msg_CannotStartCF, Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                return false;
            }

            Documents cfDocs = _cfApp.Documents;
            if (_weStartedIt)
            {
                _cfApp.Visible = false;
            }
            _cfApp.ExecuteCALCommand("INTERACTIVE OFF");

            // A folder with a unique GUID name holds the database and log from a CFXML import;
            // Dispose deletes it.
            _tempDbFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(_tempDbFolder);

            if (Path.GetExtension(filename).ToLower() == ".xml") //We are reading a CFXML
            {
                _cfDoc = cfDocs.Add();
                string _cfMDBfile = Path.GetFileNameWithoutExtension(filename);
                // The import replaces the target database's contents and ignores duplicate
                // records.
                _cfDoc.Import(filename, _tempDbFolder + "\\" + _cfMDBfile + ".mdb", _tempDbFolder + "\\" + _cfMDBfile + ".log", CFTargetAction.kCFTargetActionReplace, CFDuplicateAction.kCFDuplicateActionIgnore);
            }
            else
            {
                _cfDoc = cfDocs.Open(filename, Type.Missing);
            }

            _cfRecordset = _cfDoc.Recordset;

            // Only the Documents wrapper is released; the document and the recordset stay in use
            // until Dispose.
            Marshal.FinalReleaseComObject(cfDocs);

            InitFieldsAndIndexes();
            return true;
        }

        /// <summary>
        /// Uses a document that is already open. _weStartedIt stays false, so Dispose leaves
        /// ChemFinder running; the recordset is moved to its first record.
        /// </summary>
        public void Init(Document cfDoc)
        {
            _cfDoc = cfDoc;
            _cfRecordset = _cfDoc.Recordset;
            _cfRecordset.MoveFirst();
            InitFieldsAndIndexes();
        }

        /// <summary>
        /// Underscores are trimmed from both ends of each name, so "_MolWeight_" becomes
        /// "MolWeight". Names are appended, so a second call would list every field twice.
        /// </summary>
        void InitFieldsAndIndexes()
        {
            Field field = null;
            Fields cfFields = _cfDoc.Fields;
            string cfName = null;
            for (int i = 1; i <= cfFields.Count; i++)
            {
                field = cfFields.Item(i);
                cfName = field.Name.Trim('_');
                _actualFieldList.Add(cfName);
                if (field.Type == CFFieldType.kCFStructureColumn)
                {
                    if (_structureFieldIndex == -1)
                        _structureFieldIndex = i;
                }
                else
                {
                    _fieldList.Add(cfName);
                }
                Marshal.FinalReleaseComObject(field);
            }
            // This is a 0-based index into _fieldList for a field named "formula" in any case, or
            // -1 when there is none.
            _formulaFieldIndex = _fieldList.FindIndex(x => string.Compare(x, "formula", true) == 0);
            Marshal.FinalReleaseComObject(cfFields);
        }

        /// <summary>
        /// Reads the current row and then calls MoveNext. Nothing checks for the end of the
        /// recordset, so callers bound their loop by RecordCount.
        /// </summary>
        public FileReaderRecord GetNextMolecule()
        {
            var reader = new FileReaderRecord();

            IChemFinderMolecule chemFinderMolecule =
                                    _structureFieldIndex == -1 ? null : _cfRecordset.get_Value(_structureFieldIndex) as IChemFinderMolecule;

            if (chemFinderMolecule != null)
            {
                reader.Name = chemFinderMolecule.Name;

                string PlainText;
                reader.FormulaFormatFlags = ClassFactory.CommandHandler.FormulaHtmlToFormatFlags(chemFinderMolecule.FormulaHTML, out PlainText);
                reader.FormulaString = PlainText;
                try
                {
                    var dataObject = chemFinderMolecule.DataObject;
                    // If the data cannot be fetched, the error is logged and Data stays null,
                    // while the name and formula are kept.
                    reader.Data = dataObject.GetData(ClipboardManager.Formats.CDIFFormatIdentifier) as byte[];
                    Marshal.FinalReleaseComObject(dataObject);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("ChemFinderReader::GetNextMolecule>" + e.Message);
                }
                Marshal.FinalReleaseComObject(chemFinderMolecule);
            }
            reader.Properties = new Dictionary<string, object>();

            Field field = null;
            Fields fields = _cfDoc.Fields;

            // Every field except the first structure column is stored under its trimmed name, and
            // a null value becomes an empty string. Two fields whose trimmed names match leave
            // only the later value.
            for (int cfIndex = 1; cfIndex <= _actualFieldList.Count; cfIndex++)
            {
                if (cfIndex == _structureFieldIndex)
                    continue;
                field = fields.Item(cfIndex);
                reader.Properties[field.Name.Trim('_')] = _cfRecordset.get_Value(cfIndex) == null ? string.Empty : _cfRecordset.get_Value(cfIndex);
                Marshal.FinalReleaseComObject(field);
            }

            Marshal.FinalReleaseComObject(fields);

            _cfRecordset.MoveNext();

            return reader;
        }


        /// <summary>
        /// ChemFinder is closed and killed only when this reader started it. The temp folder and
        /// the COM references are cleaned up in every case.
        /// </summary>
        public void Dispose()
        {
            if (_weStartedIt && _cfApp != null)
            {
                try
                {
                    if (_cfDoc != null)
                    {
                        _cfDoc.Close(false);
                    }

                    _cfApp.Documents.Close();
                    _cfApp.Application.Quit();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("ChemFinderReader::Dispose> OLE " + e.Message);
                }
                ClassFactory.CommandHandler.KillChemFinderApp();

            }
            try
            {
                if (Directory.Exists(_tempDbFolder))
                {
                    Directory.Delete(_tempDbFolder, true);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("ChemFinderReader::Dispose> " + e.Message);
            }
            if (_cfRecordset != null)
            {
                Marshal.FinalReleaseComObject(_cfRecordset);
            }
            if (_cfDoc != null && _cfApp != null)
            {
                Marshal.FinalReleaseComObject(_cfDoc);
            }
            if (_cfApp != null)
            {
                Marshal.FinalReleaseComObject(_cfApp);
            }
            _cfApp = null;
        }
    }

    internal class FileReaderRecord
    {
        public String Name { get; set; }
        public byte[] Data { get; set; }
        public Dictionary<string, object> Properties { get; set; }
        public string FormulaString { get; set; }
        public byte[] FormulaFormatFlags { get; set; }
    }
}
