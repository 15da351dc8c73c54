/*
 * Supplies one HasFlag extension for each of the command layer's flag types, each testing whether
 * every bit set in the query is also set in the item. The overloads share no state and do not call
 * one another. Each repeats the same mask-and-compare expression typed for its own flag type, so a
 * new flag type needs its own copy of this pattern to get the check.
 */
namespace Obtanix.Xcp.Command
{
    /// <summary>
    /// The class holds no fields, so its methods need no setup and can be called in any order.
    /// </summary>
    public static class BitMaskParametersHelper
    {
        /// <summary>
        /// Determines whether the flag to check exists in the calling flags. The primary use 
        /// is to reduce the amount of code that masks out an del (&amp;) and comparison code. 
        /// Insted, simply call this extension.
        /// </summary>
        /// <param name="item">Flag in which to look for the flag in question</param>
        /// <param name="query">Flag who's value is in question</param>
        /// <returns>true if the query value exists in the item; otherwise, false.</returns>
        public static bool HasFlag(this Resource item, Resource query)
        {
            // ANDing keeps only those bits of query that are also present in item, and the
            // equality then requires all of them. For example, item 0101 with query 0100 gives
            // 0100, which is true; query 0110 gives 0100, which is false. A zero query always
            // yields true, whatever item holds.
            return (item & query) == query;
        }

        public static bool HasFlag(this CommModeBasic item, CommModeBasic query)
        {
            // This is the same all-bits test, so a query that combines several flags is true only
            // when the item has each one of them, not just any one.
            return (item & query) == query;
        }

        public static bool HasFlag(this CommModeOptional item, CommModeOptional query)
        {
            return (item & query) == query;
        }   
        
        public static bool HasFlag(this CommModePgm item, CommModePgm query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this CurrentResourceProtection item, CurrentResourceProtection query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this SetRequestMode item, SetRequestMode query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this CurrentSessionStatus item, CurrentSessionStatus query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this DaqKeyByte item, DaqKeyByte query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this DaqProperties item, DaqProperties query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this SetDaqListModeMode item, SetDaqListModeMode query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this GetDaqListCurrentMode item, GetDaqListCurrentMode query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this DaqListProperties item, DaqListProperties query)
        {
            return (item & query) == query;
        }
        
        public static bool HasFlag(this DaqEventProperties item, DaqEventProperties query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this TimestampMode item, TimestampMode query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this PagProperties item, PagProperties query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this SetSegmentModeMode item, SetSegmentModeMode query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this GetSegmentCurrentMode item, GetSegmentCurrentMode query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this PageProperties item, PageProperties query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this SetCalPageMode item, SetCalPageMode query)
        {
            return (item & query) == query;
        }

        public static bool HasFlag(this PgmProperties item, PgmProperties query)
        {
            // As with every overload here, an item of zero matches only a zero query.
            return (item & query) == query;
        }
    }
}
