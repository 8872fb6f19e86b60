/*
 * Builds a formatted-checkpoint-style text from a finished GAMESS job, writes it to a temporary
 * file and records that file's path in the results XML. Reader runs the steps in order.
 * ReadInputKeywords collects the echoed input groups from the log, and MOInFChkFormat reads
 * orbital energies and molecule counts from the same log. It then calls ParsePunchFileForMOs to
 * take the basis set and MO coefficients from the job's .dat punch file, and finally uses the
 * FChkFormat overloads to emit each labeled section. Both log readers wrap the same FileStream and
 * never reset its position, so the second scan continues from where the first stopped.
 */
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace LanveTec.EvneRex.GamessDriver
{
    /// <summary>
    /// Surface-class GAMESS property whose only real work is in Reader and the private parsing and
    /// formatting helpers below it.
    /// </summary>
    internal class MolecularSurfaces : GamessProperty, IProperty
    {
        public MolecularSurfaces(Driver driver)
            : base(driver)
        {
        }

        #region IProperty Members

        /// <summary>
        /// Reports this property as a surface result.
        /// </summary>
        public override PropertyClass Class
        {
            get
            {
                return PropertyClass.Surface;
            }
        }

        public override String Name
        {
            get { return "Molecular Surfaces"; }
        }


        /// <summary>
        /// Short description shown as help text for this property.
        /// </summary>
        public String HelpString
        {
            get { return "Compute molecular surfaces."; }
        }


        /// <summary>
        /// Declares the property unavailable for semi-empirical methods.
        /// </summary>
        public override bool CanDoSemiEmpirical()
        {
            return false;
        }

        /// <summary>
        /// Returns the echoed input groups as one space-joined string, or null when no qualifying
        /// group is echoed. Example: with X equal to Driver.kCONTRL and E equal to Driver.kEND, the
        /// echo line "INPUT CARD&gt; X A=1 E" yields " X A=1 E ".
        /// </summary>
        protected String ReadInputKeywords(FileStream fs)
        {
            // Stays null until a group starts, which is what lets Reader tell that no keywords
            // were found.
            String InputKeywords = null;
            LineReader lineReader = new LineReader(fs);
            // True while inside a group that opened with a recognised word and has not yet seen
            // its end word.
            bool keyWordsStart = false;
            String sTemp = null;
            // Only the first echo line found starts the scan; if there is none, the method returns
            // null.
            if (lineReader.SearchLine("INPUT CARD>", ref sTemp))
            {
                // The scan stops at the first line that no longer carries the echo marker.
                while (sTemp != null && sTemp.IndexOf("INPUT CARD>") >= 0)
                {
                    // Keeps only the text after the first '>', which is the echoed card itself.
                    sTemp = sTemp.Substring(sTemp.IndexOf('>') + 1).Trim();

                    // A new group can open on any later line, so several groups can be collected
                    // in turn.
                    if (!keyWordsStart)
                    {
                        // Only these three group words open collection; any other group echoed
                        // here is ignored.
                        String firstWord = TextParser.GetNthWord(sTemp, 0, ' ');
                        if (firstWord == Driver.kCONTRL ||
                            firstWord == Driver.kBASIS ||
                            firstWord == Driver.kDFT)
                        {
                            // need a space in front
                            InputKeywords += " " + firstWord + " ";
                            keyWordsStart = true;
                            // Drops the group word so it is not appended a second time below.
                            sTemp = sTemp.Substring(firstWord.Length).Trim();
                        }
                    }

                    if (keyWordsStart)
                    {
                        // Read before the length test; for an empty remainder nothing is appended
                        // anyway.
                        String lastWord = TextParser.GetLastWord(sTemp, ' ');
                        if (sTemp.Length > 0)
                        {
                            // The end word closes the group, but the line that carries it is still
                            // appended.
                            if (lastWord == Driver.kEND)
                            {
                                keyWordsStart = false;
                            }
                            // Each appended piece gets a trailing space so that the next piece
                            // stays separate.
                            InputKeywords += sTemp + " ";
                        }
                    }

                    // read next line and continue                        
                    {
                        // Reading the next line here means each loop pass starts with a fresh,
                        // trimmed line.
                        sTemp = lineReader.ReadLine();
                        if (sTemp != null)
                        {
                            sTemp = sTemp.Trim();
                        }

                        if (sTemp == null)
                        {
                            break;
                        }
                        // A single blank line is skipped by reading one more line, which the loop
                        // condition then tests for the marker.
                        if (sTemp.Length == 0)
                        {
                            sTemp = lineReader.ReadLine();
                            if (sTemp != null)
                            {
                                sTemp = sTemp.Trim();
                            }

                            if (sTemp == null || sTemp.Length == 0)
                            {
                                // don't know why GAMESS outputs two empty lines in some cases
                                // but this prevents infinitely loop                
                                break;
                            }
                        }
                    }
                }
            }

            // Null when no group opened; otherwise the concatenated groups.
            return InputKeywords;
        }

        /// <summary>
        /// Get special results from GAMESS calculation.
        /// </summary>
        public override bool Reader(ReaderArgs args, CEXML results)
        {
            // Null when the output stream is not backed by a file.
            FileStream fs = args.OutStream.BaseStream as FileStream;

            // Returns false without touching results when there are no keywords, no file stream,
            // or the orbital data cannot be assembled.
            String InputKeywords = ReadInputKeywords(fs);
            if (InputKeywords != null && fs != null)
            {
                string fchk;
                // get the MO info.
                if (!MOInFChkFormat(fs, out fchk))
                {
                    // Any missing section in the log or the punch file ends the read here with no
                    // node added.
                    return false;
                }

                // GetTempFileName creates an empty uniquely named file; the writer then fills it.
                // Nothing here deletes it, so the file outlives this call for whoever reads the
                // node.
                String fileName = Path.GetTempFileName();
                StreamWriter sw = new StreamWriter(fileName);
                sw.Write(InputKeywords);
                sw.Write(fchk);
                sw.Close();

                // The node carries a kind tag and the temp file path, which is how the produced
                // file is handed on.
                Dictionary<String, String> attrib = new Dictionary<string, string>();
                attrib.Add("kind", "orbitalsuface");
                attrib.Add("filename", fileName);
                results.AddNode("gamess_fchk", null, attrib);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills fchk with every numeric section and returns true, or returns false on the first
        /// missing marker. On failure fchk is left as an empty string.
        /// </summary>
        private bool MOInFChkFormat(FileStream outputFile, out String fchk)
        {
            // Assigned up front so the out value is defined on every early return.
            fchk = "";

            // read out output file info
            {
                // Every search below reads forward on this one reader, so the log lines must
                // appear in the order in which they are searched.
                StreamReader reader = new StreamReader(outputFile);

                String strTemp = null;
                List<double> alphaEnergies = new List<double>();
                List<double> betaEnergies = null;
                // A UHF run has separate alpha and beta eigenvector blocks; any other run is read
                // from the single EIGENVALUES listing in the else branch.
                if (TextParser.SearchLine(reader, "SCFTYP=UHF", true))
                {
                    betaEnergies = new List<double>();
                    bool doAlpha = true;
                    // Two passes: the first fills alphaEnergies and the second fills betaEnergies,
                    // because doAlpha becomes false when the first pass ends.
                    for (int i = 0; i < 2; i++)
                    {
                        // The same heading text is searched twice, once for each spin set.
                        if (!TextParser.SearchLine(reader, "          EIGENVECTORS", doAlpha))
                        {
                            return false;
                        }

                        // skip the 2 starting lines
                        strTemp = reader.ReadLine();
                        // The two lines read just before this one skip the heading's underline and
                        // spacing before the first block.
                        strTemp = reader.ReadLine();

                        while (true)
                        {
                            // This line either ends the set or is the row that sits just before an
                            // energy row.
                            strTemp = reader.ReadLine();

                            // The beta marker or a CPU-time line ends the current pass.
                            if (strTemp.IndexOf("----- BETA SET -----") != -1 ||
                                strTemp.IndexOf("STEP CPU TIME") != -1)
                            {
                                doAlpha = false;
                                break;
                            }

                            // LZ analysis blocks hold no energies, so they are skipped up to the
                            // next blank line.
                            if (strTemp.IndexOf("LZ VALUE ANALYSIS FOR MOLECULAR ORBITALS") != -1)
                            {
                                strTemp = reader.ReadLine();
                                while (strTemp.Trim().Length != 0 &&
                                    strTemp.IndexOf("END OF UHF CALCULATION") == -1)
                                {
                                    strTemp = reader.ReadLine();
                                }
                                continue;
                            }

                            // The row after the one just read holds the orbital energies of this
                            // block, separated by spaces.
                            strTemp = reader.ReadLine();
                            String[] sev = TextParser.Split(strTemp, ' ');
                            foreach (String strev in sev)
                            {
                                double dv = Convert.ToDouble(strev);
                                if (doAlpha)
                                {
                                    alphaEnergies.Add(dv);
                                }
                                else
                                {
                                    betaEnergies.Add(dv);
                                }
                            }
                            // Skips the coefficient rows of the block up to the blank separator
                            // line.
                            while (strTemp.Trim().Length != 0 &&
                                strTemp.IndexOf("END OF UHF CALCULATION") == -1)
                            {
                                strTemp = reader.ReadLine();
                            }
                        }
                    }
                }
                else
                {
                    // In the non-UHF listing, every energy goes into alphaEnergies and
                    // betaEnergies stays null.
                    if (!TextParser.SearchLine(reader, "          EIGENVALUES", true))
                    {
                        return false;
                    }

                    // Skips one line after the heading before the first block.
                    strTemp = reader.ReadLine();

                    while (true)
                    {
                        // Each block is read as two lines, and the second must contain " A " or
                        // the listing is taken to be finished.
                        strTemp = reader.ReadLine();
                        strTemp = reader.ReadLine();
                        if (strTemp.IndexOf(" A ") == -1)
                        {
                            break;
                        }

                        strTemp = reader.ReadLine();
                        String[] sev = TextParser.Split(strTemp, ' ');
                        foreach (String strev in sev)
                        {
                            double dv = Convert.ToDouble(strev);
                            alphaEnergies.Add(dv);
                        }
                    }
                }

                strTemp = null;
                // Each value below is taken at a fixed word position in its line, so a change in
                // the log wording shifts the position and breaks the parse.
                if (!TextParser.SearchLine(reader, "CHARGE OF MOLECULE", ref strTemp, true))
                {
                    return false;
                }
                // The charge is word 4, the multiplicity word 3 and the electron count word 4; the
                // word positions for the later lines are given in their calls.
                int nCharge = Convert.ToInt32(TextParser.GetNthWord(strTemp, 4, ' '));

                strTemp = null;
                if (!TextParser.SearchLine(reader, "SPIN MULTIPLICITY", ref strTemp, true))
                {
                    return false;
                }
                int nMultiplicity = Convert.ToInt32(TextParser.GetNthWord(strTemp, 3, ' '));

                strTemp = null;
                if (!TextParser.SearchLine(reader, "NUMBER OF ELECTRONS", ref strTemp, true))
                {
                    return false;
                }
                int nElectrons = Convert.ToInt32(TextParser.GetNthWord(strTemp, 4, ' '));

                strTemp = null;
                if (!TextParser.SearchLine(reader, "NUMBER OF OCCUPIED ORBITALS (ALPHA)", ref strTemp, true))
                {
                    return false;
                }
                int nElectronsAlpha = Convert.ToInt32(TextParser.GetNthWord(strTemp, 6, ' '));

                strTemp = null;
                if (!TextParser.SearchLine(reader, "NUMBER OF OCCUPIED ORBITALS (BETA )", ref strTemp, true))
                {
                    return false;
                }
                int nElectronsBeta = Convert.ToInt32(TextParser.GetNthWord(strTemp, 7, ' '));

                strTemp = null;
                if (!TextParser.SearchLine(reader, "NUMBER OF CARTESIAN GAUSSIAN BASIS FUNCTIONS", ref strTemp, true))
                {
                    return false;
                }
                int nNumberBasisFunctions = Convert.ToInt32(TextParser.GetNthWord(strTemp, 7, ' '));

                strTemp = null;
                if (!TextParser.SearchLine(reader, "TOTAL NUMBER OF ATOMS", ref strTemp, true))
                {
                    return false;
                }
                int nNumberAtoms = Convert.ToInt32(TextParser.GetNthWord(strTemp, 5, ' '));

                // go back to punch file and get MO informations
                int nHighestAngularMomentum;
                // These are filled only by ParsePunchFileForMOs, which reads the punch file rather
                // than the log.
                int nLargestDegreeOfContraction;
                int nPureCartesianDShells;
                int nPureCaresianFShells;
                List<double> PrimitiveExponents;
                List<double> ContractionCoefficients;
                List<double> SPContractionCoefficients;
                List<double> CoordinatesOfEachShell;
                List<int> ShellTypes;
                List<int> PrimitiveNumberPerShell;
                List<int> ShellToAtomMap;
                List<int> AtomicNumbers;
                List<double> NuclearCharges;
                List<double> CurrentCartesianCoordinates;
                List<List<double>> AlphaMOMatrix;
                List<List<double>> BetaMOMatrix;
                // Fails when there is no work folder, no punch file, no PLTORB section or no $VEC
                // group, or when the punch data is malformed.
                if (!ParsePunchFileForMOs(out AlphaMOMatrix, out BetaMOMatrix,
                    out PrimitiveExponents, out ContractionCoefficients, out SPContractionCoefficients,
                    out CoordinatesOfEachShell, out ShellTypes, out PrimitiveNumberPerShell, out ShellToAtomMap,
                    out nHighestAngularMomentum, out nLargestDegreeOfContraction,
                    out nPureCartesianDShells, out nPureCaresianFShells,
                    out AtomicNumbers, out NuclearCharges, out CurrentCartesianCoordinates))
                {
                    return false;
                }

                // Atomic numbers are rebuilt from the log's coordinate table instead of being
                // taken from the punch parse.
                AtomicNumbers = new List<int>();
                strTemp = null;
                // Searched after the counts above, so this table must appear later in the log than
                // they do.
                if (!TextParser.SearchLine(reader, "   COORDINATES (BOHR)", ref strTemp, true))
                {
                    return false;
                }
                // Skips the header line so that the next nNumberAtoms lines are one atom each.
                reader.ReadLine();
                for (int i = 0; i < nNumberAtoms; i++)
                {
                    strTemp = reader.ReadLine();
                    // Takes word 1 of the atom line and keeps the part before '.', so a value of
                    // "6.0" becomes 6.
                    AtomicNumbers.Add(Convert.ToInt32(
                        TextParser.GetNthWord(
                            TextParser.GetNthWord(strTemp, 1, ' '),
                            0,
                            '.')));
                }

                // The leading blank lines separate this block from the input keywords that Reader
                // writes to the same file just before it.
                fchk += "\n\n";
                fchk += FChkFormat(nNumberAtoms, "Number of atoms");
                fchk += FChkFormat(nCharge, "Charge");
                fchk += FChkFormat(nMultiplicity, "Multiplicity");
                fchk += FChkFormat(nElectrons, "Number of electrons");
                fchk += FChkFormat(nElectronsAlpha, "Number of alpha electrons");
                fchk += FChkFormat(nElectronsBeta, "Number of beta electrons");
                fchk += FChkFormat(nNumberBasisFunctions, "Number of basis functions");
                fchk += FChkFormat(ShellTypes.Count, "Number of contracted shells");
                fchk += FChkFormat(nHighestAngularMomentum, "Highest angular momentum");
                fchk += FChkFormat(nLargestDegreeOfContraction, "Largest degree of contraction");
                fchk += FChkFormat(PrimitiveExponents.Count, "Number of primitive shells");
                fchk += FChkFormat(nPureCartesianDShells, "Pure/Cartesian d shells");
                fchk += FChkFormat(nPureCaresianFShells, "Pure/Cartesian f shells");
                fchk += FChkFormat(AtomicNumbers, "Atomic numbers", -1);
                fchk += FChkFormat(CurrentCartesianCoordinates, "Current cartesian coordinates", -1);
                fchk += FChkFormat(ShellTypes, "Shell types", -1);
                fchk += FChkFormat(PrimitiveNumberPerShell, "Number of primitives per shell", -1);
                fchk += FChkFormat(ShellToAtomMap, "Shell to atom map", -1);
                fchk += FChkFormat(PrimitiveExponents, "Primitive exponents", -1);
                fchk += FChkFormat(ContractionCoefficients, "Contraction coefficients", -1);
                fchk += FChkFormat(SPContractionCoefficients, "P(S=P) Contraction coefficients", -1);
                fchk += FChkFormat(CoordinatesOfEachShell, "Coordinates of each shell", -1);
                fchk += FChkFormat(alphaEnergies, "Alpha Orbital Energies", -1);
                // Beta sections appear only when their data exists: beta energies for UHF runs,
                // and beta coefficients when the $VEC group held a second set.
                if (betaEnergies != null)
                {
                    fchk += FChkFormat(betaEnergies, "Beta Orbital Energies", -1);
                }
                // The coefficient sections come last and are written with the matrix overload,
                // which streams one vector after another.
                fchk += FChkFormat(AlphaMOMatrix, "Alpha MO coefficients");
                if (BetaMOMatrix != null)
                {
                    fchk += FChkFormat(BetaMOMatrix, "Beta MO coefficients");
                }
            }

            return true;
        }

        /// <summary>
        /// Writes a real array section: a header of the label padded to 43 characters, then "R
        /// N=" and the count right-aligned in 12 characters, followed by values five per line. An
        /// empty label writes the values with no header.
        /// </summary>
        private String FChkFormat(List<double> list, String label, int n)
        {
            // Any n of 0 or more overrides the list length; every caller in this class passes -1,
            // so the list length is used.
            int len = (n > -1) ? n : list.Count;
            String s = label;
            // Labels of 43 characters or more get no padding, so the type letter moves right.
            if (label.Length > 0)
            {
                for (int i = 0; i < 43 - label.Length; ++i)
                {
                    s += " ";
                }
                // An empty list still produces a header with N=0 and no value lines.
                s += "R   N=" + string.Format("{0,12}", (len)) + "\n";
            }

            // For example, 12 values give nRest 2 and nRows 2: two full lines of five and a final
            // line of two.
            int nRest = len % 5;
            int nRows = (len - nRest)/5;

            int nCount = 0;
            if (nRows > 0)
            {
                for (int i = 0; i < nRows; ++i)
                {
                    for (int j = 0; j < 5; ++j)
                    {
                        // Formats the magnitude and puts the sign in a fixed literal prefix, so
                        // every value is 16 characters wide: -1.5 becomes " -1.50000000E+00" and
                        // 0.25 becomes "  2.50000000E-01".
                        s += Math.Abs(list[nCount]).ToString(
                            list[nCount] < 0 ? " -0.00000000E+00" : "  0.00000000E+00");
                        ++nCount;
                    }
                    s += "\n";
                }
            }

            // A final short line is written only when the count is not a multiple of five.
            if (nRest > 0)
            {
                for (int i = 0; i < nRest; ++i)
                {
                    s += Math.Abs(list[nCount]).ToString(
                        list[nCount] < 0 ? " -0.00000000E+00" : "  0.00000000E+00");
                    ++nCount;
                }
                s += "\n";
            }

            return s;
        }

        /// <summary>
        /// Integer counterpart of the real-array writer, with an "I" type letter and six values per
        /// line, each right-aligned in 12 characters.
        /// </summary>
        private String FChkFormat(List<int> list, String label, int n)
        {
            int len = (n > -1) ? n : list.Count;
            String s = label;
            if (label.Length > 0)
            {
                for (int i = 0; i < 43 - label.Length; ++i)
                {
                    s += " ";
                }
                // The same 43-character label field and 12-wide count as in the real header, so
                // the sections line up.
                s += "I   N=" + string.Format("{0,12}", (len)) + "\n";
            }

            // For example, 8 values give one full line of six and a final line of two.
            int nRest = len % 6;

            int nRows = (len - nRest) / 6;

            int nCount = 0;
            if (nRows > 0)
            {
                for (int i = 0; i < nRows; ++i)
                {
                    for (int j = 0; j < 6; ++j)
                    {
                        // Each integer takes exactly 12 characters, or more if its digits do not
                        // fit.
                        s += string.Format("{0,12}", (list[nCount]));
                        ++nCount;
                    }
                    s += "\n";
                }
            }

            if (nRest > 0)
            {
                for (int i = 0; i < nRest; ++i)
                {
                    s += string.Format("{0,12}", (list[nCount]));
                    ++nCount;
                }
                s += "\n";
            }

            return s;
        }

        /// <summary>
        /// Writes a list of coefficient vectors as one real array section with the same header and
        /// number layout as the list overload.
        /// </summary>
        private String FChkFormat(List<List<double>> matrix, String label)
        {
            // All vectors are assumed to be the same length as the first, which the punch file
            // reader checks. Values are written vector after vector in one continuous stream,
            // five per line.
            int vectorLength = matrix[0].Count;
            // The count written to the header is the number of vectors times the length of the
            // first vector.
            int n = matrix.Count * vectorLength;
            String s = label;
            if (label.Length > 0)
            {
                for (int i = 0; i < 43 - label.Length; ++i)
                {
                    s += " ";
                }
                s += "R   N=" + string.Format("{0,12}", (n)) + "\n";
            }

            int nRest = n % 5;

            int nRows = (n - nRest) / 5;

            // nCol is the position inside the current vector and vectorIndex is the vector being
            // read; together they walk the matrix in row-major order.
            int nCol = 0;
            int vectorIndex = 0;
            double val = 0;
            if (nRows > 0)
            {
                for (int i = 0; i < nRows; ++i)
                {
                    for (int j = 0; j < 5; ++j)
                    {
                        val = matrix[vectorIndex][nCol];
                        s += Math.Abs(val).ToString(
                            val < 0 ? " -0.00000000E+00" : "  0.00000000E+00");
                        
                        // Wraps to the next vector after its last element. For example, two
                        // vectors of 3 give one line with v0[0..2] and v1[0..1], then a final line
                        // with v1[2].
                        if (nCol == vectorLength - 1)
                        {
                            nCol = 0;
                            ++vectorIndex;
                        }
                        else
                        {
                            ++nCol;
                        }
                    }
                    s += "\n";
                }
            }

            // The remainder continues from the same vectorIndex and nCol that the full lines left
            // behind.
            if (nRest > 0)
            {
                for (int i = 0; i < nRest; ++i)
                {
                    val = matrix[vectorIndex][nCol];
                    s += Math.Abs(val).ToString(
                        val < 0 ? " -0.00000000E+00" : "  0.00000000E+00");
                    if (nCol == vectorLength - 1)
                    {
                        nCol = 0;
                        ++vectorIndex;
                    }
                    else
                    {
                        ++nCol;
                    }
                }
                s += "\n";
            }

            return s;
        }

        /// <summary>
        /// Writes one scalar line: the label padded to 43 characters, then "I" and the value
        /// right-aligned in 17 characters. "Charge" with 0 gives a 61-character line. An empty
        /// label returns an empty string.
        /// </summary>
        private String FChkFormat(int val, String label)
        {
            String s = label;
            if (label.Length > 0)
            {
                for (int i = 0; i < 43 - label.Length; ++i)
                {
                    s += " ";
                }
                s += "I" + string.Format("{0,17}", (val)) + "\n";
            }

            return s;
        }

        /// <summary>
        /// Reads the job's punch file and fills the geometry, basis-set arrays and MO coefficient
        /// vectors that MOInFChkFormat writes out.
        /// </summary>
        private bool ParsePunchFileForMOs(
            out List<List<double>> AlphaMOMatrix,
            out List<List<double>> BetaMOMatrix,
            out List<double> PrimitiveExponents,
            out List<double> ContractionCoefficients,
            out List<double> SPContractionCoefficients,
            out List<double> CoordinatesOfEachShell,
            out List<int> ShellTypes,
            out List<int> PrimitiveNumberPerShell,
            out List<int> ShellToAtomMap,
            out int HighestAngularMomentum,
            out int LargestDegreeOfContraction,
            out int PureCartesianDShells,
            out int PureCaresianFShells,
            out List<int> AtomicNumbers,
            out List<double> NuclearCharges,
            out List<double> CurrentCartesianCoordinates
            )
        {
            // Every out value is assigned before any early return so that callers always receive
            // defined values on failure.
            AlphaMOMatrix = null;
            BetaMOMatrix = null;
            PrimitiveExponents = null;
            ContractionCoefficients = null;
            SPContractionCoefficients = null;
            CoordinatesOfEachShell = null;
            ShellTypes = null;
            PrimitiveNumberPerShell = null;
            ShellToAtomMap = null;
            HighestAngularMomentum = 0;
            LargestDegreeOfContraction = 0;
            PureCartesianDShells = 0;
            PureCaresianFShells = 0;
            AtomicNumbers = null;
            NuclearCharges = null;
            CurrentCartesianCoordinates = null;

            // Without a work folder the punch file cannot be located.
            if (driver.workSubFolder == null) return false;

            // The punch file is the job title with a .dat extension inside the work folder.
            String fileName = driver.workSubFolder + "\\" + driver.GetJobTitle() + ".dat";
            if (!File.Exists(fileName))
            {
                return false;
            }

            StreamReader reader = File.OpenText(fileName);
            // Reading starts after this marker; everything before it is skipped.
            if (!TextParser.SearchLine(reader, "START OF -PLTORB- INPUT FILE", true))
            {
                return false;
            }

            String strTemp = reader.ReadLine();
            // Word 1 of the first PLTORB line is the atom count used below.
            int nAtoms = Convert.ToInt32(
                TextParser.GetNthWord(strTemp, 1, ' '));
            // Word 5 is the number of coefficients each $VEC vector must have.
            int nMolecularOrbitals = Convert.ToInt32(
                TextParser.GetNthWord(strTemp, 5, ' '));
            strTemp = reader.ReadLine();

            List<XYZ> CurrentList = new List<XYZ>();
            CurrentCartesianCoordinates = new List<double>();
            // The line read just before this loop is skipped. Each of the next nAtoms lines holds
            // x, y and z at words 1 to 3.
            for (int i = 0; i < nAtoms; ++i)
            {
                strTemp = reader.ReadLine();
                // Each coordinate is scaled by the same factor and stored twice: as an XYZ for the
                // per-shell coordinates and flat in the x, y, z order used by the output section.
                CurrentList.Add(new XYZ(1.889725989 * Convert.ToDouble(TextParser.GetNthWord(strTemp, 1, ' ')),
                    1.889725989 * Convert.ToDouble(TextParser.GetNthWord(strTemp, 2, ' ')),
                    1.889725989 * Convert.ToDouble(TextParser.GetNthWord(strTemp, 3, ' '))));
                CurrentCartesianCoordinates.Add(1.889725989 * Convert.ToDouble(TextParser.GetNthWord(strTemp, 1, ' ')));
                CurrentCartesianCoordinates.Add(1.889725989 * Convert.ToDouble(TextParser.GetNthWord(strTemp, 2, ' ')));
                CurrentCartesianCoordinates.Add(1.889725989 * Convert.ToDouble(TextParser.GetNthWord(strTemp, 3, ' ')));
            }

            // The basis-set data follows the PLOTMOS line.
            if (!TextParser.SearchLine(reader, "PLOTMOS"))
            {
                return false;
            }

            PrimitiveExponents = new List<double>();
            ContractionCoefficients = new List<double>();
            SPContractionCoefficients = new List<double>();
            CoordinatesOfEachShell = new List<double>();
            ShellTypes = new List<int>();
            PrimitiveNumberPerShell = new List<int>();
            ShellToAtomMap = new List<int>();
            // Each atom begins with a line whose word 1 is its shell count, followed by one block
            // per shell.
            for (int i = 0; i < nAtoms; ++i)
            {
                // Reset for each atom, so an S and P pair is only recognised within one atom.
                double prevExponent = 0;

                strTemp = reader.ReadLine();
                int nShells = Convert.ToInt32(
                    TextParser.GetNthWord(strTemp, 1, ' '));
                for (int s = 0; s < nShells; ++s)
                {
                    strTemp = reader.ReadLine();
                    // The shell letter's position in "SPDF" gives the angular momentum 0 to 3; any
                    // other letter fails the parse.
                    char shellIndex = Convert.ToChar(
                        TextParser.GetNthWord(strTemp, 0, ' '));
                    // The largest value seen is kept as the highest angular momentum.
                    int thisType = "SPDF".IndexOf(shellIndex);
                    if (thisType == -1)
                    {
                        return false;
                    }
                    if (thisType > HighestAngularMomentum)
                    {
                        HighestAngularMomentum = thisType;
                    }

                    // Word 1 is the number of primitives and word 2 is the number of coefficient
                    // lines that follow.
                    int thisNumberPrimitivePerShell = Convert.ToInt32(
                        TextParser.GetNthWord(strTemp, 1, ' '));
                    int nContracted = Convert.ToInt32(
                        TextParser.GetNthWord(strTemp, 2, ' '));

                    String strTemp1 = null;
                    // A line containing '>' continues onto the next line, so lines are joined
                    // until one has no '>', and the markers are then removed.
                    do
                    {
                        strTemp = reader.ReadLine();
                        strTemp1 += strTemp;
                    } while (strTemp.IndexOf('>') != -1);

                    String[] strExponent = TextParser.Split(strTemp1.Replace(">", ""), ' ');

                    bool doingSP = false;
                    // A P shell whose first exponent matches the previous shell's within 1e-7 is
                    // merged into that shell instead of being added as a new one.
                    if ((thisType == 1) && (Math.Abs(prevExponent -
                        Convert.ToDouble(strExponent[0])) < 1e-7))
                    {
                        // equivalent exponent
                        doingSP = true;
                        // A shell type of -1 marks the previous shell as a combined S and P shell.
                        ShellTypes[ShellTypes.Count - 1] = -1;
                    }
                    else
                    {
                        // A new shell records its primitive count, type, 1-based atom index and
                        // the atom's coordinates, and may raise the largest degree of contraction.
                        PrimitiveNumberPerShell.Add(thisNumberPrimitivePerShell);
                        if (thisNumberPrimitivePerShell > LargestDegreeOfContraction)
                        {
                            LargestDegreeOfContraction = thisNumberPrimitivePerShell;
                        }
                        ShellTypes.Add(thisType);
                        ShellToAtomMap.Add(i + 1);
                        CoordinatesOfEachShell.Add(CurrentList[i].X);
                        CoordinatesOfEachShell.Add(CurrentList[i].Y);
                        CoordinatesOfEachShell.Add(CurrentList[i].Z);
                    }

                    // Updated after every shell, merged or not, for the next shell's comparison.
                    prevExponent = Convert.ToDouble(strExponent[0]);

                    // Each coefficient line is joined over its '>' continuations in the same way
                    // as the exponents.
                    for (int c = 0; c < nContracted; ++c)
                    {
                        strTemp1 = null;
                        do
                        {
                            strTemp = reader.ReadLine();
                            strTemp1 += strTemp;
                        } while (strTemp.IndexOf('>') != -1);

                        String[] strCoefficient = TextParser.Split(
                            strTemp1.Replace(">", ""), ' ');

                        // For a normal shell, each primitive adds its exponent and coefficient and
                        // a zero P coefficient as a placeholder.
                        for (int p = 0; p < thisNumberPrimitivePerShell; ++p)
                        {
                            if (!doingSP)
                            {
                                PrimitiveExponents.Add(Convert.ToDouble(strExponent[p]));
                                ContractionCoefficients.Add(Convert.ToDouble(strCoefficient[p]));
                                SPContractionCoefficients.Add(0);
                            }
                            else
                            {
                                // For a merged P shell, the P coefficients overwrite the
                                // placeholders of the previous shell's last primitives. For 3
                                // primitives, that is the last three slots of the list.
                                SPContractionCoefficients[SPContractionCoefficients.Count -
                                    thisNumberPrimitivePerShell + p] =
                                    Convert.ToDouble(strCoefficient[p]);
                            }
                        }
                    }
                }
            }

            // MO vectors come from the first $VEC line found after the basis data.
            if (!TextParser.SearchLine(reader, "$VEC", ref strTemp, true))
            {
                return false;
            }
            // Each vector is built across consecutive lines that share the same orbital index.
            int currentOrbital = 1;
            List<double> vector = new List<double>();

            AlphaMOMatrix = new List<List<double>>();
            // The alpha set is filled first, and the switch to beta happens only when the orbital
            // index drops.
            bool doingBeta = false;
            while (true)
            {
                strTemp = reader.ReadLine();
                if (strTemp != null)
                {
                    strTemp = strTemp.TrimEnd(null);
                }
                // The closing line, the first one containing '$', stores the vector in progress
                // and ends the loop.
                if (strTemp.IndexOf('$') != -1)
                {
                    if (doingBeta)
                    {
                        BetaMOMatrix.Add(vector);
                    }
                    else
                    {
                        AlphaMOMatrix.Add(vector);
                    }
                    break;
                }

                // The first three characters hold the orbital index, such as "  1".
                int nIndex = Convert.ToInt32(strTemp.Substring(0, 3));
                // A new index completes the previous vector, which must have exactly the expected
                // number of coefficients.
                if (currentOrbital != nIndex)
                {
                    if (vector.Count != nMolecularOrbitals)
                    {
                        return false;
                    }

                    if (doingBeta)
                    {
                        BetaMOMatrix.Add(vector);
                    }
                    else
                    {
                        AlphaMOMatrix.Add(vector);
                    }

                    // An index lower than the last one, for example 1 after 10, marks the start of
                    // the beta set.
                    if (currentOrbital > nIndex)
                    {
                        BetaMOMatrix = new List<List<double>>();
                        doingBeta = true;
                    }
                    vector = new List<double>();
                    currentOrbital = nIndex;
                }

                // Characters 3 and 4 are skipped, and the rest must be whole 15-character fields,
                // or the parse fails.
                strTemp = strTemp.Substring(5);
                if (strTemp.Length % 15 != 0)
                {
                    return false;
                }
                // Each field is parsed as one coefficient and appended to the current vector.
                for (int i = 0; i < strTemp.Length / 15; ++i)
                {
                    vector.Add(Convert.ToDouble(strTemp.Substring(i * 15, 15)));
                }
            }
            // The punch file is closed only on the successful path through the method.
            reader.Close();

            return true;
        }
        #endregion
    }
}
