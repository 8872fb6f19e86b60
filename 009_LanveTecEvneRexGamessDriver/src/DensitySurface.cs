/*
 * Requests electron density on the plotting grid and turns the printed values into a cube file.
 * AddPropKeywords first adds the grid and control entries from Surface, then a $ELDENS group.
 * Reader hands ReadSurface the "ELECTRON DENSITY" heading, with two lines to skip before the units
 * header.
 */
using System;
using System.IO;

using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
    /// <summary>
    /// Visualization of Electron Density.
    /// </summary>
    internal class DensitySurface : Surface, IProperty
    {
        public DensitySurface(Driver driver)
            : base(driver)
        {
        }

        public override String Name
        {
            get
            {
                return "DensitySurface";
            }
        }

        public override bool AddPropKeywords(KeywordGroups kgs)
        {
            base.AddPropKeywords(kgs);
            
            // The group name is padded with spaces, the same way Surface pads the groups it parses
            // from the Keywords parameter.
            KeywordGroup surface = kgs.Create(" $ELDENS ", Driver.kENDCrLf);
            surface.Create("IEDEN", "1");
            surface.Create("WHERE", "GRID");
            surface.Create("OUTPUT", "PAPER");

            return true;
        }

        public override bool Reader(ReaderArgs args, CEXML results)
        {
            return ReadSurface(args, "ELECTRON DENSITY", 2, results);
        }
    }
}
