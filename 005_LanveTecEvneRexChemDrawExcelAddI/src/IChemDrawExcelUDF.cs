namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Interface for managed methods accessed from worksheet UDF
    /// </summary>
    [ComVisible(true), Guid("A24C3D4D-DF06-4603-A9DA-F984BDDB41D4")]
    public interface IChemDrawExcelUDF
    {
        /// <summary>
        /// Determines whether the specified cell contents are an empty or valid chemical structure.
        /// </summary>
        /// <param name="cell">The cell to be tested.</param>
        /// <returns>Returns true if the cell contains a chemical structure; otherwise, false.</returns>
        [Browsable(false)]
        [Category("General"), DisplayName("Is Structure")]
        [HelpText("Misc", "Returns TRUE if the selected cell has a valid structure.")]
        bool ISSTRUCTURE(Range cell);

        /// <summary>
        /// Determines if the specified cell is a reaction.
        /// </summary>
        /// <param name="cell">The cell to be tested.</param>
        /// <returns>Returns true if the cell contains a reaction; otherwise, false.</returns>
        [Browsable(false)]
        [Category("General"), DisplayName("Is Reaction")]
        [HelpText("Misc", "Returns TRUE if the structure is a reaction.")]
        bool ISREACTION(Range cell);

        /// <summary>
        /// Returns the number of atoms in a specified cell.
        /// </summary>
        /// <param name="cell">The cell to process.</param>
        /// <returns>Value for the specified cell.</returns>
        /// <exception cref="ArgumentException">Argument contains invalid value.</exception>
        [Browsable(false)]
        [Category("General"), DisplayName("Number of Atoms")]
        [HelpText("Misc", "Returns the number of atoms in a structure. "
                + "Specify element to get number of atoms of specified element.")]
        int CHEM_NUM_ATOMS(Range cell, [Optional] string element);

        /// <summary>
        /// Returns the molecular weight of the specified structure.
        /// </summary>
        /// <param name="cell">The cell to process.</param>
        /// <returns>Molecular weight of the specified structure.</returns>
        /// <exception cref="ArgumentException">Argument contains invalid value.</exception>
        [Browsable(false)]
        [Category("General"), DisplayName("Molecular Weight")]
        [HelpText("Misc", "Returns the molecular weight for a structure.")]
        double CHEM_MOLWEIGHT(Range cell);

        /// <summary>
        /// Returns the formula of the the specified structure.
        /// </summary>
        /// <param name="cell">The cell to process.</param>
        /// <returns>Formula of the specified structure.</returns>
        /// <exception cref="ArgumentException">Argument contains invalid value.</exception>
        [Browsable(false)]
        [Category("General"), DisplayName("Formula")]
        [HelpText("Misc", "Returns the formula for a structure.")]
        string CHEM_FORMULA(Range cell);

        /// <summary>
        /// Returns the chemical name of the specified structure.
        /// </summary>
        /// <param name="cell">The cell to process.</param>
        /// <returns>Chemical name of the specified structure.</returns>
        /// <exception cref="ArgumentException">Argument contains invalid value.</exception>
        [Browsable(false)]
        [Category("General"), DisplayName("Chemical Name")]
        [HelpText("Misc", "Returns the chemical name for a structure.")]
        string CFW_CHEMICAL_NAME(Range cell);

        /// <summary>
        /// The element argument is optional; without it the composition covers the whole structure.
        /// </summary>
        [Browsable(false)]
        [Category("General"), DisplayName("Composition")]
        [HelpText("Misc", "Returns the Composition value for a structure. " 
                + "Specify element to get composition of specified element in the structure.")]
        string CHEM_COMPOSITION(Range cell, [Optional] string element);

        /// <summary>
        /// Returns the SMILES string.
        /// </summary>
        /// <param name="cell">The cell to process.</param>
        /// <returns>SMILES string.</returns>
        /// <exception cref="ArgumentException">Argument contains invalid value.</exception>
        [Browsable(false)]
        [Category("General"), DisplayName("Smiles")]
        [HelpText("Misc", "Returns the SMILES string for a structure.")]
        string CHEM_SMILES(Range cell);

        /// <summary>
        /// Returns the number of hydrogen bond donors
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>Returns the number of hydrogen bond donors based on topology.</returns>
        /// <exception cref="ArgumentException">Argument contains invalid value.</exception>
        [Browsable(false)]
        [Category("General"), DisplayName("Number of HB Donors")]
        [HelpText("Misc", "Returns the number of hydrogen bond donors based on topology.")]
        int CHEM_NUM_HBDONORS(Range cell);

        /// <summary>
        /// Returns the number of hydrogen bond acceptors
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>Returns the number of hydrogen bond acceptors based on topology.</returns>
        /// <exception cref="ArgumentException">Argument contains invalid value.</exception>
        [Browsable(false)]
        [Category("General"), DisplayName("Number of HB Acceptors")]
        [HelpText("Misc", "Returns the number of hydrogen bond acceptors based on topology.")]
        int CHEM_NUM_HBACCEPTORS(Range cell);

        /// <summary>
        /// Returns the Connolly Accessible Area.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Connolly Accessible Area of the specified cell.</returns>
        [COEAMethodName("ConnollyAccessibleArea")]
        [Category("ChemPropStd"), DisplayName("Connolly Accessible Area")]
        [HelpText("ChemPropStd", "Returns the connolly accessible area value.")]
        double CHEMPROPSTD_CONNOLLY_ACCESSIBLE_AREA(Range cell);

        /// <summary>
        /// Returns the connolly molecular area.
        /// </summary>
        /// <param name="cell">The strucutre cell</param>
        /// <returns>The Connolly Molecular area of the specified cell.</returns>
        [COEAMethodName("ConnollyMolecularArea")]
        [Category("ChemPropStd"), DisplayName("Connolly Molecular Area")]
        [HelpText("ChemPropStd", "Returns the connolly molecular area value.")]
        double CHEMPROPSTD_CONNOLLY_MOLECULAR_AREA(Range cell);

        /// <summary>
        /// Returns the Connolly Probe Radius.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Connolly Probe Radius for the specified cell.</returns>
        [COEAMethodName("ConnollyProbeRadius")]
        [Category("ChemPropStd"), DisplayName("Connolly Probe Radius")]
        [HelpText("ChemPropStd", "Returns the connolly probe radius value.")]
        double CHEMPROPSTD_CONNOLLY_PROBE_RADIUS(Range cell);

        /// <summary>
        /// Returns the Connolly Solvent Excluded Volume
        /// </summary>
        /// <param name="cell">The strucutre cell.</param>
        /// <returns>The Connolly solvent Excluded Volume for the specified cell.</returns>
        [COEAMethodName("ConnollySolventExcludedVolume")]
        [Category("ChemPropStd"), DisplayName("Connolly Solvent Excluded Volume")]
        [HelpText("ChemPropStd", "Returns the connolly solvent excluded volume value.")]
        double CHEMPROPSTD_CONNOLLY_SOLVENT_EXCLUDED_VOLUME(Range cell);

        /// <summary>
        /// Returns the Formal Charge.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>Formal Charge.</returns>
        [COEAMethodName("FormalCharge")]
        [Category("ChemPropStd"), DisplayName("Formal Charge")]
        [HelpText("ChemPropStd", "Returns the formal charge.")]
        int CHEMPROPSTD_FORMAL_CHARGE(Range cell);

        /// <summary>
        /// Returns the Ovality for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The ovality value.</returns>
        [COEAMethodName("Ovality")]
        [Category("ChemPropStd"), DisplayName("Ovality")]
        [HelpText("ChemPropStd", "Returns the ovality.")]
        double CHEMPROPSTD_OVALITY(Range cell);

        /// <summary>
        /// Returns the principal moment for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The principal moment value.</returns>
        [COEAMethodName("PrincipalMoment")]
        [Category("ChemPropStd"), DisplayName("Principal Moment")]
        [HelpText("ChemPropStd", "Returns the principal moment value.")]
        string CHEMPROPSTD_PRINCIPAL_MOMENT(Range cell);

        /// <summary>
        /// Returns the Mole weight .
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>MolWeight.</returns>
        [COEAMethodName("MolWeight")]
        [Category("ChemPropStd"), DisplayName("Mol Weight")]
        [HelpText("ChemPropStd", "Returns the ChemPropStd MolWeight.")]
        double CHEMPROPSTD_MOL_WEIGHT(Range cell);

        /// <summary>
        /// Returns the mass.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>Mass.</returns>
        [COEAMethodName("Mass")]
        [Category("ChemPropStd"), DisplayName("Mass")]
        [HelpText("ChemPropStd", "Returns the ChemPropStd Mass.")]
        double CHEMPROPSTD_MASS(Range cell);

        /// <summary>
        /// Returns the exact mass.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>ExactMass.</returns>
        [COEAMethodName("ExactMass")]
        [Category("ChemPropStd"), DisplayName("Exact Mass")]
        [HelpText("ChemPropStd", "Returns the ChemPropStd Exact Mass.")]
        double CHEMPROPSTD_EXACT_MASS(Range cell);

        /// <summary>
        /// Returns the formula.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>Formula.</returns>
        [COEAMethodName("MolFormula")]
        [Category("ChemPropStd"), DisplayName("Mol Formula")]
        [HelpText("ChemPropStd", "Returns the ChemPropStd formula.")]
        string CHEMPROPSTD_MOL_FORMULA(Range cell);

        /// <summary>
        /// Returns the partition coefficient for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Partition Coefficient value.</returns>
        [COEAMethodName("PartitionCoefficient")]
        [Category("LogP"), DisplayName("Partition Coefficient")]
        [HelpText("LogP", "Returns the partition coefficient.")]
        double CLOGP_DRIVER_PARTITION_COEFFICIENT(Range cell);

        /// <summary>
        /// Returns the molecular refractivity values.
        /// </summary>
        /// <param name="cell">Cell reference.</param>
        /// <returns>molecular refractivity value.</returns>
        [COEAMethodName("LogPMolRefractivity")]
        [Category("LogP"), DisplayName("LogP Mol Refractivity")]
        [HelpText("LogP", "Returns the Molecular Refractivity.")]
        double CLOGP_DRIVER_MOL_REFRACTIVITY(Range cell);

        /// <summary>
        /// Molecular Networks LogP
        /// </summary> 
        /// <param name="cell">Cell reference.</param>
        /// <returns>LogP value.</returns>
        [COEAMethodName("MolNetLogP")]
        [Category("MolecularNetworks"), DisplayName("LogP")]
        [HelpText("Molecular Networks", "Returns the LogP value.")]
        double MOLECULAR_NETWORKS_LOGP(Range cell);

        /// <summary>
        /// Molecular Networks LogS
        /// </summary> 
        /// <param name="cell">Cell reference.</param>
        /// <returns>LogS value.</returns>
        [COEAMethodName("MolNetLogS")]
        [Category("MolecularNetworks"), DisplayName("LogS")]
        [HelpText("Molecular Networks", "Returns the LogS value.")]
        double MOLECULAR_NETWORKS_LOGS(Range cell);

        /// <summary>
        /// Molecular Networks Pka
        /// </summary> 
        /// <param name="cell">Cell reference.</param>
        /// <returns>Pka value.</returns>
        [COEAMethodName("MolNetPKa")]
        [Category("MolecularNetworks"), DisplayName("PKa")]
        [HelpText("Molecular Networks", "Returns the PKa value.")]
        string MOLECULAR_NETWORKS_PKa(Range cell);

        /// <summary>
        /// Returns the Balaban index for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Ballaban Index.</returns>
        [COEAMethodName("BalabanIndex")]
        [Category("Topological"), DisplayName("Balaban Index")]
        [HelpText("Molecular Topology", "Returns the balaban index.")]
        int MOLECULAR_TOPOLOGY_BALABAN_INDEX(Range cell);

        /// <summary>
        /// Returns the cluster count for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The cluster count.</returns>
        [COEAMethodName("ClusterCount")]
        [Category("Topological"), DisplayName("Cluster Count")]
        [HelpText("Molecular Topology", "Returns the cluster count.")]
        int MOLECULAR_TOPOLOGY_CLUSTER_COUNT(Range cell);

        /// <summary>
        /// Returns the Diameter for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Diameter value.</returns>
        [COEAMethodName("Diameter")]
        [Category("Topological"), DisplayName("Diameter")]
        [HelpText("Molecular Topology", "Returns the diameter.")]
        int MOLECULAR_TOPOLOGY_TOPOLOGICAL_DIAMETER(Range cell);

        /// <summary>
        /// Returns the molecular topological index.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>Molecular Topological Index.</returns>
        [COEAMethodName("MolecularTopologicalIndex")]
        [Category("Topological"), DisplayName("Molecular Topological Index")]
        [HelpText("Molecular Topology", "Returns the molecular topological index.")]
        int MOLECULAR_TOPOLOGY_MOLECULAR_TOPOLOGICAL_INDEX(Range cell);

        /// <summary>
        /// Returns the Number of Rotable Bonds for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>Number of Rotatable Bonds.</returns>
        [COEAMethodName("NumRotatableBonds")]
        [Category("Topological"), DisplayName("Num Rotatable Bonds")]
        [HelpText("Molecular Topology", "Returns the number of rotatable bonds.")]
        int MOLECULAR_TOPOLOGY_NUM_ROTATABLE_BONDS(Range cell);

        /// <summary>
        /// Returns the Polar Surface area for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The polar surface area value.</returns>
        [COEAMethodName("PolarSurfaceArea")]
        [Category("Topological"), DisplayName("Polar Surface Area")]
        [HelpText("Molecular Topology", "Returns the polar surface area value.")]
        double MOLECULAR_TOPOLOGY_POLAR_SURFACE_AREA(Range cell);

        /// <summary>
        /// Returns the Radius for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The radius.</returns>
        [COEAMethodName("Radius")]
        [Category("Topological"), DisplayName("Radius")]
        [HelpText("Molecular Topology", "Returns the radius.")]
        int MOLECULAR_TOPOLOGY_RADIUS(Range cell);

        /// <summary>
        /// Returns the Shape Attribute for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The shape attribute.</returns>
        [COEAMethodName("ShapeAttribute")]
        [Category("Topological"), DisplayName("Shape Attribute")]
        [HelpText("Molecular Topology", "Returns the shape attribute value.")]
        double MOLECULAR_TOPOLOGY_SHAPE_ATTRIBUTE(Range cell);

        /// <summary>
        /// Returns the Shape Coefficient for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The shap coefficient.</returns>
        [COEAMethodName("ShapeCoefficient")]
        [Category("Topological"), DisplayName("Shape Coefficient")]
        [HelpText("Molecular Topology", "Returns the shape coefficient.")]
        int MOLECULAR_TOPOLOGY_SHAPE_COEFFICIENT(Range cell);

        /// <summary>
        /// Returns the Sum Of Degrees for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Sum of degrees.</returns>
        [COEAMethodName("SumOfDegrees")]
        [Category("Topological"), DisplayName("Sum Of Degress")]
        [HelpText("Molecular Topology", "Returns the sum of degrees.")]
        int MOLECULAR_TOPOLOGY_SUM_OF_DEGREES(Range cell);

        /// <summary>
        /// Returns the Sum Of Valence Degrees for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Sum of valence degrees.</returns>
        [COEAMethodName("SumOfValenceDegrees")]
        [Category("Topological"), DisplayName("Sum Of Valence Degrees")]
        [HelpText("Molecular Topology", "Returns the sum of valence degrees.")]
        double MOLECULAR_TOPOLOGY_SUM_OF_VALENCE_DEGREES(Range cell);

        /// <summary>
        /// Returns the Total Connectivity for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The total connectivity.</returns>
        [COEAMethodName("TotalConnectivity")]
        [Category("Topological"), DisplayName("Total Connectivity")]
        [HelpText("Molecular Topology", "Returns the total connectivity value.")]
        double MOLECULAR_TOPOLOGY_TOTAL_CONNECTIVITY(Range cell);

        /// <summary>
        /// Returns the Total Valence Connectivity for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The total valence connectivity.</returns>
        [COEAMethodName("TotalValenceConnectivity")]
        [Category("Topological"), DisplayName("Total Valence Connectivity")]
        [HelpText("Molecular Topology", "Returns the total valence connectivity value.")]
        double MOLECULAR_TOPOLOGY_TOTAL_VALENCE_CONNECTIVITY(Range cell);

        /// <summary>
        /// Returns the Wiener Index for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The wiener index.</returns>
        [COEAMethodName("WienerIndex")]
        [Category("Topological"), DisplayName("Wiener Index")]
        [HelpText("Molecular Topology", "Returns the wiener index.")]
        int MOLECULAR_TOPOLOGY_WIENER_INDEX(Range cell);

        /// <summary>
        /// Returns the ChemPropPro Boiling Point for the cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The ChemPropPro Boiling point.</returns>
        [COEAMethodName("BoilingPoint")]
        [Category("ChemPropPro"), DisplayName("Boiling Point")]
        [HelpText("ChemPropPro", "Returns the ChemPropPro boiling point value.")]
        double CHEMPROPPRO_BOILING_POINT(Range cell);

        /// <summary>
        /// Returns the Critical volume for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The critical volume.</returns>
        [COEAMethodName("CriticalVolume")]
        [Category("ChemPropPro"), DisplayName("Critical Volume")]
        [HelpText("ChemPropPro", "Returns the critical volume value.")]
        double CHEMPROPPRO_CRITICAL_VOLUME(Range cell);

        /// <summary>
        /// Returns the Critical Pressure for the specified cell
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Critical Pressure of the specified cell.</returns>
        [COEAMethodName("CriticalPressure")]
        [Category("ChemPropPro"), DisplayName("Critical Pressure")]
        [HelpText("ChemPropPro", "Returns the critical pressure value.")]
        double CHEMPROPPRO_CRITICAL_PRESSURE(Range cell);

        /// <summary>
        /// Returns the critical temperature.
        /// </summary>
        /// <param name="cell">The cell to process.</param>
        /// <returns>The Critical Temperature.</returns>
        [COEAMethodName("CriticalTemperature")]
        [Category("ChemPropPro"), DisplayName("Critical Temperature")]
        [HelpText("ChemPropPro", "Returns the critical temperature value.")]
        double CHEMPROPPRO_CRITICAL_TEMPERATURE(Range cell);

        /// <summary>
        /// Returns the Gibbs free energy for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Gibbs free energy.</returns>
        [COEAMethodName("GibbsFreeEnergy")]
        [Category("ChemPropPro"), DisplayName("Gibbs Free Energy")]
        [HelpText("ChemPropPro", "Returns the gibbs free energy value.")]
        double CHEMPROPPRO_GIBBS_FREE_ENERGY(Range cell);

        /// <summary>
        /// Returns the Heat Of Formation for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The heat of formation.</returns>
        [COEAMethodName("HeatOfFormation")]
        [Category("ChemPropPro"), DisplayName("Heat of Formation")]
        [HelpText("ChemPropPro", "Returns the heat of formation value.")]
        double CHEMPROPPRO_HEAT_OF_FORMATION(Range cell);

        /// <summary>
        /// Returns the Henry law constant for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The henry law constant.</returns>
        [COEAMethodName("HenryLawConstant")]
        [Category("ChemPropPro"), DisplayName("Henry Law Constant")]
        [HelpText("ChemPropPro", "Returns the henry law constant value.")]
        double CHEMPROPPRO_HENRY_LAW_CONSTANT(Range cell);

        /// <summary>
        /// Returns the Ideal Gas Thermal capacity for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The ideal gas thermal capacity.</returns>
        [COEAMethodName("IdealGasThermalCapacity")]
        [Category("ChemPropPro"), DisplayName("Ideal Gas Thermal Capacity")]
        [HelpText("ChemPropPro", "Returns the ideal gas thermal capacity value.")]
        double CHEMPROPPRO_IDEAL_GAS_THERMAL_CAPACITY(Range cell);

        /// <summary>
        /// Returns the LogP for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>LogP value.</returns>
        [COEAMethodName("LogP")]
        [Category("ChemPropPro"), DisplayName("LogP")]
        [HelpText("ChemPropPro", "Returns the LogP value.")]
        double CHEMPROPPRO_LOGP(Range cell);

        /// <summary>
        /// Returns the Melting Point for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Melting point.</returns>
        [COEAMethodName("MeltingPoint")]
        [Category("ChemPropPro"), DisplayName("Melting Point")]
        [HelpText("ChemPropPro", "Returns the melting point value.")]
        double CHEMPROPPRO_MELTING_POINT(Range cell);

        /// <summary>
        /// Returns the Mol refractivity for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Mol refractivity.</returns>
        [COEAMethodName("MolRefractivity")]
        [Category("ChemPropPro"), DisplayName("Mol Refractivity")]
        [HelpText("ChemPropPro", "Returns the mol refractivity value.")]
        double CHEMPROPPRO_MOL_REFRACTIVITY(Range cell);

        /// <summary>
        /// Returns the Vapor Pressure for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Vapor pressure.</returns>
        [COEAMethodName("VaporPressure")]
        [Category("ChemPropPro"), DisplayName("Vapor Pressure")]
        [HelpText("ChemPropPro", "Returns the vapor pressure value.")]
        double CHEMPROPPRO_VAPOR_PRESSURE(Range cell);

        /// <summary>
        /// Returns the Water Solubility for the specified cell.
        /// </summary>
        /// <param name="cell">The structure cell.</param>
        /// <returns>The Water Solubility.</returns>
        [COEAMethodName("WaterSolubility")]
        [Category("ChemPropPro"), DisplayName("Water Solubility")]
        [HelpText("ChemPropPro", "Returns the water solubility value.")]
        double CHEMPROPPRO_WATER_SOLUBILITY(Range cell);
    }
}
