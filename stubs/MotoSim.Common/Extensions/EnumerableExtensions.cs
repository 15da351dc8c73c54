// Stand-in for MotoSim.Common.Extensions (MotoSim library): the element-wise conversions of
// sequences that 007 calls (Convert in its three forms, ForceValuesLessThanTo).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MotoSim.Common.Extensions
{
    public static class EnumerableExtensions
    {
        #region Convert

        /// <summary>
        /// Converts every element to TOut, e.g. floats.Convert&lt;double, float&gt;().
        /// </summary>
        public static IEnumerable<TOut> Convert<TOut, TIn>(this IEnumerable<TIn> source)
        {
            return source.Select(x => (TOut)System.Convert.ChangeType(x, typeof(TOut), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Converts every element of a sequence of any element type to TOut.
        /// </summary>
        public static IEnumerable<TOut> Convert<TOut>(this IEnumerable source)
        {
            return source.Cast<object>().Select(x => (TOut)System.Convert.ChangeType(x, typeof(TOut), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Widens every float to double.
        /// </summary>
        public static IEnumerable<double> Convert(this IEnumerable<float> source)
        {
            return source.Select(x => (double)x);
        }

        #endregion

        /// <summary>
        /// Every value below threshold becomes replacement; the others pass unchanged.
        /// </summary>
        public static IEnumerable<double> ForceValuesLessThanTo(this IEnumerable<double> values, double threshold, double replacement)
        {
            return values.Select(x => (x < threshold) ? replacement : x);
        }
    }
}
