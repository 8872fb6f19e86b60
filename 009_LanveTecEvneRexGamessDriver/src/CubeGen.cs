/*
 * Builds a cube-grid file for one orbital from a checkpoint file. It reads five string parameters,
 * turns the Bounds box into a base corner and an extent, and passes them to a GAMESS-basis
 * CubeGenerator. ComputeValue does all the work; the constructor only registers the parameter
 * names that ComputeValue later looks up.
 */
using System;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using System.IO;


namespace LanveTec.EvneRex.GamessDriver
{
    class CubeGen : TProperty, IProperty
    {
        public CubeGen(Driver driver)
            : base(driver)
        {
            // Parameters are registered with no value, and ComputeValue reads each one by name, so
            // these names must match the lookups there.
            parameters.Add(new Parameter("checkpoint", null, null));
            parameters.Add(new Parameter("output", null, null));
            parameters.Add(new Parameter("kind", null, null));
            parameters.Add(new Parameter("flag", null, null));
            parameters.Add(new Parameter("Bounds", null, null));
        }
        #region IProperty Members
        public string HelpString
        {
            get
            {
                return null;
            }
        }
        public override string Name
        {
            get
            {
                return "CUBEGEN-GAMESS";
            }
        }

        public override PropertyClass Class
        {
            get { return PropertyClass.mcCUBEPCGenerator; }
        }

        /// <summary>
        /// Returns boolean false when Bounds is malformed or the box is empty, the string "Failed"
        /// when generation fails or leaves no file, and "SUCCEED:" followed by the output path
        /// otherwise.
        /// </summary>
        public override object ComputeValue(IAppAgent appAgent)
        {
            String checkpointfile = this.parameters.Which("checkpoint").Value as string;
            String output = this.parameters.Which("output").Value as string;
            string kind = this.parameters.Which("kind").Value as string;
            string flag = this.parameters.Which("flag").Value as string;

            if (output == null)
            {
                // With no output given, a random file name in the temp folder is used, and that
                // path is the one the success string reports.
                output = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            }
            // Any existing file at the path is removed first, so the existence check after
            // generation only passes for a file written by this run.
            TDriver.DeleteFile(output);
            String boundstr = this.parameters.Which("Bounds").Value.ToString();
            // Bounds has the form "x1,y1,z1~x2,y2,z2"; anything other than two corners of three
            // numbers each returns false.
            String[] bounds = TextParser.Split(boundstr, '~');
            if (bounds.Length != 2)
            {
                return false;
            }
            String[] startint = TextParser.Split(bounds[0], ',');
            String[] endint = TextParser.Split(bounds[1], ',');
            if (startint.Length != 3 || endint.Length != 3)
            {
                return false;
            }
            double x1 = TextParser.ToDouble(startint[0]);
            double y1 = TextParser.ToDouble(startint[1]);
            double z1 = TextParser.ToDouble(startint[2]);
            double x2 = TextParser.ToDouble(endint[0]);
            double y2 = TextParser.ToDouble(endint[1]);
            double z2 = TextParser.ToDouble(endint[2]);

            double[] mdelta = new double[3];
            mdelta[0] = x2 - x1;
            mdelta[1] = y2 - y1;
            mdelta[2] = z2 - z1;
            // Every extent must be positive: "0,0,0~2,3,4" gives 2,3,4 with a minimum of 2 and
            // goes on, while "1,0,0~1,5,5" gives an x extent of 0 and returns false.
            double mmin = Math.Min(Math.Min(mdelta[0], mdelta[1]), mdelta[2]);
            if (mmin <= 0)
            {
                return false;
            }
            // Both the extent and the first corner are multiplied by 1.889725989 before they reach
            // the generator.
            XYZ delta = new XYZ(((x2 - x1) * 1.889725989), ((y2 - y1) * 1.889725989), ((z2 - z1) * 1.889725989));
            XYZ baseXYZ = new XYZ(x1 * 1.889725989, y1 * 1.889725989, z1 * 1.889725989);
            // The resolution is taken from the first space-separated word of flag, and the orbital
            // number from the text after the last '=' in kind; a non-integer in either throws.
            int resolution = Convert.ToInt32(TextParser.GetNthWord(flag, 0, ' '));
            int orbital = Convert.ToInt32(TextParser.GetLastWord(kind, '='));

            CubeGenerator cg = new CubeGenerator(CubeGenerator.BasisType.GAMESS, baseXYZ, delta);

            bool boolres = cg.Generate(orbital, checkpointfile, output, resolution);
            if (!boolres)
            {
                return "Failed";
            }
            if (!System.IO.File.Exists(output))
            {
                return "Failed";
            }
            return "SUCCEED:" + output;
        }
        #endregion

        #region IProperty Members


        /// <summary>
        /// The interface's parameter list is the same collection the constructor fills.
        /// </summary>
        IParameters IProperty.Parameters
        {
            get
            {
                return base.Parameters;
            }
        }

        #endregion
    }
} 
