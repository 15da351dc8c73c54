/*
 * Keys that name the built-in resources. These are a default XCP security library, data interface
 * definitions for engine configuration, encoder, OS, RTCDC, knock and waveform data, shared memory
 * region definitions, default RTCDC pressure waveforms, and a set of overview and monitor user
 * views.
 */
namespace BelvoRo.Core.Resources
{
    public enum ResourceItems
    {
        /// <summary>
        /// Members are numbered by position, starting at 0 here, so inserting one shifts the value
        /// of every later key.
        /// </summary>
        DefaultXCPSecurityLibrary,

        EngineConfigurationDataInterfaceDefinition,
        EncoderDataInterfaceDefinition,

        AuxOSDataInterfaceDefinition,
        MainOSDataInterfaceDefinition,

        RTCDCDataInterfaceDefinition,
        RTCDCDemoDataInterfaceDefinition,

        KnockDataInterfaceDefinition,
        KnockReferenceDataInterfaceDefinition,
        KnockConfigurationDataInterfaceDefinition,

        MainWaveformDataInterfaceDefinition,
        MainVolumeDataInterfaceDefinition,
        MainWaveformAndReferenceDataInterfaceDefinition,

        AuxPlatformSharedMemoryRegionsDataInterfaceDefinitions,

        DefaultRTCDCPressureWaveforms,

        MainCombustionOverviewView1,
        MainCombustionOverviewView2,
        MainMonitorUserView1,
        DeviationMonitorUserView1,
        TableAndSensorStatusMonitorUserView1,
        AdvancedKnockOverview1,
        AdvancedKnockMonitorUserView1,
        WaveformSamplingOverviewUserView1,
        WaveformSamplingOverviewUserView2
    }
}
