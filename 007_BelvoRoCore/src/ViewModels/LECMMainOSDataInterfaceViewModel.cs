/*
 * Wraps the main OS model and exposes its hardware revision and identity fields. Bytes fall back
 * to 0 and strings to "Unknown" whenever the model is uninitialized or a field is invalid.
 * ProductVariant is recomputed from the two revision bytes on every read. The constructor
 * subscribes to DataInterfaceStatusChanged, and that handler re-announces all derived properties
 * so bound views refresh them.
 */
using System;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMMainOSDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private LECMMainOSDataInterface mDataInterface;

        public override string Name
        {
            get { return "Main OS Data Interface"; }
        }

        public LECMMainOSDataInterface Model
        {
            get { return mDataInterface; }
            private set
            {
                mDataInterface = value;
                UpdateProperty("Model");
            }
        }

        /// <summary>
        /// The guard requires IsInitialized and the field's IsDataValid flag; otherwise 0 is
        /// returned, which ProductVariant maps to Unknown.
        /// </summary>
        public byte HardwareMajor
        {
            get
            {
                return ((mDataInterface.IsInitialized) && (mDataInterface.HardwareMajor.IsDataValid))
                    ? mDataInterface.HardwareMajor.Value.ToByte(null)
                    : (byte) 0;
            }
        }

        public byte HardwareMinor
        {
            get
            {
                return ((mDataInterface.IsInitialized) && (mDataInterface.HardwareMinor.IsDataValid))
                    ? mDataInterface.HardwareMinor.Value.ToByte(null)
                    : (byte) 0;
            }
        }

        /// <summary>
        /// Unlike the range checks in the auxiliary OS view model, this mapping accepts only exact
        /// decimal values of the minor revision.
        /// </summary>
        public ProductVariant ProductVariant
        {
            get
            {
                // Any other major value, including the 0 returned before initialization, gives
                // Unknown.
                if (HardwareMajor == 65)
                {
                    // Example: major 65 with minor 30 gives LECMMainEid. Major 65 with minor 25
                    // matches no branch and gives Unknown.
                    if (HardwareMinor == 10)
                    {
                        return ProductVariant.LECMMainEidAux;
                    }
                    else if (HardwareMinor == 20)
                    {
                        return ProductVariant.LECMMain;
                    }
                    else if (HardwareMinor == 30)
                    {
                        return ProductVariant.LECMMainEid;
                    }
                    else if (HardwareMinor == 40)
                    {
                        return ProductVariant.LECMMainAux;
                    }
                }

                return ProductVariant.Unknown;
            }
        }

        /// <summary>
        /// Every identity string is converted with a null format provider. When the model is
        /// uninitialized or the field is invalid, the literal "Unknown" is returned, so that text
        /// is indistinguishable from a device value of "Unknown".
        /// </summary>
        public string ModulePartNumber
        {
            get
            {
                return ((mDataInterface.IsInitialized) && (mDataInterface.ModulePartNumber.IsDataValid))
                    ? mDataInterface.ModulePartNumber.Value.ToString((IFormatProvider) null)
                    : "Unknown";
            }
        }

        public string ModuleSerialNumber
        {
            get
            {
                return ((mDataInterface.IsInitialized) && (mDataInterface.ModuleSerialNumber.IsDataValid))
                    ? mDataInterface.ModuleSerialNumber.Value.ToString((IFormatProvider) null)
                    : "Unknown";
            }
        }

        public string ProductPartNumber
        {
            get
            {
                return ((mDataInterface.IsInitialized) && (mDataInterface.ProductPartNumber.IsDataValid))
                    ? mDataInterface.ProductPartNumber.Value.ToString((IFormatProvider) null)
                    : "Unknown";
            }
        }

        public string ProductSerialNumber
        {
            get
            {
                return ((mDataInterface.IsInitialized) && (mDataInterface.ProductSerialNumber.IsDataValid))
                    ? mDataInterface.ProductSerialNumber.Value.ToString((IFormatProvider) null)
                    : "Unknown";
            }
        }

        public string ProductDescription
        {
            get
            {
                return ((mDataInterface.IsInitialized) && (mDataInterface.ProductDescription.IsDataValid))
                    ? mDataInterface.ProductDescription.Value.ToString((IFormatProvider) null)
                    : "Unknown";
            }
        }

        public LECMMainOSDataInterfaceViewModel(LECMMainOSDataInterface model) : base(model)
        {
            Model = model;
            // Refreshing the derived properties depends entirely on the base class raising this
            // event, since none of the getters caches any value.
            DataInterfaceStatusChanged += OnDataInterfaceStatusChanged;
        }

        private void OnDataInterfaceStatusChanged(object sender, EventArgs e)
        {
            UpdateProperty("HardwareMajor");
            UpdateProperty("HardwareMinor");
            UpdateProperty("ModulePartNumber");
            UpdateProperty("ModuleSerialNumber");
            UpdateProperty("ProductPartNumber");
            UpdateProperty("ProductSerialNumber");
            UpdateProperty("ProductDescription");
            // ProductVariant is announced explicitly because it has no backing field or setter
            // that would raise its own notification.
            UpdateProperty("ProductVariant");
        }
    }
}
