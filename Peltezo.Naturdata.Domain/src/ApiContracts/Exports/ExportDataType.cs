/*
 * Export column data types; String, Number, Float and DateTime are aliases of the four base
 * values.
 */
namespace Peltezo.Naturdata.Domain.ApiContracts.Exports
{
    public enum ExportDataType
    {
        Text = 1,
        Numeric = 2,
        Date = 3,
        Int = 4,
        String = Text,
        Number = Numeric,
        Float = Numeric,
        DateTime = Date
    }
}
