/*
 * Holds one snapshot of knock-window and reference-window data read from a connection model's
 * knock, knock-reference and encoder interfaces. CopyDataFromInterfaces is the entry point: it
 * requires a valid sampling frequency and average speed, then copies the knock window strictly and
 * the reference window leniently, in that order. In the knock copy, the first invalid item resets
 * the whole record to zeros and empty arrays and yields false. Each reference item instead falls
 * back on its own to zero or to a zero-filled array. The two window selections come from the
 * constructor and survive every reset, and each copied array is stored in a new array owned by
 * this record.
 */
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using System;
using System.Linq;

namespace BelvoRo.Core.Models
{
    #region KnockDataRecord Class

    /// <summary>
    ///     Class that defines data record for KnockDataInterface.
    /// </summary>
    public sealed class KnockDataRecord : DataRecord
    {
        #region Private Fields

        /// <summary>
        /// Read from the encoder interface rather than the knock interface, yet cleared with
        /// everything else whenever any knock item turns out invalid.
        /// </summary>
        private float mAverageSpeed;

        /// <summary>
        /// Taken from the knock interface before any window data is read; an invalid value stops
        /// the whole copy.
        /// </summary>
        private int mSamplingFrequency;

        private KnockWindowSelect mKnockWindow;
        /// <summary>
        /// When this is KnockWindowSelect.None, every reference value is forced to its default on
        /// each copy, whatever the source reports; the knock window has no such bypass.
        /// </summary>
        private KnockWindowSelect mReferenceWindow;

        /// <summary>
        /// Reset puts this back to 0, so a stored 0 cannot be told apart from a reset record by
        /// this field alone.
        /// </summary>
        private uint mKnockEventNumber;
        private uint mReferenceEventNumber;

        private float mKnockStartAngle;
        private float mReferenceStartAngle;

        private float mKnockStopAngle;
        private float mReferenceStopAngle;

        private float mKnockFFTMean;
        private float mReferenceFFTMean;

        private float mKnockFFTIntegral;
        private float mReferenceFFTIntegral;

        private float mKnockFFTPeak;
        private float mReferenceFFTPeak;

        /// <summary>
        /// Both counts are stored exactly as reported, and the code keeps no link between them and
        /// the length of KnockSignal.
        /// </summary>
        private int mKnockNumberOfSamples;
        private int mKnockNumberOfSaturatedSamples;

        private int mReferenceNumberOfSamples;
        private int mReferenceNumberOfSaturatedSamples;

        private int mKnockSensor;
        private int mReferenceSensor;

        private float mKnockRatio;

        private float mKnockSignalSaturation;
        private float mReferenceSignalSaturation;

        /// <summary>
        /// None of the six arrays is ever null after construction, because Reset assigns empty
        /// arrays and every copy assigns a new array. Knock arrays hold either copied data or
        /// nothing, while reference arrays may be zero-filled with a nonzero length.
        /// </summary>
        private float[] mKnockFFTFrequencies;
        private float[] mReferenceFFTFrequencies;

        private float[] mKnockFFT;
        private float[] mReferenceFFT;

        private float[] mKnockSignal;
        private float[] mReferenceSignal;
        #endregion

        #region Accessible Properties

        public float AverageSpeed
        {
            get
            {
                return mAverageSpeed;
            }
            private set
            {
                mAverageSpeed = value;
            }
        }

        public int SamplingFrequency
        {
            get
            {
                return mSamplingFrequency;
            }
            private set
            {
                mSamplingFrequency = value;
            }
        }

        public KnockWindowSelect KnockWindow
        {
            get
            {
                return mKnockWindow;
            }
            private set
            {
                mKnockWindow = value;
            }
        }

        public uint KnockEventNumber
        {
            get
            {
                return mKnockEventNumber;
            }
            private set
            {
                mKnockEventNumber = value;
            }
        }

        public float KnockStartAngle
        {
            get
            {
                return mKnockStartAngle;
            }
            private set
            {
                mKnockStartAngle = value;
            }
        }

        public float KnockStopAngle
        {
            get
            {
                return mKnockStopAngle;
            }
            private set
            {
                mKnockStopAngle = value;
            }
        }

        public float KnockFFTIntegral
        {
            get
            {
                return mKnockFFTIntegral;
            }
            private set
            {
                mKnockFFTIntegral = value;
            }
        }

