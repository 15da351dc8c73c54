/*
 * Exposes one cylinder's cyclic combustion values from a shared memory region consumer as named
 * SharedMemoryRegionData items. The constructor subscribes OnRegionCompleteUpdatedOccurred to the
 * consumer's complete-update and error events and derives a cylinder number from the region
 * number. It rejects any number outside 1 to 20, then creates the 22 items, each with labels, a
 * unit and an initial argument. ResetData resets all 22 items in turn and then raises DataReset.
 * Readers reach the values through read-only properties that hand out the item objects themselves,
 * so they see later changes to those items.
 */
using BelvoRo.Core.Interfaces;
using System;
using Obtanix.SharedMemoryRegions.Common;

namespace BelvoRo.Core.Models
{
    /// <summary>
    ///     Sealed class that defines an RTCDC Cylinder Cyclic Data Interface, which is 
    ///     implemented over a Shared Memory Region.
    /// </summary>
    public sealed partial class RTCDCCylinderCyclicRegionDataInterface : ISharedMemoryRegionDataInterface
    {
        #region Public Constants
        /// <summary>
        /// Region 65 is cylinder 1 and each following region number is the next cylinder, so the
        /// accepted range of 65 to 84 covers cylinders 1 to 20.
        /// </summary>
        public const int CYLINDER01_REGION_NUMBER = 65;
        #endregion

        #region Public Events

        public event EventHandler<EventArgs> NewDataAvailable;

        /// <summary>
        /// Raised by ResetData only after every item has been reset, so handlers read reset values.
        /// </summary>
        public event EventHandler<EventArgs> DataReset;
        #endregion

        #region Private Fields
        /// <summary>
        /// A 1-based number computed once in the constructor; it also feeds into Name.
        /// </summary>
        private int mCylinder;
        private string mName;
        /// <summary>
        /// Supplies the region number that fixes Cylinder, and the events this object listens to.
        /// </summary>
        private SharedMemoryRegionConsumer mConsumer;

        private RTCDCCylinderPressureSensorStatus mPressureSensorStatusValue;
        private SharedMemoryRegionData<RTCDCCylinderPressureSensorStatus> mPressureSensorStatus;
        private SharedMemoryRegionData<double> mSOC;
        private SharedMemoryRegionData<double> mCA10;
        private SharedMemoryRegionData<double> mCAx1;
        private SharedMemoryRegionData<double> mCA50;
        private SharedMemoryRegionData<double> mCAx2;
        private SharedMemoryRegionData<double> mCA90;
        private SharedMemoryRegionData<double> mCOVOfIMEP;
        private SharedMemoryRegionData<double> mPeakLocation;
        private SharedMemoryRegionData<double> mMisfirePercentOfAverage;
        private SharedMemoryRegionData<double> mLatefirePercentOfAverage;
        private SharedMemoryRegionData<double> mKnockIntensity;
        private SharedMemoryRegionData<double> mCombustionIntensity;
        private SharedMemoryRegionData<uint> mMisfireCount;
        private SharedMemoryRegionData<uint> mLatefireCount;
        private SharedMemoryRegionData<double> mPMEP;
        private SharedMemoryRegionData<double> mIMEPGross;
        private SharedMemoryRegionData<double> mIMEPNet;
        private SharedMemoryRegionData<double> mPeakPressure;
        private SharedMemoryRegionData<double> mROPRMax;
        private SharedMemoryRegionData<double> mMaxKnockPressure;
        private SharedMemoryRegionData<double> mKnockRippleSum;
        #endregion

        #region Accessible Properties
        /// <summary>
        /// Always between 1 and 20 on a constructed object, because the constructor throws for any
        /// other value.
        /// </summary>
        public int Cylinder
        {
            get
            {
                return mCylinder;
            }
        }

        public string Name
        {
            get
            {
                return mName;
            }
        }

        public SharedMemoryRegionConsumer Consumer
        {
            get
            {
                return mConsumer;
            }
        }

