/*
 * Moves JSON list files between the metadata store, the user's data folder and memory. Lists can
 * be read straight from the store. A file can also be downloaded into the folder first, whole or
 * in ranged chunks, and then read with GetList. SaveList and SaveListAsLargeFile write lists back
 * to the same folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata.FileStorage;

namespace Peltezo.Naturdata.MetadataRepository.FileStorage
{
    /// <summary>
    /// JSON list files: read straight from the metadata file store (appSetting metadata:storeUrl) or downloaded to,
    /// saved in and read from the current user's data folder.
    /// </summary>
    public class JsonFileRegistry : IJsonFileRegistry
    {
        private readonly ICurrentUser _currentUser;

        public JsonFileRegistry(ICurrentUser currentUser)
        {
            if (currentUser == null)
            {
                throw new ArgumentNullException("currentUser");
            }
            _currentUser = currentUser;
        }

        private static Uri StorageUri(string fileName)
        {
            var baseUrl = ConfigurationManager.AppSettings["metadata:storeUrl"];
            // A base URL without a trailing slash would lose its last path segment when combined,
            // so a base ending in "/meta" would resolve files beside that folder instead of inside
            // it. A missing setting leaves baseUrl null and fails before any request is made.
            return new Uri(new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/"), fileName);
        }

        private string LocalFile(string fileName)
        {
            return Path.Combine(_currentUser.GetMetadata().Path, fileName);
        }

        public List<T> GetList<T>(string fileName)
        {
            var file = LocalFile(fileName);
            // A file that was never downloaded or saved reads as an empty list rather than
            // failing.
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(file, Encoding.UTF8)) : new List<T>();
        }

        public void SaveList<T>(List<T> list, string fileName)
        {
            File.WriteAllText(LocalFile(fileName), JsonConvert.SerializeObject(list), Encoding.UTF8);
        }

        public void SaveListAsLargeFile<T>(List<T> list, string fileName)
        {
            using (var writer = new StreamWriter(LocalFile(fileName), false, Encoding.UTF8))
            {
                // The serializer writes straight to the stream, so the whole JSON text is never
                // held as one string.
                JsonSerializer.CreateDefault().Serialize(writer, list);
            }
        }

        public List<T> GetListFromStorage<T>(string fileName)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return JsonConvert.DeserializeObject<List<T>>(client.DownloadString(StorageUri(fileName)));
            }
        }

        public void DownloadFile(string fileName, string savedFileName = "")
        {
            using (var client = new WebClient())
            {
                client.DownloadFile(StorageUri(fileName), LocalFile(string.IsNullOrEmpty(savedFileName) ? fileName : savedFileName));
            }
        }

        /// <summary>
        /// Downloads the file in ranges of chunkSize bytes, at most maxConnections at a time, reporting (chunks done, chunks).
        /// Without a known length the file is downloaded in one piece.
        /// </summary>
        public void DownloadFileParallel(string fileName, int chunkSize, int maxConnections = 16, string savedFileName = "", Action<int, int> inProgress = null)
        {
            var uri = StorageUri(fileName);
            var head = (HttpWebRequest)WebRequest.Create(uri);
            head.Method = "HEAD";
            long length;
            using (var response = head.GetResponse())
            {
                // ContentLength is -1 when the server sends no length, and the check below treats
                // that like a zero chunk size.
                length = response.ContentLength;
            }
            if (length <= 0 || chunkSize <= 0)
            {
                DownloadFile(fileName, savedFileName);
                return;
            }

            var target = LocalFile(string.IsNullOrEmpty(savedFileName) ? fileName : savedFileName);
            // This is ceiling division: 10,000 bytes in 4,096-byte chunks gives 3 chunks, covering
            // bytes 0-4095, 4096-8191 and 8192-9999, with the last one cut short by Math.Min.
            var chunks = (int)((length + chunkSize - 1) / chunkSize);
            var done = 0;
            var gate = new object();
            using (var output = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                // Sizing the file first lets each chunk land at its own offset in whatever order
                // the chunks finish.
                output.SetLength(length);
                Parallel.For(0, chunks, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, maxConnections) }, i =>
                {
                    var from = (long)i * chunkSize;
                    var request = (HttpWebRequest)WebRequest.Create(uri);
                    request.AddRange(from, Math.Min(length, from + chunkSize) - 1);
                    byte[] data;
                    using (var response = request.GetResponse())
                    using (var stream = response.GetResponseStream())
                    using (var buffer = new MemoryStream())
                    {
                        stream.CopyTo(buffer);
                        data = buffer.ToArray();
                    }
                    // Setting Position and writing must happen together, since all workers share
                    // one stream.
                    lock (gate)
                    {
                        output.Position = from;
                        output.Write(data, 0, data.Length);
                    }
                    // The count increments atomically, but the callbacks run on worker threads and
                    // can arrive out of order, so a report of 5 may come before one of 4.
                    inProgress?.Invoke(Interlocked.Increment(ref done), chunks);
                });
            }
        }
    }
}
