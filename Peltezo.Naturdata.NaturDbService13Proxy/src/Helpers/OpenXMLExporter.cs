using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Peltezo.Naturdata.Domain.ApiContracts.Exports;

namespace Peltezo.Naturdata.NaturDbService13Proxy.Helpers
{
    /// <summary>
    /// Streams rows into xlsx files, keeping one open document, worksheet part, writer, row counter
    /// and sheet counter per key in _dict until Dispose.
    /// </summary>
    public class OpenXMLExporter
    {
        /// <summary>
        /// Once a sheet would pass this many rows, writing moves on to a new sheet named with a
        /// numeric suffix.
        /// </summary>
        public uint MAX_ROWS = 900000;

        public string OutputPath { get; set; }

        public void WriteActivityData(ActivityTextData data)
        {
            // Writing runs under en-US so numbers and dates use one format whatever the machine
            // culture; the old culture is restored even if a write throws.
            var oldCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
            WriteActivityData(data.ActivityTypeId, data.ActivityTypeName, "Aktiviteter", data.ActivityColumns, data.Activities);
            WriteActivityData(data.ActivityTypeId, data.ActivityTypeName, "ArtReg", data.SpeciesColumns, data.Species);
            WriteActivityData(data.ActivityTypeId, data.ActivityTypeName, "Dokumenter", data.DocumentColumns, data.Documents);
            WriteActivityData(data.ActivityTypeId, data.ActivityTypeName, "Ændringshistorik", data.ChangeLogColumns, data.ChangeLogs);
            }
            finally
            {
            Thread.CurrentThread.CurrentCulture = oldCulture;
            }
        }

        public void WriteActivityData(int activityTypeId, string activityName, string sheetName, IEnumerable<ExportColumn> columns, IEnumerable<IEnumerable<string>> data)
        {
            // Keys include the type name, so the row counter (uint) and sheet counter (short)
            // share a sheetName without colliding.
            var rows = GetObject<uint>(activityTypeId, sheetName, () => 1);
            var sheetCount = GetObject<short>(activityTypeId, sheetName, () => 0);
            // Example: 899,990 rows written plus a batch of 20 gives 900,010 > 900,000, so the
            // current sheet is closed and the batch starts "Aktiviteter1" at row 1.
            if (rows + data.Count() > MAX_ROWS)
            {
                rows = 1;
                sheetCount += 1;

                var writer = GetObject<OpenXmlWriter>(activityTypeId, sheetName);
                // Dropping the writer and part from _dict forces the lambdas below to create a
                // fresh sheet and header.
                if (writer != null)
                    OpenXMLHelper.CloseWorksheetPart(writer);
                RemoveObject<OpenXmlWriter>(activityTypeId, sheetName);
                RemoveObject<WorksheetPart>(activityTypeId, sheetName);
                SetObject(activityTypeId, sheetName, sheetCount);
            }

            // An empty sheet name keys the workbook, giving one file per activity type shared by
            // all four sheets.
            var doc = GetObject(activityTypeId, string.Empty, () => CreateDoc(activityName));
            var worksheetPart = GetObject(activityTypeId, sheetName, () =>
                {
                    var sheetNameInstance = sheetName;
                    if (sheetCount > 0)
                        sheetNameInstance = sheetName + sheetCount;
                    return OpenXMLHelper.GetWorksheetPart(doc, sheetNameInstance);
                });
            // The header is written only when a writer is first created, that is once per physical
            // sheet.
            var writer2 = GetObject(activityTypeId, sheetName, () =>
                {
                    var inst = OpenXMLHelper.GetWorksheetPartWriter(worksheetPart);
                    OpenXMLHelper.WriteDataHeaderSax(inst, columns);
                    return inst;
                });
            OpenXMLHelper.WriteDataSax(writer2, columns, data, rows);
            // Row 1 holds the header, so the counter starts at 1 and is the index the next batch
            // writes from.
            SetObject(activityTypeId, sheetName, rows + (uint)data.Count());
        }

        public void WriteSpeciesData(SpeciesTextData data)
        {
            WriteData("ActivitySpecies", "Species", data.SpeciesColumns, data.Species);
        }

