/*
 * Exposes one set of per-cylinder combustion metrics to change-notified consumers by wrapping a
 * privately owned CombustionMetricsModel that stores each value as a nullable. Writes go through
 * the Update methods into the model. The model's own PropertyChanged is the only trigger for this
 * class's events, and the handler turns each model notification into two: one for the value and
 * one for its availability flag. Getters never return null: absent doubles read as NaN and absent
 * uints as 0, so consumers should test the matching Is...Available flag. Clear and UpdateFrom call
 * the same Update methods, so their changes are announced through the same path.
 */
using BelvoRo.Core.Models;
using System.ComponentModel;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Consumers bind to the getters and listen to PropertyChanged. They never reach the model
    /// directly, because it is neither exposed nor replaced after construction.
    /// </summary>
    public sealed class CombustionMetricsViewModel : INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// Assigned once in the constructor. UpdateFrom also reads another instance's copy of this
        /// field directly, which private access allows within the same class.
        /// </summary>
        private CombustionMetricsModel mCombustionMetrics;

        #endregion


        #region Public properties

        /// <summary>
        /// An absent cylinder reads as 0, the same as a real cylinder 0, so IsCylinderAvailable is
        /// the only way to tell the two apart.
        /// </summary>
        public uint Cylinder => mCombustionMetrics.Cylinder ?? default;

        /// <summary>
        /// Reads the model live, so it always agrees with Cylinder. The handler raises events for
        /// both names whenever the model reports Cylinder.
        /// </summary>
        public bool IsCylinderAvailable => mCombustionMetrics.Cylinder.HasValue;

        /// <summary>
        /// Example: after UpdateSOC(12.5) this returns 12.5 and IsSOCAvailable is true; after
        /// UpdateSOC(null) it returns NaN and the flag is false. NaN compares unequal to every
        /// value, itself included, so check the flag rather than comparing the value. Each double
        /// property below follows the same rule.
        /// </summary>
        public double SOC => mCombustionMetrics.SOC ?? double.NaN;

        public bool IsSOCAvailable => mCombustionMetrics.SOC.HasValue;

        public double CA10 => mCombustionMetrics.CA10 ?? double.NaN;

        public bool IsCA10Available => mCombustionMetrics.CA10.HasValue;

        public double CAx1 => mCombustionMetrics.CAx1 ?? double.NaN;

        public bool IsCAx1Available => mCombustionMetrics.CAx1.HasValue;

        public double CA50 => mCombustionMetrics.CA50 ?? double.NaN;

        public bool IsCA50Available => mCombustionMetrics.CA50.HasValue;

        public double CAx2 => mCombustionMetrics.CAx2 ?? double.NaN;

        public bool IsCAx2Available => mCombustionMetrics.CAx2.HasValue;

        public double CA90 => mCombustionMetrics.CA90 ?? double.NaN;

        public bool IsCA90Available => mCombustionMetrics.CA90.HasValue;
        
        public double BurnDuration => mCombustionMetrics.BurnDuration ?? double.NaN;

        public bool IsBurnDurationAvailable => mCombustionMetrics.BurnDuration.HasValue;
        
        /// <summary>
        /// The crank-angle properties share the NaN-when-absent rule with the pressures they relate
        /// to, and each has its own flag. One can therefore be present while the other is absent.
        /// </summary>
        public double PeakPressureCrankAngle => mCombustionMetrics.PeakPressureCrankAngle ?? double.NaN;

        public bool IsPeakPressureCrankAngleAvailable => mCombustionMetrics.PeakPressureCrankAngle.HasValue;

        public double PeakPressure => mCombustionMetrics.PeakPressure ?? double.NaN;

        public bool IsPeakPressureAvailable => mCombustionMetrics.PeakPressure.HasValue;

        public double RateOfPressureRise => mCombustionMetrics.RateOfPressureRise ?? double.NaN;

        public bool IsRateOfPressureRiseAvailable => mCombustionMetrics.RateOfPressureRise.HasValue;

        public double PMEP => mCombustionMetrics.PMEP ?? double.NaN;

        public bool IsPMEPAvailable => mCombustionMetrics.PMEP.HasValue;

        public double IMEPNet => mCombustionMetrics.IMEPNet ?? double.NaN;

        public bool IsIMEPNetAvailable => mCombustionMetrics.IMEPNet.HasValue;

        public double IMEPGross => mCombustionMetrics.IMEPGross ?? double.NaN;

        public bool IsIMEPGrossAvailable => mCombustionMetrics.IMEPGross.HasValue;

        public double HRRMax => mCombustionMetrics.HRRMax ?? double.NaN;

        public bool IsHRRMaxAvailable => mCombustionMetrics.HRRMax.HasValue;

        public double HRRMaxCrankAngle => mCombustionMetrics.HRRMaxCrankAngle ?? double.NaN;

        public bool IsHRRMaxCrankAngleAvailable => mCombustionMetrics.HRRMaxCrankAngle.HasValue;

        /// <summary>
        /// Like Cylinder, an absent cycle number reads as 0, so its flag must be checked before the
        /// value is used.
        /// </summary>
        public uint CycleNumber => mCombustionMetrics.CycleNumber ?? default;

        public bool IsCycleNumberAvailable => mCombustionMetrics.CycleNumber.HasValue;

        /// <summary>
        /// Same uint rule: a null difference reads as 0, and only IsCycleNumberDifferenceAvailable
        /// tells it apart from a real 0.
        /// </summary>
        public uint CycleNumberDifference => mCombustionMetrics.CycleNumberDifference ?? default;

        public bool IsCycleNumberDifferenceAvailable => mCombustionMetrics.CycleNumberDifference.HasValue;

        /// <summary>
        /// From here on, each flag is declared before its value. Declaration order has no effect on
        /// behaviour or binding.
        /// </summary>
        public bool IsCompressionGammaAvailable => mCombustionMetrics.CompressionGamma.HasValue;

        public double CompressionGamma => mCombustionMetrics.CompressionGamma ?? double.NaN;

        public bool IsExpansionGammaAvailable => mCombustionMetrics.ExpansionGamma.HasValue;

        public double ExpansionGamma => mCombustionMetrics.ExpansionGamma ?? double.NaN;

        public bool IsKnockIntensityAvailable => mCombustionMetrics.KnockIntensity.HasValue;

        public double KnockIntensity => mCombustionMetrics.KnockIntensity ?? double.NaN;

        public bool IsKnockMaxPressureAvailable => mCombustionMetrics.KnockMaxPressure.HasValue;

        public double KnockMaxPressure => mCombustionMetrics.KnockMaxPressure ?? double.NaN;

        public bool IsKnockMaxRippleAvailable => mCombustionMetrics.KnockMaxRipple.HasValue;

        public double KnockMaxRipple => mCombustionMetrics.KnockMaxRipple ?? double.NaN;

        public bool IsKnockRippleSumAvailable => mCombustionMetrics.KnockRippleSum.HasValue;

        public double KnockRippleSum => mCombustionMetrics.KnockRippleSum ?? double.NaN;

        public bool IsCombustionIntensityAvailable => mCombustionMetrics.CombustionIntensity.HasValue;

        public double CombustionIntensity => mCombustionMetrics.CombustionIntensity ?? double.NaN;

        public bool IsHRSlopeChangeAvailable => mCombustionMetrics.HRSlopeChange.HasValue;

        public double HRSlopeChange => mCombustionMetrics.HRSlopeChange ?? double.NaN;

        public bool IsAverageSpeedAvailable => mCombustionMetrics.AverageSpeed.HasValue;

        /// <summary>
        /// The last metric in the list. Any metric added later needs a getter pair here, a branch
        /// in the handler and an Update method, or it will not be reported to listeners.
        /// </summary>
        public double AverageSpeed => mCombustionMetrics.AverageSpeed ?? double.NaN;

        #endregion


        #region C'tor

        /// <summary>
        /// Every instance starts with its own model, so separate view models never share metric
        /// values.
        /// </summary>
        public CombustionMetricsViewModel()
        {
            // UpdateFrom copies values between instances instead of sharing this object, so
            // changing one view model later never alters another.
            mCombustionMetrics = new CombustionMetricsModel();
            // Without this subscription the Update methods would change the model but raise no
            // event from this class, because UpdateProperty is called only from the handler below.
            mCombustionMetrics.PropertyChanged += OnCombustionMetricsPropertyChanged;
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Matching uses ordinal, case-sensitive string equality against literal model names. A
        /// model property renamed without updating its literal here is silently no longer
        /// forwarded. A name that matches no branch, including a null PropertyName, raises nothing.
        /// </summary>
        private void OnCombustionMetricsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Explicitly reference the property that was updated and
            // trigger requested property update event
            if (e.PropertyName == "SOC")
            {
                // The value is raised before its flag. Both getters read the model live, so a
                // listener reacting to SOC already sees the current IsSOCAvailable.
                UpdateProperty(nameof(SOC));
                UpdateProperty(nameof(IsSOCAvailable));
            }
            else if (e.PropertyName == "CA10")
            {
                UpdateProperty(nameof(CA10));
                UpdateProperty(nameof(IsCA10Available));
            }
            else if (e.PropertyName == "CAx1")
            {
                UpdateProperty(nameof(CAx1));
                UpdateProperty(nameof(IsCAx1Available));
            }
            else if (e.PropertyName == "CA50")
            {
                UpdateProperty(nameof(CA50));
                UpdateProperty(nameof(IsCA50Available));
            }
            else if (e.PropertyName == "CAx2")
            {
                UpdateProperty(nameof(CAx2));
                UpdateProperty(nameof(IsCAx2Available));
            }
            else if (e.PropertyName == "CA90")
            {
                UpdateProperty(nameof(CA90));
                UpdateProperty(nameof(IsCA90Available));
            }
            else if (e.PropertyName == "BurnDuration")
            {
                // Every branch has the same shape: one model name maps to the view-model value
                // property and its availability flag, in that order.
                UpdateProperty(nameof(BurnDuration));
                UpdateProperty(nameof(IsBurnDurationAvailable));
            }
            else if (e.PropertyName == "PeakPressureCrankAngle")
            {
                UpdateProperty(nameof(PeakPressureCrankAngle));
                UpdateProperty(nameof(IsPeakPressureCrankAngleAvailable));
            }
            else if (e.PropertyName == "PeakPressure")
            {
                UpdateProperty(nameof(PeakPressure));
                UpdateProperty(nameof(IsPeakPressureAvailable));
            }
            else if (e.PropertyName == "RateOfPressureRise")
            {
                UpdateProperty(nameof(RateOfPressureRise));
                UpdateProperty(nameof(IsRateOfPressureRiseAvailable));
            }
            else if (e.PropertyName == "PMEP")
            {
                UpdateProperty(nameof(PMEP));
                UpdateProperty(nameof(IsPMEPAvailable));
            }
            else if (e.PropertyName == "IMEPNet")
            {
                UpdateProperty(nameof(IMEPNet));
                UpdateProperty(nameof(IsIMEPNetAvailable));
            }
            else if (e.PropertyName == "IMEPGross")
            {
                UpdateProperty(nameof(IMEPGross));
                UpdateProperty(nameof(IsIMEPGrossAvailable));
            }
            else if (e.PropertyName == "HRRMax")
            {
                UpdateProperty(nameof(HRRMax));
                UpdateProperty(nameof(IsHRRMaxAvailable));
            }
            else if (e.PropertyName == "HRRMaxCrankAngle")
            {
                UpdateProperty(nameof(HRRMaxCrankAngle));
                UpdateProperty(nameof(IsHRRMaxCrankAngleAvailable));
            }
            else if (e.PropertyName == "CycleNumber")
            {
                // Cycle counters are forwarded like the double metrics, although their getters
                // fall back to 0 instead of NaN.
                UpdateProperty(nameof(CycleNumber));
                UpdateProperty(nameof(IsCycleNumberAvailable));
            }
            else if (e.PropertyName == "CycleNumberDifference")
            {
                UpdateProperty(nameof(CycleNumberDifference));
                UpdateProperty(nameof(IsCycleNumberDifferenceAvailable));
            }
            else if (e.PropertyName == "CompressionGamma")
            {
                UpdateProperty(nameof(CompressionGamma));
                UpdateProperty(nameof(IsCompressionGammaAvailable));
            }
            else if (e.PropertyName == "ExpansionGamma")
            {
                UpdateProperty(nameof(ExpansionGamma));
                UpdateProperty(nameof(IsExpansionGammaAvailable));
            }
            else if (e.PropertyName == "KnockIntensity")
            {
                UpdateProperty(nameof(KnockIntensity));
                UpdateProperty(nameof(IsKnockIntensityAvailable));
            }
            else if (e.PropertyName == "KnockMaxPressure")
            {
                UpdateProperty(nameof(KnockMaxPressure));
                UpdateProperty(nameof(IsKnockMaxPressureAvailable));
            }
            else if (e.PropertyName == "KnockMaxRipple")
            {
                UpdateProperty(nameof(KnockMaxRipple));
                UpdateProperty(nameof(IsKnockMaxRippleAvailable));
            }
            else if (e.PropertyName == "KnockRippleSum")
            {
                UpdateProperty(nameof(KnockRippleSum));
                UpdateProperty(nameof(IsKnockRippleSumAvailable));
            }
            else if (e.PropertyName == "CombustionIntensity")
            {
                UpdateProperty(nameof(CombustionIntensity));
                UpdateProperty(nameof(IsCombustionIntensityAvailable));
            }
            else if (e.PropertyName == "HRSlopeChange")
            {
                UpdateProperty(nameof(HRSlopeChange));
                UpdateProperty(nameof(IsHRSlopeChangeAvailable));
            }
            else if (e.PropertyName == "AverageSpeed")
            {
                UpdateProperty(nameof(AverageSpeed));
                UpdateProperty(nameof(IsAverageSpeedAvailable));
            }
            else if (e.PropertyName == "Cylinder")
            {
                UpdateProperty(nameof(Cylinder));
                UpdateProperty(nameof(IsCylinderAvailable));
            }
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Each Update method only assigns the model property. Any notification comes back through
        /// OnCombustionMetricsPropertyChanged, so the model decides whether an unchanged value
        /// raises events. Passing null marks the metric as absent.
        /// </summary>
        public void UpdateCylinder(uint? value)
        {
            mCombustionMetrics.Cylinder = value;
        }

        /// <summary>
        /// Example: UpdateSOC(null) after a value had been set leads SOC to read NaN and
        /// IsSOCAvailable false once the model reports the change.
        /// </summary>
        public void UpdateSOC(double? value)
        {
            mCombustionMetrics.SOC = value;
        }

        public void UpdateCA10(double? value)
        {
            mCombustionMetrics.CA10 = value;
        }

        public void UpdateCAx1(double? value)
        {
            mCombustionMetrics.CAx1 = value;
        }

        public void UpdateCA50(double? value)
        {
            mCombustionMetrics.CA50 = value;
        }

        public void UpdateCAx2(double? value)
        {
            mCombustionMetrics.CAx2 = value;
        }

        public void UpdateCA90(double? value)
        {
            mCombustionMetrics.CA90 = value;
        }

        public void UpdateBurnDuration(double? value)
        {
            mCombustionMetrics.BurnDuration = value;
        }

        public void UpdatePeakPressureCrankAngle(double? value)
        {
            mCombustionMetrics.PeakPressureCrankAngle = value;
        }

        public void UpdatePeakPressure(double? value)
        {
            mCombustionMetrics.PeakPressure = value;
        }

        public void UpdateRateOfPressureRise(double? value)
        {
            mCombustionMetrics.RateOfPressureRise = value;
        }

        public void UpdatePMEP(double? value)
        {
            mCombustionMetrics.PMEP = value;
        }

        public void UpdateIMEPNet(double? value)
        {
            mCombustionMetrics.IMEPNet = value;
        }

        public void UpdateIMEPGross(double? value)
        {
            mCombustionMetrics.IMEPGross = value;
        }

        public void UpdateHRRMax(double? value)
        {
            mCombustionMetrics.HRRMax = value;
        }

        public void UpdateHRRMaxCrankAngle(double? value)
        {
            mCombustionMetrics.HRRMaxCrankAngle = value;
        }

        /// <summary>
        /// Takes uint?, like UpdateCylinder. Null makes CycleNumber read 0 with its flag false.
        /// </summary>
        public void UpdateCycleNumber(uint? value)
        {
            mCombustionMetrics.CycleNumber = value;
        }

        public void UpdateCompressionGamma(double? value)
        {
            mCombustionMetrics.CompressionGamma = value;
        }

        public void UpdateExpansionGamma(double? value)
        {
            mCombustionMetrics.ExpansionGamma = value;
        }

        public void UpdateKnockIntensity(double? value)
        {
            mCombustionMetrics.KnockIntensity = value;
        }

        public void UpdateKnockMaxPressure(double? value)
        {
            mCombustionMetrics.KnockMaxPressure = value;
        }

        public void UpdateKnockMaxRipple(double? value)
        {
            mCombustionMetrics.KnockMaxRipple = value;
        }

        public void UpdateKnockRippleSum(double? value)
        {
            mCombustionMetrics.KnockRippleSum = value;
        }

        public void UpdateCombustionIntensity(double? value)
        {
            mCombustionMetrics.CombustionIntensity = value;
        }

        public void UpdateHRSlopeChange(double? value)
        {
            mCombustionMetrics.HRSlopeChange = value;
        }

        public void UpdateAverageSpeed(double? value)
        {
            mCombustionMetrics.AverageSpeed = value;
        }

        /// <summary>
        /// Sets each listed metric to null through its own Update method. Listeners can therefore
        /// receive a value-and-flag pair per metric that the model reports as changed, rather than
        /// a single reset notification.
        /// </summary>
        public void Clear()
        {
            // Once these calls have run, the getters for these metrics read NaN, or 0 for the uint
            // ones, and their flags are false.
            UpdateCylinder(null);
            UpdateSOC(null);
            UpdateCA10(null);
            UpdateCAx1(null);
            UpdateCA50(null);
            UpdateCAx2(null);
            UpdateCA90(null);
            UpdateBurnDuration(null);
            UpdatePeakPressureCrankAngle(null);
            UpdatePeakPressure(null);
            UpdateRateOfPressureRise(null);
            UpdatePMEP(null);
            UpdateIMEPNet(null);
            UpdateIMEPGross(null);
            UpdateHRRMax(null);
            UpdateHRRMaxCrankAngle(null);
            UpdateCycleNumber(null);
            UpdateKnockIntensity(null);
            UpdateKnockMaxPressure(null);
            UpdateKnockMaxRipple(null);
            UpdateKnockRippleSum(null);
            // The two gamma metrics are reset in the reverse of their declaration order. Each call
            // is independent, so the order does not change the final state.
            UpdateExpansionGamma(null);
            UpdateCompressionGamma(null);
            UpdateCombustionIntensity(null);
            UpdateHRSlopeChange(null);
            UpdateAverageSpeed(null);
        }

        /// <summary>
        /// Copies the listed metrics from another instance's model, absent values included. The
        /// source has its own model and is only read. This instance's listeners are notified field
        /// by field, so they can see a partially copied state in between.
        /// </summary>
        public void UpdateFrom(CombustionMetricsViewModel combustionMetrics)
        {
            // Invalidate
            if (combustionMetrics == null)
            {
                // A null source clears rather than throws, so UpdateFrom(null) leaves every metric
                // listed in Clear absent.
                Clear();
                return;
            }

            // Nullable values are passed through unchanged. A metric absent in the source
            // therefore becomes absent here too, instead of keeping its previous value.
            UpdateCylinder(combustionMetrics.mCombustionMetrics.Cylinder);
            UpdateSOC(combustionMetrics.mCombustionMetrics.SOC);
            UpdateCA10(combustionMetrics.mCombustionMetrics.CA10);
            UpdateCAx1(combustionMetrics.mCombustionMetrics.CAx1);
            UpdateCA50(combustionMetrics.mCombustionMetrics.CA50);
            UpdateCAx2(combustionMetrics.mCombustionMetrics.CAx2);
            UpdateCA90(combustionMetrics.mCombustionMetrics.CA90);
            UpdateBurnDuration(combustionMetrics.mCombustionMetrics.BurnDuration);
            UpdatePeakPressureCrankAngle(combustionMetrics.mCombustionMetrics.PeakPressureCrankAngle);
            UpdatePeakPressure(combustionMetrics.mCombustionMetrics.PeakPressure);
            UpdateRateOfPressureRise(combustionMetrics.mCombustionMetrics.RateOfPressureRise);
            UpdatePMEP(combustionMetrics.mCombustionMetrics.PMEP);
            UpdateIMEPNet(combustionMetrics.mCombustionMetrics.IMEPNet);
            UpdateIMEPGross(combustionMetrics.mCombustionMetrics.IMEPGross);
            UpdateHRRMax(combustionMetrics.mCombustionMetrics.HRRMax);
            UpdateHRRMaxCrankAngle(combustionMetrics.mCombustionMetrics.HRRMaxCrankAngle);
            UpdateCycleNumber(combustionMetrics.mCombustionMetrics.CycleNumber);
            UpdateKnockIntensity(combustionMetrics.mCombustionMetrics.KnockIntensity);
            UpdateKnockMaxPressure(combustionMetrics.mCombustionMetrics.KnockMaxPressure);
            UpdateKnockMaxRipple(combustionMetrics.mCombustionMetrics.KnockMaxRipple);
            UpdateKnockRippleSum(combustionMetrics.mCombustionMetrics.KnockRippleSum);
            // These calls mirror Clear's list and order, so a metric added to one list should also
            // be added to the other.
            UpdateExpansionGamma(combustionMetrics.mCombustionMetrics.ExpansionGamma);
            UpdateCompressionGamma(combustionMetrics.mCombustionMetrics.CompressionGamma);
            UpdateCombustionIntensity(combustionMetrics.mCombustionMetrics.CombustionIntensity);
            UpdateHRSlopeChange(combustionMetrics.mCombustionMetrics.HRSlopeChange);
            UpdateAverageSpeed(combustionMetrics.mCombustionMetrics.AverageSpeed);
        }

        #endregion


        #region INotifyPropertyChanged

        /// <summary>
        /// Raised with this view model as the sender and with view-model property names. The
        /// model's sender and event arguments are not passed through.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The single place where this class raises PropertyChanged. The model handler is its only
        /// caller.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            // The null-conditional invoke reads the handler list once. With no subscribers nothing
            // is raised and nothing throws.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
