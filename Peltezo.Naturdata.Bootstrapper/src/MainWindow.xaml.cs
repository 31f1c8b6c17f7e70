/*
 * Updates an installed application from a window. On load, a background worker backs up the
 * install folder and then starts downloading the update package. When the download completes, the
 * zip is extracted and copied over the install folder, and if that fails the backup is copied
 * back. All status text and closing are marshalled to the UI thread through the Dispatcher. The
 * user cannot close the window. It closes only through SetDialogResult, which runs after
 * extraction, when a retry is declined, or when the worker fails. CopyDirectory never overwrites
 * the bootstrapper file.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Peltezo.Naturdata.Bootstrapper.Logging;
using Ionic.Zip;

namespace Peltezo.Naturdata.Bootstrapper
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = LocaleResources.WindowTitle;
            Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// Cancels every close while DialogResult is unset, so the user can't close the window
        /// mid-update; SetDialogResult sets a value first and so gets through.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!DialogResult.HasValue)
            {
                e.Cancel = true;
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The work runs off the UI thread so the window stays responsive, which is why every
            // UI change below goes through Dispatcher.Invoke.
            BackgroundWorker bgw = new BackgroundWorker();

            bgw.DoWork += (sender1, e1) =>
            {
                string downloadFolderPath = ProductHelper.GetTempFolderPath();
                if (!Directory.Exists(downloadFolderPath))
                {
                    Directory.CreateDirectory(downloadFolderPath);
                }

                // The backup has to finish before the download because a failed extract restores
                // from it; BackUpInstalledApp rethrows, so a failed backup skips the download and
                // ends in RunWorkerCompleted.
                BackUpInstalledApp();
                DownloadUpdateFile();
            };

            bgw.RunWorkerCompleted += (sender2, e2) =>
            {
                // Only exceptions thrown inside DoWork land here: folder creation, backup, or
                // starting the download. Failures of the download itself arrive in
                // DownloadFileCompleted.
                if (e2.Error != null)
                {
                    Logger.Error(e2.Error);
                    SetDialogResult(true);
                }
            };

            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Starts an asynchronous download and returns at once, so the rest of the update goes on
        /// in DownloadFileCompleted rather than in the caller.
        /// </summary>
        private void DownloadUpdateFile()
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += (object sender, DownloadProgressChangedEventArgs e) =>
                {
                    UpdateStatus(string.Format(LocaleResources.DownloadProgress, e.ProgressPercentage));
                };

                client.DownloadFileCompleted += (object sender, System.ComponentModel.AsyncCompletedEventArgs e) =>
                {
                    if (e.Error == null)
                    {
                        // Extraction runs in the completion callback, so it starts only after the
                        // package file has been written.
                        ExtractUpdateFiles();
                    }
                    else
                    {
                        Logger.Error(e.Error);

                        Dispatcher.Invoke(new Action(() =>
                        {
                            // Yes restarts the download from the beginning, called from the UI
                            // thread; No closes the updater without extracting anything.
                            if (MessageBox.Show(this, LocaleResources.NetworkProblem, LocaleResources.Error, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                DownloadUpdateFile();
                            }
                            else
                            {
                                SetDialogResult(true);
                            }
                        }), null);
                    }
                };
                string updateFileUrl = ProductHelper.GetUpdatePackageUrl();
                string tempFilePath = ProductHelper.GetUpdatePackagePath();


                Logger.Info("Download latest version url: " + updateFileUrl);
                Logger.Info("Temp download file path: " + tempFilePath);
                client.DownloadFileAsync(new Uri(updateFileUrl), tempFilePath);
            }

        }

        /// <summary>
        /// Unpacks the package into the extract folder, overwriting files already there, then
        /// copies that folder over the install folder. Any failure triggers a rollback, and in
        /// every case the temp folder is deleted and the window closed.
        /// </summary>
        private void ExtractUpdateFiles()
        {
            try
            {
                UpdateStatus(LocaleResources.ExtractProgress);
                using (ZipFile zip = ZipFile.Read(ProductHelper.GetUpdatePackagePath()))
                {
                    string extractFolderPath = ProductHelper.GetExtractFolderPath();
                    Logger.Info("Extract to folder: " + extractFolderPath);
                    zip.ExtractAll(extractFolderPath, ExtractExistingFileAction.OverwriteSilently);
                    string installFolderPath = ProductHelper.GetInstallFolderPath();
                    Logger.Info("Copy to install folder: " + installFolderPath);
                    CopyDirectory(extractFolderPath, installFolderPath);
                }
                UpdateStatus(LocaleResources.UpdatedSuccessfully);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The rollback overwrites every file that has a copy in the backup; files added by
                // the update that the backup lacks stay in place.
                RollbackInstalledApp();
            }
            finally
            {
                CompleteInstall();
                SetDialogResult(true);
            }
        }

        private void BackUpInstalledApp()
        {
            try
            {
                UpdateStatus(LocaleResources.BackingUp);
                string source = ProductHelper.GetInstallFolderPath();
                string destination = ProductHelper.GetBackUpFolderPath();
                Logger.Info("Backup source: " + source);
                Logger.Info("Backup dest: " + destination);
                CopyDirectory(source, destination);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the backup over the install folder and then deletes the backup. Errors are only
        /// logged, so nothing escapes back into the download completion callback.
        /// </summary>
        private void RollbackInstalledApp()
        {
			try{
				UpdateStatus(LocaleResources.RollingBack);
				string source = ProductHelper.GetBackUpFolderPath();
				string destination = ProductHelper.GetInstallFolderPath();
				Logger.Info("Rollback source: " + source);
				Logger.Info("Rollback dest: " + destination);
				CopyDirectory(source, destination);
				Directory.Delete(source,true);
            }
			catch(Exception ex){
				Logger.Error(ex);
			}
        }

        /// <summary>
        /// Deletes the temp folder recursively. A failure is only logged, because an exception here
        /// would skip the SetDialogResult call that follows it in the finally block.
        /// </summary>
        private void CompleteInstall()
        {
            try
            {
                Directory.Delete(ProductHelper.GetTempFolderPath(),true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Copies a folder tree recursively, overwriting files of the same name and leaving files
        /// that exist only in the destination untouched.
        /// </summary>
        private static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs = true)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                //do not override bootstrapper file
                if (file.Name.ToLower() != ProductHelper.APP_BOOTSTRAPPER_NAME.ToLower())
                {
                    string temppath = Path.Combine(destDirName, file.Name);
                    file.CopyTo(temppath, true);
                }
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    CopyDirectory(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Sets the status text on the UI thread and waits for it, because callers run on the
        /// worker thread or in download callbacks.
        /// </summary>
        private void UpdateStatus(String text)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                progressStatus.Text = text;
            }), null);
        }

        private void SetDialogResult(bool value)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // DialogResult is set before Close so that OnClosing finds a value and lets the
                // window close.
                DialogResult = value;
                Close();
            }), null);
        }
    }
}
