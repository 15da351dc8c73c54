/*
 * Holds one set of knock-window measurements as nullable values and raises PropertyChanged on
 * every assignment so bound views refresh. Each setter stores its value and then notifies without
 * an equality check, so assigning the same value again still raises the event. EventNumber is the
 * only setter with extra logic: it derives EventNumberDifference from the previous event number
 * before overwriting it. Both event-number properties are marked XmlIgnore, so XML serialization
 * writes only the sensor, cylinder, sampling and metric values.
 */
namespace BelvoRo.Core.Models
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    public sealed class KnockWindowMetricsModel
       : INotifyPropertyChanged
    {
        /// <summary>
        /// Previous event number, kept until the setter has used it to compute the difference.
        /// </summary>
        private uint? mEventNumber;
        [XmlIgnore]
        public uint? EventNumber
        {
            get => mEventNumber;
            set
            {
                // A difference is produced only when both the stored and the new number are
                // non-null and the new one is not smaller; for example stored 10 and new 13 give
                // 3, and new 10 gives 0, while new 8 or any null gives null.
                if (mEventNumber is not null && value is not null && value >= mEventNumber)
                {
                    EventNumberDifference = value - mEventNumber;
                }
                else
                {
                    EventNumberDifference = null;
                }
                // Stored only after the difference is computed, because the comparison needs the
                // old value; listeners therefore see EventNumberDifference change before
                // EventNumber.
                mEventNumber = value;
                UpdateProperty(nameof(EventNumber));
            }
        }

        private uint? mEventNumberDifference;
        [XmlIgnore]
        public uint? EventNumberDifference
        {
            get => mEventNumberDifference;
            // Private, so the difference can only change through EventNumber's setter.
            private set
            {
                mEventNumberDifference = value;
                UpdateProperty(nameof(EventNumberDifference));
            }
        }

        private int? mSensor;
        public int? Sensor
        {
            get => mSensor;
            set
            {
                mSensor = value;
                UpdateProperty(nameof(Sensor));
            }
        }

        private int? mCylinder;
        public int? Cylinder
        {
            get => mCylinder;
            set
            {
                mCylinder = value;
                UpdateProperty(nameof(Cylinder));
            }
        }

        private int? mNumberOfSamples;
        public int? NumberOfSamples
        {
            get => mNumberOfSamples;
            set
            {
                mNumberOfSamples = value;
                UpdateProperty(nameof(NumberOfSamples));
            }
        }

        private int? mSamplingFrequency;
        public int? SamplingFrequency
        {
            get => mSamplingFrequency;
            set
            {
                mSamplingFrequency = value;
                UpdateProperty(nameof(SamplingFrequency));
            }
        }

        private double? mStartAngle;
        public double? StartAngle
        {
            get => mStartAngle;
            set
            {
                mStartAngle = value;
                UpdateProperty(nameof(StartAngle));
            }
        }

        private double? mStopAngle;
        public double? StopAngle
        {
            get => mStopAngle;
            set
            {
                mStopAngle = value;
                UpdateProperty(nameof(StopAngle));
            }
        }

        private double? mIntegral;
        public double? Integral
        {
            get => mIntegral;
            set
            {
                mIntegral = value;
                UpdateProperty(nameof(Integral));
            }
        }

        private double? mMean;
        public double? Mean
        {
            get => mMean;
            set
            {
                mMean = value;
                UpdateProperty(nameof(Mean));
            }
        }

        private double? mPeak;
        public double? Peak
        {
            get => mPeak;
            set
            {
                mPeak = value;
                UpdateProperty(nameof(Peak));
            }
        }

        private double? mKnockRatio;
        public double? KnockRatio
        {
            get => mKnockRatio;
            set
            {
                mKnockRatio = value;
                UpdateProperty(nameof(KnockRatio));
            }
        }

        private double? mKnockSaturation;
        public double? KnockSaturation
        {
            get => mKnockSaturation;
            set
            {
                mKnockSaturation = value;
                UpdateProperty(nameof(KnockSaturation));
            }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; every value starts as null.
        /// </summary>
        public KnockWindowMetricsModel()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; the null-conditional call skips it when
        /// nothing has subscribed.
        /// </summary>
        void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(
                this,
                new PropertyChangedEventArgs(
                    propertyName: propertyName
                )
            );
        }
    }
}
