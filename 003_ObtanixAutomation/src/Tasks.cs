using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Diagnostics;
using Obtanix.DataAccess;
using Obtanix.Settings;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.SidBuilder;
using Obtanix.ToolKit;
using Obtanix.ToolKit.LegacyUISerialization;
using Obtanix.ToolKit.SidSelection;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.Tool.Serialization;
using Obtanix.ToolKit.ToolSpecification;
using Obtanix.Settings.Conversion;

namespace Obtanix.Automation
{
	/// <summary>
	/// Static class contains useful common tasks
	/// </summary>
	public static class Tasks
	{
		/// <summary>
		/// Instantiates a new Network class using a specific baud rate
		/// </summary>
		/// <param name="adapterName">The name of the adapter that will be used by CAN (ex: PCAN-USB)</param>
		/// <param name="baudRate">The baud rate that will be used by CAN</param>
		/// <returns>dispose of this network object when finished</returns>
		public static CanNetwork CreateCanNetwork(string adapterName, CanBaudRate baudRate)
		{
			return new CanNetwork(adapterName, baudRate, ServiceProvider.Singleton);
		}

		/// <summary>
		/// Instantiates a serial network based on the COM port and baud rate
		/// </summary>
		/// <param name="portName">The name of port that the serial adapter is on (COM1, COM2...)</param>
		/// <param name="baudRate">The baud rate to be used by the serial adapter</param>
		/// <returns>dispose of this network object when finished</returns>
		public static SerialNetwork CreateSerialNetwork(string portName, SerialBaudRate baudRate)
		{
			return new SerialNetwork(portName, baudRate, ServiceProvider.Singleton);
		}

		/// <summary>
		/// Instantiates an ethernet network using default settings
		/// </summary>
		/// <returns>dispose of this network object when finished</returns>
		public static IpNetwork CreateIpNetwork()
		{
			return new IpNetwork(ServiceProvider.Singleton);
		}

		/// <summary>
		/// Creates a Session object from a Serial network that can be used to read or write multiple settings.
		/// </summary>
		/// <param name="networkName">Com port of the adapter</param>
		/// <param name="deviceId">ID that will be applied to all commands sent to the device</param>
		/// <param name="sidLocation">location of the folder containing the SID files</param>
		/// <param name="password">The password to use when trying to switch security levels. Null or empty if no password is required</param>
		/// <param name="securityLevel">The device security level to change to</param>
		[Obsolete("This method is deprecated and will be removed in a future version.")]
		public static Session CreateSession(string networkName, string deviceId, string sidLocation, string password,
		                                    int securityLevel)
		{
			// Auto-detection is always used here; the deviceId argument is never passed on to the
			// network or session.
			SerialNetwork network = CreateSerialNetwork(networkName, SerialBaudRate.AutoDetection);
			try
			{
				// If the session cannot be created the catch below disposes the network, so a
				// failed call leaves no port open.
				Session session = network.CreateServlinkSession(sidLocation, password, securityLevel);
				// The session owns the network from here on: disposing the session disposes the
				// network, so callers must dispose only the session.
				session.Disposed = (s) => 
                {
                    network.Dispose();
                };
				return session;
			}
			catch
			{
				network.Dispose();
				// A bare throw rethrows the original exception with its stack trace after the
				// network is released.
				throw;
			}
		}

		/// <summary>
		/// Writes settings to a device
		/// </summary>
		/// <param name="filePath">settings file to write (*.wset)</param>
		/// <param name="networkName">Serial Port Name (COM1, COM2...)</param>
		/// <param name="deviceId">ID that will be applied to all commands sent to the device</param>
		/// <param name="sidPath">location of the folder containing the SID files</param>
		/// <param name="strictCompatibility">true of settings must 100% match the SID file in all values.  False if only the "SID Specification" string needs to match</param>
		/// <param name="password">The password to use when trying to switch security levels. Null or empty if no password is required</param>
		/// <param name="securityLevel">The device security level to change to</param>
		[Obsolete("This method is deprecated and will be removed in a future version.")]
		public static void LoadSettings(string filePath, string networkName, string deviceId, string sidPath,
		                                bool strictCompatibility, string password, int securityLevel)
		{
			using (Session session = CreateSession(networkName, deviceId, sidPath, password, securityLevel))
			{
				session.LoadSettings(filePath, strictCompatibility);
				// Session operations report failure through session.Exception rather than by
				// throwing, so it is checked and rethrown here while the session is still inside
				// the using block.
				if (session.Exception != null)
				{
					throw session.Exception;
				}
			}
		}

