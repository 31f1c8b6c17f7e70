/*
 * Place metadata in a table that can be dropped and recreated, filled in bulk from either
 * StedStructure or LocationDto lists.
 */
using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface ILocationRepository : IMetadataDbRepository<StedStructure>
    {
        void DropAndCreateTable();
        void InsertBulk(List<StedStructure> locations);
        void InsertBulk(List<LocationDto> locations);
        /// <summary>
        /// Returns at most maxItems results; programId may be null, and geomTypes holds plain ints
        /// rather than GeomType values.
        /// </summary>
        List<StedStructure> Search(int maxItems, string keyword, int? programId, List<int> geomTypes);
        /// <summary>
        /// The return type is nullable, so callers handle the case where there is no time.
        /// </summary>
        DateTime? GetLastUpdatedAt();
    }
}
