/*
 * Answers location questions about the logged-in user and about shapes. Main areas and regions
 * come from the injected repositories, keyed by the municipality ID in the current user's
 * metadata. The containment tests parse WKT as SQL Server geometries with SRID 0 and return false,
 * instead of throwing, on empty or invalid shapes.
 */
using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.SqlServer.Types;
using System;
using System.Data.SqlTypes;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class LocationService : ILocationService
    {
        public const int SVANA = 1016318600;

        protected readonly IMainAreaRepository _mainAreaRepo;
        protected readonly IRegionRepository _regionRepo;
        
        public LocationService(IMainAreaRepository mainAreaRepo, IRegionRepository regionRepo)
        {
            _mainAreaRepo = mainAreaRepo;
            _regionRepo = regionRepo;
        }

        public MainAreaStructure GetMainAreaById(int id)
        {
            return _mainAreaRepo.GetBy(id);
        }
        
        /// <summary>
        /// Needs a logged-in user whose metadata has been set, because the municipality ID is read
        /// through ApplicationContext.Current.
        /// </summary>
        public RegionStructure GetRegionByUserAuthorityId()
        {
            var authorityId = ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID;
            return _regionRepo.GetSingle(RegionType.MunicipalityKode, authorityId);
        }

        public List<IdText> GetUserCollectionMainAreaIdTexts()
        {
            var authorityId = ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID;
            return _mainAreaRepo.GetUserCollectionIdTexts(MainAreaUsageType.Delomrade, authorityId);
        }

        /// <summary>
        /// First tries strict containment. If that fails, the shape still counts as within when
        /// GetIntersectionArea reports that all of its area lies inside the main area. The
        /// comparison with double.Epsilon requires the ratio to be 1 to full precision.
        /// </summary>
        public bool IsWithinMainArea(MainAreaStructure mainArea, string shapeWkt)
        {
            if (string.IsNullOrEmpty(shapeWkt))
            {
                return false;
            }

            var geomInput = SqlGeometry.STGeomFromText(new SqlChars(shapeWkt), 0);
            if (geomInput.STIsValid().IsFalse)
            {
                return false;
            }

            var mainAreaGeom = SqlGeometry.STGeomFromText(new SqlChars(mainArea.ShapeWkt), 0);
            if (mainAreaGeom.STIsValid().IsFalse)
            {
                return false;
            }

            if (mainAreaGeom.STContains(geomInput))
            {
                return true;
            }

            var ratio = GetIntersectionArea(mainArea.ShapeWkt, shapeWkt);
            return Math.Abs(ratio - 1.0) < double.Epsilon;
        }

        public bool IsWithinArea(string shapeWkt, string areaShapeWkt)
        {
            if (string.IsNullOrEmpty(shapeWkt) || string.IsNullOrEmpty(areaShapeWkt))
            {
                return false;
            }

            var geomInput = SqlGeometry.STGeomFromText(new SqlChars(shapeWkt), 0);
            var geomArea = SqlGeometry.STGeomFromText(new SqlChars(areaShapeWkt), 0);

            if (geomInput.STIsValid().IsFalse ||
                geomArea.STIsValid().IsFalse)
            {
                return false;
            }

            var contains = geomArea.STContains(geomInput);
            // STContains returns a SqlBoolean, which can be null; a null result counts as not
            // contained.
            return !contains.IsNull && contains.IsTrue;
        }

        /// <summary>
        /// Returns the share of the shape's area that lies inside the area shape, from 0 to 1. For
        /// example, a shape of area 200 that overlaps the area by 50 gives 0.25. Empty, invalid,
        /// disjoint or zero-area shapes, such as points and lines, give 0.
        /// </summary>
        private double GetIntersectionArea(string areaShapeWkt, string shapeWkt)
        {
            if (string.IsNullOrEmpty(shapeWkt) || string.IsNullOrEmpty(areaShapeWkt))
            {
                return 0.0;
            }

            var geomInput = SqlGeometry.STGeomFromText(new SqlChars(shapeWkt), 0);
            if (geomInput.STIsValid().IsFalse)
            {
                return 0.0;
            }

            var geomInputArea = geomInput.STArea().Value;

            var geomArea = SqlGeometry.STGeomFromText(new SqlChars(areaShapeWkt), 0);
            if (geomArea.STIsValid().IsFalse)
            {
                return 0.0;
            }

            if (!geomArea.STIntersects(geomInput))
            {
                return 0.0;
            }

            var intersection = geomArea.STIntersection(geomInput);
            var intersectArea = intersection.STArea().Value;
            return geomInputArea <= 0.0
                ? 0.0
                : intersectArea/geomInputArea;
        }
    }
}
