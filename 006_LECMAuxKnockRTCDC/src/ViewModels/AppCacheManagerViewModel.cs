using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using BelvoRo.Core.Resources;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// Keeps the program's files between sessions in a directory under the user's application
    /// data: the last database and security library, which the next start loads back, the user
    /// views saved by name, and the record manager's settings.
    /// </summary>
    public sealed class AppCacheManagerViewModel
    {
        #region Private Variables
        private const string DatabaseFolder = "Database";
        private const string SecurityLibraryFolder = "SecurityLibrary";
        private const string OverviewUserViewsFolder = "OverviewUserViews";
        private const string MonitorUserViewsFolder = "MonitorUserViews";

        private bool mIsCachingEnabled;
        private string mAppCacheDirectory;
        private ObservableCollection<UserSettings> mOverviewUserViews;
        private ObservableCollection<UserSettings> mMonitorUserViews;

        private ICommand mCacheDatabaseCommand;
        private ICommand mCacheSecurityLibraryCommand;
        #endregion Private Variables

        #region Commands
        /// <summary>
        /// Caches the database. The parameter is the database's path with its extension changed to
        /// ".a2ls": the A2L file beside it (the same path with ".a2l") is stored in the cache under
        /// the ".a2ls" name, replacing the database cached before.
        /// </summary>
        public ICommand CacheDatabaseCommand => mCacheDatabaseCommand;

        /// <summary>
        /// Caches the security library whose path is the parameter, replacing the one cached before.
        /// </summary>
        public ICommand CacheSecurityLibraryCommand => mCacheSecurityLibraryCommand;
        #endregion Commands

        #region Accessors
        public bool IsCachingEnabled => mIsCachingEnabled;

        /// <summary>
        /// The cache directory, "LECMAuxKnockRTCDC" in the user's application data folder.
        /// </summary>
        public string AppCacheDirectory => mAppCacheDirectory;

        public bool HasCachedDatabaseFile => CachedDatabaseFile != null;

        /// <summary>
        /// The cached database file, or null when none is cached.
        /// </summary>
        public string CachedDatabaseFile => GetCachedFile(DatabaseFolder);

        public bool HasCachedSecurityLibraryFile => CachedSecurityLibraryFile != null;

        /// <summary>
        /// The cached security library file, or null when none is cached.
        /// </summary>
        public string CachedSecurityLibraryFile => GetCachedFile(SecurityLibraryFolder);

        /// <summary>
        /// The default overview views of BelvoRo.Core, then the overview views saved in the cache.
        /// </summary>
        public ObservableCollection<UserSettings> OverviewUserViews => mOverviewUserViews;

        /// <summary>
        /// The default monitor views of BelvoRo.Core, then the monitor views saved in the cache.
        /// </summary>
        public ObservableCollection<UserSettings> MonitorUserViews => mMonitorUserViews;
        #endregion Accessors

        #region Constructors
        public AppCacheManagerViewModel(bool isCachingEnabled)
        {
            mIsCachingEnabled = isCachingEnabled;

            // Created here, so files can be written into it from the start (e.g. the record
            // manager's settings).
            mAppCacheDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LECMAuxKnockRTCDC");
            Directory.CreateDirectory(mAppCacheDirectory);

            mOverviewUserViews = LoadUserViews(OverviewUserViewsFolder, ResourceItems.MainCombustionOverviewView1, ResourceItems.MainCombustionOverviewView2,
                ResourceItems.AdvancedKnockOverview1, ResourceItems.WaveformSamplingOverviewUserView1, ResourceItems.WaveformSamplingOverviewUserView2);
            mMonitorUserViews = LoadUserViews(MonitorUserViewsFolder, ResourceItems.MainMonitorUserView1, ResourceItems.DeviationMonitorUserView1,
                ResourceItems.TableAndSensorStatusMonitorUserView1, ResourceItems.AdvancedKnockMonitorUserView1);

            mCacheDatabaseCommand = new RelayCommand(ExecuteCacheDatabase, CanExecuteCacheDatabase);
            mCacheSecurityLibraryCommand = new RelayCommand(ExecuteCacheSecurityLibrary, CanExecuteCacheSecurityLibrary);
        }
        #endregion Constructors

        #region Command Methods
        private bool CanExecuteCacheDatabase(object parameter)
        {
            // A database loaded from the cache has no ".a2l" file beside it: it is cached already.
            return mIsCachingEnabled && parameter is string && File.Exists(Path.ChangeExtension((string)parameter, ".a2l"));
        }

        private void ExecuteCacheDatabase(object parameter)
        {
            CacheFile(DatabaseFolder, Path.ChangeExtension((string)parameter, ".a2l"), Path.GetFileName((string)parameter));
        }

        private bool CanExecuteCacheSecurityLibrary(object parameter)
        {
            // The cached library itself (loaded from the cache) is not cached again.
            return mIsCachingEnabled && parameter is string && File.Exists((string)parameter) && Path.GetFullPath((string)parameter) != CachedSecurityLibraryFile;
        }

        private void ExecuteCacheSecurityLibrary(object parameter)
        {
            CacheFile(SecurityLibraryFolder, (string)parameter, Path.GetFileName((string)parameter));
        }
        #endregion Command Methods

        #region Private Methods
        /// <summary>
        /// Each cache folder holds one file: the one cached last.
        /// </summary>
        private string GetCachedFile(string folder)
        {
            string directory = Path.Combine(mAppCacheDirectory, folder);
            return Directory.Exists(directory) ? Directory.GetFiles(directory).FirstOrDefault() : null;
        }

        private void CacheFile(string folder, string sourceFile, string cachedName)
        {
            string directory = Path.Combine(mAppCacheDirectory, folder);
            Directory.CreateDirectory(directory);
            foreach (string file in Directory.GetFiles(directory))
                File.Delete(file);

            File.Copy(sourceFile, Path.Combine(directory, cachedName));
        }

        /// <summary>
        /// The default views that BelvoRo.Core embeds (a missing resource is skipped), then every
        /// view file saved in the cache folder.
        /// </summary>
        private ObservableCollection<UserSettings> LoadUserViews(string folder, params ResourceItems[] defaultViews)
        {
            ObservableCollection<UserSettings> userViews = new ObservableCollection<UserSettings>();
            foreach (ResourceItems defaultView in defaultViews)
            {
                using (Stream stream = LECMAuxResourceManager.GetResourceStream(defaultView))
                {
                    if (stream != null)
                        userViews.Add(new UserSettings(stream));
                }
            }

            string directory = Path.Combine(mAppCacheDirectory, folder);
            if (Directory.Exists(directory))
            {
                foreach (string file in Directory.GetFiles(directory, "*.xml"))
                    userViews.Add(new UserSettings(file));
            }

            return userViews;
        }
        #endregion Private Methods
    }
}