        /// <summary>
        /// Returns the item object rather than a copy of its value, so a caller holding the
        /// reference keeps seeing later updates and resets.
        /// </summary>
        public SharedMemoryRegionData<RTCDCCylinderPressureSensorStatus> PressureSensorStatus
        {
            get
            {
                return mPressureSensorStatus;
            }
        }
        public SharedMemoryRegionData<double> SOC
        {
            get
            {
                return mSOC;
            }
        }
        public SharedMemoryRegionData<double> CA10
        {
            get
            {
                return mCA10;
            }
        }
        public SharedMemoryRegionData<double> CAx1
        {
            get
            {
                return mCAx1;
            }
        }
        public SharedMemoryRegionData<double> CA50
        {
            get
            {
                return mCA50;
            }
        }
        public SharedMemoryRegionData<double> CAx2
        {
            get
            {
                return mCAx2;
            }
        }
        public SharedMemoryRegionData<double> CA90
        {
            get
            {
                return mCA90;
            }
        }
        public SharedMemoryRegionData<double> COVOfIMEP
        {
            get
            {
                return mCOVOfIMEP;
            }
        }
        public SharedMemoryRegionData<double> PeakLocation
        {
            get
            {
                return mPeakLocation;
            }
        }
        public SharedMemoryRegionData<double> PeakPressure
        {
            get
            {
                return mPeakPressure;
            }
        }
        public SharedMemoryRegionData<double> MisfirePercent
        {
            get
            {
                return mMisfirePercentOfAverage;
            }
        }
        public SharedMemoryRegionData<double> LatefirePercent
        {
            get
            {
                return mLatefirePercentOfAverage;
            }
        }
        public SharedMemoryRegionData<double> KnockIntensity
        {
            get
            {
                return mKnockIntensity;
            }
        }
        public SharedMemoryRegionData<double> CombustionIntensity
        {
            get
            {
                return mCombustionIntensity;
            }
        }
        public SharedMemoryRegionData<uint> MisfireCount
        {
            get
            {
                return mMisfireCount;
            }
        }
        public SharedMemoryRegionData<uint> LatefireCount
        {
            get
            {
                return mLatefireCount;
            }
        }
        public SharedMemoryRegionData<double> PMEP
        {
            get
            {
                return mPMEP;
            }
        }
        public SharedMemoryRegionData<double> IMEPGross
        {
            get
            {
                return mIMEPGross;
            }
        }
        public SharedMemoryRegionData<double> IMEPNet
        {
            get
            {
                return mIMEPNet;
            }
        }
        public SharedMemoryRegionData<double> ROPRMax
        {
            get
            {
                return mROPRMax;
            }
        }
        public SharedMemoryRegionData<double> MaxKnockPressure
        {
            get
            {
                return mMaxKnockPressure;
            }
        }
        public SharedMemoryRegionData<double> KnockRippleSum
        {
            get
            {
                return mKnockRippleSum;
            }
        }
        #endregion

        #region Initialization

