/*
 * Describes the state a search-criteria view model holds for finding activities. It holds the
 * selectable lists and the chosen item for each, plus text, id and date filters, flag filters,
 * index lists and paging. Most members have setters, so a view can bind both ways.
 * SearchCriterion, IsMainAreaEnabled and IsLocationEnabled are read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Infrastructure.Interfaces
{
    public interface ISearchActivityCriteriaViewModel
    {
        ObservableCollection<ProgramStructure> Programs { get; set; }

        ProgramStructure SelectedProgram { get; set; }

        ObservableCollection<ProgramStructure> ActivityTypes { get; set; }

        ObservableCollection<InventorStructure> Inventors { get; set; }

        ObservableCollection<AuthorityStructure> Authorities { get; set; }

        ObservableCollection<IdTextItemModel> Statuses { get; set; }

        ObservableCollection<NatureTypeStructure> NatureTypes { get; set; }

        string JournalIdentifier { get; set; }

        string WithInLocation { get; set; }

        /// <summary>
        /// ActivityId is nullable, so a search may carry no id.
        /// </summary>
        int? ActivityId { get; set; }

        bool IsUncleanSted { get; set; }

        bool IsMissingStation { get; set; }

        bool HasDocuments { get; set; }

        InventorStructure SelectedInventor { get; set; }

        RegistrationStructure SelectedRegistration { get; set; }

        ObservableCollection<SpeciesStructure> SelectedSpeciesList { get; set; }

        AuthorityStructure SelectedAuthority { get; set; }

        IdTextItemModel SelectedStatus { get; set; }

        NatureTypeStructure SelectedNatureType { get; set; }

        /// <summary>
        /// FromDate and ToDate are nullable, so either end of the date range may be left unset.
        /// </summary>
        DateTime? FromDate { get; set; }

        DateTime? ToDate { get; set; }

        /// <summary>
        /// Only a getter is in the contract, so callers can read the combined criterion but cannot
        /// set it through this interface.
        /// </summary>
        SearchCriterionStructure SearchCriterion { get; }

        bool IsMainAreaEnabled { get; }

        IdText SelectedMainArea { get; set; }

        List<string> BiologicalStatusIndexes { get; set; }

        List<string> SpeciesIndexes { get; set; }

        List<string> StructuralIndexes { get; set; }

        List<int> ALTypeIds { get; set; }

        string SelectedALTypeNames { get; set; }

        string LocationName { get; set; }

        bool IsLocationEnabled { get; }

        StedStructure SelectedLocation { get; set; }

        ObservableCollection<IdTextItemModel> PurposeItems { get; set; }

        /// <summary>
        /// RefreshUI is the only method here. Everything else is a property.
        /// </summary>
        void RefreshUI();

        /// <summary>
        /// Page and PageSize carry paging next to the filters.
        /// </summary>
        int Page { get; set; }

        int PageSize { get; set; }
    }
}
