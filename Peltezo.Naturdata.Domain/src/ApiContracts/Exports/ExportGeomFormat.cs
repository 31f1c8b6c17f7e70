/*
 * Geometry export formats; ShapeFile is an alias with Shapefile's value.
 */
namespace Peltezo.Naturdata.Domain.ApiContracts.Exports
{
    public enum ExportGeomFormat
    {
        GML = 1,
        Shapefile = 2,
        MapInfo = 3,
        ShapeFile = Shapefile
    }
}
