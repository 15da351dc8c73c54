/*
 * Splits a flat volume data item into fixed-length volume vectors and maps each of 20 sensors to
 * one of them, exposing the result for binding. The finalizer delegate registered with the base
 * class first rebuilds the vectors and then reads the sensor map. The map step runs only if the
 * vectors succeed. Both results are cached in fields, and the status-changed handler announces the
 * counts and the map. GetVolumeVectorForSensorNumber combines the two caches to look up a sensor's
 * vector.
 */
namespace BelvoRo.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BelvoRo.Core.Models;

    public sealed class LECMMainWaveformVolumeDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private LECMMainWaveformVolumeDataInterface mDataInterface;

        /// <summary>
        /// Keyed by vector position starting at 0, the same index space that the byte values of the
        /// sensor map refer to.
        /// </summary>
        private Dictionary<int, double[]> mVolumeVectors;
        /// <summary>
        /// Entry i holds the volume vector index for sensor number i + 1. It starts as 20 zeros and
        /// becomes empty when a map refresh fails.
        /// </summary>
        private byte[] mSensorToVolumeIndexMap;

        public override string Name
        {
            get { return "Main Waveform Volume Data Interface"; }
        }

        public LECMMainWaveformVolumeDataInterface Model
        {
            get
            {
                return mDataInterface;
            }
            private set
            {
                mDataInterface = value;
                UpdateProperty("Model");
            }
        }

        public byte[] SensorToVolumeIndexMap
        {
            get
            {
                return mSensorToVolumeIndexMap;
            }
        }

        public int NumberOfVolumeVectors
        {
            get
            {
                return mVolumeVectors.Count;
            }
        }

        public int VolumeVectorLength
        {
            get
            {
                if(NumberOfVolumeVectors <= 0)
                {
                    return 0;
                }
                else
                {
                    // Every vector is built with the same length, so the first entry's length
                    // stands for all of them.
                    return mVolumeVectors.First().Value.Length;
                }
            }
        }

        public LECMMainWaveformVolumeDataInterfaceViewModel(LECMMainWaveformVolumeDataInterface model)
            : base(model)
        {
            this.Model = model;
            mSensorToVolumeIndexMap = new byte[20];
            mVolumeVectors = new Dictionary<int, double[]>();
            
            this.DataInterfaceStatusChanged += OnDataInterfaceStatusChanged;

            // Assign data interface finalizer.
            this.DataInterfaceFinalizer = new FinalizeDataInterfaceDelegate(FinalizeDataInterface);
        }

        private bool FinalizeDataInterface(out string error)
        {
            if(!UpdateVolumeVectors(out error))
            {
                return false;
            }
            // If UpdateVolumeVectors fails, this step is skipped and the map keeps its previous
            // contents. The dictionary is then empty, so every lookup still fails at the index
            // check.
            if (!UpdateSensorToVolumeVectorMap(out error))
            {
                return false;
            }

            return true;
        }

        private bool UpdateVolumeVectors(out string error)
        {
            // Cleared before any validation, so every failure path leaves no vectors rather than
            // the previous set.
            mVolumeVectors.Clear();

            if (Model.VolumeVectors.IsDataValid)
            {
                if(!Model.VolumeVectorLength.IsDataValid)
                {
                    error = "Failed to locate volume vector length dataitem.";
                    return false;
                }

                int volumeVectorLength = Model.VolumeVectorLength.Value.ToInt32(null);

                double[] volumeVectorsData = (double[])Model.VolumeVectors.Value.ToType(typeof(double[]), null);
                // The flat data must split evenly: 600 values with a vector length of 200 give 3
                // vectors, while 601 values fail. A length of zero or less is rejected before the
                // modulo, so no division by zero occurs.
                if (volumeVectorsData.Length != 0 &&
                    volumeVectorLength > 0 &&
                    volumeVectorsData.Length % volumeVectorLength == 0)
                {
                    int numberOfVectors = (volumeVectorsData.Length / volumeVectorLength);

                    double[] volumeVector;

                    for (int ii = 0; ii < numberOfVectors; ii++)
                    {
                        volumeVector = new double[volumeVectorLength];
                        for (int jj = 0; jj < volumeVectorLength; jj++)
                        {
                            // Vector ii takes the contiguous slice starting at ii times the
                            // length; with length 200, vector 1 holds elements 200 through 399.
                            volumeVector[jj] = volumeVectorsData[ii * volumeVectorLength + jj];
                        }
                        mVolumeVectors.Add(ii, volumeVector);
                    }
                }
                else
                {
                    error = "Invalid volume vector data length.";
                    return false;
                }

                error = null;
                return true;
            }
            else
            {
                error = "Invalid volume vector data.";
                return false;
            }
        }

        private bool UpdateSensorToVolumeVectorMap(out string error)
        {
            if (Model.SensorToVolumeVectorMap.IsDataValid)
            {
                mSensorToVolumeIndexMap = (byte[])Model.SensorToVolumeVectorMap.Value.ToType(typeof(byte[]), null);
                // Any length other than 20 counts as failure and the map is emptied, so
                // GetVolumeVectorForSensorNumber then rejects every sensor number.
                if(mSensorToVolumeIndexMap.Length != 20)
                {
                    mSensorToVolumeIndexMap = new byte[0];
                    error = "Invalid sensor to volume vector map length.";
                    return false;
                }
                error = null;
                return true;
            }
            else
            {
                mSensorToVolumeIndexMap = new byte[0];
                error = "Invalid sensor to volume vector map.";
                return false;
            }
        }

        private void OnDataInterfaceStatusChanged(object sender, EventArgs e)
        {
            UpdateProperty("NumberOfVolumeVectors");
            UpdateProperty("VolumeVectorLength");
            UpdateProperty("SensorToVolumeIndexMap");
        }

        /// <summary>
        /// Gets volume vector for the specified sensor number.
        /// </summary>
        /// <param name="sensorNumber">Sensor number, in range [1, 20].</param>
        /// <param name="volumeVector">Retrieved volume vector, assigned on successful output.</param>
        /// <returns>True, if the volume vector can be retrieved successfully; False otherwise.</returns>
        public bool GetVolumeVectorForSensorNumber(int sensorNumber, out double[] volumeVector)
        {
            // The map-length check covers an emptied map, where numbers 1 to 20 would otherwise
            // index past its end.
            if (sensorNumber < 1 || sensorNumber > 20 || sensorNumber > mSensorToVolumeIndexMap.Length)
            {
                volumeVector = null;
                return false;
            }

            int volumeVectorIndex = mSensorToVolumeIndexMap[sensorNumber - 1];
            // Map values come from the model unchecked, so an entry pointing past the last vector
            // is rejected here: with 3 vectors, a map value of 3 returns false.
            if (volumeVectorIndex >= this.NumberOfVolumeVectors)
            {
                volumeVector = null;
                return false;
            }

            volumeVector = mVolumeVectors[volumeVectorIndex];
            return true;
        }
    }
}
