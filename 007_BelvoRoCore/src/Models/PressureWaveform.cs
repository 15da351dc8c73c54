/*
 * Keeps one named pressure trace as parallel arrays of crank angle, raw ADC counts, electrical
 * values and bar values, and reads and writes such traces as XML. The static loaders parse
 * PressureWaveform elements into (name, X, Y) tuples rather than instances, while SaveToXml writes
 * instances back in that format, using crank angle as X and bar as Y. On an instance,
 * SetCrankAngle sets the angle axis and sizes the value arrays. Each Update method then takes one
 * of ADC, electrical or bar and has a PressureWaveformScaling fill in the other two. Whole-array
 * changes raise WaveformChanged and single-point changes raise WaveformValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
    public sealed class PressureWaveform
    {
        #region Events
        /// <summary>
        /// Raised by the Name setter on every assignment, even when the value is unchanged; the
        /// constructors set the field directly and raise nothing.
        /// </summary>
        public event EventHandler<EventArgs> NameChanged;
        /// <summary>
        /// Raised by SetCrankAngle and by the three whole-array Update methods after the arrays are
        /// written, whether or not their length changed.
        /// </summary>
        public event EventHandler<EventArgs> WaveformChanged;
        /// <summary>
        /// Raised by the per-index Update methods, and only when the index passed the range check.
        /// </summary>
        public event EventHandler<EventArgs> WaveformValueChanged;
        #endregion
        #region Static methods
        #region Public Static Methods
        /// <summary>
        /// Load waveforms from embedded file
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Tuple<string, double[], double[]>> LoadFromResources()
        {
            // Filled by LoadFromXml from the embedded default resource stream, so the same parsing
            // and rejection rules apply; the list is empty when no element qualifies.
            List<Tuple<string, double[], double[]>> waveforms;
            LoadFromXml(LECMAuxResourceManager.GetResourceStream(ResourceItems.DefaultRTCDCPressureWaveforms), out waveforms);
            return waveforms;
        }
        
        /// <summary>
        /// Load waveforms from specified file path
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public static IEnumerable<Tuple<string, double[], double[]>> LoadFromFiles(params string[] files)
        {
            // Files are read in the order given and their waveforms are concatenated. An exception
            // from opening or parsing any file propagates, so waveforms already read from earlier
            // files are not returned.
            List<Tuple<string, double[], double[]>> waveforms = new List<Tuple<string, double[], double[]>>();
            List<Tuple<string, double[], double[]>> filewaves;

            foreach (string file in files)
            {
                // Each file's stream is disposed before the next file is opened.
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    LoadFromXml(stream, out filewaves);
                }
                if (filewaves.Count() > 0)
                {
                    waveforms.AddRange(filewaves);
                }
            }
            return waveforms;
        }

        /// <summary>
        /// parse xml file into pressure waveforms
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private static void LoadFromXml(Stream stream, out List<Tuple<string, double[], double[]>> waveforms)
        {
            // Accepts each PressureWaveform element that has a non-empty Name attribute and whose
            // X and Y children both parse as comma-separated invariant-culture numbers of equal
            // length; any other element is skipped without an error.
            waveforms = new List<Tuple<string, double[], double[]>>();
            string name;
            string[] items;
            double[] crankAngle;
            double[] bars;
            using (XmlReader reader = XmlReader.Create(stream))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "PressureWaveform")
                    {
                        if (reader.MoveToAttribute("Name") && !string.IsNullOrEmpty(reader.Value))
                        {
                            name = reader.Value;
                            // Reset for each element so arrays parsed for the previous waveform
                            // cannot be paired with this one's name.
                            crankAngle = null;
                            bars = null;
                            // ReadSubtree must be called with the reader on the element node, and
                            // MoveToAttribute left it on the Name attribute.
                            reader.MoveToElement();
                            // The subtree reader limits the scan to this element's descendants.
                            // Disposing it leaves the outer reader at the element's end tag, so
                            // the outer loop resumes with the next sibling.
                            using (XmlReader subReader = reader.ReadSubtree())
                            {
                                while (subReader.Read())
                                {
                                    if (subReader.NodeType == XmlNodeType.Element && subReader.Name == "X")
                                    {
                                        // Empty content splits to one empty item, which fails to
                                        // parse below and so rejects the X list.
                                        items = subReader.ReadElementContentAsString().Split(new char[] { ',' });
                                        if (items == null || items.Length == 0)
                                        {
                                            continue;
                                        }
                                        crankAngle = new double[items.Length];
                                        for (int i = 0; i < crankAngle.Length; i++)
                                        {
                                            double result;
                                            // NumberStyles.Float allows surrounding whitespace, a
                                            // sign, a decimal point and an exponent but no
                                            // thousands separator, so " 1.5e2" gives 150.
                                            if (double.TryParse(items[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                                            {
                                                crankAngle[i] = result;
                                            }
                                            else
                                            {
                                                crankAngle[i] = double.NaN;
                                            }
                                        }
                                        // One bad item rejects the whole list: "0,1,x" gives [0,
                                        // 1, NaN] and crankAngle becomes null. The break also ends
                                        // the subtree scan, so a Y after it is not read and the
                                        // waveform is dropped. A literal NaN item parses but is
                                        // rejected here the same way.
                                        if (crankAngle.Any((x) => { return double.IsNaN(x); }))
                                        {
                                            crankAngle = null;
                                            break;
                                        }
                                        // Skips the Y test, which cannot match an X element.
                                        continue;
                                    }
                                    if (subReader.NodeType == XmlNodeType.Element && subReader.Name == "Y")
                                    {
                                        items = subReader.ReadElementContentAsString().Split(new char[] { ',' });
                                        if (items != null && items.Length > 0)
                                        {
                                            // A later Y element in the same waveform replaces an
                                            // earlier one; the same holds for X.
                                            bars = new double[items.Length];
                                            for (int i = 0; i < bars.Length; i++)
                                            {
                                                double result;
                                                if (double.TryParse(items[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                                                {
                                                    bars[i] = result;
                                                }
                                                else
                                                {
                                                    bars[i] = double.NaN;
                                                }
                                            }
                                            // As with X, an unparsable item nulls the array and
                                            // ends the scan of this element, so the waveform is
                                            // not added.
                                            if (bars.Any((x) => { return double.IsNaN(x); }))
                                            {
                                                bars = null;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Both lists must be present and the same length; for example, 720
                            // angles with 719 pressures is dropped silently.
                            if (crankAngle != null && bars != null && crankAngle.Length == bars.Length)
                            {
                                waveforms.Add(new Tuple<string, double[], double[]>(name, crankAngle, bars));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// save the list to the specified file
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="waveforms"></param>
        public static void SaveToXml(string filepath, IEnumerable<PressureWaveform> waveforms)
        {
            // One builder is reused for every X and Y list, so it is cleared before each list.
            StringBuilder sb = new StringBuilder();
            // The file at filepath is created or overwritten and no XML declaration is written.
            // CloseOutput closes the file when the writer is disposed, and WriteEndDocumentOnClose
            // closes any element left open if an exception leaves the loop early.
            using (XmlWriter writer = XmlWriter.Create(filepath, new XmlWriterSettings() { Indent = true, OmitXmlDeclaration = true, WriteEndDocumentOnClose = true, CloseOutput = true }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("PressureWaveforms");
                foreach (PressureWaveform waveform in waveforms)
                {
                    writer.WriteStartElement("PressureWaveform");
                    // A null or empty Name is written as an empty attribute, which LoadFromXml
                    // skips on reading.
                    writer.WriteAttributeString("Name", waveform.Name);

                    sb.Clear();
                    writer.WriteStartElement("X");
                    // Only crank angle and bar are saved; ADC and electrical values are not
                    // written.
                    foreach (double pt in waveform.CrankAngle)
                    {
                        // Invariant culture writes '.' as the decimal mark, so the comma stays the
                        // only list separator, matching the parser.
                        sb.Append(pt.ToString(CultureInfo.InvariantCulture));
                        sb.Append(',');
                    }
                    if (sb.Length > 0)
                    {
                        // Drops the trailing comma: [0, 0.5] builds "0,0.5," and writes "0,0.5".
                        // An empty array writes empty text, which LoadFromXml rejects.
                        sb.Remove(sb.Length - 1, 1);
                    }
                    writer.WriteValue(sb.ToString());
                    writer.WriteEndElement();

                    sb.Clear();
                    writer.WriteStartElement("Y");
                    foreach (double pt in waveform.Bar)
                    {
                        sb.Append(pt.ToString(CultureInfo.InvariantCulture));
                        sb.Append(',');
                    }
                    if (sb.Length > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    writer.WriteValue(sb.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }
        #endregion
        #endregion
        #region Public Properties
        public string Name
        {
            get 
            {
                return mName;
            }
            set
            {
                mName = value;
                if (NameChanged != null)
                {
                    NameChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The smaller of the ADC and crank-angle lengths, because a whole-array update can resize
        /// the value arrays without touching the angles; 720 angles after UpdateADC with 100 counts
        /// gives 100. The per-index updates use this as their bound.
        /// </summary>
        public int Count
        {
            get
            {
                return Math.Min(mADC.Length, mCrankAngle.Length);
            }
        }

        /// <summary>
        /// Returns the live array. A whole-array update of a different length allocates new arrays,
        /// so an enumerable taken earlier keeps the old data. An update of the same length copies
        /// into the existing array and is seen through it.
        /// </summary>
        public IEnumerable<UInt16> ADC
        {
            get 
            {
                return mADC;
            }
        }

        public IEnumerable<double> Electrical
        {
            get
            {
                return mElectrical;
            }
        }

        public IEnumerable<double> Bar
        {
            get 
            {
                return mBar;
            }
        }

        public IEnumerable<double> CrankAngle
        {
            get 
            {
                return mCrankAngle;
            }
        }
        #endregion
        #region Public Constructors
        /// <summary>
        /// Starts with empty arrays, so Count is 0 and every per-index update is ignored until
        /// SetCrankAngle or a whole-array update sizes them.
        /// </summary>
        public PressureWaveform()
        {
            mName = "PressureWaveform";
            mADC = new ushort[0];
            mElectrical = new double[0];
            mBar = new double[0];
            mCrankAngle = new double[0];
        }

        public PressureWaveform(string name)
            : this()
        {
            mName = name;
        }

        /// <summary>
        /// Calls SetCrankAngle from inside the constructor, where WaveformChanged has no
        /// subscribers yet.
        /// </summary>
        public PressureWaveform(string name, IEnumerable<double> crankAngle)
            : this()
        {
            mName = name;
            SetCrankAngle(crankAngle);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Set crank angle and clear the ADC, electrical and bar value
        /// </summary>
        /// <param name="crankAngle"></param>
        public void SetCrankAngle(IEnumerable<double> crankAngle)
        {
            // Copies the angles. The value arrays are reallocated as zeros only when the new
            // length differs from the ADC length; with an equal length the existing ADC,
            // electrical and bar values are kept. A null argument empties all four arrays.
            if (crankAngle != null)
            {
                mCrankAngle = new double[crankAngle.Count()];
                Array.Copy(crankAngle.ToArray(), mCrankAngle, mCrankAngle.Length);

                if (mADC.Length != mCrankAngle.Length)
                {
                    mADC = new ushort[mCrankAngle.Length];
                    mElectrical = new double[mCrankAngle.Length];
                    mBar = new double[mCrankAngle.Length];
                }
            }
            else
            {
                mADC = new ushort[0];
                mElectrical = new double[0];
                mBar = new double[0];
                mCrankAngle = new double[0];
            }
            if (WaveformChanged != null)
            {
                WaveformChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Update entire waveform using adc values
        /// </summary>
        /// <param name="adc"></param>
        public void UpdateADC(IEnumerable<ushort> adc, PressureWaveformScaling scaling)
        {
            // The three value arrays are reallocated together when the count differs, keeping them
            // the same length. The crank-angle array is left as it is, so Count may differ from
            // the new length.
            if (mADC.Length != adc.Count())
            {
                mADC = new ushort[adc.Count()];
                mElectrical = new double[adc.Count()];
                mBar = new double[adc.Count()];
            }
            // Copies the counts as given; the scaling clamps counts above its maximum only while
            // deriving electrical and bar values.
            Array.Copy(adc.ToArray(), mADC, mADC.Length);
            // The array overloads index their output arrays by the input length, so the arrays
            // sized above must match it.
            scaling.ScaleFromADC(mADC, ref mElectrical, ref mBar);
            if (WaveformChanged != null)
            {
                WaveformChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Update entire waveform using electrical values
        /// </summary>
        /// <param name="electrical"></param>
        public void UpdateElectrical(IEnumerable<double> electrical, PressureWaveformScaling scaling)
        {
            // Resizing is keyed on the electrical length; otherwise this works as the ADC overload
            // does, with ADC and bar derived from the electrical values.
            if (mElectrical.Length != electrical.Count())
            {
                mADC = new ushort[electrical.Count()];
                mElectrical = new double[electrical.Count()];
                mBar = new double[electrical.Count()];
            }
            Array.Copy(electrical.ToArray(), mElectrical, mElectrical.Length);
            scaling.ScaleFromElectrical(mElectrical, ref mADC, ref mBar);
            if (WaveformChanged != null)
            {
                WaveformChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Update entire waveform using bar values
        /// </summary>
        /// <param name="bar"></param>
        public void UpdateBar(IEnumerable<double> bar, PressureWaveformScaling scaling)
        {
            // Same pattern with bar as the source; ScaleFromBar clamps the derived electrical
            // values to the sensor range before computing ADC counts.
            if (mBar.Length != bar.Count())
            {
                mADC = new ushort[bar.Count()];
                mElectrical = new double[bar.Count()];
                mBar = new double[bar.Count()];
            }
            Array.Copy(bar.ToArray(), mBar, mBar.Length);
            scaling.ScaleFromBar(mBar, ref mADC, ref mElectrical);
            if (WaveformChanged != null)
            {
                WaveformChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Incorrectly indexed ADC values are ignored
        /// </summary>
        /// <param name="index"></param>
        /// <param name="adc"></param>
        public void UpdateADC(int index, ushort adc, PressureWaveformScaling scaling)
        {
            // An index outside 0 to Count - 1 is ignored and no event is raised.
            if (index >= 0 && index < Count)
            {
                // Stores the saturated count; ScaleFromADC clamps the same way internally, so
                // electrical and bar match the stored count.
                mADC[index] = scaling.SaturateADC(adc);
                double electrical, bar;
                scaling.ScaleFromADC(adc, out electrical, out bar);
                mElectrical[index] = electrical;
                mBar[index] = bar;
                if (WaveformValueChanged != null)
                {
                    WaveformValueChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Incorrectly indexed electrical values are ignored
        /// </summary>
        /// <param name="index"></param>
        /// <param name="electrical"></param>
        public void UpdateElectrical(int index, double electrical, PressureWaveformScaling scaling)
        {
            if (index >= 0 && index < Count)
            {
                // Stores the value clamped to the sensor type's electrical range, so 6 V becomes 5
                // V for a V sensor; the ADC count is also derived from the clamped value.
                mElectrical[index] = scaling.SaturateElectrical(electrical);
                ushort adc;
                double bar;
                scaling.ScaleFromElectrical(electrical, out adc, out bar);
                mADC[index] = adc;
                mBar[index] = bar;
                if (WaveformValueChanged != null)
                {
                    WaveformValueChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Incorrectly indexed bar values are ignored
        /// </summary>
        /// <param name="index"></param>
        /// <param name="bar"></param>
        public void UpdateBar(int index, double bar, PressureWaveformScaling scaling)
        {
            if (index >= 0 && index < Count)
            {
                // Stores the value clamped to the scaling's bar limits, so 400 becomes 312.5 with
                // the default V scaling; ScaleFromBar clamps the derived electrical value to 5 V.
                mBar[index] = scaling.SaturateBar(bar);
                ushort adc;
                double electrical;
                scaling.ScaleFromBar(bar, out adc, out electrical);
                mADC[index] = adc;
                mElectrical[index] = electrical;
                if (WaveformValueChanged != null)
                {
                    WaveformValueChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        #region Private Fields
        private string mName;
        /// <summary>
        /// After any update mADC, mElectrical and mBar have the same length; mCrankAngle is set
        /// only by SetCrankAngle and can differ in length.
        /// </summary>
        private ushort[] mADC;
        private double[] mElectrical;
        private double[] mBar;
        private double[] mCrankAngle;
        #endregion
    }
}
