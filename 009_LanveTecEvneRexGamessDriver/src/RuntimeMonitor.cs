/*
 * Follows a GAMESS output file as it grows and reports progress through the driver's messager.
 * Open must run first: it wraps a shared-mode stream in a LineReader that every other method reads
 * through, and while that reader is null they report nothing. SendIterationInfo forwards energy
 * lines, SendIterationCoord sends the first structure as a model and later coordinate blocks as
 * plain atoms, and CheckSucceeded scans the output for failure markers. ReadCoord is the shared
 * parser for both kinds of coordinate block.
 */
using System;
using System.IO;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;
namespace LanveTec.EvneRex.GamessDriver
{
    public class RuntimeMonitor : TRuntimeMonitor
    {
        LineReader lineReader = null;
        string outputFile;
        Driver driver;
        public RuntimeMonitor(Driver _driver, String outputfile, String inputfile)
        {
            driver = _driver;
            this.outputFile = outputfile;
            this.title = inputfile;
        }
        /// <summary>
        /// Repeated calls keep the existing reader; false means the file could not be opened.
        /// </summary>
        public override bool Open()
        {
            if (lineReader == null)
            {
                FileStream fs = DriverShared.HalfFileStream.OpenSharedFile(outputFile);
                if (fs != null)
                {

                    lineReader = new LineReader(fs);
                }
            }
            return lineReader != null;
        }

        public override void Close()
        {
            if (lineReader != null)
            {
                if (lineReader.BaseStream != null)
                    lineReader.BaseStream.Close();
            }
        }


        /// <summary>
        /// False when the end of the output shows that the run failed.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public override bool CheckSucceeded(out string info)
        {
            info = null;
            if (lineReader == null || lineReader.BaseStream == null)
                return false;
            // At most 35 lines are read through a new RLineReader over the same stream; running
            // out of lines before that counts as failure, and either marker found on a trimmed
            // line fails at once.
            RLineReader rLineReader = new RLineReader(lineReader.BaseStream);
            int numLine = 35;
            for (int i = 0; i < numLine; i++)
            {
                String line = rLineReader.ReadLine();
                if (line == null)
                    return false;
                line = line.Trim();
                if (line.Contains("Error while connecting to host"))
                    return false;
                if (line.IndexOf(
                    "GAMESS TERMINATED -ABNORMALLY-") >= 0)
                {
                    return false;
                }

            }
            return true;
        }

        public override bool SendIterationInfo()
        {
            bool sent = false;
            if (lineReader != null)
            {
                String status = "";
                // status receives the matching line, and the method returns true only when a
                // message was actually sent.
                if (lineReader.SearchLine(" NSERCH=",  ref status))
                {
                    // An NSERCH line is forwarded only when "ENERGY=" sits past its first few
                    // characters, skipping lines that hold no energy value.
                    // A single-property job has no messager: its results alone come back.
                    if (status.IndexOf("ENERGY=") > 5 && driver.Messager != null)
                    {
                        CEXML results = driver.CreateCEXML();
                        results.AddStatus(status.TrimEnd());
                        driver.Messager.SendMsg(results);
                        sent = true;
                    }
                }
            }
            return sent;
        }

        bool AddStructure(CEXML results)
        {
            // The first atom block is searched from the start of the file, one header line is
            // skipped, and coordinates are multiplied by TextParser.kBohrRadius before the model
            // is added under the title.
            CEXML result = driver.CreateCEXML();

            String coordline = "ATOM      ATOMIC                      COORDINATES (BOHR)";
            if (ReadCoord(lineReader, result, coordline, 1, true, TextParser.kBohrRadius))
            {
                return results.AddModel(result, title);
            }
            return false;
        }

        /// <summary>
        /// Finds key, skips extralines lines, then reads rows of exactly five words until the end
        /// of the file, a blank line or a row of another size. It returns true once key is found,
        /// even if no rows follow, and false if key is missing or a row's second word parses to 0.
        /// For a row "C 6.0 0.0 1.2 -0.5", the 6.0 becomes the period-table symbol when one is
        /// known, and each of the three coordinates is multiplied by scale.
        /// </summary>
        public static bool ReadCoord(LineReader lr, CEXML result, String key, int extralines, bool fromHead, double scale = 1d)
        {
            bool succeed = false;
            if (lr != null)
            {
                String line = "";
                if (lr.SearchLine(key, ref line, fromHead))
                {
                    for (int i = 0; i < extralines; i++)
                    {
                        lr.ReadLine();
                    }
                    int index = 0;
                    while (true)
                    {
                        line = lr.ReadLine();
                        if (line == null)
                        {
                            break;
                        }
                        line = line.Trim();
                        if (line.Length == 0)
                            break;
                        String[] items = TextParser.Split(line, ' ');
                        if (items.Length != 5)
                            break;
                        if (((int)TextParser.ToDouble(items[1])) == 0)
                            return false;
                        LanveTec.EvneRex.DriverShared.PeriodTable.Element ele = PeriodTable.GetElement(Convert.ToInt32(TextParser.ToDouble(items[1])));
                        if (ele != null)
                            items[1] = ele.Symbol;
                        result.AddAtom(++index, TextParser.ToDouble(items[2]) * scale, TextParser.ToDouble(items[3]) * scale,
                            TextParser.ToDouble(items[4]) * scale, items[1], null);
                    }
                    succeed = true;
                }
            }
            return succeed;
        }
        public override bool SendIterationCoord()
        {
            CEXML results = driver.CreateCEXML();
            bool succeed = false;
            // addModel is cleared only after a structure is added, so until then each call retries
            // the full model; after that, the next "COORDINATES OF ALL ATOMS" block is read from
            // the current position with two header lines skipped.
            if (addModel)
            {
                succeed = AddStructure(results);
                if (succeed)
                    addModel = false;
            }
            else
            {
                String coordline = "COORDINATES OF ALL ATOMS";
                succeed = RuntimeMonitor.ReadCoord(lineReader, results, coordline, 2, false, 1d);
            }

            // The return value reports whether coordinates were read, not whether anything was
            // sent.
            if (succeed && !results.IsEmpty() && driver.Messager != null)
            {
                driver.Messager.SendMsg(results);
            }
            return succeed;
        }
    }
}
