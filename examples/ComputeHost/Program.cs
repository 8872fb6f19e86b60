/*
 * Hands a driver-loading adapter a structure read from a file, loads the drivers of a folder and
 * runs one action chosen by the third argument, printing results to the console. Program is also
 * the adapter's callback object: it supplies the file's text on request, prints the drivers'
 * messages and reports drivers starting and ending. For a command, Main waits in a message loop
 * that the end callback stops.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;

namespace ComputeHost
{
	/// <summary>
	/// The client's part: hands the Adapter a structure read from a CEXML file, loads the drivers
	/// of a folder and runs what the command line names, printing all that the drivers send back.
	/// </summary>
	class Program : IAppProxy
	{
		const string Usage = "ComputeHost <structure.cexml> <driver folder> list\n" +
			"  | command <driver> <command>\n" +
			"  | property <driver> <property> [timeout ms]\n" +
			"  | properties [structure count] [timeout ms]\n" +
			"  | about <driver>";

		string structureFile;

		public string Name { get { return "ComputeHost"; } }

		public void OnStarted(IDriverAgent driver)
		{
			Console.WriteLine("started: " + (driver == null ? "" : driver.Name));
		}

		public void OnEnded(IDriverAgent driver)
		{
			Console.WriteLine("ended: " + (driver == null ? "" : driver.Name));
			// This stops the message loop that Main starts after DoCommand, so the process can
			// return 0.
			Application.ExitThread();
		}

		public string OnSendStructure(IDriverAgent driver)
		{
			// The file is read on each request, not at startup, so a missing file fails only here.
			return File.ReadAllText(structureFile);
		}

		public bool IsBlankModel(IDriverAgent driver)
		{
			return false;
		}

		public void OnReceiveMessage(IDriverAgent driver, string message)
		{
			Console.WriteLine(message);
		}

		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.WriteLine(Usage);
				return 2;
			}
			Program host = new Program();
			host.structureFile = args[0];
			Adapter adapter = new Adapter();
			adapter.SetAppProxy(host);
			adapter.LoadDrivers(args[1]);
			// The fourth argument names a driver for command, property and about, but "properties"
			// reads the same position as a count.
			IDriverAgent driver = args.Length > 3 ? adapter.WhichDriver(args[3]) : null;
			switch (args[2])
			{
				case "list":
					for (int i = 0; i < adapter.DriverCount; i++)
					{
						IDriverAgent d = adapter.NthDriver(i);
						Console.WriteLine(d.Name);
						CEXML commands = new CEXML(d.Commands());
						if (commands.IsValid())
							foreach (System.Xml.XmlNode cmd in commands.SelectCommands())
								Console.WriteLine("  command: " + cmd.Attributes[CEXML.kName].Value);
						IProperties props = d.Properties();
						for (int j = 0; props != null && j < props.Count; j++)
							Console.WriteLine("  property: " + props.Nth(j).Name);
					}
					return 0;
				case "command":
					if (driver == null || args.Length < 5)
						break;
					if (!driver.DoCommand(args[4]))
					{
						Console.WriteLine("not run: " + args[4]);
						return 1;
					}
					// Application.Run blocks until OnEnded calls ExitThread.
					Application.Run();
					return 0;
				case "property":
					if (driver == null || args.Length < 5)
						break;
					object result;
					// A missing timeout is passed as 0; text that is not a number makes int.Parse
					// throw.
					int timeout = args.Length > 5 ? int.Parse(args[5]) : 0;
					ResultStatus status = driver.CompProperty(args[4], timeout, false, out result);
					Console.WriteLine(status + ": " + result);
					return status == ResultStatus.Succeed ? 0 : 1;
				case "about":
					if (driver == null)
						break;
					driver.About();
					return 0;
				case "properties":
					// For "properties 3 5000" the count is 3 and the timeout 5000; without them
					// they are 1 and 0.
					adapter.ComputeProperties(args.Length > 3 ? int.Parse(args[3]) : 1, true, args.Length > 4 ? long.Parse(args[4]) : 0);
					return 0;
			}
			// Cases that break (no such driver, too few arguments) and unknown actions end here
			// with exit code 2.
			Console.WriteLine(Usage);
			return 2;
		}
	}
}
