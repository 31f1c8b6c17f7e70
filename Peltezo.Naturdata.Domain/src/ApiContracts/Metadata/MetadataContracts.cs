/*
 * Plain data shapes for the metadata the client reads: programs, codes, nature types, species,
 * authorities, activity definitions, visibility rules, main areas, regions, purposes, action
 * roles, taxonomies and statuses. ActivityDefinitionDto nests SubActivityDefinitionDto, which
 * nests RegDefinitionDto, so one object carries a program's whole registration form. No member
 * sets a default, so a list or string missing from a file stays null. BiologicalType stands apart
 * as a closed set of five named values.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts.Metadata
{
	// Element types of the metadata files ("<ObjectName>.json") the metadata repositories download, as the server writes them.
	public class ProgramDto
	{
		public int Id { get; set; }
		/// <summary>
		/// This is a plain int, unlike the nullable SpeciesDto.ParentId, so a program with no
		/// parent can only be told apart by its value, never by null.
		/// </summary>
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
		public List<int> AllowedAuthorities { get; set; }
	}

	public class CodeDto
	{
		public int Id { get; set; }
		public int CodeListId { get; set; }
		public string Name { get; set; }
		public int SortOrder { get; set; }
	}

	public class NatureTypeDto
	{
		public int Id { get; set; }
		public int CodeListId { get; set; }
		public string Code { get; set; }
		public string DisplayName { get; set; }
	}

	public class SpeciesDto
	{
		public int Id { get; set; }
		/// <summary>
		/// Both ids are nullable here, so a species without a parent or a taxonomy reads as null
		/// rather than 0.
		/// </summary>
		public int? ParentId { get; set; }
		public int? TaxonomyID { get; set; }
		public string DanishName { get; set; }
		public string LatinName { get; set; }
		public List<string> DanishSynonyms { get; set; }
		public List<string> LatinSynonyms { get; set; }
		public List<SpeciesListStructure> SpeciesLists { get; set; }
	}

	public class AuthorityDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool WritableAccess { get; set; }
	}

	public class ActivityDefinitionDto
	{
		public int ProgramId { get; set; }
		public string ProgramName { get; set; }
		public List<SubActivityDefinitionDto> SubActivityDefinitions { get; set; }
	}

	public class SubActivityDefinitionDto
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
		public List<RegDefinitionDto> RegDefinitions { get; set; }
	}

	public class RegDefinitionDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		/// <summary>Code, Number, Text, Species, NatureType, Label or Group.</summary>
		public string RegTypeCode { get; set; }
		public int VBVID { get; set; }
		public int CodeList { get; set; }
		public int SpeciesFrequencyListCode { get; set; }
		public int SortOrder { get; set; }
		public int GroupIndicator { get; set; }
		public bool MultiIndicator { get; set; }
		public bool OptionalIndicator { get; set; }
		public bool HidePctShareIndicator { get; set; }
		public bool IsNonEditable { get; set; }
		public bool ShowAsCheckbox { get; set; }
		public string DefaultVal { get; set; }
		/// <summary>
		/// Nullable, unlike the other flags, so each has three states and null has to be handled
		/// apart from false.
		/// </summary>
		public bool? IsFrequency { get; set; }
		public bool? IsPinpoint { get; set; }
		public bool IsMultiLine { get; set; }
		public string Unit { get; set; }
		/// <summary>
		/// Plain doubles, so a bound missing from the file reads as 0 and looks the same as a real
		/// bound of 0.
		/// </summary>
		public double MinMeasure { get; set; }
		public double MaxMeasure { get; set; }
	}

	public class VisibleByValueDto
	{
		public int Id { get; set; }
		public int RegDefinitionId { get; set; }
		public bool Visible { get; set; }
		/// <summary>
		/// Active is an int while Visible is a bool, here and in VisibleByStatusDto.
		/// </summary>
		public int Active { get; set; }
		public string Criteria { get; set; }
	}

	public class MainAreaDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int AuthorityId { get; set; }
		public int UsageType { get; set; }
		public string ShapeWkt { get; set; }
	}

	public class RegionDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int Type { get; set; }
		public int AuthorityId { get; set; }
		public string ShapeWkt { get; set; }
	}

	public class PurposeDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int SortOrder { get; set; }
		public List<PurposeRoleStructure> PurposeRoles { get; set; }
	}

	/// <summary>
	/// Each row ties an action to the status it starts from and the status it leads to, together
	/// with a role name. UpdateActivityStatusRequest sends only such an ActionId.
	/// </summary>
	public class ActionRoleDto
	{
		public int ActionId { get; set; }
		public string ActionName { get; set; }
		public int FromStatusId { get; set; }
		public int ToStatusId { get; set; }
		public string ToStatusName { get; set; }
		public string RoleName { get; set; }
	}

	public class TaxonomyDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}

	public class StatusDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// The three flags are independent booleans, so any mix of them can come from a file.
		/// </summary>
		public bool IsEditable { get; set; }
		public bool IsApproved { get; set; }
		public bool HasRequiredData { get; set; }
		public string AlternativeName { get; set; }
		public string AlternativeRule { get; set; }
	}

	public class VisibleByStatusDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool Visible { get; set; }
		public int Active { get; set; }
		public string Criteria { get; set; }
	}

	/// <summary>
	/// The index classes (I best … V worst) a BSACS index can be searched by.
	/// </summary>
	public class BiologicalType
	{
		public static readonly IEnumerable<BiologicalType> All = new[]
		{
			new BiologicalType("I"), new BiologicalType("II"), new BiologicalType("III"), new BiologicalType("IV"), new BiologicalType("V")
		};

		/// <summary>
		/// Being private, this constructor means nothing outside the class can add a sixth value.
		/// </summary>
		private BiologicalType(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
