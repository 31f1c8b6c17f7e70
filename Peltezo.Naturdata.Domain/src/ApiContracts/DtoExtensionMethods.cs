/*
 * Maps the client's activity structures into the request objects sent to the API. ToRequest on an
 * activity walks down through its location, main areas and sub-activities to each registration
 * kind, and each overload builds one DTO. Dates become round-trip "o" strings. The location and
 * main-area mappers return null for null input, while the sub-activity and registration mappers
 * throw ArgumentException.
 */
using Peltezo.Naturdata.Domain.ApiContracts.Observations;
using Peltezo.Naturdata.Domain.Mapping;
using Lily.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peltezo.Naturdata.Domain.ApiContracts
{
	public static class DtoExtensionMethods
	{
		public static UpsertActivityRequest ToRequest(this ActivityStructure structure)
		{
			// InventorStructures, DocumentStructures and SubActivityStructures are read without
			// null checks and must be set. Documents with an Identifier of 0 or below are left out
			// of DocumentIds, and sub-activities are sent sorted by Order.
			return new UpsertActivityRequest
			{
				AuthorityId = structure.AuthorityId,
				StartDateTime = structure.StartDateTime.ToString("o"),
				EndDateTime = structure.EndDateTime?.ToString("o"),
				UpdatedAt = structure.LastUpdated?.ToString("o"),
				JournalNumber = structure.JournalNumber,
				NoteText = structure.NoteText,
				ProgramId = structure.ProgramId,
				LocalGuid = structure.LocalGUID,
				PurposeId = structure.PurposeId,
				SourceId = structure.SourceId,
				ParentId = structure.ParentId,
				Location = structure.Location.ToRequest(),
				InventorIds = structure.InventorStructures.Select(p => p.Identifier).ToList(),
				DocumentIds = structure.DocumentStructures.Where(p => p.Identifier > 0).Select(p => p.Identifier).ToList(),
				SubActivities = structure.SubActivityStructures.OrderBy(p => p.Order).Select(p => p.ToRequest()).ToList()
			};
		}



		public static LocationDto ToRequest(this LocationStructure structure)
		{
			// Null gives null here, so an activity without a location sends no Location.
			if(structure == null)
				return null;

			// Line breaks are removed, not replaced, before trimming: "North\r\n field " becomes
			// "North field".
			var result = new LocationDto
			{
				Id = structure.Identifier,
				Name = structure.Name?.Replace("\r", "").Replace("\n", "").Trim(),
				ObjectId = structure.ObjectId,
				ShapeWkt = structure.ShapeWkt,
				SRId = structure.SRId,
				GeomType = structure.GeomType,
			};

			// Only the first main area with UsageType 1 and the first with UsageType 2 are mapped;
			// areas of other usage types are not sent.
			var ga = structure.MainAreas.FirstOrDefault(x => x.UsageType == 1);
			if(ga != null)
				result.GroupingMainArea = ga.ToRequest();

			var ta = structure.MainAreas.FirstOrDefault(x => x.UsageType == 2);
			if(ta != null)
				result.TemplateMainArea = ta.ToRequest();

			// The new Guid is set on the DTO only, not on the structure, so each call for a
			// location without an ObjectId yields a different id.
			if(result.ObjectId == null || result.ObjectId == Guid.Empty)
				result.ObjectId = Guid.NewGuid();

			return result;
		}

		public static LocationMainAreaDto ToRequest(this LocationMainAreaStructure structure)
		{
			if(structure == null)
				return null;

			return new LocationMainAreaDto
			{
				MainAreaId = structure.MainAreaId,
				Name = structure.Name,
			};
		}

		public static SubActivityDto ToRequest(this SubActivityStructure structure)
		{
			if(structure == null)
				throw new ArgumentException("structure");

			// The location is left out when IsIgnoreLocationRequired is set.
			var result = new SubActivityDto
			{
				Id = structure.Identifier,
				NoteText = structure.NoteText,
				SubActivityDefinitionId = structure.SubActivityDefinitionIdentifier,
				Name = structure.Name,
				Location = structure.IsIgnoreLocationRequired ? null : structure.Location.ToRequest()
			};

			result.CodeRegs = new List<CodeRegDto>();
			foreach(var dto in structure.CodeRegStructures)
				result.CodeRegs.Add(dto.ToRequest());

			result.NatureTypeRegs = new List<NatureTypeRegDto>();
			foreach(var dto in structure.NatTypeRegStructures)
				result.NatureTypeRegs.Add(dto.ToRequest());

			result.NumberRegs = new List<NumberRegDto>();
			foreach(var dto in structure.NumRegStructures)
				result.NumberRegs.Add(dto.ToRequest());

			// Any 16-point registrations replace SpeciesRegStructures entirely. Each expands to
			// one DTO per point, points without a Pinpoint are dropped, and the rest are sorted by
			// SortOrder then Pinpoint. For example, SortOrder 2 with points 3 and 5 plus SortOrder
			// 1 with point 1 gives the pairs 1/1, 2/3, 2/5.
			if(structure.Species16PointsRegStructures.Count > 0)
				result.SpeciesRegs = structure.Species16PointsRegStructures
					.SelectMany(x => x.ToRequest())
					.Where(x => x.Pinpoint != null)
					.OrderBy(x => x.SortOrder)
					.ThenBy(x => x.Pinpoint)
					.ToList();
			else
				result.SpeciesRegs = structure.SpeciesRegStructures.Select(x => x.ToRequest()).ToList();

			result.TextRegs = new List<TextRegDto>();
			foreach(var regDto in structure.TextRegStructures)
				result.TextRegs.Add(regDto.ToRequest());

			return result;
		}

		public static CodeRegDto ToRequest(this CodeRegStructure structure)
		{
			if(structure == null) throw new ArgumentException("structure");

			return new CodeRegDto
			{
				Id = structure.RegIdentifier,
				CodeId = structure.CodeIdentifier,
				RegDefinitionId = structure.RegDefinitionIdentifier
			};
		}

		public static NatureTypeRegDto ToRequest(this NatTypRegStructure structure)
		{
			if(structure == null)
				throw new ArgumentException("structure");

			return new NatureTypeRegDto
			{
				Id = structure.RegIdentifier,
				NatureTypePercent = structure.HabitatsPercentageOfCover,
				NatureTypeId = structure.NaturTypeIdentifier,
				RegDefinitionId = structure.RegDefinitionIdentifier
			};
		}

		public static NumberRegDto ToRequest(this NumRegStructure structure)
		{
			if(structure == null)
				throw new ArgumentException("structure");

			return new NumberRegDto
			{
				Id = structure.RegIdentifier,
				RegDefinitionId = structure.RegDefinitionIdentifier,
				Value = structure.Value
			};
		}

		public static SpeciesRegDto ToRequest(this SpeciesRegStructure structure)
		{
			if(structure == null)
				throw new ArgumentException("structure");

			return new SpeciesRegDto
			{
				Id = structure.RegIdentifier,
				SpeciesId = structure.SpeciesIdentifier,
				SpeciesRegTypeId = structure.SpeciesRegTypeIdentifier,
				FrequencyValue = structure.FrequencyOfMeasure,
				FrequencyId = structure.FrequencyCode,
				RegDefinitionId = structure.RegDefinitionIdentifier,
				AreaCodeId = structure.AreaCodeIdentifier
			};
		}

		public static List<SpeciesRegDto> ToRequest(this Species16PointsRegStructure structure)
		{
			if(structure == null)
				throw new ArgumentException("structure");

			// Pinpoint is set only for a selected point above 0; an unselected point or point 0
			// gives null, which the sub-activity mapper filters out.
			return structure.AllPoints.Select(x => new SpeciesRegDto
			{
				Id = x.ArtRegIdentifier,
				SpeciesId = structure.SpeciesIdentifier,
				SpeciesRegTypeId = structure.SpeciesRegTypeIdentifier,
				Pinpoint = x.IsSelected && x.Point > 0 ? x.Point : (int?)null,
				RegDefinitionId = structure.RegDefinitionIdentifier,
				SortOrder = structure.SortOrder
			}).ToList();
		}

		public static TextRegDto ToRequest(this TextRegStructure structure)
		{
			if(structure == null)
				throw new ArgumentException("structure");

			return new TextRegDto
			{
				RegDefinitionId = structure.RegDefinitionIdentifier,
				Value = structure.ValueText,
				Id = structure.RegIdentifier
			};
		}

	}
}
