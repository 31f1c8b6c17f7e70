/*
 * Keeps the inventors list from Inventors.json in a local table, one row per registration keyed by
 * Identifier, and splits the rows by authority for lookups. FetchDataFromServer rebuilds the table
 * from the download and builds DisplayName along the way, while InsertOrReplace merges later rows
 * into it by Identifier. GetOwners and GetOthers work as a pair: the first returns the owner
 * authority's rows, the second other authorities' rows for persons the owner has not registered,
 * both ordered by DisplayName.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Inventors;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// Inventors (observers), one row per person and authority: the same person (PersonId) may be registered by
    /// several authorities; an authority's own rows are its owners, other authorities' rows the others.
    /// </summary>
    public class InventorRepository : BaseDbRepository<InventorStructure>, IInventorRepository
    {
        private const string Select = "SELECT Identifier, PersonId, AuthorityId, FirstName, LastName, DisplayName, Alias, CVR, CompanyName, Email, Telephone, EndDate FROM Inventor";

        /// <summary>
        /// This is prefixed with INSERT or with INSERT OR REPLACE, so the full download and later
        /// merges write exactly the same columns.
        /// </summary>
        private const string InsertSql = " INTO Inventor(Identifier, PersonId, AuthorityId, FirstName, LastName, DisplayName, Alias, CVR, CompanyName, Email, Telephone, EndDate) VALUES(@Identifier, @PersonId, @AuthorityId, @FirstName, @LastName, @DisplayName, @Alias, @CVR, @CompanyName, @Email, @Telephone, @EndDate)";

        public InventorRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS Inventor");
            Execute(@"CREATE TABLE IF NOT EXISTS Inventor
                      (
                         Identifier            int PRIMARY KEY,
                         PersonId              int NOT NULL,
                         AuthorityId           int NOT NULL,
                         FirstName             nvarchar(255) NULL,
                         LastName              nvarchar(255) NULL,
                         DisplayName           nvarchar(255) NULL,
                         Alias                 nvarchar(255) NULL,
                         CVR                   int NULL,
                         CompanyName           nvarchar(255) NULL,
                         Email                 nvarchar(255) NULL,
                         Telephone             nvarchar(50) NULL,
                         EndDate               datetime NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            // The drop makes this a full replacement. Because the insert below is a plain INSERT,
            // a repeated Id in the download rolls back the batch and leaves the table empty.
            DropAndCreateTable();
            // Each DTO is mapped to InventorStructure so the stored row matches what
            // InsertOrReplace writes. DisplayName joins the non-empty names with one space: "Anna"
            // and "Holm" give "Anna Holm", a missing last name gives just "Anna", and no names
            // give an empty string.
            DownloadFile<InventorItemDto>("Inventors.json", list => InsertBulk("INSERT" + InsertSql, list, p => new InventorStructure
            {
                Identifier = p.Id,
                PersonId = p.PersonId,
                AuthorityId = p.AuthorityId,
                FirstName = p.FirstName,
                LastName = p.LastName,
                DisplayName = string.Join(" ", new[] { p.FirstName, p.LastName }.Where(n => !string.IsNullOrEmpty(n))),
                Alias = p.Alias,
                CVR = p.Cvr,
                CompanyName = p.CompanyName,
                Email = p.Email,
                Telephone = p.Telephone,
                EndDate = p.EndDate
            }));
        }

        public void InsertOrReplace(List<InventorStructure> inventors)
        {
            // A row whose Identifier already exists is replaced whole, including its AuthorityId;
            // new Identifiers are added.
            InsertBulk("INSERT OR REPLACE" + InsertSql, inventors);
        }

        public InventorStructure GetBy(int id, int authorityId)
        {
            // Identifier alone is the key, so the authority test can only turn a row that belongs
            // to another authority into null.
            return Query<InventorStructure>(Select + " WHERE Identifier = @id AND AuthorityId = @authorityId", new { id, authorityId }).FirstOrDefault();
        }

        public List<InventorStructure> GetBy(List<int> ids)
        {
            // Unlike the single lookup, this one does not filter by authority.
            return Query<InventorStructure>(Select + " WHERE Identifier IN @ids", new { ids = ids.ToArray() });
        }

        public List<InventorStructure> GetByAuthorityId(int authorityId)
        {
            return Query<InventorStructure>(Select + " WHERE AuthorityId = @authorityId ORDER BY DisplayName", new { authorityId });
        }

        public List<InventorStructure> GetByPersonId(int personId)
        {
            return Query<InventorStructure>(Select + " WHERE PersonId = @personId", new { personId });
        }

        public List<int> GetOtherAuthorityIdsByPersonId(int personId, int ownerAuthorityId)
        {
            // DISTINCT gives each other authority once, even when it holds several rows for the
            // person.
            return Query<int>("SELECT DISTINCT AuthorityId FROM Inventor WHERE PersonId = @personId AND AuthorityId <> @ownerAuthorityId", new { personId, ownerAuthorityId });
        }

        public List<InventorStructure> GetOwners(int ownerAuthorityId)
        {
            return GetByAuthorityId(ownerAuthorityId);
        }

        /// <summary>Other authorities' inventors who are not already among the owner authority's persons.</summary>
        public List<InventorStructure> GetOthers(List<int> ownerPersonIds, int ownerAuthorityId)
        {
            // There is no DISTINCT by person, so someone registered by two other authorities
            // appears twice, once per row. For example, owner 7 with owner persons [3] excludes
            // all of authority 7's rows and every row of person 3.
            return Query<InventorStructure>(Select + " WHERE AuthorityId <> @ownerAuthorityId AND PersonId NOT IN @ownerPersonIds ORDER BY DisplayName",
                new { ownerAuthorityId, ownerPersonIds = ownerPersonIds.ToArray() });
        }
    }
}
