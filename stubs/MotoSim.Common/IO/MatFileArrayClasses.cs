// Stand-in for MotoSim.Common.IO.MatFileArrayClasses (MotoSim library): the array classes of the
// MAT-file (Level 5) format that this stand-in reads and writes, with their format values.
namespace MotoSim.Common.IO
{
    public enum MatFileArrayClasses
    {
        MAT_CLASS_STRUCT = 2,
        MAT_CLASS_CHAR = 4,
        MAT_CLASS_DOUBLE = 6,
    }
}
