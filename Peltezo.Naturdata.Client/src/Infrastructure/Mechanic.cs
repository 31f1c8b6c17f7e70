/*
 * One-time migration of per-user data from the old installer-configured data location into the
 * AppData folder. It stops early, with a debug log, when AppData is already in use, when
 * installer_specific.config or its DataLocation folder is missing, when the current user has no
 * subfolder there, or when the user metadata file is blank. Otherwise it copies each subfolder in
 * parallel, rewrites the matching users' paths, saves that metadata and copies the preference
 * file. Any exception is logged and swallowed, so the caller continues either way.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;
using IOPath = System.IO.Path;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public static class Mechanic
    {
        public static void CheckAndMoveDataFromOldLocationToAppData()
        {
            try
            {
                if (!AppConfigManager.Instance.IsFirstTimeUsingAppData)
                {
                    Logger.Current.Debug("Old data has been moved to AppData folder");
                    return;
                }

                var fileName = IOPath.Combine(ConfigurationHelper.ExecutionPath, "installer_specific.config");
                if (!File.Exists(fileName))
                {
                    Logger.Current.Debug("installer_specific.config does not exist. This is a clean installation from new build. Congrats!");
                    return;
                }

                var configFileMap = new ExeConfigurationFileMap { ExeConfigFilename = fileName };
                var configuration = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
                // Settings["DataLocation"] is null when the key is absent, so reading Value throws
                // and the exception lands in the catch below.
                var dataLocation = configuration.AppSettings.Settings["DataLocation"].Value;
                Logger.Current.Debug("Check data at: " + dataLocation);
                if (!Directory.Exists(dataLocation))
                {
                    Logger.Current.Debug("Data location folder does not exist. No more work!");
                    return;
                }

                var oldDataLocation = IOPath.Combine(dataLocation, Environment.UserName);
                var di = new DirectoryInfo(oldDataLocation);
                if (!di.Exists)
                {
                    Logger.Current.Debug($"Folder: {oldDataLocation} does not exist. No more work!");
                    return;
                }
                // The metadata file lies in the data location itself, not in the user's subfolder,
                // and its contents are parsed as JSON.
                var usermetafilePath = IOPath.Combine(dataLocation, "UserMetadata.xml");
                Logger.Current.Debug("Read all user metadata at: " + usermetafilePath);
                var usermetadata = File.ReadAllText(usermetafilePath);
                if (string.IsNullOrWhiteSpace(usermetadata))
                {
                    Logger.Current.Debug("There is no user metadata. No more work!");
                    return;
                }

                Logger.Current.Debug("Mechanic STARTS.");
                var users = JsonConvert.DeserializeObject<List<UserMetadata>>(usermetadata);
                var afterUpdatedUsers = new List<UserMetadata>();
                var appdata = AppConfigManager.Instance.DataLocation;
                // Each subfolder gets its own task, which copies it to a folder of the same name
                // under AppData. If a user's Path matches the old folder, ignoring case, the task
                // points that user at the new copy.
                var tasks = (from subdir in di.GetDirectories()
                    // move folder
                        select System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            var path = IOPath.Combine(appdata, subdir.Name);
                            Logger.Current.Debug($"Copying {subdir.FullName} to {path}");
                            subdir.FullName.Copy(path);

                            // update path
                            var user = users.FirstOrDefault(x => x.Path.Equals(subdir.FullName, StringComparison.InvariantCultureIgnoreCase));
                            if (user == null)
                            {
                                Logger.Current.Debug("Cannot find user metadata");
                                return;
                            }

                            user.Path = path;
                            Logger.Current.Debug($"Update path for user: {user.CommonName}");
                            // The tasks run concurrently and List is not thread-safe, so additions
                            // take a lock.
                            lock (afterUpdatedUsers)
                            {
                                afterUpdatedUsers.Add(user);
                            }
                        })).ToArray();

                // WaitAll rethrows any task failure as an AggregateException, which skips the
                // saving steps below.
                System.Threading.Tasks.Task.WaitAll(tasks);

                Logger.Current.Debug("Save updated user metadata");
                // Only users whose path matched a copied folder are written; users without a match
                // are left out of the new metadata file.
                File.WriteAllText(AppConfigManager.Instance.UserMetadataFile, JsonConvert.SerializeObject(afterUpdatedUsers, Formatting.Indented));

                Logger.Current.Debug("Copy user preference");
                // File.Copy without overwrite throws if the preference file already exists in
                // AppData.
                File.Copy(IOPath.Combine(oldDataLocation, "up.json"), AppConfigManager.Instance.UserPreferenceFile);
                
                Logger.Current.Debug("Mechanic DONE!");
            }
            catch (Exception ex)
            {
                Logger.Current.Error("Mechanic FAILED!", ex);
            }
        }
    }
}
