/*
 * Plain data holder for an authority name, alias, optional CVR number, company name, email and
 * telephone, without change notification.
 */
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    public class InventorInfoItemViewModel
    {
        public string AuthorityName { get; set; }

        public string Alias { get; set; }

        public int? CVR { get; set; }

        public string CompanyName { get; set; }

        public string Email { get; set; }

        public string Telephone { get; set; }
    }
}
