namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using System.Collections.Generic;
    using Domain;
    using Domain.ApiContracts.Exports;
    using Domain.ApiContracts;
    using Domain.ApiContracts.Observations;

    /// <summary>
    /// Turns UI search criteria into the service's activity search request.
    /// </summary>
    public static class SearchCriterionStructureExtension
    {
        /// <summary>
        /// True only when every server-side filter is empty, so the search can be filtered locally.
        /// </summary>
        public static bool CanOfflineFilter(this SearchCriterionStructure structure)
        {
            //ID
            //JournalNumber
            //WithinLocation
            //LocationName
            //SeasonSearch?
            //UncleanSted

            return  string.IsNullOrEmpty(structure.SearchText) 
                    && string.IsNullOrEmpty(structure.JournalIdentifier)
                    && string.IsNullOrEmpty(structure.WithInLocation)
                    && string.IsNullOrEmpty(structure.LocationName)
                    && structure.ActivityId == 0
                    && structure.SeasonSearchIndicator == false
                    && structure.IsUncleanSted == false
                    && structure.IsMissingStation == false
                    && structure.HasDocuments == false
                    && structure.SearchPeriod.FromDateTime == null
                    && !HasValue(structure.SpeciesIds)
                    && !HasValue(structure.InventorIds)
                    && !HasValue(structure.NaturalTypeIds)
                    && !HasValue(structure.StatusIds)
                    && !HasValue(structure.PurposeIds)
                    && !HasValue(structure.MainAreaIds)
                    && !HasValue(structure.ALTypeIds)
                    && !HasValue(structure.BiologicalStatusIndexes)
                    && !HasValue(structure.SpeciesIndexes)
                    && !HasValue(structure.StructuralIndexes)
                    && (structure.LocationIdStructures == null || structure.LocationIdStructures.Count == 0);
        }

        private static bool HasValue(List<int> list)
        {
            return list != null && list.Count > 0;
        }
        private static bool HasValue(List<string> list)
        {
            return list != null && list.Count > 0;
        }

        public static ActivitySearchRequest ToSearchRequest(this SearchCriterionStructure structure)
        {
            var request = new ActivitySearchRequest();
            request.Take = structure.PageSize;
            // Skip is the number of rows before the page: page 2 of size 50 gives 100.
            request.Skip = structure.Page*structure.PageSize;
            request.SearchText = structure.SearchText;
            // A zero or negative ActivityId sends no id filter at all.
            request.Ids = structure.ActivityId > 0 ? new List<int>() { structure.ActivityId } : null;
            request.AuthorityIds = structure.AuthorityIds;
            request.InventorIds = structure.InventorIds;
            request.JournalNumber = structure.JournalIdentifier;
            // The list is always made, even when WithInLocation is null or empty.
            request.ShapeWkts = new List<string>() { structure.WithInLocation };
            // Shapes are given in SRID 4326.
            request.ShapeSRId = 4326;
            request.LocationName = structure.LocationName;
            request.NatureTypeIds = structure.NaturalTypeIds;
            request.MainAreaIds = structure.MainAreaIds;
            request.ProgramIds = structure.ProgramIds;
            request.IsUncleanLocation = structure.IsUncleanSted;
            request.HasDocuments = structure.HasDocuments;
            request.SpeciesIds = structure.SpeciesIds;
            request.StatusIds = structure.StatusIds;
            request.PurposeIds = structure.PurposeIds;
            request.BiologicalStatusIndexes = structure.BiologicalStatusIndexes;
            request.SpeciesIndexes = structure.SpeciesIndexes;
            request.StructuralIndexes = structure.StructuralIndexes;
            request.SpeciesListTypeIds = structure.ALTypeIds;
            // Assumes SearchPeriod is set; a null period throws here.
            request.DateFrom = structure.SearchPeriod.FromDateTime;
            request.DateTo = structure.SearchPeriod.ToDateTime;
            request.StartYear = structure.StartYear;
            request.FacetType = structure.FacetType;

            return request;
        }

    }
}
