/*
 * Copies a directory tree recursively: files at each level overwrite same-named files at the
 * destination, then each subdirectory is created and copied, unless it already exists there, in
 * which case it is skipped whole.
 */
using System;
using System.IO;
using System.Linq;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class DirectoryExtensions
	{
		public static void Copy(this string sourceDirectory, string destinationDirectory)
		{
			if (!Directory.Exists(destinationDirectory))
			{
				Directory.CreateDirectory(destinationDirectory);
			}

			Directory.GetFiles(sourceDirectory).ToList().ForEach(f =>
			{
				var newFile = Path.Combine(destinationDirectory, new FileInfo(f).Name);
				File.Copy(f, newFile, true);
			});

			Directory.GetDirectories(sourceDirectory)
				.Where(x => !x.Equals(destinationDirectory, StringComparison.OrdinalIgnoreCase)).ToList().ForEach(
					d =>
					{
						var directoryInfo = new DirectoryInfo(d);
						var newDirectoryPath = Path.Combine(destinationDirectory, directoryInfo.Name);

						if (Directory.Exists(newDirectoryPath))
						{
							return;
						}

						Directory.CreateDirectory(newDirectoryPath);
						Copy(d, newDirectoryPath);
					});
		}
	}
}
