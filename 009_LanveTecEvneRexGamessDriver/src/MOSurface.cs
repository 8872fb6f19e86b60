/*
 * Registers a surface property that adds only the grid and control keywords inherited from
 * Surface. Its output is read through ReadSurface with an empty heading and two lines to skip.
 */
using System;


using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;


namespace LanveTec.EvneRex.GamessDriver
{
    /// <summary>
    /// Visualization of Molecular Orbital.
    /// </summary>
    internal class MOSurface : Surface, IProperty
    {
        public MOSurface(Driver driver)
            : base(driver)
        {
        }

        public override String Name
        {
            get
            {
                return "MOSurface";
            }
        }

        public override bool Reader(ReaderArgs args, CEXML results)
        {
            return ReadSurface(args, "", 2, results);
        }
    }
}
