/*
 * Fetches a file to disk unless a non-empty copy is already present or a refresh is forced; both
 * download paths block the caller until the file is written, and the second uses HttpClient with a
 * two-hour timeout.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class DownloadHelper
	{
		public static void DownloadFile(string downloadFileUrl, string saveFileLocation, bool forceDownloadIfExists = false)
		{
			if (IsDownloaded(saveFileLocation) && !forceDownloadIfExists)
			{
				return;
			}

			using (var client = new WebClient())
			{
				client.DownloadFile(downloadFileUrl, saveFileLocation);
			}
		}

		public static void DownloadFileAsync(string downloadFileUrl, string saveFileLocation, bool forceDownloadIfExists = false)
		{
			if (IsDownloaded(saveFileLocation) && !forceDownloadIfExists)
			{
				return;
			}

			// Backslashes become forward slashes so that a path-style address still forms a valid
			// URL.
			var url = downloadFileUrl.Replace("\\", "/");
			using (var client = new HttpClient())
			{
				client.Timeout = TimeSpan.FromHours(2);
				var responseTask = client.GetAsync(url);

				// Wait synchronously rather than getting result via 
				// property accessor as we need to wrap in the using.
				responseTask.Wait();

				using (var result = responseTask.Result)
				{
					// A non-success status throws here, before the FileStream opens, so an
					// existing file is left untouched.
					result.EnsureSuccessStatusCode();

					using (var fStream = new FileStream(saveFileLocation, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						result.Content.CopyToAsync(fStream).Wait();
						fStream.Flush();
					}
				}

				GC.Collect();
			}
		}

		public static bool IsDownloaded(string saveFileLocation)
		{
			// A zero-length file counts as not downloaded, so an empty leftover is fetched again.
			return File.Exists(saveFileLocation) && new FileInfo(saveFileLocation).Length > 0;
		}
	}
}
