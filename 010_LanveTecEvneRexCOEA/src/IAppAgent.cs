using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    /// <summary>
    /// Gives drivers and properties access to the client application and its selected structure.
    /// </summary>
    public interface IAppAgent
    {
        /// <summary>
        /// Gets a string representing the name of a client application.
        /// </summary>
        /// <returns>
        /// String containing the name of a client application.
        /// </returns>
        [DispId(1)]
        string AppName();
        /// <summary>
        /// Gets the selected chemical structure.
        /// </summary>
        [DispId(2)]
        CEXML GetStructure();
        /// <summary>
        /// Determines whether a chemical structure has not been defined.
        /// </summary>
        /// <returns>
        /// True if a chemical structure has not been defined; otherwise, false.
        /// <br></br> If no blank model is returned from a CEXML object, generate may be defined
        /// per a client application.
        /// </returns>
        [DispId(3)]
        bool IsBlankModel();
    }
}
