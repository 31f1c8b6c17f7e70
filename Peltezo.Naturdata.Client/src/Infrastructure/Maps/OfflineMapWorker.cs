/*
 * Downloads map tiles for the offline map areas into two tile stores and reports progress through
 * the event aggregator. An OfflineMapAreaUpdatedEvent starts a background run unless one is
 * already running; in that case a flag makes the running loop do one more pass, so only one run is
 * active at a time and updates that arrive during a run collapse into a single further pass. Each
 * pass first makes sure the background image file exists. Prepare then builds one Job per layer:
 * it removes deleted areas, rewrites the store's metadata and works out the tiles still missing.
 * Fetch downloads those tiles in batches and then marks the areas completed. An exception ends the
 * pass with an Error status instead of Done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BruTile;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Microsoft.Practices.Prism.Events;
using Newtonsoft.Json;
using log4net;

namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    /// <summary>
    /// Keeps the offline maps in step with the chosen download areas: when the areas are updated it removes the
    /// tiles of deleted areas and downloads the tiles of the others into base.mbtiles (Tile1km: tiles down to
    /// about 1 km) or orto.mbtiles (Tile250m: down to about 250 m), reporting progress as OfflineMapStatusUpdatedEvent.
    /// </summary>
    public class OfflineMapWorker
    {
        /// <summary>
        /// Number of tiles downloaded and written per UpdateTiles call, with a Fetching status
        /// published after each batch; for example, 450 missing tiles give batches of 200, 200 and
        /// 50.
        /// </summary>
        private const int TileBatchSize = 200;

        private readonly IEventAggregator _eventAggregator;
        private readonly IOfflineMapAreaRepository _areaRepository;
        private readonly ILog _log;
        /// <summary>
        /// Guards _running and _runAgain, which OnAreasUpdated uses on the publisher's thread and
        /// RunUntilUpToDate uses on the task's thread.
        /// </summary>
        private readonly object _sync = new object();
        private bool _running;
        private bool _runAgain;

        public OfflineMapWorker(IEventAggregator eventAggregator, IOfflineMapAreaRepository areaRepository, ILog log)
        {
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            if (areaRepository == null) throw new ArgumentNullException("areaRepository");
            if (log == null) throw new ArgumentNullException("log");
            _eventAggregator = eventAggregator;
            _areaRepository = areaRepository;
            _log = log;
            // Subscribed on the publisher's thread with the subscriber reference kept alive, so
            // the worker stays subscribed for as long as the aggregator holds it.
            _eventAggregator.GetEvent<OfflineMapAreaUpdatedEvent>().Subscribe(OnAreasUpdated, ThreadOption.PublisherThread, true);
        }

        /// <summary>
        /// The payload is ignored, so any update triggers work. _running is claimed under the lock
        /// before the task starts, so two quick publishes cannot start two tasks; the second one
        /// only sets _runAgain.
        /// </summary>
        private void OnAreasUpdated(bool updated)
        {
            lock (_sync)
            {
                if (_running)
                {
                    _runAgain = true;
                    return;
                }
                _running = true;
            }
            Task.Factory.StartNew(RunUntilUpToDate);
        }

        private void RunUntilUpToDate()
        {
            bool again;
            do
            {
                Run();
                lock (_sync)
                {
                    // Reading _runAgain and clearing _running happen in one lock. An update that
                    // arrives before this point causes another pass, and one that arrives after it
                    // sees _running false and starts its own task, so no update is dropped.
                    again = _running = _runAgain;
                    _runAgain = false;
                }
            }
            while (again);
        }

        /// <summary>
        /// Brings both offline maps up to date with the areas in the repository.
        /// </summary>
        public void Run()
        {
            try
            {
                Publish(OfflineMapStatusType.Preparing, 0, 0, 0);
                DownloadBackgroundImage();
                var areas = _areaRepository.GetAll();
                // Tile1km and Base areas go to the base layer with 1000 m as the finest tile size;
                // Tile250m and Orto areas go to the orto layer with 250 m. Both jobs are prepared
                // before any fetch, so the published totals cover both layers from the start.
                var jobs = new[]
                {
                    Prepare(areas.Where(a => a.Type == OfflineMapType.Tile1km || a.Type == OfflineMapType.Base).ToList(), MapLayerType.BaseOffline, 1000),
                    Prepare(areas.Where(a => a.Type == OfflineMapType.Tile250m || a.Type == OfflineMapType.Orto).ToList(), MapLayerType.OrtoOffline, 250)
                };
                var totalAreas = jobs.Sum(j => j.Areas.Count);
                var totalTiles = jobs.Sum(j => j.Missing.Count);
                var fetched = 0;
                foreach (var job in jobs)
                {
                    // The running count is carried from one job to the next, so the Fetching
                    // figure rises steadily toward totalTiles across both layers.
                    fetched = Fetch(job, totalAreas, totalTiles, fetched);
                }
                Publish(OfflineMapStatusType.Done, totalAreas, totalTiles, fetched);
            }
            catch (Exception e)
            {
                _log.Error("Offline map download", e);
                // The Error payload carries only the exception message; the full exception goes to
                // the log just before.
                _eventAggregator.GetEvent<OfflineMapStatusUpdatedEvent>().Publish(new OfflineMapStatusPayload { Type = OfflineMapStatusType.Error, ErrorMessage = e.Message });
            }
        }

        private class Job
        {
            public MBTilesRepository Repository;
            public MapFactory.HttpTileSource Source;
            public List<OfflineMapArea> Areas;
            public Dictionary<OfflineMapArea, List<TileInfo>> AreaTiles;
            public List<TileInfo> Missing;
        }

        private Job Prepare(List<OfflineMapArea> areas, MapLayerType layerType, double finestTileSize)
        {
            var schema = MapFactory.CreateTileSchema(MapFactory.GetLayerName(layerType));
            // Picks the level whose resolution is nearest finestTileSize / 256 metres per pixel.
            // For the base layer that is 1000 / 256 ≈ 3.9, so one 256-pixel tile spans about 1000
            // m.
            var level = Utilities.GetNearestLevel(schema.Resolutions, finestTileSize / 256);
            var job = new Job
            {
                Repository = new MBTilesRepository(MapFactory.GetOfflineMapFilePath(layerType)),
                Source = new MapFactory.HttpTileSource(schema),
                Areas = areas.Where(a => !a.Deleted).ToList()
            };

            // Tiles of deleted areas are removed from the tile store first, and only then are the
            // areas removed from the area repository. The repository call is skipped when there is
            // nothing to delete.
            var deleted = areas.Where(a => a.Deleted).ToList();
            foreach (var area in deleted)
            {
                job.Repository.DeleteTiles(area.Id);
            }
            if (deleted.Count > 0)
            {
                _areaRepository.DeleteAreas(deleted);
            }

            var box = MapFactory.DKBBox;
            // Rewritten on every pass from the schema, the target level, DKBBox's centre as "x,y"
            // and its bounds as "minX,minY,maxX,maxY", with the whole schema also stored as JSON.
            job.Repository.UpdateMetadata(schema.Name, 0, int.Parse(level), box.Centre.X + "," + box.Centre.Y, box.MinX + "," + box.MinY + "," + box.MaxX + "," + box.MaxY, schema.Format, JsonConvert.SerializeObject(schema));

            // Only areas not yet Completed get tile lists, so completed areas are neither
            // downloaded nor relinked.
            job.AreaTiles = job.Areas.Where(a => !a.Completed).ToDictionary(a => a, a => TileFetchStrategy.GetTiles(schema, new Extent(a.MinX, a.MinY, a.MaxX, a.MaxY), level));
            var stored = job.Repository.GetTileIds();
            // A tile shared by overlapping areas is kept once by its Id, and tiles already in the
            // store are dropped, so each missing tile is downloaded only once.
            job.Missing = job.AreaTiles.Values.SelectMany(t => t).GroupBy(Id).Select(g => g.First()).Where(t => !stored.Contains(Id(t))).ToList();
            return job;
        }

        private int Fetch(Job job, int totalAreas, int totalTiles, int fetched)
        {
            // Tiles are numbered in order and grouped by index / TileBatchSize; for example, the
            // tile at index 450 falls into batch 450 / 200 = 2.
            foreach (var batch in job.Missing.Select((t, i) => new { t, i }).GroupBy(x => x.i / TileBatchSize, x => x.t))
            {
                // Each tile is downloaded synchronously while the batch list is built. A failing
                // download throws out of Run, so batches already written stay stored, and a later
                // pass skips them as already present.
                job.Repository.UpdateTiles(batch.Select(t => new TileDataIndex { Id = Id(t), Level = int.Parse(t.Index.Level), Column = t.Index.Col, Row = t.Index.Row, Data = job.Source.GetTile(t) }).ToList());
                fetched += batch.Count();
                Publish(OfflineMapStatusType.Fetching, totalAreas, totalTiles, fetched);
            }

            // Runs only after every batch has succeeded. Links are written for all tiles of each
            // area, including tiles that were stored earlier, and only then is the area marked
            // completed, so an area from a failed pass is retried.
            foreach (var pair in job.AreaTiles)
            {
                job.Repository.UpdateAreaTiles(pair.Value.Select(t => new AreaTile { AreaId = pair.Key.Id, TileId = Id(t) }).ToList());
                pair.Key.Completed = true;
                pair.Key.IsNew = false;
                pair.Key.IsEmpty = false;
            }
            if (job.AreaTiles.Count > 0)
            {
                _areaRepository.Update(job.AreaTiles.Keys.ToList());
            }
            return fetched;
        }

        /// <summary>
        /// Downloaded only when the file is missing. The URL is the storage URL and the file name
        /// joined as plain strings, with no separator added.
        /// </summary>
        private void DownloadBackgroundImage()
        {
            var file = AppConfigManager.Instance.BgImageMapFilePath;
            if (File.Exists(file))
            {
                return;
            }
            using (var client = new WebClient())
            {
                client.DownloadFile(AppConfigManager.Instance.OfflineMapStorageUrl + AppConfigManager.Instance.BgImageMapFileName, file);
            }
        }

        /// <summary>
        /// The Id depends only on level, column and row. The same tile in two areas therefore gets
        /// one Id, which lets the deduplication and the "already stored" check in Prepare match it.
        /// </summary>
        private static string Id(TileInfo tile)
        {
            return new TileDataIndex { Level = int.Parse(tile.Index.Level), Column = tile.Index.Col, Row = tile.Index.Row }.CreateId();
        }

        private void Publish(OfflineMapStatusType type, int totalAreas, int totalTiles, int fetched)
        {
            _eventAggregator.GetEvent<OfflineMapStatusUpdatedEvent>().Publish(new OfflineMapStatusPayload { Type = type, TotalAreas = totalAreas, TotalTiles = totalTiles, TotalFetched = fetched });
        }
    }
}
