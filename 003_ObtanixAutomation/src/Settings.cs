using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obtanix.DataAccess;
using Obtanix.DataAccess.Security.Interface;
using Obtanix.Localize;
using Obtanix.LowLevel.Settings;
using Obtanix.Settings;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.SidBuilder;
using Obtanix.SettingsConversion;
using Obtanix.Utility;
using Obtanix.Sid.SettingsConversion;
using Obtanix.Servlink.Formats;
using Obtanix.Automation.Properties;
using Obtanix.DataAccess.Security;

namespace Obtanix.Automation
{
    /// <summary>
    /// Wraps one settings file bound to a SID document. Every write is looked up by name in the SID
    /// and checked before it is stored. Dispose releases the file and the tray icon.
    /// </summary>
    public class Settings: IDisposable, ISettingsWrite1
    {
        #region Private fields
        /// <summary>
        /// Round-trip format keeps every significant digit of a float, so reading the text back
        /// gives the same float value.
        /// </summary>
        private const string RoundTripFormat = "r";
        private SettingsFile _settingsFile;
        private ISidDocument _sidDocument;
        private NotifyIcon _notifyIcon;
        #endregion

        #region Public structs
        #region AddressValuePair struct
        public struct AddressValuePair
        {
            public uint Address;
            public byte[] Value;

            public AddressValuePair(uint address, byte[] value)
            {
                this.Address = address;
                this.Value = value;
            }
        }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Builds a new, empty settings file from the SID document for the given groups.
        /// </summary>
        internal Settings(ISidDocument sidDocument, ICollection<GroupDescriptor> groups)
        {
            SetupNotifyIcon();
            _sidDocument = sidDocument;
            _settingsFile = new SettingsFile(_sidDocument, groups);
        }

        internal Settings(string filePath, ISidDocument sidDocument)
        {
            SetupNotifyIcon();
            _settingsFile = new SettingsFile(filePath);
            // The file must be read before its version and SID compatibility can be checked;
            // either failure throws and the instance is not usable.
            _settingsFile.Read();
            if (!SettingsFile.IsSupportedVersion(_settingsFile.Version))
            {
                Trace.WriteLine("Settings file version is not supported in " + filePath, nameof(Settings));
                throw new InvalidOperationException("Settings file version is not supported");
            }

            _sidDocument = sidDocument;
            if (!_settingsFile.IsCompatibleWith(_sidDocument))
            {
                Trace.WriteLine($"Settings file {filePath} and SID document are not compatible", nameof(Settings));
                throw new InvalidOperationException("The settings file and SID document are not compatible");
            }
        }
        #endregion

        #region Internal constants
        internal const string Text = "ToolKit Automation - Creating Settings File";
        #endregion

        #region Private functions
        #region GetDescriptor Function
        /// <summary>
        /// Only plain parameter descriptors are searched here; arrays, tables and logic managers
        /// each have their own lookup.
        /// </summary>
        private IParameterDescriptor GetDescriptor(string settingName)
        {
            var paramName = new ParameterName(settingName);
            var descriptor = _sidDocument.ParameterDescriptors[paramName] as IParameterDescriptor;
            if (descriptor == null)
            {
                throw new Exception("Setting descriptor not found: " + settingName);
            }

            return descriptor;
        }
        #endregion

        #region GetArrayDescriptor Function
        private IParameterDescriptor GetArrayDescriptor(string settingName)
        {
            var paramName = new ParameterName(settingName);
            var descriptor = _sidDocument.ArrayDescriptors[paramName] as IParameterDescriptor;
            if (descriptor == null)
            {
                throw new Exception("Array descriptor not found: " + settingName);
            }

            return descriptor;
        }
        #endregion

        #region GetLookupTableDescriptor Function
        private IParameterDescriptor GetLookupTableDescriptor(string settingName)
        {
            var paramName = new ParameterName(settingName);
            var descriptor = _sidDocument.LookupTableDescriptors[paramName] as IParameterDescriptor;
            if (descriptor == null)
            {
                throw new Exception("LookupTable descriptor not found: " + settingName);
            }

            return descriptor;
        }
        #endregion

        #region GetSetting Function
        private IParameter GetSetting(IParameterDescriptor descriptor)
        {
            var setting = _settingsFile.GetIParameter(descriptor.Name);
            if (setting == null)
            {
                throw new Exception("Setting not found: " + descriptor.Name.DisplayName);
            }

            return setting;
        }
        #endregion

