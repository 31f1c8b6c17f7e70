/*
 * Renders PNG map snapshots of an activity's shape, and of each sub-activity's shape, over two
 * background layers, and deletes images in a folder that belong to no listed activity.
 * GenerateActivityImages starts one task per shape and layer pair, each calling
 * GenerateActivityImage, and blocks until all are done. Each call builds its own SharpMap Map from
 * a background layer from MapFactory and a styled vector layer from GetVectorLayer, zooms to a
 * padded envelope and saves the result. Files are named identifier_s.png or identifier_o.png, and
 * CleanUpActivityImages keys on that identifier plus underscore prefix.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;

using SharpMap;
using SharpMap.Data.Providers;
using SharpMap.Layers;
using SharpMap.Styles;

using NetTopologySuite.Geometries;

using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Client.Infrastructure.Maps;

namespace Peltezo.Naturdata.Client.Helpers
{
    public class ActivityHelper
    {
        /// <summary>
        /// Spatial reference id given to the map, to the background layer via MapFactory and to the
        /// vector layer, so all three use the same coordinate system.
        /// </summary>
        public const int SRID = 25832;

        /// <summary>
        /// Generate images from location value of the given activity
        /// </summary>
        public static void GenerateActivityImages(string outputFolder, ActivityStructure activity, int width = 800, int height = 400)
        {
            // A null activity is rejected before any folder is created or task started.
            if (activity == null)
            {
                throw new InvalidDataException("Invalid data");
            }

            // The folder is created once here, before the tasks start, so the parallel renders
            // only have to save into it.
            if (!Directory.Exists(outputFolder))
            {
                Directory.CreateDirectory(outputFolder);
            }

            // Generate images for activity
            List<Task> tasks = new List<Task>();

            // The parent's own images are skipped when it has no WKT, but its sub-activities are
            // still rendered. Sub-activity files are named parentId_subId, so they also start with
            // the parent id and an underscore.
            if (activity.Location != null && !string.IsNullOrEmpty(activity.Location.ShapeWkt))
            {
                // Map base
                tasks.Add(Task.Factory.StartNew(() => GenerateActivityImage(outputFolder, activity.Identifier.ToString(), activity.Location.ShapeWkt,
                                                                            MapLayerType.BaseOnline,
                                                                            width, height)));
                // Map orto
                tasks.Add(Task.Factory.StartNew(() => GenerateActivityImage(outputFolder, activity.Identifier.ToString(), activity.Location.ShapeWkt,
                                                                            MapLayerType.OrtoOnline,
                                                                            width, height)));
            }

            // Generate images for all sub activity
            foreach(var subActivity in activity.SubActivityStructures.Where(act=>act.Location!=null && !string.IsNullOrEmpty(act.Location.ShapeWkt)))
            {
                // Map base
                tasks.Add(Task.Factory.StartNew(() => GenerateActivityImage(outputFolder, activity.Identifier.ToString() + "_" + subActivity.Identifier.ToString(), subActivity.Location.ShapeWkt,
                                                                            MapLayerType.BaseOnline,
                                                                            width, height)));
                // Map orto
                tasks.Add(Task.Factory.StartNew(() => GenerateActivityImage(outputFolder, activity.Identifier.ToString() + "_" + subActivity.Identifier.ToString(), subActivity.Location.ShapeWkt,
                                                                            MapLayerType.OrtoOnline,
                                                                            width, height)));
            }

            // Wait until all images are generated!
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Generate an image from a given WKT app the output file named with the following pattern: 
        /// activityIdentifier + '_' + (1 letter represents layer[s]/[o]) + '.png' of the image
        /// </summary>
        public static void GenerateActivityImage(string outputFolder, string activityIdentifier, string shapeWkt, 
                                                 MapLayerType layer,
                                                 int width = 800, int height = 400)
        {
            // An empty WKT writes no file and does not throw.
            if (string.IsNullOrEmpty(shapeWkt))
            {
                return;
            }

            // The pixel size sets the PNG size. The transparent background leaves any area the
            // background layer does not paint transparent in the PNG.
            Map map = new Map(new Size(width, height))
            {
                BackColor = Color.Transparent,
                SRID = ActivityHelper.SRID,
            };
            // The map is disposed only after the image has been saved.
            using (map)
            {
                // Add layer
                map.BackgroundLayer.Add(MapFactory.GetLayer(layer, ActivityHelper.SRID));

                // Add shape layer
                var shapeLayer = GetVectorLayer(new GeometryProvider(shapeWkt));
                // The shape goes in Layers and the map tiles in BackgroundLayer, so the shape is
                // drawn over the tiles.
                map.Layers.Add(shapeLayer);

                // Clone envelope
                var envelope = shapeLayer.Envelope.Copy();
                // The envelope is copied first because ExpandBy changes it in place, and the
                // layer's own envelope must stay as it is. ExpandBy adds the amount on each side.
                // A point, 0 by 0, becomes 100 by 100 map units. A 200 by 100 shape becomes 600 by
                // 300, so the shape fills the middle third. Because the test uses "or", a 40 by
                // 1000 shape only gets the fixed 50-unit padding.
                if (envelope.Width < 50 || envelope.Height < 50)
                {
                    envelope.ExpandBy(50, 50);
                }
                else
                {
                    envelope.ExpandBy(envelope.Width, envelope.Height);
                }
                // The view is set from the padded box, not from the bare shape, so the shape has
                // margin around it.
                map.ZoomToBox(envelope);

                // Get image
                var image = map.GetMap();
                // When no image comes back, no file is written.
                if (image != null)
                {
                    using (image)
                    {
                        // BaseOnline gives "s". Every other layer type gives "o".
                        string prefix = (layer == MapLayerType.BaseOnline) ? "s" : "o";
                        // Each identifier and layer pair maps to one fixed file, so a rerun
                        // overwrites it and the parallel tasks write to distinct files.
                        var outputFile = Path.Combine(outputFolder, $"{activityIdentifier}_{prefix}.png");
                        image.Save(outputFile);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the "Shapes" layer from the WKT provider. Polygons get a half-transparent pink
        /// fill with a 5 px dark blue outline, and points are drawn 50 px wide in pink.
        /// </summary>
        private static VectorLayer GetVectorLayer(GeometryProvider dataSource)
        {
            VectorLayer layer = new VectorLayer("Shapes")
            {
                DataSource = dataSource
            };
            // Same SRID as the map that this layer is added to.
            layer.SRID = SRID;

            // Set styles
            layer.Style = new VectorStyle
            {
                Enabled = true,
                Fill = new SolidBrush(Color.FromArgb(100, 255, 64, 129)),

                EnableOutline = true,
                LineOffset = 0.0f,
                Line =
                {
                    Color = Color.FromArgb(200, Color.DarkBlue),
                    Width = 5f
                },
                // Point style
                PointColor = new SolidBrush(Color.FromArgb(200, 255, 64, 129)),
                PointSize = 50
            };
            // Anti-aliasing smooths the thick outlines and large points.
            layer.SmoothingMode = SmoothingMode.AntiAlias;

            return layer;
        }

        /// <summary>
        /// Delete images not belong to activity in the given list
        /// </summary>
        public static void CleanUpActivityImages(string folderPath, List<int> activityIds)
        {
            // Ids are compared as strings against file-name prefixes.
            var ids = activityIds.Select(p => p.ToString()).ToList();
            foreach (var fileName in Directory.GetFiles(folderPath))
            {
                var inputFileName = Path.GetFileName(fileName);
                // A file is kept when its name starts with a listed id plus "_". With ids [12],
                // "12_s.png" and "12_34_o.png" are kept. "123_s.png" is deleted, because it does
                // not start with "12_".
                if (!ids.Any(id => inputFileName.StartsWith(id + "_")) && File.Exists(fileName))
                {
                    // A failed delete is ignored, so a locked file stays and the loop goes on with
                    // the remaining files.
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch
                    {

                    }
                }
            }
        }
    }
}