        /// <summary>
        ///     This is the class constructor.
        /// </summary>
        /// <exception cref = "ArgumentException">Thrown when trying to initialize using an inappropriate shared memory region consumer.</exception>
        /// <param name="consumer">Reference to the shared memory region consumer for this interface object</param>
        public RTCDCCylinderCyclicRegionDataInterface(SharedMemoryRegionConsumer consumer)
        {
            mConsumer = consumer;
            // The complete-update event and the error event are routed to the same handler, and
            // both subscriptions are made before the region number is validated.
            mConsumer.RegionCompleteUpdateOccurred += OnRegionCompleteUpdatedOccurred;
            mConsumer.RegionErrorOccurred += OnRegionCompleteUpdatedOccurred;

            // Example: region number 67 gives (67 - 65) + 1 = 3 and the name "RTCDC Cylinder #3
            // Cyclic Data Interface"; region 64 gives 0 and region 85 gives 21, and both are
            // rejected below.
            mCylinder = (consumer.Region.RegionNumber - CYLINDER01_REGION_NUMBER) + 1;
            mName = String.Format("RTCDC Cylinder #{0} Cyclic Data Interface", Cylinder);

            // The check follows the subscriptions above, which remain attached to the consumer if
            // this throws; the message reports the accepted region range of 65 to 84.
            if (mCylinder < 1 || mCylinder > 20)
            {
                throw new System.ArgumentException(String.Format("Invalid consumer region number of {0}.  Region numbers constrained from {1} to {2}.",
                                                   consumer.Region.RegionNumber, CYLINDER01_REGION_NUMBER, CYLINDER01_REGION_NUMBER + 19));
            }

            mPressureSensorStatusValue = new RTCDCCylinderPressureSensorStatus();

            // The status item gets two separate new RTCDCCylinderPressureSensorStatus instances as
            // its last two arguments.
            mPressureSensorStatus = new SharedMemoryRegionData<RTCDCCylinderPressureSensorStatus>("PressureSensorStatus", "PressureSensorStatus",
                                                       String.Empty, new RTCDCCylinderPressureSensorStatus(), new RTCDCCylinderPressureSensorStatus());
            // Crank-angle items use °ATDC with -50.0 as their last argument; pressure items use
            // bar, percentage items use %, and the two counts have no unit, all of these with 0.
            mSOC = new SharedMemoryRegionData<double>("SOC", "SOC", "°ATDC", -50.0);
            mCA10 = new SharedMemoryRegionData<double>("CA10", "CA10", "°ATDC", -50.0);
            mCAx1 = new SharedMemoryRegionData<double>("CAx1", "CAx1", "°ATDC", -50.0);
            mCA50 = new SharedMemoryRegionData<double>("CA50", "CA50", "°ATDC", -50.0);
            mCAx2 = new SharedMemoryRegionData<double>("CAx2", "CAx2", "°ATDC", -50.0);
            mCA90 = new SharedMemoryRegionData<double>("CA90", "CA90", "°ATDC", -50.0);
            mCOVOfIMEP = new SharedMemoryRegionData<double>("COV (IMEP)", "COV_of_IMEP", "%", 0.0);
            mPeakLocation = new SharedMemoryRegionData<double>("Peak °CA", "PeakLocation", "°ATDC", -50.0);
            mPeakPressure = new SharedMemoryRegionData<double>("Peak", "PeakPressure", "bar", 0.0);
            mMisfirePercentOfAverage = new SharedMemoryRegionData<double>("Misfire %", "Misfire_Percent_Of_Average", "%", 0.0);
            mLatefirePercentOfAverage = new SharedMemoryRegionData<double>("Latefire %", "Latefire_Percent_Of_Average", "%", 0.0);
            mKnockIntensity = new SharedMemoryRegionData<double>("Knock Intensity", "Knock_Intensity", "%", 0.0);
            mCombustionIntensity = new SharedMemoryRegionData<double>("Combustion Intensity", "CombustionIntensity", "%", 0.0);
            mMisfireCount = new SharedMemoryRegionData<uint>("Misfire Count", "Misfire_Count", String.Empty, 0);
            mLatefireCount = new SharedMemoryRegionData<uint>("Latefire Count", "Latefire_Count", String.Empty, 0);
            mPMEP = new SharedMemoryRegionData<double>("PMEP", "PMEP", "bar", 0.0);
            mIMEPGross = new SharedMemoryRegionData<double>("IMEP (Gross)", "IMEP_360 (Gross)", "bar", 0.0);
            mIMEPNet = new SharedMemoryRegionData<double>("IMEP (Net)", "IMEP_720 (Net)", "bar", 0.0);
            mROPRMax = new SharedMemoryRegionData<double>("ROPR Max", "ROPR Max", "bar/°CA", 0.0);
            mMaxKnockPressure = new SharedMemoryRegionData<double>("Max Knock Pressure", "Max_Knock_Pressure", "bar", 0.0);
            mKnockRippleSum = new SharedMemoryRegionData<double>("Knock Ripple Sum", "KnockRippleSum", "bar", 0.0);
        }
        #endregion

        #region Private Methods
        /// <summary>
        ///     Method that resets the data in this interface object.
        /// </summary>
        private void ResetData()
        {
            // All 22 items are reset before DataReset is raised, and the ?. call makes raising the
            // event do nothing when no handler is subscribed.
            mPressureSensorStatus.Reset();
            mSOC.Reset();
            mCA10.Reset();
            mCAx1.Reset();
            mCA50.Reset();
            mCAx2.Reset();
            mCA90.Reset();
            mCOVOfIMEP.Reset();
            mPeakLocation.Reset();
            mPeakPressure.Reset();
            mMisfirePercentOfAverage.Reset();
            mLatefirePercentOfAverage.Reset();
            mKnockIntensity.Reset();
            mCombustionIntensity.Reset();
            mMisfireCount.Reset();
            mLatefireCount.Reset();
            mPMEP.Reset();
            mIMEPGross.Reset();
            mIMEPNet.Reset();
            mROPRMax.Reset();
            mMaxKnockPressure.Reset();
            mKnockRippleSum.Reset();

            // raise the data reset event...
            DataReset?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
