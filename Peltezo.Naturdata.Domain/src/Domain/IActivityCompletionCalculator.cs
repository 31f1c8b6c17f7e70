/*
 * Computes completion for an activity or one of its sub-activities against its definition
 * structure. Every method also receives a visible-by-value repository and writes into a
 * caller-supplied CompletionCalculationResult instead of returning a result object.
 */
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Domain.Domain
{
    public interface IActivityCompletionCalculator
    {
        void CalculateActivityCompletion(
            Activity activity,
            ActivityDefinitionStructure activityDefinition,
            IVisibleByValueRepository vbvRepository,
            CompletionCalculationResult completionCalculationResult);

        void CalculateSubActivityCompletion(
            Activity activity,
            SubActivity subActivity,
            SubActivityDefinitionStructure subActivityDefinition,
            IVisibleByValueRepository vbvRepository,
            CompletionCalculationResult completionCalculationResult);

        /// <summary>
        /// Unlike the other two methods, this one returns an int in addition to filling the result
        /// object.
        /// </summary>
        int ValidateReferencedFieldsOfSubActivitiesAreChosen(
            Activity activity,
            ActivityDefinitionStructure activityDefinition,
            IVisibleByValueRepository vbvRepository,
            CompletionCalculationResult completionCalculationResult);
    }
}
