using System;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using Obtanix.SharedMemoryRegions.Common;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// LECM cylinder knock intensity shared memory data interface.
    /// </summary>
    public partial class KnockCylinderIntensityRegionDataInterface : ISharedMemoryRegionDataInterface
    {
        /// <summary>
        /// Three consecutive regions of eight cylinders each: 35 is cylinders 1 to 8, 36 is 9 to
        /// 16, 37 is 17 to 24. The constructor relies on them being consecutive.
        /// </summary>
        public const int CYLINDER1_8_KNOCK_RATIO_REGION_NUMBER = 35;
        public const int CYLINDER9_16_KNOCK_RATIO_REGION_NUMBER = 36;
        public const int CYLINDER17_24_KNOCK_RATIO_REGION_NUMBER = 37;

        private SharedMemoryRegionConsumer mConsumer;
        private string mName;

        /// <summary>
        /// One instance per cylinder in this region's block of eight, in cylinder order.
        /// </summary>
        private CylinderKnockWindowData mCylinderData1;
        private CylinderKnockWindowData mCylinderData2;
        private CylinderKnockWindowData mCylinderData3;
        private CylinderKnockWindowData mCylinderData4;
        private CylinderKnockWindowData mCylinderData5;
        private CylinderKnockWindowData mCylinderData6;
        private CylinderKnockWindowData mCylinderData7;
        private CylinderKnockWindowData mCylinderData8;

        /// <summary>
        /// Sized to eight to match the eight cylinder instances.
        /// </summary>
        private SharedMemoryRegionData<uint[]> mKnockData;

        /// <summary>
        /// Occurs when new data is available.
        /// </summary>
        public event EventHandler<EventArgs> NewDataAvailable;

        /// <summary>
        /// Occurs when the producer is closed.
        /// </summary>
        public event EventHandler<EventArgs> DataReset;

        /// <summary>
        /// Gets the consumer instance.
        /// </summary>
        public SharedMemoryRegionConsumer Consumer
        {
            get { return mConsumer; }
        }

        /// <summary>
        /// Gets the data interface name.
        /// </summary>
        public string Name
        {
            get { return mName; }
        }

        /// <summary>
        /// Gets the cylinder data 1.
        /// </summary>
        public CylinderKnockWindowData Data1
        {
            get { return mCylinderData1; }
        }

        /// <summary>
        /// Gets the cylinder data 2.
        /// </summary>
        public CylinderKnockWindowData Data2
        {
            get { return mCylinderData2; }
        }

        /// <summary>
        /// Gets the cylinder data 3.
        /// </summary>
        public CylinderKnockWindowData Data3
        {
            get { return mCylinderData3; }
        }

        /// <summary>
        /// Gets the cylinder data 4.
        /// </summary>
        public CylinderKnockWindowData Data4
        {
            get { return mCylinderData4; }
        }
        
        /// <summary>
        /// Gets the cylinder data 5.
        /// </summary>
        public CylinderKnockWindowData Data5
        {
            get { return mCylinderData5; }
        }

        /// <summary>
        /// Gets the cylinder data 6.
        /// </summary>
        public CylinderKnockWindowData Data6
        {
            get { return mCylinderData6; }
        }

        /// <summary>
        /// Gets the cylinder data 7.
        /// </summary>
        public CylinderKnockWindowData Data7
        {
            get { return mCylinderData7; }
        }

        /// <summary>
        /// Gets the cylinder data 8.
        /// </summary>
        public CylinderKnockWindowData Data8
        {
            get { return mCylinderData8; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KnockCylinderIntensityRegionDataInterface"/> class.
        /// </summary>
        /// <param name="consumer">The consumer to create the data interface in.</param>
        /// <param name="regionNumber">Number of the region.</param>
        public KnockCylinderIntensityRegionDataInterface(SharedMemoryRegionConsumer consumer, int regionNumber)
        {
            mConsumer = consumer;
            // Region errors go to the same handler as complete updates.
            mConsumer.RegionCompleteUpdateOccurred += new EventHandler<EventArgs>(OnRegionCompleteUpdatedOccurred);
            mConsumer.RegionErrorOccurred += new EventHandler<EventArgs>(OnRegionCompleteUpdatedOccurred);

            // Figure out which set of cylinders we're using based on the region number
            int startCylinder = ((regionNumber - CYLINDER1_8_KNOCK_RATIO_REGION_NUMBER) * 8) + 1;
            // Example: region 36 gives (36 - 35) * 8 + 1 = 9, so the name reads "#9 - #16" and the
            // cylinders are 9 to 16.
            mName = string.Format("Cylinder Knock Ratios #{0} - #{1} Data Interface", startCylinder, startCylinder + 7);

            // Create the cylinder data instance
            mCylinderData1 = new CylinderKnockWindowData(startCylinder + 0);
            mCylinderData2 = new CylinderKnockWindowData(startCylinder + 1);
            mCylinderData3 = new CylinderKnockWindowData(startCylinder + 2);
            mCylinderData4 = new CylinderKnockWindowData(startCylinder + 3);
            mCylinderData5 = new CylinderKnockWindowData(startCylinder + 4);
            mCylinderData6 = new CylinderKnockWindowData(startCylinder + 5);
            mCylinderData7 = new CylinderKnockWindowData(startCylinder + 6);
            mCylinderData8 = new CylinderKnockWindowData(startCylinder + 7);

            mKnockData = new SharedMemoryRegionData<uint[]>("KnockData", "KnockData", string.Empty, new uint[8], new uint[8]);
        }

        /// <summary>
        /// Resets the knock data.
        /// </summary>
        private void ResetData()
        {
            // The raw buffer and every cylinder are cleared before DataReset fires, so handlers
            // read zeroed values.
            mKnockData.Reset();

            mCylinderData1.Reset();
            mCylinderData2.Reset();
            mCylinderData3.Reset();
            mCylinderData4.Reset();
            mCylinderData5.Reset();
            mCylinderData6.Reset();
            mCylinderData7.Reset();
            mCylinderData8.Reset();

            // Signal to the outside world that we've reset our data.
            if (DataReset != null)
                DataReset(this, EventArgs.Empty);
        }

        /// <summary>
        /// Determines whether this instance contains cylinder.
        /// </summary>
        /// <param name="cylinder">The cylinder.</param>
        /// <returns><c>true</c> if this instance contains cylinder; otherwise <c>false</c>.</returns>
        public bool ContainsCylinder(int cylinder)
        {
            // Inclusive bounds: for region 36, cylinders 9 through 16 return true; 8 and 17 return
            // false.
            return (cylinder < Data1.Cylinder) || (cylinder > Data8.Cylinder) ? false : true;
        }
    }
}