        #region ValidateAndSetValue Function
        /// <summary>
        /// Only basic parameters accept a single text value. An out-of-range or badly formed value
        /// throws, and nothing is written.
        /// </summary>
        private void ValidateAndSetValue(IParameter setting, TextValue value)
        {
            var basicParam = setting as IBasicParameter;
            if (basicParam == null)
            {
                throw new Exception("Setting is not a supported type: " + setting.Name.DisplayName);
            }

            if (!basicParam.IsValidValue(value))
            {
                throw new Exception(string.Format("Value {0} is not valid for setting {1}.", value, setting.Name.DisplayName));
            }

            basicParam.WriteValue(value);
        }
        #endregion

        #region Private queue functions
        #region AddSettings Function
        /// <summary>
        /// Adds the address/value pairs of all settings to the given list
        /// </summary>
        /// <param name="addressValuePairs">The list to add the settings to</param>
        /// <param name="isLittleEndian">True if device is little endian, false if MSB</param>
        private void AddSettings(ICollection<AddressValuePair> addressValuePairs, bool isLittleEndian)
        {
            // Parameters of any other kind, logic managers among them, are skipped and add no
            // pairs.
            foreach (IParameter param in _settingsFile)
            {
                if ((param is IBasicParameter))
                {
                    AddBasicParameter((IBasicParameter)param, addressValuePairs, isLittleEndian);
                }
                else if (param is IArrayParameter)
                {
                    AddArrayParameter((IArrayParameter)param, addressValuePairs, isLittleEndian);
                }
                else if (param is LookupTableParameter)
                {
                    AddLookupTableParameter((LookupTableParameter)param, addressValuePairs, isLittleEndian);
                }
            }
        }
        #endregion

        #region AddBasicParameter Function
        private void AddBasicParameter(IBasicParameter parameter, ICollection<AddressValuePair> addressValuePairs, bool isLittleEndian)
        {
            // Derived values have no storage of their own in the device and are never merged.
            if (parameter.Descriptor.IsDerived)
            {
                return;
            }

            // A missing address is traced and skipped, not thrown, so the rest of the merge still
            // goes ahead.
            if (!parameter.Descriptor.Address.HasValue)
            {
                Trace.WriteLine("No address for " + parameter.Name + " in SID.", "Settings.GetMergeEnumerator Error");
                return;   
            }

            // Byte order comes from the SID, so the same value can encode to different bytes on
            // different devices.
            var memoryDataStream = new MemoryDataStream(isLittleEndian, true);
            parameter.Descriptor.DataTypeDescriptor.WriteValueToStream(parameter.TextValue, memoryDataStream);

            addressValuePairs.Add(new AddressValuePair(parameter.Descriptor.Address.Value, memoryDataStream.EncodedData));
        }
        #endregion

        #region AddLookupTableParameter Function
        private void AddLookupTableParameter(LookupTableParameter lookupTableParam, ICollection<Settings.AddressValuePair> addressValuePairs, bool isLittleEndian)
        {
            foreach (IArrayParameter arrayParam in lookupTableParam.Value.Arrays)
            {
                // Only the table's arrays marked as settings are merged; the others are not
                // written.
                if (arrayParam.Descriptor.IsSetting)
                {
                    AddArrayParameter(arrayParam, addressValuePairs, isLittleEndian);
                }
            }
        }
        #endregion

        #region AddArrayParameter Function
        private void AddArrayParameter(IArrayParameter arrayParam, ICollection<Settings.AddressValuePair> addressValuePairs, bool isLittleEndian)
        {
            if (!arrayParam.Descriptor.Address.HasValue)
            {
                Trace.WriteLine("No address for " + arrayParam.Name + " in SID.", "Settings.GetMergeEnumerator Error");
                return;
            }

            MemoryDataStream dataStream = new MemoryDataStream(isLittleEndian, true);
            var arrayDescriptor = (arrayParam.Descriptor.DataTypeDescriptor as IArrayDescriptor);

            // Each element is converted from user units to device units before encoding, so
            // element order in the stream matches the array order at the array's start address.
            Array.ForEach(arrayParam.TextValue.Elements, value =>
            {
                arrayDescriptor.WriteValueToStream(arrayDescriptor.UserToDevice(value), dataStream);
            });

            addressValuePairs.Add(new AddressValuePair(arrayParam.Descriptor.Address.Value, dataStream.EncodedData));
        }
        #endregion
        #endregion

