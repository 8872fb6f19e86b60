using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
using Excel = Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// Class that implements a UD Function returning the CEXML for a cell.
    /// Class implements ICustomTypeDescriptor to dynamically expose properties in Excel for
    /// structures in cells.
    /// </summary>
    [Guid("BFC36419-ABF7-4180-88B4-3C43DB78D6D5")]
    [ComVisible(true)]
    [ProgId("ChemDrawExcelAddIn22.Functions")]
    public class UDFunctions : IChemDrawExcelUDF, ICustomTypeDescriptor
    {
        #region Fields
        /// <summary>
        /// CEXML of the structure whose properties are exposed
        /// </summary>
        private string _cexml;
        /// <summary>
        /// Set once per instance from the edition check; every CHEMPROPPRO_ function returns 0
        /// without calling the server while this is false.
        /// </summary>
        private bool isCOP;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public UDFunctions()
        {
            Initialize();
        }

        /// <summary>
        /// Custom Constructor
        /// </summary>
        /// <param name="cexml">CEXML of structure to use</param>
        public UDFunctions(string cexml)
        {
            Initialize();
            _cexml = cexml;
        }
        #endregion

        /// <summary>
        /// Standard UD Function provided with ChemDraw Excel 18 and previous version.
        /// Retained for compatibility.  Returns the CEXML for a cell.
        /// </summary>
        /// <param name="cell">Excel cell that has a CDX in it</param>
        /// <returns>CEXML for cell or null</returns>
        public string GetCEXML(Excel.Range cell)
        {
            // Stays null when the cell has no object name or conversion throws. The error is
            // logged, and the caller receives null instead of an exception.
            string cexml = null;
            try
            {
                CellData cd = Globals.GetCellData(cell);
                if (cd.ObjectName != (null))
                {
                    cexml = Globals.CDXToCEXML(cd.Data);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog("UDFunctions::GetCEXML", e, EventLogEntryType.Error);
            }

            return cexml;
        }

        private void Initialize()
        {
            isCOP = LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper.Globals.IsEvneRexProfessionalSKU();
        }

        private enum MolValueType
        {
            HBDonor,
            HBAcceptor,
            NumAtoms,
            Composition,
            MolWeight,
            Formula,
            SMILESString,
            IsStructure,
            IsReaction
        };

        /// <summary>
        /// Shared reader for the ClipboardMol-based functions. param is passed only to NumAtoms and
        /// Composition and ignored otherwise. Exceptions are logged, never rethrown, and the caller
        /// gets the current returnVal.
        /// </summary>
        private object GetValues(Excel.Range cell, MolValueType valueType, string param)
        {
            IntPtr molPtr = IntPtr.Zero;
            // Default for every value type when the cell has no data or an exception is caught.
            // The int and double callers check the type before unboxing, so that string makes
            // them return 0. Only the IsStructure and IsReaction paths replace it up front.
            object returnVal = "N/A";
            ClipboardMol clipboardMol = null;
            try
            {
                if (valueType == MolValueType.IsStructure || valueType == MolValueType.IsReaction)
                {
                    // Reset before any other step so the boolean functions still get a bool back
                    // when the cell is empty or the lookup throws; otherwise the default "N/A"
                    // string would reach their (bool) cast and throw.
                    returnVal = false;
                }
                CellData cd = Globals.GetCellData(cell);
                if (cd.Data != (null))
                {
                    // The cell bytes are copied into unmanaged memory because ClipboardMol is
                    // built from a pointer. The buffer has to outlive the molecule, so it is freed
                    // only after Release in the finally block.
                    molPtr = Marshal.AllocHGlobal(cd.Data.Length);
                    Marshal.Copy(cd.Data, 0, molPtr, cd.Data.Length);
                    clipboardMol = new ClipboardMol(molPtr);

                    switch (valueType)
                    {
                        case MolValueType.HBDonor:
                            returnVal = clipboardMol.GetHBDonorAtoms();
                            break;
                        case MolValueType.HBAcceptor:
                            returnVal = clipboardMol.GetHBAcceptorAtoms();
                            break;
                        case MolValueType.NumAtoms:
                            returnVal = clipboardMol.NumAtoms(param);
                            break;
                        case MolValueType.MolWeight:
                            returnVal = clipboardMol.GetMolWeight();
                            break;
                        case MolValueType.Formula:
                            returnVal = clipboardMol.GetFormula();
                            break;
                        case MolValueType.Composition:
                            returnVal = clipboardMol.Composition(param);
                            break;
                        case MolValueType.SMILESString:
                            returnVal = clipboardMol.GetSMILESString();
                            break;
                        case MolValueType.IsStructure:
                            // The ternary collapses the result to a plain bool, which ISSTRUCTURE
                            // unboxes with a cast; a non-bool here would make that cast throw.
                            returnVal = clipboardMol.IsValid() ? 1 == 1 : 1 == 0;
                            break;
                        case MolValueType.IsReaction:
                            returnVal = clipboardMol.IsReaction() ? 1 == 1 : 1 == 0;
                            break;
                    }

                    // A null or empty string result becomes a readable message. Non-string results
                    // such as 0 or false pass through unchanged.
                    if (returnVal == null || (returnVal.GetType() == typeof(string) && string.IsNullOrEmpty(returnVal as string)))
                    {
                        returnVal = "Unable to generate value";
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog("UDFunctions::GetValues", e, EventLogEntryType.Error);
            }
            finally
            {
                // Release comes before the free so the molecule is finished before its source
                // buffer goes away. Both checks let the cleanup run safely when the failure
                // happened before allocation or construction.
                if (clipboardMol != null)
                {
                    clipboardMol.Release();
                }
                if (IntPtr.Zero != molPtr)
                {
                    Marshal.FreeHGlobal(molPtr);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Returns a boolean indicating whether a structure is displayed in a cell.
        /// </summary>
        /// <param name="cell">Excel cell that contains ChemDraw structure.</param>
        /// <returns>true if there is structure displayed in the cell, otherwise false.</returns>
        public bool ISSTRUCTURE(Excel.Range cell)
        {
            return (bool)GetValues(cell, MolValueType.IsStructure, string.Empty);
        }

        /// <summary>
        /// Returns a boolean indicating whether a reaction is displayed in a cell.
        /// </summary>
        /// <param name="cell">Excel cell that contains ChemDraw reaction.</param>
        /// <returns>true if there is reaction displayed in the cell, otherwise false.</returns>
        public bool ISREACTION(Excel.Range cell)
        {
            return (bool)GetValues(cell, MolValueType.IsReaction, string.Empty);
        }

        /// <summary>
        /// Returns a count of the atoms in the specified atom list(s) of the molecule displayed in a cell.
        /// </summary>
        /// <param name="cell">The input excel cell containing the structure.</param>
        /// <param name="param">The input string indicating the list(s)
        /// a-z or A-Z is a list, !a-z is not in the list.  An empty string returns the count of all atoms.</param>
        /// <returns>Returns number of atoms in range or 0</returns>
        public int CHEM_NUM_ATOMS(Excel.Range cell, string param)
        {
            object value = GetValues(cell, MolValueType.NumAtoms, param);
            return value is int ? (int)value : 0;
        }

        /// <summary>
        /// Returns the molecular weight of the molecule displayed in a cell.
        /// </summary>
        /// <param name="cell">The input excel cell containing the structure.</param>
        /// <returns>Returns molecular weight of structure or 0</returns>
        public double CHEM_MOLWEIGHT(Excel.Range cell)
        {
            object value = GetValues(cell, MolValueType.MolWeight, string.Empty);
            return value is double ? (double)value : 0;
        }

        /// <summary>
        /// Returns the formula of the molecule displayed in a cell.
        /// </summary>
        /// <param name="cell">The input excel cell containing the structure.</param>
        /// <returns>String containing structure formula</returns>
        public string CHEM_FORMULA(Excel.Range cell)
        {
            return (string)GetValues(cell, MolValueType.Formula, string.Empty);
        }

        /// <summary>
        /// Returns the chemical name of a structure in the cell
        /// ChemFinder is used to translate the structure to a name.
        /// </summary>
        /// <param name="cell">The input excel cell containing the structure.</param>
        /// <returns>String containing chemical name</returns>
        public string CFW_CHEMICAL_NAME(Excel.Range cell)
        {
            string chemName = "N/A";
            try
            {
                CellData cd = Globals.GetCellData(cell);
                if (cd.Data != (null))
                {
                    // The activation check runs before the shared control is used. The structure
                    // is loaded as CDX and read back as a name, so the shared control keeps the
                    // last cell's drawing between calls.
                    Globals.CheckCDAXActivation();
                    ClassFactory.ChemDrawControl.set_Data("chemical/x-cdx", cd.Data);
                    chemName = ClassFactory.ChemDrawControl.get_Data("chemical/x-name") as string;
                    if (string.IsNullOrEmpty(chemName))
                    {
                        chemName = "Unable to generate value";
                    }
                }
            }
            catch (Exception e)
            {
                // This path traces the exception, while the others write an error log entry.
                // Either way the function returns "N/A" when something throws.
                Logger.TraceException("UDFunctions::CFW_CHEMICAL_NAME", e);
            }

            return chemName;
        }

        /// <summary>
        /// Returns the composition of the molecule displayed in a cell.
        /// </summary>
        /// <param name="cell">The input excel cell containing the structure.</param>
        /// <param name="param">The input string indicating the list(s)
        /// a-z or A-Z is a list, !a-z is not in the list.  An empty string returns all atom's lists.</param>
        /// <returns>String containing composition of atom list</returns>
        public string CHEM_COMPOSITION(Excel.Range cell, string param)
        {
            return (string)GetValues(cell, MolValueType.Composition, param);
        }

        /// <summary>
        /// Returns the SMILES String of the molecule displayed in a cell.
        /// </summary>
        /// <param name="cell">The input excel cell containing the structure.</param>
        /// <returns>String containing the strings representation of the SMILES code for all molecules in the structure, or null</returns>
        public string CHEM_SMILES(Excel.Range cell)
        {
            return (string)GetValues(cell, MolValueType.SMILESString, string.Empty);
        }

        /// <summary>
        /// Returns a count of the Hydrogen Bond Donors in the molecule displayed in a cell.
        /// </summary>
        /// <param name="cell">The input excel cell containing the structure.</param>
        /// <returns>Returns number of HB donors in structure or 0</returns>
        public int CHEM_NUM_HBDONORS(Excel.Range cell)
        {
            object value = GetValues(cell, MolValueType.HBDonor, string.Empty);
            return value is int ? (int)value : 0;
        }

        /// <summary>
        /// Returns a count of the Hydrogen Bond Acceptors in the molecule displayed in a cell.
        /// </summary>
        /// <param name="cell">The input excel cell containing the structure.</param>
        /// <returns>Returns number of Hydrogen Bond Acceptors in structure.</returns>
        public int CHEM_NUM_HBACCEPTORS(Excel.Range cell)
        {
            object value = GetValues(cell, MolValueType.HBAcceptor, string.Empty);
            return value is int ? (int)value : 0;
        }

        /// <summary>
        /// Every server-backed function below passes GetCEXML's result straight on, so a cell
        /// without a structure hands the server null.
        /// </summary>
        public double CHEMPROPSTD_CONNOLLY_ACCESSIBLE_AREA(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.ConnollyAccessibleArea(GetCEXML(cell));
        }

        public double CHEMPROPSTD_CONNOLLY_MOLECULAR_AREA(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.ConnollyMolecularArea(GetCEXML(cell));
        }

        public double CHEMPROPSTD_CONNOLLY_PROBE_RADIUS(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.ConnollyProbeRadius(GetCEXML(cell));
        }

        public double CHEMPROPSTD_CONNOLLY_SOLVENT_EXCLUDED_VOLUME(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.ConnollySolventExcludedVolume(GetCEXML(cell));
        }

        public double CHEMPROPSTD_EXACT_MASS(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.ExactMass(GetCEXML(cell));
        }

        public int CHEMPROPSTD_FORMAL_CHARGE(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.FormalCharge(GetCEXML(cell));
        }

        public double CHEMPROPSTD_MASS(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.Mass(GetCEXML(cell));
        }

        public double CHEMPROPSTD_OVALITY(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.Ovality(GetCEXML(cell));
        }

        public string CHEMPROPSTD_PRINCIPAL_MOMENT(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.PrincipalMoment(GetCEXML(cell));
        }

        public string CHEMPROPSTD_MOL_FORMULA(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.MolFormula(GetCEXML(cell));
        }

        public double CHEMPROPSTD_MOL_WEIGHT(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.MolWeight(GetCEXML(cell));
        }

        public double CLOGP_DRIVER_PARTITION_COEFFICIENT(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.PartitionCoefficient(GetCEXML(cell));
        }

        public double CLOGP_DRIVER_MOL_REFRACTIVITY(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.LogPMolRefractivity(GetCEXML(cell));
        }

        public double MOLECULAR_NETWORKS_LOGP(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.MolNetLogP(GetCEXML(cell));
        }

        public double MOLECULAR_NETWORKS_LOGS(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.MolNetLogS(GetCEXML(cell));
        }

        public string MOLECULAR_NETWORKS_PKa(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.MolNetPKa(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_BALABAN_INDEX(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.BalabanIndex(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_CLUSTER_COUNT(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.ClusterCount(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_TOPOLOGICAL_DIAMETER(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.Diameter(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_MOLECULAR_TOPOLOGICAL_INDEX(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.MolecularTopologicalIndex(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_NUM_ROTATABLE_BONDS(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.NumRotatableBonds(GetCEXML(cell));
        }

        public double MOLECULAR_TOPOLOGY_POLAR_SURFACE_AREA(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.PolarSurfaceArea(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_RADIUS(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.Radius(GetCEXML(cell));
        }

        public double MOLECULAR_TOPOLOGY_SHAPE_ATTRIBUTE(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.ShapeAttribute(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_SHAPE_COEFFICIENT(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.ShapeCoefficient(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_SUM_OF_DEGREES(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.SumOfDegrees(GetCEXML(cell));
        }

        public double MOLECULAR_TOPOLOGY_SUM_OF_VALENCE_DEGREES(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.SumOfValenceDegrees(GetCEXML(cell));
        }

        public double MOLECULAR_TOPOLOGY_TOTAL_CONNECTIVITY(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.TotalConnectivity(GetCEXML(cell));
        }

        public double MOLECULAR_TOPOLOGY_TOTAL_VALENCE_CONNECTIVITY(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.TotalValenceConnectivity(GetCEXML(cell));
        }

        public int MOLECULAR_TOPOLOGY_WIENER_INDEX(Excel.Range cell)
        {
            return ClassFactory.COEAServerManager.WienerIndex(GetCEXML(cell));
        }

        public double CHEMPROPPRO_BOILING_POINT(Excel.Range cell)
        {
            // Without the professional edition, 0 is returned and the server is never called. A
            // real result of 0 cannot be told apart from this.
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.BoilingPoint(GetCEXML(cell));
        }

        public double CHEMPROPPRO_CRITICAL_TEMPERATURE(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.CriticalTemperature(GetCEXML(cell));
        }

        public double CHEMPROPPRO_CRITICAL_VOLUME(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.CriticalVolume(GetCEXML(cell));
        }

        public double CHEMPROPPRO_CRITICAL_PRESSURE(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.CriticalPressure(GetCEXML(cell));
        }

        public double CHEMPROPPRO_GIBBS_FREE_ENERGY(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.GibbsFreeEnergy(GetCEXML(cell));
        }

        public double CHEMPROPPRO_HEAT_OF_FORMATION(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.HeatOfFormation(GetCEXML(cell));
        }

        public double CHEMPROPPRO_HENRY_LAW_CONSTANT(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.HenryLawConstant(GetCEXML(cell));
        }

        public double CHEMPROPPRO_IDEAL_GAS_THERMAL_CAPACITY(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.IdealGasThermalCapacity(GetCEXML(cell));
        }

        public double CHEMPROPPRO_LOGP(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.LogP(GetCEXML(cell));
        }

        public double CHEMPROPPRO_MELTING_POINT(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.MeltingPoint(GetCEXML(cell));
        }

        public double CHEMPROPPRO_MOL_REFRACTIVITY(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.MolRefractivity(GetCEXML(cell));
        }

        public double CHEMPROPPRO_VAPOR_PRESSURE(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.VaporPressure(GetCEXML(cell));
        }

        public double CHEMPROPPRO_WATER_SOLUBILITY(Excel.Range cell)
        {
            if (!isCOP)
                return 0;
            return ClassFactory.COEAServerManager.WaterSolubility(GetCEXML(cell));
        }

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Used to ignore Excel calling into ICustomTypeDescriptor methods. This class does not
        /// implement ICustomTypeDescriptor functionality.
        /// </summary>
        /// <returns>System.ComponentModel.AttributeCollection</returns>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Used to ignore Excel calling into ICustomTypeDescriptor methods. This class does not
        /// implement ICustomTypeDescriptor functionality.
        /// </summary>
        /// <returns>Class name of this object</returns>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Used to ignore Excel calling into ICustomTypeDescriptor methods. This class does not
        /// implement ICustomTypeDescriptor functionality.
        /// </summary>
        /// <returns>Component Name of this object</returns>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Used to ignore Excel calling into ICustomTypeDescriptor methods. This class does not
        /// implement ICustomTypeDescriptor functionality.
        /// </summary>
        /// <returns>TypeConverter of this object</returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Used to ignore Excel calling into ICustomTypeDescriptor methods. This class does not
        /// implement ICustomTypeDescriptor functionality.
        /// </summary>
        /// <returns>Default event binding of this object</returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Ignore calls into ICustomTypeDescriptor methods.  This is not a full implementation.
        /// </summary>
        /// <returns>Default event property of this object</returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Ignore calls into ICustomTypeDescriptor methods.  This is not a full implementation.
        /// </summary>
        /// <param name="editorBaseType">Type of editor base</param>
        /// <returns>editor for this object</returns>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Ignore calls into ICustomTypeDescriptor methods.  This is not a full implementation.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns>
        /// The events for this instance.
        /// </returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Ignore calls into ICustomTypeDescriptor methods.  This is not a full implementation.
        /// </summary>
        /// <returns>EventDescriptorCollection</returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Provides implementation of the ICustomTypeDescriptor interfact that adds additional properties to run dynamic UDFs.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns>
        /// PropertyDescriptorCollection
        /// </returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = null;
            try
            {
                // Property values come from one GetAllProperties call for the whole structure.
                // When there is no CEXML, every descriptor gets an empty value.
                Dictionary<string, string> cacheKeyValues =
                    !string.IsNullOrEmpty(_cexml) ? ClassFactory.COEAServerManager.GetAllProperties(_cexml) : null;

                CustomPropertyDescriptor cpd = null;
                List<PropertyDescriptor> props = new List<PropertyDescriptor>();
                // Reflects over the interface, not this class, so only methods declared on
                // IChemDrawExcelUDF can become properties. The category and the method name used
                // as the cache key come from their attributes.
                foreach (var method in typeof (IChemDrawExcelUDF).GetMethods())
                {
                    string methodName = null;
                    string category = null;
                    var methodAttributes = method.GetCustomAttributes(false).Cast<Attribute>().ToArray();
                    foreach (var methodAttribute in methodAttributes)
                    {
                        if (methodAttribute is COEAMethodNameAttribute)
                        {
                            methodName = (methodAttribute as COEAMethodNameAttribute).MethodName;
                        }
                        else if (methodAttribute is CategoryAttribute)
                        {
                            category = (methodAttribute as CategoryAttribute).Category;
                        }
                    }
                    if (category != null)
                    {
                        // A category is exposed only when its server driver is present. "General"
                        // is exposed only when this instance holds no CEXML.
                        if (category.Equals("ChemPropPro") && ClassFactory.COEAServerManager.ChemPropProDriver != null ||
                            category.Equals("ChemPropStd") && ClassFactory.COEAServerManager.ChemPropStdDriver != null ||
                            category.Equals("LogP") && ClassFactory.COEAServerManager.LogPDriver != null ||
                            category.Equals("Topological") && ClassFactory.COEAServerManager.TopologyDriver != null ||
                            category.Equals("MolecularNetworks") && ClassFactory.COEAServerManager.MolNetDriver != null ||
                            (category.Equals("General") && string.IsNullOrEmpty(_cexml)))
                        {
                            // The property is named after the UDF method, while its value is
                            // looked up by the attribute's method name. A method with no such
                            // attribute, or with no cached entry, gets an empty string.
                            cpd = new CustomPropertyDescriptor(method.Name,
                                (cacheKeyValues != null && methodName != null && cacheKeyValues.ContainsKey(methodName))
                                    ? cacheKeyValues[methodName]
                                    : string.Empty,
                                methodAttributes);
                            props.Add(cpd);
                            // continue skips the trace lines, so they report only methods left
                            // out: either no category at all, or a category that was not exposed.
                            continue;
                        }
                    }
                    Trace.WriteLineIf(category == null, "UDFunctions::GetProperties> Category is null");
                    Trace.WriteLineIf(category != null, "UDFunctions::GetProperties> Unknown Category: " + category );
                }
                properties = new PropertyDescriptorCollection(props.ToArray());
            }
            catch (Exception e)
            {
                Logger.WriteLog("UDFunctions::GetProperties", e, EventLogEntryType.Error);
            }
            // Null is returned when anything above throws.
            return properties;
        }


        /// <summary>
        /// Ignore calls into ICustomTypeDescriptor methods.  This is not a full implementation.
        /// </summary>
        /// <returns>Property Descriptors</returns>
        public PropertyDescriptorCollection GetProperties()
        {
            return this.GetProperties(new Attribute[] { });
        }

        /// <summary>
        /// Ignore calls into ICustomTypeDescriptor methods.  This is not a full implementation.
        /// </summary>
        /// <param name="pd">Property descriptor</param>
        /// <returns>Property owner</returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion

        /// <summary>
        /// Read-only snapshot descriptor: the value is fixed at construction, SetValue and
        /// ResetValue do nothing, and the property type is always string.
        /// </summary>
        private class CustomPropertyDescriptor : PropertyDescriptor
        {
            object _value;
            internal CustomPropertyDescriptor(string name, object value, Attribute[] attrs)
                : base(name, attrs)
            {
                _value = value;
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override Type ComponentType
            {
                get { return typeof(CustomPropertyDescriptor); }
            }

            public override object GetValue(object component)
            {
                return _value;
            }

            public override bool IsReadOnly
            {
                get
                {
                    // Read-only is decided only by a ReadOnlyAttribute copied from the method's
                    // attributes; without one the property reports writable even though SetValue
                    // ignores input.
                    return Attributes.Matches(ReadOnlyAttribute.Yes);
                }
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }

            public override void ResetValue(object component)
            {

            }

            public override void SetValue(object component, object value)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
