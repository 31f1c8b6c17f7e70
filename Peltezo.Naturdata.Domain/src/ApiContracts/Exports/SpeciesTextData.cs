/*
 * Species rows as lists of strings, paired with the column definitions that describe them.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts.Exports
{
    public class SpeciesTextData
    {
        public List<List<string>> Species { get; set; }
        public List<ExportColumn> SpeciesColumns { get; set; }
    }
}