		/// <summary>
		/// Saves a device's current settings to a file.
		/// </summary>
		/// <param name="filePath">The settings file to write (*.wset)</param>
		/// <param name="networkName">Serial Port Name (COM1, COM2...)</param>
		/// <param name="deviceId">ID that will be applied to all commands sent to the device</param>
		/// <param name="sidPath">location of the folder containing the SID files</param>
		/// <param name="settingsGroupNames">The device setting groups to save. Null will save all setting groups.</param>
		/// <param name="password">The password to use when trying to switch security levels. Null or empty if no password is required</param>
		/// <param name="securityLevel">The device security level to change to</param>
		/// <param name="notes">The notes to save with the settings file</param>
		[Obsolete("This method is deprecated and will be removed in a future version.")]
		public static void SaveSettings(string filePath, string networkName, string deviceId, string sidPath,
		                                string[] settingsGroupNames, string password, int securityLevel, string notes)
		{
			using (Session session = CreateSession(networkName, deviceId, sidPath, password, securityLevel))
			{
				// A null settingsGroupNames array is passed through unchanged; the session treats
				// it as all groups.
				session.SaveSettings(filePath, settingsGroupNames, notes);
				if (session.Exception != null)
				{
					throw session.Exception;
				}
			}
		}

		/// <summary>
		/// Programs a GAC-T file to a device
		/// </summary>
		/// <param name="filePath">The GAC-T file to program (*.gac-t)</param>
		/// <param name="networkName">Serial Port Name (COM1, COM2...)</param>
		/// <param name="deviceId">ID that will be applied to all commands sent to the device</param>
		/// <param name="securityPasswordProvider">Provides passwords that will be used to unlock security levels during programming</param>
		[Obsolete("This method is deprecated and will be removed in a future version.")]
		public static void LoadApplication(string filePath, string networkName, string deviceId,
		                                   ISecurityPasswordProvider securityPasswordProvider)
		{
			// No session is created here; programming runs directly on the serial network, and the
			// using block disposes it even when programming throws.
			using (SerialNetwork network = CreateSerialNetwork(networkName, SerialBaudRate.AutoDetection))
			{
				network.ProgramDeviceServlink(filePath, securityPasswordProvider, (Action<Progress>)null);
			}
		}

		/// <summary>
		/// Compares settings to the device
		/// </summary>
		/// <param name="filePath">settings file to write (*.wset)</param>
		/// <param name="networkName">Serial Port Name (COM1, COM2...)</param>
		/// <param name="deviceId">ID that will be applied to all commands sent to the device</param>
		/// <param name="sidPath">location of the folder containing the SID files</param>
		/// <param name="settingsGroupNames">The device setting groups to compare. Null will check all setting groups.</param>
		/// <param name="password">The password to use when trying to switch security levels. Null or empty if no password is required</param>
		/// <param name="securityLevel">The device security level to change to</param>
		/// <returns>true of settings match, false if settings don't match</returns>
		[Obsolete("This method is deprecated and will be removed in a future version.")]
		public static bool DeviceSettingsMatch(string filePath, string networkName, string deviceId, string sidPath,
		                                       string[] settingsGroupNames, string password, int securityLevel)
		{
			using (Session session = CreateSession(networkName, deviceId, sidPath, password, securityLevel))
			{
				// The result is only returned after session.Exception is checked, so a failed
				// comparison throws instead of reporting false.
				bool result = session.DeviceSettingsMatch(filePath, settingsGroupNames);
				if (session.Exception != null)
				{
					throw session.Exception;
				}

				return result;
			}
		}

		/// <summary>
		/// Creates a tool specification that can be used to create a simple UI for a SID specification
		/// </summary>
		/// <param name="toolPath">The tool file to convert to an XML tool specification</param>
		/// <param name="schemaVersion">The version of the schema that should be used with this automation tools build.</param>
		/// <returns>The final XML tool specification</returns>
		/// <exception cref="ArgumentException">Thrown when arguments are null or empty</exception>
		/// <exception cref="IOException">Thrown on any IO error, including when the tool doesn't exist</exception>
		public static XmlDocument CreateToolSpecification(string toolPath, int schemaVersion = 0)
		{
			// The stream is opened read-only and disposed once the generator has finished, so the
			// specification must be fully generated before the method returns.
			using (var stream = new FileStream(toolPath, FileMode.Open, FileAccess.Read))
			{
				var specificationGenerator = new ToolSpecificationGenerator(stream, toolPath, schemaVersion);
				// Generation must run before ToolSpecification is read; the tool content is
				// deserialized with the legacy UI format.
				specificationGenerator.Generate(new LegacyUIDeserializer());
				return specificationGenerator.ToolSpecification;
			}
		}

