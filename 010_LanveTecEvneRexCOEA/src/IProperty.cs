using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    /// <summary>Properties class.</summary>
    public enum PropertyClass
    {  
        /// <summary>Electronic properties.</summary>
        Electronic = 0, 
        /// <summary>Steric properties.</summary>
        Steric = 1, 
        /// <summary>Thermodynamic properties.</summary>
        Themodynamic = 2, 
        /// <summary>Minimization properties.</summary>
        Minimization = 3, 
        /// <summary>Atomic properties.</summary>
        Atomic = 4, 
        /// <summary>Spectrum properties.</summary>
        Spectrum = 5, 
        /// <summary>Surface properties.</summary>
        Surface = 6, 
        /// <summary>Report properties.</summary>
        Report = 7,
        /// <summary>Others properties.</summary>
        Reserved = 8,
        /// <summary>Numeric kinds, whose values TProperty returns as numbers.</summary>
        kInteger = 9, kReal = 10, kVector = 11,
        Energy = kReal, // 004
        Charges = Atomic, // 004, 008
        Generic = Spectrum, // 004
        Packed = Spectrum, // 004
        Geometry = Minimization, // 004
        wavefunction = Surface, // 004
        Molecular = kReal, // 004
        NMR = Spectrum, // 004
        Polar = Electronic, // 004
        /// <summary>Thermodynamic scalars (energies, heat capacities, entropy): numeric.</summary>
        Thermodynamic = 12, // 004, 009
        Collection = Reserved, // 004
        kInputKeyword = Reserved, // 004
        kOutputKeyword = Reserved, // 004
        Scalar = kReal, // 008
        XYGraph = Atomic, // 008
        ColorArrays = Surface, // 008
        Polarizability = Electronic, // 008
        eGeometry = Minimization, // 008
        eProperties = Surface, // 008
        ePhysical = Electronic, // 008
        eThermodynamic = Themodynamic, // 008
        eSpectral = Spectrum, // 008
        kMinimize = Minimization, // 009
        kAtomic = Atomic, // 009
        kDipole = kReal, // 009 (also the class of its energies)
        Spectra = Spectrum, // 009
        Vibrational = Spectrum, // 009
        Thermo = Thermodynamic, // 009
        Numeric = kReal, // 009
        Polarizibility = Report, // 009 (a text report)
        mcCUBEPCGenerator = Reserved, // 009 (reached by name only)
    }; 
    /// <summary>Property number type.</summary>
    public enum PropertyNumeric
    {  
        /// <summary>Not a number.</summary>
        PNNone = 0, 
        /// <summary>An integer number.</summary>
        PNInteger = 1, 
        /// <summary>A floating number.</summary>
        PNFloat = 2, 
        /// <summary>A vector.</summary>
        PNVector = 3, 
        kObjectProperty = PNNone
    }; 

    /// <summary>
    /// A single computable value that a driver exposes; ComputeValue reads the structure through
    /// the agent.
    /// </summary>
    public interface IProperty
    {
        [DispId(1)]
        string Name { get; }
        [DispId(2)]
        string HelpString { get; }
        /// <summary>
        /// Used by IPropertyBroker.Filter to show or hide groups of properties.
        /// </summary>
        [DispId(3)]
        PropertyClass Class { get; }
        [DispId(4)]
        string Unit { get; }
        [DispId(5)]
        IParameters Parameters { get; }
        /// <summary>
        /// The return type is object because the result may be an integer, a float, a vector or a
        /// non-numeric value.
        /// </summary>
        [DispId(6)]
        object ComputeValue(IAppAgent appAgent);
        /// <summary>
        /// Tells the caller how to interpret the object returned by ComputeValue.
        /// </summary>
        [DispId(7)]
        PropertyNumeric Numeric { get; }
    }
}
