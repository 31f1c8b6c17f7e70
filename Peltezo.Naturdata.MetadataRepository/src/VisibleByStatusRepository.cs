/*
 * Rebuilds the local SQLite VisibleByStatus table from a downloaded file on each fetch from the
 * server. The table is dropped and recreated before the download starts, and the download callback
 * bulk-inserts the received records without any conversion.
 */
namespace Peltezo.Naturdata.MetadataRepository
{
    using System.Data.Common;
    using System.Data.SQLite;

    using Dapper;

    using Domain;
    using Domain.ApiContracts.Metadata;
    using Domain.Metadata;

    public class VisibleByStatusRepository : BaseDbRepository<VisibleByStatusStructure>,
        IVisibleByStatusRepository,
        IMetadataDbRepository<VisibleByStatusStructure>
    {
        public VisibleByStatusRepository(ICurrentUser currentUser)
            : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            var sql = @"DROP TABLE IF EXISTS VisibleByStatus";

            // VBSID is the key, so two records with the same Id would break the constraint, and
            // every row must supply Visible and Aktiv.
            var createSql = @"CREATE TABLE IF NOT EXISTS VisibleByStatus
                      (
                         VBSID                 int PRIMARY KEY,
                         VBSNavn               nvarchar(255) NULL,
                         Visible               bit NOT NULL,
                         Aktiv                 int NOT NULL,
                         Kriterie              nvarchar(255) NULL
                      )";
            using (SQLiteConnection connection = this.CreateConnection())
            {
                connection.Open();
                connection.Execute(sql);
                connection.Execute(createSql);
            }
        }

        public override void FetchDataFromServer()
        {
            this.DropAndCreateTable();
            this.DownloadFile<VisibleByStatusDto>("VisibleByStatuses.json", list =>
            {
                // Column and parameter names differ and are matched by position: Id fills VBSID,
                // Name fills VBSNavn, Active fills Aktiv and Criteria fills Kriterie.
                var sql = "INSERT INTO VisibleByStatus(VBSID, VBSNavn, Visible, Aktiv, Kriterie) VALUES(@Id, @Name, @Visible, @Active, @Criteria)";
                this.InsertBulk(sql, list, null);
            });
        }
    }
}