        public float KnockFFTMean
        {
            get
            {
                return mKnockFFTMean;
            }
            private set
            {
                mKnockFFTMean = value;
            }
        }

        public float KnockFFTPeak
        {
            get
            {
                return mKnockFFTPeak;
            }
            private set
            {
                mKnockFFTPeak = value;
            }
        }

        public int KnockNumberOfSamples
        {
            get
            {
                return mKnockNumberOfSamples;
            }
            private set
            {
                mKnockNumberOfSamples = value;
            }
        }

        public int KnockNumberOfSaturatedSamples
        {
            get
            {
                return mKnockNumberOfSaturatedSamples;
            }
            private set
            {
                mKnockNumberOfSaturatedSamples = value;
            }
        }

        public int KnockSensor
        {
            get
            {
                return mKnockSensor;
            }
            private set
            {
                mKnockSensor = value;
            }
        }

        public float KnockRatio
        {
            get
            {
                return mKnockRatio;
            }
            private set
            {
                mKnockRatio = value;
            }
        }

        /// <summary>
        /// Exposes mKnockSignalSaturation; the property name drops the word Signal.
        /// </summary>
        public float KnockSaturation
        {
            get
            {
                return mKnockSignalSaturation;
            }
            private set
            {
                mKnockSignalSaturation = value;
            }
        }

        /// <summary>
        /// Returns the stored array itself, so writing to an element through this property changes
        /// the record's data; the other array properties behave the same way.
        /// </summary>
        public float[] KnockFFTFrequencies
        {
            get
            {
                return mKnockFFTFrequencies;
            }
        }

        public float[] KnockFFT
        {
            get
            {
                return mKnockFFT;
            }
        }

        public float[] KnockSignal
        {
            get
            {
                return mKnockSignal;
            }
        }

        public KnockWindowSelect ReferenceWindow
        {
            get
            {
                return mReferenceWindow;
            }
            private set
            {
                mReferenceWindow = value;
            }
        }

        public uint ReferenceEventNumber
        {
            get
            {
                return mReferenceEventNumber;
            }
            private set
            {
                mReferenceEventNumber = value;
            }
        }

        public float ReferenceStartAngle
        {
            get
            {
                return mReferenceStartAngle;
            }
            private set
            {
                mReferenceStartAngle = value;
            }
        }

        public float ReferenceStopAngle
        {
            get
            {
                return mReferenceStopAngle;
            }
            private set
            {
                mReferenceStopAngle = value;
            }
        }

        public float ReferenceFFTIntegral
        {
            get
            {
                return mReferenceFFTIntegral;
            }
            private set
            {
                mReferenceFFTIntegral = value;
            }
        }

        public float ReferenceFFTMean
        {
            get
            {
                return mReferenceFFTMean;
            }
            private set
            {
                mReferenceFFTMean = value;
            }
        }

        public float ReferenceFFTPeak
        {
            get
            {
                return mReferenceFFTPeak;
            }
            private set
            {
                mReferenceFFTPeak = value;
            }
        }

        public int ReferenceNumberOfSamples
        {
            get
            {
                return mReferenceNumberOfSamples;
            }
            private set
            {
                mReferenceNumberOfSamples = value;
            }
        }

        public int ReferenceNumberOfSaturatedSamples
        {
            get
            {
                return mReferenceNumberOfSaturatedSamples;
            }
            private set
            {
                mReferenceNumberOfSaturatedSamples = value;
            }
        }

        public float ReferenceSaturation
        {
            get
            {
                return mReferenceSignalSaturation;
            }
            private set
            {
                mReferenceSignalSaturation = value;
            }
        }

        public int ReferenceSensor
        {
            get
            {
                return mReferenceSensor;
            }
            private set
            {
                mReferenceSensor = value;
            }
        }

        public float[] ReferenceFFTFrequencies
        {
            get
            {
                return mReferenceFFTFrequencies;
            }
        }

        public float[] ReferenceFFT
        {
            get
            {
                return mReferenceFFT;
            }
        }

