/*
 * Keeps species in a local table rebuilt from Species.json. Before the rows are inserted, each
 * species' ancestor chain is worked out from the ParentId links in the downloaded list and stored
 * as ParentIds. The readers return one species, a set of species by id, or all species by Danish
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// Species with synonyms and species lists, the data the species search dialog searches in; ParentIds holds
    /// all ancestors (nearest first) following ParentId through the downloaded list.
    /// </summary>
    public class SpeciesRepository : BaseDbRepository<SpeciesStructure>, ISpeciesRepository
    {
        /// <summary>
        /// ParentIds, the synonyms and SpeciesLists are NOT NULL text columns, so each inserted row
        /// must supply a value for them.
        /// </summary>
        private const string Select = "SELECT Id, ParentId, ParentIds, TaxonomyID, DanishName, LatinName, DanishSynonyms, LatinSynonyms, SpeciesLists FROM Species";

        public SpeciesRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS Species");
            Execute(@"CREATE TABLE IF NOT EXISTS Species
                      (
                         Id                    int PRIMARY KEY,
                         ParentId              int NULL,
                         ParentIds             text NOT NULL,
                         TaxonomyID            int NULL,
                         DanishName            nvarchar(255) NULL,
                         LatinName             nvarchar(255) NULL,
                         DanishSynonyms        text NOT NULL,
                         LatinSynonyms         text NOT NULL,
                         SpeciesLists          text NOT NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            DownloadFile<SpeciesDto>("Species.json", list =>
            {
                // Grouping first stops ToDictionary from throwing on a duplicate Id in the file;
                // the first entry's ParentId wins.
                var parents = list.GroupBy(p => p.Id).ToDictionary(g => g.Key, g => g.First().ParentId);
                // Each row is projected so that ParentIds holds the computed ancestor list in
                // place of the DTO's own value; every other field passes through unchanged.
                InsertBulk("INSERT INTO Species(Id, ParentId, ParentIds, TaxonomyID, DanishName, LatinName, DanishSynonyms, LatinSynonyms, SpeciesLists) VALUES(@Id, @ParentId, @ParentIds, @TaxonomyID, @DanishName, @LatinName, @DanishSynonyms, @LatinSynonyms, @SpeciesLists)",
                    list, p => new { p.Id, p.ParentId, ParentIds = Ancestors(p.ParentId, parents), p.TaxonomyID, p.DanishName, p.LatinName, p.DanishSynonyms, p.LatinSynonyms, p.SpeciesLists });
            });
        }

        /// <summary>
        /// Follows parent links until there is no parent or an id repeats. With links 3→2, 2→1 and
        /// 1 with no parent, a species with ParentId 3 gets [3, 2, 1]. If 1 pointed back to 3, the
        /// walk stops after 1, because 3 is already in the list. A parent missing from the list is
        /// added and ends the walk. A null ParentId gives an empty list.
        /// </summary>
        private static List<int> Ancestors(int? parentId, Dictionary<int, int?> parents)
        {
            var ancestors = new List<int>();
            while (parentId.HasValue && !ancestors.Contains(parentId.Value))
            {
                ancestors.Add(parentId.Value);
                int? next;
                parentId = parents.TryGetValue(parentId.Value, out next) ? next : null;
            }
            return ancestors;
        }

        public SpeciesStructure GetBy(int id)
        {
            return Query<SpeciesStructure>(Select + " WHERE Id = @id", new { id }).FirstOrDefault();
        }

        public List<SpeciesStructure> GetBy(List<int> ids)
        {
            // The ids are passed as an array for the IN list; unknown ids are simply absent from
            // the result.
            return Query<SpeciesStructure>(Select + " WHERE Id IN @ids", new { ids = ids.ToArray() });
        }

        public List<SpeciesStructure> GetAll()
        {
            return Query<SpeciesStructure>(Select + " ORDER BY DanishName");
        }
    }
}
