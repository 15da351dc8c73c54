/*
 * Holds the combustion results of one engine cycle for one cylinder, and collects many such cycles
 * into a log. A record is filled in one of two ways. Live, CopyDataFromInterface pulls each value
 * from a CAN connection model after checking its validity flag. Offline,
 * RTCDCDataRecordLog.ReadFromFile reads named double matrices from a .mat file and builds one
 * record per cycle column. The live copy stops at the first value that is not valid, clears the
 * record and returns false, so it sets IsValid only after every value and vector has been taken.
 * The log keeps the crank-angle and volume arrays once, next to the list of per-cycle records that
 * carry the pressure and heat-release vectors.
 */
namespace BelvoRo.Core.Models
{
    using Lfa;
    using MotoSim.Common.Data;
    using MotoSim.Common.Extensions;
    using MotoSim.Common.IO;
    using MotoSim.Common.Protocols.Obtanix;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// RTCDC data record.
    /// </summary>
    sealed public class RTCDCDataRecord : DataRecord
    {
        #region Private variables

        /// <summary>
        /// Index of the cylinder this record describes: set by the constructor, or in ReadFromFile
        /// from the Cylinder matrix cast to int.
        /// </summary>
        private int mCylinder;

        /// <summary>
        /// Filled from the interface's CycleNumber or from the file's EventNumber matrix, cast to
        /// uint in both cases.
        /// </summary>
        private uint mEventNumber;

        private float mAverageSpeed;

        private float mMAP;

        private float mSOC;

        private float mCA10;

        private float mCAx1;

        private float mCA50;

        private float mCAx2;

        private float mCA90;

        private float mPeakPressureCrankAngle;
        
        private float mPeakPressure;

        private float mPMEP;

        private float mIMEPNet;

        private float mIMEPGross;

        private float mHRRMax;

        private float mHRRMaxCrankAngle;

        private float mCumulativeHR;

        private float mRateOfPressureRise;

        private float mCombustionIntensity;

        private float mKnockIntensity;

        private float mMaxKnockRipple;

        private float mKnockRippleSum;

        private float mMaxKnockPressure;

        private float mHRSlopeChange;

        /// <summary>
        /// Misfire and latefire status are held as float and copied as received, with no conversion
        /// to a boolean.
        /// </summary>
        private float mMisfireStatus;

        private float mLatefireStatus;

        /// <summary>
        /// Per-cycle vectors are null until set and null again after Reset. CopyDataFromInterface
        /// fills them with newly allocated arrays, and ReadFromFile fills them with one array per
        /// matrix column.
        /// </summary>
        private float[] mCylinderPressure;

        private float[] mMotoredPressure;

        private float[] mRawHeatRelease;

        private float[] mNormalizedHeatRelease;

        private float[] mIntegratedHeatRelease;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the cylinder index.
        /// </summary>
        public int Cylinder
        {
          get { return mCylinder; }
          set { mCylinder = value; }
        }

        /// <summary>
        /// Gets or sets the event number.
        /// </summary>
        public uint EventNumber
        {
          get { return mEventNumber; }
          set { mEventNumber = value; }
        }

        /// <summary>
        /// Gets or sets the average speed.
        /// </summary>
        public float AverageSpeed
        {
          get { return mAverageSpeed; }
          set { mAverageSpeed = value; }
        }

        /// <summary>
        /// Gets or sets the manifold absolute pressure.
        /// </summary>
        public float MAP
        {
          get { return mMAP; }
          set { mMAP = value; }
        }

        /// <summary>
        /// Gets or sets the SOC current.
        /// </summary>
        public float SOC
        {
          get { return mSOC; }
          set { mSOC = value; }
        }

        /// <summary>
        /// Gets or sets the CA10 current.
        /// </summary>
        public float CA10
        {
          get { return mCA10; }
          set { mCA10 = value; }
        }

        /// <summary>
        /// Gets or sets the CAx1 current.
        /// </summary>
        public float CAx1
        {
          get { return mCAx1; }
          set { mCAx1 = value; }
        }

        /// <summary>
        /// Gets or sets the CA50 current.
        /// </summary>
        public float CA50
        {
          get { return mCA50; }
          set { mCA50 = value; }
        }

