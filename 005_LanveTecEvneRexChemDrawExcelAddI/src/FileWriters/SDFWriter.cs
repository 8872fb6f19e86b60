/*
 * Writes export records to an SD file through MDLSDFileWriterWrapper, using the connection-table
 * version given to the constructor. Init must run first, because it creates the wrapper that every
 * other call uses. WriteMolecule and WriteField pass their data straight to the wrapper, EndRecord
 * calls its Terminate, and Release frees it. StartRecord has no work here.
 */
using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.FileWriters
{
    class SDFWriter : TableWriter
    {
        private MDLSDFileWriterWrapper _sdfFileWriter;
        private GlobalTypes.MDLConnTabVersion _mdlConnTabVersion;
        public SDFWriter(GlobalTypes.MDLConnTabVersion mdlConnTabVersion)
        {
            _mdlConnTabVersion = mdlConnTabVersion;
        }

        public override bool Init(string exportFile)
        {
            // Globals.SuppressSettingDefAbsESC selects WriteESCOnly; otherwise the wrapper uses
            // its Default mode.
            MDLSDFileWriterWrapper.MDLWriteESCMode defESCMode = Globals.SuppressSettingDefAbsESC ? MDLSDFileWriterWrapper.MDLWriteESCMode.WriteESCOnly : MDLSDFileWriterWrapper.MDLWriteESCMode.Default;
            _sdfFileWriter = new MDLSDFileWriterWrapper(exportFile, defESCMode);
            // Always reports true; a failure in the wrapper's constructor surfaces as an
            // exception.
            return true;
        }

        public override void StartRecord()
        {
        }

        public override void WriteMolecule(byte[] molData, string molName, string molComment)
        {
            _sdfFileWriter.WriteMolecule(molData, _mdlConnTabVersion, molName, molComment);
        }

        public override void WriteField(string fieldName, string fieldValue)
        {
            _sdfFileWriter.WriteField(fieldName, fieldValue);
        }

        public override void EndRecord()
        {
            _sdfFileWriter.Terminate();
        }

        public override void Release()
        {
            _sdfFileWriter.Release();
        }


    }
}
