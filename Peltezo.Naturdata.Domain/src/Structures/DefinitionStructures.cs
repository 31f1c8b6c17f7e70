/*
 * Definition tree for data entry. An ActivityDefinitionStructure, keyed by a program identifier,
 * holds sub-activity definitions, and each of those holds the registration definitions for its
 * fields. Flags, sort orders and limits on these classes describe display and input settings; the
 * classes only carry them and apply none.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain
{
    public class ActivityDefinitionStructure
    {
        public int ProgramIdentifier { get; set; }
        public string ProgramName { get; set; }
        public List<SubActivityDefinitionStructure> SubActivityDefinitionStructures { get; set; } = new List<SubActivityDefinitionStructure>();
    }

    /// <summary>
    /// The geometry flags IsShape, IsLine and IsPoint are independent bools; nothing here stops
    /// several of them from being true at once.
    /// </summary>
    public class SubActivityDefinitionStructure
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; }
        public int VBVID { get; set; }
        public bool MultiIndicator { get; set; }
        public bool GeographicallyLocatedIndicator { get; set; }
        public bool IsLocationRequired { get; set; }
        public bool IsDefaultCollapsed { get; set; }
        public bool IsShape { get; set; }
        public bool IsLine { get; set; }
        public bool IsPoint { get; set; }
        public List<RegDefinitionStructure> RegDefinitionStructures { get; set; } = new List<RegDefinitionStructure>();
    }

    /// <summary>
    /// RegTypeCode selects the registration kind. MinMeasure and MaxMeasure default to 0, so an
    /// unset range reads as 0 to 0. IsFrequency and IsPinpoint are nullable, so unset differs from
    /// false.
    /// </summary>
    public class RegDefinitionStructure
    {
        public int Identifier { get; set; }
        public string Name { get; set; }
        public RegType RegTypeCode { get; set; }
        public int VBVID { get; set; }
        public int CodeList { get; set; }
        public int SpeciesFrequencyListCode { get; set; }
        public int GroupIndicator { get; set; }
        public int SortOrder { get; set; }
        public bool MultiIndicator { get; set; }
        public bool OptionalIndicator { get; set; }
        public bool HidePctShareIndicator { get; set; }
        public bool IsNonEditable { get; set; }
        public bool? IsFrequency { get; set; }
        public bool? IsPinpoint { get; set; }
        public bool ShowAsCheckbox { get; set; }
        public bool IsMultiLine { get; set; }
        public string DefaultVal { get; set; }
        public string Unit { get; set; }
        public double MinMeasure { get; set; }
        public double MaxMeasure { get; set; }
    }
}
