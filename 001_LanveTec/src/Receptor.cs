using System;

namespace LanveTec
{
    public class Receptor
    {
        public String name;
        public String inputFileName; // input pdb file name, can contain full path
        public String outputFileName; // output pdbqt file name, no path
        public String gpfFileName;
        public String dpfFileName;

        /// <summary>
        /// All names start empty rather than null, so they can be concatenated or compared
        /// directly.
        /// </summary>
        public Receptor()
        {
            name = "";
            inputFileName = "";
            outputFileName = "";
            gpfFileName = "";
            dpfFileName = "";
        }
    }
}
