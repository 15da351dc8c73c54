/*
 * Waveform form of the generic data recorder view model. It names its type "Waveform" and builds
 * its model with the argument 1000.
 */
using System;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class WaveformDataRecorderViewModel : DataRecorderViewModel<WaveformDataRecord>
    {
        public override String DataInterfaceRecorderType
        {
            get
            {
                return "Waveform";
            }
        }
        
        public WaveformDataRecorderViewModel() : 
            base(new WaveformDataRecorderModel(1000))
        {

        }
    }

}
