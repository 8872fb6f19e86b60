/*
 * Base for grid-based surface properties. It builds the keyword groups that make the program print
 * a property on a 3-D grid, then converts that printout into a cube file listed in the results.
 * AddPropKeywords merges user keywords, sets control entries and writes the $GRID group from the
 * Bounds and Resolution parameters. ReadSurface is called by subclasses with a section heading. It
 * reads the atom list, the grid definition and the values, in that order, then writes a temporary
 * cube file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.GamessDriver
{
    internal abstract class Surface : GamessProperty
    {
        public Surface(Driver driver)
            : base(driver)
        {
            // Each surface carries three parameters, read back by name in AddPropKeywords:
            // Resolution as the grid spacing, Keywords as extra input text and Bounds as two
            // corner points.
            parameters.Add(new LanveTec.EvneRex.DriverShared.Parameter("Resolution", "0.1",ParameterType.Number, "Surface resolution."));
            parameters.Add(new LanveTec.EvneRex.DriverShared.Parameter("Keywords", "",ParameterType.String, "Reserved."));
            parameters.Add(new LanveTec.EvneRex.DriverShared.Parameter("Bounds", "",ParameterType.String, "Reserved."));
        }

        public override PropertyClass Class { get { return PropertyClass.Surface;}}

        public string HelpString
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Copies the text after the first occurrence of group into a new group of that name,
        /// padded with spaces. Tokens are split on spaces until one equals Driver.kEND or the text
        /// runs out. Each token splits at its first '=' into name and value; a token without '='
        /// gets a null value. For example, group G with s "G A=1 B" gives A with "1" and B with
        /// null.
        /// </summary>
        private void ParseKeywords(string s, string group, KeywordGroups kgs)
        {
            int index = s.IndexOf(group);
            if ( index >=0 )
            {
                KeywordGroup kg = kgs.Create(' ' + group + ' ', Driver.kENDCrLf);
                s = s.Substring(index + group.Length).Trim();

                while ( s.Length > 0 )
                {
                    index = s.IndexOf(' ');
                    string nameString = null;
                    // Leading spaces were trimmed, so a space is found past index 0 unless none
                    // remains, and then the last token takes the rest of s.
                    if ( index > 0 ) 
                    {
                        nameString = s.Substring(0, index);
                        s = s.Substring(index+1).Trim();
                    }
                    else
                    {
                        nameString = s;
                        s = "";
                    }
                    if ( nameString == Driver.kEND )
                        break;
                    
                    index = nameString.IndexOf('=');
                    string valueString = null;
                    if ( index > 0 )
                    {
                        valueString = nameString.Substring(index+1).Trim();
                        nameString = nameString.Substring(0, index);
                    }
                    
                    kg.Create(nameString, valueString);
                }
            }
        }

        /// <summary>
        /// Steps run in a fixed order, and a failed later check returns false after earlier groups
        /// are already in kgs. Bounds must read "x,y,z~x,y,z" with three numbers per corner, and
        /// each coordinate of the second corner must exceed that of the first.
        /// </summary>
        public override bool AddPropKeywords(KeywordGroups kgs)
        {
            IParameter keywordsProperty = this.parameters.Which("Keywords");
            if ( keywordsProperty != null )
            {
                string keywordsString = keywordsProperty.Value.ToString();
                if ( keywordsString.Length > 0 )
                {
                    ParseKeywords(keywordsString, Driver.kCONTRL, kgs);
                    ParseKeywords(keywordsString, Driver.kBASIS,kgs);
                }
            }
            
            // These control entries are set for every surface request, before the Bounds and
            // Resolution checks run.
            KeywordGroup contrk = kgs.Create(Driver.kCONTRL1, Driver.kENDCrLf);
            contrk.Overwrite("NOSYM", "1");
            contrk.Overwrite("COORD", "UNIQUE");

            IParameter boundsProperty = parameters.Which("Bounds");
            if ( boundsProperty == null ) 
                return false;
            string[] boundsStrings = TextParser.Split(boundsProperty.Value.ToString(), '~');
            if ( boundsStrings.Length != 2 )
                return false;
            string[] origins = TextParser.Split(boundsStrings[0], ',');
            string[] ends = TextParser.Split(boundsStrings[1], ',');
            if ( origins.Length != 3 || ends.Length != 3 )
                return false;
            double origin_x = TextParser.ToDouble(origins[0]);
            double origin_y = TextParser.ToDouble(origins[1]);
            double origin_z = TextParser.ToDouble(origins[2]);
            double end_x = TextParser.ToDouble(ends[0]);
            double end_y = TextParser.ToDouble(ends[1]);
            double end_z = TextParser.ToDouble(ends[2]);
            // The smallest extent over the three axes drives both the validity check and the grid
            // size; for bounds 0,0,0~4,5,6 it is 4.
            double minLength = Math.Min(Math.Min(end_x - origin_x, end_y - origin_y), end_z - origin_z);
            if ( minLength <= 0 ) return false;

            IParameter resolutionProperty = parameters.Which("Resolution");
            if ( resolutionProperty == null ) return false;
            // The resolution is parsed as a double, so fractional values such as the default "0.1"
            // pass the next check.
            double resolution = TextParser.ToDouble(resolutionProperty.Value.ToString());
            if ( resolution <= 0 ) return false;

            KeywordGroup surfaceKeywords = kgs.Create(" $GRID ", Driver.kENDCrLf);
            surfaceKeywords.Create("ORIGIN(1)", origin_x + " " + origin_y + " "+ origin_z);
            // XVEC holds the full extent from the origin to the end corner, so 0,0,0~4,5,6 gives
            // "4 5 6"; YVEC is all zeros.
            surfaceKeywords.Create("XVEC(1)", (end_x-origin_x) + " " + (end_y-origin_y) + " " + (end_z-origin_z));
            surfaceKeywords.Create("YVEC(1)", "0.0, 0.0, 0.0");
            surfaceKeywords.Create("UNITS", "ANGS");

            // Twice the smallest extent over the spacing: an extent of 4 with resolution 0.1 gives
            // 80.
            double size = minLength / resolution * 2;
            if ( size == 0 )
                size = 0.1;
            surfaceKeywords.Create("SIZE", size.ToString());

            return true;
        }

        /// <summary>
        /// Replaces, in place, each occurrence of oldC in data with newC.
        /// </summary>
        private void ReplaceChar(char[] data, char oldC, char newC)
        {
            for ( int i = 0; i < data.Length; i++ )
            {
                if ( data[i] == oldC )
                    data[i] = newC;
            }
        }
        
        private bool WriteGridData(string visfile, StreamWriter sw)
        {
            return true;
        }

        /// <summary>
        /// Repeats a heading search: "Files written:" when filekey is "_MO_", otherwise "File
        /// written:". After each hit it collects the following trimmed lines that are longer than
        /// six characters, end in ".vis" and contain filekey past their first character. It stops
        /// at the first hit that yields any file and returns null when none does.
        /// </summary>
        private List<string> SearchVisFiles(LineReader lr, string filekey)
        {
            List<string> visFiles = new List<string>();
            while ( lr.SearchLine((filekey == "_MO_") ? "Files written:" : "File written:") )
            {
                string line = lr.ReadLine();
                if ( line != null ) line = line.Trim();
                while ( line != null && line.Length > 6 && line.Substring(line.Length - 4, 4) == ".vis" && line.IndexOf(filekey) > 0 )
                {
                    visFiles.Add(line);
                    line = lr.ReadLine();
                    if ( line != null ) line = line.Trim();
                }
                if ( visFiles.Count > 0 ) break;
            }
            return visFiles.Count > 0 ? visFiles : null;
        }

        /// <summary>
        /// Reads an atom table that follows a "geometry:" line. Three lines are skipped, the next
        /// must be a header naming atom, x, y and z, and each line after it up to a blank one must
        /// have exactly four words. A label is cut before its first digit after the first
        /// character, so "C12" becomes "C", and is looked up in PeriodTable. A malformed line or
        /// unknown element returns 0, with geom keeping the lines built so far.
        /// </summary>
        private int ReadGeometry(ReaderArgs args, out string geom )
        {
            int atomCount = 0;
            geom = null;
            
            FileStream fs = args.OutStream.BaseStream as FileStream;
            if ( fs != null )
            {
                RLineReader rlr = new RLineReader(fs);
                if ( rlr.SearchLine("geometry:", true) )
                {
                    LineReader lr = rlr.GetLineReader();
                    lr.ReadLine();
                    lr.ReadLine();
                    lr.ReadLine();
                    string line = lr.ReadLine();
                    if ( line != null && line.IndexOf("atom") >=0 && line.IndexOf('x')>0 && line.IndexOf('y')>0 && line.IndexOf('z')>0 )
                    {
                        while ( true)
                        {
                            line = lr.ReadLine();
                            if ( line == null ) break;
                            line = line.Trim();
                            if ( line.Length == 0 ) break;
                    
                    
                            string[] words = TextParser.Split(line);
                            if ( words.Length != 4 )
                                return 0;
                        
                            atomCount ++;
                    
                            line = words[0];
                            for ( int j = 1 ; j < line.Length; j ++ )
                            {
                                if ( line[j] >= '0' && line[j] <= '9' )
                                {
                                    words[0] = line.Substring(0, j);
                                    break;
                                }
                            }

                   
                            PeriodTable.Element element = PeriodTable.GetElement(words[0]);
                            if ( element == null )
                                return 0;
                            int atomicNumber = element.AtomicNumber;

                            line = atomicNumber.ToString();
                            // Each atom line is the atomic number repeated as an integer and as a decimal,
                            // followed by x, y and z.
                            geom += (line + " " + line + ".0 " + words[1] + " " + words[2] + " " + words[3] + "\r\n");
                        }
                    }
                }
            }
            return atomCount;
        }

        /// <summary>
        /// Reads the coordinate table that follows the Bohr-units atom heading, provided the next
        /// line carries the charge and X, Y, Z column titles. Each row drops its first word, the
        /// atom label. It is then written as its charge converted to an integer and padded to five
        /// characters, followed by the rest of the row. So "C 6.0 0.0 0.0 1.2" becomes "6    6.0
        /// 0.0 0.0 1.2". Reading stops at a blank line or end of input.
        /// </summary>
        private int ReadGeometry(LineReader lr, out string geom )
        {
            int atomCount = 0;
            geom = null;
            
            string cartesianKey = "ATOM      ATOMIC                      COORDINATES (BOHR)";
            if ( lr.SearchLine(cartesianKey) )
            {
                cartesianKey = lr.ReadLine();
                if ( cartesianKey.IndexOf("CHARGE         X                   Y                   Z") >= 0 )
                {
                    cartesianKey = lr.ReadLine();
                    if ( cartesianKey != null )
                        cartesianKey = cartesianKey.Trim();
                        while ( cartesianKey != null && cartesianKey.Length > 0 ) 
                        {
                            int spaceIndex = cartesianKey.IndexOf(' ');
                            if ( spaceIndex >= 0 )
                                cartesianKey = cartesianKey.Substring(spaceIndex).Trim();
                            int charge = Convert.ToInt32(TextParser.ToDouble(TextParser.GetNthWord(cartesianKey, 0, ' ')));
                            geom += (charge.ToString().PadRight(5) + cartesianKey + "\n");
                            atomCount ++;
                            cartesianKey = lr.ReadLine();
                            if ( cartesianKey != null )
                                cartesianKey = cartesianKey.Trim();
                        }
                }
            }
            return atomCount;
        }

        /// <summary>
        /// Returns false at once for an empty or null heading or for output not backed by a
        /// FileStream. After the GRID3D heading one line is skipped. The next three lines must
        /// split into four, two and four words, and the first word of each is never used. After
        /// surfkey, afterlines lines are skipped and the next line must name both (BOHR) and (A.U.)
        /// before the values.
        /// </summary>
        protected bool ReadSurface(ReaderArgs args, string surfkey, int afterlines, CEXML results)
        {
            
            if ( surfkey == null || surfkey.Length == 0 ) return false;

            bool ret = false;
            if ( args == null || args.OutStream == null ) return false;
            FileStream fs = args.OutStream.BaseStream as FileStream;
            if ( fs == null ) return false;

            // One reader serves the geometry, grid and value searches, which are made one after
            // another in that order.
            LineReader lr = new LineReader(fs);

            string geom = null;
            int atomCount = ReadGeometry(lr, out geom);
            if ( atomCount <= 0 || geom == null )
                return false;

            if ( lr.SearchLine("INPUT DEFINING PLOTTING GRID3D") == false )
                return false;
            
            lr.ReadLine();
            
            string[] origins = TextParser.Split(lr.ReadLine());
            string[] sizes = TextParser.Split(lr.ReadLine());
            string[] ends = TextParser.Split(lr.ReadLine());
            if ( origins.Length != 4 || sizes.Length != 2 || ends.Length != 4 )
                return false;

            if ( lr.SearchLine(surfkey) )
            {
                for ( int i = 0; i < afterlines; i++ )
                {
                    lr.ReadLine();
                }

                string line = lr.ReadLine();
                if ( line.IndexOf("(BOHR)") > 0 && line.IndexOf("(A.U.)") > 0 )
                {
                    string filename = Path.GetTempFileName();
                    StreamWriter sw = new StreamWriter(filename);
                    sw.WriteLine("[Cube file from GAMESS]");
                    sw.WriteLine(Name);

                    // The header follows the cube layout: two title lines, then the atom count
                    // with the origin, then for each axis a count followed by a step vector.
                    // ends[1..3] fill the count slots and sizes[1] is the step on the diagonal,
                    // giving x, y and z axes with equal spacing.
                    sw.WriteLine("{0} {1} {2} {3}", atomCount, origins[1], origins[2], origins[3]);
                    sw.WriteLine("{0} {1} {2} {3}", ends[1], sizes[1], 0, 0);
                    sw.WriteLine("{0} {1} {2} {3}", ends[2], 0, sizes[1], 0);
                    sw.WriteLine("{0} {1} {2} {3}", ends[3], 0, 0, sizes[1]);
                    // Each atom line in geom already ends with a line break, so it is written
                    // unchanged.
                    sw.Write(geom);
                    
                    // Each value line must be at least 55 characters long, and only its last word
                    // is written; the first shorter line or the end of input ends the grid data.
                    while ( line != null )
                    {
                        line = lr.ReadLine();
                        if ( line == null || line.Length < 55 ) 
                            break;
                        line = TextParser.GetLastWord(line, ' ');
                        sw.WriteLine(line);
                    }

                    // The file is closed before its path is recorded; the cubesurface node carries
                    // TagName as kind and the temporary file path.
                    sw.Close();

                    Dictionary<string, string> ht = new Dictionary<string, string>();
                    ht.Add("kind", TagName);
                    ht.Add("filename", filename);
                    results.AddNode("cubesurface", null, ht);

                    ret = true;
                }
            }
            return ret;
        }

    }
}
