// Working replacement of Telerik Documents Spreadsheet for MyoDAQ's export (ExportDataSheet):
// writes the workbook as an .xlsx file through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Telerik.Windows.Documents.Spreadsheet.Model;
using S = DocumentFormat.OpenXml.Spreadsheet;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    /// <summary>
    /// Writes every worksheet with its cells (numbers as numbers, text as inline strings), number
    /// formats, bold font, centre alignment, merged ranges and column widths. A number that is not
    /// finite is written as the error value #NUM!, the only way a spreadsheet cell can hold it.
    /// Column widths in pixels become character widths of the default font (Calibri 11, 7 pixels
    /// per character).
    /// </summary>
    public class XlsxFormatProvider : IWorkbookFormatProvider
    {
        private const uint FirstCustomNumberFormatId = 164;

        private readonly List<(string Format, bool IsBold, bool IsCentered)> _styles = new List<(string, bool, bool)>();

        /// <summary>
        /// Only what the summary lists is written. Fills, borders, fonts other than Calibri 11 and
        /// its bold form, font colours, row heights and the other cell and sheet settings that
        /// Telerik's provider exports are dropped by this stub.
        /// </summary>
        public void Export(Workbook workbook, Stream output)
        {
            _styles.Clear();
            _styles.Add((null, false, false));

            using (var document = SpreadsheetDocument.Create(output, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                var sheets = new S.Sheets();
                uint sheetId = 1;
                foreach (var worksheet in workbook.Worksheets.Items)
                {
                    var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    worksheetPart.Worksheet = CreateWorksheet(worksheet);
                    sheets.Append(new S.Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId++, Name = worksheet.Name });
                }
                workbookPart.Workbook = new S.Workbook(sheets);
                workbookPart.AddNewPart<WorkbookStylesPart>().Stylesheet = CreateStylesheet();
            }
        }

        private S.Worksheet CreateWorksheet(Worksheet worksheet)
        {
            var result = new S.Worksheet();
            if (worksheet.ColumnWidths.Count > 0)
            {
                var columns = new S.Columns();
                foreach (var pair in worksheet.ColumnWidths)
                {
                    uint number = (uint)pair.Key + 1;
                    columns.Append(new S.Column { Min = number, Max = number, Width = Math.Round(pair.Value.Value / 7, 2), CustomWidth = pair.Value.IsCustom });
                }
                result.Append(columns);
            }

            var sheetData = new S.SheetData();
            foreach (var rowCells in worksheet.CellData.OrderBy(p => p.Key.Row).ThenBy(p => p.Key.Column).GroupBy(p => p.Key.Row))
            {
                var row = new S.Row { RowIndex = (uint)rowCells.Key + 1 };
                foreach (var pair in rowCells)
                {
                    row.Append(CreateCell(pair.Key.Row, pair.Key.Column, pair.Value));
                }
                sheetData.Append(row);
            }
            result.Append(sheetData);

            if (worksheet.MergedRanges.Count > 0)
            {
                var mergeCells = new S.MergeCells();
                foreach (var range in worksheet.MergedRanges)
                {
                    mergeCells.Append(new S.MergeCell { Reference = Reference(range.FromRow, range.FromColumn) + ":" + Reference(range.ToRow, range.ToColumn) });
                }
                result.Append(mergeCells);
            }
            return result;
        }

        private S.Cell CreateCell(int row, int column, CellData data)
        {
            var cell = new S.Cell { CellReference = Reference(row, column) };
            if (data.Value is double number)
            {
                if (double.IsFinite(number))
                {
                    cell.CellValue = new S.CellValue(number);
                }
                else
                {
                    cell.DataType = S.CellValues.Error;
                    cell.CellValue = new S.CellValue("#NUM!");
                }
            }
            else if (data.Value is string text)
            {
                cell.DataType = S.CellValues.InlineString;
                cell.InlineString = new S.InlineString(new S.Text(text) { Space = SpaceProcessingModeValues.Preserve });
            }

            var style = (data.Format?.FormatString, data.IsBold, data.HorizontalAlignment == RadHorizontalAlignment.Center);
            int styleIndex = _styles.IndexOf(style);
            if (styleIndex < 0)
            {
                styleIndex = _styles.Count;
                _styles.Add(style);
            }
            if (styleIndex > 0)
            {
                cell.StyleIndex = (uint)styleIndex;
            }
            return cell;
        }

        /// <summary>
        /// One cell format per combination of number format, boldness and alignment in use; font 0
        /// is the default, font 1 its bold form.
        /// </summary>
        private S.Stylesheet CreateStylesheet()
        {
            var numberFormatIds = new Dictionary<string, uint>();
            var cellFormats = new S.CellFormats();
            foreach (var style in _styles)
            {
                var cellFormat = new S.CellFormat { NumberFormatId = 0, FontId = style.IsBold ? 1u : 0u, FillId = 0, BorderId = 0, FormatId = 0 };
                if (style.Format != null)
                {
                    if (!numberFormatIds.TryGetValue(style.Format, out uint id))
                    {
                        id = FirstCustomNumberFormatId + (uint)numberFormatIds.Count;
                        numberFormatIds.Add(style.Format, id);
                    }
                    cellFormat.NumberFormatId = id;
                    cellFormat.ApplyNumberFormat = true;
                }
                if (style.IsBold)
                {
                    cellFormat.ApplyFont = true;
                }
                if (style.IsCentered)
                {
                    cellFormat.Alignment = new S.Alignment { Horizontal = S.HorizontalAlignmentValues.Center };
                    cellFormat.ApplyAlignment = true;
                }
                cellFormats.Append(cellFormat);
            }

            var stylesheet = new S.Stylesheet();
            if (numberFormatIds.Count > 0)
            {
                stylesheet.Append(new S.NumberingFormats(numberFormatIds.Select(p => new S.NumberingFormat { NumberFormatId = p.Value, FormatCode = p.Key })));
            }
            stylesheet.Append(
                new S.Fonts(CreateFont(false), CreateFont(true)),
                new S.Fills(
                    new S.Fill(new S.PatternFill { PatternType = S.PatternValues.None }),
                    new S.Fill(new S.PatternFill { PatternType = S.PatternValues.Gray125 })),
                new S.Borders(new S.Border(new S.LeftBorder(), new S.RightBorder(), new S.TopBorder(), new S.BottomBorder(), new S.DiagonalBorder())),
                new S.CellStyleFormats(new S.CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 }),
                cellFormats);
            return stylesheet;
        }

        private static S.Font CreateFont(bool isBold)
        {
            var font = new S.Font();
            if (isBold)
            {
                font.Append(new S.Bold());
            }
            font.Append(new S.FontSize { Val = 11 }, new S.FontName { Val = "Calibri" });
            return font;
        }

        /// <summary>
        /// The A1-style reference of a cell, from row and column counted from 0.
        /// </summary>
        private static string Reference(int row, int column)
        {
            string letters = "";
            for (int n = column + 1; n > 0; n = (n - 1) / 26)
            {
                letters = (char)('A' + (n - 1) % 26) + letters;
            }
            return letters + (row + 1);
        }
    }
}
