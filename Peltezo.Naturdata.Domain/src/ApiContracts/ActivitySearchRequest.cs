/*
 * Describes an activity search. Paging, free text and sorting come from SearchRequest, and each
 * added property narrows the result by ids, names, dates, indexes or shapes. If the object goes
 * through UrlHelper.ToQueryString, null filters are left out and each list element becomes its own
 * name=value pair.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts
{
    public class ActivitySearchRequest : SearchRequest
	{
        public List<int> Ids { get; set; }
        public int? FromId { get; set; }

        public bool IsUncleanLocation { get; set; }


        public bool HasDocuments { get; set; }

        public string JournalNumber { get; set; }

        public string LocationName { get; set; }

        public string SpeciesName { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public int? StartYear { get; set; }

        public int? FacetType { get; set; }

        public List<int> ProgramIds { get; set; }

        public List<int> AuthorityIds { get; set; }

        public List<int> InventorIds { get; set; }

        public List<int> PurposeIds { get; set; }

        public List<int> StatusIds { get; set; }

        public List<int> NatureTypeIds { get; set; }

        public List<int> SpeciesIds { get; set; }

        public List<int> SpeciesListTypeIds { get; set; }

        public List<int> MainAreaIds { get; set; }

       
        public List<string> BiologicalStatusIndexes { get; set; }

        public List<string> SpeciesIndexes { get; set; }

        public List<string> StructuralIndexes { get; set; }

        public List<string> ShapeWkts { get; set; }

        /// <summary>
        /// ShapeSRId is not nullable, so it defaults to 0. Like IsUncleanLocation and HasDocuments,
        /// it is therefore always written when the request is turned into a query string.
        /// </summary>
        public int ShapeSRId { get; set; }

        public bool IncludeShape { get; set; }
    }
}
