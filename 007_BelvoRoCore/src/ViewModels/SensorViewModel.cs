/*
 * Wraps a SensorModel created from a sensor number and exposes that number and the model's
 * validity flag. ToString shows "None" when the model reports an invalid sensor and otherwise
 * "Sensor #N", for example "Sensor #4" for number 4.
 */
using BelvoRo.Core.Models;
using System;

namespace BelvoRo.Core.ViewModels
{
    public sealed class SensorViewModel
    {
        #region Constants and Fields
        private SensorModel mSensor;

        #endregion
        #region Properties
        public Int32 Number { get { return mSensor.SensorNumber; } }
        public Boolean IsValid { get { return mSensor.IsValidSensor; } }
        #endregion
        #region Constructors
        public SensorViewModel(Int32 number = 0)
        {
            mSensor = new SensorModel(number);
        }
        #endregion
        #region Method Overrides
        public override String ToString()
        {
            if (!IsValid)
            {
                return "None";
            }
            return $"Sensor #{Number}";
        }
        #endregion
    }
}
