using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    /// <summary>
    /// Microsoft Windows .NET Component Object Model (COM) interface.
    /// </summary>
    public interface IAdapter
    {
        #region "Properties"
        /// <summary>
        /// Gets a reference to the object representing the client application.
        /// </summary>
        /// <returns>
        /// Reference to an <see cref="LanveTec.EvneRex.COEA.IAppAgent">IAppAgent</see> instance.
        /// </returns>
        [DispId(1)]
        IAppAgent AppAgent { get; }
        /// <summary>
        /// Gets the number of enabled drivers.
        /// </summary>
        /// <returns>
        /// Number of enabled drivers available. 0 if no driver is enabled.
        /// </returns>
        [DispId(2)]
        int DriverCount { get; }
        #endregion

        #region "Methods"
        /// <summary>
        /// Connects to an instance of a class that implements the
        /// <see cref="LanveTec.EvneRex.COEA.IAppProxy">IAppProxy</see> interface.
        /// This allows events to occur between the AppProxy and the Adapter.
        /// </summary>
        /// <param name="appProxy">
        /// An instance of a class that implements the <see cref="LanveTec.EvneRex.COEA.IAppProxy">IAppProxy</see> interface</param>
        /// <remarks>
        /// You need only call this method if you wish to define a specialize connection instead of the 
        /// default one supplied by the Adapter.
        /// </remarks>
        [DispId(3)]
        void SetAppProxy(IAppProxy appProxy);

        /// <summary>
        /// Loads all of the drivers in a specified directory.
        /// </summary>
        /// <param name="directory">Directory containing driver(s) to load.</param>
        /// <remarks>
        /// The value of the <see cref="LanveTec.EvneRex.COEA.IAdapter.DriverCount">DriverCount</see>
        /// property can be checked to get the number of valid drivers loaded.
        /// </remarks>
        /// <exception cref="System.IO.DirectoryNotFoundException">
        /// The specified directory does not exist.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// directory is an empty string.
        /// </exception>
        /// <exception cref="System.IO.IOException">
        /// An I/O error occurs, such as a disk error or, when running on Windows 98 or Windows Millennium Edition,
        /// if the total length of 'directory' exceeds 260 characters.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// Access to directory or its contents is denied.
        /// </exception>
        [DispId(4)]
        void LoadDrivers(string directory);

        /// <summary>
        /// Loads a driver from a specified file location (<em>i.e.</em>, a *.dll, *.exe., etc.).
        /// </summary>
        /// <param name="fullFilename">
        ///     The fully qualified name of the file, or the relative file name of the driver to add. 
        ///     The file name must be locateable.
        /// </param>
        /// <returns>
        /// True if the driver was loaded successfully; otherwise false.
        /// </returns>
        /// <remarks>
        /// Use this method if the driver file is found outside of the "Driver" folder. 
        /// For example, if the driver is exposed as a .NET .dll file and exists in the same 
        /// location as the client application, use this method instead of using the 
        /// <see cref="LanveTec.EvneRex.COEA.IAdapter.LoadAssembly">LoadAssembly</see> method. 
        /// </remarks>
        [DispId(5)]
        bool LoadDriver(string fullFilename);

        /// <summary>
        /// Loads an assembly if the string contains the full assembly reference.
        /// </summary>
        /// <param name="driverAssemblyString">
        ///     The string must have the full assembly reference: assemblyName, Version=versionNumber, Culture=neutral, PublicKeyToken=null
        /// </param>
        /// <returns>
        /// True if the assembly was loaded successfully; otherwise false.
        /// </returns>
        [DispId(6)]
        bool LoadAssembly(string driverAssemblyString);

        /// <summary>
        /// Gets an instance of a driver based on its index value.
        /// </summary>
        /// <param name="i">The index value of the driver.</param>
        /// <returns>
        /// Reference to a <see cref="LanveTec.EvneRex.COEA.IDriverAgent">IDriverAgent</see> instace.
        /// </returns>
        [DispId(7)]
        IDriverAgent NthDriver(int i);

        /// <summary>
        /// Gets an instance of a driver based on its name.
        /// </summary>
        /// <param name="name">Name of the driver.</param>
        /// <returns>
        /// Reference to a <see cref="LanveTec.EvneRex.COEA.IDriverAgent">IDriverAgent</see> instace.
        /// </returns>
        [DispId(8)]
        IDriverAgent WhichDriver(string name);
        
        /// <summary>
        /// Computes properties for a given structure using all the drivers available.
        /// </summary>
        /// <param name="structureCount">Count value until which the chemical structures, as seen
        /// in the client application, will be processed.</param>
        /// <param name="showStatusBar">True to show a progress bar; false to allow driver's to show their progress.</param>
        /// <param name="timeout">Timeout value in milliseconds.</param>
        [DispId(9)]
        void ComputeProperties(int structureCount, bool showStatusBar, long timeout);
        #endregion
    }
}
