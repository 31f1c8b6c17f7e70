/*
 * Location operations: main area and region lookups, id-text main areas from the user collection,
 * and containment tests for WKT shapes.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Services
{
    public interface ILocationService
    {
        MainAreaStructure GetMainAreaById(int id);
        RegionStructure GetRegionByUserAuthorityId();
        List<IdText> GetUserCollectionMainAreaIdTexts();
        bool IsWithinMainArea(MainAreaStructure mainArea, string shapeWkt);
        bool IsWithinArea(string shapeWkt, string regionWkt);
    }
}
