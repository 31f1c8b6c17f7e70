/*
 * Keeps purposes in a local table that FetchDataFromServer rebuilds from Purposes.json, and GetAll
 * returns them in SortOrder.
 */
using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// Purposes are only downloaded and read back here, with no lookup by id.
    /// </summary>
    public class PurposeRepository : BaseDbRepository<PurposeStructure>, IPurposeRepository
    {
        public PurposeRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS Purpose");
            // PurposeRoles is NOT NULL text, so each downloaded purpose must carry a value for it.
            Execute(@"CREATE TABLE IF NOT EXISTS Purpose
                      (
                         Id                    int PRIMARY KEY,
                         Name                  nvarchar(255) NOT NULL,
                         SortOrder             int NOT NULL,
                         PurposeRoles          text NOT NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            DownloadFile<PurposeDto>("Purposes.json", list => InsertBulk("INSERT INTO Purpose(Id, Name, SortOrder, PurposeRoles) VALUES(@Id, @Name, @SortOrder, @PurposeRoles)", list));
        }

        public List<PurposeStructure> GetAll()
        {
            // No tie-breaker is given, so purposes with the same SortOrder come back in the order
            // the database returns them.
            return Query<PurposeStructure>("SELECT Id, Name, SortOrder, PurposeRoles FROM Purpose ORDER BY SortOrder");
        }
    }
}
