/*
 * Search request and result shapes. SearchCriterionStructure gathers free text, flags, paging, a
 * date period and lists of id filters. ActivitySearchResultStructure returns SearchResultStructure
 * rows together with a Total, and ActivityTreeNodeStructure nests nodes through Children. Criteria
 * can be cloned so that a copy may be changed on its own.
 */
using System;
using System.Collections.Generic;
using Lily.Extensions;

namespace Peltezo.Naturdata.Domain
{
    [Serializable]
    public class SearchCriterionStructure
    {
        public string SearchText { get; set; }
        public string JournalIdentifier { get; set; }
        public string WithInLocation { get; set; }
        public string LocationName { get; set; }
        public int ActivityId { get; set; }
        public bool SeasonSearchIndicator { get; set; }
        public bool IsUncleanSted { get; set; }
        public bool IsMissingStation { get; set; }
        public bool HasDocuments { get; set; }
        /// <summary>
        /// Page and PageSize default to 0 and stay 0 unless a caller sets them; nothing here
        /// enforces a minimum.
        /// </summary>
        public int Page { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// StartYear and FacetType are nullable, so unset differs from 0.
        /// </summary>
        public int? StartYear { get; set; }
        public int? FacetType { get; set; }
        /// <summary>
        /// Starts as an instance with both bounds null, so SearchPeriod.FromDateTime can be read
        /// without a null check.
        /// </summary>
        public SearchPeriodStructure SearchPeriod { get; set; } = new SearchPeriodStructure();
        /// <summary>
        /// Each filter list starts empty, and the three index lists further down hold strings
        /// rather than numbers.
        /// </summary>
        public List<int> SpeciesIds { get; set; } = new List<int>();
        public List<int> InventorIds { get; set; } = new List<int>();
        public List<int> NaturalTypeIds { get; set; } = new List<int>();
        public List<int> StatusIds { get; set; } = new List<int>();
        public List<int> PurposeIds { get; set; } = new List<int>();
        public List<int> MainAreaIds { get; set; } = new List<int>();
        public List<int> ALTypeIds { get; set; } = new List<int>();
        public List<int> AuthorityIds { get; set; } = new List<int>();
        public List<int> ProgramIds { get; set; } = new List<int>();
        public List<int> LocationIdStructures { get; set; } = new List<int>();
        public List<string> BiologicalStatusIndexes { get; set; } = new List<string>();
        public List<string> SpeciesIndexes { get; set; } = new List<string>();
        public List<string> StructuralIndexes { get; set; } = new List<string>();

        /// <summary>
        /// Passes the whole object, including SearchPeriod and the lists, to
        /// ObjectCopier.DeepClone; SearchPeriodStructure, the only custom type held, also carries
        /// the Serializable attribute.
        /// </summary>
        public SearchCriterionStructure Clone()
        {
            return ObjectCopier.DeepClone(this);
        }
    }

    [Serializable]
    public class SearchPeriodStructure
    {
        public DateTime? FromDateTime { get; set; }
        public DateTime? ToDateTime { get; set; }
    }

    public class SearchActivityOnViewCriterion
    {
        public ActivityState ActivityState { get; set; }
        public string Keyword { get; set; }
    }

    public class ActivitySearchResultStructure
    {
        /// <summary>
        /// Total is set independently of SearchResultStructures.Count, so the two need not agree.
        /// </summary>
        public int Total { get; set; }
        public List<SearchResultStructure> SearchResultStructures { get; set; } = new List<SearchResultStructure>();
    }

    public class SearchResultStructure
    {
        public int ActivityId { get; set; }
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        public string ParentProgramName { get; set; }
        public string AuthorityName { get; set; }
        public DateTime StartDateTime { get; set; }
        public string LocationName { get; set; }
        /// <summary>
        /// Inventors and SpeciesNames are single strings, not lists.
        /// </summary>
        public string Inventors { get; set; }
        public int NumberOfDoucments { get; set; }
        public string StatusName { get; set; }
        public string JournalNumber { get; set; }
        public string SpeciesNames { get; set; }
    }

    public class ActivityTreeNodeStructure
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ActivityTreeNodeType Type { get; set; }
        public int TotalActivities { get; set; }
        /// <summary>
        /// Nodes nest to any depth through Children, which starts empty.
        /// </summary>
        public List<ActivityTreeNodeStructure> Children { get; set; } = new List<ActivityTreeNodeStructure>();
    }

    public class RegistrationStructure
    {
    }
}
