/*
 * Geometry kinds; the upper-case names and Polygon are aliases, so Polygon and POLYGON both equal
 * Shape (1).
 */
namespace Peltezo.Naturdata.Domain
{
    public enum GeomType
    {
        None = 0,
        Shape = 1,
        Line = 2,
        Point = 3,
        NONE = None,
        POLYGON = Shape,
        Polygon = Shape,
        LINE = Line,
        POINT = Point
    }
}
