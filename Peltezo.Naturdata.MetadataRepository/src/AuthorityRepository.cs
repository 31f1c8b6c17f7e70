/*
 * Keeps the authorities list from Authorities.json in a local table and answers lookups by id, for
 * the whole list, for the writable ones, and for those with an area region. The full, writable and
 * area lists come back sorted by name. The reads return only Id and Name, so WritableAccess serves
 * only as a filter.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    public class AuthorityRepository : BaseDbRepository<AuthorityStructure>, IAuthorityRepository
    {
        public AuthorityRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS Authority");
            Execute(@"CREATE TABLE IF NOT EXISTS Authority
                      (
                         Id                    int PRIMARY KEY,
                         Name                  nvarchar(255) NOT NULL,
                         WritableAccess        bit NOT NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            // The DTOs are bound directly, so their Id, Name and WritableAccess properties feed
            // the parameters of the same names.
            DownloadFile<AuthorityDto>("Authorities.json", list => InsertBulk("INSERT INTO Authority(Id, Name, WritableAccess) VALUES(@Id, @Name, @WritableAccess)", list));
        }

        public List<AuthorityStructure> GetAll()
        {
            return Query<AuthorityStructure>("SELECT Id, Name FROM Authority ORDER BY Name");
        }

        public AuthorityStructure GetBy(int id)
        {
            return Query<AuthorityStructure>("SELECT Id, Name FROM Authority WHERE Id = @id", new { id }).FirstOrDefault();
        }

        public List<AuthorityStructure> GetBy(List<int> ids)
        {
            return Query<AuthorityStructure>("SELECT Id, Name FROM Authority WHERE Id IN @ids", new { ids = ids.ToArray() });
        }

        public List<AuthorityStructure> GetWritableAccessList()
        {
            // SQLite keeps the bit column as an integer 0 or 1, so the comparison uses 1.
            return Query<AuthorityStructure>("SELECT Id, Name FROM Authority WHERE WritableAccess = 1 ORDER BY Name");
        }

        /// <summary>The authorities whose area border is among the regions (the map search draws it).</summary>
        public List<IdText> GetMainAreaBorderAuthorityIdTexts()
        {
            // EXISTS keeps one row per authority even when it owns several area regions. Name is
            // aliased to Text to fill IdText, and the Region table is read from the same database
            // file.
            return Query<IdText>("SELECT a.Id, a.Name AS Text FROM Authority a WHERE EXISTS (SELECT 1 FROM Region r WHERE r.AuthorityId = a.Id AND r.Type = @type) ORDER BY a.Name",
                new { type = (int)RegionType.Area });
        }
    }
}
