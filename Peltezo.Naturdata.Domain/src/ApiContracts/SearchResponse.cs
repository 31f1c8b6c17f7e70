/*
 * Holds one list of results, Items, with an optional Total count that may be null.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts
{
    public class SearchResponse<T>
    {
        public List<T> Items { get; set; }

        public long? Total { get; set; }
    }
}
