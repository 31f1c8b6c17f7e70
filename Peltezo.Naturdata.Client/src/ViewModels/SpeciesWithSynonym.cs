/*
 * Holds a species structure together with its DKName, LatinName and SortOrder values as one
 * bindable item with no behaviour of its own.
 */
using Microsoft.Practices.Prism.ViewModel;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class SpeciesWithSynonym : NotificationObject
    {
        public string DKName { get; set; }
        public string LatinName { get; set; }
        public int SortOrder { get; set; }

        public SpeciesStructure SpeciesStructure { get; set; }
    }
}
