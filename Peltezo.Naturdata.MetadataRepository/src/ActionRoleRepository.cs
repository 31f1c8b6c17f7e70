/*
 * Maintains the ActionRole table in the client database. FetchDataFromServer rebuilds the table
 * and fills it with the list DownloadFile reads from ActionRoles.json, and the query methods read
 * it back. Rows carry a RoleName column that ActionRoleStructure lacks, so the role serves only as
 * a filter in GetByRoleNames.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>Workflow actions (from status → to status) and the role allowed to take each.</summary>
    public class ActionRoleRepository : BaseDbRepository<ActionRoleStructure>, IActionRoleRepository
    {
        public ActionRoleRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            // Dropping first removes every earlier row, so each fetch replaces the table contents
            // instead of adding to them.
            Execute("DROP TABLE IF EXISTS ActionRole");
            Execute(@"CREATE TABLE IF NOT EXISTS ActionRole
                      (
                         ActionID              int NOT NULL,
                         ActionName            nvarchar(255) NULL,
                         FromStatusID          int NOT NULL,
                         ToStatusID            int NOT NULL,
                         ToStatusName          nvarchar(255) NULL,
                         RoleName              nvarchar(255) NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            // The bulk insert runs inside DownloadFile's callback, with the downloaded list as its
            // parameter source.
            DownloadFile<ActionRoleDto>("ActionRoles.json", list => InsertBulk(
                "INSERT INTO ActionRole(ActionID, ActionName, FromStatusID, ToStatusID, ToStatusName, RoleName) VALUES(@ActionId, @ActionName, @FromStatusId, @ToStatusId, @ToStatusName, @RoleName)", list));
        }

        public ActionRoleStructure GetBy(int id)
        {
            // With no key and no ORDER BY, several rows may share an ActionID; FirstOrDefault
            // returns one of them, or null when none match.
            return Query<ActionRoleStructure>("SELECT * FROM ActionRole WHERE ActionID = @id", new { id }).FirstOrDefault();
        }

        public List<ActionRoleStructure> GetByRoleNames(List<string> rolesNames)
        {
            // The list is passed as an array for the IN parameter; a null rolesNames throws
            // NullReferenceException at ToArray before any query runs.
            return Query<ActionRoleStructure>("SELECT * FROM ActionRole WHERE RoleName IN @rolesNames", new { rolesNames = rolesNames.ToArray() });
        }
    }
}
