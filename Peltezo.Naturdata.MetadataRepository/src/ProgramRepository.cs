/*
 * Holds programs and activity types in one local table, linked by ParentId. FetchDataFromServer
 * rebuilds the table from Programs.json. The readers return all rows, one row by Identifier, or
 * the active children of a parent, and DoesActiveChildExist counts those children without loading
 * them. Lists sort by SortOrder and then by Name.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>Programs and their activity types (children by ParentId; 0 = top program).</summary>
    public class ProgramRepository : BaseDbRepository<ProgramStructure>, IProgramRepository
    {
        /// <summary>
        /// The key is read as Identifier, and FetchDataFromServer fills that column from the DTO's
        /// Id.
        /// </summary>
        private const string Select = "SELECT Identifier, ParentId, Name, SortOrder, Active, HasStation, IsShape, IsLine, IsPoint, UseMainAreaGrouping, UseMainAreaTemplate, AllowedAuthorities FROM Program";

        public ProgramRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        /// <summary>
        /// AllowedAuthorities is a NOT NULL text column, so each downloaded program must supply a
        /// value for it.
        /// </summary>
        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS Program");
            Execute(@"CREATE TABLE IF NOT EXISTS Program
                      (
                         Identifier            int PRIMARY KEY,
                         ParentId              int NOT NULL,
                         Name                  nvarchar(255) NOT NULL,
                         SortOrder             int NOT NULL,
                         Active                bit NOT NULL,
                         HasStation            bit NOT NULL,
                         IsShape               bit NOT NULL,
                         IsLine                bit NOT NULL,
                         IsPoint               bit NOT NULL,
                         UseMainAreaGrouping   bit NOT NULL,
                         UseMainAreaTemplate   bit NOT NULL,
                         AllowedAuthorities    text NOT NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            // @Id is bound into the Identifier column; the other parameter names match their
            // columns.
            DownloadFile<ProgramDto>("Programs.json", list => InsertBulk(
                "INSERT INTO Program(Identifier, ParentId, Name, SortOrder, Active, HasStation, IsShape, IsLine, IsPoint, UseMainAreaGrouping, UseMainAreaTemplate, AllowedAuthorities) VALUES(@Id, @ParentId, @Name, @SortOrder, @Active, @HasStation, @IsShape, @IsLine, @IsPoint, @UseMainAreaGrouping, @UseMainAreaTemplate, @AllowedAuthorities)",
                list));
        }

        public List<ProgramStructure> GetAll()
        {
            // Name breaks ties between rows with the same SortOrder.
            return Query<ProgramStructure>(Select + " ORDER BY SortOrder, Name");
        }

        public ProgramStructure GetBy(int id)
        {
            return Query<ProgramStructure>(Select + " WHERE Identifier = @id", new { id }).FirstOrDefault();
        }

        public List<ProgramStructure> GetActiveChildren(int parentId)
        {
            // Inactive children are left out, whatever their parent.
            return Query<ProgramStructure>(Select + " WHERE ParentId = @parentId AND Active = 1 ORDER BY SortOrder, Name", new { parentId });
        }

        public bool DoesActiveChildExist(int parentId)
        {
            // COUNT(*) always yields exactly one row, which Single reads; true means at least one
            // active child.
            return Query<int>("SELECT COUNT(*) FROM Program WHERE ParentId = @parentId AND Active = 1", new { parentId }).Single() > 0;
        }
    }
}
