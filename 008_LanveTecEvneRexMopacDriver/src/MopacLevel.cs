using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.MopacDriver
{
    #region Enums
    /// <summary>
    /// Specifies the type of Mopac licensing.
    /// </summary>
    public enum MopacLevel
    {
        /// <summary>
        /// The driver is not able to determine what level.
        /// </summary>
        NA,
        /// <summary>
        /// Pro and Ultra are the licensing levels that can be determined.
        /// </summary>
        Pro,
        Ultra
    }


    #endregion

}
