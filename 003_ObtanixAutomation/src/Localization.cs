/*
 * Applies a localization add-in to a tool file, either in place (LocalizeTool) or into a separate
 * output file (CreateLocalizedTool). Both paths substitute the default add-in folder for an empty
 * path, validate their inputs, and point the static LocalizationProvider at the folder. They then
 * open the ToolDocument, write locale resources through CreateLocalization and save through
 * SaveTool. SaveTool turns save exceptions into a ToolSaveResult, so each caller decides for
 * itself whether to delete or restore files. The static provider is cleared in a finally block on
 * every exit path.
 */
using System;
using System.IO;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.Tool.Serialization;
using Obtanix.ToolKit.LegacyUISerialization;  
using Obtanix.Localize;

namespace Obtanix.Automation
{
	/// <summary>
	/// Provides functionality to localize tools
	/// </summary>
	internal static class Localization
	{           
        /// <summary>
        /// Default add-in folder under the machine-wide common application data folder.
        /// </summary>
        private static readonly string _defaultLocalizationAddInsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Obtanix\\ToolKit\\LocalizationAddIn";
        
        /// <summary>
        /// Save outcome; Success is false only when SaveTool caught an exception, and ErrorMessage
        /// then holds that exception's message.
        /// </summary>
        internal class ToolSaveResult
        {
            public bool Success;
            public string ErrorMessage;
        }

