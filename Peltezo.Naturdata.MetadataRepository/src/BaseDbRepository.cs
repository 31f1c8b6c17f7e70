/*
 * Gives each metadata repository its shared plumbing: a fresh SQLite connection per call to the
 * user's database file, helpers to query, execute and bulk insert, and a download step that hands
 * a server list to a callback. Subclasses implement DropAndCreateTable and FetchDataFromServer;
 * most of them drop the table and then pass DownloadFile a callback that calls InsertBulk. The
 * static JSON handlers let list properties travel as text columns in both directions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Dapper;
using Newtonsoft.Json;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.MetadataRepository.FileStorage;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// Base of the metadata repositories: each keeps one table in the current user's metadata database
    /// (Metadata.db in the user's data folder) and refills it from the "&lt;Name&gt;.json" list of the metadata file store.
    /// List-valued columns are stored as JSON text (type handlers below); pass arrays, not lists, to "IN @ids".
    /// </summary>
    public abstract class BaseDbRepository<T> : IMetadataDbRepository<T>
    {
        public const string DatabaseFileName = "Metadata.db";

        private readonly ICurrentUser _currentUser;

        static BaseDbRepository()
        {
            // Dapper's handler registry is global, so these registrations apply to every
            // repository and query, whichever closed generic type runs this constructor first.
            SqlMapper.AddTypeHandler(new JsonListHandler<int>());
            SqlMapper.AddTypeHandler(new JsonListHandler<string>());
            SqlMapper.AddTypeHandler(new JsonListHandler<SpeciesListStructure>());
            SqlMapper.AddTypeHandler(new JsonListHandler<PurposeRoleStructure>());
            SqlMapper.AddTypeHandler(new JsonListHandler<SubActivityDefinitionStructure>());
        }

        protected BaseDbRepository(ICurrentUser currentUser)
        {
            if (currentUser == null)
            {
                throw new ArgumentNullException("currentUser");
            }
            _currentUser = currentUser;
        }

        public abstract void DropAndCreateTable();

        public abstract void FetchDataFromServer();

        protected SQLiteConnection CreateConnection()
        {
            // The folder is read from the current user on every call, so each query opens the
            // database of whoever is current at that moment.
            var file = Path.Combine(_currentUser.GetMetadata().Path, DatabaseFileName);
            // BinaryGUID stores Guid values as 16-byte blobs, and DateTimeKind=Utc marks the dates
            // read back as UTC.
            return new SQLiteConnection(string.Format("Data Source=\"{0}\";Version=3;BinaryGUID=True;DateTimeKind=Utc", file));
        }

        protected void DownloadFile<TDto>(string jsonFileName, Action<List<TDto>> onLoaded)
        {
            // A list file that deserializes to null still reaches the callback as an empty list,
            // so the table is created and left empty instead of the callback failing.
            onLoaded(new JsonFileRegistry(_currentUser).GetListFromStorage<TDto>(jsonFileName) ?? new List<TDto>());
        }

        /// <summary>Runs the statement once per item (mapped first when a map is given) in one transaction.</summary>
        protected void InsertBulk<TItem>(string sql, IEnumerable<TItem> items, Func<TItem, object> map = null)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // The statement runs once per element of the list, and ToList makes the
                    // mapping happen before execution. If any row fails, for example a duplicate
                    // key under a plain INSERT, Commit is never reached and disposing the
                    // transaction rolls back the rows already written.
                    connection.Execute(sql, items.Select(p => map == null ? (object)p : map(p)).ToList(), transaction);
                    transaction.Commit();
                }
            }
        }

        protected List<TResult> Query<TResult>(string sql, object param = null)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                return connection.Query<TResult>(sql, param).ToList();
            }
        }

        protected int Execute(string sql, object param = null)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                return connection.Execute(sql, param);
            }
        }

        private class JsonListHandler<TElement> : SqlMapper.TypeHandler<List<TElement>>
        {
            public override void SetValue(IDbDataParameter parameter, List<TElement> value)
            {
                parameter.DbType = DbType.String;
                parameter.Value = JsonConvert.SerializeObject(value ?? new List<TElement>());
            }

            public override List<TElement> Parse(object value)
            {
                // A NULL column (not a string) reads as "[]", and JSON "null" deserializes to
                // null, so both come back as an empty list, matching SetValue writing "[]" for a
                // null list.
                return JsonConvert.DeserializeObject<List<TElement>>(value as string ?? "[]") ?? new List<TElement>();
            }
        }
    }
}
