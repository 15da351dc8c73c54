using System;
using System.Text;
using Obtanix.Settings;

namespace Obtanix.Automation
{
    /// <summary>
    /// Structure for thread-safe access to a lookup table
    /// </summary>
    public class LookupTableValue : IValue
    {
        private readonly DateTime _timeStamp;
        private readonly string _errorMessage;
        private readonly IConvertible[][] _indexArray;
        private readonly IConvertible[] _outputArray;

        /// <summary>
        /// The arrays are kept as given and are not copied.
        /// </summary>
        public LookupTableValue(DateTime timeStamp, string errorMessage,
            IConvertible[][] indexArray, IConvertible[] outputArray)
        {
            _timeStamp = timeStamp;
            _errorMessage = errorMessage;
            _indexArray = indexArray;
            _outputArray = outputArray;
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        public IConvertible[][] IndexArray
        {
            get { return _indexArray; }
        }

        public IConvertible[] OutputArray
        {
            get { return _outputArray; }
        }

        /// <summary>
        /// Creates comma- and space-seperated, 2-dimensional, row-major list of input indicies, followed by
        /// the values of the parameters (which match a flattened list of output tables).
        /// This method will break if there are more than 2 input dimensions because the internal representation
        /// of the lookuptable will be changed to support N-dimensional tables (not just N-1 dimensions *plus* outputs tables which
        /// would be the case in N-dimensions, i.e. an IndexArrayArray of size 3x6x2, 6x8x2, etc would then be valid).
        /// </summary>
        public override string ToString()
        {
            // A null index array gives an empty string, so the trimming below never runs on an
            // empty builder.
            if (_indexArray == null)
            {
                return String.Empty;
            }

            StringBuilder sb = new StringBuilder();

            foreach (IConvertible[] row in _indexArray)
            {
                // A null row adds one empty slot so later positions stay aligned.
                if (row == null)
                {
                    sb.Append(", ");
                    continue;
                }

                foreach (IConvertible data in row)
                {
                    // A null entry appends ", " here and again below, so it produces two
                    // separators.
                    if (data == null)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(data + ", ");
                }

            }

            // Throws if the index array is set but the output array is null.
            foreach (IConvertible data in _outputArray)
            {
                if (data == null)
                {
                    sb.Append(", ");
                }

                sb.Append(data + ", ");
    
            }

            // pop off the final comma space
            return sb.ToString(0, sb.Length - 2);
        }
    }
}
