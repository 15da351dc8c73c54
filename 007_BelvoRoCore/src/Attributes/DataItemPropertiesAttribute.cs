/*
 * Holds per-item metadata as an attribute: how a value updates, whether read or write access is
 * needed, whether the item may be absent, and whether it is left out of broadcast updates. All
 * five values are set once, through the constructor's optional parameters, and ToString folds them
 * into a short label.
 */
using System;
using BelvoRo.Core.Enumerations;

namespace BelvoRo.Core.Attributes
{
    internal class DataItemPropertiesAttribute : Attribute
    {
        public DataItemValueUpdateType UpdateType { get; private set; }
        public bool ReadAccessibilityRequired { get; private set; }
        public bool WriteAccessibilityRequired { get; private set; }
        public bool IsOptional { get; private set; }
        public bool DontSendOnBroadcastUpdate { get; private set; }

        /// <summary>
        /// With no arguments this describes a required, dynamic item that needs read access only
        /// and is sent on broadcast updates.
        /// </summary>
        public DataItemPropertiesAttribute(DataItemValueUpdateType updateType = DataItemValueUpdateType.Dynamic, bool readAccessibilityRequired = true, bool writeAccessibilityRequired = false, bool isOptional = false, bool dontSendOnBroadcastUpdate = false)
        {
            UpdateType = updateType;
            ReadAccessibilityRequired = readAccessibilityRequired;
            WriteAccessibilityRequired = writeAccessibilityRequired;
            IsOptional = isOptional;
            DontSendOnBroadcastUpdate = dontSendOnBroadcastUpdate;
        }

        public override string ToString()
        {
            string optionalString = IsOptional ? "Optional" : "Required";

            // Example: IsOptional true, UpdateType Static, read and write both required gives
            // "[Optional] Static (RW)"; with neither access flag set the suffix is (N/A).
            if (ReadAccessibilityRequired && WriteAccessibilityRequired) return $"[{optionalString}] {UpdateType} (RW)";
            else if (!WriteAccessibilityRequired && ReadAccessibilityRequired) return $"[{optionalString}] {UpdateType} (RO)";
            else if (WriteAccessibilityRequired && !ReadAccessibilityRequired) return $"[{optionalString}] {UpdateType} (WO)";
            else return $"[{optionalString}] {UpdateType} (N/A)";
        }
    }
}
