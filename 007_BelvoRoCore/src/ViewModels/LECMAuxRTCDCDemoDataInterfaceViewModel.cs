/*
 * Copies the full-cycle crank angle vector out of a demo model during finalization and exposes it
 * as a float array. The constructor stores the model and installs FinalizeDataInterface as the
 * base class's DataInterfaceFinalizer hook. The hook reports success or an error message through
 * its out parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMAuxRTCDCDemoDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private LECMAuxRTCDCDemoDataInterfaceModel mDataInterface;
        /// <summary>
        /// Stays null until the finalizer runs, because the constructor does not initialise it.
        /// </summary>
        private float[] mFullCycleCrankAngleVector; 

        public override string Name
        {
            get { return "RTCDC Demo Data Interface"; }
        }

        public LECMAuxRTCDCDemoDataInterfaceModel Model
        {
            get { return mDataInterface; }
            private set
            {
                mDataInterface = value;
                UpdateProperty("Model");
            }
        }

        public float[] FullCycleCrankAngleVector
        {
            get { return mFullCycleCrankAngleVector; }
            private set
            {
                mFullCycleCrankAngleVector = value;
                UpdateProperty("FullCycleCrankAngleVector");
            }
        }

        public LECMAuxRTCDCDemoDataInterfaceViewModel(LECMAuxRTCDCDemoDataInterfaceModel model) : base(model)
        {
            Model = model;
            DataInterfaceFinalizer = FinalizeDataInterface;
        }

        private bool FinalizeDataInterface(out string error)
        {
            return UpdateFullCycleCrankAngleVector(out error);
        }

        /// <summary>
        /// There are three outcomes. Invalid data sets an empty array and returns false. Valid but
        /// empty data returns false and leaves the previous array in place. Valid, non-empty data
        /// copies the elements with ToArray and returns true.
        /// </summary>
        private bool UpdateFullCycleCrankAngleVector(out string error)
        {
            if (Model.FullCycleCrankAngleVector.IsDataValid)
            {
                if((Model.FullCycleCrankAngleVector.IsDataValid) &&
                    (((IEnumerable<float>) Model.FullCycleCrankAngleVector).Count() > 0))
                {
                    // ToArray creates a new array, so later changes to the model's collection are
                    // not reflected until the next finalization.
                    FullCycleCrankAngleVector = ((IEnumerable<float>) Model.FullCycleCrankAngleVector).ToArray();
                }
                else
                {
                    error = "Invalid upload of full cycle crank angle vector data.";
                    return false;
                }
                error = null;
                return true;
            }
            // Setting a zero-length array instead of leaving null gives bound views an empty
            // vector to read after a failed finalization.
            FullCycleCrankAngleVector = new float[0];
            error = "Invalid full cycle crank angle vector data.";
            return false;
        }
    }
}