        /// <summary>
        /// Localizes the tool file in place. A backup is taken first, so a failed save can be
        /// undone by deleting the file and restoring the backup before the error is rethrown.
        /// </summary>
        public static void LocalizeTool(string toolFilePath, string localizationAddInName, string localizationAddInsPath)
        {
            try
            {
                // Only the exact empty string selects the default folder. A null path throws
                // NullReferenceException here, and whitespace is treated as a real path.
                if (localizationAddInsPath.Equals(string.Empty))
                {
                    localizationAddInsPath = _defaultLocalizationAddInsPath;
                }

                ValidateInputParameters(toolFilePath, localizationAddInName, localizationAddInsPath);
                ToolSaveResult result = new ToolSaveResult();

                // The backup is taken before the file is opened for writing, so the original
                // content is still recoverable.
                BackupFile toolFileBackup = new BackupFile(toolFilePath);
                toolFileBackup.Backup();

                using (var existingToolStream = new FileStream(toolFilePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    string toolName = Path.GetFileNameWithoutExtension(toolFilePath);                    
                    // The static folder path is set before the document is opened and localized.
                    LocalizationProvider.LocalizationAddInFolderPath = localizationAddInsPath;
                    using (var toolDocument = ToolDocument.Open(existingToolStream, toolName, (int version) => new ToolKitDocumentSerializationContext(version, new LegacyUIDeserializer())))
                    { 
                       CreateLocalization(toolDocument, toolFilePath, toolName, localizationAddInName);                        
                       // Passing false makes SaveTool overwrite the already-open tool stream.
                       result = SaveTool(existingToolStream, toolDocument, toolFilePath, false); 
                    }
                }

                // This check runs after the using blocks have closed the file, so File.Delete does
                // not hit the handle this method held.
                if (!result.Success)
                {
                    File.Delete(toolFilePath);
                    toolFileBackup.Restore();
                    throw new Exception(result.ErrorMessage);                    
                }
            }
            finally
            {
                // Resets the static provider even when validation or saving threw.
                LocalizationProvider.Clear();
            }
        }
       
        /// <summary>
        /// Works in two phases. It first copies the source tool to outputToolFilePath with a new
        /// file name and no language references. It then reopens that copy, adds the localization
        /// and saves it back into the same stream. The source stream is only read from, so no
        /// backup is needed.
        /// </summary>
        public static void CreateLocalizedTool(string toolFilePath, string localizationAddInName, string outputToolFilePath, string localizationAddInsPath)
        {
            try
            {
                if (localizationAddInsPath.Equals(string.Empty))
                {
                    localizationAddInsPath = _defaultLocalizationAddInsPath;
                }

                ValidateInputParameters(toolFilePath, localizationAddInName, localizationAddInsPath);
                ToolSaveResult result = new ToolSaveResult();
                // Result of the second phase, which saves the working copy after localization.
                ToolSaveResult revertToInvarientSaveResult = new ToolSaveResult();

                using (var existingFileStream = new FileStream(toolFilePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    string toolName = Path.GetFileNameWithoutExtension(toolFilePath);                   
                    LocalizationProvider.LocalizationAddInFolderPath = localizationAddInsPath;
                    using (var toolDocument = ToolDocument.Open(existingFileStream, toolName, (int version) => new ToolKitDocumentSerializationContext(version, new LegacyUIDeserializer())))
                    {
                        //change the file name to the tool name without the working copy suffix 
                        toolDocument.FileName = Path.GetFileNameWithoutExtension(outputToolFilePath);
                        
                        //save the tool without language referenes as a working copy
                        result = SaveTool(existingFileStream, toolDocument, outputToolFilePath, true);

                        // A first-phase failure throws before the working copy is opened; the
                        // source file has not been written to.
                        if (!result.Success)
                        {
                            throw new Exception(string.Format("Failed to create localized tool working copy. {0}", result.ErrorMessage));
                        }
                    }
                }

                //Load working copy, add language references and save
                using (var workingCopyFileStream = new FileStream(outputToolFilePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    // The output file's base name becomes the tool name of the reopened document
                    // and the prefix of its resources folder.
                    string outputToolFileName = Path.GetFileNameWithoutExtension(outputToolFilePath);                  
                    using (var workingCopyToolDocument = ToolDocument.Open(workingCopyFileStream, outputToolFileName, (int version) => new ToolKitDocumentSerializationContext(version, new LegacyUIDeserializer())))
                    {
                       // The resources folder is created next to the output file, not next to the
                       // source.
                       CreateLocalization(workingCopyToolDocument, outputToolFilePath, outputToolFileName, localizationAddInName);                       
                       revertToInvarientSaveResult = SaveTool(workingCopyFileStream, workingCopyToolDocument, toolFilePath, false);  
                    }
                }
                
                // If the second save fails, the partial output file is deleted; the source file is
                // left as it was.
                if (!revertToInvarientSaveResult.Success)
                {
                    File.Delete(outputToolFilePath);
                    throw new Exception(revertToInvarientSaveResult.ErrorMessage); 
                }                
            }
            finally
            {
                LocalizationProvider.Clear();
            }
        }

        /// <summary>
        /// Checks run in order: the tool file exists, then the add-in folder exists, then the
        /// add-in DLL is found in that folder.
        /// </summary>
        private static void ValidateInputParameters(string toolFilePath, string localizationAddInName, string localizationAddInsPath)
        {
            if (!File.Exists(toolFilePath))
            {
                throw new FileNotFoundException("Invalid tool file path");
            }

            if (!Directory.Exists(localizationAddInsPath))
            {
                throw new DirectoryNotFoundException(string.Format("Localization AddIn directory {0} not found", localizationAddInsPath));
            }

            if (!IsLocalizationAddInNameValid(localizationAddInName, localizationAddInsPath))
            {
                throw new FileNotFoundException(string.Format("Localization AddIn library {0} not found", localizationAddInName));
            }
        }
        
        /// <summary>
        /// With isNewFile true, the output path is created or truncated and written through a new
        /// stream. With false, the document is written back into existingFileStream. Any exception
        /// is caught and reported through the result instead of being thrown.
        /// </summary>
        private static ToolSaveResult SaveTool(FileStream existingFileStream, ToolDocument toolDocument, string outputToolFilePath, bool isNewFile)
        {
            ToolSaveResult result = new ToolSaveResult();
            
            try
            { 
                if (isNewFile)
                {
                    using (var outputToolFileStream = new FileStream(outputToolFilePath, FileMode.Create, FileAccess.Write))
                    {
                        toolDocument.SaveTo(outputToolFilePath, outputToolFileStream);
                    }                                
                }
                else
                {
                    // Rewind so the document is written from the first byte rather than after the
                    // point where reading stopped.
                    existingFileStream.Position = 0;
                    toolDocument.SaveTo(outputToolFilePath, existingFileStream);
                }
                
                result.Success = true;
            }
            catch (Exception e)
            {
                // Only the message is kept; the exception's type and stack are dropped.
                result.Success = false;
                result.ErrorMessage = e.Message;                
            }
            return result;
        }     

        /// <summary>
        /// Sets the tool name and add-in name, assigns localization indices, then writes the locale
        /// resources. For example, toolFilePath C:\t\Pump.wtool with FileName Pump gives the folder
        /// C:\t\Pump.wtool.Resources.
        /// </summary>
        private static void CreateLocalization(ToolDocument toolDocument, string toolFilePath, string defaultToolName, string localizationAddInName)
        {
            toolDocument.FileName = defaultToolName;
            toolDocument.LocalizationAddInName = localizationAddInName;
            toolDocument.SetLocalizationIndices();

            //  Ensure that the tool's locale resources folder exists.
            DirectoryInfo localeResPath = new DirectoryInfo(Path.GetDirectoryName(toolFilePath) + "\\" + toolDocument.FileName + ".wtool.Resources");
            if (!localeResPath.Exists)
            {
                // The folder is created only when it is missing; an existing one is reused.
                localeResPath.Create();
            }
            toolDocument.CreateLocalizations(localeResPath);
        }

        /// <summary>
        /// Matches the exact file name, including the .dll extension and with case-sensitive
        /// comparison, in the top-level folder only. For example, "Fr.dll" matches, while "Fr" or
        /// "fr.dll" against a file named Fr.dll do not.
        /// </summary>
        private static bool IsLocalizationAddInNameValid(string localizationAddInName, string localizationAddInsPath)
        {     
            foreach (var fileName in Directory.GetFiles(localizationAddInsPath,"*.dll"))
            {                                
                if (Path.GetFileName(fileName).Equals(localizationAddInName))
                {
                    return true;
                }                      
            }
             return false;
        }
    }
}
