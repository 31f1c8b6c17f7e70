/*
 * Data classes describing an activity as the client holds it. An activity carries its location,
 * parent and child links, inventors, documents and BSACS results, and its sub-activities carry one
 * typed registration list per value kind. The only logic is location cloning. The types nest, so
 * from an ActivityStructure most classes here are reached through properties;
 * DocumentUploadStructure stands apart. Collection properties start as empty lists, while single
 * nested objects such as Location start as null.
 */
using System;
using System.Collections.Generic;
using Lily.Extensions;

namespace Peltezo.Naturdata.Domain
{
    /// <summary>
    /// Holds a Guid Id, an int Identifier and a LocalGUID side by side; nothing here ties them
    /// together, so callers choose which one identifies the record.
    /// </summary>
    public class ActivityStructure
    {
        public Guid Id { get; set; }
        public int Identifier { get; set; }
        public Guid LocalGUID { get; set; }
        public int AuthorityId { get; set; }
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        /// <summary>
        /// ParentId and the ParentActivity object are separate properties; setting one leaves the
        /// other unchanged, because no code keeps them consistent.
        /// </summary>
        public int? ParentId { get; set; }
        public int? SourceId { get; set; }
        public int? PurposeId { get; set; }
        public int StatusCode { get; set; }
        public bool? IsAlternative { get; set; }
        public bool CompletionIndicator { get; set; }
        public LocalActivityStatus LocalStatus { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string JournalNumber { get; set; }
        public string NoteText { get; set; }
        public string CreatedByName { get; set; }
        public string LastEditedByName { get; set; }
        public LocationStructure Location { get; set; }
        public ParentActivityStructure ParentActivity { get; set; }
        /// <summary>
        /// Every list property starts as an empty list, so reading or adding needs no null check
        /// unless a caller assigns null.
        /// </summary>
        public List<SubActivityStructure> SubActivityStructures { get; set; } = new List<SubActivityStructure>();
        public List<InventorStructure> InventorStructures { get; set; } = new List<InventorStructure>();
        public List<DocumentStructure> DocumentStructures { get; set; } = new List<DocumentStructure>();
        public List<ChildActivityStructure> ChildActivityStructures { get; set; } = new List<ChildActivityStructure>();
        /// <summary>
        /// Holds the derived ActivityBSACSStructure, which adds the two index values that the
        /// sub-activity BSACS type lacks.
        /// </summary>
        public List<ActivityBSACSStructure> BSACSs { get; set; } = new List<ActivityBSACSStructure>();
    }

    /// <summary>
    /// Registrations are split into one list per value kind, each element deriving from
    /// RegStructureBase; SubActivityDefinitionIdentifier is a plain int, with no reference to a
    /// definition object.
    /// </summary>
    public class SubActivityStructure
    {
        public Guid Id { get; set; }
        public int Identifier { get; set; }
        public string Name { get; set; }
        public string NoteText { get; set; }
        public int SubActivityDefinitionIdentifier { get; set; }
        public int Order { get; set; }
        public bool IsIgnoreLocationRequired { get; set; }
        public bool CompletionIndicator { get; set; }
        public LocationStructure Location { get; set; }
        public List<CodeRegStructure> CodeRegStructures { get; set; } = new List<CodeRegStructure>();
        public List<NumRegStructure> NumRegStructures { get; set; } = new List<NumRegStructure>();
        public List<TextRegStructure> TextRegStructures { get; set; } = new List<TextRegStructure>();
        public List<NatTypRegStructure> NatTypeRegStructures { get; set; } = new List<NatTypRegStructure>();
        public List<SpeciesRegStructure> SpeciesRegStructures { get; set; } = new List<SpeciesRegStructure>();
        public List<Species16PointsRegStructure> Species16PointsRegStructures { get; set; } = new List<Species16PointsRegStructure>();
        /// <summary>
        /// Uses the base BSACS type, without the activity-level BiologicalStatusIndex and
        /// StructuralIndex.
        /// </summary>
        public List<SubActivityBSACSStructure> BSACSs { get; set; } = new List<SubActivityBSACSStructure>();
    }

    [Serializable]
    public class LocationStructure
    {
        public Guid ID { get; set; }
        public int Identifier { get; set; }
        public Guid ObjectId { get; set; }
        public string Name { get; set; }
        public string ShapeWkt { get; set; }
        public int SRId { get; set; }
        public int GeomType { get; set; }
        public List<LocationMainAreaStructure> MainAreas { get; set; } = new List<LocationMainAreaStructure>();