        /// <summary>
        /// Same paging as WriteActivityData, but keyed by name strings; the workbook is keyed by
        /// spreadSheetName, so sheets passed with the same spreadsheet name share one file.
        /// </summary>
        public void WriteData(string spreadSheetName, string sheetName, IEnumerable<ExportColumn> columns, IEnumerable<IEnumerable<string>> data)
        {
            var rowsName = sheetName + "Rows";
            var worksheetPartName = sheetName + "Part";
            var writerName = sheetName + "Writer";
            var sheetCountName = sheetName + "Count";

            var sheetCount = GetObject<short>(sheetCountName, () => 0);
            // The 1u literal makes T uint so the key holds the same type that SetObject stores on
            // the next line.
            var rows = GetObject(rowsName, () => 1u);
            if (rows + data.Count() > MAX_ROWS)
            {
                rows = 1;
                sheetCount += 1;

                var writer = GetObject<OpenXmlWriter>(writerName);
                if (writer != null)
                    OpenXMLHelper.CloseWorksheetPart(writer);
                RemoveObject<OpenXmlWriter>(writerName);
                RemoveObject<WorksheetPart>(worksheetPartName);
                SetObject(sheetCountName, sheetCount);
            }

            var doc = GetObject(spreadSheetName, () => CreateDoc(spreadSheetName));
            var worksheetPart = GetObject(worksheetPartName, () =>
                {
                    var sheetNameInstance = sheetName;
                    if (sheetCount > 0)
                        sheetNameInstance = sheetName + sheetCount;
                    return OpenXMLHelper.GetWorksheetPart(doc, sheetNameInstance);
                });
            var writer2 = GetObject(writerName, () =>
                {
                    var inst = OpenXMLHelper.GetWorksheetPartWriter(worksheetPart);
                    OpenXMLHelper.WriteDataHeaderSax(inst, columns);
                    return inst;
                });

            OpenXMLHelper.WriteDataSax(writer2, columns, data, rows);
            SetObject(rowsName, rows + (uint)data.Count());
        }

        /// <summary>
        /// Writers must be closed before their workbooks are saved and closed, and _dict is cleared
        /// so the exporter holds no closed objects.
        /// </summary>
        public void Dispose()
        {
            foreach (var writer in GetObjects<OpenXmlWriter>())
            {
                OpenXMLHelper.CloseWorksheetPart(writer);
            }
            foreach (var doc in GetObjects<SpreadsheetDocument>())
            {
                doc.WorkbookPart.Workbook.Save();
                doc.Close();
            }
            _dict.Clear();
        }

        private IDictionary<string, object> _dict = new Dictionary<string, object>();

        /// <summary>
        /// Returns the cached value, creating it with init when absent; without init a missing key
        /// yields default(T) and nothing is stored.
        /// </summary>
        private T GetObject<T>(int activityType, string sheetName, Func<T> init = null)
        {
            var key = string.Format("{0}_{1}_{2}", activityType, sheetName, typeof(T).Name);
            if (!_dict.ContainsKey(key))
            {
                if (init != null)
                _dict.Add(key, init());
                else
                    return default(T);
            }
            return (T)_dict[key];
        }

        private void SetObject<T>(int activityType, string sheetName, T value)
        {
            var key = string.Format("{0}_{1}_{2}", activityType, sheetName, typeof(T).Name);
            _dict[key] = value;
        }

        private void RemoveObject<T>(int activityType, string sheetName)
        {
            var key = string.Format("{0}_{1}_{2}", activityType, sheetName, typeof(T).Name);
            _dict.Remove(key);
        }

        private T GetObject<T>(string key, Func<T> init = null)
        {
            if (!_dict.ContainsKey(key))
            {
                if (init != null)
                    _dict.Add(key, init());
                else
                    return default(T);
            }
            return (T)_dict[key];
        }

        private void SetObject<T>(string key, T value)
        {
            _dict[key] = value;
        }

        private void RemoveObject<T>(string key)
        {
            _dict.Remove(key);
        }

        private IEnumerable<T> GetObjects<T>()
        {
            // Copied into a list so the caller can iterate while objects are closed.
            return _dict.Values.Where(obj => obj is T).Select(obj => (T)obj).ToList();
        }

        private SpreadsheetDocument CreateDoc(string docName)
        {
            // The document name is escaped before it is used as a file name under OutputPath.
            return OpenXMLHelper.OpenDocumentForEdit(Path.Combine(OutputPath, OpenXMLHelper.EscapeFileName(docName) + ".xlsx"));
        }
    }
}
