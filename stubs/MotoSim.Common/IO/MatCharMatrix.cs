// Stand-in for MotoSim.Common.IO.MatCharMatrix (MotoSim library): a text (MATLAB char row vector).
namespace MotoSim.Common.IO
{
    public class MatCharMatrix : MatArray
    {
        public MatCharMatrix(string name, string value) : base(name)
        {
            Value = value ?? string.Empty;
        }

        internal string Value { get; }

        internal override MatFileArrayClasses Class
        {
            get { return MatFileArrayClasses.MAT_CLASS_CHAR; }
        }
    }
}
