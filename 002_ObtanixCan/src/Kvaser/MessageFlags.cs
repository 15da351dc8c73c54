/*
 * Keeps the flag word Canlib reports with a received frame and tells, by masking single bits,
 * whether it marks an error frame or an extended identifier.
 */
using System;
using canlibCLSNET;

namespace Obtanix.Can.Kvaser
{
    /// <summary>
    /// The flags Canlib reports with a received frame.
    /// </summary>
    internal class MessageFlags
    {
        /// <summary>
        /// Stored as given; each property tests only its own bit, so other set flags do not change
        /// the answer.
        /// </summary>
        private readonly Int32 _flags;

        public MessageFlags(Int32 flags)
        {
            _flags = flags;
        }

        public Boolean HasErrors
        {
            get { return (_flags & Canlib.canMSG_ERROR_FRAME) != 0; }
        }

        public Boolean IsExtendedFormat
        {
            get { return (_flags & Canlib.canMSG_EXT) != 0; }
        }
    }
}
