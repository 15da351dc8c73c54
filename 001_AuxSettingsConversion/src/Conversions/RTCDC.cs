/*
 * Upgrades a settings file from either of two older RTCDC revisions to the newer revision named by
 * Specification. The caller asks CanConvertFrom whether a source specification string is one of
 * the two old ones, then calls Convert, which rebuilds those same strings to pick a branch. The
 * oldest revision gets two settings copied under new names, one flag forced off and its encoder
 * pattern key rewritten. The middle revision gets eight ten-element arrays grown to twelve. Every
 * step reads source settings and writes target settings through settingsAccess, and reports
 * progress, skips and failures through userMessages. Convert catches any exception and turns it
 * into an error message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Obtanix.SettingsConversion;
using AuxSettingsConversion.Enums;
using AuxSettingsConversion.Extensions;

namespace AuxSettingsConversion.Conversions
{
    public class RTCDC : ISettingsConversionLibrary2
    {
        /// <summary>
        /// The three version pairs fill slots 3 and 4 of the shared format string, and D3 pads the
        /// major number to three digits, so 3 and 244 give ..._003_244 while 7 and 280 give
        /// ..._007_280.
        /// </summary>
        private const int REVDASH_MAJOR_VERSION = 3;
        private const int REVDASH_BUILD_NUMBER = 244;

        private const int REVA_MAJOR_VERSION = 6;
        private const int REVA_BUILD_NUMBER = 265;

        private const int NEXT_REV_MAJOR_VERSION = 7;
        private const int NEXT_REV_BUILD_NUMBER = 280;

        /// <summary>
        /// Variant, hardware and stroke parts are the same for all three revisions, so only the
        /// version numbers tell the old and new specifications apart.
        /// </summary>
        private const string HW_CONFIG = "3ST";
        private const int STROKE = 4;
        private const string VARIANT = "8P_8T";

        public virtual string Specification
        {
            get
            {
                // With the constants above this yields AuxRTCDC_8P_8T_3ST_4S_007_280.
                return string.Format("AuxRTCDC_{0}_{1}_{2}S_{3:D3}_{4}", VARIANT, HW_CONFIG, STROKE, NEXT_REV_MAJOR_VERSION, NEXT_REV_BUILD_NUMBER);
            }
        }

        public virtual bool CanConvertFrom(string sidSpecification)
        {
            // Accepts exactly the rev-dash (..._003_244) and Rev A (..._006_265) strings, compared
            // ordinally and case-sensitively; null or empty returns false before any format string
            // is built.
            return (!string.IsNullOrEmpty(sidSpecification) && (
                (sidSpecification == string.Format("AuxRTCDC_{0}_{1}_{2}S_{3:D3}_{4}", VARIANT, HW_CONFIG, STROKE, REVDASH_MAJOR_VERSION, REVDASH_BUILD_NUMBER)) ||
                (sidSpecification == string.Format("AuxRTCDC_{0}_{1}_{2}S_{3:D3}_{4}", VARIANT, HW_CONFIG, STROKE, REVA_MAJOR_VERSION, REVA_BUILD_NUMBER))
                ));
        }

        public virtual void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            try
            {
                // Both flags are rebuilt here rather than relying on CanConvertFrom having been
                // called first, so a specification matching neither, including null, reaches the
                // error branch.
                bool revDash = sidSpecification == string.Format("AuxRTCDC_{0}_{1}_{2}S_{3:D3}_{4}", VARIANT, HW_CONFIG, STROKE, REVDASH_MAJOR_VERSION, REVDASH_BUILD_NUMBER);
                bool rev_A = sidSpecification == string.Format("AuxRTCDC_{0}_{1}_{2}S_{3:D3}_{4}", VARIANT, HW_CONFIG, STROKE, REVA_MAJOR_VERSION, REVA_BUILD_NUMBER);

                if (revDash)
                {
                    // Rev-dash steps run in this order and each writes different target settings;
                    // a throw in one skips the steps after it and lands in the catch below.
                    GeneralSettingRemappingRevDash(settingsAccess, userMessages);
                    ForceSettingsRevDash(settingsAccess, userMessages);
                    RemapCAT7E5324TREncoderWheelKey(settingsAccess, userMessages);
                }
                else if (rev_A)
                {
                    GeneralSettingRemappingRevA(settingsAccess, userMessages);
                    ExpandArraysFrom10To12RevA(settingsAccess, userMessages);
                }
                else
                {
                    // Nothing is written to the target when the specification is not recognised.
                    userMessages.AddError("FATAL ERROR: Invalid sid specification " + sidSpecification + ".");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, such as a failed lookup or a bad name
                // length, becomes one error message; target settings already written by earlier
                // steps are not undone here.
                userMessages.AddError("FATAL ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies each source setting in the table to a new target name, choosing how to copy by
        /// its ParameterTypeEnum; a missing source name gives a warning and is skipped, and each
        /// successful copy logs one information message.
        /// </summary>
        private void GeneralSettingRemappingRevDash(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            IArraySetting1 arraySetting;
            ILookupTableSetting1 lutSetting;

            // values, indexValues and indexArrays are shared by all entries and cleared before
            // each use, so an entry never carries elements over from the previous one.
            List<IConvertible> values = new List<IConvertible>();
            List<IConvertible> indexValues = new List<IConvertible>();
            String tmpString;
            Dictionary<string, IEnumerable<IConvertible>> indexArrays = new Dictionary<string, IEnumerable<IConvertible>>();

            // Each tuple is (source name, target name, kind): the volume array moves to VolumeA,
            // and the zero-speed flag moves from the Datalink branch into the RTCDC branch.
            Tuple<string, string, ParameterTypeEnum>[] tuples = new Tuple<string, string, ParameterTypeEnum>[] {
                new Tuple<string,string,ParameterTypeEnum>(
                  "Configuration.RTCDC.Volume",
                  "Configuration.RTCDC.VolumeA",
                  ParameterTypeEnum.Array),
                new Tuple<string,string,ParameterTypeEnum>(
                  "Configuration.Datalink.RTCDC Cycle.ZeroSpeed Updates.RTCDCCylinderCycleDataInterfacesEnableUpdatesAtZeroSpeed",
                  "Configuration.RTCDC.RTCDCCylinderCycleDataInterfacesEnableUpdatesAtZeroSpeed",
                  ParameterTypeEnum.Basic)
            };
            
            foreach (Tuple<string, string, ParameterTypeEnum> tuple in tuples)
            {
                if (!settingsAccess.SourceSettingNames.Contains(tuple.Item1))
                {
                    userMessages.AddWarning("Cannot remap '" + tuple.Item1 + "' to '" + tuple.Item2 + "' because '" + tuple.Item1 + "' was not found in the source settings file.");
                }
                else
                {
                    switch (tuple.Item3)
                    {
                        case ParameterTypeEnum.Array:
                            arraySetting = settingsAccess.SourceArraySetting(tuple.Item1);
                            values.Clear();
                            // Elements are copied in enumeration order, each keeping its
                            // IConvertible value.
                            foreach (IBasicSetting1 item in arraySetting)
                            {
                                values.Add(item.Value);
                            }
                            settingsAccess.AddTargetArraySetting(tuple.Item2, values);
                            break;
                        case ParameterTypeEnum.LookupTable:
                            lutSetting = settingsAccess.SourceLookupTableSetting(tuple.Item1);
                            // The source index array name drops the last three characters of the
                            // table name and appends IdxArr, so a source named XTbl reads XIdxArr;
                            // a name shorter than three characters makes Remove throw, which
                            // Convert reports.
                            tmpString = tuple.Item1.Remove(tuple.Item1.Length - 3, 3) + "IdxArr";
                            values.Clear();
                            indexValues.Clear();
                            indexArrays.Clear();
                            foreach (IBasicSetting1 indexValue in lutSetting.IndexArray(tmpString))
                            {
                                indexValues.Add(indexValue.Value);
                            }
                            // Construct the index array names - trim off 'Tbl' and add 'IdxArr'
                            tmpString = tuple.Item2.Remove(tuple.Item2.Length - 3, 3) + "IdxArr";
                            // The index values are keyed under the target-side name, so a target
                            // table YTbl is written with an index array named YIdxArr.
                            indexArrays.Add(tmpString, indexValues);

                            foreach (IBasicSetting1 value in lutSetting.OutputArray())
                            {
                                values.Add(value.Value);
                            }

                            settingsAccess.AddTargetLookupTableSetting(tuple.Item2, values, indexArrays);
                            break;
                        // Any other kind falls through to Basic and is copied as a single value.
                        default:
                        case ParameterTypeEnum.Basic:
                            settingsAccess.AddTargetBasicSetting(tuple.Item2, settingsAccess.SourceBasicSetting(tuple.Item1).Value);
                            break;
                    }
                    userMessages.AddInformation("Remapped " + tuple.Item1 + " to " + tuple.Item2 + ".");
                }
            }
        }

        private void ForceSettingsRevDash(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // Written with no check of the source, so after a rev-dash conversion the target
            // always has this flag set to false.
            String p = "Configuration.RTCDC.EnablePeakPressureReportingWhileEngineIsStalled";
            settingsAccess.AddTargetBasicSetting(p, false);
            userMessages.AddInformation("Forced " + p + " to 'false'");
        }

        // This assumes that a CAT7E5324TR is defined under the Encoder and EID and forces their
        // pattern keys to maintain the configured modes.
        private void RemapCAT7E5324TREncoderWheelKey(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // The key is rewritten only when the source holds exactly one of two known five-value
            // patterns; otherwise nothing is written, and a warning appears only when the key is
            // unrecognised and some pattern selector names CAT7E5324TR.
            IBasicSetting1 basicSetting;
            double[] patternKeyValues;
            bool isCWAndRisingProfileSync;
            String patternToRemap = "Configuration.Encoder.Patterns.CAT7E5324TR.CAT7E5324TR_Key_1_Values";
            // Each pattern group
            String[] settingsToUpdate = {"Configuration.Encoder.MainGroup.Crank.MainCrank_PatternSelector",
                                         "Configuration.Encoder.MainGroup.Cam.MainCam_PatternSelector",
                                         "Configuration.Encoder.MainGroup.Sync.MainSync_PatternSelector",
                                         "Configuration.Encoder.EidGroup.Crank.EidCrank_PatternSelector",
                                         "Configuration.Encoder.EidGroup.Cam.EidCam_PatternSelector",
                                         "Configuration.Encoder.EidGroup.Sync.EidSync_PatternSelector",
                                         "Configuration.Encoder.AuxGroup.Crank.AuxCrank_PatternSelector",
                                         "Configuration.Encoder.AuxGroup.Cam.AuxCam_PatternSelector"};

            // A value that fails to parse as a double, or any other exception while reading the
            // array, makes the helper return false, and the remap is skipped without a message.
            if (!ToolKitHelpers.GetArraySettingAsDoubleArray(settingsAccess.SourceArraySetting(patternToRemap), out patternKeyValues))
            {
                return;
            }

            // A key of any length other than five is left alone without a message.
            if( patternKeyValues.Length == 5)
            {
                // configured for CW, rising edge sync profile
                if( patternKeyValues[0] == 1.0 &&
                    patternKeyValues[1] == 1.3125 &&
                    patternKeyValues[2] == 0.5625 &&
                    patternKeyValues[3] == 1.4375 &&
                    patternKeyValues[4] == 1.0)
                {
                    isCWAndRisingProfileSync = true;
                }
                // configured for CCW, falling edge sync profile
                else if( patternKeyValues[0] == 1.0 &&
                    patternKeyValues[1] == 0.6875 &&
                    patternKeyValues[2] == 1.8125 &&
                    patternKeyValues[3] == 0.75 &&
                    patternKeyValues[4] == 1.0)
                {
                    isCWAndRisingProfileSync = false;
                }
                else
                {
                    // Scans the eight selectors in order and stops at the first whose source value
                    // reads CAT7E5324TR, so the warning appears at most once; a null setting or
                    // null value is passed over.
                    foreach (String item in settingsToUpdate)
                    {
                        basicSetting = settingsAccess.SourceBasicSetting(item);
                        if (basicSetting != null)
                        {
                            if (basicSetting.Value?.ToString() == "CAT7E5324TR")
                            {
                                userMessages.AddWarning("WARNING.  Failed to remap CAT7E5324TR pattern key.  Manual re-configuration is required.");
                                break;
                            }
                        }
                    }
                    return;
                }

                // The replacement key has six values instead of five and is written under the same
                // setting name as the source key.
                List<IConvertible> keyValues = new List<IConvertible>();
                string conversionString = "";
                // For example, a source key 1.0, 1.3125, 0.5625, 1.4375, 1.0 becomes 0.5, 0.5,
                // 0.8125, 0.8125, 0.8125, 0.5.
                if( isCWAndRisingProfileSync)
                {
                    keyValues.Add(0.5);
                    keyValues.Add(0.5);
                    keyValues.Add(0.8125);
                    keyValues.Add(0.8125);
                    keyValues.Add(0.8125);
                    keyValues.Add(0.5);
                    conversionString = "Remapped CAT7E5324TR pattern for CW Rotation, Rising Edge Sync.";
                }
                else
                {
                    keyValues.Add(0.5);
                    keyValues.Add(0.1875);
                    keyValues.Add(0.1875);
                    keyValues.Add(0.1875);
                    keyValues.Add(0.5);
                    keyValues.Add(0.5);
                    conversionString = "Remapped CAT7E5324TR pattern for CCW Rotation, Falling Edge Sync.";
                }
                settingsAccess.AddTargetArraySetting(patternToRemap, keyValues);
                userMessages.AddInformation(conversionString);
            }

        }

        // any apply to RevA and beyond
        private void GeneralSettingRemappingRevA(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {

        }

        /// <summary>
        /// Grows eight array settings from ten to twelve elements: the first four get two zero
        /// elements appended, and the last four repeat their final element twice. A name missing
        /// from the source, or an array whose length is not exactly ten, gets a warning and is not
        /// written to the target.
        /// </summary>
        private void ExpandArraysFrom10To12RevA(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // sb collects the original values as space-separated text, ending with a trailing
            // space, only for the information message; it is cleared at the start of each name.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            List<IConvertible> values = new List<IConvertible>();

            // Rev A 10 element arrays to be expanded to 12 elements 
            String[] tmpStringArr = {"Configuration.Pressure Mapping.PressureMappingAux01CylinderMap",
                                     "Configuration.Pressure Mapping.PressureMappingAux02CylinderMap",
                                     "Configuration.Pressure Mapping.PressureMappingAux01VolumeMap",
                                     "Configuration.Pressure Mapping.PressureMappingAux02VolumeMap"};

            String[] tmpStringArr2 = {"Configuration.RTCDC.Cylinder Pressure.CylinderPressureGain",
                                      "Configuration.RTCDC.Cylinder Pressure.CylinderPressureOffset",
                                      "Configuration.RTCDC.Compression_Gamma_Const",
                                      "Configuration.RTCDC.Combustion_Gamma_Const"};

            foreach (string name in tmpStringArr)
            {
                sb.Clear();
                if (!settingsAccess.SourceSettingNames.Contains(name))
                {
                    userMessages.AddWarning("Failed to expand '" + name + "' because it was not found in the source settings file.");
                    continue;
                }

                IArraySetting1 setting = settingsAccess.SourceArraySetting(name);
                values.Clear();

                foreach (IBasicSetting1 value in setting)
                {
                    values.Add(value.Value);
                    sb.Append(value.Value);
                    sb.Append(' ');
                }

                if (values.Count != 10)
                {
                    userMessages.AddWarning(String.Format("Failed to expand '{0}' because it's length was {1} instead of 10.", name, values.Count));
                    continue;
                }

                // Volume Map needs 12 elements and can have zeros
                values.Add((Byte)0);
                values.Add((Byte)0);
                settingsAccess.AddTargetArraySetting(name, values);
                userMessages.AddInformation("Expanded '" + name + "' from [" + sb.ToString().TrimEnd() + "] to [" + sb.ToString() + "0 0].");
            }

            // These need to be 12 element arrays and they can't contain zeros
            foreach (string name in tmpStringArr2)
            {
                sb.Clear();
                if (!settingsAccess.SourceSettingNames.Contains(name))
                {
                    userMessages.AddWarning("Failed to expand '" + name + "' because it was not found in the source settings file.");
                    continue;
                }

                IArraySetting1 setting = settingsAccess.SourceArraySetting(name);
                values.Clear();

                foreach (IBasicSetting1 value in setting)
                {
                    values.Add(value.Value);
                    sb.Append(value.Value);
                    sb.Append(' ');
                }

                if (values.Count != 10)
                {
                    userMessages.AddWarning(String.Format("Failed to expand '{0}' because it's length was {1} instead of 10.", name, values.Count));
                    continue;
                }
                // The second Last() still returns the original tenth value because the first Add
                // appended that same value, so a gain array ending in 1.5 ends in 1.5, 1.5, 1.5.
                values.Add(values.Last());
                values.Add(values.Last());
                settingsAccess.AddTargetArraySetting(name, values);
                // sb still ends with a space, so {2}{3} {4} renders as the ten values followed by
                // the repeated value twice.
                userMessages.AddInformation(String.Format("Expanded '{0}' from [{1}] to [{2}{3} {4}].", name, sb.ToString().TrimEnd(), sb.ToString(), values.Last(), values.Last()));
            }
        }

    }
}
