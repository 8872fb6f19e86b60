namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// Registry paths used during application and error handling. 
    /// </summary>
    static class RegistryPath
    {
        /// <summary>
        /// The COEAToolkit dll key used to location the LanveTec.COEA.ADO.dll, must be format with the correct
        /// Company and version strings.
        /// </summary>
        static public readonly string COEADllKey = @"SOFTWARE\{0}\EvneRex\{1}\COEA";

        /// <summary>
        /// The value for the COEAToolkit dll path, when reading or writing to the registry.
        /// </summary>
        public const string COEADllValueName = "Directory";

        /// <summary>
        /// The registry path for the ChemDraw Style Sheet file location.
        /// </summary>
        static public readonly string ChemDrawStyleSheetInfoKey = @"SOFTWARE\{0}\ChemDraw\{1}\General";

        /// <summary>
        /// The value holding the ChemDraw Style Sheet file path.
        /// </summary>
        public const string ChemDrawStyleSheetValueName = "ChemDraw Items Default Path";

        /// <summary>
        /// The combi check registry key.
        /// </summary>
        static public readonly string CombiCheckKey = @"Software\{0}\CSXL\{1}\Combi";

        /// <summary>
        /// The combi check register key's value name.
        /// </summary>
        public const string CombiCheckValueName = "Installed";

        /// <summary>
        /// The ChemFinder application path key.
        /// </summary>
        static public readonly string ChemFinderApplicationPathKey = @"SOFTWARE\{0}\ChemFinder\{1}\General\Application_paths";

        /// <summary>
        /// The value name for the location of the CS database.
        /// </summary>
        public const string ChemFinderApplicationPathValueName = "Data dir";

        /// <summary>
        /// The static constructor runs before any field is read, so callers only ever see formatted
        /// keys. {0} takes the company string and {1} the version, e.g. version "X" gives
        /// ...\EvneRex\X\COEA.
        /// </summary>
        static RegistryPath()
        {
            string companyString = "GalleVanInformatics";
            // The version segment comes from application settings, so changing the setting changes
            // every key below.
            string versionString = Properties.Settings.Default.RegistryVersionString;

            //  Create the Registry Keys and do it once;
            COEADllKey = string.Format(COEADllKey, companyString, versionString);
            ChemDrawStyleSheetInfoKey = string.Format(ChemDrawStyleSheetInfoKey, companyString, versionString);
            // The value-name constants have no placeholders and are not formatted.
            CombiCheckKey = string.Format(CombiCheckKey, companyString, versionString);
            ChemFinderApplicationPathKey = string.Format(ChemFinderApplicationPathKey, companyString, versionString);
        }
    }
}
