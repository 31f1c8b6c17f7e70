/*
 * Rebuilds the local SQLite Taxonomy table from a downloaded taxonomy file. FetchDataFromServer
 * drops and recreates the table, then passes the file name to the base DownloadFile, whose
 * callback bulk-inserts the received records, so each fetch replaces earlier rows instead of
 * merging with them.
 */
namespace Peltezo.Naturdata.MetadataRepository
{
    using System.Data.Common;
    using System.Data.SQLite;

    using Dapper;

    using Peltezo.Naturdata.Domain;
    using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
    using Peltezo.Naturdata.Domain.Metadata;

    public class TaxonomyRepository : BaseDbRepository<TaxonomyStructure>,
        ITaxonomyRepository,
        IMetadataDbRepository<TaxonomyStructure>
    {
        public TaxonomyRepository(ICurrentUser currentUser)
            : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            var sql = @"DROP TABLE IF EXISTS Taxonomy";

            // Id is the primary key, so two downloaded entries with the same Id would break the
            // key constraint during the insert.
            var createSql = @"CREATE TABLE IF NOT EXISTS Taxonomy
                      (
                         Id                      int PRIMARY KEY,
                         Name                    nvarchar(255) NOT NULL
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
            this.DownloadFile<TaxonomyDto>("Taxonomies.json", taxonomyDtos =>
            {
                var sqlQuery = "INSERT INTO Taxonomy(Id, Name) VALUES(@Id, @Name)";

                // No conversion function is given, so @Id and @Name bind to the downloaded items'
                // own properties.
                this.InsertBulk(sqlQuery, taxonomyDtos, null);
            });
        }
    }
}
