/*
 * Defines the kinds a parameter value can have, and the COM interface exposing one parameter's
 * name, help, value, default, precision, choices, kind and range.
 */
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    /// <summary>Parameter type.</summary>
    public enum ParameterType {
        /// <summary>Parameter is a string.</summary>
        String,
        /// <summary>Parameter is a number.</summary>
        Number,
        /// <summary>Parameter is a boolean.</summary>
        Boolean,
        /// <summary>
        /// These aliases reuse the three base values (String 0, Number 1, Boolean 2), so kNumber
        /// equals Number and a switch cannot list an alias beside its base.
        /// </summary>
        kNumber = Number, kBoolean = Boolean,
        kString = String, // 004
        Bool = Boolean, // 008
        Double = Number, // 008
    };
    public interface IParameter
    {
        [DispId(1)]
        string Name { get; }
        [DispId(2)]
        string HelpString { get; }
        [DispId(3)]
        object Value { set; get; }
        [DispId(43)]
        object DefaultValue { get; }
        [DispId(5)]
        int Decimal { get; }
        [DispId(6)]
        string[] Choices { get; }
        [DispId(7)]
        ParameterType Type { get; }
        [DispId(8)]
        ParameterRange Range { get; }
    }
}
