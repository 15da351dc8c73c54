using System.Linq;
using BelvoRo.Core.Enumerations;
using MotoSim.Common.Bits;
using Obtanix.SharedMemoryRegions.Common;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// LECM cylinder knock window data.
    /// </summary>
    public sealed class CylinderKnockWindowData
    {
        private int mCylinder;
        private CylinderKnockWindowStatus mStatus;
        private uint mNumberOfUpdates;
        private bool mNewDataAvailable;
        private double mKnockRatio;
        private double mKnockSaturation;
        private double mReferenceSaturation;

        /// <summary>
        /// Last 4-bit update count seen, 0 to 15. Each new word is compared against it to detect
        /// fresh data.
        /// </summary>
        private int mUpdateCounter;

        /// <summary>
        /// Gets the cylinder.
        /// </summary>
        public int Cylinder
        {
            get { return mCylinder; }
            private set { mCylinder = value; }
        }

        /// <summary>
        /// Gets the window status.
        /// </summary>
        public CylinderKnockWindowStatus WindowStatus
        {
            get { return mStatus; }
            private set { mStatus = value; }
        }

        /// <summary>
        /// Gets the number updates of since the last valid capture was made.
        /// </summary>
        public uint NumberOfUpdates
        {
            get { return mNumberOfUpdates; }
            private set { mNumberOfUpdates = value; }
        }

        /// <summary>
        /// Gets a value indicating whether new updates were made since the last polling interval.
        /// </summary>
        public bool NewDataAvailable
        {
            get { return mNewDataAvailable; }
            private set { mNewDataAvailable = value; }
        }

        /// <summary>
        /// Gets the knock ratio value (units of %)
        /// </summary>
        public double KnockRatio
        {
            get { return mKnockRatio; }
            private set { mKnockRatio = value; }
        }

        /// <summary>
        /// Gets the saturation value of the knock window (units of %)
        /// </summary>
        public double KnockSaturation
        {
            get { return mKnockSaturation; }
            private set { mKnockSaturation = value; }
        }

        /// <summary>
        /// Gets the reference saturation value (units of %)
        /// </summary>
        public double ReferenceSaturation
        {
            get { return mReferenceSaturation; }
            private set { mReferenceSaturation = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CylinderKnockWindowData"/> class.
        /// </summary>
        /// <param name="cylinder">The cylinder instance.</param>
        public CylinderKnockWindowData(int cylinder)
        {
            mCylinder = cylinder;
            Reset();
        }

        /// <summary>
        /// Updates this instance's data with the specified knock data array.
        /// </summary>
        /// <param name="knockData">The knock data.</param>
        public void Update(uint knockData)
        {
            // Update the knock window data
            WindowStatus = (CylinderKnockWindowStatus)((knockData & 0x0F000000u) >> 24);
            // Word layout: bits 28-31 update count, 24-27 window status, 16-23 knock ratio, 8-15
            // knock saturation, 0-7 reference saturation. Status is taken from every word, even
            // when the count is unchanged.
            int updateCount = (int)((knockData & 0xF0000000u) >> 28);
            // The count wraps at 16, so exactly 16 producer updates between calls look like no
            // change. After Reset the stored count is 0, so a first word with count 0 is not
            // treated as new.
            if (updateCount != mUpdateCounter)
            {
                // We have new data available, update accordingly
                mUpdateCounter = updateCount;
                mNewDataAvailable = true;
                // Counts count changes seen, not producer updates.
                mNumberOfUpdates++;

                // Notice the conversion from knock intensity -> percentage
                mKnockRatio = ((knockData & 0x00FF0000u) >> 16) * 0.5;
                // Each byte is in half-percent steps, 0 to 127.5%. Example 0x3104C8FF: count 3,
                // status 1, ratio 4 * 0.5 = 2%, saturation 200 * 0.5 = 100%, reference 255 * 0.5 =
                // 127.5%.
                mKnockSaturation = ((knockData & 0x0000FF00u) >> 8) * 0.5;
                mReferenceSaturation = (knockData & 0x000000FFu) * 0.5;
            }
            else
            {
                // No new data has been updated (since the last 4 counter roll-over)
                mNewDataAvailable = false;
            }
        }

        /// <summary>
        /// Resets this instance's data.
        /// </summary>
        public void Reset()
        {
            // Cylinder and WindowStatus are left unchanged.
            mNumberOfUpdates = 0;
            mUpdateCounter = 0;

            mNewDataAvailable = false;

            mKnockRatio = 0;
            mKnockSaturation = 0;
            mReferenceSaturation = 0;
        }
    }
}
