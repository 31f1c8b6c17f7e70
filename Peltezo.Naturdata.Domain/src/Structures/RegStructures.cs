/*
 * Typed registration values for a sub-activity. Each class derives from RegStructureBase, which
 * supplies Id, RegIdentifier and RegDefinitionIdentifier, and adds the value fields of its kind.
 * Species16PointsRegStructure can be built from a SpeciesRegStructure together with its list of
 * RegPoint entries.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain
{
    public abstract class RegStructureBase
    {
        public Guid Id { get; set; }
        public int RegIdentifier { get; set; }
        public int RegDefinitionIdentifier { get; set; }
    }

    public class CodeRegStructure : RegStructureBase
    {
        public int CodeIdentifier { get; set; }
    }

    public class NumRegStructure : RegStructureBase
    {
        /// <summary>
        /// Nullable, so an empty numeric field stays distinct from 0.
        /// </summary>
        public double? Value { get; set; }
    }

    public class TextRegStructure : RegStructureBase
    {
        public string ValueText { get; set; }
    }

    public class NatTypRegStructure : RegStructureBase
    {
        public int NaturTypeIdentifier { get; set; }
        public int HabitatsPercentageOfCover { get; set; }
    }

    public class SpeciesRegStructure : RegStructureBase
    {
        public int SpeciesIdentifier { get; set; }
        public int? SpeciesRegTypeIdentifier { get; set; }
        public int? AreaCodeIdentifier { get; set; }
        public int? FrequencyCode { get; set; }
        public int? FrequencyOfMeasure { get; set; }
        public bool TemporaryIncompleted { get; set; }
    }

    public class Species16PointsRegStructure : RegStructureBase
    {
        /// <summary>
        /// AllPoints is set here rather than by a property initializer, so only this constructor
        /// and the copying one give it a value.
        /// </summary>
        public Species16PointsRegStructure()
        {
            AllPoints = new List<RegPoint>();
        }

        /// <summary>
        /// Copies the base fields and the species fields it shares with SpeciesRegStructure.
        /// AreaCodeIdentifier, FrequencyCode and FrequencyOfMeasure have no counterpart here and
        /// are not carried over, and SortOrder stays null. allPoints is stored as the same list
        /// instance, and a null speciesRegStructure throws NullReferenceException.
        /// </summary>
        public Species16PointsRegStructure(SpeciesRegStructure speciesRegStructure, List<RegPoint> allPoints)
        {
            Id = speciesRegStructure.Id;
            RegIdentifier = speciesRegStructure.RegIdentifier;
            RegDefinitionIdentifier = speciesRegStructure.RegDefinitionIdentifier;
            SpeciesIdentifier = speciesRegStructure.SpeciesIdentifier;
            SpeciesRegTypeIdentifier = speciesRegStructure.SpeciesRegTypeIdentifier;
            TemporaryIncompleted = speciesRegStructure.TemporaryIncompleted;
            AllPoints = allPoints;
        }

        public int SpeciesIdentifier { get; set; }
        public int? SpeciesRegTypeIdentifier { get; set; }
        public int? SortOrder { get; set; }
        public bool TemporaryIncompleted { get; set; }
        public List<RegPoint> AllPoints { get; set; }
    }

    public class RegPoint
    {
        public int ArtRegIdentifier { get; set; }
        public int Point { get; set; }
        public bool IsSelected { get; set; }
    }
}