		/// <summary>
		/// Builds a project into a SID and writes the SID file.
		/// </summary>
		/// <param name="projectFilePath">path to a project file (*.sidpro)</param>
		/// <param name="objectFilePath">path to an object file (*.obj)</param>
		/// <param name="saveProjectChanges">indicates whether changes to the SID project are allowed to be applied to the project file</param>
		/// <exception cref="Exception">Throws Exception if the given project file cannot be loaded or if some other error occurs while trying to build the SID</exception>
		/// <returns>A collection of warnings that occcurred during the build process.</returns>
		public static ICollection<string> BuildSid(string projectFilePath, string objectFilePath, bool saveProjectChanges)
		{
			var warnings = new List<string>();
			try
			{
				// Warnings found while loading the project are appended to this list and returned
				// to the caller.
				SidProjectDocument project = SidProjectDocument.Create(projectFilePath, objectFilePath, warnings);
				// A project changed by the object file is only saved when the caller allows it;
				// otherwise the build stops before any SID file is written.
				if (project.HasChanged)
				{
					if (saveProjectChanges)
					{
						project.Save();
					}
					else
					{
						throw new Exception("The object file caused changes to the SID project that need to be reviewed and saved before a SID is built.  Open and save the project manually.");
					}
				}

				// The SID file is written only after the project is saved or found unchanged.
				project.WriteToSidFile();

				return warnings.AsReadOnly();
			}
			catch (Exception exc)
			{
				// Every failure, including the one thrown above, is wrapped with both file paths
				// in the message and the original exception as the inner one.
				throw new Exception(string.Format("Failed to create SID using projectFile={0}; objectFile={1}.  {2}", projectFilePath, objectFilePath, exc.Message), exc);
			}
		}

		/// <summary>
		/// Creates a Settings object from the given SID file
		/// </summary>
		/// <param name="sidSpecification">The SID file used to create the Settings object</param>
		/// <param name="sidFilePath">A file system directory that contains SID files or the path to a tool file.</param>
		/// <returns>The newly created settings</returns>        
		/// <exception cref="ArgumentException">Throws ArgumentException if the given SID file is not contained in the sid directory</exception>
		public static Settings CreateSettings(string sidSpecification, string sidFilePath)
		{
			// An empty array gives Settings with no group descriptors selected.
			return CreateSettings(sidSpecification, sidFilePath, new string[0]);
		}

		/// <summary>
		/// Creates a Settings object populated with the requested setting groups from the given SID file
		/// </summary>
		/// <param name="sidSpecification">The SID file used to create the Settings object</param>
		/// <param name="sidFilePath">A file system directory that contains SID files or the path to a tool file.</param>
		/// <param name="settingsGroupNames">The settings groups to include in the settings object</param>
		/// <returns>The newly created settings</returns>        
		/// <exception cref="ArgumentException">Throws ArgumentException if the given SID file cannot be found</exception>
		public static Settings CreateSettings(string sidSpecification, string sidFilePath, string[] settingsGroupNames)
		{
			// The path selects the source: a .wstool file opens a sealed tool, anything else is
			// treated as a SID directory.
			ISidDocumentProvider sidProvider = GetSidDocumentProvider(sidFilePath);

			List<ISidDocument> sids = sidProvider.GetFirstCompatibleSidDocuments(new[] { sidSpecification });
			// Both a null result and an empty list mean no compatible SID was found.
			if ((sids == null) || (sids.Count == 0))
			{
				throw new ArgumentException("No SID files that support the SID specification found");
			}
			
			var groupDescriptors = new List<GroupDescriptor>();

			// Only the first compatible SID is searched. Group names are matched case-sensitively,
			// names with no match are skipped, and a name repeated in the input adds the same
			// group twice.
			foreach (string settingsGroupName in settingsGroupNames)
			{
				foreach (GroupDescriptor groupDescriptor in sids[0].GroupDescriptors.Values)
				{
					if(groupDescriptor.Name.Equals(settingsGroupName))
					{
						groupDescriptors.Add(groupDescriptor);
						break;
					}
				}
			}

			return new Settings(sids[0], groupDescriptors);			
		}

