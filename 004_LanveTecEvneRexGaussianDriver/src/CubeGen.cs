/*
 * Runs an external cube-generation program on a checkpoint file and reports where its output went.
 * The constructor registers four named parameters. ComputeValue reads them back by name, builds a
 * command line and runs it as a hidden child process. Success is judged only by whether the output
 * file exists once the process exits.
 */
using System.IO;
using System.Diagnostics;
using System.Threading;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using TProperty = LanveTec.EvneRex.DriverShared.TProperty;

namespace LanveTec.EvneRex.GaussianDriver
{
	class CubeGen : TProperty, IProperty
	{
		public CubeGen(Driver driver): base(driver)
		{
			parameters.Add(new Parameter("checkpoint", null, null));
			parameters.Add(new Parameter("output", null, null));
			parameters.Add(new Parameter("kind", null, null));
			parameters.Add(new Parameter("flag", null, null));
		}

		public string HelpString
		{
			get { return null;}
		}

		public override string Name
		{
			get { return "CUBEGEN"; }
		}

        public override PropertyClass Class
		{
			get { return PropertyClass.Collection; }
		}

		public override object ComputeValue(IAppAgent appAgent)
		{
			string cubegen = (driver as Driver).CubeGen();
			if (!File.Exists(cubegen))
			{
				return "Cannot find cubegen.exe";
			}

			string fChk = parameters.Which("checkpoint").Value as string;
			string output = parameters.Which("output").Value as string;
			string kind = parameters.Which("kind").Value as string;
			string flag = parameters.Which("flag").Value as string;

			if (output == null)
				output = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // Removes any earlier file first, so a leftover from a previous run cannot pass the
            // final existence check as new output.
            TDriver.DeleteFile(output);
			// Null parts become empty text; kind density, checkpoint a.fchk, output o.cube and
			// flag h give: density "a.fchk" "o.cube" h.
			string args = kind + " \"" + fChk +  "\" \"" + output + "\" " + flag;

			ProcessStartInfo pi = new ProcessStartInfo(cubegen, args);
			pi.WindowStyle = ProcessWindowStyle.Hidden;
			Process p = Process.Start(pi);
			// Blocks the caller, polling every 500 ms, until the program exits; the exit code is
			// not read.
			while (!p.HasExited)
			{
				Thread.Sleep(500);
			}

			if (!File.Exists(output))
			{
				return "Failed";
			}

			return "SUCCEED:" + output;
		}

		IParameters IProperty.Parameters
		{
			get { return base.Parameters; }
		}
	}
}
