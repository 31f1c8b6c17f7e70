/*
 * Metadata repository for inventors. It can drop and recreate its table, insert or replace a
 * batch, and query by id, authority, person or owner.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IInventorRepository : IMetadataDbRepository<InventorStructure>
    {
        void DropAndCreateTable();
        void InsertOrReplace(List<InventorStructure> inventors);
        /// <summary>
        /// A single lookup needs both the id and the authority id, while the list overload takes
        /// ids alone.
        /// </summary>
        InventorStructure GetBy(int id, int authorityId);
        List<InventorStructure> GetBy(List<int> ids);
        List<InventorStructure> GetByAuthorityId(int authorityId);
        List<InventorStructure> GetByPersonId(int personId);
        List<int> GetOtherAuthorityIdsByPersonId(int personId, int ownerAuthorityId);
        List<InventorStructure> GetOwners(int ownerAuthorityId);
        /// <summary>
        /// Takes the owner person ids as well as the owner authority id, while GetOwners takes only
        /// the authority id.
        /// </summary>
        List<InventorStructure> GetOthers(List<int> ownerPersonIds, int ownerAuthorityId);
    }
}
