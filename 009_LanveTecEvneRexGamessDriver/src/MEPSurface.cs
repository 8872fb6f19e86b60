/*
 * Requests the electrostatic potential on the plotting grid and turns the printed values into a
 * cube file. AddPropKeywords adds the grid and control entries from Surface, then a $ELPOT group.
 * Reader passes ReadSurface the "ELECTROSTATIC POTENTIAL" heading and skips three lines before the
 * units header, one more than the density reader skips.
 */
using System;

using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
    /// <summary>
    /// Visualization of Molecular Electrostatic Potential.
    /// </summary>
    internal class MEPSurface : Surface, IProperty
    {
        public MEPSurface(Driver driver)
            : base( driver)
        {
        }

        public override String Name
        {
            get
            {
                return "MEPSurface";
            }
        }

        public override bool AddPropKeywords(KeywordGroups kgs)
        {
            base.AddPropKeywords(kgs);

            KeywordGroup surface = kgs.Create(" $ELPOT ", Driver.kENDCrLf);
            surface.Create("IEPOT", "1");
            surface.Create("WHERE", "GRID");
            surface.Create("OUTPUT", "PAPER");

            return true;
        }

        public override bool Reader(ReaderArgs args, CEXML results)
        {
            return ReadSurface(args, "ELECTROSTATIC POTENTIAL", 3, results);
        }
    }
}
