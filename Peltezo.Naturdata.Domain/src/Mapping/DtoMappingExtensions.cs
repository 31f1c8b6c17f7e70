/*
 * Maps server DTOs into the structures the domain is built from. Every structure gets a fresh
 * local Guid, the DTO's id goes into Identifier or RegIdentifier, and null lists become empty
 * ones. A sub activity's species registrations are split into plain ones and pin-point ones
 * grouped into 16-point structures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.ApiContracts.Observations;

namespace Peltezo.Naturdata.Domain.Mapping
{
	/// <summary>
	/// Server contracts to structures: the inverse of DtoExtensionMethods.ToRequest.
	/// </summary>
	public static class DtoMappingExtensions
	{
		/// <summary>
		/// The dto is dereferenced at once, so it must not be null. A null ObjectId becomes
		/// Guid.Empty.
		/// </summary>
		public static LocationStructure ToDomain(this LocationDto dto)
		{
			var result = new LocationStructure
			{
				ID = Guid.NewGuid(),
				Identifier = dto.Id,
				Name = dto.Name,
				ObjectId = dto.ObjectId ?? Guid.Empty,
				ShapeWkt = dto.ShapeWkt,
				SRId = dto.SRId,
				GeomType = dto.GeomType
			};
			// A grouping main area is stored with UsageType 1 and a template main area with
			// UsageType 2. If both are present, the location gets two entries.
			if(dto.GroupingMainArea != null)
				result.MainAreas.Add(new LocationMainAreaStructure { LocationId = dto.Id, MainAreaId = dto.GroupingMainArea.MainAreaId, Name = dto.GroupingMainArea.Name, UsageType = 1 });
			if(dto.TemplateMainArea != null)
				result.MainAreas.Add(new LocationMainAreaStructure { LocationId = dto.Id, MainAreaId = dto.TemplateMainArea.MainAreaId, Name = dto.TemplateMainArea.Name, UsageType = 2 });
			return result;
		}

		/// <summary>
		/// The parent id comes from the caller. A missing Location leaves the place name null and
		/// the object id Guid.Empty.
		/// </summary>
		public static ChildActivityStructure ToDomain(this HierarchyActivityDto dto, int parentActivityId)
		{
			return new ChildActivityStructure
			{
				Id = Guid.NewGuid(),
				ActivityId = dto.Id,
				ParentActivityId = parentActivityId,
				ProgramId = dto.ProgramId,
				StatusId = dto.StatusId,
				StartDateTime = dto.StartDateTime,
				StedNavn = dto.Location == null ? null : dto.Location.Name,
				StedObjectId = dto.Location == null ? Guid.Empty : dto.Location.ObjectId ?? Guid.Empty
			};
		}

		/// <summary>
		/// New Guids are made on every call, so mapping the same DTO twice gives structures whose
		/// Ids differ.
		/// </summary>
		public static SubActivityStructure ToDomain(this SubActivityDto dto)
		{
			// A null species list becomes empty so that both filters below work. Registrations
			// without Pinpoint become plain structures; those with one are grouped by definition
			// and species, and the first member of each group supplies the reg id, type and sort
			// order.
			var speciesRegs = dto.SpeciesRegs ?? new List<SpeciesRegDto>();
			return new SubActivityStructure
			{
				Id = Guid.NewGuid(),
				Identifier = dto.Id,
				Name = dto.Name,
				NoteText = dto.NoteText,
				SubActivityDefinitionIdentifier = dto.SubActivityDefinitionId,
				Location = dto.Location == null ? null : dto.Location.ToDomain(),
				CodeRegStructures = (dto.CodeRegs ?? new List<CodeRegDto>()).Select(x => new CodeRegStructure
				{
					Id = Guid.NewGuid(), RegIdentifier = x.Id, RegDefinitionIdentifier = x.RegDefinitionId, CodeIdentifier = x.CodeId
				}).ToList(),
				NatTypeRegStructures = (dto.NatureTypeRegs ?? new List<NatureTypeRegDto>()).Select(x => new NatTypRegStructure
				{
					Id = Guid.NewGuid(), RegIdentifier = x.Id, RegDefinitionIdentifier = x.RegDefinitionId, NaturTypeIdentifier = x.NatureTypeId, HabitatsPercentageOfCover = x.NatureTypePercent
				}).ToList(),
				NumRegStructures = (dto.NumberRegs ?? new List<NumberRegDto>()).Select(x => new NumRegStructure
				{
					Id = Guid.NewGuid(), RegIdentifier = x.Id, RegDefinitionIdentifier = x.RegDefinitionId, Value = x.Value
				}).ToList(),
				TextRegStructures = (dto.TextRegs ?? new List<TextRegDto>()).Select(x => new TextRegStructure
				{
					Id = Guid.NewGuid(), RegIdentifier = x.Id, RegDefinitionIdentifier = x.RegDefinitionId, ValueText = x.Value
				}).ToList(),
				SpeciesRegStructures = speciesRegs.Where(x => x.Pinpoint == null).Select(x => new SpeciesRegStructure
				{
					Id = Guid.NewGuid(), RegIdentifier = x.Id, RegDefinitionIdentifier = x.RegDefinitionId, SpeciesIdentifier = x.SpeciesId,
					SpeciesRegTypeIdentifier = x.SpeciesRegTypeId, FrequencyOfMeasure = x.FrequencyValue, FrequencyCode = x.FrequencyId, AreaCodeIdentifier = x.AreaCodeId
				}).ToList(),
				// a pin-point registration arrives as one species reg per selected point (1-16)
				Species16PointsRegStructures = speciesRegs.Where(x => x.Pinpoint != null)
					.GroupBy(x => new { x.RegDefinitionId, x.SpeciesId })
					.Select(g => new Species16PointsRegStructure
					{
						Id = Guid.NewGuid(),
						RegIdentifier = g.First().Id,
						RegDefinitionIdentifier = g.Key.RegDefinitionId,
						SpeciesIdentifier = g.Key.SpeciesId,
						SpeciesRegTypeIdentifier = g.First().SpeciesRegTypeId,
						SortOrder = g.First().SortOrder,
						AllPoints = Enumerable.Range(1, 16).Select(p =>
						{
							// Take regs for species 12 on definition 5 with pinpoints 3 and 7:
							// they give one structure where points 3 and 7 are selected with their
							// reg ids and the other 14 points are unselected with 0. Pinpoints
							// outside 1 to 16 select no point, and when two regs share a point,
							// the first one wins.
							var reg = g.FirstOrDefault(x => x.Pinpoint == p);
							return new RegPoint { Point = p, IsSelected = reg != null, ArtRegIdentifier = reg == null ? 0 : reg.Id };
						}).ToList()
					}).ToList()
			};
		}
	}
}
