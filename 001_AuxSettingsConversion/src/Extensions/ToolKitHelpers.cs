/*
 * Small helpers for settings: take the last dot-separated part of a name, count array elements by
 * enumerating them, and read an array as doubles.
 */
using Obtanix.SettingsConversion;

namespace AuxSettingsConversion.Extensions
{
    public static class ToolKitHelpers
    {
        /// <summary>
        /// For a.b.c this gives c; a name with no dot comes back whole, a trailing dot gives empty,
        /// and null or empty gives empty.
        /// </summary>
        public static void GetSettingNameWithoutPath(string fullpath, out string name)
        {
            if (!string.IsNullOrEmpty(fullpath))
            {
                int num = fullpath.LastIndexOf('.');
                if (num >= 0)
                {
                    name = fullpath.Substring(num + 1);
                }
                else
                {
                    name = fullpath;
                }
            }
            else
            {
                name = string.Empty;
            }
        }

        public static int GetArraySettingLength(IArraySetting1 setting)
        {
            int cnt = 0;

            foreach (IBasicSetting1 item in setting)
            {
                ++cnt;
            }

            return cnt;
        }

        /// <summary>
        /// Parses each value's text with double.Parse under the current culture; any exception,
        /// including one from a null setting, yields false and a null array.
        /// </summary>
        public static bool GetArraySettingAsDoubleArray(IArraySetting1 setting, out double[] values)
        {
            bool success = true;

            try
            {
                System.Collections.Generic.List<double> tmpValues = new System.Collections.Generic.List<double>();
                foreach (IBasicSetting1 item in setting)
                {
                    tmpValues.Add(double.Parse(item.Value.ToString()));
                }
                values = tmpValues.ToArray();
            }
            catch
            {
                values = null;
                success = false;
            }

            return success;
        }
    } //class ToolKitHelpers
} //namespace AuxSettingsConversion.Extensions
