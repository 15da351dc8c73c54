// Stand-in for MotoSim.Core.XCP.MasterController.XCPUploadResult (one variable read by MotoSim's XCP master).
using System;

namespace MotoSim.Core.XCP.MasterController
{
    public sealed class XCPUploadResult
    {
        /// <summary>
        /// The value read: a primitive of the variable's data type for a scalar, an XCPNumericVectorValue otherwise.
        /// </summary>
        public IConvertible Value { get; }

        /// <summary>
        /// Why the read failed, or null.
        /// </summary>
        public string Error { get; }

        public bool HasError => Error != null;

        public XCPUploadResult(IConvertible value, string error)
        {
            Value = value;
            Error = error;
        }
    }
}
