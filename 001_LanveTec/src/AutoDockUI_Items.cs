/*
 * Holds data for preparing docking input. Ligand keeps per-ligand file names and a checked flag,
 * with empty-string defaults. AutoGridParamers keeps AutoGrid parameter values in a dictionary
 * pre-filled with eleven empty keys, along with is-set flags that Ready tests. It writes the
 * dictionary out as a grid parameter file of "key value" lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Management;
using System.Web.Script.Serialization;

namespace LanveTec
{
    public class Ligand
    {
        public Ligand()//constructor
        {
            name = "";
            // Stays -1 until a torsion count is assigned.
            numTorsion = -1;
            inputFileName = "";
            outputFileName = "";
            dpfFileName = "";
            isChecked = true;
        }
        public string name;
        public int numTorsion;
        public string inputFileName;
        public string outputFileName;
        public string dpfFileName;
        public bool isChecked;
    }
    public class AutoGridParamers
    {
        public bool bNumOfGridPointIsSet;
        public bool bGridFieldIsSet;
        public bool bGridSpacingIsSet;
        public bool bReceptorTypeIsSet;
        public bool bLigandTypeIsSet;
        public bool bReceptorFileIsSet;
        public bool bGridCenterIsSet;
        public bool bGridDimsionIsSet;

        public Dictionary<string, string> parameters;
        public List<string> maps;

        public AutoGridParamers()
        {
            this.parameters = new Dictionary<string, string>();
            parameters.Add("npts", "");
            parameters.Add("gridfld", "");
            parameters.Add("spacing", "");
            parameters.Add("receptor_types", "");
            parameters.Add("ligand_types", "");
            parameters.Add("receptor", "");
            parameters.Add("gridcenter", "");
            parameters.Add("smooth", "");
            parameters.Add("elecmap", "");
            parameters.Add("dsolvmap", "");
            parameters.Add("dielectric", "");

            this.maps = new List<string>();
        }
        public bool Set(string parameterName, string value)
        {

            // Only the eleven keys added in the constructor are accepted.
            if (!(parameters.Keys.Contains(parameterName))) return false;
            return true;
        }

        private string generateGPF()
        {
            string gpf = "";
            foreach (KeyValuePair<string, string> t in parameters)
            {
                // An empty value still writes the key and a trailing space, e.g. "npts \n".
                gpf += string.Format("{0} {1}\n", t.Key, t.Value);
            }
            return gpf;
        }

        public void WriteGPF(string filename)
        {
            // An existing file is left as it is and nothing is written.
            if (File.Exists(filename)) return;
            else
            {
                string grid = this.generateGPF();
                TextWriter file = new StreamWriter(filename);
                file.Write(grid);
                file.Close();
            }
        }

        public bool Ready()
        {
            // True only when all seven of these flags are set.
            return (this.bNumOfGridPointIsSet 
                && bGridFieldIsSet 
                && bGridSpacingIsSet 
                && bReceptorTypeIsSet
                && bLigandTypeIsSet 
                && bReceptorFileIsSet 
                && bGridCenterIsSet);
        }
        public void SetMapTypes(List<string> types)
        {
            // Leaves maps empty.
            this.maps.Clear();
        }
    }
}
