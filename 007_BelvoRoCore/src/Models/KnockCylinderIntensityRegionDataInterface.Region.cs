using System;
using System.Linq;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Reading of the shared memory region into the cylinder knock window data.
    /// </summary>
    public partial class KnockCylinderIntensityRegionDataInterface
    {
        /// <summary>
        /// Handles both consumer events. After a region error (configuration or timeout) the data
        /// are reset; after a complete update the eight knock words are read from the received
        /// region into the cylinders and NewDataAvailable is raised.
        /// </summary>
        private void OnRegionCompleteUpdatedOccurred(object sender, EventArgs e)
        {
            if (mConsumer.ConfigurationError || mConsumer.TimeoutError)
            {
                ResetData();
                return;
            }

            byte[] data = mConsumer.Data;
            var variable = mConsumer.Region.Variables.First(x => x.Name == mKnockData.Reference);
            uint[] knockData = new uint[8];
            for (int i = 0; i < knockData.Length; i++)
                knockData[i] = (uint)variable.GetValue(data, i);

            mKnockData.Update(knockData);

            mCylinderData1.Update(knockData[0]);
            mCylinderData2.Update(knockData[1]);
            mCylinderData3.Update(knockData[2]);
            mCylinderData4.Update(knockData[3]);
            mCylinderData5.Update(knockData[4]);
            mCylinderData6.Update(knockData[5]);
            mCylinderData7.Update(knockData[6]);
            mCylinderData8.Update(knockData[7]);

            // Signal to the outside world that new data are available.
            if (NewDataAvailable != null)
                NewDataAvailable(this, EventArgs.Empty);
        }
    }
}
