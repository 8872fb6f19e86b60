/*
 * Stores a sheet's settings as a fixed 21-character digit string. Parse reads each field back by
 * its position, and ToString writes the fields in the same layout, so a string written by one can
 * be read by the other. A new instance starts with the global version and the NonCS sheet type.
 */
using System;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    class CdxlSheetProperty
    {
        public Version Version { get; set; }
        public EvneRexSheetType SheetType { get; set; }
        public int ReactantIndex { get; set; }
        public int ExperimentIndex { get; set; }
        public bool AutoConvert { get; set; }
        public int Extra1 { get; set; }
        public int Extra2 { get; set; }

        public CdxlSheetProperty()
        {
            this.Version = Globals.CdxlVersion;
            this.SheetType = EvneRexSheetType.NonCS;
        }

        public void Parse(string propertyValue)
        {
            if (propertyValue.Length != 21)
            {
                throw new ArgumentException("propertyValue must be 21 characters", "propertyValue");
            }
            // The third digit pair fills the Revision slot and Build stays 0. ToString reads
            // Revision back into the same position.
            Version = new Version(Convert.ToInt32(propertyValue.Substring(0, 2)), Convert.ToInt32(propertyValue.Substring(2, 2)), 0, Convert.ToInt32(propertyValue.Substring(4, 2)));
            SheetType = (EvneRexSheetType)Convert.ToInt32(propertyValue.Substring(6, 2));
            ReactantIndex = Convert.ToInt32(propertyValue.Substring(8, 3));
            ExperimentIndex = Convert.ToInt32(propertyValue.Substring(11, 3));
            // Any character other than '0' at position 14 means true. ToString writes only 1 or 0
            // there.
            AutoConvert = (propertyValue[14] != '0');
            Extra1 = Convert.ToInt32(propertyValue.Substring(15, 3));
            Extra2 = Convert.ToInt32(propertyValue.Substring(18, 3));
        }

        public override string ToString()
        {
            // The round trip holds only while each value fits its width, for example 0 to 999 for
            // ReactantIndex. A wider value makes the string longer than 21 characters, and Parse
            // then throws.
            return string.Format("{0:D2}{1:D2}{2:D2}{3:D2}{4:D3}{5:D3}{6:D1}{7:D3}{8:D3}", Version.Major, Version.Minor, Version.Revision, (int)SheetType,
                ReactantIndex, ExperimentIndex, AutoConvert ? 1 : 0, Extra1, Extra2);
        }
    }
}
