/*
 * Provides the base for computed chemical properties. Result asks the driver to run the
 * calculation into a CEXML result. It then either parses the value stored under TagName or returns
 * the whole result XML. For spectra, the Report and Make helpers simulate a plot, through
 * CreatePlot or the driver's lazily created SpectrumSimulator, which the IR/Raman and UV-Vis paths
 * share. They wrap the plot with peak tags in a CDXML document and add it, with text tables, to
 * the results. The nested CubeGenerator reads orbital data from a checkpoint text file and writes
 * one orbital's values on a grid to a cube file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.DriverShared {
    ///<summary>
    /// Defines methods for computing chemical properties.
    ///</summary>
    public abstract class TProperty {
        /// <summary>
        /// The driver runs the calculation in GetCEXML, prefixes TagName, supplies the molecule for
        /// hydrogen averaging and holds the shared spectrum simulator. TagName and
        /// AvarageEquivalentH check it for null; the other members here use it directly.
        /// </summary>
        protected TDriver driver;
        protected const string kHelpMinimization = "Minimize a molecule to get its optimized 3D coordinates.";

        ///<summary>Property name, e.g. Vibrational Frequency</summary>
        public abstract string Name {
            get;
        }

        ///<summary>Property class, as defined in the Chem3DSDK.  Determines valid method of invoking Execute().</summary>
        public abstract PropertyClass Class {
            get;
        }

        /// <summary>
        /// Exposed read-only through the Parameters property as IParameters. The reference is set
        /// once here and never replaced in this class.
        /// </summary>
        protected Parameters parameters = new Parameters();
        /// <summary>
        /// Bounding box written into every spectrum tag built here. It is an instance field, not a
        /// constant, so a subclass can change it before a spectrum is built.
        /// </summary>
        protected string kSpectrumBox = "20 20 470 220";
        /// <summary>
        /// Position of the right-justified title that CdxLabel places in the corner of each
        /// spectrum document.
        /// </summary>
        protected string kSpectrumTitlePos = "470 20";

        ///<summary>Constructs a new property.</summary>
        public TProperty(TDriver _driver) {
            driver = _driver;
        }

        ///<summary>Numeric type, as defined in the Chem3DSDK.  Determines method of invoking Execute().</summary>
        public virtual PropertyNumeric Numeric {
            get {
                // Defaults to object; Result in this class chooses its return form from Class
                // only, not from this value.
                return PropertyNumeric.kObjectProperty;
            }
        }

        ///<summary>Numeric units.   Optional for Integer or Double properties.</summary>
        public virtual string Unit {
            get {
                return null;
            }
        }

        ///<summary>Parameters that are available for this property.</summary>
        public IParameters Parameters {
            get {
                return parameters;
            }
        }

        /// <summary/>
        protected virtual string TagName {
            get {
                // Names the property node that GetInnerText looks for, and the spectrum and block
                // keys written into results. For example, driver "X" and property "Dipole" give
                // "X: Dipole"; with no driver it is just Name.
                if (driver != null) {
                    return driver.Name + ": " + Name;
                }
                return Name;
            }
        }

        ///<summary>
        /// Internal use only.  Receives initial keyword list for add-on driver.  Default implementation
        /// does nothing.
        ///</summary>
        public virtual bool AddPropKeywords(KeywordGroups kgs) {
            // default implementation does nothing
            return false;
        }

        ///<summary>
        ///  Computes the property value on the current molecule, using an optional set of parameters.
        ///  This method invokes the activation protocol using ComputeProperty.
        ///  This method returns the same results as calling Execute directly.
        ///</summary>
        ///<param name="appAgent">
        ///  An App Agent to supply status information and cancel operations.
        ///</param>
        public virtual object ComputeValue(IAppAgent appAgent) {
            // Each call runs a fresh driver computation through Result; nothing is cached in this
            // class between calls.
            return Result(appAgent);
        }

        ///<summary>
        /// This method is called to give the add-on driver a chance to process the current property name
        /// and then return to the ChemDraw ComputeProperty method a value indicating whether it processed
        /// the given property.
        ///</summary>
        ///<param name="args">
        /// This is an object containing the Name, Args and AppAgent parameters from ChemDraw ComputeProperty;
        /// also the Result object and terminate function.
        ///</param>
        ///<param name="results">Should be filled in by this method, on success, with calculation results.</param>
        public virtual bool Reader(TReaderArgs args, CEXML results) {
            // default implementation does nothing
            return false;
        }

        /// <summary>
        /// Grows the buffer only when the string would not fit, to the larger of double the size or
        /// the exact need. For example, length 7 with charPos 5 and a 4-character string becomes
        /// 14, because 9 &gt; 7. charPos ends just past the copied text.
        /// </summary>
        private static void AddToCharBuffer(ref char[] buf, ref int charPos, string str) {
            if (charPos + str.Length > buf.Length) {
                char[] newbuf = new char[Math.Max(buf.Length * 2, charPos + str.Length)];
                for (int i = 0; i < buf.Length; i++) {
                    newbuf[i] = buf[i];
                }
                buf = newbuf;
            }
            for (int i = 0; i < str.Length; i++) {
                buf[charPos++] = str[i];
            }
        }

        /// <summary/>
        protected CEXML GetCEXML(IAppAgent appAgent) {
            CEXML cexml = null;
            // some drivers, like GAMESS, MOPAC etc., actually create the results there and return them under cexml variable
            driver.ComputeProperty(appAgent, this, out cexml);
            return cexml;
        }

        /// <summary/>
        protected string GetInnerText(IAppAgent appAgent) {
            // Returns the text of the first property node whose name attribute equals TagName
            // exactly. It gives null when the result is null or empty, when TagName is empty, or
            // when no node matches.
            CEXML cexml = GetCEXML(appAgent);
            if (cexml != null && !cexml.IsEmpty()) {
                string tagName = TagName;
                if (tagName != null && tagName.Length > 0) {
                    XmlNodeList nds = cexml.SelectProperties();
                    for (int i = 0; i < nds.Count; i++) {
                        XmlNode nd = nds[i];

                        // Nodes without a name attribute are skipped, so they never cause a null
                        // dereference here.
                        if (nd.Attributes["name"] != null && nd.Attributes["name"].Value == tagName) {
                            return nd.InnerText;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary/>
        protected double ConvertToValue(IAppAgent appAgent) {
            double val = 0;
            string res = GetInnerText(appAgent);
            if (res != null && res.Length > 0) {
                try {
                    val = Convert.ToDouble(res);
                }
                catch {
                    val = 0;
                }
            }
            else {
                // no value present in the results - throw an exception
                throw new Exception("Calculation failed - type not supported, failed on this molecule or possible licence error!");
            }
            return val;
        }

        /// <summary/>
        protected object Result(IAppAgent appAgent) {
            // Integer, real, vector and thermodynamic classes return a boxed double from
            // ConvertToValue, so they throw when no value is stored under TagName. Every other
            // class runs the computation separately and returns the whole result XML string, or
            // null when the result is empty.
            switch (Class) {
                case PropertyClass.kInteger:
                case PropertyClass.kReal:
                case PropertyClass.kVector:
                case PropertyClass.Thermodynamic:
                    return ConvertToValue(appAgent);
                default:
                    break;
            }

            CEXML cexml = GetCEXML(appAgent);
            if (cexml == null || cexml.IsEmpty()) {
                return null;
            }
            return cexml.Xml();
        }

        /// <summary>Adds each positive peak to the plot, spreading it over the neighbouring points.</summary>
        protected void OverlapPeaks(SortedDictionary<double, double> peaks, double[] plot, double xspace, int plotStart, int overlapwid, double sharpness) {
            // Peaks are visited in ascending position. Any peak of zero or negative height, and
            // any peak whose point falls outside the array, is skipped together with its spread.
            SortedDictionary<double, double>.Enumerator e = peaks.GetEnumerator();
            while (e.MoveNext()) {
                double height = e.Current.Value;
                if (height > 0) {
                    // Maps a position to an array index: with spacing 0.002 and plotStart 500, a
                    // peak at 1.2 lands at 600 - 500 = 100. Convert.ToInt32 rounds to nearest,
                    // with halves going to even.
                    int pos = Convert.ToInt32(e.Current.Key / xspace) - plotStart;
                    int len = plot.Length;
                    if (pos >= 0 && pos < len) {
                        plot[pos] += height;
                        for (int i = 1; i <= overlapwid; i++) {
                            // The weight is (cos((i/w)^sharpness · π) + 1) / 2, which reaches 0 at
                            // i = w. A small sharpness keeps even near neighbours low: w = 10,
                            // sharpness 0.025 and i = 1 give about 0.0077. With w = 0 the loop
                            // does not run and only the centre point grows.
                            double factor = (Math.Cos(Math.Pow((double)i / (double)overlapwid, sharpness) * Math.PI) + 1) / 2;
                            double spread = height * factor;
                            if (pos + i < len) {
                                plot[pos + i] += spread;
                            }
                            if (pos - i >= 0) {
                                plot[pos - i] += spread;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Creates a plot of the peaks; startPos receives the x position of the first point.</summary>
        protected double[] CreatePlot(SortedDictionary<double, double> peaks, double resolution, double overlapwid, double sharpness, ref double startPos, double minEndPos) {
            // Returns null for no peaks or for more than 50000 points. Otherwise the array spans
            // the peaks plus overlapwid on each side, padded to multiples of 100 points, and
            // startPos is overwritten with the x value of index 0.
            if (peaks.Count == 0) {
                return null;
            }
            SortedDictionary<double, double>.Enumerator e = peaks.GetEnumerator();
            e.MoveNext();
            // A negative startPos means none was given, so the lowest peak is used. A non-negative
            // startPos is kept even if it lies above that peak. endPos is the highest key, raised
            // to minEndPos if it is smaller.
            double firstPos = startPos;
            double lastPos = e.Current.Key;
            if (firstPos < 0) {
                firstPos = lastPos;
            }
            while (e.MoveNext()) {
                lastPos = e.Current.Key;
            }
            double endPos = lastPos;
            if (endPos < minEndPos) {
                endPos = minEndPos;
            }

            int startIdx;
            if (firstPos > 0) {
                // firstPos minus the spread, clamped at 0, becomes a point index moved down to a
                // multiple of 100, or a full 100 lower when it already is one. For firstPos 1.2,
                // overlapwid 0.02 and resolution 0.002: 590 becomes 500, and startPos becomes 1.0.
                startIdx = Convert.ToInt32((firstPos > overlapwid ? firstPos - overlapwid : 0) / resolution);
                if (startIdx % 100 == 0) {
                    startIdx -= 100;
                }
                else {
                    startIdx -= startIdx % 100;
                }
            }
            else {
                // A firstPos of exactly 0 also takes this branch. In C# the remainder of a
                // negative index is zero or negative, and this branch subtracts 100 minus that
                // remainder.
                startIdx = Convert.ToInt32((firstPos - overlapwid) / resolution);
                if (startIdx % 100 == 0) {
                    startIdx -= 100;
                }
                else {
                    startIdx -= 100 - startIdx % 100;
                }
            }
            startPos = resolution * startIdx;

            // The end is moved up past endPos plus the spread in the same way. 7.3 plus 0.02 over
            // 0.002 gives 3660, raised to 3700, so with startIdx 500 the plot has 3201 points.
            int endIdx = Convert.ToInt32((endPos + overlapwid) / resolution);
            if (endIdx % 100 == 0) {
                endIdx += 100;
            }
            else {
                endIdx += 100 - endIdx % 100;
            }

            int count = endIdx - startIdx + 1;
            if (count > 50000) {
                return null;
            }
            double[] plot = new double[count];
            for (int i = 0; i < count; i++) {
                plot[i] = 0;
            }
            // The spread width is passed as a point count: 0.02 over 0.002 gives 10 points on each
            // side.
            OverlapPeaks(peaks, plot, resolution, startIdx, Convert.ToInt32(overlapwid / resolution), sharpness);
            return plot;
        }

        /// <summary> partial override of TProperty to simulate Trans%/wavenumbers for IR  and intensity/wavenumbers for raman spectra</summary>
        /// <param name="freqs">frequencies and intensities</param>
        /// <param name="vectorDict">vibration movement information</param>
        /// <param name="isIR">show IR or Raman vibrational analysis</param>
        /// <param name="results">CEXML result</param>
        ///<seealso cref="T:LanveTec.EvneRex.DriverShared.TProperty" />

        protected bool ReportIRSpectrum(SortedDictionary<double, double> freqs, SortedDictionary<double, string> vectorDict, bool isIR,
                CEXML results) {
            // Returns false and writes nothing when freqs is empty. Otherwise it returns true
            // after adding the species table, plus a vectors property when vectorDict was given,
            // even if the spectrum itself was withheld.
            bool bReported = false;
            string vibrationalVectorStr = null;

            if (freqs.Count > 0) {
                // make vibrational vector report string if greater than 1 freq.
                if (vectorDict != null) {
                    vibrationalVectorStr = MakeIRVibVectorReport(freqs, vectorDict);
                }
                SortedDictionary<double, double>.Enumerator e = freqs.GetEnumerator();
                e.MoveNext();
                double firstFreqEntry = e.Current.Key;
                // Keys are sorted, so a negative first key means at least one negative frequency.
                // In that case only an info-level message is added instead of the spectrum.
                if (firstFreqEntry < 0) {
                    results.AddError("Cannot produce " + Name + " because the geometry is not at a stationary point! (one or more negative frequency detected)", CEXML.ErrorLevel.kInfo);
                }
                else {
                    string tag = MakeIRRamanSpectrum(freqs, isIR);
                    results.AddSpectrum(TagName, MakeCDXDoc(driver, tag, vibrationalVectorStr));
                }

                // report IR species
                string reportstr = null;
                if (isIR) {

                    // Include transmittance calculation when reporting, which uses the max(intensity) as a divisor...
                    reportstr = "Transmittance (%)     Wavenumbers\r\n-----------------     -----------";

                    // Each table row scales its intensity against the largest one: intensities 50
                    // and 200 give 75.00 and 0.00. If no intensity exceeds 0, every row reads 100.
                    double maxIntensity = 0;
                    foreach (KeyValuePair<double, double> pair in freqs) {
                        double intensity = pair.Value;
                        if (maxIntensity < intensity) {
                            maxIntensity = intensity;
                        }
                    }

                    foreach (KeyValuePair<double, double> pair in freqs) {
                        firstFreqEntry = pair.Key;
                        double intensity = pair.Value;
                        intensity = (maxIntensity == 0 ? 100 : (1 - intensity / maxIntensity) * 100);
                        // Rows are right-aligned in 16-character columns, with transmittance to
                        // two decimals and wavenumber to four.
                        reportstr += "\r\n" + intensity.ToString("0.00").PadLeft(16) + firstFreqEntry.ToString("0.0000").PadLeft(16);
                    }
                    reportstr += "\r\n";
                }
                else {

                    // The Raman table prints raw intensities to four decimals in a 12-character
                    // column, with no scaling.
                    reportstr = "   Intensity     Wavenumbers\r\n------------   -------------";
                    foreach (KeyValuePair<double, double> pair in freqs) {
                        firstFreqEntry = pair.Key;
                        double intensity = pair.Value;
                        reportstr += "\r\n" + intensity.ToString("0.0000").PadLeft(12) + firstFreqEntry.ToString("0.0000").PadLeft(16);
                    }
                }
                if (reportstr != null) {
                    // Both branches above set reportstr, so the Species property is added whenever
                    // freqs is non-empty.
                    results.AddMolProperty(Name + " Species", reportstr);
                }
                if (vibrationalVectorStr != null) {
                    results.AddMolProperty(Name + " Vectors", vibrationalVectorStr);
                }
                bReported = true;
            }
            return bReported;
        }

        /// <summary>
        /// Writes one line per vector entry in ascending key order, as {frequency:intensity:vector
        /// text}.
        /// </summary>
        private string MakeIRVibVectorReport(SortedDictionary<double, double> freqs, SortedDictionary<double, string> vectorDict)
        {
            string vectorStr = "";
            foreach (KeyValuePair<double, string> st in vectorDict) {
                double freq = st.Key;
                bool isImaginary = (st.Value.IndexOf("True") > -1);
                // A vector value containing "True" marks an imaginary mode, whose intensity is
                // stored under the negated frequency: a mode listed at 120.5 is looked up as
                // -120.5. The indexer throws KeyNotFoundException if that key is absent.
                double val = freqs[(isImaginary ? -1 : 1) * freq];
                vectorStr += "{" + freq.ToString() + ":" + val.ToString() + ":" + st.Value + "}" + "\r\n";
            }
            return vectorStr;
        }

        /// <summary>
        /// Builds the spectrum tag from a plot made by the driver's shared simulator. IR is shown
        /// as transmittance of the plot, Raman as raw plot intensity. It returns null when the
        /// simulator gives no plot.
        /// </summary>
        private string MakeIRRamanSpectrum(SortedDictionary<double, double> freqs, bool usetransmittance)
        {
            string spectrumTag = null;
            double xlow = -1;
            double xspacing = -1;
            // The simulator is created here only when the driver has none, as the IR/Raman type.
            // MakeUVVisSpectrum creates it as the UV type under the same rule, so whichever runs
            // first on such a driver sets the type both then use.
            if (driver.spectrumSimulator == null)
            {
                driver.spectrumSimulator = new SpectrumSimulator(SpectrumSimulationSpType.kIRRaman);
            }
            SpectrumSimulator sim = driver.spectrumSimulator;
            // The frequencies pass through ConvertInputToUnit with wavenumbers as the argument
            // whenever the simulator works in another unit. The peak tags below then use the
            // converted keys.
            if (sim.energyUnits != SpectrumSimulationEnergyUnits.kWaveNumber)
            {
                freqs = sim.ConvertInputToUnit(freqs, SpectrumSimulationEnergyUnits.kWaveNumber);
            }

            // xspacing and xlow start at -1 and are passed by ref. Whatever CreatePlotConv leaves
            // in them is written as XSpacing and XLow.
            double[] plot = sim.CreatePlotConv(freqs, sim.energyUnits, ref xspacing, ref xlow, 0, 0);

            string xAxisLabel = null;
            string xType = null;

            // Labels follow the simulator's unit. Any other unit leaves both null, so nothing
            // follows XType= and XAxisLabel= in the tag.
            switch (sim.energyUnits)
            {
                case SpectrumSimulationEnergyUnits.kEv:
                    xAxisLabel = "\"Energy (eV)\"";
                    xType = "\"eV\"";
                    break;
                case SpectrumSimulationEnergyUnits.kNm:
                    xAxisLabel = "\"Wavelength (nm)\"";
                    xType = "\"Wavelength\"";
                    break;
                case SpectrumSimulationEnergyUnits.kWaveNumber:
                    xAxisLabel = "\"Energy (cm-1)\"";
                    xType = "\"Wavenumbers\"";
                    break;
                default: break;
            }

            if (plot != null)
            {
                if (usetransmittance)
                {
                    string strPlot = null;

                    // Transmittance is taken against the plot's own maximum: points 0, 2 and 4
                    // become 100, 50 and 0. Values are joined with a leading space and formatted
                    // to at most two decimals.
                    double maxIntensity = plot[0];
                    for (int ii = 1; ii < plot.Length; ii++)
                    {
                        if (maxIntensity < plot[ii]) { maxIntensity = plot[ii]; }
                    }
                    for (int ii = 0; ii < plot.Length; ii++)
                    {
                        double val = 100.0 * (1.0 - plot[ii] / maxIntensity);
                        strPlot = strPlot + " " + val.ToString("0.##");
                    }
                    spectrumTag = "<spectrum XType=" + xType + " YType=\"Transmittance\" Class=\"Infrared\" XAxisLabel=" + xAxisLabel + " YAxisLabel=\"Transmittance (%)\" BoundingBox=\"" + kSpectrumBox + "\"";
                    spectrumTag += " XSpacing=\"" + xspacing.ToString() + "\"" + " XLow=\"" + xlow.ToString() + "\"" + ">\r\n";
                    spectrumTag += strPlot + "\r\n";
                }
                else
                {
                    string strPlot = null;
                    for (int ii = 0; ii < plot.Length; ii++)
                    {
                        double val = plot[ii];
                        strPlot = strPlot + " " + val.ToString("0.##");
                    }

                    spectrumTag = "<spectrum XType=" + xType + " YType=\"Intensity\" Class=\"Raman\" XAxisLabel=" + xAxisLabel + " YAxisLabel=\"Intensity\" BoundingBox=\"" + kSpectrumBox + "\"";
                    spectrumTag += " XSpacing=\"" + xspacing.ToString() + "\"" + " XLow=\"" + xlow.ToString() + "\"" + ">\r\n";
                    spectrumTag += strPlot + "\r\n";
                }

                // One assignment tag follows for each peak with positive intensity, placed at its
                // key in the units the plot uses.
                SortedDictionary<double, double>.Enumerator e = freqs.GetEnumerator();
                while (e.MoveNext() == true)
                {
                    if (e.Current.Value > 0.0)
                    {
                        spectrumTag += SpectrumPeak(e.Current.Key);
                    }
                }
                spectrumTag += "</spectrum>\r\n";
            }
            return spectrumTag;
        }



        /// <summary>
        /// Turns per-atom shifts into a plot with peak tags. It returns null when CreatePlot gives
        /// no plot, for example when the range would need more than 50000 points.
        /// </summary>
        private string MakeNMRSpectrum(SortedDictionary<int, double> ppms, double resolution, double overlapwid) {
            string spectrumTag = null;

            // Build a grouped ppms list; the value in the dictionary being
            // the count of peaks at that ppm.
            SortedDictionary<double, double> grouppedPpms = new SortedDictionary<double, double>();

            // Counts atoms per distinct shift, so equal shifts add up in height: {1: 7.26, 2:
            // 7.26, 3: 2.1} gives {2.1: 1, 7.26: 2}. Grouping uses exact double equality, so
            // values averaged by AvarageEquivalentH, being identical, merge into one peak.
            SortedDictionary<int, double>.Enumerator ee = ppms.GetEnumerator();
            while (ee.MoveNext()) {
                double ppm = ee.Current.Value;

                if (grouppedPpms.ContainsKey(ppm)) {
                    grouppedPpms[ppm] = (grouppedPpms[ppm] + 1);
                }
                else {
                    grouppedPpms[ppm]  = 1;
                }
            }

            // create the plot
            double startPos = -10000;
            // startPos -10000 is negative, so CreatePlot starts from the lowest shift and writes
            // back the real start. Sharpness 0.025 keeps the spread narrow, and minEndPos 3 makes
            // the axis reach at least 3 ppm.
            double[] plot = CreatePlot(grouppedPpms, resolution, overlapwid, 0.025, ref startPos, 3);

            if (plot != null) {
                // output the x,y pairs 
                string strPlot = null;
                for (int ii = 0; ii < plot.Length; ii++) {
                    double val = plot[ii];
                    strPlot = strPlot + " " + val.ToString("0.####");
                }
                // XSpacing is the resolution itself and XLow the start that CreatePlot wrote back.
                // Peak tags use the grouped shifts, one per distinct value.
                spectrumTag = "<spectrum XType=\"PartsPerMillion\" YType=\"Unknown\" Class=\"NMR\" XAxisLabel=\"PPM\" YAxisLabel=\"Unknown\" BoundingBox=\"" + kSpectrumBox + "\"";
                spectrumTag += " XSpacing=\"" + resolution.ToString() + "\"" + " XLow=\"" + startPos.ToString() + "\"" + ">\r\n";
                spectrumTag += strPlot;
                // output the peaks
                SortedDictionary<double, double>.Enumerator e = grouppedPpms.GetEnumerator();
                while (e.MoveNext() == true) {
                    if (e.Current.Value > 0.0) {
                        spectrumTag += SpectrumPeak(e.Current.Key);
                    }
                }
                spectrumTag += "</spectrum>\r\n";
            }
            return spectrumTag;
        }

        // partial override of TProperty to simulate UV/Vis spectrum
        // param1: excitedstates - SortedDictionary of excited states
        protected string MakeUVVisSpectrum(SortedDictionary<double, ExcitedState> excitedstates) {
            // The simulator is created lazily under the same rule as in MakeIRRamanSpectrum, here
            // with the UV type.
            if (driver.spectrumSimulator == null) {
                driver.spectrumSimulator = new SpectrumSimulator(SpectrumSimulationSpType.kUV);
            }
            SpectrumSimulator sim = driver.spectrumSimulator;
            // States arrive in nanometres and are converted only when the simulator uses another
            // unit. The peak tags below use the converted energies too.
            excitedstates = ConvertUnitIfNeeded(excitedstates, SpectrumSimulationEnergyUnits.kNm);

            SortedDictionary<double, double> stepSpectrum = new SortedDictionary<double, double>();
            foreach (KeyValuePair<double, ExcitedState> entry in excitedstates)
            {
                // Only energy and intensity feed the plot. SortedDictionary.Add throws
                // ArgumentException if two states share an energy.
                stepSpectrum.Add(entry.Value.energy, entry.Value.intensity);
            }

            string spectrumTag = null;
            double xlow = -1;
            double xspacing = -1;

            // xspacing and xlow come back by ref and are written as XSpacing and XLow, as in
            // MakeIRRamanSpectrum.
            double[] plot = sim.CreatePlotConv(stepSpectrum, sim.energyUnits, ref xspacing, ref xlow, -1, 0);

            if (plot != null)
            {
                // Seven characters per point fits a value such as " 0.1234". Longer values grow
                // the buffer through AddToCharBuffer, so all values land in one char array rather
                // than being joined string by string.
                char[] plotChars = new char[plot.Length * 7];
                int charPos = 0;
                for (int ii = 0; ii < plot.Length; ii++)
                {
                    double val = plot[ii];
                    string strVal = " " + val.ToString("0.####");
                    AddToCharBuffer(ref plotChars, ref charPos, strVal);
                }
                string strPlot = new string(plotChars, 0, charPos);

                string xAxisLabel = null;
                string xType = null;

                switch (sim.energyUnits)
                {
                    case SpectrumSimulationEnergyUnits.kEv:
                        xAxisLabel = "\"Energy (eV)\"";
                        xType = "\"eV\"";
                        break;
                    case SpectrumSimulationEnergyUnits.kNm:
                        xAxisLabel = "\"Wavelength (nm)\"";
                        xType = "\"Wavelength\"";
                        break;
                    case SpectrumSimulationEnergyUnits.kWaveNumber:
                        xAxisLabel = "\"Energy (cm-1)\"";
                        xType = "\"Wavenumbers\"";
                        break;
                    default: break;
                }

                spectrumTag = "<spectrum XType=" + xType + " YType=\"Absorptivity\" Class=\"UVVis\" XAxisLabel=" + xAxisLabel + " YAxisLabel=\"Absorptivity\" BoundingBox=\"" + kSpectrumBox + "\"";
                spectrumTag += " XSpacing=\"" + xspacing.ToString() + "\"" + " XLow=\"" + xlow.ToString("0.##") + "\"" + ">\r\n";
                spectrumTag += strPlot + "\r\n";
                SortedDictionary <double, TProperty.ExcitedState>.Enumerator e = excitedstates.GetEnumerator();
                while (e.MoveNext() == true)
                {
                    if (e.Current.Value.intensity > 0.0)
                    {
                        // Only states with positive intensity are tagged. States with fromMO below
                        // 999 get the tag that carries oscillator strength and orbital labels; the
                        // rest get a position-only tag.
                        spectrumTag += (e.Current.Value.fromMO < 999 ? SpectrumPeak(e.Current.Value) : SpectrumPeak(e.Current.Value.energy));
                    }
                }
                spectrumTag += "</spectrum>\r\n";
            }
            return spectrumTag;
        }

        /// <summary>
        /// Returns the same dictionary when the units already match. Otherwise it returns a new one
        /// keyed by converted energy, with intensity and orbitals copied. Two states converting to
        /// one energy make Add throw. The caller must have set driver.spectrumSimulator first.
        /// </summary>
        private SortedDictionary<double, ExcitedState> ConvertUnitIfNeeded(SortedDictionary<double, ExcitedState> input,
            SpectrumSimulationEnergyUnits inputUnits)
        {
            SpectrumSimulator sim = driver.spectrumSimulator;
            if (sim.energyUnits == inputUnits)
            {
                return input;
            }
            SortedDictionary<double, ExcitedState> output = new SortedDictionary<double, ExcitedState>();
            SortedDictionary<double, ExcitedState>.Enumerator e = input.GetEnumerator();
            while (e.MoveNext() == true)
            {
                double newenergy = sim.ConvertEnergyToUnit(e.Current.Value.energy, inputUnits);
                ExcitedState state = new ExcitedState(newenergy, e.Current.Value.intensity, e.Current.Value.fromMO, e.Current.Value.toMO);
                output.Add(newenergy, state);
            }
            return output;
        }

        ///<summary>
        ///Make a CDXML doc with the title and spectrum with the structure features annotated.
        ///</summary>
        ///<param name="driver">Driver.</param>
        ///<param name="tag">ChemDraw annotation (i.e. the spectrum with info on the spectral features).</param>
        ///<param name="IRVectorDict">IR spectral features vectors.</param>
        protected string MakeCDXDoc(TDriver driver, string tag, string IRVectorDict) {
            // Builds the document as a string in fixed order: XML header, title label, spectrum
            // tag, optional IR vectors, then the closing page and root. CreationProgram combines
            // the driver name with GlobalConstants.FileVersion.
            string cdxml = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n";
            cdxml += "<!DOCTYPE CDXML SYSTEM \"http://www.lanvetec.com/xml/cdxml.dtd\">\r\n";
            cdxml += "<CDXML CreationProgram=\"" + driver.Name + " " + GlobalConstants.FileVersion + "\">\r\n<page>\r\n";
            cdxml += CdxLabel(Name);                                                   // draw property title in corner

            // Appending a null tag adds nothing in C#, so a failed plot still yields a document
            // holding only the title.
            cdxml += tag;
            if (IRVectorDict != null) {
                cdxml += "<IRVectors>" + IRVectorDict + "</IRVectors>\r\n";
            }
            cdxml += "</page></CDXML>\r\n";
            return cdxml;
        }

        private string SpectrumPeak(double pos) {
            // Formats the position to at most two decimals with a trailing comma: 1234.567 gives
            // "1234.57,".
            return "<objecttag TagType=\"String\" Name=\"/CS/CD/assign\" Value=\"" + pos.ToString("0.##") + ",\" Tacking=\"Yes\" Persistent=\"Yes\" PositioningType=\"auto\"/>\r\n";
        }

        private string SpectrumPeak(ExcitedState est) {
            // Orbitals are written relative to HOMO and LUMO: fromMO -2 gives HOMO-2 and toMO 1
            // gives LUMO+1. A fromMO of 0 or more gives plain HOMO, and a toMO of 0 or less plain
            // LUMO. Energy uses two decimals and oscillator strength five.
            return "<objecttag TagType=\"String\" Name=\"/CS/CD/assign\" Value=\"" + est.energy.ToString("0.##")
                            + "\" Osc=\"" + est.intensity.ToString("0.#####")
                            + "\" FromMO=\"" + "HOMO" + (est.fromMO >= 0 ? "" : est.fromMO.ToString())
                            + "\" ToMO=\"" + "LUMO" + (est.toMO > 0 ? "+" + est.toMO.ToString() : "")
                            + "\" Tacking=\"Yes\" Persistent=\"Yes\" PositioningType=\"auto\"/>\r\n";
        }

        private string CdxLabel(string caption) {
            // Places the caption as it is, right-justified at kSpectrumTitlePos, in 12-point text.
            return "<t p=\"" + kSpectrumTitlePos + "\" Justification=\"Right\" Z=\"1\"><s size=\"12\">" + caption + "</s></t>";
        }

        // partial overrides of TProperty to make NMR spectra annotations
        protected bool ReportNMRSpectrum(SortedDictionary<int, double> ppms, double nmrref, bool isH1, bool avgH, CEXML results) {
            // for misc spectrum, output the ppms, with ppm relative to TMS if nmrref specified
            if (ppms.Count > 0) {
                // With a positive reference each value becomes reference minus value: reference
                // 31.9 and value 24.5 give 7.4. The caller's dictionary is changed in place. A
                // reference of 0 or below leaves the values as given.
                if (nmrref > 0) {
                    int[] iKeys = new int[ppms.Count];
                    // Keys are copied first so that no value is written while the key collection
                    // is being enumerated.
                    ppms.Keys.CopyTo(iKeys, 0);
                    foreach (int p in iKeys) {
                        ppms[p] = nmrref - ppms[p];
                    }
                }
                // include propname and value in CEXML output
                try {
                    // Averaging runs after the reference shift. Any exception it throws is
                    // swallowed, and whatever groups were already averaged stay averaged.
                    if (avgH) {
                        AvarageEquivalentH(ppms);
                    }
                }
                catch { }

                // Adds one block property per atom key, in ascending key order, to two decimals.
                // The spectrum is then built from these same, possibly averaged, values.
                CEXML.IBlock block = results.AddBlock(TagName);
                SortedDictionary<int, double>.Enumerator e = ppms.GetEnumerator();
                while (e.MoveNext() == true) {
                    int atomAssignment = e.Current.Key;
                    double ppm = e.Current.Value;
                    block.AddProperty(atomAssignment, ppm.ToString("0.##"));
                }

                // Proton spectra use 0.002 ppm points with a 0.02 ppm spread, 10 points each side.
                // Others use 0.02 ppm points and no spread, so each peak is a single point.
                double resolution = (isH1 ? 0.002 : 0.02);
                double overlapwid = (isH1 ? 10 * resolution : 0);
                string tag = MakeNMRSpectrum(ppms, resolution, overlapwid);
                results.AddSpectrum(TagName, MakeCDXDoc(driver, tag, null));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the shifts in each group from GroupBondedAtoms("H") with the group mean, but
        /// only when every atom in the group has a shift. It does nothing without a driver or
        /// molecule.
        /// </summary>
        private void AvarageEquivalentH(SortedDictionary<int, double> ppms) {
            if (driver != null && driver.Molecule != null) {
                Molecule mol = driver.Molecule;
                Dictionary<Atom, int> orderAtAtom = new Dictionary<Atom, int>();
                SortedDictionary<int, double>.Enumerator ppmsItr = ppms.GetEnumerator();
                while (ppmsItr.MoveNext()) {
                    int order = ppmsItr.Current.Key;
                    // Keys are 1-based atom numbers, while NthAtom takes a 0-based index. Atoms it
                    // cannot find are left out of the map.
                    Atom a = mol.NthAtom(order - 1);
                    if (a != null) {
                        orderAtAtom.Add(a, order);
                    }
                }

                Dictionary<Atom, List<Atom>> relatives = mol.GroupBondedAtoms("H");
                if (relatives != null && relatives.Count > 0) {

                    Dictionary<Atom, List<Atom>>.Enumerator relationItr = relatives.GetEnumerator();
                    while (relationItr.MoveNext()) {
                        List<Atom> relations = relationItr.Current.Value;
                        if (relations.Count > 1) { //nonterminal i.e. not equivalent (them selves)
                            double sum = 0;
                            List<int> ppmOrders = new List<int>();
                            // The first atom without a shift ends this loop early, leaving
                            // ppmOrders shorter than the group, so the check below skips that
                            // group.
                            foreach (Atom a in relations) {
                                int order;
                                if (!orderAtAtom.TryGetValue(a, out order))
                                    break;
                                ppmOrders.Add(order);
                                // Indexing ppms throws when the order is absent.
                                sum += ppms[order];

                            }

                            if ((ppmOrders.Count == relations.Count)) {
                                // A group of three with 0.9, 1.0 and 1.1 becomes 1.0 for each.
                                sum = sum / ppmOrders.Count;
                                foreach (int order in ppmOrders) {
                                    ppms[order] = sum;
                                }
                            }

                        }
                    }
                }
            }
        } //end AvarageEquivalentH()

        /// <summary>
        /// Holds one transition. energy is the plot x value and peak position, intensity is the
        /// peak height and oscillator strength, and fromMO and toMO are the orbital offsets
        /// SpectrumPeak writes.
        /// </summary>
        public struct ExcitedState {
            public double energy;
            public double intensity;
            public int toMO;
            public int fromMO;

            /// <summary>
            /// Arguments come in from-then-to order, the reverse of the field declaration order.
            /// </summary>
            public ExcitedState(
            double wl, double osc, int iFrom, int iTo)
            {
                energy = wl;
                intensity = osc;
                fromMO = iFrom;
                toMO = iTo;
            }
        }

        /// <summary>
        /// Evaluates one molecular orbital on a regular grid and writes it as a cube file. Generate
        /// parses the checkpoint text with ParseFCHK, which builds basis functions through
        /// AddContractedSet. Each grid value is the sum of orbital coefficient times basis function
        /// value. BasisFuntionType picks Cartesian Gaussian or radial Slater functions for the
        /// whole parse.
        /// </summary>
        protected class CubeGenerator {
            /// <summary>
            /// slater and GAMESS are aliases carrying the same values as kRadialSlater and
            /// kCartesianGaussian.
            /// </summary>
            public enum BasisType { kCartesianGaussian, kRadialSlater,
                slater = kRadialSlater, // 008
                GAMESS = kCartesianGaussian, // 009
            };
            BasisType BasisFuntionType;
            XYZ GridOrigin;
            XYZ GridVec;

            /// <summary>
            /// A sum of primitives on a fixed centre that share one set of powers. Each primitive
            /// is weighted by its contraction coefficient and evaluated at the point shifted by
            /// Center.
            /// </summary>
            class ContractedBasisFuntion
            {
                private XYZ Center; //The XYZ Coord to center this contracted function at
                private List<KeyValuePair<double, PrimitiveBasisFunction>> Contraction; //The Gaussian primitives that make up this contracted function
                private int I, J, K; //Polynomial powers for computing product x^I*y^J*z^K
                private BasisType Type;

                public ContractedBasisFuntion(XYZ center, int i, int j, int k, BasisType type)
                {
                    Center = center;
                    Type = type;
                    I = i;
                    J = j;
                    K = k;
                    Contraction = new List<KeyValuePair<double, PrimitiveBasisFunction>>(); //Start with an empty contraction, but add primitives later
                }

                /// <summary>
                /// Primitives take this function's I, J, K and type, so they are added only after
                /// construction, in shell order.
                /// </summary>
                public void AddPrimitive(double contrCoef, double exponent)
                {
                    PrimitiveBasisFunction prim = new PrimitiveBasisFunction(exponent, I, J, K, Type);
                    Contraction.Add(new KeyValuePair<double, PrimitiveBasisFunction>(contrCoef, prim));
                }

                public double ValueAtPoint(XYZ point)
                {
                    double value = 0.0;
                    List<KeyValuePair<double, PrimitiveBasisFunction>>.Enumerator ptr = Contraction.GetEnumerator();
                    while(ptr.MoveNext() == true)
                    {
                        value += ptr.Current.Key * ptr.Current.Value.ValueAtPoint(point - Center);
                    }
                    return value;
                }

            } //end ContractedBasisFunction

            /// <summary>
            /// One normalised primitive whose constant is computed once in the constructor. The
            /// three integers are Cartesian powers for Gaussians and N, L, M for Slater functions;
            /// the other triple stays 0.
            /// </summary>
            class PrimitiveBasisFunction
            {
                private BasisType Type;
                private double Exponent;
                private double NormalizationConstant;
                private int XPower, YPower, ZPower; //Cartesian Power
                private int N, L, M; //Slater orbital power

                public PrimitiveBasisFunction(double exponent, int i, int j, int k, BasisType type)
                {
                    Exponent = exponent;
                    Type = type;
                    
                    switch (Type)
                    {
                        case BasisType.kCartesianGaussian:
                            XPower = i;
                            YPower = j;
                            ZPower = k;
                            break;
                        case BasisType.kRadialSlater:
                            N = i;
                            L = j;
                            M = k;
                            break;
                    }
                    
                    NormalizationConstant = Normalize();
                }

                /// <summary>
                /// Each table is indexed directly. Cartesian powers above 4, or a Slater N above 6,
                /// run past its end and throw.
                /// </summary>
                private double Normalize()
                {
                    double normconstant = 0.0;

                    switch (Type)
                    {
                        case BasisType.kCartesianGaussian:
                            {
                                double[] ofactorial = new double[] { 1.0, 1.0, 3.0, 15.0, 105.0 };
                                // Depends on the exponent and the power sum, divided by table
                                // entries looked up for each single power. For example, powers 2,
                                // 0, 0 divide by 3 × 1 × 1.
                                normconstant = Math.Pow(2.0 * Exponent / Math.PI, 0.75) * Math.Sqrt(Math.Pow(4.0 * Exponent, XPower + YPower + ZPower) / (ofactorial[XPower] * ofactorial[YPower] * ofactorial[ZPower]));
                                break;
                            }
                        case BasisType.kRadialSlater:
                            {
                                double[] factorial = new double[] { 1.0, 1.414213562, 4.898979486, 26.83281573, 200.798406368, 1904.940943967, 21886.105181142 };
                                normconstant = Math.Pow(2.0 * Exponent, N + 0.5) / factorial[N];
                                break;
                            }
                    }

                    return normconstant;
                }

                /// <summary>
                /// The point is already relative to the centre. Gaussian: constant × x^i y^j z^k ×
                /// exp(-exponent r²). Slater: constant × r^(N-1) × exp(-exponent r) × the real
                /// spherical harmonic for L and M.
                /// </summary>
                public double ValueAtPoint(XYZ point)
                {
                    double value = 0.0;
                    switch (Type)
                    {
                        case BasisType.kCartesianGaussian:
                            value = NormalizationConstant * Math.Pow(point.X, XPower) * Math.Pow(point.Y, YPower) * Math.Pow(point.Z, ZPower) * Math.Exp((-1.0 * Exponent) * Math.Pow(point.Length(), 2.0));
                            break;
                        case BasisType.kRadialSlater:
                            double r = point.Length();
                            value = NormalizationConstant * Math.Pow(r, N - 1) * Math.Exp(-1.0 * Exponent * r) * NormalizedRealSphericalHarmonicsAt(r, point);
                            break;
                    }

                    return value;
                }

                /// <summary>
                /// Handles L 0 to 2 only; any other L, or an M outside the listed cases, gives 0
                /// and so a zero function. For p functions, M -1, 0 and 1 pick x, z and y; for d
                /// functions, M -2 to 2 pick the five shapes as labelled.
                /// </summary>
                private double NormalizedRealSphericalHarmonicsAt(double r, XYZ point)
                {
                    double realspharm = 0.0;

                    switch (L)
                    {
                        case 0: //s orbital (no p-s mix) -- ignore M
                            realspharm = 0.5 * Math.Sqrt(1.0 / Math.PI);
                            break;
                        case 1:
                            switch (M)
                            {
                                case -1: //px orbital
                                    realspharm = Math.Sqrt(0.238732414637843) * point.X / r;
                                    break;
                                case 0: //pz orbital
                                    realspharm = Math.Sqrt(0.238732414637843) * point.Z / r;
                                    break;
                                case 1: //py orbital
                                    realspharm = Math.Sqrt(0.238732414637843) * point.Y / r;
                                    break;
                            }
                            break;
                        case 2:
                            switch (M) 
                            {
                                case -2: // dxy
                                    realspharm = 0.5 * Math.Sqrt(4.7746482927568605) * point.X * point.Y * Math.Pow(r, -2);
                                    break;
                                case -1: // dyz
                                    realspharm = 0.5 * Math.Sqrt(4.7746482927568605) * point.Y * point.Z * Math.Pow(r, -2);
                                    break;
                                case 0:  // dz2
                                    realspharm = 0.25 * Math.Sqrt(1.5915494309189535) * Math.Pow(r, -2) * (2.0 * Math.Pow(point.Z, 2) - Math.Pow(point.X, 2) - Math.Pow(point.Y, 2));
                                    break;
                                case 1:  // dxz
                                    realspharm = 0.5 * Math.Sqrt(4.7746482927568605) * point.X * point.Z * Math.Pow(r, -2);
                                    break;
                                case 2:  // dx2-y2
                                    realspharm = 0.25 * Math.Sqrt(4.7746482927568605) * (Math.Pow(point.X, 2) - Math.Pow(point.Y, 2)) * Math.Pow(r, -2);
                                    break;
                            }
                            break;
                    }

                    return realspharm;
                }

            } //end primitiveBasisFunction

            /// <summary>
            /// GridVec holds the box extents along x, y and z from GridOrigin. Its X component also
            /// sets the spacing used in Generate.
            /// </summary>
            public CubeGenerator(BasisType type, XYZ gridOrigin, XYZ gridVec) {
                BasisFuntionType = type;
                GridOrigin = gridOrigin;
                GridVec = gridVec;
            }

            /// <summary>
            /// Returns false if parsing fails or if iMO points into a beta set that is absent.
            /// Otherwise it overwrites cubeFile and returns true. res is the number of steps across
            /// the x extent.
            /// </summary>
            public bool Generate(int iMO, string fchkFile, string cubeFile, int res) {
                List<ContractedBasisFuntion> basis;
                List<List<double>> AlphaMOMatrix, BetaMOMatrix;
                List<XYZ> geom;
                if (ParseFCHK(fchkFile, out geom, out basis, out AlphaMOMatrix, out BetaMOMatrix) == false) {
                    return false;
                }

                //iMO is 1-based. AlphaMOMatrix and BetaMOMatrix are 0-based
                bool isAlpha = true;
                // Indices past the alpha count select beta orbitals: with 50 alpha orbitals, iMO
                // 53 becomes beta orbital 3, read from BetaMOMatrix[2]. The file header records
                // the adjusted index.
                if(iMO > AlphaMOMatrix.Count) {
                    isAlpha = false;
                    if(BetaMOMatrix == null) {
                        return false;
                    }
                    iMO = iMO - AlphaMOMatrix.Count;
                }

                if(File.Exists(cubeFile) == true) {
                    File.Delete(cubeFile);
                }

                StreamWriter writer = new StreamWriter(cubeFile);
                // One spacing serves all three axes, so y and z get as many points as fit at the x
                // spacing.
                double increment = GridVec.X / Convert.ToDouble(res);

                // figure out how many steps to divide the grid into  
                int nPointX = Convert.ToInt32((GridVec.X / increment));
                // Point counts round to nearest, then add one if more than a third of a step is
                // left over. An extent of 6.7 with spacing 0.5 gives 13, with 0.2 > 0.167 left
                // over, so 14 points.
                if(GridVec.X - nPointX * increment > increment / 3.0) {
                    nPointX++;
                }
                int nPointY = Convert.ToInt32((GridVec.Y / increment));
                if(GridVec.Y - nPointY * increment > increment / 3.0) {
                    nPointY++;
                }
                int nPointZ = Convert.ToInt32((GridVec.Z / increment));
                if(GridVec.Z - nPointZ * increment > increment / 3.0) {
                    nPointZ++;
                }

                // write the header of the cube file  
                writer.WriteLine(" [No Title] ");
                writer.WriteLine(" MO coefficients ");
                // In the cube format a negative atom count marks orbital data and announces the
                // orbital line written after the atom records.
                writer.WriteLine("{0} {1} {2} {3}", (-1 * geom.Count).ToString(), GridOrigin.X.ToString(), GridOrigin.Y.ToString(), GridOrigin.Z.ToString());
                writer.WriteLine("{0} {1} {2} {3}", nPointX.ToString(), increment.ToString(), 0, 0);
                writer.WriteLine("{0} {1} {2} {3}", nPointY.ToString(), 0, increment.ToString(), 0);
                writer.WriteLine("{0} {1} {2} {3}", nPointZ.ToString(), 0, 0, increment.ToString());

                // calculate all grid points 
                List<XYZ> gridPoints = CalculateGridPoints(nPointX, nPointY, nPointZ, increment, GridOrigin);

                // one line per atom
                for (int i = 0; i < geom.Count; i++)
                {
                    // Each atom record is written as an empty line.
                    writer.WriteLine();
                }
  
                //write MO info to cube file  
                writer.WriteLine(string.Format("{0,5}", 1) + string.Format("{0,5}", iMO));

                //For the end MOs we want first read from the Alpha matrix, then begin reading from the Beta matrix. 
                List<double> MO = isAlpha ? AlphaMOMatrix[iMO - 1] : BetaMOMatrix[iMO - 1];  //N.B. MOs are indexed 1 to N and matrices are 0 to N-1
                List<XYZ>.Enumerator ptr = gridPoints.GetEnumerator();
                // Gives the coefficient count per orbital, taken from the alpha set. The basis
                // list must hold at least that many functions, and beta rows are read with the
                // same count.
                int nBasisFuncs = AlphaMOMatrix[0].Count; //all column lengths are the same so use the first one

                //calculate value at each grid point and append to string
                while (ptr.MoveNext() == true) //Loop over the grid points
                {
                    double value = 0.0;
                    for(int i = 0; i < nBasisFuncs; i++) //Evaluate the MO for each basis fucntion and build up the total value
                    {
                        value += MO[i] * basis[i].ValueAtPoint(ptr.Current);
                    }
                    // Writes one value per line, in the order CalculateGridPoints produced the
                    // points.
                    writer.WriteLine(value);
                }
                writer.Close();

                return true;
            } //End Generate

            /// <summary>
            /// Builds points with x in the outer loop and z innermost, so z varies fastest,
            /// matching the order Generate writes values. The total is nPointX × nPointY × nPointZ,
            /// with each coordinate advanced by adding the increment.
            /// </summary>
            private List<XYZ> CalculateGridPoints(int nPointX, int nPointY, int nPointZ, double increment, XYZ lowerLeft) {
                // contains all grid points passed back  
                List<XYZ> gridPointList = new List<XYZ>();

                double curX = lowerLeft.X;

                for (int i = 0; i < nPointX; i++)
                {
                    double curY = lowerLeft.Y;

                    for (int j = 0; j < nPointY; j++)
                    {
                        double curZ = lowerLeft.Z;

                        for (int k = 0; k < nPointZ; k++)
                        {
                            gridPointList.Add(new XYZ(curX, curY, curZ));
                            curZ += increment;
                        }

                        curY += increment;
                    }

                    curX += increment;
                }

                return gridPointList;
            } //End CalculateGridPoints

            /// <summary>
            /// Reads labelled sections through one forward-only reader, so the labels must appear
            /// in the file in the order searched here. A missing or miscounted required section
            /// returns false, with out values left as set so far. Beta sections are optional, and
            /// their absence leaves BetaMOMatrix null.
            /// </summary>
            private bool ParseFCHK(string fchkFile, out List<XYZ> geom, out List<ContractedBasisFuntion> basis, out List<List<double>> AlphaMOMatrix, out List<List<double>> BetaMOMatrix) 
            {
                geom = null;
                basis = null;
                AlphaMOMatrix = null;
                BetaMOMatrix = null;

                if (File.Exists(fchkFile) == false)
                {
                    return false;
                }

                StreamReader SR = File.OpenText(fchkFile);
                List<double> vec;
                if (fchkList(SR, out vec, "Current cartesian coordinates") == false)
                {
                    return false;
                }
                geom = new List<XYZ>();
                // Coordinates come as flat x, y, z triples; integer division ignores any trailing
                // partial triple.
                for (int i = 0; i < vec.Count / 3; i++)
                {
                    geom.Add(new XYZ(vec[3 * i], vec[3 * i + 1], vec[3 * i + 2]));
                }

                List<int> shelltypes, nPrimPerShell, atomMap, atomNos;
                List<double> exponents, coefs, spcoefs, spcenters;
                if (fchkList(SR, out shelltypes, "Shell types") == false ||
                    fchkList(SR, out nPrimPerShell, "Number of primitives per shell") == false ||
                    fchkList(SR, out exponents, "Primitive exponents") == false ||
                    fchkList(SR, out coefs, "Contraction coefficients") == false ||
                    fchkList(SR, out spcoefs, "P(S=P) Contraction coefficients") == false ||
                    fchkList(SR, out spcenters, "Coordinates of each shell") == false ||
                    fchkList(SR, out atomNos, "Atomic numbers") == false ||
                    fchkList(SR, out atomMap, "Shell to atom map") == false) {
                    return false;
                }

                SR.ReadLine();

                int nShells = shelltypes.Count;
                basis = new List<ContractedBasisFuntion>();
                int iCenter = 0;

                int iPrim = 0;
                // iPrim walks the flat primitive arrays and iCenter the flat shell-centre
                // coordinates, three per shell. Shell types other than -1 serve directly as the
                // angular number L. Atom map entries are 1-based.
                for (int i = 0; i < nShells; i++)
                {
                    if (shelltypes[i] != -1)
                    {
                        AddContractedSet(ref basis, coefs.GetRange(iPrim, nPrimPerShell[i]), exponents.GetRange(iPrim, nPrimPerShell[i]), new XYZ(spcenters[iCenter], spcenters[iCenter + 1], spcenters[iCenter + 2]), shelltypes[i], atomNos[atomMap[i] - 1], BasisFuntionType);
                    }
                    else // sp shell
                    {
                        // An sp shell adds an s set (L 0) from the ordinary coefficients and a p
                        // set (L 1) from the P(S=P) coefficients, both sharing the exponents and
                        // centre.
                        AddContractedSet(ref basis, coefs.GetRange(iPrim, nPrimPerShell[i]), exponents.GetRange(iPrim, nPrimPerShell[i]), new XYZ(spcenters[iCenter], spcenters[iCenter + 1], spcenters[iCenter + 2]), 0, atomNos[atomMap[i] - 1], BasisFuntionType);
                        AddContractedSet(ref basis, spcoefs.GetRange(iPrim, nPrimPerShell[i]), exponents.GetRange(iPrim, nPrimPerShell[i]), new XYZ(spcenters[iCenter], spcenters[iCenter + 1], spcenters[iCenter + 2]), 1, atomNos[atomMap[i] - 1], BasisFuntionType);
                    }

                    // For example, a shell of 3 primitives starting at iPrim 6 uses entries 6 to 8
                    // and leaves iPrim at 9.
                    iCenter += 3;
                    iPrim += nPrimPerShell[i];
                }

                if (fchkList(SR, out vec, "Alpha Orbital Energies") == false) 
                {
                    return false;
                }
                // The orbital count is taken from the number of alpha orbital energies.
                int nMO = vec.Count;

                if (fchkList(SR, out vec, "Alpha MO coefficients") == false)
                {
                    return false;
                }
                // Coefficients are stored orbital by orbital: 10 orbitals and 100 coefficients
                // give 10 per orbital, and row 2 is vec[20..29].
                int nMats = vec.Count / nMO;
                AlphaMOMatrix = new List<List<double>>();
                for (int i = 0; i < nMO; i++)
                {
                    AlphaMOMatrix.Add(vec.GetRange(i * nMats, nMats));
                }

                // When beta energies are found, the beta coefficients are split per orbital the
                // same way as the alpha ones.
                if (fchkList(SR, out vec, "Beta Orbital Energies")) //UHF case
                {
                    nMO = vec.Count;

                    fchkList(SR, out vec, "Beta MO coefficients");
                    nMats = vec.Count / nMO;
                    BetaMOMatrix = new List<List<double>>();
                    for (int i = 0; i < nMO; i++)
                    {
                        BetaMOMatrix.Add(vec.GetRange(i * nMats, nMats));
                    }
                }

                SR.Close();
                return true;
            } //End ParseFChk

            // auxiliary function that read the FCHK integer sets based on their labels 
            bool fchkList(StreamReader SR, out List<int> result, string label) {
                result = null;

                string line = "";
                if(!TextParser.SearchLine(SR, label, ref line, true)) {
                    return false;
                }

                int res = Convert.ToInt32(TextParser.GetLastWord(line, ' '));
                result = new List<int>();

                line = SR.ReadLine();
                // The first line not beginning with a space ends the list, and that line has
                // already been read from the stream.
                while(line[0] == ' ') {
                    string[] words = TextParser.Split(line, ' ');
                    foreach(string word in words) {
                        result.Add(Convert.ToInt32(word));
                    }
                    line = SR.ReadLine();
                }

                if(result.Count != res) {
                    result = null;
                    return false;
                }

                return true;
            } //End fchkList

            // auxiliary function that read the FCHK double sets based on their labels 
            bool fchkList(StreamReader SR, out List<double> result, string label) {
                result = null;


                string line = "";
                if(!TextParser.SearchLine(SR, label, ref line, true)) {
                    return false;
                }

                int res = Convert.ToInt32(TextParser.GetLastWord(line, ' '));
                result = new List<double>();

                line = SR.ReadLine();
                while(line != null && line[0] == ' ') {
                    string[] words = TextParser.Split(line, ' ');
                    foreach(string word in words) {
                        result.Add(Convert.ToDouble(word));
                    }
                    line = SR.ReadLine();
                }

                if(result.Count != res) {
                    result = null;
                    return false;
                }

                return true;
            } //End fchkList

            /// <summary>
            /// Appends one contracted function per component of an L shell, each carrying every
            /// primitive of the shell. It returns false only when no Slater principal number is
            /// found, in which case nothing is added.
            /// </summary>
            bool AddContractedSet(ref List<ContractedBasisFuntion> basis, List<double> coefs, List<double> exponents, XYZ center, int L, int atomicNumber, BasisType type) {

                //The values in these arrays correspond to the begin and end positions of each of the L-function shells in the master
                //list of all basis functions
                int[] cartShellsizes    = new int[] { 1, 3, 6, 10};
                // Cartesian L selects a run of rows in CartesianPowers: L 1 is 3 rows from row 1,
                // L 2 is 6 rows from 4, and L 3 is 10 rows from 10. Spherical L 2 is 5 entries
                // from index 4 of RealSphericalPowers, giving M -2 to 2.
                int[] cartShellstart    = new int[] { 0, 1, 4, 10};
                int[] sphShellsize      = new int[] { 1, 3, 5};
                int[] sphShellstart     = new int[] { 0, 1, 4, 9};
                
                int[,] CartesianPowers  = new int[,] { {0, 0, 0},  //s
                                                       {1, 0, 0},  //px
                                                       {0, 1, 0},  //py
                                                       {0, 0, 1},  //pz
                                                       {2, 0, 0},  //dxx
                                                       {0, 2, 0},  //dyy
                                                       {0, 0, 2},  //dzz
                                                       {1, 1, 0},  //dxy
                                                       {1, 0, 1},  //dxz
                                                       {0, 1, 1},  //dyz
                                                       {3, 0, 0},  //fxxx
                                                       {0, 3, 0},  //fyyy
                                                       {0, 0, 3},  //fzzz
                                                       {2, 1, 0},  //fxxy
                                                       {2, 0, 1},  //fxxz
                                                       {1, 2, 0},  //fxyy
                                                       {0, 2, 1},  //fyyz
                                                       {1, 0, 2},  //fxzz
                                                       {0, 1, 2},  //fyzz
                                                       {1, 1, 1}}; //fxyz
                int[] RealSphericalPowers  = new int[] { 0, -1, 0, 1, -2, -1, 0, 1, 2};

                int start = 0, span = 0, nPower = 0;
                switch(type) {
                    case BasisType.kCartesianGaussian:
                        span = cartShellsizes[L];
                        start = cartShellstart[L];
                        break;
                    case BasisType.kRadialSlater:
                        span = sphShellsize[L];
                        start = sphShellstart[L];
                        // Slater functions also need a principal number N from GetNForPM6, looked
                        // up by the atom's atomic number and L.
                        nPower = GetNForPM6(atomicNumber, L);
                        if (nPower < 0) { return false; }
                        break;
                        
                }
 


                for (int i = 0; i < span; i++)
                {
                    ContractedBasisFuntion cbf = null;
                    switch(type) {
                        case BasisType.kCartesianGaussian:
                            cbf = new ContractedBasisFuntion(center, CartesianPowers[start + i, (int)XYZ.axes.kXAxis], CartesianPowers[start + i, (int)XYZ.axes.kYAxis], CartesianPowers[start + i, (int)XYZ.axes.kZAxis], type);
                            break;
                        case BasisType.kRadialSlater:
                            cbf = new ContractedBasisFuntion(center, nPower, L, RealSphericalPowers[start + i], type);
                            break;
                    }

                    // coefs[j] pairs with exponents[j] by position; both lists come from the same
                    // shell slice.
                    for(int j = 0; j < exponents.Count; j++) { //This may break if the order of the prims is off.  
                        cbf.AddPrimitive(coefs[j], exponents[j]);
                    }

                    basis.Add(cbf);
                }

                return true;
            } //End AddContractedSet

            /// <summary>
            /// Looks up row atomNo - 1 and column l, so atomNo 6 with l 1 reads row 5, column 1. It
            /// returns -1 for atomNo outside 1 to the table length or l above 2. Entries of 0 are
            /// returned as they are.
            /// </summary>
            private int GetNForPM6(int atomNo, int l) {
                int[,] principalNumbers = new int[,] {  { 1, 0, 0 },
                                                        { 1, 2, 0 },
                                                        { 2, 2, 0 },
                                                        { 2, 2, 0 },
                                                        { 2, 2, 0 },
                                                        { 2, 2, 0 },
                                                        { 2, 2, 0 },
                                                        { 2, 2, 0 },
                                                        { 2, 2, 0 },
                                                        { 3, 2, 0 },
                                                        { 3, 3, 0 },
                                                        { 3, 3, 0 },
                                                        { 3, 3, 3 },
                                                        { 3, 3, 3 },
                                                        { 3, 3, 3 },
                                                        { 3, 3, 3 },
                                                        { 3, 3, 3 },
                                                        { 4, 3, 0 },
                                                        { 4, 4, 0 },
                                                        { 4, 4, 0 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 3 },
                                                        { 4, 4, 0 },
                                                        { 4, 4, 0 },
                                                        { 4, 4, 0 },
                                                        { 4, 4, 4 },
                                                        { 4, 4, 4 },
                                                        { 4, 4, 4 },
                                                        { 5, 4, 0 },
                                                        { 5, 5, 0 },
                                                        { 5, 5, 0 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 4 },
                                                        { 5, 5, 0 },
                                                        { 5, 5, 0 },
                                                        { 5, 5, 0 },
                                                        { 5, 5, 5 },
                                                        { 5, 5, 5 },
                                                        { 5, 5, 5 },
                                                        { 6, 5, 0 },
                                                        { 6, 6, 0 },
                                                        { 6, 6, 0 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 5 },
                                                        { 6, 6, 0 },
                                                        { 6, 6, 0 },
                                                        { 6, 6, 0 },
                                                        { 6, 6, 0 } };
                if (atomNo < 1 || atomNo > principalNumbers.GetLength(0) || l > 2)
                {
                    return -1;
                }

                return principalNumbers[atomNo - 1, l];

            } //End GetNForPM6
        } //End CubeGenerator
    }
}
