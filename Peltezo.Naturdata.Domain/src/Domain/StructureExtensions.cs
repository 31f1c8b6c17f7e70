/*
 * Extensions that turn lists of structures into the activity aggregate's parts. Each treats a null
 * list as empty, and ThisOrNew replaces a Guid.Empty id with a fresh one. ToSubActivities and
 * ToInventors hand each structure to the Activity to add; the other builders return new lists for
 * the caller to keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Exceptions;

namespace Peltezo.Naturdata.Domain.Domain
{
    /// <summary>
    /// Builds the parts of the activity aggregate from their structures.
    /// </summary>
    public static class StructureExtensions
    {
        /// <summary>
        /// Guid.Empty becomes a new random Guid, and every such call yields a different one. Any
        /// other id is returned unchanged.
        /// </summary>
        public static Guid ThisOrNew(this Guid id)
        {
            return id == Guid.Empty ? Guid.NewGuid() : id;
        }

        public static DateTime? MinAsNull(this DateTime? value)
        {
            // DateTime.MinValue becomes null, null stays null, and any other value is returned as
            // it is.
            return value == DateTime.MinValue ? null : value;
        }

        public static int? ZeroAsNull(this int? value)
        {
            return value == 0 ? null : value;
        }

        /// <summary>
        /// Each structure's definition is looked up in activityDefinition, which must not be null.
        /// A missing definition throws MissingMetadataException mid-loop, and sub activities added
        /// before it stay added. The location is found by the structure's Location.ID, and an
        /// absent key gives the sub activity a null location.
        /// </summary>
        internal static void ToSubActivities(this IEnumerable<SubActivityStructure> structures, Activity activity, IDictionary<Guid, Location.Location> subLocations, ActivityDefinitionStructure activityDefinition)
        {
            foreach (var structure in structures ?? Enumerable.Empty<SubActivityStructure>())
            {
                var definition = activityDefinition.SubActivityDefinitionStructures.FirstOrDefault(d => d.Id == structure.SubActivityDefinitionIdentifier);
                if (definition == null)
                    throw new MissingMetadataException(typeof(SubActivityDefinitionStructure), structure.SubActivityDefinitionIdentifier);
                Location.Location location = null;
                if (structure.Location != null)
                    subLocations.TryGetValue(structure.Location.ID, out location);
                activity.AddSubActivity(structure, location, definition);
            }
        }

        internal static ParentActivity ToParentActivity(this ParentActivityStructure structure)
        {
            // A null structure gives a null parent rather than an exception.
            return structure == null ? null : new ParentActivity(structure.Id.ThisOrNew(), structure);
        }

        internal static void ToInventors(this IEnumerable<InventorStructure> structures, Activity activity)
        {
            foreach (var structure in structures ?? Enumerable.Empty<InventorStructure>())
                activity.AddInventor(structure);
        }

        internal static List<Document> ToDocuments(this IEnumerable<DocumentStructure> structures, Activity activity)
        {
            return (structures ?? Enumerable.Empty<DocumentStructure>()).Select(s =>
            {
                // The caller's structures are changed in place: their ActivityId and
                // LocalActivityId are overwritten with the activity's before each Document is
                // built.
                s.ActivityId = activity.Identifier;
                s.LocalActivityId = activity.Id;
                return new Document(s.Id.ThisOrNew(), s);
            }).ToList();
        }

        internal static List<ChildActivity> ToChildActivities(this IEnumerable<ChildActivityStructure> structures, Activity activity)
        {
            // ToList runs the projection at once, so each call makes new ChildActivity objects,
            // and a new Guid wherever an id was empty.
            return (structures ?? Enumerable.Empty<ChildActivityStructure>()).Select(s => new ChildActivity(s.Id.ThisOrNew(), s, activity)).ToList();
        }

        internal static List<ActivityBSACS> ToBSACSs(this IEnumerable<ActivityBSACSStructure> structures)
        {
            // ThisOrNew is applied only to the Guid id; every index and count is copied as it
            // stands.
            return (structures ?? Enumerable.Empty<ActivityBSACSStructure>()).Select(x => new ActivityBSACS(x.Id.ThisOrNew())
            {
                Identifier = x.Identifier,
                CalculatedAt = x.CalculatedAt,
                BiologicalStatusIndex = x.BiologicalStatusIndex,
                StructuralIndex = x.StructuralIndex,
                SpeciesIndex = x.SpeciesIndex,
                TotalSpecies = x.TotalSpecies,
                ProblemSpecies = x.ProblemSpecies,
                SensitiveSpecies = x.SensitiveSpecies,
                HighlySensitiveSpecies = x.HighlySensitiveSpecies,
                TotalIndicatorSpecies = x.TotalIndicatorSpecies
            }).ToList();
        }
    }
}
