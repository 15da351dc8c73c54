/*
 * Maps each ResourceItems value to the name of a resource embedded in this assembly, and opens
 * that resource as a stream. GetResourceStream first resolves the name with GetResourceName and
 * then opens it with GetStream, so the switch is the only place a new value needs to be added.
 * Resources are DLL or XML files. XML files hold data interface definitions, shared memory
 * regions, signal tables or view settings. The caller gets the stream back and is responsible for
 * closing it.
 */
using System;
using System.IO;
using System.Reflection;

namespace BelvoRo.Core.Resources
{
    public static class LECMAuxResourceManager
    {
        #region Methods

        /// <summary>
        /// The name is resolved before any lookup, so an unmapped value throws ArgumentException
        /// instead of returning a null stream.
        /// </summary>
        public static Stream GetResourceStream(ResourceItems resource)
        {
            return GetStream(GetResourceName(resource));
        }

        /// <summary>
        /// The name must exactly match a manifest resource name in the assembly that holds this
        /// class, case included. GetManifestResourceStream returns null when no resource has that
        /// name, so a mistyped string gives a null result here, not an exception.
        /// </summary>
        public static Stream GetStream(String resourceName)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// Each name is the namespace "BelvoRo.Core.Resources" followed by the file name. For
        /// example, KnockDataInterfaceDefinition resolves to
        /// "BelvoRo.Core.Resources.DefaultLECMAuxKnockDataInterfaceDefinition.xml". Renaming or
        /// moving an embedded file means editing the matching string here.
        /// </summary>
        public static String GetResourceName(ResourceItems resource)
        {
            switch (resource)
            {
                case ResourceItems.DefaultXCPSecurityLibrary:
                    // This entry is a binary DLL rather than XML, so the caller has to read its
                    // stream as raw bytes.
                    return "BelvoRo.Core.Resources.LECMAux_XCP_Security_1_Default.dll";

                //
                // Knock / Combustion data interface definitions.
                //
                case ResourceItems.KnockDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMAuxKnockDataInterfaceDefinition.xml";

                case ResourceItems.KnockReferenceDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMAuxKnockReferenceDataInterfaceDefinition.xml";

                case ResourceItems.KnockConfigurationDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMAuxKnockConfigurationDataInterfaceDefinition.xml";

                case ResourceItems.RTCDCDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMAuxRTCDCDataInterfaceDefinition.xml";

                case ResourceItems.RTCDCDemoDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMAuxRTCDCDemoDataInterfaceDefinition.xml";

                case ResourceItems.EngineConfigurationDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMAuxEngineConfigurationDataInterfaceDefinition.xml";

                case ResourceItems.AuxOSDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMAuxOSDataInterfaceDefinition.xml";

                // The Main entries use the "DefaultLECMMain" prefix rather than "DefaultLECMAux",
                // so they cannot be built from a shared prefix.
                case ResourceItems.MainOSDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMMainOSDataInterfaceDefinition.xml";

                case ResourceItems.MainWaveformDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMMainWaveformDataInterfaceDefinition.xml";

                case ResourceItems.MainVolumeDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMMainVolumeDataInterfaceDefinition.xml";

                case ResourceItems.MainWaveformAndReferenceDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMMainWaveformAndReferenceDataInterfaceDefinition.xml";

                case ResourceItems.EncoderDataInterfaceDefinition:
                    return "BelvoRo.Core.Resources.DefaultLECMAuxEncoderDataInterfaceDefinition.xml";

                //
                // Default shared memory regions.
                //
                case ResourceItems.AuxPlatformSharedMemoryRegionsDataInterfaceDefinitions:
                    // This file name has no "Default" prefix, unlike the interface definition
                    // files above.
                    return "BelvoRo.Core.Resources.BelvoRoSharedMemoryRegions.xml";

                //
                // Default signal tables.
                //
                case ResourceItems.DefaultRTCDCPressureWaveforms:
                    return "BelvoRo.Core.Resources.RTCDCPressureWaveforms.xml";


                //
                // Expert mode view settings.
                //
                case ResourceItems.MainCombustionOverviewView1: 
                    return "BelvoRo.Core.Resources.MainCombustionOverviewView1.xml";

                case ResourceItems.MainCombustionOverviewView2:
                    return "BelvoRo.Core.Resources.MainCombustionOverviewView2.xml";

                case ResourceItems.MainMonitorUserView1:
                    return "BelvoRo.Core.Resources.MainMonitorUserView1.xml";

                case ResourceItems.DeviationMonitorUserView1:
                    return "BelvoRo.Core.Resources.DeviationMonitorUserView1.xml";

                case ResourceItems.TableAndSensorStatusMonitorUserView1:
                    return "BelvoRo.Core.Resources.TableAndSensorStatusMonitorUserView1.xml";

                // The enum name and the file name differ here: the file has "View1" where the enum
                // has only "1". The string must follow the file, not the enum.
                case ResourceItems.AdvancedKnockOverview1:
                    return "BelvoRo.Core.Resources.AdvancedKnockOverviewView1.xml";

                case ResourceItems.AdvancedKnockMonitorUserView1:
                    return "BelvoRo.Core.Resources.AdvancedKnockMonitorUserView1.xml";

                case ResourceItems.WaveformSamplingOverviewUserView1:
                    return "BelvoRo.Core.Resources.WaveformSamplingOverviewUserView1.xml";

                case ResourceItems.WaveformSamplingOverviewUserView2:
                    return "BelvoRo.Core.Resources.WaveformSamplingOverviewUserView2.xml";

                // Reached for any value not listed above, such as a newly added enum member or an
                // integer cast to ResourceItems.
                default:
                    throw new ArgumentException("Invalid data interface resource.");
            }
        }

        #endregion  // End methods
    }
}
