/*
 * Sets up a finite-field polarizability run and copies the printed polarizability block into the
 * results as text. AddPropKeywords switches RUNTYP to FFIELD in the control group. Reader takes
 * the file behind the output reader and tries two output layouts in turn. The first is a single
 * axial-components block; the second is a pair of energy-based and dipole-based result blocks.
 * Whichever layout is found is stored under TagName.
 */
using System;

using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using System.IO;

namespace LanveTec.EvneRex.GamessDriver
{
    internal class Polarizibility : GamessProperty, IProperty
    {
        public Polarizibility(Driver driver)
            : base(driver)
        {
        }

        public override string Name
        {
            get 
            {
                return Driver.kPolarizibility;
            }
        }
        
        public override PropertyClass Class { get { return PropertyClass.Polarizibility;}}

        public string  HelpString
        {
            get 
            {
                return "Compute polarizibility.";
            }
        }


        public override bool CanDoSemiEmpirical()
        {
            return false;
        }

        public override bool AddPropKeywords(KeywordGroups kgs)
        {
            base.AddPropKeywords (kgs);
            
            KeywordGroup proj = kgs.Create(Driver.kCONTRL1, Driver.kENDCrLf);
            proj.Overwrite("RUNTYP", "FFIELD");

            return true;
        }



        public override bool Reader(ReaderArgs args, CEXML results)
        {
            // The readers below search and rewind the file itself, so output that is not backed by
            // a FileStream gives no result.
            FileStream fs = args.OutStream.BaseStream as FileStream;
            if (fs == null)
                return false;

            string res = null;
            // The older layout is tried first, and the newer one only when the older yields
            // nothing.
            res = ReadPreGamess16Polarizabilty(fs);
            if (res == null)
                res = ReadGamess16Polarizabilty(fs);

            if (res != null)
            {
                results.AddMolProperty(TagName, res, null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the line holding the axial-components heading. Three lines are then skipped, and
        /// the next line is checked: when it names both ENERGY-BASED and DIPOLE-BASED past its
        /// start, it and every following line up to the first blank one are appended with newlines.
        /// Null means the heading is absent; a failed column check leaves just the heading line.
        /// </summary>
        private string ReadPreGamess16Polarizabilty(FileStream fs)
        {
            RLineReader lr = new RLineReader(fs);
            string value = null;
            string line = null;
            if ( lr.SearchLine("AXIAL COMPONENTS WITH BASE FIELD", ref line) )
            {
                LineReader textLr = lr.GetLineReader();
                textLr.ReadLine();
                textLr.ReadLine();
                textLr.ReadLine();
                value = line.TrimEnd();
                line = textLr.ReadLine();
                if ( line.IndexOf("ENERGY-BASED") > 0 && line.IndexOf("DIPOLE-BASED") > 0 )
                {
                    while (line != null && line.TrimEnd().Length > 0)
                    {
                        value += "\n" + line.TrimEnd();
                        line = textLr.ReadLine();
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Rewinds the file before searching, so the energy and dipole blocks are each found from
        /// the start whatever an earlier call consumed. On a match it returns a titled block: the
        /// ALPHA # line, then the three lines after the one that follows it. It returns null if
        /// either heading is missing.
        /// </summary>
        private string ReadGamess16Polarizabilty(FileStream fs, string polarizabilityBased)
        {
            fs.Seek(0, SeekOrigin.Begin);
            RLineReader lr = new RLineReader(fs);
            string value = null;
            string line = null;
            if (lr.SearchLine(polarizabilityBased + " RESULTS", ref line))
            {
                LineReader textLr = lr.GetLineReader();
                if (textLr.SearchLine("ALPHA #", ref line))
                {
                    value = polarizabilityBased + " POLARIZABILITY: " + Environment.NewLine;
                    value += line.TrimEnd() + Environment.NewLine;
                    textLr.ReadLine();
                    value += textLr.ReadLine().TrimEnd() + Environment.NewLine;
                    value += textLr.ReadLine().TrimEnd() + Environment.NewLine;
                    value += textLr.ReadLine().TrimEnd() + Environment.NewLine;
                }
            }
            return value;
        }

        /// <summary>
        /// Both blocks must be present; if only one is found, this layout is treated as absent.
        /// </summary>
        private string ReadGamess16Polarizabilty(FileStream fs)
        {
            string energyValue = ReadGamess16Polarizabilty(fs, "ENERGY BASED");
            string dipoleValue = ReadGamess16Polarizabilty(fs, "DIPOLE BASED");
            if (energyValue != null && dipoleValue != null)
                return energyValue + dipoleValue;
            return null;
        }

    

    }
}
