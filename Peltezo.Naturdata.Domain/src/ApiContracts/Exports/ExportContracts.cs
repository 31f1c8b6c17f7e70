/*
 * Data shapes for exports: a response holding tables and a total count, and a column described by
 * name, format and data type.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts.Exports
{
	public class ExportColumn
	{
		public string Name { get; set; }
		public string Format { get; set; }
		public ExportDataType Type { get; set; }
	}

	public class ExportResponse
	{
		public List<ExportTable> Tables { get; set; }
		public int Total { get; set; }
	}
}
