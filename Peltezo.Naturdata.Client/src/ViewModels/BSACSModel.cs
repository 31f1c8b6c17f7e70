/*
 * Holds one set of condition scores and species counts for a survey or sub-survey, in a form that
 * WPF views can bind to. Instances are built through the two From factories, which copy values
 * from the stored result structures. The properties are plain auto-properties that raise no
 * notification when set, so anyone changing values in place must call RaiseChanged afterwards.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class BSACSModel : NotificationObject
    {
        /// <summary>
        /// Copied from the source structure by both factories, but RaiseChanged never raises a
        /// notification for it.
        /// </summary>
        public int Identifier { get; set; }

        public string Label { get; set; }

        public DateTime CalculatedAt { get; set; }

        /// <summary>
        /// The scores are nullable so that a value missing from the source stays null instead of
        /// becoming 0.
        /// </summary>
        public Nullable<double> BiologicalStatusIndex { get; set; }

        public Nullable<double> StructuralIndex { get; set; }

        public Nullable<double> SpeciesIndex { get; set; }

        public Nullable<int> TotalSpecies { get; set; }

        public Nullable<int> TotalSpeciesWinner { get; set; }

        public Nullable<int> ProblemSpecies { get; set; }

        public Nullable<int> SensitiveSpecies { get; set; }

        public Nullable<int> HighlySensitiveSpecies { get; set; }

        public Nullable<int> TotalIndicatorSpecies { get; set; }
        
        /// <summary>
        /// Notifies bound views about every displayed property in one batch, since the setters
        /// notify nothing. It covers all properties except Identifier.
        /// </summary>
        public void RaiseChanged()
        {
            RaisePropertyChanged(() => Label);
            RaisePropertyChanged(() => CalculatedAt);
            RaisePropertyChanged(() => BiologicalStatusIndex);
            RaisePropertyChanged(() => StructuralIndex);
            RaisePropertyChanged(() => SpeciesIndex);
            RaisePropertyChanged(() => TotalSpecies);
            RaisePropertyChanged(() => TotalSpeciesWinner);
            RaisePropertyChanged(() => ProblemSpecies);
            RaisePropertyChanged(() => SensitiveSpecies);
            RaisePropertyChanged(() => HighlySensitiveSpecies);
            RaisePropertyChanged(() => TotalIndicatorSpecies);
        }

        /// <summary>
        /// Builds a model from activity-level results, copying the identifier, the timestamp, all
        /// three indices and the species counts.
        /// </summary>
        public static BSACSModel From(ActivityBSACSStructure dto)
        {
            return new BSACSModel() 
            {
                Identifier = dto.Identifier, 
                CalculatedAt = dto.CalculatedAt,
                BiologicalStatusIndex = dto.BiologicalStatusIndex,
                StructuralIndex = dto.StructuralIndex,
                SpeciesIndex = dto.SpeciesIndex,
                TotalSpecies = dto.TotalSpecies,
                ProblemSpecies = dto.ProblemSpecies,
                SensitiveSpecies = dto.SensitiveSpecies,
                HighlySensitiveSpecies = dto.HighlySensitiveSpecies,
                TotalIndicatorSpecies = dto.TotalIndicatorSpecies
            };
        }

        /// <summary>
        /// Sub-activity results copy only the species index and the counts, so
        /// BiologicalStatusIndex and StructuralIndex stay null on this path.
        /// </summary>
        public static BSACSModel From(SubActivityBSACSStructure dto)
        {
            return new BSACSModel()
            {
                Identifier = dto.Identifier,
                CalculatedAt = dto.CalculatedAt,
                SpeciesIndex = dto.SpeciesIndex,
                TotalSpecies = dto.TotalSpecies,
                ProblemSpecies = dto.ProblemSpecies,
                SensitiveSpecies = dto.SensitiveSpecies,
                HighlySensitiveSpecies = dto.HighlySensitiveSpecies,
                TotalIndicatorSpecies = dto.TotalIndicatorSpecies
            };
        }
    }
}
