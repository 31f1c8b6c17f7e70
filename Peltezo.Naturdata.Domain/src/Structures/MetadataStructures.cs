/*
 * Lookup records used as client metadata: codes, authorities, taxonomies, programs, species,
 * statuses, workflow actions, visibility rules, areas, regions, purposes and places. The file also
 * holds the ClientMetadata version record and per-user map settings. Several simple lookups
 * inherit Id and Name from IdNameStructure and add only their own extras. The classes carry data
 * only; repositories such as ActionRoleRepository fill them from local tables.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain
{
    /// <summary>
    /// Shared Id and Name base. CodeStructure, AuthorityStructure and TaxonomyStructure add
    /// nothing, so they differ only by type, which lets a repository such as ITaxonomyRepository be
    /// typed per kind.
    /// </summary>
    public class IdNameStructure
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class CodeStructure : IdNameStructure
    {
    }

    public class AuthorityStructure : IdNameStructure
    {
    }

    public class TaxonomyStructure : IdNameStructure
    {
    }

    /// <summary>
    /// Uses DisplayName instead of Name, so it does not derive from IdNameStructure.
    /// </summary>
    public class NatureTypeStructure
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Programs form a tree through Children, while ParentId repeats the link as a plain int that
    /// nothing keeps in step; AllowedAuthorities holds authority ids, and both lists start empty.
    /// </summary>
    public class ProgramStructure
    {
        public int Identifier { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public bool Active { get; set; }
        public bool HasStation { get; set; }
        public bool IsShape { get; set; }
        public bool IsLine { get; set; }
        public bool IsPoint { get; set; }
        public bool UseMainAreaGrouping { get; set; }
        public bool UseMainAreaTemplate { get; set; }
        public List<int> AllowedAuthorities { get; set; } = new List<int>();
        public List<ProgramStructure> Children { get; set; } = new List<ProgramStructure>();
    }

    /// <summary>
    /// ParentId holds one parent and ParentIds a list of them, with no code aligning the two;
    /// TaxonomyID is nullable and the synonym lists start empty.
    /// </summary>
    public class SpeciesStructure
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public List<int> ParentIds { get; set; } = new List<int>();
        public int? TaxonomyID { get; set; }
        public string DanishName { get; set; }
        public string LatinName { get; set; }
        public List<string> DanishSynonyms { get; set; } = new List<string>();
        public List<string> LatinSynonyms { get; set; } = new List<string>();
        public List<SpeciesListStructure> SpeciesLists { get; set; } = new List<SpeciesListStructure>();
    }

    public class SpeciesListStructure
    {
        public int SpeciesListTypeId { get; set; }
        public string SpeciesListTypeName { get; set; }
        public string SpeciesListTypeAlias { get; set; }
        public int SpeciesListTypeSortOrder { get; set; }
        public int SortOrder { get; set; }
        public bool IsSpeciesAttribute { get; set; }
    }

    public class StatusStructure : IdNameStructure
    {
        public string AlternativeName { get; set; }
        public bool IsEditable { get; set; }
        public bool HasRequiredData { get; set; }
    }

    /// <summary>
    /// Describes a move from FromStatusID to ToStatusID; it has no RoleName property, so it cannot
    /// hold the role that ActionRoleRepository stores and filters on.
    /// </summary>
    public class ActionRoleStructure
    {
        public int ActionID { get; set; }
        public string ActionName { get; set; }
        public int FromStatusID { get; set; }
        public int ToStatusID { get; set; }
        public string ToStatusName { get; set; }
    }

    public class VisibleByStatusStructure
    {
        public int VBSID { get; set; }
        public bool Visible { get; set; }
        public string Kriterie { get; set; }
    }

    /// <summary>
    /// Pairs a Visible flag and a Kriterie string with the VBVID key, plus a RegDefinitionId.
    /// </summary>
    public class VisibleByValueStructure
    {
        public int VBVID { get; set; }
        public int RegDefinitionId { get; set; }
        public bool Visible { get; set; }
        public string Kriterie { get; set; }
    }

    /// <summary>
    /// Adds the owning AuthorityId, a ShapeWkt string and the same UsageType int that
    /// LocationMainAreaStructure carries.
    /// </summary>
    public class MainAreaStructure : IdNameStructure
    {
        public int AuthorityId { get; set; }
        public string ShapeWkt { get; set; }
        public int UsageType { get; set; }
    }

    public class RegionStructure : IdNameStructure
    {
        public string ShapeWkt { get; set; }
    }

    public class PurposeStructure : IdNameStructure
    {
        public int SortOrder { get; set; }
        public List<PurposeRoleStructure> PurposeRoles { get; set; } = new List<PurposeRoleStructure>();
    }

    public class PurposeRoleStructure
    {
        public string RoleName { get; set; }
    }

    /// <summary>
    /// ActivityId is nullable, so a place need not belong to an activity.
    /// </summary>
    public class StedStructure
    {
        public int Id { get; set; }
        public Guid ObjectId { get; set; }
        public string Name { get; set; }
        public string ShapeWkt { get; set; }
        public int? ActivityId { get; set; }
    }

    /// <summary>
    /// RequiredParameter.GetDefaultMetadataList creates these with only ObjectName set, so
    /// BuiltVersion starts at 0 and both dates at null.
    /// </summary>
    public class ClientMetadata
    {
        public string ObjectName { get; set; }
        public int BuiltVersion { get; set; }
        public DateTime? ChangedDateTime { get; set; }
        public DateTime? LastBuiltDateTime { get; set; }
    }

    /// <summary>
    /// Rectangle given by MinX, MinY, MaxX and MaxY, plus independent state flags; no check here
    /// keeps each Min at or below its Max.
    /// </summary>
    public class OfflineMapArea
    {
        public int Id { get; set; }
        public OfflineMapType Type { get; set; }
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public bool IsEmpty { get; set; }
        public bool IsNew { get; set; }
        public bool Completed { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// MapEditorLastWorkingLocations starts empty; indexing a missing Guid throws
    /// KeyNotFoundException, so lookups should use TryGetValue.
    /// </summary>
    public class UserSettings
    {
        public string MapEditorGeometryColor { get; set; }
        public string MapEditorLastWorkingLocation { get; set; }
        public Dictionary<Guid, string> MapEditorLastWorkingLocations { get; set; } = new Dictionary<Guid, string>();
    }
}
