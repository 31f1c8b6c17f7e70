/*
 * Geometry operations on WKT strings: type detection, conversion from GIS files, Z removal,
 * coordinates as nested point lists, combining shapes, picking the largest-area shape, coordinate
 * system transforms, and validation with repair.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Services
{
    public interface IGeometryService
    {
        int GetDefaultCoordinateSystemId();
        int GetUICoordinateSystemId();
        List<IdText> GetSupportCoordinateSystems();
        GeomType GetGeomType(string shapeWkt);
        string ConvertToWktFromGisFile(string filePath);
        string RemoveZ(string shapeWkt);
        List<List<GeometryPoint>> GetCoordinates(string shapeWkt);
        string CombineShapeWkts(List<string> shapeWkts);
        string GetMaxAreaShapeWkt(List<string> shapeWkts);
        /// <summary>
        /// The point overload returns a double array, and the shape overload returns a transformed
        /// WKT string.
        /// </summary>
        double[] TransformCoordinateSystem(double x, double y, int fromSystemId, int toSystemId);
        string TransformCoordinateSystem(string shapeWkt, int fromSystemId, int toSystemId);
        bool ValidateShapeWkt(string shapeWkt);
        string MakeValidIfShapeIsInvalid(string shapeWkt);
        string ConvertToShapeWkt(List<List<GeometryPoint>> coordinates);
    }
}
