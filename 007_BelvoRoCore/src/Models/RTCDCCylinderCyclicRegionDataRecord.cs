/*
 * Holds one cylinder's set of per-cycle combustion values taken from an
 * RTCDCCylinderCyclicRegionDataInterface. CopyDataFromInterface reads the interface's fields one
 * at a time in a fixed order, checking each field's IsDataValid flag before storing its Value
 * through a private setter. The first invalid field ends the copy with IsValid false and a false
 * return; only when all twenty-two checked fields pass is the record marked valid. Callers read
 * the results through the read-only properties, which change only when a copy runs.
 */
using LogParser;
using MotoSim.Protocols;
using Obtanix.SharedMemoryRegions.Rtcdc;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Sealed, so the copy logic cannot be changed by a subclass; IsValid is not declared here and
    /// comes from DataRecord.
    /// </summary>
    public sealed class RTCDCCylinderCyclicRegionDataRecord : DataRecord
    {
        /// <summary>
        /// Set from the interface on every copy, including copies that fail a later validity check.
        /// </summary>
        private int mCylinder;
        private double mSOC;
        private double mCA10;
        private double mCAx1;
        private double mCA50;
        private double mCAx2;
        private double mCA90;
        private double mPeakLocation;
        private double mPeakPressure;
        private double mMaxKnockPressure;
        private double mKnockRippleSum;
        private double mIMEPGross;
        private double mIMEPNet;
        private double mPMEP;
        private double mROPRMax;
        private double mCOVOfIMEP;
        private double mKnockIntensity;
        private double mCombustionIntensity;
        private double mMisfirePercent;
        private double mLatefirePercent;
        /// <summary>
        /// The two counts are unsigned integers, unlike the double-valued measurements above.
        /// </summary>
        private uint mMisfireCount;
        private uint mLatefireCount;
        /// <summary>
        /// Holds the sensor status after GetBitPackedValue has packed it into a single byte.
        /// </summary>
        private byte mPressureSensorStatus;

        /// <summary>
        /// Every setter is private, so the values change only inside CopyDataFromInterface.
        /// </summary>
        public int Cylinder { get { return mCylinder; } private set { mCylinder = value; } }
        public double SOC { get { return mSOC; } private set { mSOC = value; } }
        public double CA10 { get { return mCA10; } private set { mCA10 = value; } }
        public double CAx1 { get { return mCAx1; } private set { mCAx1 = value; } }
        public double CA50 { get { return mCA50; } private set { mCA50 = value; } }
        public double CAx2 { get { return mCAx2; } private set { mCAx2 = value; } }
        public double CA90 { get { return mCA90; } private set { mCA90 = value; } }
        public double PeakLocation { get { return mPeakLocation; } private set { mPeakLocation = value; } }
        public double PeakPressure { get { return mPeakPressure; } private set { mPeakPressure = value; } }
        public double MaxKnockPressure { get { return mMaxKnockPressure; } private set { mMaxKnockPressure = value; } }
        public double KnockRippleSum { get { return mKnockRippleSum; } private set { mKnockRippleSum = value; } }
        public double IMEPGross { get { return mIMEPGross; } private set { mIMEPGross = value; } }
        public double IMEPNet { get { return mIMEPNet; } private set { mIMEPNet = value; } }
        public double PMEP { get { return mPMEP; } private set { mPMEP = value; } }
        public double ROPRMax { get { return mROPRMax; } private set { mROPRMax = value; } }
        public double COVOfIMEP { get { return mCOVOfIMEP; } private set { mCOVOfIMEP = value; } }
        public double KnockIntensity { get { return mKnockIntensity; } private set { mKnockIntensity = value; } }
        public double CombustionIntensity { get { return mCombustionIntensity; } private set { mCombustionIntensity = value; } }
        public double MisfirePercent { get { return mMisfirePercent; } private set { mMisfirePercent = value; } }
        public double LatefirePercent { get { return mLatefirePercent; } private set { mLatefirePercent = value; } }
        public uint MisfireCount { get { return mMisfireCount; } private set { mMisfireCount = value; } }
        public uint LatefireCount { get { return mLatefireCount; } private set { mLatefireCount = value; } }
        public byte PressureSensorStatus { get { return mPressureSensorStatus; } private set { mPressureSensorStatus = value; } }

        /// <summary>
        /// Leaves every field at zero until the first copy.
        /// </summary>
        public RTCDCCylinderCyclicRegionDataRecord()
            : base()
        {
        }

        /// <summary>
        /// Returns true and sets IsValid only when every field passes. On a false return, fields
        /// checked before the failing one already hold the new values while the failing field and
        /// all later ones keep what they held before, so the properties may mix two cycles and a
        /// caller must check the return value or IsValid before relying on them.
        /// </summary>
        public bool CopyDataFromInterface(RTCDCCylinderCyclicRegionDataInterface dataInterface)
        {
            // Assigned before any check, so even a rejected copy updates Cylinder.
            Cylinder = dataInterface.Cylinder;

            // Each block follows the same pattern: check the flag, stop at the first invalid
            // field, otherwise store its Value. Example: if CA50 is invalid, SOC, CA10 and CAx1
            // are updated, CA50 and everything after it are not, and the method returns false.
            if (dataInterface.SOC.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            SOC = dataInterface.SOC.Value;

            if (dataInterface.CA10.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            CA10 = dataInterface.CA10.Value;

            if (dataInterface.CAx1.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            CAx1 = dataInterface.CAx1.Value;

            if (dataInterface.CA50.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            CA50 = dataInterface.CA50.Value;

            if (dataInterface.CAx2.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            CAx2 = dataInterface.CAx2.Value;

            if (dataInterface.CA90.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            CA90 = dataInterface.CA90.Value;

            if (dataInterface.PeakLocation.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            // The order of these checks fixes which fields are already overwritten when a later
            // one fails; reordering them changes that partial-update result.
            PeakLocation = dataInterface.PeakLocation.Value;

            if (dataInterface.PeakPressure.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            PeakPressure = dataInterface.PeakPressure.Value;

            if (dataInterface.MaxKnockPressure.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            MaxKnockPressure = dataInterface.MaxKnockPressure.Value;

            if (dataInterface.KnockRippleSum.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            KnockRippleSum = dataInterface.KnockRippleSum.Value;

            if (dataInterface.IMEPGross.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            IMEPGross = dataInterface.IMEPGross.Value;

            if (dataInterface.IMEPNet.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            IMEPNet = dataInterface.IMEPNet.Value;

            if (dataInterface.PMEP.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            // PMEP is stored as read; nothing here derives it from the IMEP values.
            PMEP = dataInterface.PMEP.Value;

            if (dataInterface.ROPRMax.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            ROPRMax = dataInterface.ROPRMax.Value;

            if (dataInterface.COVOfIMEP.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            COVOfIMEP = dataInterface.COVOfIMEP.Value;

            if (dataInterface.KnockIntensity.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            KnockIntensity = dataInterface.KnockIntensity.Value;

            if (dataInterface.CombustionIntensity.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            CombustionIntensity = dataInterface.CombustionIntensity.Value;

            if (dataInterface.MisfirePercent.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            MisfirePercent = dataInterface.MisfirePercent.Value;

            if (dataInterface.LatefirePercent.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            LatefirePercent = dataInterface.LatefirePercent.Value;

            if (dataInterface.MisfireCount.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            MisfireCount = dataInterface.MisfireCount.Value;

            if (dataInterface.LatefireCount.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            LatefireCount = dataInterface.LatefireCount.Value;

            // PressureSensorStatus is the last check, so a failure here leaves every other field
            // already updated with the new cycle.
            if (dataInterface.PressureSensorStatus.IsDataValid == false)
            {
                IsValid = false;

                return (false);
            }
            // The status Value is not stored as is; GetBitPackedValue reduces it to the byte kept
            // in mPressureSensorStatus.
            PressureSensorStatus = dataInterface.PressureSensorStatus.Value.GetBitPackedValue();

            // Reached only after all twenty-two checks pass.
            IsValid = true;

            return (true);
        }
    }
}
