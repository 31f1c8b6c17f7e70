using Peltezo.Naturdata.Domain.ApiContracts.Exports;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using DocumentFormat.OpenXml;

namespace Peltezo.Naturdata.NaturDbService13Proxy.Helpers
{
    public static class OpenXMLHelper
    {
        public static SpreadsheetDocument OpenDocumentForEdit(string fileName)
        {
            // If the file does not exist, we will create it.
            if (File.Exists(fileName) == false)
            {
                // A new workbook gets the stylesheet and an empty Sheets element up front, because
                // GetWorksheetPart reads Sheets and the writers use the fixed style indices.
                var spreadsheet = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook);
                var workbookpart = spreadsheet.AddWorkbookPart();
                Workbook wb = workbookpart.Workbook = new Workbook();
                wb.Append(new BookViews(new WorkbookView()));
                WorkbookStylesPart wbsp = spreadsheet.WorkbookPart.AddNewPart<WorkbookStylesPart>();
                wbsp.Stylesheet = GenerateStyleSheet();
                wbsp.Stylesheet.Save();
                wb.AppendChild(new Sheets());
                return spreadsheet;
            }

            // If there is an existing document, we will edit it
            return SpreadsheetDocument.Open(fileName, true);
        }

        public static Stylesheet GenerateStyleSheet()
        {
            var stylesheet = new Stylesheet();

            // Style indices in cellXfs are positional: 0 is the default, 1 applies the d/m/yyyy
            // format and 2 the bold font. DATE_STYLE_IDX and BOLD_STYLE_IDX depend on this order,
            // so reordering the xf entries changes how every styled cell looks.
            const string xml =
@"<x:numFmts count=""1"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main""><x:numFmt numFmtId=""164"" formatCode=""d/m/yyyy"" /></x:numFmts><x:fonts count=""2"" x14ac:knownFonts=""1"" xmlns:x14ac=""http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main""><x:font><x:sz val=""11"" /><x:color theme=""1"" /><x:name val=""Calibri"" /><x:family val=""2"" /><x:scheme val=""minor"" /></x:font><x:font><x:b /><x:sz val=""11"" /><x:color theme=""1"" /><x:name val=""Calibri"" /><x:family val=""2"" /><x:scheme val=""minor"" /></x:font></x:fonts><x:fills count=""2"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main""><x:fill><x:patternFill patternType=""none"" /></x:fill><x:fill><x:patternFill patternType=""gray125"" /></x:fill></x:fills><x:borders count=""1"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main""><x:border><x:left /><x:right /><x:top /><x:bottom /><x:diagonal /></x:border></x:borders><x:cellStyleXfs count=""1"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main""><x:xf numFmtId=""0"" fontId=""0"" fillId=""0"" borderId=""0"" /></x:cellStyleXfs><x:cellXfs count=""3"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main""><x:xf numFmtId=""0"" fontId=""0"" fillId=""0"" borderId=""0"" xfId=""0"" /><x:xf numFmtId=""164"" fontId=""0"" fillId=""0"" borderId=""0"" xfId=""0"" applyNumberFormat=""1"" /><x:xf numFmtId=""0"" fontId=""1"" fillId=""0"" borderId=""0"" xfId=""0"" applyFont=""1"" /></x:cellXfs><x:cellStyles count=""1"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main""><x:cellStyle name=""Normal"" xfId=""0"" builtinId=""0"" /></x:cellStyles><x:dxfs count=""0"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main"" /><x:tableStyles count=""0"" defaultTableStyle=""TableStyleMedium2"" defaultPivotStyle=""PivotStyleLight16"" xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main"" /><x:extLst xmlns:x=""http://schemas.openxmlformats.org/spreadsheetml/2006/main""><x:ext xmlns:x14=""http://schemas.microsoft.com/office/spreadsheetml/2009/9/main"" uri=""{EB79DEF2-80B8-43e5-95BD-54CBDDF9020C}""><x14:slicerStyles defaultSlicerStyle=""SlicerStyleLight1"" /></x:ext><x:ext xmlns:x15=""http://schemas.microsoft.com/office/spreadsheetml/2010/11/main"" uri=""{9260A510-F301-46a8-8635-F512D64BE5F5}""><x15:timelineStyles defaultTimelineStyle=""TimeSlicerStyleLight1"" /></x:ext></x:extLst>";
            // Custom number format ids start at 164 because lower ids are reserved for built-in
            // formats. The date xf points to that id.
            stylesheet.InnerXml = xml;

            return stylesheet;
        }

