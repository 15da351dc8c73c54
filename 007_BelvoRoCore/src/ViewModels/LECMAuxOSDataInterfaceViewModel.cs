/*
 * Wraps an auxiliary OS model and exposes its hardware revision and identity fields in
 * display-ready form: bytes that read 0 and strings that read "Unknown" while the model is
 * uninitialized or a field is invalid. ProductVariant is computed from HardwareMajor and
 * HardwareMinor on every read and has no stored state of its own. The constructor subscribes to
 * DataInterfaceStatusChanged, and that handler re-announces every derived property so bound views
 * re-read them.
 */
using System;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMAuxOSDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private LECMAuxOSDataInterfaceModel mDataInterface;

        public override string Name
        {
            get { return "OS Data Interface"; }
        }

        public LECMAuxOSDataInterfaceModel Model
        {
            get { return mDataInterface; }
            private set
            {
                mDataInterface = value;
                UpdateProperty("Model");
            }
        }

        /// <summary>
        /// Both IsInitialized and the field's IsDataValid flag must hold; otherwise 0 is returned,
        /// which ProductVariant then treats as an unrecognised major revision.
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
        /// Maps the hardware revision onto a variant by range. Each comparison re-reads
        /// HardwareMinor, so each one runs the guarded conversion again.
        /// </summary>
        public ProductVariant ProductVariant
        {
            get
            {
                // Any major other than 0x37, including the 0 returned before initialization, falls
                // through to Unknown.
                if (HardwareMajor == 0x37)
                {
                    // Example: a minor of 0x45 lies in 0x40–0x4F and gives LECMMainEidAux. A minor
                    // of 0x12 or 0x13 lies between 0x11 and 0x14, matches none of the ranges, and
                    // gives Unknown.
                    if (((0x0A <= HardwareMinor) && (HardwareMinor <= 0x11)) ||
                        ((0x40 <= HardwareMinor) && (HardwareMinor <= 0x4F)) ||
                        ((0xA0 <= HardwareMinor) && (HardwareMinor <= 0xAF)) ||
                        ((0xC0 <= HardwareMinor) && (HardwareMinor <= 0xCF)))
                    {
                        return ProductVariant.LECMMainEidAux;
                    }
                    else if (((0x14 <= HardwareMinor) && (HardwareMinor <= 0x1B)) ||
                             ((0x50 <= HardwareMinor) && (HardwareMinor <= 0x5F)) ||
                             ((0xB0 <= HardwareMinor) && (HardwareMinor <= 0xBF)) ||
                             ((0xD0 <= HardwareMinor) && (HardwareMinor <= 0xDF)))
                    {
                        return ProductVariant.LECMAux;
                    }
                    else if ((0x60 <= HardwareMinor) && (HardwareMinor <= 0x6F))
                    {
                        return ProductVariant.LECMMainAux;
                    }
                }

                return ProductVariant.Unknown;
            }
        }

        /// <summary>
        /// Each string getter applies the same two checks as the byte getters and falls back to the
        /// literal "Unknown". A view therefore cannot tell a missing value from a device string
        /// that reads "Unknown".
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

        public LECMAuxOSDataInterfaceViewModel(LECMAuxOSDataInterfaceModel model) : base(model)
        {
            Model = model;
            // Subscribing here ties the refresh of the derived properties to the base class's
            // status event rather than to the setters of the individual fields.
            DataInterfaceStatusChanged += OnDataInterfaceStatusChanged;
        }

        private void OnDataInterfaceStatusChanged(object sender, EventArgs e)
        {
            // ProductVariant has no setter, so it raises no notification of its own; it is
            // announced here together with the hardware bytes it is computed from.
            UpdateProperty("HardwareMajor");
            UpdateProperty("HardwareMinor");
            UpdateProperty("ModulePartNumber");
            UpdateProperty("ModuleSerialNumber");
            UpdateProperty("ProductPartNumber");
            UpdateProperty("ProductSerialNumber");
            UpdateProperty("ProductDescription");
            UpdateProperty("ProductVariant");
        }
    }
}