        #region ParseEnum function
        /// <summary>
        /// Parse an enum value from a string
        /// </summary>
        /// <typeparam name="T">Enum type to parse into</typeparam>
        /// <param name="value">Name of the enum value, case insensitive</param>
        /// <returns>The parsed enum value</returns>
        private static T ParseEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
        #endregion

        #region GetTextValue Function
        /// <summary>
        /// Numbers use the invariant culture so decimal separators do not change with the machine's
        /// locale. Floats use the round-trip format. Unlisted types fall back to their own
        /// ToString, and null throws.
        /// </summary>
        private TextValue GetTextValue(object value)
        {
            if (value is bool)
            {
                return new TextValue(((bool)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is short)
            {
                return new TextValue(((short)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is int)
            {
                return new TextValue(((int)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is byte)
            {
                return new TextValue(((byte)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is ushort)
            {
                return new TextValue(((ushort)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is uint)
            {
                return new TextValue(((uint)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is float)
            {
                return new TextValue(((float)value).ToString(RoundTripFormat, CultureInfo.InvariantCulture));
            }
            else if (value is decimal)
            {
                return new TextValue(((decimal)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is DateTime)
            {
                return new TextValue(((DateTime)value).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                return new TextValue(value.ToString());
            }
        }
        #endregion
        #endregion
        #region ISettingsWrite Functions
        #region SaveToFile Function
        /// <summary>Saves settings to the given file</summary>
        /// <param name="filePath">File where settings are going to be saved</param>
        public void SaveToFile (string filePath)
        {
            string saveFailure = null;
            _settingsFile.FilePath = filePath;
            // Save reports failure through a callback, not an exception; the message is captured
            // and rethrown after Save returns.
            _settingsFile.Save(
                () => { },
                failure => saveFailure = failure,
                null);
            if (saveFailure != null)
            {
                throw new ArgumentException("Save Failed: " + saveFailure);
            }
        }
        #endregion

        #region IsCompatibleProgrammingFile Function
        /// <summary>
        /// Determines if the programming file (trim/pid) is compatible with these ToolKit settings.
        /// </summary>
        /// <param name="getSidIdentifier">function to get the SidIdentifier from a given address</param>
        /// <returns>true when compatible</returns>
        public bool IsCompatibleProgrammingFile(Func<uint, string> getSidIdentifier)
        {
            string error;
            var result = IsCompatibleProgrammingFile(getSidIdentifier, out error);
            // The error is traced on success too, where it is null.
            Trace.WriteLine(error, "Settings.IsCompatibleWithProgramFile");
            return result;
        }
        #endregion

        #region GetMergeEnumerator Function
        /// <summary>
        /// Gets the merge enumerator
        /// </summary>
        /// <param name="getSidIdentifier">function to get the SidIdentifier from a given address</param>
        /// <returns>A merge-enumerator that the user must dispose when finished.</returns>
        public IEnumerator<AddressValuePair> GetMergeEnumerator(Func<uint, string> getSidIdentifier)
        {
            string error;
            // The device must carry the same SID identifier as this document before any
            // address/value pairs are produced.
            if (!IsCompatibleProgrammingFile(getSidIdentifier, out error))
            {
                throw new Exception(error);
            }
            List<AddressValuePair> addressValuePairs = new List<AddressValuePair>();
            // The stream takes a little-endian flag, so the SID's most-significant-byte-first flag
            // is inverted.
            AddSettings(addressValuePairs, !_sidDocument.IsMostSignificantByteFirst);
            return addressValuePairs.GetEnumerator();
        }
        #endregion

        #region IsCompatibleProgrammingFile Function
        /// <summary>
        /// Determines if the programming file (trim/pid) is compatible with these ToolKit settings.
        /// </summary>
        /// <param name="getSidIdentifier">function to get the SidIdentifier from a given address</param>
        /// <param name="error">A description of the error if not compatible</param>
        /// <returns>true when compatible</returns>
        private bool IsCompatibleProgrammingFile(Func<uint, string> getSidIdentifier, out string error)
        {
            // Without an identifier address in the SID the device cannot be queried, so the result
            // is always incompatible.
            if (_sidDocument.IdentifierAddress == null)
            {
                error = $"The SID does not have an address for the SID identifier";
                return false;
            }
            string sidIdentifier = getSidIdentifier(_sidDocument.IdentifierAddress.Value); // Get the SID Identifier from the loaded Device
            // A null identifier from the device never matches. A null SID identifier throws here
            // before the comparison.
            error = (_sidDocument.Identifier.ToString().Equals(sidIdentifier)) ? null : $"Programming file SID identifier ({sidIdentifier}) does not match SID ({_sidDocument.Identifier?.ToString()}).";
            return (error == null);
        }
        #endregion

        #region Set Functions
        #region SetValue Functions
        #region Bool SetValue
        /// <summary>
        /// Sets the value of a specific bool setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">Bool value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, bool value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(CultureInfo.InvariantCulture)));
        }
        #endregion

        #region Short SetValue
        /// <summary>
        /// Sets the value of a specific short setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">Short value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, Int16 value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(CultureInfo.InvariantCulture)));
        }
        #endregion

        #region Int SetValue
        /// <summary>
        /// Sets the value of a specific int setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">Int value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, Int32 value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(CultureInfo.InvariantCulture)));
        }
        #endregion

        #region Byte SetValue
        /// <summary>
        /// Sets the value of a specific byte setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">Byte value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, Byte value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(CultureInfo.InvariantCulture)));
        }
        #endregion

        #region UShort SetValue
        /// <summary>
        /// Sets the value of a specific unsigned short setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">UShort value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, UInt16 value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(CultureInfo.InvariantCulture)));
        }
        #endregion

        #region UInt SetValue
        /// <summary>
        /// Sets the value of a specific unsigned int setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">UInt value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, UInt32 value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(CultureInfo.InvariantCulture)));
        }
        #endregion

        #region Float SetValue
        /// <summary>
        /// Sets the value of a specific float setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">Float value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, float value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(RoundTripFormat, CultureInfo.InvariantCulture)));
        }
        #endregion

        #region Decimal SetValue
        /// <summary>
        /// Sets the value of a specific decimal setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">Decimal value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, Decimal value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(CultureInfo.InvariantCulture)));
        }
        #endregion

        #region DateTime SetValue
        /// <summary>
        /// Sets the value of a specific DateTime setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">DateTime value for the settings file that has been retreived from SID</param>
        public void SetValue(string settingName, DateTime value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value.ToString(CultureInfo.InvariantCulture)));
        }
        #endregion

        #region String SetValue
        /// <summary>
        /// Sets the value of a specific string setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">String value for the settings file that has been retreived from SID</param>
        public void SetStringValue(string settingName, string value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value));
        }
        #endregion

        #region Enumerated SetValue
        /// <summary>
        /// Sets the value of a specific enumerated setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">Enumerated value for the settings file that has been retreived from SID</param>
        public void SetEnumeratedValue(string settingName, string value)
        {
            ValidateAndSetValue(GetSetting(GetDescriptor(settingName)), new TextValue(value));
        }
        #endregion
        #endregion

        #region Set1DArrayValues Function
        /// <summary>
        /// Sets the value of an array (1D) setting on the current ToolKit settings object.
        /// A value is expected for each element of the array
        /// ToolKit checks if the value is within range
        /// </summary>
        /// <typeparam name="T">Type of the array elements</typeparam>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="values">Array of values</param>
        /// <param name="index">Optional offset index</param>
        public void Set1DArrayValues<T>(string settingName, T[] values, uint index = 0)
        {
            IParameterDescriptor descriptor = GetArrayDescriptor(settingName);
            IArrayParameter arrayParameter = _settingsFile.GetArrayParameter(descriptor.Name);
            if (arrayParameter == null)
            {
                throw new Exception("Setting not found: " + descriptor.Name.DisplayName);
            }

            // The whole array is converted to text first, then written starting at index. For
            // example, three values with index 2 fill elements 2, 3 and 4.
            TextValue textValue = new TextValue(values.Select(arrayValue => GetTextValue(arrayValue)).ToArray());

            arrayParameter.WriteValues(index, textValue.Elements);
        }
        #endregion

        #region Set2DLookupTableValue Functions
        #region Set2DLookupTableValue
        /// <summary>
        /// Sets the value of an Lookup Table (2D) setting on the current ToolKit settings object.
        /// As each array is different in size the units, this overloaded function can take any valid number
        /// of arrays however the order of arrays submitted must be Breakpoint X-> Output R
        /// ToolKit checks if the value is within range
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="indexArrayValues">Array Values of the index array</param>
        /// <param name="indexArrayIndex">Indedx element of the index array to start at</param>
        /// <param name="outputArrayValues">Output arary values</param>
        /// <param name="outputArrayIndex">Indedx element of the output array to start at</param>
        public void Set2DLookupTableValue<T1, T2>(string settingName,
            T1[] indexArrayValues = null, uint indexArrayIndex = 0,
            T2[] outputArrayValues = null, uint outputArrayIndex = 0)
        {
            IParameterDescriptor descriptor = GetLookupTableDescriptor(settingName);
            LookupTableParameter lookupTableParameter = _settingsFile.GetTableParameter(descriptor.Name);
            if (lookupTableParameter == null)
            {
                throw new Exception("Setting not found: " + descriptor.Name.DisplayName);
            }

            // Null arrays are left unchanged, so the breakpoints and the output can be written
            // separately.
            if (indexArrayValues != null)
            {
                TextValue textValue = new TextValue(indexArrayValues.Select(arrayValue => GetTextValue(arrayValue)).ToArray());
                lookupTableParameter.IndexArrays[0].WriteValues(indexArrayIndex, textValue.Elements);
            }
            if (outputArrayValues != null)
            {
                TextValue textValue = new TextValue(outputArrayValues.Select(arrayValue => GetTextValue(arrayValue)).ToArray());
                lookupTableParameter.OutputArray.WriteValues(outputArrayIndex, textValue.Elements);
            }
        }
        #endregion
        #endregion

        #region Set3DLookupTableValue Functions
        #region  Set3DLookupTableValue
        /// <summary>
        /// Sets the value of an Lookup Table (3D) setting on the current ToolKit settings object.
        /// As each array is different in size the units, this overloaded function can take any valid number
        /// of arrays however the order of arrays submitted must be Breakpoint X then Breakpoint Y then Output R
        /// ToolKit checks if the value is within range
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="horizontalIndexArrayValues">Horizontal Index array values</param>
        /// <param name="horizontalIndexArrayIndex">Horizontal Indedx element of the index array to start at</param>
        /// <param name="verticalIndexArrayValues">Vertical Index array values</param>
        /// <param name="verticalIndexArrayIndex">Vertical Indedx element of the index array to start at</param>
        /// <param name="outputArrayValues">Output array values</param>
        /// <param name="outputArrayIndex">Indedx element of the output array to start at</param>
        public void Set3DLookupTableValue<T1,T2,T3>(string settingName,
            T1[] horizontalIndexArrayValues = null, uint horizontalIndexArrayIndex = 0,
            T2[] verticalIndexArrayValues = null, uint verticalIndexArrayIndex = 0,
            T3[] outputArrayValues = null, uint outputArrayIndex = 0)
        {
            IParameterDescriptor descriptor = GetLookupTableDescriptor(settingName);
            LookupTableParameter lookupTableParameter = _settingsFile.GetTableParameter(descriptor.Name);
            if (lookupTableParameter == null)
            {
                throw new Exception("Setting not found: " + descriptor.Name.DisplayName);
            }

            TextValue textValue;
            if (horizontalIndexArrayValues != null)
            {
                textValue = new TextValue(horizontalIndexArrayValues.Select(arrayValue => GetTextValue(arrayValue)).ToArray());
                // In a 3D table the horizontal breakpoints are IndexArrays[1] and the vertical
                // ones IndexArrays[0]; in a 2D table the only breakpoints are IndexArrays[0].
                lookupTableParameter.IndexArrays[1].WriteValues(horizontalIndexArrayIndex, textValue.Elements);
            }

            if (verticalIndexArrayValues != null)
            {
                textValue = new TextValue(verticalIndexArrayValues.Select(arrayValue => GetTextValue(arrayValue)).ToArray());
                lookupTableParameter.IndexArrays[0].WriteValues(verticalIndexArrayIndex, textValue.Elements);
            }

            if (outputArrayValues != null)
            {
                textValue = new TextValue(outputArrayValues.Select(arrayValue => GetTextValue(arrayValue)).ToArray());
                lookupTableParameter.OutputArray.WriteValues(outputArrayIndex, textValue.Elements);
            }
        }
        #endregion
        #endregion

        #region SetLogicManagerValue Function
        /// <summary>
        /// Sets the value of an logic manager setting on the current ToolKit settings object.
        /// ToolKit checks if the value is within range
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="inputSelector1">First input</param>
        /// <param name="inputSelector2">Second input</param>
        /// <param name="inputSelector3">Third input</param>
        /// <param name="unaryOperator1">Unary operator to the first input</param>
        /// <param name="unaryOperator2">Unary operator to the second input</param>
        /// <param name="unaryOperator3">Unary operator to the third input</param>
        /// <param name="binaryOperator1">Binary operator between the first and second input or the results of their
        /// unary operator if applicable</param>
        /// <param name="binaryOperator2">Binary operator between the result of the first output and the final input or the 
        /// results of their unary operatorif applicable</param>
        /// <param name="delayOn">Delay on for logic manger - default is 0</param>
        /// <param name="delayOff">Delay off for logic manger - default is 0</param>
        public void SetLogicManagerValue(string settingName,
            string inputSelector1, string inputSelector2, string inputSelector3,
            string unaryOperator1, string unaryOperator2, string unaryOperator3,
            string binaryOperator1, string binaryOperator2,
            uint delayOn = 0, uint delayOff = 0)
        {
            ParameterName paramName = new ParameterName(settingName);
            LogicManagerDescriptor descriptor = _sidDocument.LogicManagerDescriptors[paramName] as LogicManagerDescriptor;
            if (descriptor == null)
            {
                throw new Exception("Logic Manager descriptor not found: " + settingName);
            }

            ILogicManagerParameter logicManagerParam = _settingsFile.GetLogicManagerParameter(descriptor.Name);
            if (logicManagerParam == null)
            {
                throw new Exception("Setting not found: " + descriptor.Name.DisplayName);
            }

            // Operator names are parsed ignoring case. An unknown or null name throws before
            // anything is written, so the parameter stays unchanged.
            var value = new LogicManagerValue(
                delayOn,
                delayOff,
                unaryOperator: ParseEnum<LogicManagerValue.UnaryOperator>(unaryOperator1),
                firstOperator: ParseEnum<LogicManagerValue.BinaryOperator>(binaryOperator1),
                secondUnaryOperator: ParseEnum<LogicManagerValue.UnaryOperator>(unaryOperator2),
                secondOperator: ParseEnum<LogicManagerValue.BinaryOperator>(binaryOperator2),
                thirdUnaryOperator: ParseEnum<LogicManagerValue.UnaryOperator>(unaryOperator3),
                firstInput: inputSelector1,
                secondInput: inputSelector2,
                thirdInput: inputSelector3,
                documentDescriptor: descriptor);

            logicManagerParam.WriteValue(value);
        }
        #endregion
        #endregion
        #endregion
        #region IDisposable function
        /// <summary>
        /// Disposes the settings file and the NotifyIcon
        /// </summary>
        public void Dispose()
        {
            // Fields are nulled after disposal so a second Dispose, for example from the tray
            // menu, does nothing more.
            if (_settingsFile != null)
            {
                _settingsFile.Dispose();
                _settingsFile = null;
            }

            if(_notifyIcon != null)
            {
                _notifyIcon.Dispose();
                _notifyIcon = null;
            }
            _sidDocument = null;
        }
        #endregion

        #region GUI Helper function
        /// <summary>
        /// Set up notifyIcon with the name of the loaded file
        /// </summary>
        private void SetupNotifyIcon()
        {
            _notifyIcon = new NotifyIcon();
            _notifyIcon.Icon = Resources.ToolKit;
            // The icon shows in the system tray until Dispose, so callers must dispose to remove
            // it.
            _notifyIcon.Visible = true;
            _notifyIcon.Text = Text;
            _notifyIcon.ContextMenu = new ContextMenu(new MenuItem[] {
                new MenuItem("&Close Settings File", (sender, e) => Dispose())
            });
        }
        #endregion
    }
}
