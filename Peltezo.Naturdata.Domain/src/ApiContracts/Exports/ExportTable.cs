/*
 * A named export table that keeps columns and rows in two dictionaries keyed by integer, both
 * created empty, so they are never null unless they are reassigned.
 */
using System.Collections.Generic;
using System.Linq;

namespace Peltezo.Naturdata.Domain.ApiContracts.Exports
{
    public class ExportTable
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string GroupName { get; set; }
        public Dictionary<int, Column> Columns { get; set; } = new Dictionary<int, Column>();
        public Dictionary<int, Row> Rows { get; set; } = new Dictionary<int, Row>();

        /// <summary>
        /// Both list properties build a new list on each access, so adding to that list does not
        /// change the table; the order is the dictionary's enumeration order, not sorted by key.
        /// </summary>
        public List<Column> ColumnList => Columns.Values.ToList();
        public List<Row> RowList => Rows.Values.ToList();

        /// <summary>
        /// Number and Decimal share Double's value and Date shares DateTime's, so these names are
        /// indistinguishable once stored.
        /// </summary>
        public enum DataType
        {
            Text,
            Integer,
            Double,
            DateTime,
            Number = Double,
            Decimal = Double,
            Date = DateTime
        }

        public class Column
        {
            public int Index { get; set; }

            public DataType DataType { get; set; }

            public string Header { get; set; }

            public string Format { get; set; }
        }

        public class Row
        {
            public int Index { get; set; }

            public List<Cell> Cells { get; set; }
        }

        public class Cell
        {
            public string Value { get; set; }
        }
    }
}
