/*
 * Reads point descriptions from the first worksheet of an Excel workbook with ClosedXML. Row 1
 * holds headers, and every header whose text contains one of the configured tags marks a
 * description column; column A holds point codes. CodeToContentMapper opens the file on each read
 * and returns, for each matching header text, a map from point code to that column's text.
 */
using ClosedXML.Excel;
using DTM.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace DTM.Services
{
    public class ExcelDescriptions
    {
        string Path;
        List<string> HeaderTags;
        public ExcelDescriptions(string path, List<string> headerTags) {
            Path = path;
            HeaderTags = headerTags;
        }

        public ExcelDescriptions(string path, string headerTag)
        {
            Path = path;
            HeaderTags = new List<string> { headerTag };
        }

        /// <summary>
        /// Number of header rows skipped before the data, so data starts at row 2.
        /// </summary>
        int HeadersCount { get; set; }=1;

        public Dictionary<string, Dictionary<string, string>> CodeToContentMapper
        {
            get
            {
                var result = new Dictionary<string, Dictionary<string, string>>();

                using (var workbook = new XLWorkbook(Path))
                {
                    var worksheet = workbook.Worksheet(1);

                    IXLRow headerRow = worksheet.Row(1);
                    var usedRange = worksheet.RangeUsed();

                    // Example: tags ["Desc"] with headers Code, Desc top and Other select only the
                    // second column, and a row "12", "edge" gives result["Desc top"]["12"] =
                    // "edge".
                    foreach (var cell in headerRow.Cells())
                    {
                        if (IsDescription(cell))
                        {
                            int columnNumber = cell.Address.ColumnNumber;
                            string descriptionType = cell.GetValue<string>();

                            var mapPointCodeToContent = new Dictionary<string, string>();
                            // Cells below are addressed relative to the used range while
                            // columnNumber comes from the sheet, so the two agree when the used
                            // range starts at A1.
                            int lastRow = usedRange.RowCount();

                            for (int row = 1+HeadersCount; row <= lastRow; row++)
                            {
                                string pointCode = TextOf(usedRange.Cell(row, "A"));
                                string content = TextOf(usedRange.Cell(row, columnNumber));

                                // Rows with no code or no text are skipped. A repeated code keeps
                                // its last text, and two headers with equal text keep the later
                                // column.
                                if (!string.IsNullOrEmpty(pointCode) && !string.IsNullOrEmpty(content))
                                {
                                    mapPointCodeToContent[pointCode] = content;
                                }
                            }

                            result[descriptionType] = mapPointCodeToContent;
                        }
                    }
                }

                return result;
            }
        }
        string TextOf(IXLCell cell) {
            var s0 = cell.GetValue<string>(); if (!string.IsNullOrEmpty(s0)) return s0;
            return "";
        }

        /// <summary>
        /// Case-sensitive substring test against each tag; the first hit returns true.
        /// </summary>
        bool IsDescription(IXLCell cell)
        {
            var content = TextOf(cell);
            foreach (var texttag in HeaderTags)
            {
                if (content.Contains(texttag))
                {
                    return true;
                }
            }
            return false;
            
        }

        Dictionary<string, int> ReadHeaders(IXLWorksheet worksheet)
        {
            // Maps trimmed header text to its column number, ignoring case; a repeated header
            // keeps its last column.
            var headers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var cell in worksheet.Row(1).CellsUsed())
            {
                var text = cell.GetString().Trim();
                if (!string.IsNullOrEmpty(text))
                {
                    headers[text] = cell.Address.ColumnNumber;
                }
            }
            return headers;
        }

        List<Dictionary<string, object>> ReadRows(IXLWorksheet worksheet, Dictionary<string, int> headers)
        {
            var rows = new List<Dictionary<string, object>>();
           
            int lastRow = worksheet.LastRowUsed().RowNumber();
            for (int rowNumber = 2; rowNumber <= lastRow; rowNumber++)
            {
                // Rows whose header columns are all empty are left out, and each kept row maps
                // header text to the raw cell value, starting at row 2.
                if (headers.Values.All(col => worksheet.Cell(rowNumber, col).IsEmpty()))
                    continue;

                var row = new Dictionary<string, object>();
                foreach (var header in headers)
                {

                    row[header.Key] = worksheet.Cell(rowNumber, header.Value).Value;
                }

                if (row.Values.All(v => v == null))
                    continue;

                rows.Add(row);
            }

            return rows;
        }
    }
}
