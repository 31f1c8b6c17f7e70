using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Peltezo.Naturdata.Domain.Mapping;

namespace Peltezo.Naturdata.Domain.ApiContracts.Observations
{
	public class ActivityBSACSDto
	{
		public int Id { get; set; }

		public DateTime CalculatedAt { get; set; }

		public double? BiologicalStatusIndex { get; set; }

		public double? StructuralIndex { get; set; }

		public double? SpeciesIndex { get; set; }

		public int? TotalSpecies { get; set; }

		public int? ProblemSpecies { get; set; }

		public int? SensitiveSpecies { get; set; }

		public int? HighlySensitiveSpecies { get; set; }

		public int? TotalIndicatorSpecies { get; set; }

		/// <summary>
		/// Each call creates a fresh Guid, so converting the same DTO twice yields two structures
		/// with different Id values but the same Identifier.
		/// </summary>
		public ActivityBSACSStructure ToDomain()
		{
			return new ActivityBSACSStructure
				{
					Id = Guid.NewGuid(),
					Identifier = Id,
					CalculatedAt = CalculatedAt,
					BiologicalStatusIndex = BiologicalStatusIndex,
					StructuralIndex = StructuralIndex,
					SpeciesIndex = SpeciesIndex,
					TotalSpecies = TotalSpecies,
					ProblemSpecies = ProblemSpecies,
					SensitiveSpecies = SensitiveSpecies,
					HighlySensitiveSpecies = HighlySensitiveSpecies,
					TotalIndicatorSpecies = TotalIndicatorSpecies
				};
		}
	}

	public class ActivityDetailDto
	{
		public int Id { get; set; }

		public int AuthorityId { get; set; }

		public DateTime StartDateTime { get; set; }

		public DateTime? EndDateTime { get; set; }

		public string JournalNumber { get; set; }

		public string NoteText { get; set; }

		public DateTime CreatedAt { get; set; }

		public string CreatedBy { get; set; } = string.Empty;

		public string UpdatedBy { get; set; }

		public DateTime? UpdatedAt { get; set; }

		public int StatusId { get; set; }

		public int ProgramId { get; set; }

		public string ProgramName { get; set; } = string.Empty;

		public Guid LocalGuid { get; set; }

		public int? PurposeId { get; set; }

		public int? SourceId { get; set; }

		public int? ParentId { get; set; }

		public bool? IsAlternative { get; set; }

		public HierarchyActivityDto Parent { get; set; }

		public List<HierarchyActivityDto> Children { get; set; }

		public LocationDto Location { get; set; }

		public List<InventorDto> Inventors { get; set; }

		public List<DocumentDto> Documents { get; set; }

		public List<SubActivityDto> SubActivities { get; set; }

		public List<ActivityBSACSDto> BSACSs { get; set; }

		/// <summary>
		/// Location and Parent may be null and are checked. Documents, Inventors, Children,
		/// SubActivities and BSACSs are passed straight to Select, so each must be a non-null list,
		/// possibly empty, or the call throws ArgumentNullException.
		/// </summary>
		public ActivityStructure ToDomain()
		{
			var result = new ActivityStructure();
			result.Identifier = this.Id;
			result.NoteText = this.NoteText;
			result.ParentId = this.ParentId;
			result.JournalNumber = this.JournalNumber;
			result.AuthorityId = this.AuthorityId;
			// Names differ between the two sides: CreatedBy becomes CreatedByName, UpdatedAt
			// becomes LastUpdated, UpdatedBy becomes LastEditedByName and StatusId becomes
			// StatusCode.
			result.CreatedByName = this.CreatedBy;
			result.ProgramId = this.ProgramId;
			result.ProgramName = this.ProgramName;
			result.LastUpdated = this.UpdatedAt;
			result.LastEditedByName = this.UpdatedBy;
			result.EndDateTime = this.EndDateTime;
			result.StartDateTime = this.StartDateTime;
			result.StatusCode = this.StatusId;
			result.LocalGUID = this.LocalGuid;
			result.PurposeId = this.PurposeId;
			result.SourceId = this.SourceId;
			result.IsAlternative = this.IsAlternative;

			if(this.Location != null)
				result.Location = this.Location.ToDomain();

			result.DocumentStructures = this.Documents.Select(p =>
			{
				var dto = new DocumentStructure
				{
					DescriptionText = p.Description,
					FileDateTime = p.UploadedAt,
					FileTypeName = p.Extension,
					Identifier = p.Id,
					TitleName = p.Title,
					UrlTest = p.FileName,
					LocationStructure = p.Location == null ? null : p.Location.ToDomain()
				};

				// When the file name without its extension parses as a Guid, as with a name of the
				// form <guid>.pdf, that Guid becomes the document Id. Any other name leaves Id as
				// DocumentStructure sets it.
				Guid g;
				if(Guid.TryParse(Path.GetFileNameWithoutExtension(p.FileName), out g))
				{
					dto.Id = g;
				}

				return dto;
			}).ToList();

			// DisplayName fills both Alias and DisplayName.
			result.InventorStructures = this.Inventors.Select(p => new InventorStructure
			{
				Alias = p.DisplayName,
				DisplayName = p.DisplayName,
				Email = p.Email,
				FirstName = p.FirstName,
				Identifier = p.Id,
				LastName = p.LastName,
				Telephone = p.Telephone
			}).ToList();

			result.ChildActivityStructures = this.Children.Select(p => p.ToDomain(Id)).ToList();

			result.SubActivityStructures = this.SubActivities.Select(x => x.ToDomain()).ToList();

			// Only the parent's id, program and, when present, location are carried over, into a
			// new ParentActivityStructure.
			if(this.Parent != null)
			{
				result.ParentActivity = new ParentActivityStructure();
				result.ParentActivity.ActivityId = this.Parent.Id;
				result.ParentActivity.ProgramId = this.Parent.ProgramId;
				result.ParentActivity.ProgramName = this.Parent.ProgramName;

				if(this.Parent.Location != null)
					result.ParentActivity.Location = this.Parent.Location.ToDomain();
			}

			result.BSACSs = this.BSACSs.Select(x => new ActivityBSACSStructure()
			{
				Id = Guid.NewGuid(),
				Identifier = x.Id,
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

			return result;
		}
	}
}
