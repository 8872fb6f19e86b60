using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace LanveTec
{
    /// <summary>
    /// Reads the two small text formats of the docking steps:
    /// the ligand_dict.py that prepare_ligand4.py writes with -d, one entry per ligand, e.g.
    ///     d['lig'] = {'atom_types': ['C', 'HD', 'OA'],
    ///         'rbonds':3,
    ///         'zero_charge' : [],
    ///         }
    /// and the "key v1 v2 ..." lines of template.gpf and template.dpf.
    /// After LDParse, error is null when the file was read without fault.
    /// </summary>
    public class LigandDict
    {
        private readonly string path;

        public string error;
        /// <summary> Every atom type of every ligand, with the number of ligands that have it. </summary>
        public Dictionary<string, int> atomTypes = new Dictionary<string, int>();
        /// <summary> Rotatable bonds per ligand, keyed by the quoted name as in the file: 'lig'. </summary>
        public Dictionary<string, int> torsions = new Dictionary<string, int>();
        /// <summary> Numeric values of each "key v1 v2 ..." line. </summary>
        public Dictionary<string, float[]> gpfParameters = new Dictionary<string, float[]>();
        /// <summary> First value of each numeric "key value" line. </summary>
        public Dictionary<string, decimal> dpfParameters = new Dictionary<string, decimal>();

        public LigandDict(string path)
        {
            this.path = path;
        }

        public void LDParse()
        {
            try
            {
                string text = File.ReadAllText(path);
                if (Path.GetExtension(path) == ".py")
                    ParseLigandEntries(text);
                else
                    ParseParameterLines(text);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }

        private void ParseLigandEntries(string text)
        {
            MatchCollection entries = Regex.Matches(text, @"\[\s*['""]([^'""]+)['""]\s*\]\s*=\s*\{(.*?)\}", RegexOptions.Singleline);
            foreach (Match entry in entries)
            {
                string body = entry.Groups[2].Value;
                Match types = Regex.Match(body, @"['""]atom_types['""]\s*:\s*\[([^\]]*)\]");
                Match rbonds = Regex.Match(body, @"['""]rbonds['""]\s*:\s*(\d+)");
                if (!types.Success || !rbonds.Success)
                {
                    error = "Entry " + entry.Groups[1].Value + " lacks atom_types or rbonds.";
                    continue;
                }
                torsions["'" + entry.Groups[1].Value + "'"] = int.Parse(rbonds.Groups[1].Value);
                foreach (string item in types.Groups[1].Value.Split(','))
                {
                    string type = item.Trim().Trim('\'', '"');
                    if (type == "")
                        continue;
                    int count;
                    atomTypes.TryGetValue(type, out count);
                    atomTypes[type] = count + 1;
                }
            }
            if (entries.Count == 0)
                error = "No ligand entry found.";
        }

        private void ParseParameterLines(string text)
        {
            foreach (string raw in text.Split('\n'))
            {
                // Everything after '#' is a comment.
                string line = raw.Split('#')[0].Trim();
                if (line == "")
                    continue;
                string[] tokens = Regex.Split(line, @"\s+");
                if (tokens.Length < 2)
                    continue;
                float[] values = new float[tokens.Length - 1];
                int numbers = 0;
                for (int i = 1; i < tokens.Length; i++)
                {
                    if (float.TryParse(tokens[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i - 1]))
                        numbers++;
                }
                // Lines of words (receptor, map, ligand_types ...) carry no setting read here; a
                // line mixing numbers and words is malformed.
                if (numbers == 0)
                    continue;
                if (numbers != values.Length)
                {
                    error = "Malformed line: " + line;
                    continue;
                }
                gpfParameters[tokens[0]] = values;
                dpfParameters[tokens[0]] = decimal.Parse(tokens[1], NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
    }
}
