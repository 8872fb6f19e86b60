/*
 * Watches a running calculation and sends its progress as CEXML messages through the driver's
 * messager. Open attaches a shared reader to the text output; SendIterationInfo reads the first
 * structure and second coordinate block once while addModel is set, then the latest cycle status
 * line. SendIterationCoord reopens the binary coordinate file on each call and sends atoms only
 * for a cycle newer than nthStep.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.MopacDriver
{
	public class RuntimeMonitor : TRuntimeMonitor
	{
		StreamReader outputStream;
		FileStream coordStream;
		Driver driver;
		string outputFile;
		string coordFile;

		/// <summary>
		/// Cycle number of the last coordinate record sent; a record whose cycle is not larger is
		/// skipped.
		/// </summary>
		int nthStep;


		public RuntimeMonitor (Driver _driver, string outputfile, string coordfile, string _title)
		{
			driver = _driver;
			title = _title;
			outputFile = outputfile;
			coordFile = coordfile;
		}

		public override bool Open()
		{
			if (outputStream == null)
				outputStream = TReaderArgs.GetTextStream(HalfFileStream.OpenSharedFile(outputFile));

			return outputStream != null;
		}

		public override void Close()
		{
			if (outputStream != null)
			{
				outputStream.Close();
				outputStream = null;
			}

			if (coordStream != null)
			{
				coordStream.Close();
				coordStream = null;
			}
		}

		bool AddStructure(StreamReader sr, CEXML results)
		{
			CEXML model = driver.CreateCEXML();

			return ReadCoord (sr, model, 0) && results.AddModel (model, title);
		}

		public static bool DeriveAtomProperties (string s, Dictionary<int, double> chargeDict, out int id, 
			out double x, out double y, out double z, out double charge, out string symb)
		{
			id = 0;
			x = 0.0;
			y = 0.0;
			z = 0.0;
			charge = 0.0;
			symb = "";

			// A coordinate row must split into exactly five fields: id, symbol, x, y, z; atoms
			// missing from the charge table keep charge 0.
			string[] fields = TextParser.Split (s, ' ');
			if (fields == null)
				return false;
			if (fields.GetLength(0) != 5)
				return false;

			try
			{
				id = Convert.ToInt32 (fields[0]);

				if (chargeDict != null && chargeDict.Count > 0)
					chargeDict.TryGetValue (id, out charge);

				x = Convert.ToDouble (fields[2]);
				y = Convert.ToDouble (fields[3]);				
				z = Convert.ToDouble (fields[4]);
				symb = fields[1];
			}
			catch
			{
				return false;
			}

			return true;
		}

		//Find out net atomic charge
		//Key is atom ID (1, 2, 3), 
		//value is charge in .out file
		public static Dictionary<int, double> ReadCharges (StreamReader sr)
		{
			Dictionary<int, double> charges = new Dictionary<int, double> ();

			string line = " ";
			StreamReader sr1 = new StreamReader (sr.BaseStream);
			TextParser.SearchLine (sr1, "NET ATOMIC CHARGES AND DIPOLE CONTRIBUTIONS", ref line, true);
			// Skips the three lines after the heading to reach the first charge row.
			line = sr1.ReadLine();
			line = sr1.ReadLine();
			line = sr1.ReadLine();

			while (line != null && line.Length > 0)
			{
				try
				{
					double charge = 0.0;
					string [] fields = TextParser.Split (line, ' ');
					// A row must have six fields, field 0 the atom id and field 2 the charge; a
					// blank line or any other shape ends the table.
					if (fields == null || fields.GetLength(0) != 6)
						break;

					charge = Convert.ToDouble (fields[2]);				
					charges.Add (Convert.ToInt32 (fields[0]), charge);
					line = sr1.ReadLine();
				}
				catch
				{
					// A parse failure or a duplicate id makes Add throw, so the whole table is
					// dropped and null returned instead of partial charges.
					charges = null;
					break;
				}
			}
			
			return charges;
		}

		public static bool ScanAtom (int id, double x, double y, double z, string symbol, double charge, CEXML results)
		{
			try
			{
				results.AddAtom (id, x, y, z, symbol, charge.ToString());
			}
			catch
			{
				return false;
			}

			return true;
		}

		public static bool ReadCoord (StreamReader sr, CEXML results, int nth_0_based)
		{
			Dictionary<int, double> charges = ReadCharges (sr);
			bool ret = true;
			
			string line = "";
			// The first search finds the first coordinate block and each loop pass moves one block
			// further, so nth_0_based 1 selects the second.
			TextParser.SearchLine (sr, "CARTESIAN COORDINATES", ref line, true);
			for (int i = 0; i < nth_0_based; i++)
				TextParser.SearchLine (sr, "CARTESIAN COORDINATES", ref line);

			// The first block gets two extra skipped lines, so three lines precede its first atom
			// row, against one for later blocks.
			if (nth_0_based == 0)
			{
				sr.ReadLine();
				sr.ReadLine();
			}

			sr.ReadLine();
			line = sr.ReadLine();
			if (line == null)
				ret = false;

			// Reads atom rows until a blank line, the end of input, or an atom that AddAtom
			// rejects.
			for (;line != null && line.Length > 0; )
			{
				int id;
				double x, y, z, charge;
				string symbol;
				DeriveAtomProperties (line, charges, out id, out x, out y, out z, out charge, out symbol);
				if (!ScanAtom (id, x, y, z, symbol, charge, results))
					break;
				line = sr.ReadLine();
			}
			
			return ret;
		}

		public override bool SendIterationInfo()
		{
			bool ret = false;

			if (outputStream != null && driver.Messager != null)
			{
				// The first structure becomes a new model and the second block is sent as an
				// update; addModel is cleared only once the first structure was read and added.
				if (addModel)
				{
					CEXML model = driver.CreateCEXML ();
					if (AddStructure (outputStream, model))
					{
						addModel = false;
						if (!model.IsEmpty())
							driver.Messager.SendMsg (model);
					}
					
					CEXML optimization = driver.CreateCEXML ();
					if (ReadCoord (outputStream, optimization, 1) && !optimization.IsEmpty ())
					{
						driver.AddModelUpdateRule (optimization);
						driver.Messager.SendMsg (optimization);
					}
				}
				
				CEXML results = driver.CreateCEXML ();

				ReadLastStatus (results);

				if (!results.IsEmpty())
				{
					driver.Messager.SendMsg (results);
					ret = true;
				}
			}
			return ret;
		}

		public override bool SendIterationCoord()
		{
			bool ret = false;
			if (coordStream != null)
				coordStream.Close ();

			try
			{
				// FileShare.None makes the open fail while another process holds the file; then
				// nothing is read and the call returns false.
				coordStream = File.Open (coordFile, FileMode.Open, FileAccess.Read, FileShare.None);
			}
			catch
			{
				coordStream = null;
			}

			if (coordStream != null)
			{
				try
				{
					CEXML results = driver.CreateCEXML ();
					if (ReadCoord (results) && !results.IsEmpty())
						driver.Messager.SendMsg (results);
				}
				catch{}

				coordStream.Close ();
				coordStream= null;

				// True only means the file opened, even if no newer cycle was found or reading
				// threw.
				ret = true;
			}

			return ret;
		}

		bool ReadLastStatus (CEXML results)
		{
			bool ret = false;

			string lastLine = null;
			string lastLine1 = null;
			while (outputStream.Peek() != -1)
			{
				lastLine1 = lastLine;
				lastLine = outputStream.ReadLine ();
			}

			// Clearing the buffer sends later reads back to the underlying stream, so text
			// appended after this point can be seen.
			outputStream.DiscardBufferedData();

			// A status line must contain both CYCLE: and HEAT: after its first character; the last
			// line is tried first, then the one before it.
			if (lastLine != null && lastLine.IndexOf ("CYCLE:") > 0 && lastLine.IndexOf ("HEAT:") > 0)
			{
				results.AddStatus (lastLine);
				ret = true;
			}
			else if (lastLine1 != null && lastLine1.IndexOf ("CYCLE:") > 0 && lastLine1.IndexOf ("HEAT:") > 0)
			{
				results.AddStatus (lastLine1);
				ret = true;
			}
			return ret;
		}

		public override bool CheckSucceeded (out string info)
		{
			info = null;
			// No open output, or an output of 500 bytes or less, counts as succeeded.
			if (outputStream != null && outputStream.BaseStream.Length > 500)
			{
				RLineReader reader = new RLineReader (outputStream.BaseStream as FileStream);
				
				// Scans at most the last 50 lines backwards; a stop or failure marker, or the start of
				// the file, gives false, and true means none was reached.
				for (int i = 0; i < 50; i++)
				{
					string lastLine = reader.ReadLine();
					if (lastLine == null)
						return false;
					if (lastLine.IndexOf ("CALCULATION STOPPED") >= 0 || 
						lastLine.IndexOf ("CALCULATION FAILED") >= 0)
						return false;
				}
			}
			return true;
		}

		private bool ReadCoord(CEXML results)
		{
			BinaryReader br = new BinaryReader(coordStream);
			
			// The first record holds the cycle and atom count, framed by two int32 markers that
			// must match.
			int header		= br.ReadInt32();
			int cycle		= br.ReadInt32();
			int natoms		= br.ReadInt32();
			int trailer		= br.ReadInt32();	//cycle
			if(header!=trailer)
			{
				return false;
			}
			if(cycle <= nthStep)
			{
				return false;
			}
			nthStep = cycle;
			
			header = br.ReadInt32();
			// The second record's marker must equal the byte size of natoms*3 doubles; for 10
			// atoms, 10*3*8 = 240.
			if(header!=(natoms*3*8))
			{
				return false;
			}
			double[,] xyz = new double[natoms,3];
			for(int i=0;i<natoms;i++)
			{
				xyz[i,0] = Math.Round(br.ReadDouble (), 4);
				xyz[i,1] = Math.Round(br.ReadDouble (), 4);
				xyz[i,2] = Math.Round(br.ReadDouble (), 4);
			}
			trailer = br.ReadInt32();	//x,y,z

			if(header!=trailer)
			{
				return false;
			}
			for (int i = 0; i < natoms; i++)
				results.AddAtom (i + 1, xyz[i, 0], xyz[i, 1], xyz[i, 2], null, null);

			return true;
		}
	}
}
