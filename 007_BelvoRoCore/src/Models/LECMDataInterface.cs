/*
 * Binds each public property of the runtime type that carries DataItemPropertiesAttribute to a
 * variable on the connection and assigns a typed data item model for it. The constructor stores
 * the connection, builds the interface definition from the resource item and runs
 * InitializeDataInterface at once. That method looks up metadata by property name, resolves the
 * variable through the connection, checks its dimensions and sets the model by reflection.
 * Initialization never throws to the caller; the result is published through IsInitialized,
 * InitializationError and the two events. ResetData and GetDataItems later walk the same
 * attributed properties to reset or collect the models.
 */
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Every reflection pass uses GetType(), so attributed properties declared on a derived type
    /// are included. Each attributed property must have one of the model types handled in
    /// InitializeDataInterface and must be writable by reflection, or initialization fails.
    /// </summary>
    public class LECMDataInterface
    {
        #region Events

        /// <summary>
        /// Raised on every assignment of IsInitialized, including the reset to false at the start
        /// of each initialization attempt, so one attempt raises it at least twice.
        /// </summary>
        public event EventHandler<EventArgs> InterfaceChanged;

        /// <summary>
        /// Raised only when IsInitialized becomes true, before InterfaceChanged for the same
        /// assignment; handlers attached after construction miss the constructor's own attempt.
        /// </summary>
        public event EventHandler<EventArgs> Initialized;

        #endregion

        #region Fields

        /// <summary>
        /// Built from the resource item in the constructor; supplies, keyed by property name, the
        /// metadata that holds the ECU variable name.
        /// </summary>
        private LECMDataInterfaceDefinitionModel mDataInterfaceDefinition;

        /// <summary>
        /// Provides the Device checked before binding and the variable lookup by ECU name.
        /// </summary>
        private ILECMConnection mConnection;

        private bool mIsInitialized;

        /// <summary>
        /// After construction this is empty after a successful attempt or ResetData; otherwise it
        /// holds the message of the exception that ended the last attempt.
        /// </summary>
        private string mInitializationError;

        #endregion

        #region Properties

        public LECMDataInterfaceDefinitionModel DataInterfaceDefinition => mDataInterfaceDefinition;

        public ILECMConnection Connection => mConnection;

        public bool IsInitialized
        {
            get => mIsInitialized;

            // There is no change check, so assigning the value it already holds still raises the
            // events.
            private set
            {
                mIsInitialized = value;

                if (mIsInitialized)
                {
                    Initialized?.Invoke(this, EventArgs.Empty);
                }

                InterfaceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string InitializationError
        {
            get => mInitializationError;

            private set => mInitializationError = value;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A null connection does not throw from here; it surfaces as a caught failure inside
        /// InitializeDataInterface.
        /// </summary>
        public LECMDataInterface(ILECMConnection connection, ResourceItems dataInterfaceType)
        {
            mConnection = connection;

            mDataInterfaceDefinition = new LECMDataInterfaceDefinitionModel(dataInterfaceType);

            InitializeDataInterface();
        }

        #endregion

        #region Public API

        /// <summary>
        /// Can be called again to rebind; each attempt first marks the interface uninitialized. A
        /// failure stops at the first offending property, so properties handled before it keep
        /// their new models while later ones keep what they held.
        /// </summary>
        public void InitializeDataInterface()
        {
            try
            {
                IsInitialized = false;

                PropertyInfo[] properties = GetType().GetProperties();

                // Checked before any property is touched, so a missing device fails the whole
                // attempt with no property reassigned.
                if (mConnection.Device == null)
                {
                    throw new Exception("ASAP data interface unavailable.");
                }

                foreach (PropertyInfo property in properties)
                {
                    DataItemPropertiesAttribute attribute = property.GetCustomAttribute<DataItemPropertiesAttribute>();

                    // Properties without the attribute are ignored, so ordinary properties can sit
                    // on the same type.
                    if (attribute != null)
                    {
                        DataItemMetadata dataItemMetadata = mDataInterfaceDefinition.GetMetadataForDataItem(property.Name);

                        // A missing metadata entry fails even for optional properties, because the
                        // optional flag is consulted only when the variable is missing.
                        if (dataItemMetadata == null)
                        {
                            throw new FormatException($"Missing metadata in definition interface for property: {property.Name}.");
                        }

                        if (!mConnection.TryGetVariable(dataItemMetadata.ECUName, out MotoSim.Protocols.Xcp.Interfaces.IXCPVariable virtualVariable))
                        {
                            // An optional property whose variable is absent is skipped and keeps
                            // its current value.
                            if (!attribute.IsOptional)
                            {
                                throw new FormatException($"Missing XCP variable in database '{mConnection.Device.Name}' for property '{property.Name}'.");
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // The match is on the exact declared type, so a property typed as a base
                        // class or interface falls through to the invalid type error. Scalar model
                        // types require a scalar variable; the vector types further down require a
                        // 1-D vector and also receive its dimensions.
                        if (property.PropertyType == typeof(FloatDataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.IsScalar)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the scalar dimensions constraints.");
                            }
                            property.SetValue(this, new FloatDataItemModel(property.Name, attribute.UpdateType, virtualVariable));
                        }
                        else if (property.PropertyType == typeof(Int32DataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.IsScalar)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the scalar dimensions constraints.");
                            }
                            property.SetValue(this, new Int32DataItemModel(property.Name, attribute.UpdateType, virtualVariable));
                        }
                        else if (property.PropertyType == typeof(UInt32DataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.IsScalar)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the scalar dimensions constraints.");
                            }
                            property.SetValue(this, new UInt32DataItemModel(property.Name, attribute.UpdateType, virtualVariable));
                        }
                        else if (property.PropertyType == typeof(UInt8DataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.IsScalar)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the scalar dimensions constraints.");
                            }
                            property.SetValue(this, new UInt8DataItemModel(property.Name, attribute.UpdateType, virtualVariable));
                        }
                        else if (property.PropertyType == typeof(UInt16DataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.IsScalar)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the scalar dimensions constraints.");
                            }
                            property.SetValue(this, new UInt16DataItemModel(property.Name, attribute.UpdateType, virtualVariable));
                        }
                        else if (property.PropertyType == typeof(StringDataItemModel))
                        { 
                            // String items get no dimension check, so a variable of any shape is
                            // accepted.
                            property.SetValue(this, new StringDataItemModel(property.Name, attribute.UpdateType, virtualVariable));
                        }
                        else if (property.PropertyType == typeof(BooleanDataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.IsScalar)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the scalar dimensions constraints.");
                            }
                            property.SetValue(this, new BooleanDataItemModel(property.Name, attribute.UpdateType, virtualVariable));
                        }
                        else if (property.PropertyType == typeof(FloatVectorDataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.Is1DVector)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the 1-D vector dimensions constraints.");
                            }
                            property.SetValue(this, new FloatVectorDataItemModel(property.Name, attribute.UpdateType, virtualVariable, virtualVariable.MatrixDim));
                        }
                        else if (property.PropertyType == typeof(UInt16VectorDataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.Is1DVector)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the 1-D vector dimensions constraints.");
                            }
                            property.SetValue(this, new UInt16VectorDataItemModel(property.Name, attribute.UpdateType, virtualVariable, virtualVariable.MatrixDim));
                        }
                        else if (property.PropertyType == typeof(UInt8VectorDataItemModel))
                        {
                            if (!virtualVariable.MatrixDim.Is1DVector)
                            {
                                throw new FormatException($"XCP variable {virtualVariable.Name} in database '{mConnection.Device.Name}' does not meet the 1-D vector dimensions constraints.");
                            }
                            property.SetValue(this, new UInt8VectorDataItemModel(property.Name, attribute.UpdateType, virtualVariable, virtualVariable.MatrixDim));
                        }
                        else
                        {
                            // Reached for an attributed property whose declared type is none of
                            // the listed models.
                            throw new InvalidOperationException($"Invalid property type {property.PropertyType}.");
                        }
                    }
                }

                // Set before the error text is cleared, so Initialized and InterfaceChanged
                // handlers still see the message of any earlier failed attempt.
                IsInitialized = true;

                InitializationError = string.Empty;
            }
            catch (Exception exception)
            {
                // Every failure ends here, including reflection errors from SetValue: the
                // interface is marked uninitialized, the message is kept for callers and written
                // to the trace, and nothing is rethrown.
                IsInitialized = false;

                InitializationError = exception.Message;

                Trace.TraceError($"{GetType()} data interface initialization error: {exception.Message}");
            }
        }

        /// <summary>
        /// Resets each attributed property that currently holds a data item, skipping unset ones,
        /// and clears InitializationError without changing IsInitialized or raising events.
        /// </summary>
        public void ResetData()
        {
            PropertyInfo[] properties = GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                DataItemPropertiesAttribute attribute = property.GetCustomAttribute<DataItemPropertiesAttribute>();

                if (attribute != null)
                {
                    if (property.GetValue(this) is IDataItem dataItem)
                    {
                        dataItem.ResetValue();
                    }
                }
            }

            InitializationError = string.Empty;
        }

        /// <summary>
        /// Builds a new list on each call; attributed properties that hold no data item are left
        /// out, and the order follows the order in which reflection returns the properties.
        /// </summary>
        public IEnumerable<IDataItem> GetDataItems()
        {
            PropertyInfo[] properties = GetType().GetProperties();

            List<IDataItem> dataItems = new List<IDataItem>();

            foreach (PropertyInfo property in properties)
            {
                DataItemPropertiesAttribute attribute = property.GetCustomAttribute<DataItemPropertiesAttribute>();

                if (attribute != null)
                {
                    if (property.GetValue(this) is IDataItem dataItem)
                    {
                        dataItems.Add(dataItem);
                    }
                }
            }

            return dataItems;
        }

        #endregion
    }
}
