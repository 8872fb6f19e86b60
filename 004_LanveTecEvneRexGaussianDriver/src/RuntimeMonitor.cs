using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Gaussian Runtime monitor.
	/// It checks whether the Gaussian processes are still running and
	/// sends runtime information & result structure from the output file
	/// using the driver's messager.
	/// </summary>
	public class RuntimeMonitor : LanveTec.EvneRex.DriverShared.TRuntimeMonitor
	{
		private const String kStandardOrientation = "Standard orientation";

		private String infile;
		private String outFile;
		private StreamReader outStream;
		private Driver driver;
		private Process proc;
		private Boolean isOptJob;
		private Int32 rtMonitorCounter;
		private Boolean mustCheckForOptJob = true;

		public RuntimeMonitor(Process monitorProc, Driver _driver, String _infile, String _outfile, String _title)
		{
			proc = monitorProc;
			driver = _driver;
			infile = _infile;
			outFile = _outfile;
			title = _title;
			addModel = false;
		}

		public RuntimeMonitor(Driver _driver, String outfile, String _title)
		{
			this.driver = _driver;
			this.outFile = outfile;
			this.title = _title;
		}

		#region Public methods and properties
		/// <summary>
		/// Free opened temporary file for reading.
		/// </summary>
		public override void Close()
		{
			if (outStream != null)
			{
				outStream.Close();
				outStream = null;
			}
		}

		/// <summary>
		/// Open temporary file for reading.
		/// </summary>
		/// <returns>True if output is available; False otherwise.</returns>
		public  override Boolean Open()
		{
			if (outStream == null)
			{
				outStream = TReaderArgs.GetTextStream(HalfFileStream.OpenSharedFile(outFile));
			}
			return (outStream != null);
		}

		public override Boolean SendIterationInfo()
		{
			Boolean done = false;
			if (outStream != null && driver.Messager != null)
			{
				Double nrg = ReadEnery(outStream);
				if (nrg != 0)
				{
					CEXML cexml = driver.CreateCEXML();
					cexml.AddStatus("Energy = " + nrg.ToString("0.##") + " Kcal/Mol");
					driver.Messager.SendMsg(cexml);
					done = true;
				}
			}
			return done;
		}

		#endregion

		/// <summary>
		/// Requires Open() to have succeeded first, because outStream is used without a null check.
		/// </summary>
		public void SetOutputStartPos(Int64 startPos)
		{
			HalfFileStream baseStream = outStream.BaseStream as HalfFileStream;
			if (baseStream != null)
			{
				baseStream.StartPos = startPos;
			}
		}

		private Boolean AddStructure(StreamReader sr, CEXML results)
		{
			CEXML result = driver.CreateCEXML();
			Boolean done = ReadLastCoord(sr, result);
			return done && results.AddModel(result, title);
		}

		/// <summary>
		/// Read energy in structure files and return energy as double.
		/// The resulting energy is in KCal/Mol
		/// </summary>
		/// The function searches for the term "SCF Done", "Energy= " or "TOTAL ENERGY" in the text.
		/// If any is found, the text is converted to an energy figure and returned.
		/// <param name="sr">Output file stream</param>
		/// <returns>Energy</returns>
		public static Double ReadEnery(StreamReader sr)
		{
			Double nrg = 0;
			if (sr != null)
			{
				// Zero means no energy was found, so callers treat 0 as "nothing to report". Each
				// search is tried only if the previous one failed, and the matched line is read
				// from where the search left the stream.
				if (TextParser.SearchLast(sr, "SCF Done") || TextParser.SearchLast(sr, "Energy= ") || TextParser.SearchLast(sr, "TOTAL ENERGY"))
				{
					String line = sr.ReadLine();
					if (line != null)
					{
						// With an '=' the value is the first word after it; without one it is
						// taken as the last word on the line.
						Int32 i = line.IndexOf('=');
						if (i > 0)
						{
							line = line.Substring(i + 1);
							nrg = TextParser.ToDouble(TextParser.GetNthWord(line, 0, ' '));
						}
						else
							nrg = TextParser.ToDouble(TextParser.GetLastWord(line, ' '));
						// Hartree to kcal/mol, e.g. -76.4 Hartree * 627.508955 = about -47941.7
						// kcal/mol.
						nrg = nrg * TextParser.kHartree_KCalMol;		// Hartree to KCal/mol								
					}
				}
			}
			return nrg;
		}

		/// <summary>
		/// Find last occurence of specified header in file,
		/// skip key structure data and read coordinates from file to result.
		/// </summary>
		public static Boolean ReadLastCoord(StreamReader sr, CEXML result)
		{
			Boolean done = TextParser.SearchLast(sr, kStandardOrientation);
			return done && ReadCoord(sr, result, false);
		}

		public static Boolean ReadCoord(StreamReader sr, CEXML result, Boolean fromHead)
		{
			Boolean done = false;
			if (sr != null)
			{
				String line = "";
				if (TextParser.SearchLine(sr, kStandardOrientation, ref line, fromHead))
				{
					// Four lines under the header are skipped to reach the first atom row of the
					// coordinate table.
					for (Int32 i = 0; i < 4; i++)
					{
						sr.ReadLine();
					}
					line = sr.ReadLine();
					if (line != null)
					{
						line = line.Trim();
					}
					// The table ends at a blank line, a dashed separator or end of file. A found
					// header still returns true even if no atoms follow.
					while (line != null && line.Length > 0
						&& !line.StartsWith("---", StringComparison.Ordinal))
					{
						String[] words = TextParser.Split(line, ' ');
						// Only six-column rows are read: index, atomic number, a field left unused,
						// then X, Y, Z. The first row of any other shape ends the table.
						if (words.Length == 6)
						{
							PeriodTable.Element element = PeriodTable.GetElement(TextParser.ToInt(words[1]));
							result.AddAtom(
								TextParser.ToInt(words[0]),
								TextParser.ToDouble(words[3]),
								TextParser.ToDouble(words[4]),
								TextParser.ToDouble(words[5]),
								element == null ? words[1] : element.Symbol,
								null);
						}
						else
						{
							break;
						}
						line = sr.ReadLine();
						if (line != null)
						{
							line = line.Trim();
						}
					}
					done = true;
				}
			}
			return done;
		}

		public override Boolean SendIterationCoord()
		{
			CEXML result = driver.CreateCEXML();
			Boolean ok = false;
			// The first successful read of the last structure clears addModel, so later calls look
			// for the next "GradGradGrad" marker instead.
			if (addModel)
			{
				ok = AddStructure(outStream, result);
				if (ok) addModel = false;
			}
			else
			{
				// find last structure
				String line = "";
				if (TextParser.SearchLine(outStream, "GradGradGrad", ref line))
				{
					ok = ReadCoord(outStream, result, false);
				}
			}
			// An empty model is not sent, though ok is still returned to the caller.
			if (ok && !result.IsEmpty())
			{
				driver.Messager.SendMsg(result);
			}
			return ok;
		}


		private Boolean IsOptJob(string infile)
		{
			Boolean hasOptKeyword = false;
			StreamReader strm = new StreamReader(infile);
			String line = "";

			// Search for the keyword " Opt"
			hasOptKeyword = TextParser.SearchLine(strm, " Opt", ref line, true);

			strm.Close();

			return hasOptKeyword;
		}

		/// <summary>
		/// Trys to find running Gaussian ...
		/// </summary>
		/// <returns>False if existing process isn't found; True otherwise</returns>
		public bool g09RunTimeMonitor()
		{
			++rtMonitorCounter;

			// The process exit is checked first, so the monitor stops even if a process name still
			// matches.
			if (proc.HasExited)
			{
				return false;
			}

			// The patterns match the main Gaussian executable and its numbered link executables.
			Dictionary<String, Double> ps = TRuntimeMonitor.GetProcesses(new String[] {"^g09w", "^l[0-9]{1,4}"});
			if (ps.Count == 0)
			{
				return false;
			}
			// The input file is read only once. Later calls reuse the cached result.
			if (mustCheckForOptJob)
			{
				mustCheckForOptJob = false;
				isOptJob = IsOptJob(infile);
			}
			// Coordinates and energy are sent only on every fifth call, to limit rereading the
			// growing output.
			if (isOptJob && (rtMonitorCounter % 5) == 0)
			{
				if (Open())
				{
					SendIterationCoord();
					SendIterationInfo();
				}
			}
			foreach (KeyValuePair<String, Double> kvPair in ps)
			{
				String cmdline = driver.GaussLink(kvPair.Key);
				if (cmdline != null)
				{
					driver.SendStatus("Currently running " + kvPair.Key + " (" + cmdline + ")");
					// Only the first process that GaussLink resolves to a command line is
					// reported.
					break;
				}
			}
			return true;
		}
	}
}
