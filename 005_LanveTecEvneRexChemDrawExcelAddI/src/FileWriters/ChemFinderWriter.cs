/*
 * Collects exported table rows as SD records in a sibling .sdf file by passing every call through
 * to SDFWriter, then turns that file into a ChemFinder form when Release runs. Init must come
 * first, because it stores the export path and opens the .sdf whose name every later step derives
 * from it. Release closes the SD writer and imports the .sdf into a new ChemFinder document, which
 * creates .mdb and .log files beside it. It then exports a .cfx, closes ChemFinder only if the
 * handler reported launching it, and deletes the temporary .sdf.
 */
using System;
using System.IO;
using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;
using ChemFinderApp = LanveTec.EvneRex.Interop.ChemFinder;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.FileWriters
{
    /// <summary>
    /// Writes the data to an ChemFinder File.
    /// </summary>
    class ChemFinderWriter : TableWriter
    {
        private string _exportFile;
        private SDFWriter _sdfWriter;

        public ChemFinderWriter()
        {
            // A stored setting equal to V2000 selects the V2000 connection table, and any other
            // value selects V3000.
            _sdfWriter = new SDFWriter(Settings.Default.MDLConnTabVersion == (int)optMDLConnTabVersion.V2000 ? 
                GlobalTypes.MDLConnTabVersion.enConnTabV2000 : GlobalTypes.MDLConnTabVersion.enConnTabV3000);
        }

        public override Boolean Init(String exportFile)
        {
            _exportFile = exportFile;
            // Only the extension changes, so "C:\out\table.cfx" is written as "C:\out\table.sdf";
            // the result is whatever SDFWriter.Init returns.
            return _sdfWriter.Init(Path.ChangeExtension(exportFile, ".sdf"));
        }

        public override void StartRecord()
        {
            _sdfWriter.StartRecord();
        }

        public override void WriteMolecule(Byte[] molData, String molName, String molComment)
        {
            _sdfWriter.WriteMolecule(molData, molName, molComment);
        }

        public override void WriteField(String fieldName, String fieldValue)
        {
            _sdfWriter.WriteField(fieldName, fieldValue);
        }

        public override void EndRecord()
        {
            _sdfWriter.EndRecord();
        }

        /// <summary>
        /// Releases the reources.
        /// </summary>
        public override void Release()
        {
            // The SD writer is released before ChemFinder imports the file it wrote.
            _sdfWriter.Release();

            bool hasLaunched = false;
            ChemFinderApp.Application chemFinderApp = null;
            try
            {
                // The returned flag is kept for the finally block, which closes ChemFinder only
                // when it is true.
                hasLaunched = ClassFactory.CommandHandler.GetChemFinderApp(out chemFinderApp);
                if (chemFinderApp != null)
                {
                    ChemFinderApp.Document document = chemFinderApp.Documents.Add();
                    document.Import(Path.ChangeExtension(_exportFile, ".sdf"), Path.ChangeExtension(_exportFile, ".mdb"),
                        Path.ChangeExtension(_exportFile, ".log"),
                        ChemFinderApp.CFTargetAction.CFTargetCreate, ChemFinderApp.CFDuplicateAction.CFMultipleDuplicates);
                    document.Export(Path.ChangeExtension(_exportFile, ".cfx"));
                }
            }
            finally
            {
                // This block runs even when the import or export throws, so the .sdf is removed in
                // every case where it exists.
                if (hasLaunched)
                {
                    ClassFactory.CommandHandler.KillChemFinderApp();
                }
                var mdbFilename = Path.ChangeExtension(_exportFile, ".sdf");
                if (File.Exists(mdbFilename))
                {
                    File.Delete(mdbFilename);
                }
            }
        }
    }
}
