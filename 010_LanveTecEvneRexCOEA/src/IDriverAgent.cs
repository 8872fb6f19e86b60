/*
 * Declares the COM-facing driver interface; late-bound callers reach each member through its fixed
 * DispId from 1 to 11, so renumbering breaks them.
 */
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    public interface IDriverAgent
    {
        [DispId(1)]
        string Name { get; }
        [DispId(2)]
        string Commands();
        [DispId(3)]
        bool UpdateCommand(string cmd, out bool enable, out bool check);
        [DispId(4)]
        bool DoCommand(string cmd);
        [DispId(5)]
        object ComputeProperty(string propertyname, int timeout, bool showStatusBar);
        [DispId(6)]
        void About();
        [DispId(7)]
        bool Stop();
        [DispId(8)]
        IProperties Properties();
        [DispId(9)]
        string HelpString();
        [DispId(10)]
        bool CanCompute { get; }
        /// <summary>
        /// Unlike ComputeProperty, this reports the outcome as a ResultStatus and hands the value
        /// back through the out parameter.
        /// </summary>
        [DispId(11)]
        ResultStatus CompProperty(string propertyname, int timeout, bool showStatusBar, out object retsult);
    }
}