        /// <summary>
        /// Gets or sets the CAx2 current.
        /// </summary>
        public float CAx2
        {
          get { return mCAx2; }
          set { mCAx2 = value; }
        }

        /// <summary>
        /// Gets or sets the CA90 current.
        /// </summary>
        public float CA90
        {
          get { return mCA90; }
          set { mCA90 = value; }
        }

        /// <summary>
        /// Gets or sets the Peak pressure crank angle.
        /// </summary>
        public float PeakPressureCrankAngle
        {
          get { return mPeakPressureCrankAngle; }
          set { mPeakPressureCrankAngle = value; }
        }

        /// <summary>
        /// Gets or sets the Peak pressure.
        /// </summary>
        public float PeakPressure
        {
          get { return mPeakPressure; }
          set { mPeakPressure = value; }
        }

        /// <summary>
        /// Gets or sets the rate of pressure rise.
        /// </summary>
        public float RateOfPressureRise
        {
          get { return mRateOfPressureRise; }
          set { mRateOfPressureRise = value; }
        }

        /// <summary>
        /// Gets or sets the combustion intensity.
        /// </summary>
        public float CombustionIntensity
        {
          get { return mCombustionIntensity; }
          set { mCombustionIntensity = value; }
        }

        /// <summary>
        /// Gets or sets the knock intensity.
        /// </summary>
        public float KnockIntensity
        {
          get { return mKnockIntensity; }
          set { mKnockIntensity = value; }
        }

        /// <summary>
        /// Gets or sets the max knock pressure.
        /// </summary>
        public float MaxKnockPressure
        {
          get { return mMaxKnockPressure; }
          set { mMaxKnockPressure = value; }
        }

        /// <summary>
        /// Gets or sets the max knock ripple.
        /// </summary>
        public float MaxKnockRipple
        {
          get { return mMaxKnockRipple; }
          set { mMaxKnockRipple = value; }
        }

        /// <summary>
        /// Gets or sets the knock ripple sum.
        /// </summary>
        public float KnockRippleSum
        {
          get { return mKnockRippleSum; }
          set { mKnockRippleSum = value; }
        }

        /// <summary>
        /// Gets or sets the HR slope change.
        /// </summary>
        public float HRSlopeChange
        {
          get { return mHRSlopeChange; }
          set { mHRSlopeChange = value; }
        }

        /// <summary>
        /// Gets or sets the PMEP.
        /// </summary>
        public float PMEP
        {
          get { return mPMEP; }
          set { mPMEP = value; }
        }

        /// <summary>
        /// Gets or sets the IMEP gross.
        /// </summary>
        public float IMEPGross
        {
          get { return mIMEPGross; }
          set { mIMEPGross = value; }
        }

        /// <summary>
        /// Gets or sets the IMEP net.
        /// </summary>
        public float IMEPNet
        {
          get { return mIMEPNet; }
          set { mIMEPNet = value; }
        }

        /// <summary>
        /// Gets or sets the HRR max.
        /// </summary>
        public float HRRMax
        {
          get { return mHRRMax; }
          set { mHRRMax = value; }
        }

        /// <summary>
        /// Gets or sets the HRR max crank angle.
        /// </summary>
        public float HRRMaxCrankAngle
        {
          get { return mHRRMaxCrankAngle; }
          set { mHRRMaxCrankAngle = value; }
        }

