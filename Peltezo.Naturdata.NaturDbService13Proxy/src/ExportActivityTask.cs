using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Exports;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy.Helpers;
using log4net;
using Newtonsoft.Json;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Task to export activities to file
    /// </summary>
    public class ExportActivityTask : WSTaskBase
    {
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly SearchCriterionStructure _searchCriterion;
        private readonly Action<string> _taskCompleted;
        private readonly Action<string> _taskProgress;

        private readonly string _path = "";
        private readonly OpenXMLExporter _exporter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="log">log to record error</param>
        /// <param name="requestSecurityToken"></param>
        /// <param name="path"></param>
        /// <param name="searchCriterion">search criteria</param>
        /// <param name="taskProgress">on task progress callback action</param>
        /// <param name="taskCompleted">on task completed callback action</param>
        public ExportActivityTask(
              ILog log
            , IRequestSecurityToken requestSecurityToken
            , string path
            , SearchCriterionStructure searchCriterion
            , Action<string> taskProgress
            , Action<string> taskCompleted)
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
            _exporter = new OpenXMLExporter { OutputPath = path };
        }

        /// <summary>
        /// Name of the task
        /// </summary>
        public override string Title
        {
            get { return "Hent eksport fil"; }
        }

        private void UpdateProgress(int progress, int total)
        {
            _taskProgress(string.Format("Hent eksport fil {0}/{1}", progress, total));
        }

        /// <summary>
        /// Call the export service
        /// </summary>
        /// <returns>Receipt of the service call</returns>
        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var request = _searchCriterion.ToSearchRequest();

            // Pages of 100 activities; Skip advances by this amount after each page.
            request.Take = 100;
          
            _log.Info(string.Format("{0}: Export activities to excel", DateTime.Now));
            _log.Info(JsonConvert.SerializeObject(request, Formatting.Indented));

            ServiceResult<ExportResponse> result;
            try
            {
            while (true)
            {
                // Each page is retried on its own; a page that still fails ends the whole export
                // and the completed callback never runs.
                result = RetryCallingService(request);

                if (!result.Success)
                {
                    // The exporter is disposed on both exits so the output file is released even
                    // on failure.
                    _exporter.Dispose();
                    return result.ToReceipts();
                }

                var data = GetActivityTexts(result.Data);

                foreach (var activityTextData in data)
                {
                    _exporter.WriteActivityData(activityTextData);
                }

                // ..then load the next set, if any
                request.Skip += request.Take;

                // actual total
                var total = result.Data.Total;

                // if page extends over total, correct page end to indicate the number of total acticities is correct
                var displayedUntil = request.Skip;
                // Clamps the shown count, e.g. total 250 after the third page gives Skip 300 but
                // shows 250/250.
                if (displayedUntil > total)
                {
                    displayedUntil = total;
                }

                UpdateProgress(displayedUntil, total);

                // if all activities are fetched or nothing was received we are done with paging
                if (request.Skip >= total || data.Count == 0)
                {
                    break;
                }

                GC.Collect();
            }
            }
            catch
            {
                _exporter.Dispose();
                throw;
            }
            
            _taskCompleted(_path);
            _exporter.Dispose();
            
            return result.ToReceipts();
        }

        /// <summary>
        /// Makes up to six calls: the first plus five retries, waiting 5 seconds after each
        /// failure, so a lasting failure blocks about 25 seconds before the last result is
        /// returned.
        /// </summary>
        private ServiceResult<ExportResponse> RetryCallingService(ActivitySearchRequest request)
        {
            ServiceResult<ExportResponse> result = null;
            const int N_OF_RETRIES = 5;
            
            var retryNo = N_OF_RETRIES;
            const int SLEEP_MILLIS = 5000;

            do
            {
                // The call runs inside RequestToken so each attempt, including retries, goes
                // through the token request.
                _requestSecurityToken.RequestToken(
                    () =>
                    {
                        var apiUrl = ApiUrls.ExportActivityTables() ?? "";
                        result = PostApiData<ExportResponse>(apiUrl, request);
                    });

                if (!result.Success && retryNo > 0)
                {
                    Thread.Sleep(SLEEP_MILLIS);
                }
            } while (!result.Success && retryNo-- > 0);

            return result;

        }
        
        /// <summary>
        /// Builds one ActivityTextData per group name from the tables with the names shown; groups
        /// without an activity table are skipped.
        /// </summary>
        private List<ActivityTextData> GetActivityTexts(ExportResponse response)
        {
            var allDisplayTablesPerActivityTypes = new List<ActivityTextData>();

            var tablesPerType = response.Tables.GroupBy(x => x.GroupName).ToList();

            foreach (var tables in tablesPerType)
            {
                var activityTables = tables.Where(x => x.Name == "Aktiviteter").ToList();
                if (activityTables.Count == 0)
                {
                    continue; // just to be sure
                }

                var documentTables = tables.Where(x => x.Name == "Dokumenter").ToList();
                var speciesRegTables = tables.Where(x => x.Name == "ArtReg").ToList();
                var changeLogTables = tables.Where(x => x.Name == "Ændringshistorik").ToList();

                // Columns come from the first table of each kind, and rows of every table of that
                // kind are mapped against those columns, so all such tables must share the same
                // column layout.
                var activityTable = activityTables.First();

                var textData = new ActivityTextData
                {
                    ActivityTypeId = activityTable.Id,
                    ActivityTypeName = activityTable.GroupName,
                    ActivityColumns = activityTable.ColumnList.Select(MapColumn).ToList(),
                    Activities =  activityTables.SelectMany(x => x.RowList.Select(r => MapRow(activityTable.ColumnList, r))).ToList()
                };


                if (documentTables.Count > 0)
                {
                    textData.DocumentColumns = documentTables[0].ColumnList.Select(MapColumn).ToList();
                    textData.Documents = documentTables.SelectMany(x => x.RowList.Select(r => MapRow(documentTables[0].ColumnList, r))).ToList();
                }

                if (speciesRegTables.Count > 0)
                {
                    textData.SpeciesColumns = speciesRegTables[0].ColumnList.Select(MapColumn).ToList();
                    textData.Species = speciesRegTables.SelectMany(x => x.RowList.Select(r => MapRow(speciesRegTables[0].ColumnList, r))).ToList();
                }

                if (changeLogTables.Count > 0)
                {
                    textData.ChangeLogColumns = changeLogTables[0].ColumnList.Select(MapColumn).ToList();
                    textData.ChangeLogs = changeLogTables.SelectMany(x => x.RowList.Select(r => MapRow(changeLogTables[0].ColumnList, r))).ToList();
                }

                allDisplayTablesPerActivityTypes.Add(textData);

            }

            return allDisplayTablesPerActivityTypes;
        }

        /// <summary>
        /// Any data type other than Number or Date is written as a string.
        /// </summary>
        private static ExportColumn MapColumn(ExportTable.Column x)
        {
            var column = new ExportColumn
            {
                Name = x.Header,
                Format = x.Format
            };

            if (x.DataType == ExportTable.DataType.Number)
            {
                column.Type = ExportDataType.Number;
            }
            else if (x.DataType == ExportTable.DataType.Date)
            {
                column.Type = ExportDataType.Date;
            }
            else
            {
                column.Type = ExportDataType.String;
            }

            return column;
        }

        /// <summary>
        /// Reads one cell per column by position, so each row needs at least as many cells as there
        /// are columns.
        /// </summary>
        private static List<string> MapRow(List<ExportTable.Column> columns, ExportTable.Row row)
        {
            var rowValues = new List<string>();
            for (var i = 0; i < columns.Count; i++)
            {
                var dataType = columns[i].DataType;
                var value = row.Cells[i].Value;

                // Dates are rewritten as d/M/yyyy, e.g. a value read as 5 March 2021 becomes
                // 5/3/2021; values that fail to parse are kept as received.
                if (dataType == ExportTable.DataType.Date && !string.IsNullOrEmpty(value))
                {  // parse date with format to convert to right format
                    if (!string.IsNullOrEmpty(columns[i].Format))
                    {
                        DateTime dd;
                        // With a column format the value must match it exactly under the invariant
                        // culture.
                        if (DateTime.TryParseExact(value, columns[i].Format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dd))
                        {
                            value = dd.ToString("d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        DateTime dd;
                        // Without a format, parsing uses the current culture, so the same text may
                        // read differently on machines with other settings.
                        if (DateTime.TryParse(value, out dd))
                        {
                            value = dd.ToString("d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }

                rowValues.Add(value);
            }
            return rowValues;
        }
    }
}
