/*
 * COM collection of IProperty items, reachable by position through Nth or by name through Which.
 */
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
    public interface IProperties
    {
        [DispId(1)]
        int Count { get; }
        [DispId(2)]
        bool Add(IProperty prop);
        [DispId(3)]
        IProperty Nth(int i);
        [DispId(4)]
        IProperty Which(string name);
    }
}
