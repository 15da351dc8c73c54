/*
 * Wraps a SensorModel built from a number so a list can display it. ToString gives "None" when the
 * model reports the sensor invalid, and "Reference #n" otherwise. No change notification exists,
 * because the number is fixed at construction.
 */
using System;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class ReferenceSensorViewModel
    {
        //--- Variables ------------------------------------------------------- 
        SensorModel         mSensor                 = null;

        #region Constructor

        /// <summary>
        /// The default of 0 allows parameterless use. Whether 0 is a valid sensor is left to
        /// SensorModel.
        /// </summary>
        public ReferenceSensorViewModel(Int32 number = 0)
        {
            mSensor = new SensorModel(number);
        }

        #endregion // Constructor

        //--------------------------------------------------------------------- 

        #region Public Properties

        public Int32 Number
        {
            get
            {
                return mSensor.SensorNumber;
            }
        }

        public bool IsValid
        {
            get
            {
                return mSensor.IsValidSensor;
            }
        }

        #endregion // Public Properties

        //--------------------------------------------------------------------- 
        
        #region Public Methods

        public override string ToString()
        {
            if (!IsValid)
            {
                return "None";
            }

            // For example, a valid sensor number 3 displays as "Reference #3".
            return String.Format("Reference #{0}", this.Number);
        }

        #endregion // Public Methods
    }

}
