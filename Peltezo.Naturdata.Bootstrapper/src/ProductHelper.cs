/*
 * Builds the updater's folder and file paths and decides whether a newer client version exists. On
 * first use of the class, the static constructor downloads a version string from the UpdateInfoUrl
 * setting. If that fails, the error is logged and the string stays empty, so GetLatestVersion
 * yields null and HasLatestVersion returns false. Company and app names come from the last two
 * segments of the root folder, and the other paths are built from them.
 */
using System;
using System.IO;
using System.Net;
using System.Configuration;
using System.Reflection;
using Peltezo.Naturdata.Bootstrapper.Logging;

namespace Peltezo.Naturdata.Bootstrapper
{
	public class ProductHelper
	{
		public const string APP_CLIENT_NAME = "Peltezo.Naturdata.Client.exe";
		public const string APP_BOOTSTRAPPER_NAME = "Peltezo.Naturdata.Bootstrapper.exe";

		private static string UpdateInfoContent = "";
		static ProductHelper()
		{
			try
			{
				string url = ConfigurationManager.AppSettings["UpdateInfoUrl"];
				using (WebClient client = new WebClient())
				{
					UpdateInfoContent = client.DownloadString(url);
					UpdateInfoContent = UpdateInfoContent.Replace("\r\n","").Replace("\n","").Replace("\r","");
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}
		}

		public static string GetTempFolderPath()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + 
					@"\Temp\" + GetCompanyName() + @"\" + GetAppName() + @"\";
		}

		public static string GetInstallFolderPath()
		{
            string commonProgramDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + GetCompanyName() + @"\" + GetAppName() + @"\";
            // The ProgramData location is used whenever it exists; otherwise the Program Files
            // path is returned without checking it.
            if (Directory.Exists(commonProgramDataPath))
            {
                return commonProgramDataPath;
            }
            return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\" + GetCompanyName() + @"\" + GetAppName() + @"\";
		}

		public static string GetDataFolderPath()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + GetAppName() + @"\";
		}

		public static string GetBackUpFolderPath()
		{
			return GetTempFolderPath() + @"BackUp\";
		}

		public static string GetExtractFolderPath()
		{
			return GetTempFolderPath() + @"Extract\";
		}

		public static string GetUpdatePackagePath()
		{
			return GetTempFolderPath() + GetUpdatePackageFileName();
		}

		public static bool HasLatestVersion()
		{
			Version currentVersion = GetCurrentVersion();
            Version latestVersion = GetLatestVersion();
			Logger.Info("Current verison" + currentVersion);
            Logger.Info("Latest verison" + latestVersion);
            return latestVersion != null && currentVersion < latestVersion;
		}

		private static Version GetCurrentVersion()
		{
			try
			{
				return AssemblyName.GetAssemblyName(GetAppExecutableFilePath()).Version;
			}
			catch
			{
				// A missing or unreadable client executable counts as 0.0, so any parsed remote
				// version above 0.0 counts as newer.
				return new Version();
			}
		}

		private static Version GetLatestVersion()
		{
			Version latestVersion;
			return Version.TryParse(UpdateInfoContent, out latestVersion) ? latestVersion : null;
		}

		public static string GetCompanyName()
		{
			// Removes the app segment and takes the parent folder's name, so a root of C:\A\B\
			// gives app B and company A.
			return new DirectoryInfo(GetRootFolder().Replace(GetAppName()+@"\","")).Name;
		}

        public static string GetAppName()
		{
			return new DirectoryInfo(GetRootFolder()).Name;
		}

		public static string GetAppExecutableFilePath()
		{
			string folderPath = String.Empty;
			try
			{
				folderPath = GetInstallFolderPath();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				folderPath = AppDomain.CurrentDomain.BaseDirectory;
			}
			return folderPath + APP_CLIENT_NAME;
		}

		public static string GetUpdatePackageUrl()
		{
			return ConfigurationManager.AppSettings["UpdatePackageUrl"];
		}

		private static string GetUpdatePackageFileName()
		{
			string updatePackageUrl = GetUpdatePackageUrl();
			// Takes the text after the last slash, so .../update.zip gives update.zip. With no
			// slash, LastIndexOf returns -1 and the whole value is returned.
			return updatePackageUrl.Substring(updatePackageUrl.LastIndexOf("/") + 1);
		}

		private static string GetRootFolder()
		{
            // When running from the project's bin output, a fixed root replaces the base directory
            // for deriving names.
            if(AppDomain.CurrentDomain.BaseDirectory.Contains(@"Peltezo.Naturdata.Bootstrapper\bin"))
            {
                return @"C:\ProgramData\Contoso\NaturApplDev 3.0\";
            }
			return AppDomain.CurrentDomain.BaseDirectory;
		}

	}
}