        public float[] ReferenceSignal
        {
            get
            {
                return mReferenceSignal;
            }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Reset clears the data but leaves both window selections, which only the constructor assigns.
        /// </summary>
        public KnockDataRecord(KnockWindowSelect knockWindow, KnockWindowSelect referenceWindow)
        {
            // Calling Reset first leaves every scalar at zero and every array empty, so a record
            // that has never been filled still returns non-null arrays.
            Reset();
            KnockWindow = knockWindow;
            ReferenceWindow = referenceWindow;
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Method that resets the data in the KnockDataRecord.
        /// </summary>
        private void Reset()
        {
            // Clears the DataRecord state first, then zeroes the fields declared here. This
            // includes AverageSpeed and SamplingFrequency, which CopyDataFromInterfaces stores
            // before the knock copy, so a failed knock item also discards those two values.
            base.Reset();

            //The KnockDataInterface member data.
            AverageSpeed = 0.0F;
            SamplingFrequency = 0;

            KnockEventNumber = 0;

            KnockStartAngle = 0.0F;
            KnockStopAngle = 0.0F;

            KnockFFTIntegral = 0.0F;
            KnockFFTMean = 0.0F;
            KnockFFTPeak = 0.0F;

            KnockNumberOfSamples = 0;
            KnockNumberOfSaturatedSamples = 0;

            KnockSensor = 0;

            KnockRatio = 0.0F;
            KnockSaturation = 0.0F;

            // Each reset allocates fresh zero-length arrays, so arrays handed out earlier through
            // the properties keep their old contents.
            mKnockFFTFrequencies = new float[0];
            mKnockFFT = new float[0];
            mKnockSignal = new float[0];



            // The KnockReferenceDataInterface Amember data.
            ReferenceEventNumber = 0;

            ReferenceStartAngle = 0.0F;
            ReferenceStopAngle = 0.0F;

            ReferenceFFTIntegral = 0.0F;
            ReferenceFFTMean = 0.0F;
            ReferenceFFTPeak = 0.0F;

            ReferenceNumberOfSamples = 0;
            ReferenceNumberOfSaturatedSamples = 0;

            ReferenceSensor = 0;

            // These become length 0 here, unlike the fallback in CopyKnockReferenceDataInterface,
            // which sizes zero-filled arrays from the variable's element count.
            mReferenceFFTFrequencies = new float[0];
            mReferenceFFT = new float[0];
            mReferenceSignal = new float[0];

            ReferenceSaturation = 0.0F;
        }

        /// <summary>
        ///     Method that that copies the Knock data from the KnockDataInterface into this DataRecord.
        /// </summary>
        /// <param name="connection">Reference to our LECMAuxCANConnection.</param>
        private bool CopyKnockDataInterface(LECMAuxCANConnectionModel connection)
        {
            // Fourteen items are checked in a fixed order, and each is stored as soon as it
            // passes. The first invalid one calls Reset and returns false, discarding what this
            // call and the caller already stored. Example: with KnockWindowPeak invalid, event
            // number, sensor, both counts, integral and mean are written and then zeroed again,
            // while ratio, saturation, angles and arrays are never read.
            if (!connection.KnockDataInterface.Model.KnockWindowEventNumber.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockEventNumber = (uint)connection.KnockDataInterface.Model.KnockWindowEventNumber.Value;

            if (!connection.KnockDataInterface.Model.KnockWindowSensorNumber.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockSensor = (int)connection.KnockDataInterface.Model.KnockWindowSensorNumber.Value;

            if (!connection.KnockDataInterface.Model.KnockWindowNumberOfSamples.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockNumberOfSamples = (int)connection.KnockDataInterface.Model.KnockWindowNumberOfSamples.Value;


            if (!connection.KnockDataInterface.Model.KnockWindowNumberOfSaturatedSamples.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockNumberOfSaturatedSamples = (int)connection.KnockDataInterface.Model.KnockWindowNumberOfSaturatedSamples.Value;


            if (!connection.KnockDataInterface.Model.KnockWindowIntegral.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockFFTIntegral = (float)connection.KnockDataInterface.Model.KnockWindowIntegral.Value;

            if (!connection.KnockDataInterface.Model.KnockWindowMean.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockFFTMean = (float)connection.KnockDataInterface.Model.KnockWindowMean.Value;

            if (!connection.KnockDataInterface.Model.KnockWindowPeak.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockFFTPeak = (float)connection.KnockDataInterface.Model.KnockWindowPeak.Value;

            if (!connection.KnockDataInterface.Model.KnockWindowKnockRatio.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockRatio = (float)connection.KnockDataInterface.Model.KnockWindowKnockRatio.Value;

            if (!connection.KnockDataInterface.Model.KnockWindowKnockSaturation.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockSaturation = (float)connection.KnockDataInterface.Model.KnockWindowKnockSaturation.Value;


            if (!connection.KnockDataInterface.Model.KnockWindowStartAngle.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockStartAngle = (float)connection.KnockDataInterface.Model.KnockWindowStartAngle.Value;

            if (!connection.KnockDataInterface.Model.KnockWindowStopAngle.IsDataValid)
            {
                Reset();
                return false;
            }
            KnockStopAngle = (float)connection.KnockDataInterface.Model.KnockWindowStopAngle.Value;

            // The three arrays are checked last, so an invalid array still clears every scalar
            // read above it.
            if (!connection.KnockDataInterface.Model.KnockWindowFrequencies.IsDataValid)
            {
                Reset();
                return false;
            }
            // Value is converted with ToType(typeof(float[]), null) and then copied into a new
            // array of the same length, so the record never holds the converted array itself; a
            // 256-element source gives a 256-element mKnockFFTFrequencies.
            float[] tmpArray = (float[])connection.KnockDataInterface.Model.KnockWindowFrequencies.Value.ToType(typeof(float[]), null);
            mKnockFFTFrequencies = new float[tmpArray.Length];
            tmpArray.CopyTo(mKnockFFTFrequencies, 0);

            if (!connection.KnockDataInterface.Model.KnockWindowFFT.IsDataValid)
            {
                Reset();
                return false;
            }
            tmpArray = (float[])connection.KnockDataInterface.Model.KnockWindowFFT.Value.ToType(typeof(float[]), null);
            mKnockFFT = new float[tmpArray.Length];
            tmpArray.CopyTo(mKnockFFT, 0);

            if (!connection.KnockDataInterface.Model.KnockWindowSampledSignal.IsDataValid)
            {
                Reset();
                return false;
            }
            tmpArray = (float[])connection.KnockDataInterface.Model.KnockWindowSampledSignal.Value.ToType(typeof(float[]), null);
            mKnockSignal = new float[tmpArray.Length];
            tmpArray.CopyTo(mKnockSignal, 0);

            // This is reached only when all fourteen knock items were valid; array lengths are not
            // compared with each other or with the sample counts.
            return true;
        }


        /// <summary>
        ///     Method that that copies the Knock Reference data from the KnockReferenceDataInterface into this DataRecord.
        /// </summary>
        /// <param name="connection">Reference to our LECMAuxCANConnection.</param>
        /// <remarks>
        ///     The KnockReferenceDataInterface will be initialized to safe defaults if the ReferenceWindow configuration is set to none.
        ///     No such safe defaults exist for KnockWindow other than stopping the data flow and resetting the DataRecord.
        /// </remarks>
        private void CopyKnockReferenceDataInterface(LECMAuxCANConnectionModel connection)
        {
            // Unlike the knock copy, each reference item is decided on its own and nothing is
            // returned. For example, with a window selected, KnockReferenceWindowMean invalid and
            // KnockReferenceWindowPeak valid, ReferenceFFTMean becomes 0 and ReferenceFFTPeak
            // takes the source value. With ReferenceWindow None, the || short-circuits, so no
            // IsDataValid flag is read.
            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowEventNumber.IsDataValid)
            {
                ReferenceEventNumber = 0;
            }
            else
            {
                ReferenceEventNumber = (uint)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowEventNumber.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowSensorNumber.IsDataValid)
            {
                ReferenceSensor = 0;
            }
            else
            {
                ReferenceSensor = (int)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowSensorNumber.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowNumberOfSamples.IsDataValid)
            {
                ReferenceNumberOfSamples = 0;
            }
            else
            {
                ReferenceNumberOfSamples = (int)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowNumberOfSamples.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowNumberOfSaturatedSamples.IsDataValid)
            {
                ReferenceNumberOfSaturatedSamples = 0;
            }
            else
            {
                ReferenceNumberOfSaturatedSamples = (int)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowNumberOfSaturatedSamples.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowIntegral.IsDataValid)
            {
                ReferenceFFTIntegral = 0.0F;
            }
            else
            {
                ReferenceFFTIntegral = (float)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowIntegral.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowMean.IsDataValid)
            {
                ReferenceFFTMean = 0.0F;
            }
            else
            {
                ReferenceFFTMean = (float)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowMean.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowPeak.IsDataValid)
            {
                ReferenceFFTPeak = 0.0F;
            }
            else
            {
                ReferenceFFTPeak = (float)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowPeak.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowStartAngle.IsDataValid)
            {
                ReferenceStartAngle = 0.0F;
            }
            else
            {
                ReferenceStartAngle = (float)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowStartAngle.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowStopAngle.IsDataValid)
            {
                ReferenceStopAngle = 0.0F;
            }
            else
            {
                ReferenceStopAngle = (float)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowStopAngle.Value;
            }

            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowSaturation.IsDataValid)
            {
                ReferenceSaturation = 0.0F;
            }
            else
            {
                ReferenceSaturation = (float)connection.KnockReferenceDataInterface.Model.KnockReferenceWindowSaturation.Value;
            }


            // One temporary serves all three array conversions; each valid branch assigns it
            // before use.
            float[] tmpArray;
            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowFrequencies.IsDataValid)
            {
                // This fallback reads Variable.MatrixDim from the reference interface model even
                // when ReferenceWindow is None, so that model must exist on every call.
                mReferenceFFTFrequencies = new float[connection.KnockReferenceDataInterface.Model.KnockReferenceWindowFrequencies.Variable.MatrixDim.TotalNumberOfElements];
            }
            else
            {
                // The valid branch stores a new array sized to the source; otherwise a zero array
                // of the variable's size is stored.
                tmpArray = (float[])connection.KnockReferenceDataInterface.Model.KnockReferenceWindowFrequencies.Value.ToType(typeof(float[]), null);
                mReferenceFFTFrequencies = new float[tmpArray.Length];
                tmpArray.CopyTo(mReferenceFFTFrequencies, 0);
            }


            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowFFT.IsDataValid)
            {
                mReferenceFFT = new float[connection.KnockReferenceDataInterface.Model.KnockReferenceWindowFFT.Variable.MatrixDim.TotalNumberOfElements];
            }
            else
            {
                tmpArray = (float[])connection.KnockReferenceDataInterface.Model.KnockReferenceWindowFFT.Value.ToType(typeof(float[]), null);
                mReferenceFFT = new float[tmpArray.Length];
                tmpArray.CopyTo(mReferenceFFT, 0);
            }

            // The fallback length for the sampled signal comes from its own variable, not from
            // ReferenceNumberOfSamples.
            if ((ReferenceWindow == KnockWindowSelect.None) || !connection.KnockReferenceDataInterface.Model.KnockReferenceWindowSampledSignal.IsDataValid)
            {
                mReferenceSignal = new float[connection.KnockReferenceDataInterface.Model.KnockReferenceWindowSampledSignal.Variable.MatrixDim.TotalNumberOfElements];
            }
            else
            {
                tmpArray = (float[])connection.KnockReferenceDataInterface.Model.KnockReferenceWindowSampledSignal.Value.ToType(typeof(float[]), null);
                mReferenceSignal = new float[tmpArray.Length];
                tmpArray.CopyTo(mReferenceSignal, 0);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        ///     Method that that copies the data from the KnockDataInterface and KnockReferenceDataInterface into this DataRecord.
        /// </summary>
        /// <param name="connection">Reference to our LECMAuxCANConnection.</param>
        public bool CopyDataFromInterfaces(LECMAuxCANConnectionModel connection)
        {
            // Sampling frequency and average speed are prerequisites: if either is invalid, the
            // record is reset and the method returns before any window data is read.
            if (!connection.KnockDataInterface.Model.SamplingFrequencyHz.IsDataValid)
            {
                Reset();
                return false;
            }
            SamplingFrequency = (int)connection.KnockDataInterface.Model.SamplingFrequencyHz.Value;


            // Average speed comes from the encoder interface, so an invalid encoder reading blocks
            // the knock data even when every knock item is valid.
            if (!connection.EncoderDataInterface.Model.AverageSpeed.IsDataValid)
            {
                Reset();
                return false;
            }
            AverageSpeed = (float)connection.EncoderDataInterface.Model.AverageSpeed.Value;


            // IsValid reflects only the knock window copy. The reference copy runs afterwards
            // whatever the outcome and never changes the result.
            IsValid = CopyKnockDataInterface(connection);
            // Because this follows a knock copy that may have reset the record, a false result can
            // still leave reference fields filled while all knock fields and the two prerequisites
            // are zero.
            CopyKnockReferenceDataInterface(connection);


            // Returns the value just assigned to IsValid, which is the knock copy's outcome.
            return IsValid;
        }
        #endregion

    }
    #endregion
}
