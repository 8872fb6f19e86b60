/*
 * Declares the driver-side contract of naming, help, commands, properties and a compute cycle of
 * prepare, compute, results and stop; ComVisible(false) keeps it out of COM export.
 */
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    [ComVisible(false)]
    public interface IDriver
    {
        string Name { get; }

        string HelpString { get; }

        /// <summary>
        /// Displays the state-of-the-art help information about the driver and its license.
        /// </summary>
        void About();
        void About(IAppAgent agent);
        IProperties Properties();
        string Commands();
        void UpdateCommand(IAppAgent appAgent, string cmd, out bool enable, out bool check);
        bool OnComputePrepare(string cmd, IAppAgent appAgent, Messager messager);
        bool OnCompute();
        /// <summary>
        /// Success is the returned bool, and the computed CEXML comes back only through the out
        /// parameter.
        /// </summary>
        bool OnComputeResults(out CEXML results);
        bool OnComputeStop();
        bool CanCompute { get; }
    }
}
