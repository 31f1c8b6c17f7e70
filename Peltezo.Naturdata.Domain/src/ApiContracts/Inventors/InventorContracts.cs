/*
 * Inventor contracts: the item shape read back, with its id, person, authority and a DateTime end
 * date, and the upsert request, which sends no id or authority.
 */
using System;

namespace Peltezo.Naturdata.Domain.ApiContracts.Inventors
{
	public class InventorItemDto
	{
		public int Id { get; set; }
		public int PersonId { get; set; }
		public int AuthorityId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Alias { get; set; }
		public string CompanyName { get; set; }
		public string Email { get; set; }
		public string Telephone { get; set; }
		public DateTime? EndDate { get; set; }
		public int? Cvr { get; set; }
	}

	public class UpsertInventorRequest
	{
		public int PersonId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Alias { get; set; }
		public string CompanyName { get; set; }
		public string Email { get; set; }
		public string Telephone { get; set; }
		/// <summary>
		/// The end date travels as a string here, unlike the nullable DateTime in InventorItemDto,
		/// and nothing in this code fixes its format.
		/// </summary>
		public string EndDate { get; set; }
		public int? Cvr { get; set; }
	}
}
