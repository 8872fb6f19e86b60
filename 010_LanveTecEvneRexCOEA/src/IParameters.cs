/*
 * COM collection of IParameter items, reachable by position through Nth or by name through Which.
 */
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    public interface IParameters
    {
        [DispId(1)]
        int Count { get; }
        [DispId(2)]
        bool Add(IParameter para);
        [DispId(3)]
        IParameter Nth(int i);
        [DispId(4)]
        IParameter Which(string name);
    }
}
