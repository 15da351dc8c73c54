// Stand-in for MotoSim.Common.IO (MotoSim library): the common base of the MAT-file arrays
// (MatDoubleMatrix, MatCharMatrix, MatStruct) that MatFileWriter writes and MatLazyLoadedArray loads.
namespace MotoSim.Common.IO
{
    public abstract class MatArray
    {
        protected MatArray(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The MAT-file array class written in the array flags.
        /// </summary>
        internal abstract MatFileArrayClasses Class { get; }
    }
}
