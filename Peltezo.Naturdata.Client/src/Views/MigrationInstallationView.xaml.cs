/*
 * Runs a forced upgrade as soon as the window loads. It reads an update-information text from the
 * configured URL and takes the installer address from its MIGRATION_URL line. It downloads that
 * installer asynchronously into a Migration folder under the data location, showing progress. It
 * then runs the old version's uninstaller, and after that the downloaded installer. Finally it
 * deletes the folder and closes with a DialogResult that tells whether both steps ran. The window
 * refuses to close until DialogResult is set; network failures ask Yes/No to retry. Callbacks
 * reach the UI through the Dispatcher, since download events may arrive off the UI thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;

namespace Peltezo.Naturdata.Client.Views
{
    /// <summary>
    /// Interaction logic for MigrationInstallationView.xaml
    /// </summary>
    public partial class MigrationInstallationView : Window
    {
        private const string WindowTitle = "NaturAppl opdaterer til en ny version";
        private const string RequireMigration = "Du skal trykke på Ja for at sikre opdatering til en ny version";
        private const string NetworkProblem = "Der opstod et netværksproblem. Vil du prøve igen?";
        private string _uninstallOldVersionFilePath;
        public MigrationInstallationView(string uninstallOldVersionFilePath)
        {
            InitializeComponent();
            Loaded += MigrationInstallationView_Loaded;
            _uninstallOldVersionFilePath = uninstallOldVersionFilePath;
            Title = WindowTitle;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closing is cancelled while DialogResult is unset, so the user cannot dismiss the
            // window. SetDialogResult and the No branch of the error prompt set it before calling
            // Close.
            if (!DialogResult.HasValue)
            {
                e.Cancel = true;
            }
        }

        private void MigrationInstallationView_Loaded(object sender, RoutedEventArgs e)
        {
            RunMigrationProcess();
        }

        private void RunMigrationProcess()
        {
            try
            {
                var updateInformationUrl = System.Configuration.ConfigurationManager.AppSettings["UpdatesInformationUrl"];
                using (WebClient client = new WebClient())
                {
                    var updateInfoContent = client.DownloadString(updateInformationUrl);
                    var downloadUrl = GetDownloadLatestFileUrl(updateInfoContent);

                    DownloadNewInstallVersion(downloadUrl);
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Error("RunMigrationProcess: ", ex);
                // Yes restarts the whole sequence, including re-reading the update information. No
                // ends the dialog with false.
                if (MessageBox.Show(this, NetworkProblem, "Fejl", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    RunMigrationProcess();
                }
                else
                {
                    DialogResult = false;
                    Close();
                }
            }
        }

        private string GetDownloadLatestFileUrl(string updateInfoContent)
        {
            // The first line starting with MIGRATION_URL wins. For example, "MIGRATION_URL =
            // <url>" loses the key, is trimmed to "= <url>", loses the '=', and is trimmed again
            // to "<url>". "MIGRATION_URL=<url>" gives the same result.
            string downloadUrlParam = updateInfoContent.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(s => s.StartsWith("MIGRATION_URL"));
            
            // With no MIGRATION_URL line, an empty string is returned.
            if(string.IsNullOrEmpty(downloadUrlParam))
                return string.Empty;

            return downloadUrlParam.Substring("MIGRATION_URL".Length).Trim().TrimStart('=').Trim();
        }

        private void DownloadNewInstallVersion(string downloadUrl)
        {
            using (WebClient client = new WebClient())
            {
                var migrationFolderPath = GetMigrationFolderPath();
                if (!Directory.Exists(migrationFolderPath))
                {
                    Directory.CreateDirectory(migrationFolderPath);
                }
                // The file name is the last segment of the URL path, so a path ending in
                // "/setup.exe" becomes "<data location>\Migration\setup.exe". This relies on the
                // trailing backslash from GetMigrationFolderPath.
                var outputFile = GetMigrationFolderPath() + Path.GetFileName(new Uri(downloadUrl).LocalPath);

                client.DownloadProgressChanged += (sender, e) =>
                {                
                    UpdateStatus(string.Format("Henter den seneste version - {0}%", e.ProgressPercentage));
                };
                // On a download error, Yes starts a fresh download and returns before cleanup. No
                // falls through with succeeded still false. On success, the installer runs only if
                // the uninstall step reported true.
                client.DownloadFileCompleted += (sender, e) =>
                {
                    bool succeeded = false;
                    if (e.Error != null)
                    {
                        Logger.Current.Error("RunUninstallOldVersion: ", e.Error);
                        if (MessageBox.Show(this, NetworkProblem, "Fejl", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            DownloadNewInstallVersion(downloadUrl);
                            return;
                        }
                    }
                    else if (RunUninstallOldVersion())
                    {
                        RunInstallNewVersion(outputFile);                    
                        succeeded = true;
                    }
                    // A failed folder delete is only logged, so the dialog still gets its result
                    // and closes.
                    try
                    {
                        Directory.Delete(migrationFolderPath, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Current.Error("RunUninstallOldVersion - DeleteMigrationFolder: ", ex);
                    }
                    SetDialogResult(succeeded);
                };

                // The download runs asynchronously, so this method returns at once. The completion
                // handler above finishes the process.
                client.DownloadFileAsync(new Uri(downloadUrl), outputFile);
            }            
        }

        private string GetMigrationFolderPath()
        {
            return Helpers.AppConfigManager.Instance.DataLocation + "\\Migration\\";
        }

        /// <summary>
        /// Starts the uninstaller and blocks until it exits. The uninstaller file still existing
        /// afterwards is taken as "not uninstalled": the user is told to press Yes and the step
        /// repeats. The method returns true once the file is gone. It returns false only when
        /// starting the process throws and the file is already missing.
        /// </summary>
        private bool RunUninstallOldVersion()
        {
            try
            {
                Logger.Current.Info("RunUninstallOldVersion");
                using (Process proc = Process.Start(_uninstallOldVersionFilePath))
                {
                    proc.WaitForExit();
                }
                if (File.Exists(_uninstallOldVersionFilePath))
                {
                    ShowMessage(RequireMigration);
                    return RunUninstallOldVersion();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Current.Error("RunUninstallOldVersion: ", ex);
                if (File.Exists(_uninstallOldVersionFilePath))
                {
                    ShowMessage(RequireMigration);
                    return RunUninstallOldVersion();
                }
                return false;
            }
        }

        /// <summary>
        /// Runs the downloaded installer and waits for it to exit. Success is judged by the Start
        /// menu shortcut from GetNewVersionFilePath existing. If the shortcut is missing, or the
        /// start throws, the user is prompted and the installer runs again.
        /// </summary>
        private void RunInstallNewVersion(string newInstallVersionFile)
        {
            try
            {
                using (Process proc = Process.Start(newInstallVersionFile))
                {
                    proc.WaitForExit();
                }
                if (!File.Exists(GetNewVersionFilePath()))
                {
                    ShowMessage(RequireMigration);
                    RunInstallNewVersion(newInstallVersionFile);
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Error("RunUninstallOldVersion: ", ex);
                ShowMessage(RequireMigration);
                RunInstallNewVersion(newInstallVersionFile);
            }
        }

        private void UpdateStatus(string text)
        {
            // Dispatcher.Invoke lets this run from the download callbacks; the caller blocks until
            // the text is set.
            Dispatcher.Invoke(new Action(() =>
            {
                progressStatus.Text = text;
            }));
        }

        private void SetDialogResult(bool value)
        {
            // DialogResult is set first, so OnClosing lets the following Close go through.
            Dispatcher.Invoke(new Action(() =>
            {
                DialogResult = value;
                Close();
            }));
        }

        private void ShowMessage(string message)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                MessageBox.Show(this, message);
            }));
        }

        private void ShutDownApp()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Stops the whole application, not just this window.
                System.Windows.Application.Current.Shutdown();
            }));
        }

        private string GetNewVersionFilePath()
        {
            // With AppDataFolder "X", the result is "<common Start menu>\Programs\X\X.lnk".
            string appName = System.Configuration.ConfigurationManager.AppSettings["AppDataFolder"];
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + "\\Programs\\" + appName + "\\" + appName + ".lnk";
        }

    }
}
