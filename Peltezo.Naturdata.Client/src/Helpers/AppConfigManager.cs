/*
 * Single process-wide source of local paths and settings: the AppData root, the per-user folder,
 * offline map files, the activity image folder, the preference JSON and the SQLite connection
 * string. Initialize must run first. It sets DataLocation from the AppDataFolder setting (or
 * "NaturAppl") under the roaming ApplicationData folder, creates it, and decides
 * IsFirstTimeUsingAppData. Per-user members resolve through
 * GetDataLocationAndCreateIfNotExistsForLoggedInUser, which falls back to DataLocation until the
 * logged-in user has metadata, so their results change after login. Many getters create the folder
 * they return as a side effect of being read.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Configuration;
using Newtonsoft.Json;

using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Models;
using System.Collections.Concurrent;

namespace Peltezo.Naturdata.Client.Helpers
{
    /// <summary>
    /// A helper class to manage all local resource files
    /// </summary>
    public class AppConfigManager
    {
        /*
         * Implement singleton pattern
         */
        #region Singleton

        private static readonly Lazy<AppConfigManager> LazyInstance = new Lazy<AppConfigManager>(() => new AppConfigManager());
        /// <summary>
        /// The Lazy wrapper builds the single instance on first access. Its default thread-safety
        /// mode runs the constructor only once, even when several threads race.
        /// </summary>
        public static AppConfigManager Instance
        {
            get { return LazyInstance.Value; }
        }

        /// <summary>
        /// Using Private constructor 
        /// to prevent instantiation of this class from outside 
        /// see: Desing Pattern
        /// </summary>
        private AppConfigManager()
        {

        }

        #endregion


        /// <summary>
        /// Only Initialize sets this, so it reads false before Initialize has run.
        /// </summary>
        public bool IsFirstTimeUsingAppData { get; private set; }

        /// <summary>
        /// The initializer for AppConfigManager
        /// NOTE: The method has to be called before using this config class
        /// </summary>
        public void Initialize()
        {
            Logger.Current.Debug("AppConfigManager: Initializing ....");

            // A missing or blank AppDataFolder setting falls back to the fixed folder name below.
            string dataLocationFolder = ConfigurationManager.AppSettings["AppDataFolder"];
            if (string.IsNullOrWhiteSpace(dataLocationFolder))
            {
                dataLocationFolder = "NaturAppl";
            }

            // AppData folder
            this.DataLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), dataLocationFolder);

            // An existing folder still counts as first use when it holds no files and no
            // subfolders other than LogFiles. A folder containing only LogFiles gives true, while
            // one stray file gives false.
            DirectoryInfo dataLocationInfo = new DirectoryInfo(DataLocation);

            // Make sure the data location exists!
            if (dataLocationInfo.Exists)
            {
                // If you see no files in the DataLocation folder assume it is the first time used!
                IsFirstTimeUsingAppData = dataLocationInfo.GetFiles().Length == 0
                                                && dataLocationInfo.GetDirectories().Count(x => x.Name != "LogFiles") == 0;
                Logger.Current.Debug($"DataLocation folder has been created at: {DataLocation}");
            }
            else
            {
                // A folder that had to be created always counts as first use.
                dataLocationInfo.Create();
                this.IsFirstTimeUsingAppData = true;
                Logger.Current.Debug($"Create DataLocation at: {DataLocation}");
            }

            Logger.Current.Debug("Copy Partnerorganisationer file from installation folder to DataLocation");

            // Partner Organization file
            PartnerOrganizationFile = Path.Combine(DataLocation, "Partnerorganisationer.xml");

            // Get the UserMetadata.xml path
            UserMetadataFile = Path.Combine(DataLocation, "UserMetadata.xml");

            Logger.Current.Debug($"Check and create user metadata at:{UserMetadataFile}");

            Logger.Current.Debug("AppConfigManager: Initialized!");
        }

        /// <summary>
        /// The AppData folder for the application!
        /// For further info: see: http://stackoverflow.com/questions/3180534/where-do-i-put-a-io-file-so-it-doesnt-require-elevated-privileges
        /// </summary>
        public string DataLocation { get; private set; }

        /// <summary>
        /// The path to the partner organization file
        /// </summary>
        public string PartnerOrganizationFile { get; private set; }

        /// <summary>
        /// The path to the UserMetadata (related to Path column of IdentityProvider.csv)
        /// </summary>
        public string UserMetadataFile { get; private set; }

        /// <summary>
        /// Path to the folder that contains all mbtiles files (.mbtiles file extensions)
        /// </summary>
        public string OfflineMapFolderPath
        {
            get
            {
                // The folder sits inside the per-user location, so it is shared before login and
                // per user after. A missing OfflineMapFolder setting passes null to Path.Combine,
                // which throws.
                var folderPath = Path.Combine(GetDataLocationAndCreateIfNotExistsForLoggedInUser(),
                                              ConfigurationManager.AppSettings["OfflineMapFolder"]);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                return folderPath;
            }
        }

        public string BaseOfflineMapFilePath
        {
            get
            {
                // Resolved through OfflineMapFolderPath, so reading it also creates that folder.
                return Path.Combine(OfflineMapFolderPath, "base.mbtiles");
            }
        }

        public string OrtoOfflineMapFilePath
        {
            get
            {
                // Same folder as the base file. Only the file name differs.
                return Path.Combine(OfflineMapFolderPath, "orto.mbtiles");
            }
        }

        public string ActivityImagesFolderPath
        {
            get
            {
                // GenerateActivityImages and CleanUpActivityImages can take this folder. It is
                // created on every read when missing.
                var folderPath = Path.Combine(GetDataLocationAndCreateIfNotExistsForLoggedInUser(),
                                                "ActivityImages");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                return folderPath;
            }
        }

        public string BgImageMapFileName
        {
            get { return "danish_full_map.png"; }
        }

        public string BgImageMapFilePath
        {
            get
            {
                // Also creates the offline map folder through OfflineMapFolderPath.
                return Path.Combine(OfflineMapFolderPath, BgImageMapFileName);
            }
        }

        public string OfflineMapStorageUrl
        {
            get
            {
                // ConfigurationManager returns null when the key is missing.
                return ConfigurationManager.AppSettings["OfflineMapStorageUrl"];
            }
        }

        /// <summary>
        /// User preference file's path
        /// </summary>
        public string UserPreferenceFile
        {
            get
            {
                // Lives directly in DataLocation, not in the per-user folder, so every user of the
                // same Windows account shares one preference file.
                return Path.Combine(this.DataLocation, "up.json");
            }
        }

        /// <summary>
        /// A missing, blank or unreadable file yields a default UserPreference. Errors are logged,
        /// not thrown.
        /// </summary>
        public UserPreference GetUserPreference()
        {
            try
            {
                var file = this.UserPreferenceFile;
                if (!File.Exists(file))
                {
                    return new UserPreference();
                }

                // Read as UTF-16 to match the encoding StoreUserPreference writes with.
                var json = File.ReadAllText(file, Encoding.Unicode);
                if (string.IsNullOrWhiteSpace(json))
                {
                    return new UserPreference();
                }

                return JsonConvert.DeserializeObject<UserPreference>(json);
            }
            catch (Exception ex)
            {
                Logger.Current.Error("Cannot read user preference", ex);
                return new UserPreference();
            }
        }

        /// <summary>
        /// Rewrites the whole file as indented JSON. Failures are logged and swallowed, so callers
        /// cannot tell whether the save worked.
        /// </summary>
        public void StoreUserPreference(UserPreference up)
        {
            try
            {
                var json = JsonConvert.SerializeObject(up, Formatting.Indented);
                File.WriteAllText(this.UserPreferenceFile, json, Encoding.Unicode);
            }
            catch (Exception ex)
            {
                Logger.Current.Error("Cannot store user preference", ex);
            }
        }

        /// <summary>
        /// Get the path to the local identity provider list!
        /// </summary>
        public string GetLocalIdentityProviderListFile()
        {
            // Same path that Initialize stores in PartnerOrganizationFile, rebuilt from
            // DataLocation.
            return Path.Combine(this.DataLocation, "Partnerorganisationer.xml");
        }

        /// <summary>
        /// Returns the user's own data folder, creating it when missing. Before login, meaning no
        /// UserMetadata yet, it returns the shared DataLocation.
        /// </summary>
        public string GetDataLocationAndCreateIfNotExistsForLoggedInUser()
        {
            LoggedInUser loggedInUser = ApplicationContext.Current.LoggedInUser;

            if (loggedInUser.UserMetadata == null)
            {
                // Not logged in yet!
                return this.DataLocation;
            }

            string path = loggedInUser.UserMetadata.Path;

            // A logged-in user with a blank metadata path is a configuration error and stops the
            // caller.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ConfigurationErrorsException("Cannot create user metadata path with empty value. Mostly the ApplicationContext.Current.LoggedInUser was wrong");
            }

            if (!Directory.Exists(path))
            {
                Logger.Current.Debug($"Create data location for user: {loggedInUser.Username} at: {path}");
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Copies the template database from the install folder into the current user's data
        /// folder.
        /// </summary>
        public void CreateLocalDbIfNotExists(bool overwrite)
        {
            var destFileName = Path.Combine(GetDataLocationAndCreateIfNotExistsForLoggedInUser(), "NaturData.db");

            // The non-short-circuit | evaluates both sides, but the copy still happens only when
            // the file is missing or overwrite is requested.
            if (!File.Exists(destFileName) | overwrite)
            {
                var fileName = Path.Combine(Path.Combine(ConfigurationHelper.ExecutionPath, "Resources", "Db"), "NaturData.db");
                Logger.Current.Debug($"Copy database from: {fileName} to: {destFileName}");
                // overwrite is always true here, so a requested overwrite replaces the user's
                // existing database with the empty template.
                File.Copy(fileName, destFileName, overwrite: true);
            }
        }

        /// <summary>
        /// Returns the user's Documents folder, creating it when missing.
        /// </summary>
        public string EnsureDocumentsFolderForCurrentUser()
        {
            string documentsFolder = Path.Combine(GetDataLocationAndCreateIfNotExistsForLoggedInUser(), "Documents");

            if (!Directory.Exists(documentsFolder))
            {
                Logger.Current.Debug($"Create documents folder at: {documentsFolder}");
                Directory.CreateDirectory(documentsFolder);
            }

            return documentsFolder;
        }

        /// <summary>
        /// Build the connection string
        /// </summary>
        public string BuildConnectionString()
        {
            // Building the string makes sure the database file exists, so the first call after
            // login may copy the template.
            CreateLocalDbIfNotExists(overwrite: false);

            // Invariant culture keeps the path formatting independent of the OS locale.
            // BinaryGUID=True makes System.Data.SQLite store Guid values as binary.
            string connectionString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "data source=\"{0}\";Version=3;BinaryGUID=True",
                    Path.Combine(GetDataLocationAndCreateIfNotExistsForLoggedInUser(), "NaturData.db"));

            Logger.Current.Debug($"Connection string: {connectionString}");

            return connectionString;
        }

        #region Techuser

        public string CreateFolderForUser(string username)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                // Blank names are rejected here too, not only null.
                throw new ArgumentNullException("username");
            }

            var userFolder = Path.Combine(this.DataLocation, username.Replace("\\", "__"));
            if (!Directory.Exists(userFolder))
            {
                Directory.CreateDirectory(userFolder);
            }

            return userFolder;
        }

        #endregion
    }
}
