/*
 * Tells whether an edited sub-activity's registrations differ from its saved copy, so that only
 * changed sub-activities get a ChangeSubActivityRegsCommand. Registrations are compared by value,
 * ignoring their order and the ids the store and the server assign.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public static class RegChangesDetector
    {
        public static bool IsSubActivityHasRegChanges(SubActivityStructure edited, SubActivityStructure saved)
        {
            if (saved == null)
            {
                return true;
            }

            return Differ(edited.CodeRegStructures, saved.CodeRegStructures)
                || Differ(edited.NumRegStructures, saved.NumRegStructures)
                || Differ(edited.TextRegStructures, saved.TextRegStructures)
                || Differ(edited.NatTypeRegStructures, saved.NatTypeRegStructures)
                || Differ(edited.SpeciesRegStructures, saved.SpeciesRegStructures)
                || Differ(edited.Species16PointsRegStructures, saved.Species16PointsRegStructures);
        }

        private static bool Differ<T>(IEnumerable<T> edited, IEnumerable<T> saved) where T : RegStructureBase
        {
            return !Values(edited).SequenceEqual(Values(saved));
        }

        private static IEnumerable<string> Values<T>(IEnumerable<T> regs) where T : RegStructureBase
        {
            return (regs ?? Enumerable.Empty<T>()).Select(reg =>
            {
                var value = JObject.FromObject(reg);
                value.Descendants().OfType<JProperty>().Where(p => p.Name == "Id" || p.Name == "RegIdentifier" || p.Name == "ArtRegIdentifier").ToList().ForEach(p => p.Remove());
                return value.ToString(Formatting.None);
            }).OrderBy(v => v);
        }
    }
}
