/*
 * Defines run outcomes and the COM interface for a list of driver and property pairs that can be
 * filtered, shown and computed together.
 */
using System.Runtime.InteropServices;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.COEA
{
    /// <summary>
    /// WorkThread starts at Unknown, sets Succeed or Failed from the compute, ResultFailed when
    /// fetching results fails, and Timeout or Canceled when the run is killed.
    /// </summary>
    public enum ResultStatus {
        Unknown = -1, Succeed = 0, NotStarted = 1, Failed = 2, ResultFailed = 3, Timeout = 4, Canceled = 5
    };
    public interface IPropertyBroker
    {
        [DispId(1)]
        int StructureCount { get; set; }
        [DispId(2)]
        int Count { get; }
        [DispId(3)]
        void Clear();
        [DispId(4)]
        bool SelectedItem(int ith, out IDriverAgent driverAgent, out IProperty proptery);
        [DispId(5)]
        void Compute(bool showStatusBar, long timeout);
        [DispId(6)]
        bool Show(IDriverAgent driverAgent, bool show);
        [DispId(7)]
        bool Filter(PropertyClass which, bool show);
        [DispId(8)]
        bool ShowDialog();
        [DispId(9)]
        void AddAllProperties(IDriverAgent driverAgent);
        [DispId(10)]
        bool Add(IDriverAgent driverAgent, IProperty proptery);
        [DispId(11)]
        bool IsRunning();
    }
}
