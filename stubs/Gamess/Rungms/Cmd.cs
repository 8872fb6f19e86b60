// STAND-IN for "cmd.exe /c rungms.bat JOB VERNO NCPUS [0] OUTPUT", the way the GAMESS driver starts
// GAMESS on Windows (Mono cannot run batch files). Like rungms.bat it runs gamess.VERNO.exe from
// the current folder (the GAMESS folder) on JOB, writing OUTPUT, and returns its exit code. It knows
// no other batch file and no other cmd.exe switch.
using System;
using System.Diagnostics;
using System.IO;

namespace Stubs.Gamess
{
	static class Cmd
	{
		static int Main(string[] args)
		{
			if (args.Length < 5 || args[0].ToLower() != "/c" || args[1].ToLower() != "rungms.bat")
			{
				Console.Error.WriteLine("cmd stand-in: only \"/c rungms.bat JOB VERNO NCPUS [0] OUTPUT\" is known");
				return 1;
			}
			string exe = Path.Combine(Directory.GetCurrentDirectory(), "gamess." + args[3] + ".exe");
			if (!File.Exists(exe))
			{
				Console.Error.WriteLine("rungms: " + exe + " not found");
				return 1;
			}
			ProcessStartInfo info = new ProcessStartInfo(exe, "\"" + args[2] + "\" \"" + args[args.Length - 1] + "\"");
			info.UseShellExecute = false;
			using (Process p = Process.Start(info))
			{
				p.WaitForExit();
				return p.ExitCode;
			}
		}
	}
}
