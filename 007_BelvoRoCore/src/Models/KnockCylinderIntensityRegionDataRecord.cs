/*
 * Holds one snapshot of knock data for up to eight consecutive cylinders and answers per-cylinder
 * lookups from it. CopyDataFromInterface fills eight parallel slot arrays from the interface's
 * Data1 through Data8 and records Data1's cylinder number as the base. GetValueForCylinder then
 * maps a cylinder number to a slot by subtracting that base. Each copy overwrites all eight slots,
 * so a lookup reflects the most recent copy, and until the first copy every slot reports no new
 * data.
 */
using LogParser;
using MotoSim.Protocols;
using Obtanix.SharedMemoryRegions.Rtcdc;

namespace BelvoRo.Core.Models
{
    public sealed class KnockCylinderIntensityRegionDataRecord : DataRecord
    {
        /// <summary>
        /// Cylinder number held by slot 0; slot i is treated as cylinder FirstCylinder + i. Starts
        /// at 1 and is replaced on every copy.
        /// </summary>
        private int mFirstCylinder;
        /// <summary>
        /// The five arrays are parallel, indexed by slot 0 to 7, and always eight long; an entry is
        /// reported only when the matching mNewDataFlags entry is true.
        /// </summary>
        private double[] mKnockRatios;
        private double[] mKnockSaturations;
        private double[] mReferenceSaturations;
        private byte[] mWindowStatuses;
        /// <summary>
        /// All false after construction, so lookups return false until CopyDataFromInterface has
        /// run.
        /// </summary>
        private bool[] mNewDataFlags;

        public int FirstCylinder { get { return mFirstCylinder; } private set { mFirstCylinder = value; } }

        public KnockCylinderIntensityRegionDataRecord()
            : base()
        {
            mFirstCylinder = 1;
            mKnockRatios = new double[8];
            mKnockSaturations = new double[8];
            mReferenceSaturations = new double[8];
            mWindowStatuses = new byte[8];
            mNewDataFlags = new bool[8];
        }

        public bool CopyDataFromInterface(KnockCylinderIntensityRegionDataInterface dataInterface)
        {
            // Only Data1's cylinder is read and Data2 to Data8 carry no cylinder check, so the
            // slot mapping assumes their cylinders follow on consecutively.
            FirstCylinder = dataInterface.Data1.Cylinder;

            mNewDataFlags[0] = dataInterface.Data1.NewDataAvailable;
            mKnockRatios[0] = dataInterface.Data1.KnockRatio;
            mKnockSaturations[0] = dataInterface.Data1.KnockSaturation;
            mReferenceSaturations[0] = dataInterface.Data1.ReferenceSaturation;
            mWindowStatuses[0] = (byte)dataInterface.Data1.WindowStatus;

            mNewDataFlags[1] = dataInterface.Data2.NewDataAvailable;
            mKnockRatios[1] = dataInterface.Data2.KnockRatio;
            mKnockSaturations[1] = dataInterface.Data2.KnockSaturation;
            mReferenceSaturations[1] = dataInterface.Data2.ReferenceSaturation;
            mWindowStatuses[1] = (byte)dataInterface.Data2.WindowStatus;

            mNewDataFlags[2] = dataInterface.Data3.NewDataAvailable;
            mKnockRatios[2] = dataInterface.Data3.KnockRatio;
            mKnockSaturations[2] = dataInterface.Data3.KnockSaturation;
            mReferenceSaturations[2] = dataInterface.Data3.ReferenceSaturation;
            mWindowStatuses[2] = (byte)dataInterface.Data3.WindowStatus;

            mNewDataFlags[3] = dataInterface.Data4.NewDataAvailable;
            mKnockRatios[3] = dataInterface.Data4.KnockRatio;
            mKnockSaturations[3] = dataInterface.Data4.KnockSaturation;
            mReferenceSaturations[3] = dataInterface.Data4.ReferenceSaturation;
            mWindowStatuses[3] = (byte)dataInterface.Data4.WindowStatus;

            mNewDataFlags[4] = dataInterface.Data5.NewDataAvailable;
            mKnockRatios[4] = dataInterface.Data5.KnockRatio;
            mKnockSaturations[4] = dataInterface.Data5.KnockSaturation;
            mReferenceSaturations[4] = dataInterface.Data5.ReferenceSaturation;
            mWindowStatuses[4] = (byte)dataInterface.Data5.WindowStatus;

            mNewDataFlags[5] = dataInterface.Data6.NewDataAvailable;
            mKnockRatios[5] = dataInterface.Data6.KnockRatio;
            mKnockSaturations[5] = dataInterface.Data6.KnockSaturation;
            mReferenceSaturations[5] = dataInterface.Data6.ReferenceSaturation;
            mWindowStatuses[5] = (byte)dataInterface.Data6.WindowStatus;

            mNewDataFlags[6] = dataInterface.Data7.NewDataAvailable;
            mKnockRatios[6] = dataInterface.Data7.KnockRatio;
            mKnockSaturations[6] = dataInterface.Data7.KnockSaturation;
            mReferenceSaturations[6] = dataInterface.Data7.ReferenceSaturation;
            mWindowStatuses[6] = (byte)dataInterface.Data7.WindowStatus;

            mNewDataFlags[7] = dataInterface.Data8.NewDataAvailable;
            mKnockRatios[7] = dataInterface.Data8.KnockRatio;
            mKnockSaturations[7] = dataInterface.Data8.KnockSaturation;
            mReferenceSaturations[7] = dataInterface.Data8.ReferenceSaturation;
            mWindowStatuses[7] = (byte)dataInterface.Data8.WindowStatus;

            // No field is checked here, so the copy always succeeds and marks the record valid.
            IsValid = true;

            return (true);
        }

        public bool GetValueForCylinder(int cylinder, out double knockRatio, out double knockSaturation, out double referenceSaturation, out byte windowStatus)
        {
            // Converts a cylinder number to a slot. With FirstCylinder 5, cylinder 7 gives index
            // 2, the values copied from Data3; cylinder 4 gives -1 and cylinder 13 gives 8, both
            // out of range.
            int index = cylinder - FirstCylinder;

            if ((index >= 0) && (index < 8))
            {
                if (mNewDataFlags[index] == true)
                {
                    knockRatio = mKnockRatios[index];
                    knockSaturation = mKnockSaturations[index];
                    referenceSaturation = mReferenceSaturations[index];
                    windowStatus = mWindowStatuses[index];

                    return (true);
                }
                else
                {
                    // A slot whose data is not flagged new reports zeros and false, the same as an
                    // out-of-range cylinder, so callers must check the return value rather than
                    // the outputs.
                    knockRatio = 0;
                    knockSaturation = 0;
                    referenceSaturation = 0;
                    windowStatus = 0;

                    return (false);
                }
            }
            else
            {
                knockRatio = 0;
                knockSaturation = 0;
                referenceSaturation = 0;
                windowStatus = 0;

                return (false);
            }
        }
    }
}
