/*
 * Answers the place combo box's search by passing each request straight to the location
 * repository.
 */
using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>The place search of the place combo box over the downloaded places.</summary>
    public class StedMetadataManager
    {
        private readonly ILocationRepository _locationRepository;

        public StedMetadataManager(ILocationRepository locationRepository)
        {
            _locationRepository = locationRepository;
        }

        /// <summary>
        /// The arguments go through unchanged, so max, the keyword match and the filters are all
        /// handled by ILocationRepository.Search.
        /// </summary>
        public IEnumerable<StedStructure> Search(int max, string keyword, int? programId, List<int> geomTypes)
        {
            return _locationRepository.Search(max, keyword, programId, geomTypes);
        }
    }
}
