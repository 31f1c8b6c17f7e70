namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using Domain;
    using Domain.ApiContracts;
    using Domain.ApiContracts.Exports;
    using Client.Infrastructure.Interfaces;
    using Helpers;
    using log4net;
    using Newtonsoft.Json;
    using Domain.Tasks;
    /// <summary>
    /// Pages through the species export on the service and writes each page to a spreadsheet at the
    /// given path.
    /// </summary>
    public class ExportActivitySpeciesTask :WSTaskBase
    {
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly SearchCriterionStructure _searchCriterion;
        private readonly Action<string> _taskCompleted;
        private readonly Action<string> _taskProgress;
        private readonly OpenXMLExporter _exporter;
        private readonly string _path = "";

        public ExportActivitySpeciesTask(ILog log, IRequestSecurityToken requestSecurityToken, string path, SearchCriterionStructure searchCriterion, Action<string> taskProgress, Action<string> taskCompleted)
            : base(log)
        {
            _requestSecurityToken = requestSecurityToken;
            if (searchCriterion == null)
            {
                throw new ArgumentNullException("searchCriterion");
            }
            _searchCriterion = searchCriterion;
            _taskCompleted = taskCompleted;
            _taskProgress = taskProgress;
            _path = path;
            _exporter = new OpenXMLExporter
            {
                OutputPath = path
            };
        }
        public override string Title
        {
            get
            {
                return "Hent eksport fil";
            }
        }

        private void UpdateProgress(int progress, int total)
        {
            _taskProgress(string.Format("Hent eksport fil {0}/{1}", progress, total));
        }
        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            
            var request = _searchCriterion.ToSearchRequest();
            // Page size 100 overrides the criterion's page size; Skip keeps its value from
            // Page*PageSize.
            request.Take = 100;
            _log.Info(string.Format("{0}: Export species to excel", DateTime.Now));
            _log.Info(JsonConvert.SerializeObject(request,Formatting.Indented));

            ServiceResult<ExportResponse> result;
            // The loop ends when Skip reaches the total or a page returns no tables.
            try
            {
            while (true)
            {
                result = RetryCallingService(request);
                if (!result.Success)
                {
                    // On failure the exporter is disposed and the completion callback never runs.
                    _exporter.Dispose();
                    return result.ToReceipts();
                }
                var speciesTexts =  GetSpeciesTexts(result.Data);
                foreach (var species in speciesTexts)
                {
                    _exporter.WriteSpeciesData(species);
                }
                // Skip is advanced before progress is shown, so progress counts the rows requested
                // so far.
                request.Skip += request.Take;

                var total = result.Data.Total;
                var progress = request.Skip;
                // Progress is capped at the total; with a total of 250 the third page gives Skip
                // 300 and is shown as 250/250.
                if (progress > total)
                {
                    progress =total;
                }
                
                UpdateProgress(progress, total);
                if (request.Skip >= total || speciesTexts.Count == 0)
                {
                    break;
                }
                // Collection is forced between pages to keep memory low during large exports.
                GC.Collect();
            }
            }
            catch
            {
                _exporter.Dispose();
                throw;
            }

            // The callback gets the file path before the exporter is disposed.
            _taskCompleted(_path);
            _exporter.Dispose();
            return result.ToReceipts();;
        }

        private ServiceResult<ExportResponse> RetryCallingService(ActivitySearchRequest request)
        {
            ServiceResult<ExportResponse> result = null;
            // Up to five retries with a five second wait after each failure, so one call is tried
            // at most six times.
            const int noOfTries = 5;
            int noOfTriesLeft = noOfTries;
            const int millisecondsToWait = 5*1000;
            do
            {
                // Each try runs inside RequestToken, so every retry asks for a security token
                // again.
                _requestSecurityToken.RequestToken(() =>
                {
                    var url = ApiUrls.ExportSpeciesTables() ?? "";
                    result = PostApiData<ExportResponse>(url, request);
                });
                // The result is assigned inside the callback; this check assumes RequestToken ran
                // it.
                if (!result.Success)
                {
                    if (noOfTriesLeft > 0)
                    {
                        Thread.Sleep(millisecondsToWait);
                    }
                }
            } while (!result.Success && noOfTriesLeft-- > 0);
            return result;
        }

        /// <summary>
        /// One SpeciesTextData for each table in the response, holding its columns and mapped rows.
        /// </summary>
        private List<SpeciesTextData> GetSpeciesTexts(ExportResponse response)
        {
            var speciesTexts = new List<SpeciesTextData>();
            foreach (var table in response.Tables)
            {
                var textData = new SpeciesTextData();
                textData.SpeciesColumns = table.ColumnList.Select(MapColumn).ToList();
                textData.Species = table.RowList.Select(r=> MapRow(table.ColumnList, r)).ToList();
                speciesTexts.Add(textData);
            }
            return speciesTexts;
        }

        /// <summary>
        /// Decimal maps to Float, DateTime to DateTime, and every other type to Text.
        /// </summary>
        private static ExportColumn MapColumn(ExportTable.Column x)
        {
            var column = new ExportColumn
            {
                Name = x.Header,
                Format = x.Format
            };
            if (x.DataType == ExportTable.DataType.Decimal)
            {
                column.Type = ExportDataType.Float;
            }
            else if (x.DataType == ExportTable.DataType.DateTime)
            {
                column.Type = ExportDataType.DateTime;
            }
            else
            {
                column.Type = ExportDataType.Text;
            }
            return column;
        }

        /// <summary>
        /// Cells are read by column index, so each row needs at least as many cells as there are
        /// columns.
        /// </summary>
        private static List<string> MapRow(List<ExportTable.Column> columns, ExportTable.Row row)
        {
            var rows = new List<string>();
            for (var i = 0; i < columns.Count; i++)
            {
                var columnType = columns[i].DataType;

                var v = row.Cells[i].Value;

                // Only non-empty date cells are changed; other cells pass through unchanged.
                if(columnType == ExportTable.DataType.DateTime && !string.IsNullOrEmpty(v))
                {
                    if (!string.IsNullOrEmpty(columns[i].Format))
                    {

                        DateTime date;
                        // With a format given, the value is parsed exactly with invariant culture;
                        // a cell that does not parse keeps its raw text.
                        if (DateTime.TryParseExact(v, columns[i].Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        {
                            // Dates are written day first without leading zeros, so the 5th of
                            // March 2021 becomes 5/3/2021.
                            v = date.ToString("d/M/yyyy", CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        DateTime date;
                        // Without a format, parsing uses the current culture, so results depend on
                        // the machine's settings.
                        if (DateTime.TryParse(v, out date))
                        {
                            v = date.ToString("d/M/yyyy", CultureInfo.InvariantCulture);
                        }
                    }
                }
                rows.Add(v);
            }
            return rows;
        }
    }
}
