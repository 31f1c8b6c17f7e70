/*
 * Contracts for activities and their parts: an upsert request nests sub activities, and each of
 * those holds separate lists of code, nature type, number, text and species registrations keyed by
 * definition id. The request's times are strings, while shapes read back, such as
 * HierarchyActivityDto and ActivitySearchItemDto, use DateTime. Reset is the only behaviour in
 * this file; everything else is plain data.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts.Observations
{
	public class UpsertActivityRequest
	{
		public int AuthorityId { get; set; }
		/// <summary>
		/// Start, end and update times are sent as strings, and this code does not fix their
		/// format.
		/// </summary>
		public string StartDateTime { get; set; }
		public string EndDateTime { get; set; }
		public string UpdatedAt { get; set; }
		public string JournalNumber { get; set; }
		public string NoteText { get; set; }
		public int ProgramId { get; set; }
		public Guid LocalGuid { get; set; }
		public int? PurposeId { get; set; }
		public int? SourceId { get; set; }
		public int? ParentId { get; set; }
		public LocationDto Location { get; set; }
		public List<int> InventorIds { get; set; }
		public List<int> DocumentIds { get; set; }
		public List<SubActivityDto> SubActivities { get; set; }

		/// <summary>
		/// Drops every server id the request carries, for an activity the server no longer has: it is stored anew.
		/// </summary>
		public void Reset()
		{
			// Reset works in place on the objects the request holds, so any other holder of the
			// same LocationDto or SubActivityDto sees the zeroed ids. LocalGuid, InventorIds,
			// ParentId, PurposeId and SourceId are kept as they are.
			if (Location != null)
				Location.Id = 0;
			// Document links are not zeroed but dropped outright, so the request stored anew
			// carries no documents.
			DocumentIds = new List<int>();
			// A null SubActivities list is treated as empty, so Reset on a request without sub
			// activities does nothing here.
			foreach (var sub in SubActivities ?? new List<SubActivityDto>())
			{
				sub.Id = 0;
				if (sub.Location != null)
					sub.Location.Id = 0;
				// Each null registration list is skipped through ?.ForEach, and every registration
				// in a list that is present gets Id 0.
				sub.CodeRegs?.ForEach(r => r.Id = 0);
				sub.NatureTypeRegs?.ForEach(r => r.Id = 0);
				sub.NumberRegs?.ForEach(r => r.Id = 0);
				sub.SpeciesRegs?.ForEach(r => r.Id = 0);
				sub.TextRegs?.ForEach(r => r.Id = 0);
			}
		}
	}

	public class SubActivityDto
	{
		public int Id { get; set; }
		public int SubActivityDefinitionId { get; set; }
		public string Name { get; set; }
		public string NoteText { get; set; }
		public LocationDto Location { get; set; }
		public List<CodeRegDto> CodeRegs { get; set; }
		public List<NatureTypeRegDto> NatureTypeRegs { get; set; }
		public List<NumberRegDto> NumberRegs { get; set; }
		public List<SpeciesRegDto> SpeciesRegs { get; set; }
		public List<TextRegDto> TextRegs { get; set; }
	}

	public class CodeRegDto
	{
		public int Id { get; set; }
		public int RegDefinitionId { get; set; }
		public int CodeId { get; set; }
	}

	public class NatureTypeRegDto
	{
		public int Id { get; set; }
		public int RegDefinitionId { get; set; }
		public int NatureTypeId { get; set; }
		public int NatureTypePercent { get; set; }
	}

	public class NumberRegDto
	{
		public int Id { get; set; }
		public int RegDefinitionId { get; set; }
		/// <summary>
		/// Nullable, and the mapping copies null straight into NumRegStructure.Value, so an empty
		/// number stays empty up to the domain.
		/// </summary>
		public double? Value { get; set; }
	}

	public class TextRegDto
	{
		public int Id { get; set; }
		public int RegDefinitionId { get; set; }
		public string Value { get; set; }
	}

	public class SpeciesRegDto
	{
		public int Id { get; set; }
		public int RegDefinitionId { get; set; }
		public int SpeciesId { get; set; }
		public int? SpeciesRegTypeId { get; set; }
		public int? FrequencyValue { get; set; }
		public int? FrequencyId { get; set; }
		public int? AreaCodeId { get; set; }
		/// <summary>
		/// Null for an ordinary species registration. When set, it marks one selected point, and
		/// DtoMappingExtensions gathers such registrations by definition and species into one
		/// 16-point structure.
		/// </summary>
		public int? Pinpoint { get; set; }
		public int? SortOrder { get; set; }
	}

	public class HierarchyActivityDto
	{
		public int Id { get; set; }
		public int ProgramId { get; set; }
		public string ProgramName { get; set; }
		public int StatusId { get; set; }
		public DateTime StartDateTime { get; set; }
		public LocationDto Location { get; set; }
	}

	public class InventorDto
	{
		public int Id { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string DisplayName { get; set; }
		public string Email { get; set; }
		public string Telephone { get; set; }
	}

	public class DocumentDto
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string FileName { get; set; }
		public string Extension { get; set; }
		public DateTime? UploadedAt { get; set; }
		public LocationDto Location { get; set; }
	}

	public class UpdateActivityStatusRequest
	{
		public int ActionId { get; set; }
	}

	public class ActivitySearchItemDto
	{
		public int Id { get; set; }
		public string ParentProgramName { get; set; }
		public int ProgramId { get; set; }
		public string ProgramName { get; set; }
		public string AuthorityName { get; set; }
		public DateTime StartDateTime { get; set; }
		public LocationDto Location { get; set; }
		public List<string> Inventors { get; set; }
		public int NoOfDocuments { get; set; }
		public string StatusName { get; set; }
		public string JournalNumber { get; set; }
		public List<SpeciesItemDto> SpeciesItems { get; set; }
	}

	public class SpeciesItemDto
	{
		public string Name { get; set; }
	}

	public class ActivityTreeNodeDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int FacetType { get; set; }
		public int Count { get; set; }
		/// <summary>
		/// Nodes nest through ChildNodes to any depth, and a leaf may have a null or empty list.
		/// </summary>
		public List<ActivityTreeNodeDto> ChildNodes { get; set; }
	}

	public class DocumentItemDto
	{
		public int Id { get; set; }
		public LocationDto Location { get; set; }
	}

	public class UpsertDocumentRequest
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string FileName { get; set; }
		public string Extension { get; set; }
		/// <summary>
		/// The file's bytes travel inside the request itself, next to its title and location.
		/// </summary>
		public byte[] Content { get; set; }
		public LocationDto Location { get; set; }
	}
}
