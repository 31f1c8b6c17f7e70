/*
 * Reads and saves typed lists under file names, and downloads files either whole or in parallel
 * chunks.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata.FileStorage
{
    public interface IFileRegistry
    {
        List<T> GetList<T>(string fileName);
        void SaveList<T>(List<T> list, string fileName);
        List<T> GetListFromStorage<T>(string fileName);
        void DownloadFile(string fileName, string savedFileName = "");
        /// <summary>
        /// Allows up to 16 connections by default; the optional progress callback receives two
        /// ints.
        /// </summary>
        void DownloadFileParallel(string fileName, int chunkSize, int maxConnections = 16, string savedFileName = "", System.Action<int, int> inProgress = null);
    }
}
