/*
 * Finds property-calculation driver assemblies in a folder named in the registry, creates an
 * interop wrapper for each one found, and exposes one public method per molecular property. Each
 * property method passes the structure string to InitDriver for its own driver, which
 * re-initialises that driver. It then reads one driver property, falling back to 0, "N/A" or an
 * empty string when InitDriver returns false. GetAllProperties initialises all drivers once and
 * uses reflection over methods tagged with COEAPropertyAttribute, reading the driver property that
 * matches each method into a dictionary. Only construction assigns the five driver properties, and
 * any driver that was not found stays null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;

using CoreChemistry = LanveTec.EvneRex.Interop.CoreChemistry;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Services
{
    #region COEAServerManager Class
    /// <summary>
    /// The class that manages the COEA servers.
    /// </summary>
    class COEAServerManager
    {
        #region Properties
        /// <summary>
        /// Gets the ChemDraw CLogP server.
        /// </summary>
        public CoreChemistry.CLogPClass LogPDriver { get; private set; }

        /// <summary>
        /// Gets the ChemDraw Topological server.
        /// </summary>
        public CoreChemistry.TopologicalClass TopologyDriver { get; private set; }

        /// <summary>
        /// Gets the ChemDraw Chem Props Pro Server.
        /// </summary>
        public CoreChemistry.CChemPropProClass ChemPropProDriver { get; private set; }

        /// <summary>
        /// Gets the ChemDraw Chem Props Std Server.
        /// </summary>
        public CoreChemistry.CChemPropStdClass ChemPropStdDriver { get; private set; }

        /// <summary>
        /// Gets the MolNet server.
        /// </summary>
        public CoreChemistry.CMolNetClass MolNetDriver { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="COEAServerManager"/> class.
        /// </summary>
        public COEAServerManager()
        {
            // A failure while discovering drivers is logged instead of thrown, so the manager is
            // still built; wrappers created before the failure are kept and the rest stay null,
            // which InitDriver reports as a missing driver.
            try
            {
                CreateCOEAServers();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("COEAServerManager::ctor", ex, System.Diagnostics.EventLogEntryType.Error);
            }
        }
        #endregion

        #region Create Servers
        /// <summary>
        /// Creates the COEA Servers.
        /// </summary>
        private void CreateCOEAServers()
        {
            RegistryKey registryKey = null;
            string coeaDriverPath = null;
            // The key is read from the local machine hive first and from the current user hive
            // only when that is absent. With neither key present, or with a "Directory" value that
            // is missing, not a string or not an existing folder, the method returns and every
            // driver stays null.
            using (registryKey = Registry.LocalMachine.OpenSubKey(RegistryPath.COEADllKey))
            {
                if (registryKey == null)
                {
                    registryKey = Registry.CurrentUser.OpenSubKey(RegistryPath.COEADllKey);
                }
                if (registryKey == null) return;
                coeaDriverPath = registryKey.GetValue("Directory") as string;
                if (!Directory.Exists(coeaDriverPath)) return;
            }

            // Only the top folder is searched, and only for names matching this pattern; a driver
            // assembly in a subfolder is never found.
            var innerFileNames = Directory.GetFiles(coeaDriverPath, "LanveTec.EvneRex.*.dll", SearchOption.TopDirectoryOnly);
            foreach (var fileName in innerFileNames)
            {
                try
                {
                    // Each candidate is loaded and must export exactly one public type named
                    // Driver. With none the file is skipped, and with more than one
                    // SingleOrDefault throws, which the catch below traces before the next file is
                    // tried.
                    var availableExportedTypes = Assembly.LoadFrom(fileName).GetExportedTypes();
                    Type driverType = (from t in availableExportedTypes where t.Name.Equals("Driver") select t).SingleOrDefault();

                    if (driverType != null)
                    {
                        // The Driver type only marks the assembly as a driver and is never
                        // instantiated. The object created is the interop class chosen by the file
                        // name's ending, compared without regard to case:
                        // "LanveTec.EvneRex.ChemPropStd.dll" creates the ChemPropStd wrapper, and
                        // a file matching none of the five endings creates nothing. If two files
                        // share an ending, the one enumerated later replaces the earlier wrapper.
                        if (fileName.EndsWith("ChemPropStd.dll", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ChemPropStdDriver = new CoreChemistry.CChemPropStdClass();
                        }
                        else if (fileName.EndsWith("ChemPropPro.dll", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ChemPropProDriver = new CoreChemistry.CChemPropProClass();
                        }
                        else if (fileName.EndsWith("CLogPDriver.dll", StringComparison.InvariantCultureIgnoreCase))
                        {
                            LogPDriver = new CoreChemistry.CLogPClass();
                        }
                        else if (fileName.EndsWith("MolNetDriver.dll", StringComparison.InvariantCultureIgnoreCase))
                        {
                            MolNetDriver = new CoreChemistry.CMolNetClass();
                            // The MolNet wrapper is kept only when its Available() check returns
                            // true; otherwise the property is set back to null so InitDriver
                            // treats MolNet as missing.
                            MolNetDriver = MolNetDriver.Available() ? MolNetDriver : null;
                        }
                        else if (fileName.EndsWith("MolTopology.dll", StringComparison.InvariantCultureIgnoreCase))
                        {
                            TopologyDriver = new CoreChemistry.TopologicalClass();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one file is only traced, so the remaining files are still
                    // tried.
                    Logger.TraceException("COEAServerManager::CreateCOEAServers", ex);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes the driver.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <param name="drivertype">The driver type.</param>
        /// <returns></returns>
        public bool InitDriver(string cexml, COEADriverType drivertype)
        {
            // The InitMol status from a single-driver request is kept only so it can appear in the
            // error log; success is never judged from it.
            int status = 0;
            bool result = true;
            try
            {
                // An empty or null structure, or a missing driver for a single driver type, returns
                // false. Unknown driver types still return true.
                if (!String.IsNullOrEmpty(cexml))
                {
                    switch (drivertype)
                    {
                        case COEADriverType.ChemPropPro:
                            status = InitChemPropPro(cexml);
                            // For a single driver the result depends only on whether that driver
                            // exists. The status from InitMol is not checked, and the Init helpers
                            // catch their own exceptions, so initialisation that fails inside the
                            // driver still yields true here.
                            result = ChemPropProDriver != null;
                            break;
                        case (COEADriverType.ChemPropStd):
                            status = InitChemPropStd(cexml);
                            result = ChemPropStdDriver != null;
                            break;
                        case (COEADriverType.LogP):
                            status = InitCLogP(cexml);
                            result = LogPDriver != null;
                            break;
                        case (COEADriverType.Topological):
                            status = InitTopo(cexml);
                            result = TopologyDriver != null;
                            break;
                        case (COEADriverType.MolNet):
                            status = InitMolNet(cexml);
                            result = MolNetDriver != null;
                            break;
                        // All initialises every driver that exists, in this fixed order, and
                        // leaves the result true even when none exist, so GetAllProperties then
                        // returns an empty dictionary rather than null.
                        case (COEADriverType.All):
                            InitChemPropPro(cexml);
                            InitChemPropStd(cexml);
                            InitCLogP(cexml);
                            InitTopo(cexml);
                            InitMolNet(cexml);
                            break;
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping the switch makes the result false; the logged status is
                // the value a single-driver helper had already returned, or 0.
                result = false;
                Logger.WriteLog("COEAServerManager::InitDriver\nReturn Status:" + status.ToString(), ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return result;
        }

        /// <summary>
        /// Gets all the properties of the molecule
        /// cexml: string specifying the molecule
        /// </summary>
        public Dictionary<string, string> GetAllProperties(string cexml)
        {
            // The result stays null when the structure string is null or empty, so callers must
            // handle null as well as an empty dictionary.
            Dictionary<string, string> result = null;
            try
            {
                // This one InitDriver call with All loads the structure into every available
                // driver before any property is read. The reads below go straight to the drivers
                // and never call the tagged methods, so they depend on this initialisation running
                // first.
                if (InitDriver(cexml, COEADriverType.All))
                {
                    result = new Dictionary<string, string>();
                    // Every public method of this class is scanned, but only those carrying
                    // COEAPropertyAttribute, looked up without inheritance, produce entries keyed
                    // by the method name. For example, BoilingPoint is read from
                    // ChemPropProDriver's BoilingPoint property and stored under "BoilingPoint".
                    MethodInfo[] methodInfos = typeof(COEAServerManager).GetMethods();
                    foreach (var methodInfo in methodInfos)
                    {
                        var attributes = methodInfo.GetCustomAttributes(typeof(COEAPropertyAttribute), false);
                        if (attributes.Length > 0)
                        {
                            // Only the first attribute decides the driver; a tag naming All
                            // matches no case, so that method adds nothing.
                            switch (((COEAPropertyAttribute)attributes[0]).TargetDriver)
                            {
                                case COEADriverType.ChemPropPro:
                                    try
                                    {
                                        // A null driver is skipped without a trace, and an
                                        // exception while reading one property is only traced, so
                                        // that key is left out while the rest are still collected.
                                        if (ChemPropProDriver != null)
                                        {
                                            result[methodInfo.Name] = GetChemPropProProperty(methodInfo.Name);
                                        }
                                    }
                                    catch
                                    {
                                        Trace.WriteLine("COEA::GetAllProperties> Unable to get value of ChemPropPro property: " + methodInfo.Name);
                                    }
                                    break;
                                case COEADriverType.ChemPropStd:
                                    try
                                    {
                                        if (ChemPropStdDriver != null)
                                        {
                                            result[methodInfo.Name] = GetChemPropStdProperty(methodInfo.Name);
                                        }
                                    }
                                    catch
                                    {
                                        Trace.WriteLine("COEA::GetAllProperties> Unable to get value of ChemPropStd property: " + methodInfo.Name);
                                    }
                                    break;
                                case COEADriverType.LogP:
                                    try
                                    {
                                        // The key keeps the full method name while GetLogPProperty
                                        // strips the prefix for the lookup, so
                                        // "LogPMolRefractivity" is stored under that name but read
                                        // from the driver's MolRefractivity.
                                        if (LogPDriver != null)
                                        {
                                            result[methodInfo.Name] = GetLogPProperty(methodInfo.Name);
                                        }
                                    }
                                    catch
                                    {
                                        Trace.WriteLine("COEA::GetAllProperties> Unable to get value of LogP property: " + methodInfo.Name);
                                    }
                                    break;
                                case COEADriverType.Topological:
                                    try
                                    {
                                        if (TopologyDriver != null)
                                        {
                                            result[methodInfo.Name] = GetTopoProperty(methodInfo.Name);
                                        }
                                    }
                                    catch
                                    {
                                        Trace.WriteLine("COEA::GetAllProperties> Unable to get value of Topological property: " + methodInfo.Name);
                                    }
                                    break;
                                case COEADriverType.MolNet:
                                    try
                                    {
                                        // Likewise "MolNetPKa" is stored under its method name but
                                        // read from the driver's PKa property.
                                        if (MolNetDriver != null)
                                        {
                                            result[methodInfo.Name] = GetMolNetProperty(methodInfo.Name);
                                        }
                                    }
                                    catch
                                    {
                                        Trace.WriteLine("COEA::GetAllProperties> Unable to get value of MolNet property: " + methodInfo.Name);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The dictionary is created before the loop, so an exception caught here returns
                // the entries gathered so far rather than null.
                Logger.WriteLog("COEAServerManager::GetAllProperties", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return result;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes the chem prop pro.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        private int InitChemPropPro(string cexml)
        {
            // Returns 0 both when the driver is absent and when InitMol throws, so a zero status
            // cannot be told apart from a zero returned by InitMol.
            int status = 0;
            try
            {
                if (ChemPropProDriver != null)
                {
                    status = ChemPropProDriver.InitMol(cexml);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("COEAServerManager::InitChemPropPro", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return status;
        }

        /// <summary>
        /// Initializes the chem prop std.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        private int InitChemPropStd(string cexml)
        {
            // Same pattern as InitChemPropPro: the exception is logged here and never reaches
            // InitDriver.
            int status = 0;
            try
            {
                if (ChemPropStdDriver != null)
                {
                    status = ChemPropStdDriver.InitMol(cexml);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("COEAServerManager::InitChemPropStd", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return status;
        }

        /// <summary>
        /// Initializes the CLog P.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        private int InitCLogP(string cexml)
        {
            // Because exceptions are swallowed here, InitDriver still reports LogP as ready
            // whenever LogPDriver exists.
            int status = 0;
            try
            {
                if (LogPDriver != null)
                {
                    status = LogPDriver.InitMol(cexml);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("COEAServerManager::InitCLogP", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return status;
        }

        /// <summary>
        /// Initializes the topology.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        private int InitTopo(string cexml)
        {
            // A null TopologyDriver skips InitMol and returns 0 without writing any log entry.
            int status = 0;
            try
            {
                if (TopologyDriver != null)
                {
                    status = TopologyDriver.InitMol(cexml);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("COEAServerManager::InitTopo", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return status;
        }

        /// <summary>
        /// Initializes the MolNet driver.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        private int InitMolNet(string cexml)
        {
            // MolNetDriver is already null when Available() returned false during discovery, so
            // the call is skipped for an unavailable MolNet.
            int status = 0;
            try
            {
                if (MolNetDriver != null)
                {
                    status = MolNetDriver.InitMol(cexml);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("COEAServerManager::InitMolNet", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return status;
        }

        /// <summary>
        /// Gets ChemDraw LogP Values.
        /// </summary>
        /// <param name="methodName">Name of method being queried</param>
        /// <returns>Value of property</returns>
        private string GetLogPProperty(string methodName)
        {
            // Strips the four-letter "LogP" prefix so method names map onto driver property names:
            // "LogPMolRefractivity" becomes "MolRefractivity", while "PartitionCoefficient" has no
            // prefix and is looked up unchanged.
            if (methodName.StartsWith("LogP"))
            {
                methodName = methodName.Substring(4);
            }
            // Reflection runs on the wrapper's runtime type. If no property has that name, or the
            // value is null, the next line throws, and GetAllProperties catches and traces that.
            PropertyInfo propertyInfo = LogPDriver.GetType().GetProperty(methodName);
            return propertyInfo.GetValue(LogPDriver, null).ToString();
        }

        /// <summary>
        /// Gets ChemPropPro properties for given method calling
        /// </summary>
        /// <param name="methodName">Name of method being queried</param>
        /// <returns>Value of property</returns>
        private string GetChemPropProProperty(string methodName)
        {
            // The method name is used unchanged, so each ChemPropPro method tagged for it must be
            // named exactly like a driver property. "LogP" here reads the ChemPropPro driver's own
            // LogP, not LogPDriver.
            PropertyInfo propertyInfo = ChemPropProDriver.GetType().GetProperty(methodName);
            return propertyInfo.GetValue(ChemPropProDriver, null).ToString();
        }

        /// <summary>
        /// Gets ChemPropPropStd properties for given method calling
        /// </summary>
        /// <param name="methodName">Name of method being queried</param>
        /// <returns>Value of property</returns>
        private string GetChemPropStdProperty(string methodName)
        {
            // Same name-for-name lookup as for ChemPropPro; a property that is already a string,
            // such as MolFormula, comes back unchanged through ToString.
            PropertyInfo propertyInfo = ChemPropStdDriver.GetType().GetProperty(methodName);
            return propertyInfo.GetValue(ChemPropStdDriver, null).ToString();
        }

        /// <summary>
        /// Gets Topological properties for given method calling
        /// </summary>
        /// <param name="methodName">Name of method being queried</param>
        /// <returns>Value of property</returns>
        private string GetTopoProperty(string methodName)
        {
            // Integer and double values alike are turned into text with ToString, which formats
            // numbers with the current culture.
            PropertyInfo propertyInfo = TopologyDriver.GetType().GetProperty(methodName);
            return propertyInfo.GetValue(TopologyDriver, null).ToString();
        }

        /// <summary>
        /// Gets MolNet properties for given method calling
        /// </summary>
        /// <param name="methodName">Name of method being queried</param>
        /// <returns>Value of property</returns>
        private string GetMolNetProperty(string methodName)
        {
            // Drops the six-letter "MolNet" prefix, so "MolNetLogS" is looked up as "LogS" and
            // "MolNetPKa" as "PKa".
            if (methodName.StartsWith("MolNet"))
            {
                methodName = methodName.Substring(6);
            }
            PropertyInfo propertyInfo = MolNetDriver.GetType().GetProperty(methodName);
            return propertyInfo.GetValue(MolNetDriver, null).ToString();
        }
        #endregion

        #region ChemPropProDriver
        /// <summary>
        /// Gets the boiling point.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double BoilingPoint(string cexml)
        {
            double result;
            // Every call first passes cexml to the driver's InitMol, so a read after successful
            // initialisation reflects this structure rather than one loaded by an earlier call.
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.BoilingPoint;
            }
            else
            {
                // A null or empty structure, or an absent ChemPropPro driver, gives 0, which
                // callers cannot tell apart from a computed zero.
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the critical temperature.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double CriticalTemperature(string cexml)
        {
            double result;
            // The method name must match the driver property because GetAllProperties reads it by
            // reflection under that name; renaming this method would leave its key out of that
            // dictionary.
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.CriticalTemperature;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the critical volume.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double CriticalVolume(string cexml)
        {
            double result;
            // Calling several of these methods for one structure runs InitMol once per call;
            // GetAllProperties initialises once and reads the properties directly instead.
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.CriticalVolume;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the critical pressure.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double CriticalPressure(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.CriticalPressure;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the gibbs free energy.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double GibbsFreeEnergy(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.GibbsFreeEnergy;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the heat of formation.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double HeatOfFormation(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.HeatOfFormation;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the henry law constant.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double HenryLawConstant(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.HenryLawConstant;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the ideal gas thermal capacity.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double IdealGasThermalCapacity(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.IdealGasThermalCapacity;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the log p.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double LogP(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                // This reads the ChemPropPro driver's LogP; the LogP driver's value is exposed as
                // PartitionCoefficient and MolNet's as MolNetLogP, so the three are separate
                // results under separate keys.
                result = ChemPropProDriver.LogP;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the melting point.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double MeltingPoint(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.MeltingPoint;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the mol refractivity.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double MolRefractivity(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                // LogPMolRefractivity reads a property with this same name on LogPDriver;
                // GetAllProperties stores the two under different keys, so neither overwrites the
                // other.
                result = ChemPropProDriver.MolRefractivity;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the vapor pressure.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double VaporPressure(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.VaporPressure;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the water solubility.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropPro)]
        public double WaterSolubility(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropPro))
            {
                result = ChemPropProDriver.WaterSolubility;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        #endregion

        #region ChemPropStdDriver
        /// <summary>
        /// Gets the connolly accessible area.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public double ConnollyAccessibleArea(string cexml)
        {
            double result;
            // ChemPropStd methods check only that driver, so they return their fallback when its
            // assembly was not found, even if the ChemPropPro one was.
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                result = ChemPropStdDriver.ConnollyAccessibleArea;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the connolly molecular area.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public double ConnollyMolecularArea(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                result = ChemPropStdDriver.ConnollyMolecularArea;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the connolly probe radius.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public double ConnollyProbeRadius(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                result = ChemPropStdDriver.ConnollyProbeRadius;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the connolly solvent excluded volume.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public double ConnollySolventExcludedVolume(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                result = ChemPropStdDriver.ConnollySolventExcludedVolume;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the formal charge.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public int FormalCharge(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                // FormalCharge is an int, and its fallback 0 is also the charge of a neutral
                // molecule, so a missing driver and a neutral structure look the same to callers.
                result = ChemPropStdDriver.FormalCharge;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the ovality.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public double Ovality(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                result = ChemPropStdDriver.Ovality;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the principal moment.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public string PrincipalMoment(string cexml)
        {
            string result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                // PrincipalMoment comes back as a string, so its fallback is the text "N/A" rather
                // than 0.
                result = ChemPropStdDriver.PrincipalMoment;
            }
            else
            {
                result = "N/A";
            }
            return result;
        }

        /// <summary>
        /// Gets the mol formula.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public string MolFormula(string cexml)
        {
            string result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                // This "N/A" appears only when the method is called directly; in GetAllProperties
                // a missing driver leaves the key out instead.
                result = ChemPropStdDriver.MolFormula;
            }
            else
            {
                result = "N/A";
            }
            return result;
        }

        /// <summary>
        /// Gets the mol weight.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public double MolWeight(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                // MolWeight, Mass and ExactMass each read their own driver property; none is
                // computed from another in this class.
                result = ChemPropStdDriver.MolWeight;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the mass.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public double Mass(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                result = ChemPropStdDriver.Mass;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the exact mass.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.ChemPropStd)]
        public double ExactMass(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.ChemPropStd))
            {
                result = ChemPropStdDriver.ExactMass;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        #endregion

        #region LogPDriver
        /// <summary>
        /// Gets the partition coefficient.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.LogP)]
        public double PartitionCoefficient(string cexml)
        {
            double result;
            // PartitionCoefficient needs no prefix handling in GetLogPProperty because its name
            // already matches the driver property.
            if (InitDriver(cexml, COEADriverType.LogP))
            {
                result = LogPDriver.PartitionCoefficient;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the log P mol refractivity.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.LogP)]
        public double LogPMolRefractivity(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.LogP))
            {
                // Named with the "LogP" prefix so it does not collide with the ChemPropPro
                // MolRefractivity entry when GetAllProperties keys results by method name.
                result = LogPDriver.MolRefractivity;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        #endregion

        #region TopologyDriver
        /// <summary>
        /// Gets the balaban index.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int BalabanIndex(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                // The int return type follows the driver property. GetAllProperties stores the
                // driver value's own ToString text, so changing the type here alone would not
                // change that dictionary.
                result = TopologyDriver.BalabanIndex;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the cluster count.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int ClusterCount(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.ClusterCount;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the diameter.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int Diameter(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.Diameter;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the molecular topological index.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int MolecularTopologicalIndex(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.MolecularTopologicalIndex;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the num rotatable bonds.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int NumRotatableBonds(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.NumRotatableBonds;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the polar surface area.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public double PolarSurfaceArea(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                // PolarSurfaceArea is a double, while most of the topological values here, such as
                // BalabanIndex and Radius, are ints.
                result = TopologyDriver.PolarSurfaceArea;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the radius.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int Radius(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.Radius;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the shape attribute.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public double ShapeAttribute(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.ShapeAttribute;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the shape coefficient.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int ShapeCoefficient(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.ShapeCoefficient;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the sum of degrees.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int SumOfDegrees(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.SumOfDegrees;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the sum of valence degrees.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public double SumOfValenceDegrees(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.SumOfValenceDegrees;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the total connectivity.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public double TotalConnectivity(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.TotalConnectivity;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the total valence connectivity.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public double TotalValenceConnectivity(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                result = TopologyDriver.TotalValenceConnectivity;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the weiner index.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.Topological)]
        public int WienerIndex(string cexml)
        {
            int result;
            if (InitDriver(cexml, COEADriverType.Topological))
            {
                // As with every Topological method, a null TopologyDriver gives 0 with no log
                // entry, because InitTopo skips the call and InitDriver simply returns false.
                result = TopologyDriver.WienerIndex;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        #endregion

        #region MolNetDriver
        /// <summary>
        /// Gets the MolNet log P.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.MolNet)]
        public double MolNetLogP(string cexml)
        {
            double result;
            // MolNet methods return their fallback both when the assembly was not found and when
            // Available() returned false during discovery, since either case leaves MolNetDriver
            // null.
            if (InitDriver(cexml, COEADriverType.MolNet))
            {
                result = MolNetDriver.LogP;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the MolNet log S.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.MolNet)]
        public double MolNetLogS(string cexml)
        {
            double result;
            if (InitDriver(cexml, COEADriverType.MolNet))
            {
                result = MolNetDriver.LogS;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets the MolNet pKa.
        /// </summary>
        /// <param name="cexml">The CDXML string.</param>
        /// <returns></returns>
        [COEAProperty(COEADriverType.MolNet)]
        public string MolNetPKa(string cexml)
        {
            string result;
            if (InitDriver(cexml, COEADriverType.MolNet))
            {
                result = MolNetDriver.PKa;
            }
            else
            {
                // Unlike the "N/A" used for ChemPropStd strings, pKa falls back to an empty
                // string.
                result = String.Empty;
            }
            return result;
        }
        #endregion
    }
    #endregion
}
