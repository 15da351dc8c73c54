// Stand-in for MotoSim.Common.IO.MatStruct and MatStructField (MotoSim library): a 1 x 1 MATLAB
// struct whose named fields hold arrays.
using System.Collections.Generic;
using System.Linq;

namespace MotoSim.Common.IO
{
    public class MatStruct : MatArray
    {
        /// <summary>
        /// The fields are copied, so the caller may reuse its list.
        /// </summary>
        public MatStruct(string name, IEnumerable<MatStructField> fields) : base(name)
        {
            Fields = fields.ToList();
        }

        public MatStruct(string name, params MatStructField[] fields) : this(name, (IEnumerable<MatStructField>)fields) { }

        internal IList<MatStructField> Fields { get; }

        internal override MatFileArrayClasses Class
        {
            get { return MatFileArrayClasses.MAT_CLASS_STRUCT; }
        }
    }

    public class MatStructField
    {
        public MatStructField(string name, MatArray value)
        {
            Name = name;
            Value = value;
        }

        internal string Name { get; }

        internal MatArray Value { get; }
    }
}
