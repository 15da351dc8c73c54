/*
 * Exports the records held by this recorder either to a MAT file or to a delimited text file. Both
 * exports take the inherited mSyncRoot lock and then regroup mRecords by cylinder through the two
 * private helpers. RTCDCCylinderCyclicRegionDataRecord items are grouped as they are, while each
 * KnockCylinderIntensityRegionDataRecord is spread over eight consecutive cylinders as tuples. The
 * MAT export writes one struct of per-sample arrays for each cylinder. The delimited export
 * writes, for each record kind, a block of global statistics and then one row per sample, cylinder
 * by cylinder in ascending order, with samples in the order mRecords enumerates them.
 */
using System.Collections.Generic;
using BelvoRo.Core.Interfaces;
using MotoSim.Common.IO;
using Obtanix.Datalog;
using Obtanix.SharedMemoryRegions;
using System.Linq;
using System;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Recorder over DataRecord items that adds MAT and delimited-file export for the cyclic and
    /// knock record kinds; storage, locking and the information block come from the
    /// DataRecorderModel base.
    /// </summary>
    public sealed class MonitorDataRecorderModel : DataRecorderModel<DataRecord>
    {
        /// <summary>
        /// Passes capacity, 1000 unless the caller gives another value, straight to the base
        /// recorder and adds no state of its own.
        /// </summary>
        public MonitorDataRecorderModel(int capacity = 1000)
            : base(capacity)
        {
        }

        #region Private Methods
        /// <summary>
        /// Groups every RTCDCCylinderCyclicRegionDataRecord in mRecords by its Cylinder value.
        /// SortedDictionary keeps the keys ascending, so exports walk cylinders in order, and each
        /// list keeps the records in the order mRecords yields them. Records of other types are
        /// skipped, and with none present the result is an empty dictionary. The method reads
        /// mRecords without locking; both callers in this class call it while holding mSyncRoot.
        /// </summary>
        private SortedDictionary<int, List<RTCDCCylinderCyclicRegionDataRecord>> 
            GetRTCDCCylinderCyclicRegionDataRecords()
        {
            // Holds the list found for the current cylinder, or the list newly made for it.
            List<RTCDCCylinderCyclicRegionDataRecord> lcrdrList;

            // Result keyed by cylinder number, for example records for cylinders 3, 1, 3 give key
            // 1 with one record and key 3 with two.
            SortedDictionary<int, List<RTCDCCylinderCyclicRegionDataRecord>> lretval = 
                new SortedDictionary<int, List<RTCDCCylinderCyclicRegionDataRecord>>();

            // OfType filters by runtime type, so only cyclic region records are grouped here,
            // whatever else mRecords holds.
            foreach (RTCDCCylinderCyclicRegionDataRecord lrtcdccrdr in mRecords.OfType<RTCDCCylinderCyclicRegionDataRecord>())
            {
                // The first record seen for a cylinder creates that cylinder's list; later records
                // take the else branch and append to the same list.
                if (!lretval.TryGetValue(lrtcdccrdr.Cylinder, out lcrdrList))
                {
                    lcrdrList = new List<RTCDCCylinderCyclicRegionDataRecord>();

                    // The first record goes into the new list before the list is stored, so no key
                    // ever maps to an empty list here, unlike the knock helper.
                    lcrdrList.Add(lrtcdccrdr);

                    lretval.Add(lrtcdccrdr.Cylinder, lcrdrList);
                }
                else
                {
                    // The list came out of the dictionary, so appending to it updates the stored
                    // entry directly.
                    lcrdrList.Add(lrtcdccrdr);
                }

            }

            // The caller enumerates this dictionary directly, so its key order decides the order
            // of the exported structs and rows.
            return (lretval);
        }
        /// <summary>
        /// Spreads every KnockCylinderIntensityRegionDataRecord over the eight cylinders
        /// FirstCylinder to FirstCylinder + 7 and collects one tuple per cylinder the record yields
        /// a value for. Tuple items are, in order, window status, knock ratio, knock saturation and
        /// reference saturation. Keys are ascending cylinder numbers, and a key can map to an empty
        /// list when no record gave a value for it. Like the cyclic helper, it reads mRecords
        /// unlocked and is only called here under mSyncRoot.
        /// </summary>
        private SortedDictionary<int, List<Tuple<byte, double, double, double>>> 
            GetKnockCylinderIntensityRegionDataRecords()
        {
            // Out targets for GetValueForCylinder; they are only used when that call returns true.
            double lknockratio, lknocksaturation, lreferencesaturation;
            byte lwindowstatus;
            List<Tuple<byte, double, double, double>> ltList;
            // Result keyed by cylinder; with FirstCylinder 1 and FirstCylinder 9 records present,
            // keys 1 to 16 appear.
            SortedDictionary<int, List<Tuple<byte, double, double, double>>> lretval =
                new SortedDictionary<int, List<Tuple<byte, double, double, double>>>();

            // Only knock intensity records are visited; each one covers a block of eight
            // cylinders.
            foreach (KnockCylinderIntensityRegionDataRecord lkcirdr in mRecords.OfType<KnockCylinderIntensityRegionDataRecord>())
            {
                // Upper bound is exclusive, so FirstCylinder 1 visits cylinders 1 to 8, eight
                // iterations per record.
                for (int aint = lkcirdr.FirstCylinder; aint < lkcirdr.FirstCylinder + 8; aint++)
                {
                    // The key is created before the value check, so every visited cylinder gets an
                    // entry even if GetValueForCylinder then returns false; ExportToMatFile skips
                    // such empty lists.
                    if (!lretval.TryGetValue(aint, out ltList))
                    {
                        ltList = new List<Tuple<byte, double, double, double>>();

                        lretval.Add(aint, ltList);
                    }

                    // Only a true return adds a tuple, so a cylinder's list holds one entry per
                    // record that reported a value for it, not one per record.
                    if (lkcirdr.GetValueForCylinder(aint, out lknockratio, out lknocksaturation, out lreferencesaturation, out lwindowstatus))
                    {
                        // Tuple order here fixes the meaning of Item1 to Item4 in both exports:
                        // window status, knock ratio, knock saturation, reference saturation.
                        ltList.Add(new Tuple<byte, double, double, double>(lwindowstatus, lknockratio, lknocksaturation, lreferencesaturation));
                    }

                }

            }

            // Caller enumerates this in ascending cylinder order.
            return (lretval);
        }
        #endregion

        /// <summary>
        /// Writes all grouped records to a MAT file under mSyncRoot. Nothing is written and no file
        /// is created when the recorder holds no records; otherwise the information struct comes
        /// first, then one struct per cylinder with cyclic data, then one struct per cylinder with
        /// knock data. Every field is a double array with one element per sample of that cylinder,
        /// in recording order.
        /// </summary>
        public override void ExportToMatFile(string filename, ILECMConnection connection)
        {
            // One field list is reused for every struct; it is cleared before each cylinder is
            // filled in.
            List<MatStructField> lfields = new List<MatStructField>();

            // Held for the whole export, so mRecords cannot be read half-changed by the helpers
            // and LINQ queries below, as long as other access also locks mSyncRoot.
            lock(mSyncRoot)
            {
                // Count covers records of any type, so a recorder holding only other record kinds
                // still produces a file with just the information struct.
                if (this.Count > 0)
                {
                    // The using block disposes the writer after the last struct is written, and
                    // also when a write throws.
                    using (MatFileWriter lmfw = new MatFileWriter(filename, null))
                    {
                        // Written before any record struct, so it leads the file.
                        this.WriteInformationMatStruct(lmfw, connection);

                        // One iteration per cylinder in ascending order; cylinders with no cyclic
                        // records do not appear.
                        foreach (KeyValuePair<int, List<RTCDCCylinderCyclicRegionDataRecord>> lkvp in GetRTCDCCylinderCyclicRegionDataRecords())
                        {
                            // Drops the previous cylinder's fields before this cylinder's fields
                            // are added.
                            lfields.Clear();

                            // Each Select projects one property across this cylinder's samples, so
                            // every array has one element per sample, and element i in every field
                            // belongs to the same record.
                            lfields.Add(new MatStructField("SOC", new MatDoubleMatrix("SOC", lkvp.Value.Select(x => x.SOC).ToArray())));
                            lfields.Add(new MatStructField("CA10", new MatDoubleMatrix("CA10", lkvp.Value.Select(x => x.CA10).ToArray())));
                            lfields.Add(new MatStructField("CAx1", new MatDoubleMatrix("CAx1", lkvp.Value.Select(x => x.CAx1).ToArray())));
                            lfields.Add(new MatStructField("CA50", new MatDoubleMatrix("CA50", lkvp.Value.Select(x => x.CA50).ToArray())));
                            lfields.Add(new MatStructField("CAx2", new MatDoubleMatrix("CAx2", lkvp.Value.Select(x => x.CAx2).ToArray())));
                            lfields.Add(new MatStructField("CA90", new MatDoubleMatrix("CA90", lkvp.Value.Select(x => x.CA90).ToArray())));
                            lfields.Add(new MatStructField("PeakLocation", new MatDoubleMatrix("PeakLocation", lkvp.Value.Select(x => x.PeakLocation).ToArray())));
                            lfields.Add(new MatStructField("PeakPressure", new MatDoubleMatrix("PeakPressure", lkvp.Value.Select(x => x.PeakPressure).ToArray())));
                            lfields.Add(new MatStructField("MaxKnockPressure", new MatDoubleMatrix("MaxKnockPressure", lkvp.Value.Select(x => x.MaxKnockPressure).ToArray())));
                            lfields.Add(new MatStructField("KnockRippleSum", new MatDoubleMatrix("KnockRippleSum", lkvp.Value.Select(x => x.KnockRippleSum).ToArray())));
                            lfields.Add(new MatStructField("IMEPGross", new MatDoubleMatrix("IMEPGross", lkvp.Value.Select(x => x.IMEPGross).ToArray())));
                            lfields.Add(new MatStructField("IMEPNet", new MatDoubleMatrix("IMEPNet", lkvp.Value.Select(x => x.IMEPNet).ToArray())));
                            lfields.Add(new MatStructField("PMEP", new MatDoubleMatrix("PMEP", lkvp.Value.Select(x => x.PMEP).ToArray())));
                            lfields.Add(new MatStructField("ROPRMax", new MatDoubleMatrix("ROPRMax", lkvp.Value.Select(x => x.ROPRMax).ToArray())));
                            lfields.Add(new MatStructField("COVOfIMEP", new MatDoubleMatrix("COVOfIMEP", lkvp.Value.Select(x => x.COVOfIMEP).ToArray())));
                            lfields.Add(new MatStructField("KnockIntensity", new MatDoubleMatrix("KnockIntensity", lkvp.Value.Select(x => x.KnockIntensity).ToArray())));
                            lfields.Add(new MatStructField("CombustionIntensity", new MatDoubleMatrix("CombustionIntensity", lkvp.Value.Select(x => x.CombustionIntensity).ToArray())));
                            lfields.Add(new MatStructField("MisfirePercent", new MatDoubleMatrix("MisfirePercent", lkvp.Value.Select(x => x.MisfirePercent).ToArray())));
                            lfields.Add(new MatStructField("LatefirePercent", new MatDoubleMatrix("LatefirePercent", lkvp.Value.Select(x => x.LatefirePercent).ToArray())));
                            // Count and status values are cast to double because every field is
                            // written as a MatDoubleMatrix.
                            lfields.Add(new MatStructField("MisfireCount", new MatDoubleMatrix("MisfireCount", lkvp.Value.Select(x => (double)x.MisfireCount).ToArray())));
                            lfields.Add(new MatStructField("LatefireCount", new MatDoubleMatrix("LatefireCount", lkvp.Value.Select(x => (double)x.LatefireCount).ToArray())));
                            // The raw status value is written here, unlike the delimited export,
                            // which reduces it to 1 or 0.
                            lfields.Add(new MatStructField("PressureSensorStatus", new MatDoubleMatrix("PressureSensorStatus", lkvp.Value.Select(x => (double)x.PressureSensorStatus).ToArray())));

                            // Struct name embeds the cylinder key, for example cylinder 3 gives
                            // RTCDCCylinder3CyclicRegionDataRecords, so each cylinder gets a
                            // distinct name.
                            lmfw.Write(new MatStruct(string.Format("RTCDCCylinder{0}CyclicRegionDataRecords", lkvp.Key), lfields));
                        }

                        // Knock data follows all cyclic structs, again in ascending cylinder
                        // order.
                        foreach (KeyValuePair<int, List<Tuple<byte, double, double, double>>> lkvp in GetKnockCylinderIntensityRegionDataRecords())
                        {
                            // Skips cylinders whose key was created by the helper but never
                            // received a value, so no struct with empty arrays is written.
                            if (lkvp.Value.Count > 0)
                            {
                                lfields.Clear();

                                // Item1 is the window status byte, widened to double; Items 2 to 4
                                // are already doubles.
                                lfields.Add(new MatStructField("WindowStatus", new MatDoubleMatrix("WindowStatus", lkvp.Value.Select(x => (double)x.Item1).ToArray())));
                                lfields.Add(new MatStructField("KnockRatio", new MatDoubleMatrix("KnockRatio", lkvp.Value.Select(x => x.Item2).ToArray())));
                                lfields.Add(new MatStructField("KnockSaturation", new MatDoubleMatrix("KnockSaturation", lkvp.Value.Select(x => x.Item3).ToArray())));
                                lfields.Add(new MatStructField("ReferenceSaturation", new MatDoubleMatrix("ReferenceSaturation", lkvp.Value.Select(x => x.Item4).ToArray())));

                                // For example cylinder 5 gives
                                // KnockCylinder5KnockIntensityRegionDataRecords.
                                lmfw.Write(new MatStruct(string.Format("KnockCylinder{0}KnockIntensityRegionDataRecords", lkvp.Key), lfields));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes a delimited text file under mSyncRoot: the information block, then a cyclic
        /// section if any cyclic records exist, then a knock section if any knock records exist.
        /// Each section starts with Average, Min, Max and Standard Deviation rows over all
        /// cylinders together, followed by one row per sample grouped by cylinder. Unlike the MAT
        /// export, the file is opened and the information block written even when there are no
        /// records at all.
        /// </summary>
        public override void ExportToDelimitedFile(string filename, ILECMConnection connection, 
            string delimiter = ",")
        {
            // Counts of cyclic and knock records; each decides whether its section is written.
            int liarrsize, lscrframesize;
            double lknockratio, lknocksaturation, lreferencesaturation;
            byte lwindowstatus;
            
            // Twenty statistics, one per value column of the cyclic statistics block in header
            // order; MisfireCount and LatefireCount get none.
            ArrayStatisticAnalysis[] larrstatistic = new ArrayStatisticAnalysis[20];
            IEnumerable<KnockCylinderIntensityRegionDataRecord> lenumkcirdrlist;
            IEnumerable<RTCDCCylinderCyclicRegionDataRecord> lenumrtcdccrdrlist;
            SortedDictionary<int, List<Tuple<byte, double, double, double>>> lkcirdrtuples;

            lock(mSyncRoot)
            {
                // The writer is created with the chosen delimiter, a comma by default, and is
                // disposed at the end of the using block.
                using (TextWriter ltxtwtr = new TextWriter(filename, delimiter))
                {
                    // Both counts run OfType over mRecords while the lock is held, so they match
                    // the data enumerated below.
                    liarrsize = mRecords.OfType<RTCDCCylinderCyclicRegionDataRecord>().Count();
                    lscrframesize = mRecords.OfType<KnockCylinderIntensityRegionDataRecord>().Count();
                    
                    // These are deferred queries; each use enumerates mRecords again, which is why
                    // all of them run inside the lock.
                    lenumkcirdrlist = mRecords.OfType<KnockCylinderIntensityRegionDataRecord>();
                    lenumrtcdccrdrlist = mRecords.OfType<RTCDCCylinderCyclicRegionDataRecord>();

                    // Computed once up front and used only for the knock sample rows; with no
                    // knock records it is empty and that section is skipped anyway.
                    lkcirdrtuples = GetKnockCylinderIntensityRegionDataRecords();

                    // Written first, so the sections below follow it in the file.
                    WriteInformationDelimitedFile(ltxtwtr, connection);

                    // With no cyclic records this whole section, including its headers, is left
                    // out.
                    if (liarrsize > 0)
                    {
                        // Any positive status counts as 1 and anything else as 0, so this column's
                        // average is the fraction of samples with a positive status; for example
                        // statuses 0, 2, 5, 0 average to 0.5.
                        larrstatistic[0] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.PressureSensorStatus > 0 ? 1d : 0d));
                        larrstatistic[1] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.SOC));
                        larrstatistic[2] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.CA10));
                        larrstatistic[3] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.CAx1));
                        larrstatistic[4] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.CA50));
                        larrstatistic[5] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.CAx2));
                        larrstatistic[6] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.CA90));
                        larrstatistic[7] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.PeakLocation));
                        larrstatistic[8] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.PeakPressure));
                        larrstatistic[9] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.MaxKnockPressure));
                        larrstatistic[10] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.KnockRippleSum));
                        larrstatistic[11] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.IMEPGross));
                        larrstatistic[12] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.IMEPNet));
                        larrstatistic[13] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.PMEP));
                        larrstatistic[14] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.ROPRMax));
                        larrstatistic[15] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.COVOfIMEP));
                        larrstatistic[16] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.KnockIntensity));
                        larrstatistic[17] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.CombustionIntensity));
                        larrstatistic[18] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.MisfirePercent));
                        larrstatistic[19] = new ArrayStatisticAnalysis(lenumrtcdccrdrlist.Select(x => x.LatefirePercent));

                        // The statistics header keeps the same two leading columns as the sample
                        // table, an empty one and a label, so each statistic sits above the
                        // matching value column.
                        ltxtwtr.BufferNewLine();
                        ltxtwtr.Buffer(string.Empty);//Cylinder
                        ltxtwtr.Buffer("Global Statistics");//Sample #

                        ltxtwtr.Buffer("PressureSensorStatus");
                        ltxtwtr.Buffer("SOC [degATDC]");
                        ltxtwtr.Buffer("CA10 [degATDC]");
                        ltxtwtr.Buffer("CAx1 [degATDC]");
                        ltxtwtr.Buffer("CA50 [degATDC]");
                        ltxtwtr.Buffer("CAx2 [degATDC]");
                        ltxtwtr.Buffer("CA90 [degATDC]");
                        ltxtwtr.Buffer("PeakLocation [degATDC]");
                        ltxtwtr.Buffer("PeakPressure [bar]");
                        ltxtwtr.Buffer("MaxKnockPressure [bar]");
                        ltxtwtr.Buffer("KnockRippleSum [bar]");
                        ltxtwtr.Buffer("IMEPGross [bar]");
                        ltxtwtr.Buffer("IMEPNet [bar]");
                        ltxtwtr.Buffer("PMEP [bar]");
                        ltxtwtr.Buffer("ROPRMax [bar/degCA]");
                        ltxtwtr.Buffer("COVOfIMEP [%]");
                        ltxtwtr.Buffer("KnockIntensity [%]");
                        ltxtwtr.Buffer("CombustionIntensity [%]");
                        ltxtwtr.Buffer("MisfirePercent [%]");
                        // The last value of a row is buffered with false, the same pattern used at
                        // the end of every row in this method.
                        ltxtwtr.Buffer("LatefirePercent [%]", false);
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        // Each statistics row repeats that layout: an empty first column, the row
                        // label, then twenty values in the order of larrstatistic.
                        ltxtwtr.Buffer(string.Empty);//empty
                        ltxtwtr.Buffer("Average");
                        // Column order of these values must match the header above and the
                        // larrstatistic indices; index 0 is the status column.
                        ltxtwtr.Buffer(larrstatistic[0].Average.ToString());//PressureSensorStatus
                        ltxtwtr.Buffer(larrstatistic[1].Average.ToString());//SOC
                        ltxtwtr.Buffer(larrstatistic[2].Average.ToString());//CA10
                        ltxtwtr.Buffer(larrstatistic[3].Average.ToString());//CAx1
                        ltxtwtr.Buffer(larrstatistic[4].Average.ToString());//CA50
                        ltxtwtr.Buffer(larrstatistic[5].Average.ToString());//CAx2
                        ltxtwtr.Buffer(larrstatistic[6].Average.ToString());//CA90
                        ltxtwtr.Buffer(larrstatistic[7].Average.ToString());//PeakLocation
                        ltxtwtr.Buffer(larrstatistic[8].Average.ToString());//PeakPressure
                        ltxtwtr.Buffer(larrstatistic[9].Average.ToString());//MaxKnockPressure
                        ltxtwtr.Buffer(larrstatistic[10].Average.ToString());//KnockRippleSum
                        ltxtwtr.Buffer(larrstatistic[11].Average.ToString());//IMEPGross
                        ltxtwtr.Buffer(larrstatistic[12].Average.ToString());//IMEPNet
                        ltxtwtr.Buffer(larrstatistic[13].Average.ToString());//PMEP
                        ltxtwtr.Buffer(larrstatistic[14].Average.ToString());//ROPRMax
                        ltxtwtr.Buffer(larrstatistic[15].Average.ToString());//COVOfIMEP
                        ltxtwtr.Buffer(larrstatistic[16].Average.ToString());//KnockIntensity
                        ltxtwtr.Buffer(larrstatistic[17].Average.ToString());//CombustionIntensity
                        ltxtwtr.Buffer(larrstatistic[18].Average.ToString());//MisfirePercent
                        ltxtwtr.Buffer(larrstatistic[19].Average.ToString(), false);//LatefirePercent
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        // Same layout as the Average row, taking Min from each analysis.
                        ltxtwtr.Buffer(string.Empty);//empty
                        ltxtwtr.Buffer("Min");
                        ltxtwtr.Buffer(larrstatistic[0].Min.ToString());//PressureSensorStatus
                        ltxtwtr.Buffer(larrstatistic[1].Min.ToString());//SOC
                        ltxtwtr.Buffer(larrstatistic[2].Min.ToString());//CA10
                        ltxtwtr.Buffer(larrstatistic[3].Min.ToString());//CAx1
                        ltxtwtr.Buffer(larrstatistic[4].Min.ToString());//CA50
                        ltxtwtr.Buffer(larrstatistic[5].Min.ToString());//CAx2
                        ltxtwtr.Buffer(larrstatistic[6].Min.ToString());//CA90
                        ltxtwtr.Buffer(larrstatistic[7].Min.ToString());//PeakLocation
                        ltxtwtr.Buffer(larrstatistic[8].Min.ToString());//PeakPressure
                        ltxtwtr.Buffer(larrstatistic[9].Min.ToString());//MaxKnockPressure
                        ltxtwtr.Buffer(larrstatistic[10].Min.ToString());//KnockRippleSum
                        ltxtwtr.Buffer(larrstatistic[11].Min.ToString());//IMEPGross
                        ltxtwtr.Buffer(larrstatistic[12].Min.ToString());//IMEPNet
                        ltxtwtr.Buffer(larrstatistic[13].Min.ToString());//PMEP
                        ltxtwtr.Buffer(larrstatistic[14].Min.ToString());//ROPRMax
                        ltxtwtr.Buffer(larrstatistic[15].Min.ToString());//COVOfIMEP
                        ltxtwtr.Buffer(larrstatistic[16].Min.ToString());//KnockIntensity
                        ltxtwtr.Buffer(larrstatistic[17].Min.ToString());//CombustionIntensity
                        ltxtwtr.Buffer(larrstatistic[18].Min.ToString());//MisfirePercent
                        ltxtwtr.Buffer(larrstatistic[19].Min.ToString(), false);//LatefirePercent
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        // Same layout, taking Max from each analysis.
                        ltxtwtr.Buffer(string.Empty);//empty
                        ltxtwtr.Buffer("Max");
                        ltxtwtr.Buffer(larrstatistic[0].Max.ToString());//PressureSensorStatus
                        ltxtwtr.Buffer(larrstatistic[1].Max.ToString());//SOC
                        ltxtwtr.Buffer(larrstatistic[2].Max.ToString());//CA10
                        ltxtwtr.Buffer(larrstatistic[3].Max.ToString());//CAx1
                        ltxtwtr.Buffer(larrstatistic[4].Max.ToString());//CA50
                        ltxtwtr.Buffer(larrstatistic[5].Max.ToString());//CAx2
                        ltxtwtr.Buffer(larrstatistic[6].Max.ToString());//CA90
                        ltxtwtr.Buffer(larrstatistic[7].Max.ToString());//PeakLocation
                        ltxtwtr.Buffer(larrstatistic[8].Max.ToString());//PeakPressure
                        ltxtwtr.Buffer(larrstatistic[9].Max.ToString());//MaxKnockPressure
                        ltxtwtr.Buffer(larrstatistic[10].Max.ToString());//KnockRippleSum
                        ltxtwtr.Buffer(larrstatistic[11].Max.ToString());//IMEPGross
                        ltxtwtr.Buffer(larrstatistic[12].Max.ToString());//IMEPNet
                        ltxtwtr.Buffer(larrstatistic[13].Max.ToString());//PMEP
                        ltxtwtr.Buffer(larrstatistic[14].Max.ToString());//ROPRMax
                        ltxtwtr.Buffer(larrstatistic[15].Max.ToString());//COVOfIMEP
                        ltxtwtr.Buffer(larrstatistic[16].Max.ToString());//KnockIntensity
                        ltxtwtr.Buffer(larrstatistic[17].Max.ToString());//CombustionIntensity
                        ltxtwtr.Buffer(larrstatistic[18].Max.ToString());//MisfirePercent
                        ltxtwtr.Buffer(larrstatistic[19].Max.ToString(), false);//LatefirePercent
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        // Same layout, taking StandardDeviation from each analysis; this ends the
                        // statistics block.
                        ltxtwtr.Buffer(string.Empty);//empty
                        ltxtwtr.Buffer("Standard Deviation");
                        ltxtwtr.Buffer(larrstatistic[0].StandardDeviation.ToString());//PressureSensorStatus
                        ltxtwtr.Buffer(larrstatistic[1].StandardDeviation.ToString());//SOC
                        ltxtwtr.Buffer(larrstatistic[2].StandardDeviation.ToString());//CA10
                        ltxtwtr.Buffer(larrstatistic[3].StandardDeviation.ToString());//CAx1
                        ltxtwtr.Buffer(larrstatistic[4].StandardDeviation.ToString());//CA50
                        ltxtwtr.Buffer(larrstatistic[5].StandardDeviation.ToString());//CAx2
                        ltxtwtr.Buffer(larrstatistic[6].StandardDeviation.ToString());//CA90
                        ltxtwtr.Buffer(larrstatistic[7].StandardDeviation.ToString());//PeakLocation
                        ltxtwtr.Buffer(larrstatistic[8].StandardDeviation.ToString());//PeakPressure
                        ltxtwtr.Buffer(larrstatistic[9].StandardDeviation.ToString());//MaxKnockPressure
                        ltxtwtr.Buffer(larrstatistic[10].StandardDeviation.ToString());//KnockRippleSum
                        ltxtwtr.Buffer(larrstatistic[11].StandardDeviation.ToString());//IMEPGross
                        ltxtwtr.Buffer(larrstatistic[12].StandardDeviation.ToString());//IMEPNet
                        ltxtwtr.Buffer(larrstatistic[13].StandardDeviation.ToString());//PMEP
                        ltxtwtr.Buffer(larrstatistic[14].StandardDeviation.ToString());//ROPRMax
                        ltxtwtr.Buffer(larrstatistic[15].StandardDeviation.ToString());//COVOfIMEP
                        ltxtwtr.Buffer(larrstatistic[16].StandardDeviation.ToString());//KnockIntensity
                        ltxtwtr.Buffer(larrstatistic[17].StandardDeviation.ToString());//CombustionIntensity
                        ltxtwtr.Buffer(larrstatistic[18].StandardDeviation.ToString());//MisfirePercent
                        ltxtwtr.Buffer(larrstatistic[19].StandardDeviation.ToString(), false);//LatefirePercent
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();
                        
                        // The sample table header starts on a new line and ends without one; each
                        // sample row then opens with its own new line.
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.Buffer("Cylinder");
                        ltxtwtr.Buffer("Sample #");

                        ltxtwtr.Buffer("PressureSensorStatus");
                        ltxtwtr.Buffer("SOC [degATDC]");
                        ltxtwtr.Buffer("CA10 [degATDC]");
                        ltxtwtr.Buffer("CAx1 [degATDC]");
                        ltxtwtr.Buffer("CA50 [degATDC]");
                        ltxtwtr.Buffer("CAx2 [degATDC]");
                        ltxtwtr.Buffer("CA90 [degATDC]");
                        ltxtwtr.Buffer("PeakLocation [degATDC]");
                        ltxtwtr.Buffer("PeakPressure [bar]");
                        ltxtwtr.Buffer("MaxKnockPressure [bar]");
                        ltxtwtr.Buffer("KnockRippleSum [bar]");
                        ltxtwtr.Buffer("IMEPGross [bar]");
                        ltxtwtr.Buffer("IMEPNet [bar]");
                        ltxtwtr.Buffer("PMEP [bar]");
                        ltxtwtr.Buffer("ROPRMax [bar/degCA]");
                        ltxtwtr.Buffer("COVOfIMEP [%]");
                        ltxtwtr.Buffer("KnockIntensity [%]");
                        ltxtwtr.Buffer("CombustionIntensity [%]");
                        ltxtwtr.Buffer("MisfirePercent [%]");
                        // The sample table has two more columns than the statistics block: the raw
                        // counts, which are not summarised.
                        ltxtwtr.Buffer("LatefirePercent [%]");
                        ltxtwtr.Buffer("MisfireCount");
                        ltxtwtr.Buffer("LatefireCount", false);
                        ltxtwtr.FlushBuffer();

                        // Cylinders come out in ascending order, and all samples of one cylinder
                        // are written before the next.
                        foreach (KeyValuePair<int, List<RTCDCCylinderCyclicRegionDataRecord>> lkvp in GetRTCDCCylinderCyclicRegionDataRecords())
                        {
                            // Sample numbering restarts at 1 for each cylinder, so cylinder 2 with
                            // three samples gives rows numbered 1, 2 and 3.
                            int lijs = 1;

                            foreach (RTCDCCylinderCyclicRegionDataRecord lintsubitr in lkvp.Value)
                            {
                                // The new line goes ahead of the row because the previous header
                                // or row was flushed without one.
                                ltxtwtr.BufferNewLine(false);
                                ltxtwtr.Buffer(lkvp.Key.ToString());//Cylinder
                                ltxtwtr.Buffer(lijs.ToString());//Sample #

                                // Same 1 or 0 reduction as the status statistic, so the column
                                // agrees with its average.
                                ltxtwtr.Buffer(lintsubitr.PressureSensorStatus > 0 ? "1" : "0");//PressureSensorStatus
                                ltxtwtr.Buffer(lintsubitr.SOC.ToString());
                                ltxtwtr.Buffer(lintsubitr.CA10.ToString());
                                ltxtwtr.Buffer(lintsubitr.CAx1.ToString());
                                ltxtwtr.Buffer(lintsubitr.CA50.ToString());
                                ltxtwtr.Buffer(lintsubitr.CAx2.ToString());
                                ltxtwtr.Buffer(lintsubitr.CA90.ToString());
                                ltxtwtr.Buffer(lintsubitr.PeakLocation.ToString());
                                ltxtwtr.Buffer(lintsubitr.PeakPressure.ToString());
                                ltxtwtr.Buffer(lintsubitr.MaxKnockPressure.ToString());
                                ltxtwtr.Buffer(lintsubitr.KnockRippleSum.ToString());
                                ltxtwtr.Buffer(lintsubitr.IMEPGross.ToString());
                                ltxtwtr.Buffer(lintsubitr.IMEPNet.ToString());
                                ltxtwtr.Buffer(lintsubitr.PMEP.ToString());
                                ltxtwtr.Buffer(lintsubitr.ROPRMax.ToString());
                                ltxtwtr.Buffer(lintsubitr.COVOfIMEP.ToString());
                                ltxtwtr.Buffer(lintsubitr.KnockIntensity.ToString());
                                ltxtwtr.Buffer(lintsubitr.CombustionIntensity.ToString());
                                ltxtwtr.Buffer(lintsubitr.MisfirePercent.ToString());
                                ltxtwtr.Buffer(lintsubitr.LatefirePercent.ToString());
                                ltxtwtr.Buffer(lintsubitr.MisfireCount.ToString());
                                // The row has 24 columns: cylinder, sample number, status and 21
                                // values ending with the two counts.
                                ltxtwtr.Buffer(lintsubitr.LatefireCount.ToString(), false);
                                ltxtwtr.FlushBuffer();

                                lijs++;
                            }
                        }
                    }
                    
                    // Written after the cyclic section, and only when at least one knock record
                    // exists.
                    if (lscrframesize > 0)
                    {
                        // Pooled values from every cylinder and sample, used only for the global
                        // knock statistics.
                        List<double> lws = new List<double>(), lkr = new List<double>(), lks = new List<double>(), lrs = new List<double>();
                        // The knock statistics header is only buffered here; it is flushed after
                        // the values below are collected.
                        ltxtwtr.BufferNewLine();
                        ltxtwtr.Buffer(string.Empty);//Cylinder
                        ltxtwtr.Buffer("Global Statistics");//Sample #

                        ltxtwtr.Buffer("Window Status");
                        ltxtwtr.Buffer("Knock Ratio [%]");
                        ltxtwtr.Buffer("Knock Saturation [%]");
                        ltxtwtr.Buffer("Reference Saturation [%]", false);

                        // Walks the knock records again, with the same eight-cylinder span and the
                        // same true-return filter as the helper, so the pooled values are exactly
                        // the tuples written below.
                        foreach (KnockCylinderIntensityRegionDataRecord lkcirdr in lenumkcirdrlist)
                        {
                            for (int aint = lkcirdr.FirstCylinder; aint < lkcirdr.FirstCylinder + 8; aint++)
                            {
                                if (lkcirdr.GetValueForCylinder(aint, out lknockratio, out lknocksaturation, out lreferencesaturation, out lwindowstatus))
                                {
                                    // The window status byte is widened to double so it can go
                                    // into the statistics analysis.
                                    lws.Add(lwindowstatus);
                                    lkr.Add(lknockratio);
                                    lks.Add(lknocksaturation);
                                    lrs.Add(lreferencesaturation);
                                }
                            }
                        }


                        // Each analysis covers the pooled values of all cylinders together, so
                        // these rows describe the whole recording, not one cylinder.
                        ArrayStatisticAnalysis larrstatisticanalysiswindowstatus = new ArrayStatisticAnalysis(lws),
                            larrstatisticanalysisknockratio = new ArrayStatisticAnalysis(lkr),
                            larrstatisticanalysisknocksat = new ArrayStatisticAnalysis(lks),
                            larrstatisticanalysisrefsat = new ArrayStatisticAnalysis(lrs);

                        // Ends and flushes the header row buffered before the collection loop.
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        // Same layout as the cyclic statistics rows: empty column, label, then the
                        // four knock values.
                        ltxtwtr.Buffer(string.Empty);//empty
                        ltxtwtr.Buffer("Average");
                        ltxtwtr.Buffer(larrstatisticanalysiswindowstatus.Average.ToString());//Window Status
                        ltxtwtr.Buffer(larrstatisticanalysisknockratio.Average.ToString());//Knock Ratio
                        ltxtwtr.Buffer(larrstatisticanalysisknocksat.Average.ToString());//Knock Saturation
                        ltxtwtr.Buffer(larrstatisticanalysisrefsat.Average.ToString(), false);//Reference Saturation
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        ltxtwtr.Buffer(string.Empty);//empty
                        ltxtwtr.Buffer("Min");
                        ltxtwtr.Buffer(larrstatisticanalysiswindowstatus.Min.ToString());//Window Status
                        ltxtwtr.Buffer(larrstatisticanalysisknockratio.Min.ToString());//Knock Ratio
                        ltxtwtr.Buffer(larrstatisticanalysisknocksat.Min.ToString());//Knock Saturation
                        ltxtwtr.Buffer(larrstatisticanalysisrefsat.Min.ToString(), false);//Reference Saturation
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        ltxtwtr.Buffer(string.Empty);//empty
                        ltxtwtr.Buffer("Max");
                        ltxtwtr.Buffer(larrstatisticanalysiswindowstatus.Max.ToString());//Window Status
                        ltxtwtr.Buffer(larrstatisticanalysisknockratio.Max.ToString());//Knock Ratio
                        ltxtwtr.Buffer(larrstatisticanalysisknocksat.Max.ToString());//Knock Saturation
                        ltxtwtr.Buffer(larrstatisticanalysisrefsat.Max.ToString(), false);//Reference Saturation
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        ltxtwtr.Buffer(string.Empty);//empty
                        ltxtwtr.Buffer("Standard Deviation");
                        ltxtwtr.Buffer(larrstatisticanalysiswindowstatus.StandardDeviation.ToString());//Window Status
                        ltxtwtr.Buffer(larrstatisticanalysisknockratio.StandardDeviation.ToString());//Knock Ratio
                        ltxtwtr.Buffer(larrstatisticanalysisknocksat.StandardDeviation.ToString());//Knock Saturation
                        ltxtwtr.Buffer(larrstatisticanalysisrefsat.StandardDeviation.ToString(), false);//Reference Saturation
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.FlushBuffer();

                        // The knock sample table header starts on a new line, and rows then open
                        // with their own new line, as in the cyclic table.
                        ltxtwtr.BufferNewLine(false);
                        ltxtwtr.Buffer("Cylinder");
                        ltxtwtr.Buffer("Sample #");

                        ltxtwtr.Buffer("Window Status");
                        ltxtwtr.Buffer("Knock Ratio [%]");
                        ltxtwtr.Buffer("Knock Saturation [%]");
                        ltxtwtr.Buffer("Reference Saturation [%]", false);
                        ltxtwtr.FlushBuffer();

                        // Uses the precomputed tuples; a cylinder whose list is empty writes no
                        // rows.
                        foreach (KeyValuePair<int, List<Tuple<byte, double, double, double>>> lkvp in lkcirdrtuples)
                        {
                            // Numbering restarts at 1 for each cylinder and counts only the tuples
                            // that were stored for it.
                            int lijs = 1;

                            foreach (Tuple<byte, double, double, double> lintsubitr in lkvp.Value)
                            {
                                // Each row is cylinder, sample number, then the four tuple items.
                                ltxtwtr.BufferNewLine(false);
                                ltxtwtr.Buffer(lkvp.Key.ToString());//Cylinder
                                ltxtwtr.Buffer(lijs.ToString());//Sample #

                                // Item1 is the byte window status, written as an integer.
                                ltxtwtr.Buffer(lintsubitr.Item1.ToString());//Window Status
                                ltxtwtr.Buffer(lintsubitr.Item2.ToString());//Knock Ratio
                                ltxtwtr.Buffer(lintsubitr.Item3.ToString());//Knock Saturation
                                ltxtwtr.Buffer(lintsubitr.Item4.ToString(), false);//Reference Saturation
                                ltxtwtr.FlushBuffer();

                                lijs++;
                            }
                        }
                    }
                }
            }

        }
    }
}
