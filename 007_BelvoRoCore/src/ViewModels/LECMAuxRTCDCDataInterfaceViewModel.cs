namespace BelvoRo.Core.ViewModels
{
    using BelvoRo.Core.Data;
    using BelvoRo.Core.Models;
    using System;
    using System.Linq;

    /// <summary>
    /// Provides view model for managing upload of LECMAux Combustion Duration vectors for cylinder events.
    /// </summary>
    public sealed class LECMAuxRTCDCDataInterfaceViewModel
        : LECMDataInterfaceViewModel
    {
        /// <summary>
        /// The <see cref="LECMAuxRTCDCDataInterfaceModel"/> that provides ECM combustion duration vector data.
        /// </summary>
        private LECMAuxRTCDCDataInterfaceModel mDataInterface;

        /// <summary>
        /// The engine geometry data associated with the full cycle crank angle vector (when valid).
        /// </summary>
        private EngineGeometry mEngineGeometry;

        /// <summary>
        /// The cached whole engine cycle (0-720 degrees CA) vector of crank angle values.
        /// </summary>
        private float[] mFullCycleCrankAngleVector;

        /// <summary>
        /// The cached vector of engine volume values (for up to trigger cylinder A).
        /// </summary>
        private float[] mFullCycleVolumeVectorA;

        /// <summary>
        /// The cached vector of engine volume values (for up to trigger cylinder B).
        /// </summary>
        private float[] mFullCycleVolumeVectorB;

        /// <summary>
        /// The cached vector of engine volume values (for up to trigger cylinder C).
        /// </summary>
        private float[] mFullCycleVolumeVectorC;

        /// <summary>
        /// The cached vector of motored pressure crank angle values.
        /// </summary>
        private float[] mMotoredPressureCrankAngleVector;

        /// <summary>
        /// The cached crank angle offset of the motore pressure data.
        /// </summary>
        private int mMotoredPressureCrankAngleOffset;

        /// <summary>
        /// The cached vector of heat release crank angle values.
        /// </summary>
        private float[] mHeatReleaseCrankAngleVector;

        /// <summary>
        /// The cached crank angle offset of the heat release data.
        /// </summary>
        private int mHeatReleaseCrankAngleOffset;

        /// <summary>
        /// Gets the name of the data interface view model.
        /// </summary>
        public override string Name
        {
            get
            {
                return "RTCDC Data Interface";
            }
        }

        /// <summary>
        /// Gets the <see cref="LECMAuxRTCDCDataInterfaceModel"/> that provides ECM combustion duration vector data.
        /// </summary>
        public LECMAuxRTCDCDataInterfaceModel Model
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

        /// <summary>
        /// Gets the engine geometry data associated with the full cycle crank angle vector (when valid).
        /// </summary>
        public EngineGeometry EngineGeometry
        {
            get
            {
                return mEngineGeometry;
            }

            private set
            {
                mEngineGeometry = value;
                UpdateProperty("EngineGeometry");
            }
        }

        /// <summary>
        /// Gets the whole engine cycle (0-720 degrees CA) vector of crank angle values.
        /// </summary>
        public float[] FullCycleCrankAngleVector
        {
            get
            {
                return mFullCycleCrankAngleVector;
            }

            private set
            {
                mFullCycleCrankAngleVector = value;
                UpdateProperty("FullCycleCrankAngleVector");
            }
        }

        /// <summary>
        /// Gets the vector of motored pressure crank angle values.
        /// </summary>
        public float[] MotoredPressureCrankAngleVector
        {
            get
            {
                return mMotoredPressureCrankAngleVector;
            }

            private set
            {
                mMotoredPressureCrankAngleVector = value;
                UpdateProperty("MotoredPressureCrankAngleVector");
            }
        }

        /// <summary>
        /// Gets the vector of engine volume values (for up to trigger cylinder A).
        /// </summary>
        public float[] FullCycleVolumeVectorA
        {
            get
            {
                return mFullCycleVolumeVectorA;
            }

            private set
            {
                mFullCycleVolumeVectorA = value;
                UpdateProperty("FullCycleVolumeVectorA");
            }
        }

        /// <summary>
        /// Gets the vector of engine volume values (for up to trigger cylinder B).
        /// </summary>
        public float[] FullCycleVolumeVectorB
        {
            get
            {
                return mFullCycleVolumeVectorB;
            }

            private set
            {
                mFullCycleVolumeVectorB = value;
                UpdateProperty("FullCycleVolumeVectorB");
            }
        }
        
        /// <summary>
        /// Gets the vector of engine volume values (for up to trigger cylinder C).
        /// </summary>
        public float[] FullCycleVolumeVectorC
        {
            get
            {
                return mFullCycleVolumeVectorC;
            }

            private set
            {
                mFullCycleVolumeVectorC = value;
                UpdateProperty("FullCycleVolumeVectorC");
            }
        }
        
        /// <summary>
        /// Gets the vector of heat release crank angle values.
        /// </summary>
        public float[] HeatReleaseCrankAngleVector
        {
            get
            {
                return mHeatReleaseCrankAngleVector;
            }

            private set
            {
                mHeatReleaseCrankAngleVector = value;
                UpdateProperty("HeatReleaseCrankAngleVector");
            }
        }

        /// <summary>
        /// Gets the cached crank angle offset of the motore pressure data.
        /// </summary>
        public int MotoredPressureCrankAngleOffset
        {
            get
            {
                return mMotoredPressureCrankAngleOffset;
            }

            private set
            {
                mMotoredPressureCrankAngleOffset = value;
                UpdateProperty("MotoredPressureCrankAngleOffset");
            }
        }

        /// <summary>
        /// Gets the cached crank angle offset of the heat release data.
        /// </summary>
        public int HeatReleaseCrankAngleOffset
        {
            get
            {
                return mHeatReleaseCrankAngleOffset;
            }

            private set
            {
                mHeatReleaseCrankAngleOffset = value;
                UpdateProperty("HeatReleaseCrankAngleOffset");
            }
        }   

        /// <summary>
        /// Initializes a new instance of the LECMAuxRTCDCDataInterfaceViewModel class.
        /// </summary>
        /// <param name="model">The LECMAuxRTCDCDataInterface associated with this view model.</param>
        public LECMAuxRTCDCDataInterfaceViewModel(LECMAuxRTCDCDataInterfaceModel model)
            : base(model)
        {
            Model = model;
            // FinalizeDataInterface is called through this delegate.
            DataInterfaceFinalizer = new FinalizeDataInterfaceDelegate(FinalizeDataInterface);
        }

        /// <summary>
        /// Finalizes the engine configuration and cylinder upload data.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful, else false.</returns>
        private bool FinalizeDataInterface(out string error)
        {
            // Steps run in this order and stop at the first failure, so error holds that step's
            // message and later caches keep their earlier values. The crank angle vector must be
            // cached before the motored pressure and heat release windows, which slice it. The
            // volume steps also read the vector length that this step has already checked.
            return UpdateEngineGeometry(out error) &&
                UpdateFullCycleCrankAngleVector(out error) &&
                UpdateVolumeVectorA(out error) &&
                UpdateVolumeVectorB(out error) &&
                UpdateVolumeVectorC(out error) &&
                UpdateMotoredPressure(out error) &&
                UpdateHeatRelease(out error);
        }

        /// <summary>
        /// Updates the cached engine geometry.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful, else false.</returns>
        private bool UpdateEngineGeometry(out string error)
        {
            // All four values must be valid. If any is not, the geometry is cleared to null rather
            // than kept from earlier data.
            if (Model.Bore.IsDataValid &&
                Model.Stroke.IsDataValid &&
                Model.ConnectingRod.IsDataValid &&
                Model.CompressionRatio.IsDataValid)
            {
                EngineGeometry = new EngineGeometry(
                    Model.Bore.Value.ToSingle(null),
                    Model.Stroke.Value.ToSingle(null),
                    Model.ConnectingRod.Value.ToSingle(null),
                    Model.CompressionRatio.Value.ToSingle(null));
                
                error = null;
                return true;
            }

            EngineGeometry = null;
            error = "Failed to determine engine geometry due to invalid input data.";
            return false;
        }
        
        /// <summary>
        /// Updates the cached full cycle crank angle vector.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful, else false.</returns>
        private bool UpdateFullCycleCrankAngleVector(out string error)
        {
            if (Model.FullCycleVectorLength.IsDataValid)
            {
                int length = Model.FullCycleVectorLength.Value.ToInt32(null);
                // The reported length has to match the element count the database defines for the
                // vector. The uploaded data must then have that same count.
                if (length != Model.FullCycleCrankAngleVector.Variable.MatrixDim.TotalNumberOfElements)
                {
                    error = string.Format(
                        "Reported full cycle vector length of {0} does not match the full cycle crank angle vector length of {1} defined in the database.",
                        length,
                        Model.FullCycleCrankAngleVector.Variable.MatrixDim.TotalNumberOfElements);
                    return false;
                }
                
                // A partial or invalid upload fails here even when the reported length agrees with
                // the database.
                if (!Model.FullCycleCrankAngleVector.IsDataValid ||
                    Model.FullCycleCrankAngleVector.Count() != length)
                {
                    error = "Invalid upload of full cycle crank angle vector data.";
                    return false;
                }

                // ToArray makes a new array, so the cache does not follow later changes to the
                // model's data.
                FullCycleCrankAngleVector = Model.FullCycleCrankAngleVector.ToArray();
                error = null;
                return true;
            }
        
            // An empty array rather than null, so readers can test Length without a null check.
            FullCycleCrankAngleVector = new float[0];
            error = "Invalid full cycle crank angle vector data.";
            return false;
        }
        
        /// <summary>
        /// Updates the cached volume vector.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful, else false.</returns>
        private bool UpdateVolumeVectorA(out string error)
        {
            // Vector A is required. Without valid data this step fails the whole finalize, unlike
            // B and C.
            if (Model.FullCycleVolumeVectorA.IsDataValid)
            {
                // FullCycleVectorLength is not checked here. This relies on
                // UpdateFullCycleCrankAngleVector having run first and found it valid.
                int length = Model.FullCycleVectorLength.Value.ToInt32(null);
                if (length != Model.FullCycleVolumeVectorA.Variable.MatrixDim.TotalNumberOfElements)
                {
                    error = string.Format(
                        "Reported full cycle vector length of {0} does not match the full cycle volume vector length of {1} defined in the database.",
                        length,
                        Model.FullCycleVolumeVectorA.Variable.MatrixDim.TotalNumberOfElements);
                    return false;
                }
                
                if (!Model.FullCycleVolumeVectorA.IsDataValid ||
                    Model.FullCycleVolumeVectorA.Count() != length)
                {
                    error = "Invalid upload of full cycle volume vector data.";
                    return false;
                }

                FullCycleVolumeVectorA = Model.FullCycleVolumeVectorA.ToArray();
                error = null;
                return true;
            }
        
            FullCycleVolumeVectorA = new float[0];
            error = "Invalid full cycle volume vector data.";
            return false;
        }
        
        /// <summary>
        /// Updates the cached volume vector.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful, else false.</returns>
        private bool UpdateVolumeVectorB(out string error)
        {
            // Vectors B and C are optional. When absent or invalid they are cached as empty arrays
            // and the step still succeeds. A vector that is present and valid must still match the
            // reported length.
            if (Model.FullCycleVolumeVectorB != null &&
                Model.FullCycleVolumeVectorB.IsDataValid)
            {
                int length = Model.FullCycleVectorLength.Value.ToInt32(null);
                if (length != Model.FullCycleVolumeVectorB.Variable.MatrixDim.TotalNumberOfElements)
                {
                    error = string.Format(
                        "Reported full cycle vector length of {0} does not match the full cycle volume vector length of {1} defined in the database.",
                        length,
                        Model.FullCycleVolumeVectorB.Variable.MatrixDim.TotalNumberOfElements);
                    return false;
                }
                
                if (!Model.FullCycleVolumeVectorB.IsDataValid ||
                    Model.FullCycleVolumeVectorB.Count() != length)
                {
                    error = "Invalid upload of full cycle volume vector data.";
                    return false;
                }

                FullCycleVolumeVectorB = Model.FullCycleVolumeVectorB.ToArray();
            }
            else
            {
                FullCycleVolumeVectorB = new float[0];
            }
            
            error = null;
            return true;
        }
        
        /// <summary>
        /// Updates the cached volume vector.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful, else false.</returns>
        private bool UpdateVolumeVectorC(out string error)
        {
            // Same optional rule as vector B.
            if (Model.FullCycleVolumeVectorC != null &&
                Model.FullCycleVolumeVectorC.IsDataValid)
            {
                int length = Model.FullCycleVectorLength.Value.ToInt32(null);
                if (length != Model.FullCycleVolumeVectorC.Variable.MatrixDim.TotalNumberOfElements)
                {
                    error = string.Format(
                        "Reported full cycle vector length of {0} does not match the full cycle volume vector length of {1} defined in the database.",
                        length,
                        Model.FullCycleVolumeVectorC.Variable.MatrixDim.TotalNumberOfElements);
                    return false;
                }
                
                if (!Model.FullCycleVolumeVectorC.IsDataValid ||
                    Model.FullCycleVolumeVectorC.Count() != length)
                {
                    error = "Invalid upload of full cycle volume vector data.";
                    return false;
                }

                FullCycleVolumeVectorC = Model.FullCycleVolumeVectorC.ToArray();
            }
            else
            {
                FullCycleVolumeVectorC = new float[0];
            }
            
            error = null;
            return true;
        }

        /// <summary>
        /// Updates the cached motored pressure vector.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful, else false.</returns>
        private bool UpdateMotoredPressure(out string error)
        {
            if (Model.MotoredPressureVectorLength.IsDataValid &&
                Model.MotoredPressureCrankAngleVectorOffset.IsDataValid)
            {
                int length = Model.MotoredPressureVectorLength.Value.ToInt32(null);
                int offset = Model.MotoredPressureCrankAngleVectorOffset.Value.ToInt32(null);

                // The window must lie strictly inside the full cycle vector, so offset + length
                // has to be below its length and the last element is never included. With 720
                // elements, offset 100 and length 620 give 720 and are rejected, while length 619
                // is accepted.
                if ((offset < 0) || (length < 1) || (offset + length >= FullCycleCrankAngleVector.Length))
                {
                    error = string.Format(
                        "Invalid motored pressure crank angle offset/length. Offset: {0}, Length: {1}\nOffset + Length of {2} must not exceed or equal {3}.",
                        offset,
                        length,
                        offset + length,
                        FullCycleCrankAngleVector.Length);
                    return false;
                }

                // Element i of the window is element offset + i of the full cycle vector.
                MotoredPressureCrankAngleOffset = offset;
                MotoredPressureCrankAngleVector = new float[length];
                // Copies a slice of the full cycle vector. Offset 90 and length 180 take full
                // cycle elements 90 to 269.
                Array.Copy(FullCycleCrankAngleVector, offset, MotoredPressureCrankAngleVector, 0, length);
                error = null;
                return true;
            }

            MotoredPressureCrankAngleVector = new float[0];
            error = "Invalid motored pressure vector data.";
            return false;
        }
        
        /// <summary>
        /// Updates the cached heat release vector.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <returns>True if successful, else false.</returns>
        private bool UpdateHeatRelease(out string error)
        {
            if (Model.HeatReleaseVectorLength.IsDataValid &&
                Model.HeatReleaseCrankAngleVectorOffset.IsDataValid)
            {
                int length = Model.HeatReleaseVectorLength.Value.ToInt32(null);
                int offset = Model.HeatReleaseCrankAngleVectorOffset.Value.ToInt32(null);

                // Same bounds rule as the motored pressure window.
                if ((offset < 0) || (length < 1) || (offset + length >= FullCycleCrankAngleVector.Length))
                {
                    error = string.Format(
                        "Invalid heat release crank angle offset/length. Offset: {0}, Length: {1}\nOffset + Length of {2} must not exceed or equal {3}.",
                        offset,
                        length,
                        offset + length,
                        FullCycleCrankAngleVector.Length);
                    return false;
                }

                mHeatReleaseCrankAngleOffset = offset;
                HeatReleaseCrankAngleVector = new float[length];
                // Element i of the window is element offset + i of the full cycle vector.
                Array.Copy(FullCycleCrankAngleVector, offset, HeatReleaseCrankAngleVector, 0, length);
                error = null;
                return true;
            }

            HeatReleaseCrankAngleVector = new float[0];
            error = "Invalid heat release vector data.";
            return false;
        }
        
        /// <summary>
        /// Gets the cached volume vector for the specified cylinder (1-based).
        /// </summary>
        /// <param name="cylinder">The cylinder (1-based) to get the volume vector for.</param>
        /// <param name="volumeVector">The volume vector for the cylinder (when successful).</param>
        /// <returns>True if successful, else false.</returns>
        public bool GetVolumeVectorByCylinder(int cylinder, out float[] volumeVector)
        {
            if (Model.IsInitialized &&
                Model.CylinderToVolumeMap.IsDataValid)
            {
                // The map must hold exactly 20 entries and the cylinder must be 1 to 20. Cylinder
                // 3 reads map entry 2.
                if ((Model.CylinderToVolumeMap.Dimensions.TotalNumberOfElements == 20) &&
                    (cylinder > 0) && (cylinder < 21))
                {
                    var volumeIndex = Model.CylinderToVolumeMap.ElementAt(cylinder - 1);
                    // Map value 1 picks vector B and 2 picks C. Any other value, 0 included, picks
                    // A.
                    volumeVector =
                        (volumeIndex == 1) ? mFullCycleVolumeVectorB :
                        (volumeIndex == 2) ? mFullCycleVolumeVectorC :
                        mFullCycleVolumeVectorA;
                        
                    // Fails when the selected vector is null or empty. It is null before any
                    // finalize, and an absent B or C is cached as empty.
                    return (volumeVector != null && volumeVector.Length > 0);
                }
            }
            
            volumeVector = null;
            return false;
        }
    }
}