        /// <summary>
        /// These must stay in step with the cellXfs order in GenerateStyleSheet. Existing files
        /// opened for edit keep their own stylesheet, so the indices only mean date and bold in
        /// files that were created here.
        /// </summary>
        public const uint DATE_STYLE_IDX = 1;
        public const uint BOLD_STYLE_IDX = 2;

        public static WorksheetPart GetWorksheetPart(SpreadsheetDocument spreadsheet, string sheetName)
        {
            // Get the sheets.
            var sheets = spreadsheet.WorkbookPart.Workbook.GetFirstChild<Sheets>();

            // Find the sheet with our name.
            var sheet = sheets.GetFirstChild<Sheet>();
            while (sheet != null && sheet.Name != sheetName)
            {
                sheet = sheet.NextSibling<Sheet>();
            }

            // If the sheet name does not exist, we will create it
            if (sheet == null)
            {
                // Get the last index.
                var sheetIndex = (uint)sheets.Count<OpenXmlElement>() + 1;

                // Add a new worksheet part.
                var worksheetPart = spreadsheet.WorkbookPart.AddNewPart<WorksheetPart>();
                
                // Add new sheet.
                sheet = new Sheet()
                {
                    Id = spreadsheet.WorkbookPart.GetIdOfPart(worksheetPart),
                    SheetId = sheetIndex,
                    Name = sheetName
                };
                sheets.Append(sheet);

                return worksheetPart;
            }

            // Get sheet data.
            return spreadsheet.WorkbookPart.GetPartById(sheet.Id) as WorksheetPart;
        }

        public static WorksheetPart TryGetWorksheetPart(SpreadsheetDocument spreadsheet, string sheetName, uint maxRows)
        {
            // Get the sheet.
            var workSheetPart = GetWorksheetPart(spreadsheet, sheetName);
            if (workSheetPart.Worksheet == null) workSheetPart.Worksheet = new Worksheet(new SheetData());

            int idx = 0;

            // Check if we have reached the max rows.
            while (GetRowCount(workSheetPart) > maxRows)
            {
                // Try the next sheet.
                idx++;
                string newSheetName = sheetName + idx;
                workSheetPart = GetWorksheetPart(spreadsheet, newSheetName);
                if (workSheetPart.Worksheet == null) workSheetPart.Worksheet = new Worksheet(new SheetData());
            }

            return workSheetPart;

        }

        public static void WriteHeader(WorksheetPart worksheetPart, IEnumerable<ExportColumn> columns)
        {
            var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

            // Create header row
            var dataRow = new Row() { RowIndex = 1 };
            sheetData.Append(dataRow);

            var colIndex = 0;
            foreach (var col in columns)
            {
                // colIndex counts from zero, so the first header cell is "A1".
                var refValue = OpenXMLHelper.GetExcelColumnName(colIndex++);
                dataRow.Append(new OpenXmlElement[]{ 
                    new Cell {
                            CellValue = new CellValue(col.Name),
                            CellReference = refValue,
                            DataType = CellValues.String,
                            StyleIndex = OpenXMLHelper.BOLD_STYLE_IDX
                        }
                });
            }
        }

        public static CellValues GetCellType(ExportColumn column)
        {
            // Any column type other than Date or Int is written as a string.
            var cellType = CellValues.String;
            if (column.Type == ExportDataType.Date)
            {
                cellType = CellValues.Date;
            }
            else if (column.Type == ExportDataType.Int)
            {
                cellType = CellValues.Number;
            }

            return cellType;
        }

