// Stand-in for BruTile 1.x/2.x (string tile levels): tile schema, resolutions, extents, tile index/range and the world<->tile transform; own code, only the members the client calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BruTile
{
    public enum YAxis { TMS, OSM }

    public struct Extent
    {
        /// <summary>
        /// Unlike BruTile's Extent, which throws an ArgumentException when a minimum is larger than
        /// its maximum, this stub stores any four values without checking them.
        /// </summary>
        public Extent(double minX, double minY, double maxX, double maxY) : this()
        {
            MinX = minX; MinY = minY; MaxX = maxX; MaxY = maxY;
        }

        public double MinX { get; private set; }
        public double MinY { get; private set; }
        public double MaxX { get; private set; }
        public double MaxY { get; private set; }
        public double CenterX { get { return (MinX + MaxX) / 2.0; } }
        public double CenterY { get { return (MinY + MaxY) / 2.0; } }
    }

    public struct Resolution
    {
        public Resolution(string id, double unitsPerPixel, int tileWidth = 256, int tileHeight = 256, double left = 0,
            double top = 0, int matrixWidth = 0, int matrixHeight = 0, double scaleDenominator = 0) : this()
        {
            Id = id; UnitsPerPixel = unitsPerPixel; TileWidth = tileWidth; TileHeight = tileHeight; Left = left; Top = top;
            MatrixWidth = matrixWidth; MatrixHeight = matrixHeight; ScaleDenominator = scaleDenominator;
        }

        public string Id { get; private set; }
        public double UnitsPerPixel { get; private set; }
        public double ScaleDenominator { get; private set; }
        public double Left { get; private set; }
        public double Top { get; private set; }
        public int TileWidth { get; private set; }
        public int TileHeight { get; private set; }
        public int MatrixWidth { get; private set; }
        public int MatrixHeight { get; private set; }
    }

    public struct TileIndex
    {
        public TileIndex(int col, int row, string level) : this() { Col = col; Row = row; Level = level; }

        public int Col { get; private set; }
        public int Row { get; private set; }
        public string Level { get; private set; }
    }

    public struct TileRange
    {
        public TileRange(int col, int row) : this(col, row, 1, 1) { }

        public TileRange(int firstCol, int firstRow, int colCount, int rowCount) : this()
        {
            FirstCol = firstCol; FirstRow = firstRow; ColCount = colCount; RowCount = rowCount;
        }

        public int FirstCol { get; private set; }
        public int FirstRow { get; private set; }
        public int ColCount { get; private set; }
        public int RowCount { get; private set; }
    }

    public class TileInfo
    {
        public TileIndex Index { get; set; }
        public Extent Extent { get; set; }
    }

    public interface ITileSchema
    {
        string Name { get; }
        Extent Extent { get; }
        string Format { get; }
        YAxis YAxis { get; }
        IDictionary<string, Resolution> Resolutions { get; }
        int GetTileWidth(string level);
        int GetTileHeight(string level);
        double GetOriginX(string level);
        double GetOriginY(string level);
        int GetMatrixWidth(string level);
        int GetMatrixHeight(string level);
        int GetMatrixFirstCol(string level);
        int GetMatrixFirstRow(string level);
        IEnumerable<TileInfo> GetTileInfos(Extent extent, string level);
        IEnumerable<TileInfo> GetTileInfos(Extent extent, double unitsPerPixel);
    }

    public static class TileTransform
    {
        /// <summary>Tiles covering the extent; with YAxis.OSM rows count down from the origin, with TMS up.</summary>
        public static TileRange WorldToTile(Extent extent, string level, ITileSchema schema)
        {
            double upp = schema.Resolutions[level].UnitsPerPixel;
            double w = upp * schema.GetTileWidth(level), h = upp * schema.GetTileHeight(level);
            double ox = schema.GetOriginX(level), oy = schema.GetOriginY(level);
            int firstCol = (int)Math.Floor((extent.MinX - ox) / w);
            int lastCol = (int)Math.Ceiling((extent.MaxX - ox) / w);
            int firstRow, lastRow;
            if (schema.YAxis == YAxis.OSM)
            {
                firstRow = (int)Math.Floor((oy - extent.MaxY) / h);
                lastRow = (int)Math.Ceiling((oy - extent.MinY) / h);
            }
            else
            {
                firstRow = (int)Math.Floor((extent.MinY - oy) / h);
                lastRow = (int)Math.Ceiling((extent.MaxY - oy) / h);
            }
            return new TileRange(firstCol, firstRow, lastCol - firstCol, lastRow - firstRow);
        }

        public static Extent TileToWorld(TileRange range, string level, ITileSchema schema)
        {
            double upp = schema.Resolutions[level].UnitsPerPixel;
            double w = upp * schema.GetTileWidth(level), h = upp * schema.GetTileHeight(level);
            double ox = schema.GetOriginX(level), oy = schema.GetOriginY(level);
            double minX = range.FirstCol * w + ox, maxX = (range.FirstCol + range.ColCount) * w + ox;
            if (schema.YAxis == YAxis.OSM)
                return new Extent(minX, oy - (range.FirstRow + range.RowCount) * h, maxX, oy - range.FirstRow * h);
            return new Extent(minX, range.FirstRow * h + oy, maxX, (range.FirstRow + range.RowCount) * h + oy);
        }
    }

    public static class TileSchema
    {
        /// <summary>The extent snapped outwards to the edges of the tiles it touches.</summary>
        public static Extent GetExtentOfTilesInView(ITileSchema schema, Extent extent, string level)
        {
            return TileTransform.TileToWorld(TileTransform.WorldToTile(extent, level, schema), level, schema);
        }
    }

    public static class Utilities
    {
        /// <summary>The level whose units per pixel are closest to the given value.</summary>
        public static string GetNearestLevel(IDictionary<string, Resolution> resolutions, double unitsPerPixel)
        {
            if (resolutions == null || resolutions.Count == 0) throw new ArgumentException("No tile resolutions");
            return resolutions.OrderBy(r => Math.Abs(r.Value.UnitsPerPixel - unitsPerPixel)).First().Key;
        }
    }
}
