using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    /// <summary>
    /// An interface to allow internal and external events to occur, <em>e.g.</em>, before or after driver.
    /// </summary>
    public interface IAppProxy
    {
        /// <summary>
        /// The name of the application. 
        /// </summary>
        [DispId(1)]
        string Name { get; }

        /// <summary>
        /// Defines events that occur before a driver computes a property (dll).
        /// </summary>
        /// <param name="driver">An instance of a <see cref="LanveTec.EvneRex.COEA.IDriverAgent">IDriverAgent</see> object.</param>
        [DispId(2)]
        void OnStarted(IDriverAgent driver);
        /// <summary>
        /// Defines events that occur after a driver computes a property (dll).
        /// </summary>
        /// <param name="driver">An instance of a <see cref="LanveTec.EvneRex.COEA.IDriverAgent">IDriverAgent</see> object.</param>
        [DispId(3)]
        void OnEnded(IDriverAgent driver);
        /// <summary>
        /// Defines what sent to a driver when asked to compute a property.
        /// </summary>
        /// <param name="driver">An instance of a <see cref="LanveTec.EvneRex.COEA.IDriverAgent">IDriverAgent</see> object.</param>
        /// <returns>
        /// A CEXML file format.
        /// </returns>
        [DispId(4)]
        string OnSendStructure(IDriverAgent driver);
        /// <summary>
        /// Determines whether a chemical structure is undefined.
        /// </summary>
        /// <param name="driver">An instance of a <see cref="LanveTec.EvneRex.COEA.IDriverAgent">IDriverAgent</see> object.</param>
        /// <returns>
        /// True if no chemical structure exists in the client appication, otherwise false.
        /// </returns>
        [DispId(5)]
        bool IsBlankModel(IDriverAgent driver);
        /// <summary>
        /// Defines what message a client application may send to a driver.
        /// </summary>
        /// <param name="driver">
        /// An instance of a <see cref="LanveTec.EvneRex.COEA.IDriverAgent">IDriverAgent</see> object.
        /// </param>
        /// <param name="message">
        /// The client application's request.
        /// </param>
        [DispId(6)]
        void OnReceiveMessage(IDriverAgent driver, string message);
    }
}