        public static string GetCellValue(ExportColumn column, string val)
        {
            // Null or empty input yields a null cell value instead of a parse attempt.
            if (string.IsNullOrEmpty(val)) return null;

            if (column.Type == ExportDataType.Date)
            {
                // Dates are converted to their OLE Automation serial number, written with
                // invariant culture so the decimal separator is always a dot. When the column has
                // no format of its own, input must match d/M/yyyy. A mismatch throws
                // FormatException.
                if (!string.IsNullOrEmpty(column.Format))
                    return DateTime.ParseExact(val, column.Format, System.Globalization.CultureInfo.InvariantCulture).ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture);
                else
                    return DateTime.ParseExact(val, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (column.Type == ExportDataType.Int)
            {
                // The parse uses the current culture, but the output always uses invariant
                // culture. Non-numeric text throws.
                return (double.Parse(val)).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return val;
        }

        public static string GetExcelColumnName(int columnIndex)
        {
            // The index is zero-based, so 0 gives "A" and 25 gives "Z".
            if (columnIndex < 26)
                return ((char)('A' + columnIndex)).ToString();

            char firstChar;
            char secondChar;
            char thirdChar;

            // Two letters cover indices 26 to 701, for example 26 gives "AA", 27 gives "AB" and
            // 701 gives "ZZ".
            if (columnIndex < 702)
            {
                firstChar = (char)('A' + (columnIndex / 26 - 1));
                secondChar = (char)('A' + (columnIndex % 26));

                return string.Format("{0}{1}", firstChar, secondChar);
            }
            else
            {
                // Three letters start at 702. For example, 702 gives firstInt 1, secondInt 1 and
                // thirdInt 0, which makes "AAA".
                int firstInt = columnIndex / 676;
                int secondInt = (columnIndex % 676) / 26;
                if (secondInt == 0)
                {
                    secondInt = 26;
                    firstInt = (firstInt - 1);
                }

                int thirdInt = columnIndex % 26;

                firstChar = (char)('A' + (firstInt - 1));
                secondChar = (char)('A' + (secondInt - 1));
                thirdChar = (char)('A' + thirdInt);

                return string.Format("{0}{1}{2}", firstChar, secondChar, thirdChar);
            }
        }

        public static uint GetRowCount(WorksheetPart worksheetPart)
        {
            // We will assume the last row index will be the count of rows.
            var lastRow = worksheetPart.Worksheet
                .GetFirstChild<SheetData>()
                .LastChild as Row;

            // This returns 0 when SheetData has no rows. Otherwise it trusts the RowIndex of the
            // last row rather than counting rows, so gaps or unordered rows change the result.
            return lastRow != null ? (uint)lastRow.RowIndex : 0;
        }

        public static string EscapeFileName(string fileName)
        {
            // Every character that is invalid in a file name or a path is removed rather than
            // replaced, so an input made only of such characters becomes empty.
            string invalid = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

            for (int index = 0; index < invalid.Length; index++)
            {
                char c = invalid[index];
                fileName = fileName.Replace(c.ToString(), "");
            }

            return fileName;
        }

        #region Open XML SAX.

        public static void WriteCellValueSax(OpenXmlWriter writer, ExportColumn column, string value)
        {
            // Build cell.
            var cellType = GetCellType(column);
            if (cellType == CellValues.Date)
            {
                // Change the cell type to string; the date style below formats the value.
                cellType = CellValues.String;
            }

            var cellValue = new Cell() { CellValue = new CellValue(value), DataType = new EnumValue<CellValues>(cellType) };
            if (column.Type == ExportDataType.Date)
            {
                // Set a date format.
                cellValue.StyleIndex = DATE_STYLE_IDX;
            }

            writer.WriteElement(cellValue);
        }

        public static void WriteHeaderCellSax(OpenXmlWriter writer, ExportColumn column)
        {
            var cell = new Cell { CellValue = new CellValue(column.Name), DataType = CellValues.String, StyleIndex = BOLD_STYLE_IDX };
            writer.WriteElement(cell);
        }

        public static void WriteDataSax(OpenXmlWriter writer, IEnumerable<ExportColumn> columns, IEnumerable<IEnumerable<string>> data, uint start)
        {
            // The columns are materialised once so they can be indexed per field. Each data row
            // must not have more fields than there are columns, or the lookup throws.
            var exportColumns = columns.ToList();
            
            foreach (var dataRow in data)
            {
                // Rows and cells written here carry no RowIndex or CellReference, so their
                // position comes from the order of writing.
                writer.WriteStartElement(new Row());

                int colIdx = 0;
                foreach (var field in dataRow)
                {
                    // Fields are matched to columns by position. A row shorter than the column
                    // list just leaves its trailing cells out.
                    var column = exportColumns[colIdx++];

                    WriteCellValueSax(writer, column, field);
                }

                writer.WriteEndElement();
            }
        }

        public static void WriteDataHeaderSax(OpenXmlWriter writer, IEnumerable<ExportColumn> columns)
        {
            // Build header.
            writer.WriteStartElement(new Row());

            foreach (var column in columns)
            {
                WriteHeaderCellSax(writer, column);
            }

            writer.WriteEndElement();
        }

        public static OpenXmlWriter GetWorksheetPartWriter(WorksheetPart worksheetPart)
        {
            // Get writer.
            var writer = OpenXmlWriter.Create(worksheetPart);

            // Start.
            writer.WriteStartElement(new Worksheet());
            // This opens Worksheet and then SheetData. CloseWorksheetPart closes both, so every
            // row has to be written between these two calls.
            writer.WriteStartElement(new SheetData());

            return writer;
        }

        public static void CloseWorksheetPart(OpenXmlWriter writer)
        {
            // The end elements close SheetData first and Worksheet second, mirroring
            // GetWorksheetPartWriter. Close must come last so the part is completed.
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.Close();
        }

        #endregion
    }
}