        /// <summary>
        /// Delegates to ObjectCopier.DeepClone; this class and LocationMainAreaStructure, the only
        /// custom type it holds, both carry the Serializable attribute.
        /// </summary>
        public LocationStructure Clone()
        {
            return ObjectCopier.DeepClone(this);
        }
    }

    [Serializable]
    public class LocationMainAreaStructure
    {
        public int LocationId { get; set; }
        public int MainAreaId { get; set; }
        public string Name { get; set; }
        public int UsageType { get; set; }
    }

    /// <summary>
    /// ActivityId and ProgramId are nullable here, unlike the non-null ProgramId on
    /// ActivityStructure, while LocalActivityId is a non-null Guid.
    /// </summary>
    public class ParentActivityStructure
    {
        public Guid Id { get; set; }
        public int? ActivityId { get; set; }
        public Guid LocalActivityId { get; set; }
        public int? ProgramId { get; set; }
        public string ProgramName { get; set; }
        public LocationStructure Location { get; set; }
    }

    /// <summary>
    /// Every server id here is a required int; LocalChildActivityId is the only nullable field.
    /// </summary>
    public class ChildActivityStructure
    {
        public Guid Id { get; set; }
        public Guid? LocalChildActivityId { get; set; }
        public int ActivityId { get; set; }
        public int ParentActivityId { get; set; }
        public int ProgramId { get; set; }
        public int StatusId { get; set; }
        public DateTime StartDateTime { get; set; }
        public string StedNavn { get; set; }
        public Guid StedObjectId { get; set; }
    }

    /// <summary>
    /// Carries both ActivityId and LocalActivityId for the owning activity; FileDateTime may be
    /// null and LocationStructure starts as null.
    /// </summary>
    public class DocumentStructure
    {
        public Guid Id { get; set; }
        public int Identifier { get; set; }
        public int ActivityId { get; set; }
        public Guid LocalActivityId { get; set; }
        public string TitleName { get; set; }
        public string DescriptionText { get; set; }
        public string FileTypeName { get; set; }
        public DateTime? FileDateTime { get; set; }
        public string LocalPathFile { get; set; }
        public string UrlTest { get; set; }
        public LocationStructure LocationStructure { get; set; }
    }

    /// <summary>
    /// The file travels whole in ContentAsBytes, so the memory one instance uses grows with the
    /// file size.
    /// </summary>
    public class DocumentUploadStructure
    {
        public int DocumentId { get; set; }
        public Guid LocalDocumentId { get; set; }
        public string DocumentTitle { get; set; }
        public string DocumentDescription { get; set; }
        public string DocumentFilename { get; set; }
        public DocumentSupportedFileType DocumentFiletype { get; set; }
        public byte[] ContentAsBytes { get; set; }
        public LocationStructure Location { get; set; }
    }

    /// <summary>
    /// Person fields and company fields sit side by side; CVR and EndDate are nullable, and nothing
    /// here requires any name field to be set.
    /// </summary>
    public class InventorStructure
    {
        public Guid Id { get; set; }
        public int Identifier { get; set; }
        public int PersonId { get; set; }
        public int AuthorityId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
        public string Alias { get; set; }
        public int? CVR { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        public DateTime? EndDate { get; set; }
    }

    /// <summary>
    /// Every count and the species index are nullable, so a missing value stays distinct from zero;
    /// CalculatedAt is a non-null DateTime and reads DateTime.MinValue if never assigned.
    /// </summary>
    public class SubActivityBSACSStructure
    {
        public Guid Id { get; set; }
        public int Identifier { get; set; }
        public DateTime CalculatedAt { get; set; }
        public double? SpeciesIndex { get; set; }
        public int? TotalSpecies { get; set; }
        public int? ProblemSpecies { get; set; }
        public int? SensitiveSpecies { get; set; }
        public int? HighlySensitiveSpecies { get; set; }
        public int? TotalIndicatorSpecies { get; set; }
    }

    /// <summary>
    /// Adds two nullable indices and can stand wherever the base type is expected.
    /// </summary>
    public class ActivityBSACSStructure : SubActivityBSACSStructure
    {
        public double? BiologicalStatusIndex { get; set; }
        public double? StructuralIndex { get; set; }
    }
}
