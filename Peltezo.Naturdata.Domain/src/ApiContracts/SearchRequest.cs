/*
 * Base for search requests, with free text, Skip/Take paging and a sort field and order. The
 * members are virtual, and MaxItems is fixed at 5000.
 */
namespace Peltezo.Naturdata.Domain.ApiContracts
{
    public abstract class SearchRequest
    {
        public const int MaxItems = 5000;

        public virtual string SearchText { get; set; }

        public virtual int Skip { get; set; }

        public virtual int Take { get; set; }

        public virtual string SortField { get; set; }

        public virtual string SortOrder { get; set; }

    }
}
