/*
 * Main area contracts: the listed item adds authority, an in-use flag and creation details to the
 * id, name, ShapeWkt and usage type that an upsert request sends.
 */
using System;

namespace Peltezo.Naturdata.Domain.ApiContracts.MainAreas
{
	public class MainAreaItemDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int AuthorityId { get; set; }
		public string ShapeWkt { get; set; }
		public int UsageType { get; set; }
		public bool InUse { get; set; }
		public DateTime? CreatedAt { get; set; }
		public string CreatedByUsername { get; set; }
	}

	public class UpsertMainAreaRequest
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string ShapeWkt { get; set; }
		public int UsageType { get; set; }
	}
}