        /// <summary>
        /// Gets or sets the cumulative heat release.
        /// </summary>
        public float CumulativeHR
        {
          get { return mCumulativeHR; }
          set { mCumulativeHR = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether a misfire has happened.
        /// </summary>
        public float MisfireStatus
        {
          get { return mMisfireStatus; }
          set { mMisfireStatus = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether a latefire has happened.
        /// </summary>
        public float LatefireStatus
        {
          get { return mLatefireStatus; }
          set { mLatefireStatus = value; }
        }

        /// <summary>
        /// Gets or sets the cylinder pressure.
        /// </summary>
        public float[] CylinderPressure
        {
          // The setter keeps the array reference it is given, so a caller that changes that array
          // afterwards also changes this record's data.
          get { return this.mCylinderPressure; }
          set { this.mCylinderPressure = value; }
        }

        /// <summary>
        /// Gets or sets the motored cylinder pressure.
        /// </summary>
        public float[] MotoredPressure
        {
          get { return this.mMotoredPressure; }
          set { this.mMotoredPressure = value; }
        }

        /// <summary>
        /// Gets or sets the raw heat release.
        /// </summary>
        public float[] RawHeatRelease
        {
          get { return this.mRawHeatRelease; }
          set { this.mRawHeatRelease = value; }
        }

        /// <summary>
        /// Gets or sets the normalized heat release.
        /// </summary>
        public float[] NormalizedHeatRelease
        {
          get { return this.mNormalizedHeatRelease; }
          set { this.mNormalizedHeatRelease = value; }
        }

        /// <summary>
        /// Gets or sets the integrated heat release.
        /// </summary>
        public float[] IntegratedHeatRelease
        {
          get { return this.mIntegratedHeatRelease; }
          set { this.mIntegratedHeatRelease = value; }
        }

        #endregion

        #region Constructor, copy

        /// <summary>
        /// Initializes a new instance of the RTCDCDataRecord.
        /// </summary>
        /// <param name="cylinder">Cylinder index</param>
        public RTCDCDataRecord(int cylinder) 
        {
          // Only the cylinder index is set here: the other scalars start at 0 and the vectors at
          // null until a copy or the file loader fills them.
          Cylinder = cylinder;
        }

        /// <summary>
        /// Resets the variables to their default values.
        /// </summary>
        private void Reset()
        {
          // Sets the scalars listed here to 0 and the vectors to null, then lets the base class
          // clear its own state. CopyDataFromInterface calls it on every failed validity check.
          EventNumber = 0;
          // Cylinder is cleared too, so after a failed CopyDataFromInterface the record no longer
          // carries the index passed to the constructor.
          Cylinder = 0;
          AverageSpeed = 0;
          MAP = 0;
          SOC = 0;
          CA10 = 0;
          CAx1 = 0;
          CA50 = 0;
          CAx2 = 0;
          CA90 = 0;
          PeakPressureCrankAngle = 0;
          PeakPressure = 0;
          RateOfPressureRise = 0;
          PMEP = 0;
          IMEPGross = 0;
          IMEPNet = 0;
          HRRMax = 0;
          HRRMaxCrankAngle = 0;
          CumulativeHR = 0;
          MisfireStatus = 0;
          LatefireStatus = 0;
          CombustionIntensity = 0;
          KnockRippleSum = 0;
          MaxKnockPressure = 0;
          MaxKnockRipple = 0;
          // Vectors become null rather than empty arrays, so code that reads them after a failed
          // copy has to check for null before using Length or indexing.
          CylinderPressure = null;
          MotoredPressure = null;
          RawHeatRelease = null;
          NormalizedHeatRelease = null;
          IntegratedHeatRelease = null;

          // Called last, after this class's fields are cleared; what it resets is defined in
          // DataRecord.
          base.Reset();
        }

        /// <summary>
        /// Copies data from the connection object of LECMAux.
        /// </summary>
        /// <param name="connection">Data connection object</param>
        /// <returns>true if data was copied successfully</returns>
        public bool CopyDataFromInterface(LECMAuxCANConnectionModel connection)
        {
          // check to see if cycle number model is valid... if this is not updated, nothing else is.
          if (!connection.RTCDCDataInterface.Model.CycleNumber.IsDataValid)
          {
            // Any invalid value ends the copy: Reset clears what was taken so far and false is
            // returned. This path does not set IsValid itself.
            Reset();
            return false;
          }

          // The cycle number is checked before anything else. The same check-then-assign pattern
          // follows for each value in a fixed order, and each value is cast to the record's field
          // type.
          EventNumber = (uint)connection.RTCDCDataInterface.Model.CycleNumber.Value;

          // Speed comes from the encoder interface, not the RTCDC interface, so a stale encoder
          // value rejects the whole record even when all combustion values are valid.
          if (!connection.EncoderDataInterface.Model.AverageSpeed.IsDataValid)
          {
            Reset();
            return false;
          }

          AverageSpeed = (float)connection.EncoderDataInterface.Model.AverageSpeed.Value;

          if (!connection.RTCDCDataInterface.Model.MAP.IsDataValid)
          {
            Reset();
            return false;
          }

          MAP = (float)connection.RTCDCDataInterface.Model.MAP.Value;

          if (!connection.RTCDCDataInterface.Model.SOC.IsDataValid)
          {
            Reset();
            return false;
          }

          SOC = (float)connection.RTCDCDataInterface.Model.SOC.Value;

          if (!connection.RTCDCDataInterface.Model.CA10.IsDataValid)
          {
            Reset();
            return false;
          }
          CA10 = (float)connection.RTCDCDataInterface.Model.CA10.Value;

          if (!connection.RTCDCDataInterface.Model.CAx1.IsDataValid)
          {
            Reset();
            return false;
          }
          CAx1 = (float)connection.RTCDCDataInterface.Model.CAx1.Value;

          if (!connection.RTCDCDataInterface.Model.CA50.IsDataValid)
          {
            Reset();
            return false;
          }
          CA50 = (float)connection.RTCDCDataInterface.Model.CA50.Value;

          if (!connection.RTCDCDataInterface.Model.CAx2.IsDataValid)
          {
            Reset();
            return false;
          }
          CAx2 = (float)connection.RTCDCDataInterface.Model.CAx2.Value;

          if (!connection.RTCDCDataInterface.Model.CA90.IsDataValid)
          {
            Reset();
            return false;
          }
          CA90 = (float)connection.RTCDCDataInterface.Model.CA90.Value;

          if (!connection.RTCDCDataInterface.Model.PeakPressureCrankAngle.IsDataValid)
          {
            Reset();
            return false;
          }
          PeakPressureCrankAngle = (float)connection.RTCDCDataInterface.Model.PeakPressureCrankAngle.Value;

          if (!connection.RTCDCDataInterface.Model.PeakPressure.IsDataValid)
          {
            Reset();
            return false;
          }
          PeakPressure = (float)connection.RTCDCDataInterface.Model.PeakPressure.Value;

          if (!connection.RTCDCDataInterface.Model.RateOfPressureRise.IsDataValid)
          {
            Reset();
            return false;
          }
          RateOfPressureRise = (float)connection.RTCDCDataInterface.Model.RateOfPressureRise.Value;

          if (!connection.RTCDCDataInterface.Model.CombustionIntensity.IsDataValid)
          {
            Reset();
            return false;
          }
          CombustionIntensity = (float)connection.RTCDCDataInterface.Model.CombustionIntensity.Value;

          if (!connection.RTCDCDataInterface.Model.KnockIntensity.IsDataValid)
          {
            Reset();
            return false;
          }
          KnockIntensity = (float)connection.RTCDCDataInterface.Model.KnockIntensity.Value;

          // The interface names differ from the record's here: KnockMaxPressure feeds
          // MaxKnockPressure and KnockMaxRipple feeds MaxKnockRipple.
          if (!connection.RTCDCDataInterface.Model.KnockMaxPressure.IsDataValid)
          {
            Reset();
            return false;
          }
          MaxKnockPressure = (float)connection.RTCDCDataInterface.Model.KnockMaxPressure.Value;

          if (!connection.RTCDCDataInterface.Model.KnockMaxRipple.IsDataValid)
          {
            Reset();
            return false;
          }
          MaxKnockRipple = (float)connection.RTCDCDataInterface.Model.KnockMaxRipple.Value;

          if (!connection.RTCDCDataInterface.Model.KnockRippleSum.IsDataValid)
          {
            Reset();
            return false;
          }
          KnockRippleSum = (float)connection.RTCDCDataInterface.Model.KnockRippleSum.Value;

          if (!connection.RTCDCDataInterface.Model.HRSlopeChange.IsDataValid)
          {
            Reset();
            return false;
          }
          HRSlopeChange = (float)connection.RTCDCDataInterface.Model.HRSlopeChange.Value;

          if (!connection.RTCDCDataInterface.Model.PMEP.IsDataValid)
          {
            Reset();
            return false;
          }
          PMEP = (float)connection.RTCDCDataInterface.Model.PMEP.Value;

          if (!connection.RTCDCDataInterface.Model.IMEPGross.IsDataValid)
          {
            Reset();
            return false;
          }
          IMEPGross = (float)connection.RTCDCDataInterface.Model.IMEPGross.Value;

          if (!connection.RTCDCDataInterface.Model.IMEPNet.IsDataValid)
          {
            Reset();
            return false;
          }
          IMEPNet = (float)connection.RTCDCDataInterface.Model.IMEPNet.Value;

          if (!connection.RTCDCDataInterface.Model.HRRMax.IsDataValid)
          {
            Reset();
            return false;
          }
          HRRMax = (float)connection.RTCDCDataInterface.Model.HRRMax.Value;

          if (!connection.RTCDCDataInterface.Model.HRRMaxCrankAngle.IsDataValid)
          {
            Reset();
            return false;
          }
          HRRMaxCrankAngle = (float)connection.RTCDCDataInterface.Model.HRRMaxCrankAngle.Value;

          if (!connection.RTCDCDataInterface.Model.CumulativeHR.IsDataValid)
          {
            Reset();
            return false;
          }
          CumulativeHR = (float)connection.RTCDCDataInterface.Model.CumulativeHR.Value;

          if (!connection.RTCDCDataInterface.Model.MisfireStatus.IsDataValid)
          {
            Reset();
            return false;
          }
          MisfireStatus = (float)connection.RTCDCDataInterface.Model.MisfireStatus.Value;

          if (!connection.RTCDCDataInterface.Model.LatefireStatus.IsDataValid)
          {
            Reset();
            return false;
          }
          LatefireStatus = (float)connection.RTCDCDataInterface.Model.LatefireStatus.Value;

          // Vectors are checked last, so if any vector is not valid, Reset also clears every
          // scalar already assigned above.
          if (!connection.RTCDCDataInterface.Model.FullCycleCylinderPressureVector.IsDataValid)
          {
            Reset();
            return false;
          }
          // ToType converts the value to float[]. If the result is not a float[], the as cast
          // gives null and reading Length on the next line throws NullReferenceException.
          var tempObj = connection.RTCDCDataInterface.Model.FullCycleCylinderPressureVector.Value.ToType(typeof(float[]), null) as float[];
          // Copying into a new array gives the record its own buffer, separate from the array
          // ToType returned. The field is written directly rather than through the property.
          mCylinderPressure = new float[tempObj.Length];
          tempObj.CopyTo(mCylinderPressure, 0);
          
          if (!connection.RTCDCDataInterface.Model.MotoredPressureVector.IsDataValid)
          {
            Reset();
            return false;
          }
          // tempObj is reused for each vector, with the same convert, allocate and copy steps; a
          // failed check between vectors still clears the vectors already copied.
          tempObj = connection.RTCDCDataInterface.Model.MotoredPressureVector.Value.ToType(typeof(float[]), null) as float[];
          mMotoredPressure = new float[tempObj.Length];
          tempObj.CopyTo(mMotoredPressure, 0);

          if (!connection.RTCDCDataInterface.Model.HeatReleaseVector.IsDataValid)
          {
            Reset();
            return false;
          }
          tempObj = connection.RTCDCDataInterface.Model.HeatReleaseVector.Value.ToType(typeof(float[]), null) as float[];
          mRawHeatRelease = new float[tempObj.Length];
          tempObj.CopyTo(mRawHeatRelease, 0);

          if (!connection.RTCDCDataInterface.Model.NormalizedHeatReleaseVector.IsDataValid)
          {
            Reset();
            return false;
          }
          tempObj = connection.RTCDCDataInterface.Model.NormalizedHeatReleaseVector.Value.ToType(typeof(float[]), null) as float[];
          mNormalizedHeatRelease = new float[tempObj.Length];
          tempObj.CopyTo(mNormalizedHeatRelease, 0);

          if (!connection.RTCDCDataInterface.Model.IntegratedHeatReleaseVector.IsDataValid)
          {
            Reset();
            return false;
          }
          tempObj = connection.RTCDCDataInterface.Model.IntegratedHeatReleaseVector.Value.ToType(typeof(float[]), null) as float[];
          mIntegratedHeatRelease = new float[tempObj.Length];
          tempObj.CopyTo(mIntegratedHeatRelease, 0);

          // Reached only after all 31 validity checks pass, 26 scalars and then 5 vectors. A
          // single invalid value anywhere returns false before this point.
          IsValid = true;

          return true;
        }

        #endregion
    }

    /// <summary>
    /// A list of cycle records plus the crank-angle and volume arrays shared by all of them; built
    /// empty, from given data, or from a .mat file by ReadFromFile.
    /// </summary>
    sealed public class RTCDCDataRecordLog
    {
        #region Private variables

        /// <summary>
        /// Name of the file the log was read from, empty for a log built with the parameterless
        /// constructor; this class only stores it.
        /// </summary>
        private string mFileName;

        /// <summary>
        /// Crank angles for which cylinder pressure was recorded.
        /// </summary>
        private double[] mCylinderPressureCrankAngle;

        /// <summary>
        /// Crank angles for which motored pressure was recorded.
        /// </summary>
        private double[] mMotoredPressureCrankAngle;

        /// <summary>
        /// Volume at the crank angles for which motored pressure was recorded.
        /// </summary>
        private double[] mVolume;

        /// <summary>
        /// Created by the parameterless constructor; the other constructor chains to it so that
        /// AddRange has a list to fill.
        /// </summary>
        private List<RTCDCDataRecord> mRecords;

        #endregion

        #region Static methods

        /// <summary>
        /// Reads .mat file and loads it into the rtcdc data record.
        /// </summary>
        public static RTCDCDataRecordLog ReadFromFile(string filename)
        {
            List<RTCDCDataRecord> dataRecord = new List<RTCDCDataRecord>();
            RTCDCDataRecord cycleRecord;
            int numberOfCycles;
            IEnumerable<MatLazyLoadedArray> allArrays;
            MatDoubleMatrix eventNumber, cylinder, averageSpeed, map, soc, ca10, ca50, ca90, peakPressureCrankAngle, peakPressure;
            MatDoubleMatrix rateOfPressureRise, combustionIntensity, knockIntensity, maxKnockPressure, maxKnockRipple;
            MatDoubleMatrix hrSlopeChange, pmep, imepGross, imepNet, hrrMax, hrrMaxCrankAngle;
            MatDoubleMatrix cylinderPressureCrankAngle, motoredPressureCrankAngle, volume, cylinderPressure, motoredPressure, rawHeatRelease, normalizedHeatRelease, integratedHeatRelease;

            // Read .mat file.
            using (MatFileReader reader = new MatFileReader(filename))
            {
                // Only MAT double-class arrays are kept, so every matrix looked up below must be
                // stored as double in the file or First will not find it.
                allArrays = reader.ReadFiltered(x => x.Class == MatFileArrayClasses.MAT_CLASS_DOUBLE);
            }

            // From the matrices we read above, load the parameters by name.
            eventNumber = allArrays.First(x => x.Name == "EventNumber").Load() as MatDoubleMatrix;
            // First throws InvalidOperationException when no double array has the given name. If
            // Load returns something other than a MatDoubleMatrix, the as cast leaves null and the
            // first indexing of that variable throws.
            cylinder = allArrays.First(x => x.Name == "Cylinder").Load() as MatDoubleMatrix;
            averageSpeed = allArrays.First(x => x.Name == "AverageSpeed").Load() as MatDoubleMatrix;
            map = allArrays.First(x => x.Name == "MAP").Load() as MatDoubleMatrix;
            soc = allArrays.First(x => x.Name == "SOC").Load() as MatDoubleMatrix;
            ca10 = allArrays.First(x => x.Name == "CA10").Load() as MatDoubleMatrix;
            ca50 = allArrays.First(x => x.Name == "CA50").Load() as MatDoubleMatrix;
            ca90 = allArrays.First(x => x.Name == "CA90").Load() as MatDoubleMatrix;
            peakPressureCrankAngle = allArrays.First(x => x.Name == "PeakPressureCrankAngle").Load() as MatDoubleMatrix;
            peakPressure = allArrays.First(x => x.Name == "PeakPressure").Load() as MatDoubleMatrix;
            rateOfPressureRise = allArrays.First(x => x.Name == "RateOfPressureRise").Load() as MatDoubleMatrix;
            combustionIntensity = allArrays.First(x => x.Name == "CombustionIntensity").Load() as MatDoubleMatrix;
            knockIntensity = allArrays.First(x => x.Name == "KnockIntensity").Load() as MatDoubleMatrix;
            maxKnockPressure = allArrays.First(x => x.Name == "MaxKnockPressure").Load() as MatDoubleMatrix;
            maxKnockRipple = allArrays.First(x => x.Name == "MaxKnockRipple").Load() as MatDoubleMatrix;
            hrSlopeChange = allArrays.First(x => x.Name == "HRSlopeChange").Load() as MatDoubleMatrix;
            pmep = allArrays.First(x => x.Name == "PMEP").Load() as MatDoubleMatrix;
            imepGross = allArrays.First(x => x.Name == "IMEPGross").Load() as MatDoubleMatrix;
            imepNet = allArrays.First(x => x.Name == "IMEPNet").Load() as MatDoubleMatrix;
            hrrMax = allArrays.First(x => x.Name == "HRRMax").Load() as MatDoubleMatrix;
            hrrMaxCrankAngle = allArrays.First(x => x.Name == "HRRMaxCrankAngle").Load() as MatDoubleMatrix;
            // These three describe all cycles at once; only their first column is used when the
            // log is built.
            cylinderPressureCrankAngle = allArrays.First(x => x.Name == "CylinderPressureCrankAngle").Load() as MatDoubleMatrix;
            motoredPressureCrankAngle = allArrays.First(x => x.Name == "MotoredPressureCrankAngle").Load() as MatDoubleMatrix;
            volume = allArrays.First(x => x.Name == "Volume").Load() as MatDoubleMatrix;
            // Vector matrices hold one column per cycle, each column being the full vector for
            // that cycle.
            cylinderPressure = allArrays.First(x => x.Name == "CylinderPressure").Load() as MatDoubleMatrix;
            motoredPressure = allArrays.First(x => x.Name == "MotoredPressure").Load() as MatDoubleMatrix;
            rawHeatRelease = allArrays.First(x => x.Name == "RawHeatRelease").Load() as MatDoubleMatrix;
            normalizedHeatRelease = allArrays.First(x => x.Name == "NormalizedHeatRelease").Load() as MatDoubleMatrix;
            integratedHeatRelease = allArrays.First(x => x.Name == "IntegratedHeatRelease").Load() as MatDoubleMatrix;

            // The cycle count comes from EventNumber alone. Every other scalar matrix must have at
            // least that many columns in row 0, and every vector matrix at least that many
            // columns, or the reads below go past the matrix.
            numberOfCycles = (int)eventNumber.NumberOfElements;

            for (int i = 0; i < numberOfCycles; i++)
            {
                // Scalars are read from row 0, column i. For example, with EventNumber stored as a
                // 1×3 row, i runs from 0 to 2 and cylinder[0, 1] is the second cycle's cylinder. A
                // 3×1 column would also give three cycles, but [0, i] expects a row layout.
                cycleRecord = new RTCDCDataRecord((int)cylinder[0, i]);
                cycleRecord.EventNumber = (uint)eventNumber[0, i];
                cycleRecord.AverageSpeed = (float)averageSpeed[0, i];
                cycleRecord.MAP = (float)map[0, i];
                cycleRecord.SOC = (float)soc[0, i];
                cycleRecord.CA10 = (float)ca10[0, i];
                cycleRecord.CA50 = (float)ca50[0, i];
                cycleRecord.CA90 = (float)ca90[0, i];
                cycleRecord.PeakPressureCrankAngle = (float)peakPressureCrankAngle[0, i];
                cycleRecord.PeakPressure = (float)peakPressure[0, i];
                cycleRecord.RateOfPressureRise = (float)rateOfPressureRise[0, i];
                cycleRecord.CombustionIntensity = (float)combustionIntensity[0, i];
                cycleRecord.KnockIntensity = (float)knockIntensity[0, i];
                cycleRecord.MaxKnockPressure = (float)maxKnockPressure[0, i];
                cycleRecord.MaxKnockRipple = (float)maxKnockRipple[0, i];
                cycleRecord.HRSlopeChange = (float)hrSlopeChange[0, i];
                cycleRecord.PMEP = (float)pmep[0, i];
                cycleRecord.IMEPGross = (float)imepGross[0, i];
                cycleRecord.IMEPNet = (float)imepNet[0, i];
                cycleRecord.HRRMax = (float)hrrMax[0, i];
                cycleRecord.HRRMaxCrankAngle = (float)hrrMaxCrankAngle[0, i];
                // GetColumn(i) takes the i-th cycle's whole vector, converted to a new float array
                // for each record. For example, a 720×3 CylinderPressure matrix gives 720 values
                // for i = 1.
                cycleRecord.CylinderPressure = cylinderPressure.GetColumn(i).Convert<float, double>().ToArray();
                cycleRecord.MotoredPressure = motoredPressure.GetColumn(i).Convert<float, double>().ToArray();
                cycleRecord.RawHeatRelease = rawHeatRelease.GetColumn(i).Convert<float, double>().ToArray();
                cycleRecord.NormalizedHeatRelease = normalizedHeatRelease.GetColumn(i).Convert<float, double>().ToArray();
                cycleRecord.IntegratedHeatRelease = integratedHeatRelease.GetColumn(i).Convert<float, double>().ToArray();

                // CAx1, CAx2, CumulativeHR, MisfireStatus and LatefireStatus are not read from the
                // file, so they stay 0 in these records, and IsValid is not set on them.
                dataRecord.Add(cycleRecord);
            }

            // Only column 0 of the crank-angle and volume matrices is kept. The constructor copies
            // these columns and the record list into the new log.
            return new RTCDCDataRecordLog(filename, cylinderPressureCrankAngle.GetColumn(0), motoredPressureCrankAngle.GetColumn(0), volume.GetColumn(0), dataRecord);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets an IEnumerable of crank angles for which cylinder pressure was recorded.
        /// </summary>
        public IEnumerable<double> CylinderPressureCrankAngle
        {
            // Returns the stored array itself typed as IEnumerable, not a copy; the two properties
            // below do the same.
            get { return mCylinderPressureCrankAngle; }
        }

        /// <summary>
        /// Gets an IEnumerable of crank angles for which motored pressure was recorded.
        /// </summary>
        public IEnumerable<double> MotoredPressureCrankAngle
        {
            get { return mMotoredPressureCrankAngle; }
        }

        /// <summary>
        /// Gets an IEnumerable of the recorded volume.
        /// </summary>
        public IEnumerable<double> Volume
        {
            get { return mVolume; }
        }

        /// <summary>
        /// Gets an IEnumerable of RTCDCDataRecords.
        /// </summary>
        public IEnumerable<RTCDCDataRecord> Records
        {
            // Exposes the internal list as IEnumerable; use the indexer or Count for
            // position-based access.
            get { return mRecords; }
        }

        /// <summary>
        /// Gets an RTCDCDataRecord for the index given.
        /// </summary>
        public RTCDCDataRecord this[int index]
        {
            // An index outside 0 to Count - 1 makes List<T> throw ArgumentOutOfRangeException.
            get { return mRecords[index]; }
        }

        /// <summary>
        /// Gets the number of records in the log.
        /// </summary>
        public int Count
        {
            get { return mRecords.Count; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the RTCDCDataRecordLog.
        /// </summary>
        public RTCDCDataRecordLog()
        {
            // Uses empty arrays and an empty list rather than null, so the properties, indexer and
            // Count work on a log that was never loaded.
            mFileName = string.Empty;
            mCylinderPressureCrankAngle = new double[] { };
            mMotoredPressureCrankAngle = new double[] { };
            mVolume = new double[] { };
            mRecords = new List<RTCDCDataRecord>();
        }

        /// <summary>
        /// Initializes a new instance of the RTCDCDataRecordLog.
        /// </summary>
        public RTCDCDataRecordLog(string filename,
                                  IEnumerable<double> cylinderPressureCrankAngle,
                                  IEnumerable<double> motoredPressureCrankAngle,
                                  IEnumerable<double> volume,
                                  IEnumerable<RTCDCDataRecord> records) : this()
        {
            this.mFileName = filename;
            // ToArray stores a separate array built from each sequence; a null argument throws
            // ArgumentNullException.
            this.mCylinderPressureCrankAngle = cylinderPressureCrankAngle.ToArray();
            this.mMotoredPressureCrankAngle = motoredPressureCrankAngle.ToArray();
            this.mVolume = volume.ToArray();
            // AddRange appends to the list that this() created. The record objects themselves are
            // shared, not copied, so changes to a record show through the log and through the
            // caller's sequence alike.
            this.mRecords.AddRange(records);
        }

        #endregion
    }
}
