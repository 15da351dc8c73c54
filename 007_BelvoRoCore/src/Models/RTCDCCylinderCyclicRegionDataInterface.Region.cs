using System;
using System.Linq;

namespace BelvoRo.Core.Models
{
    /// <summary>
    ///     Reading of the shared memory region into the RTCDC cylinder cyclic data items.
    /// </summary>
    public sealed partial class RTCDCCylinderCyclicRegionDataInterface
    {
        #region Private Methods
        /// <summary>
        ///     Handles both consumer events. After a region error (configuration or timeout) the data
        ///     are reset; after a complete update every item is read from the received region and
        ///     NewDataAvailable is raised.
        /// </summary>
        private void OnRegionCompleteUpdatedOccurred(object sender, EventArgs e)
        {
            if (mConsumer.ConfigurationError || mConsumer.TimeoutError)
            {
                ResetData();
                return;
            }

            byte[] data = mConsumer.Data;

            mPressureSensorStatusValue.Update((byte)ReadValue(data, mPressureSensorStatus.Reference));
            mPressureSensorStatus.Update(mPressureSensorStatusValue);
            mSOC.Update(ReadValue(data, mSOC.Reference));
            mCA10.Update(ReadValue(data, mCA10.Reference));
            mCAx1.Update(ReadValue(data, mCAx1.Reference));
            mCA50.Update(ReadValue(data, mCA50.Reference));
            mCAx2.Update(ReadValue(data, mCAx2.Reference));
            mCA90.Update(ReadValue(data, mCA90.Reference));
            mCOVOfIMEP.Update(ReadValue(data, mCOVOfIMEP.Reference));
            mPeakLocation.Update(ReadValue(data, mPeakLocation.Reference));
            mPeakPressure.Update(ReadValue(data, mPeakPressure.Reference));
            mMisfirePercentOfAverage.Update(ReadValue(data, mMisfirePercentOfAverage.Reference));
            mLatefirePercentOfAverage.Update(ReadValue(data, mLatefirePercentOfAverage.Reference));
            mKnockIntensity.Update(ReadValue(data, mKnockIntensity.Reference));
            mCombustionIntensity.Update(ReadValue(data, mCombustionIntensity.Reference));
            mMisfireCount.Update((uint)ReadValue(data, mMisfireCount.Reference));
            mLatefireCount.Update((uint)ReadValue(data, mLatefireCount.Reference));
            mPMEP.Update(ReadValue(data, mPMEP.Reference));
            mIMEPGross.Update(ReadValue(data, mIMEPGross.Reference));
            mIMEPNet.Update(ReadValue(data, mIMEPNet.Reference));
            mROPRMax.Update(ReadValue(data, mROPRMax.Reference));
            mMaxKnockPressure.Update(ReadValue(data, mMaxKnockPressure.Reference));
            mKnockRippleSum.Update(ReadValue(data, mKnockRippleSum.Reference));

            NewDataAvailable?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Reads the region variable named by an item's reference from the region data.
        /// </summary>
        private double ReadValue(byte[] data, string reference)
        {
            return mConsumer.Region.Variables.First(x => x.Name == reference).GetValue(data);
        }
        #endregion
    }
}