		/// <summary>
		/// Determines if a settings file is compatible (based on dependencies) with a specific SID file
		/// </summary>
		/// <param name="settingsFilePath">settings file to check compatibility with (*.wset)</param>
		/// <param name="sidFilePath">the sid file you want to check compatibility of</param>
		/// <returns>true if parameters match, false otherwise or if either file cannot be opened</returns>
		public static bool IsSettingsBasedOnSID(string settingsFilePath, string sidFilePath)
		{
			try
			{
				using (SidDocument sidDoc = new SidDocument(sidFilePath))
				{
					// Compatibility is tested by constructing the Settings; any exception from
					// either constructor counts as incompatible, and both objects are disposed
					// straight away.
					using (new Settings(settingsFilePath, sidDoc))
					{
						return true;
					}
				}
			}
			catch (Exception exc)
			{
				// The exception is traced and swallowed, so the caller only sees false.
				System.Diagnostics.Trace.WriteLine("AreCompatible error: " + exc.Message);
				return false;
			}
		}

		/// <summary>
		/// Loads settings from a file.  This file must contain dependency information based on the SID file and currently the view.
		/// </summary>
		/// <param name="settingsFilePath">settings filepath (*.wset)</param>
		/// <param name="sidFilePath">The sid file the user wants to find the compatible settings based on</param>
		/// <returns>returns the resulting <see cref="Obtanix.Settings.Settings"/> object</returns>
		public static Settings OpenSettings(string settingsFilePath, string sidFilePath)
		{
			// The SidDocument created here is not disposed by this method.
			return new Settings(settingsFilePath, new SidDocument(sidFilePath));
		}

		/// <summary>
		/// Starts logging traces to a log
		/// </summary>
		/// <param name="fullLogFileName">path to a file to log traces to</param>
		public static void StartTraceLog(string fullLogFileName)
		{
			try
			{
				// FileMode.Create truncates an existing log, and FileShare.Read lets other
				// processes read the log while it is written.
				var logStream = new FileStream(fullLogFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
				Trace.Listeners.Add(new ToolKitDiagnosticTraceListner(logStream));
			}
			catch (IOException)
			{
				// The IOException is replaced by a plain Exception and the original is not kept as
				// the inner exception.
				throw new Exception("The trace log is already in use or there was an error creating the log. This automation instance will not write to the log.");
			}
			// AutoFlush is set only when the listener was added, so each trace reaches the file
			// right away.
			Trace.AutoFlush = true;
		}

		/// <summary>
		/// Translates a tool that has a localization add-in installed
		/// </summary>
		/// <param name="sourceToolFilePath">Path to the non-localized tool file</param>
		/// <param name="localizationAddInName">Name of the localization add-in</param> 
		/// <param name="localizationAddInsPath">Path of the add-ins directory</param>
		public static void LocalizeTool(string sourceToolFilePath, string localizationAddInName, string localizationAddInsPath = "")
		{
			Localization.LocalizeTool(sourceToolFilePath, localizationAddInName, localizationAddInsPath);
		}
		
		/// <summary>
		/// Creates a new translated tool with a localization add-in installed
		/// </summary>
		/// <param name="sourceToolFilePath">Path to the non-localized tool file</param>
		/// <param name="localizationAddInName">Name of the localization add-in</param> 
		/// <param name="outputToolFilePath">Path to the output tool</param>
		/// <param name="localizationAddInsPath">Path of the add-ins directory</param>
		public static void CreateLocalizedTool(string sourceToolFilePath, string localizationAddInName, string outputToolFilePath, string localizationAddInsPath = "")
		{
			Localization.CreateLocalizedTool(sourceToolFilePath, localizationAddInName, outputToolFilePath, localizationAddInsPath);
		}

		private static ISidDocumentProvider GetSidDocumentProvider(string sidFilePath)
		{
			// The extension check is case-sensitive, so ".WSTOOL" is treated as a directory path.
			if(Path.HasExtension(sidFilePath) && Path.GetExtension(sidFilePath).Equals(".wstool"))
			{
				if(!File.Exists(sidFilePath))
				{
					throw new ArgumentException("Invalid file path");
				}
				// The file name without extension is passed as the tool name; tool content is read
				// with the legacy UI deserializer.
				return SealedToolDocument.Open(sidFilePath, Path.GetFileNameWithoutExtension(sidFilePath), CreateLegacyUISerializationContext);
			}

			// A non-tool path is not checked for existence here.
			return new SidFileStore(null, new[] { sidFilePath });
		}

		private static ToolKitDocumentSerializationContext CreateLegacyUISerializationContext(int version)
		{
		    return new ToolKitDocumentSerializationContext(version, new LegacyUIDeserializer());
		}
	}
}
