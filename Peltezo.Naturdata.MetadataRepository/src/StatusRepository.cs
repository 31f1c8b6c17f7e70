/*
 * Keeps a local SQLite Status table that is rebuilt from a downloaded JSON file and read back as
 * StatusStructure objects. FetchDataFromServer first drops and recreates the table, then passes
 * the downloaded list to InsertBulk, so the table is empty between those steps. GetAll and GetBy
 * each open their own connection, and Dapper maps columns to properties by name.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Dapper;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    public class StatusRepository : BaseDbRepository<StatusStructure>, IStatusRepository
    {
        public StatusRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                // Dropping first makes the IF NOT EXISTS create run every time, discarding all old
                // rows and any earlier column layout.
                connection.Execute("DROP TABLE IF EXISTS Status");
                connection.Execute(@"CREATE TABLE IF NOT EXISTS Status
                      (
                         Id                    int PRIMARY KEY,
                         Name                  nvarchar(50) NOT NULL,
                         IsEditable            bit NOT NULL,
                         IsApproved            bit NOT NULL,
                         HasRequiredData       bit NOT NULL,
                         AlternativeName       nvarchar(50) NULL,
                         AlternativeRule       nvarchar(50) NULL
                      )");
            }
        }

        public override void FetchDataFromServer()
        {
            // The table is cleared before the download starts, so if the download or insert fails
            // the table stays empty.
            DropAndCreateTable();

            DownloadFile<StatusDto>("Statuses.json", list =>
            {
                // The parameter names must match the StatusDto property names for Dapper to bind
                // them.
                var sql = @"INSERT INTO Status(Id, Name, IsEditable, IsApproved, HasRequiredData, AlternativeName, AlternativeRule) VALUES(@Id, @Name, @IsEditable, @IsApproved, @HasRequiredData, @AlternativeName, @AlternativeRule) ";
                InsertBulk(sql, list);
            });
        }

        public List<StatusStructure> GetAll()
        {
            var stm = @"SELECT * FROM Status";
            using (var connection = CreateConnection())
            {
                connection.Open();

                // Buffering reads every row into memory before the connection is disposed.
                var statuses = connection.Query<StatusStructure>(stm, buffered: true).ToList();
                return statuses;
            }
        }

        public StatusStructure GetBy(int id)
        {
            var stm = "SELECT * FROM Status WHERE Id = @Id";
            using (var connection = CreateConnection())
            {
                connection.Open();
                // If no row has this id, it yields the default value, which is null for a class.
                var status = connection.QueryFirstOrDefault<StatusStructure>(stm, new { Id = id });
                return status;
            }
        }
    }
}
