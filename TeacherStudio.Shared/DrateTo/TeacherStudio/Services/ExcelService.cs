using ClosedXML.Excel;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Workbooks on ClosedXML, which writes the Office Open XML format only: an Excel2003 workbook is
/// written in that format too (Excel and LibreOffice open it by its content).
/// </summary>
public class ExcelService : IExcelService
{
    public IExcelWorkbook CreateWorkbook(string firstWorksheetName, ExcelVersion version)
    {
        var workbook = new ExcelWorkbook();
        // The first sheet is created at once, so the workbook always holds at least one named
        // worksheet before any other call.
        workbook.GetOrCreateWorksheet(firstWorksheetName);
        return workbook;
    }

    private class ExcelWorkbook : IExcelWorkbook
    {
        private readonly XLWorkbook _workbook = new();
        /// <summary>
        /// Indexes are set by SetPaletteColor and read by SetBackground. Setting an index again
        /// overwrites its colour.
        /// </summary>
        internal readonly Dictionary<int, XLColor> Palette = new();

        public IExcelWorksheet GetOrCreateWorksheet(string name)
        {
            // An existing sheet of that name is reused, so two calls with one name wrap the same
            // sheet and do not add a duplicate.
            return new ExcelWorksheet(_workbook.TryGetWorksheet(name, out var worksheet) ? worksheet : _workbook.Worksheets.Add(name));
        }

        public void SetPaletteColor(int index, byte a, byte r, byte g, byte b) => Palette[index] = XLColor.FromArgb(a, r, g, b);

        public async Task Save(IStorageFileWrapper file)
        {
            // await using disposes the stream after SaveAs, including when SaveAs throws.
            await using var stream = await file.OpenStreamForWriteAsync();
            _workbook.SaveAs(stream);
        }

        /// <summary>
        /// After Close, neither this workbook nor its worksheet wrappers may be used.
        /// </summary>
        public void Close() => _workbook.Dispose();
    }

    private class ExcelWorksheet(IXLWorksheet worksheet) : IExcelWorksheet
    {
        /// <summary>
        /// Row and column are 1-based here, as in ClosedXML. The methods that take rowIndex or
        /// columnIndex are 0-based and add 1, so columnIndex 0 is column A.
        /// </summary>
        private IXLCell Cell(int row, int column) => worksheet.Cell(row, column);

        public void SetText(int row, int column, string text, bool wrap = false)
        {
            Cell(row, column).Value = text;
            Cell(row, column).Style.Alignment.WrapText = wrap;
        }

        public void SetNumber(int row, int column, double number) => Cell(row, column).Value = number;

        /// <summary>
        /// Only the date is stored. A value of 14:30 on some day is written as midnight of that
        /// day.
        /// </summary>
        public void SetDate(int row, int column, DateTime date) => Cell(row, column).Value = date.Date;

        public void SetBold(int row, int column, bool bold) => Cell(row, column).Style.Font.Bold = bold;

        public void SetStrikethrough(int row, int column, bool strikethrough) => Cell(row, column).Style.Font.Strikethrough = strikethrough;

        public void SetColorRed(int row, int column) => Cell(row, column).Style.Font.FontColor = XLColor.Red;

        public void SetIndentLevel(int row, int column, int level) => Cell(row, column).Style.Alignment.Indent = level;

        public void SetBackground(IExcelWorkbook workbook, int row, int column, int paletteIndex)
        {
            // The cast requires a workbook made by this service; any other IExcelWorkbook throws
            // InvalidCastException. A palette index that was never set leaves the fill unchanged.
            if (((ExcelWorkbook)workbook).Palette.TryGetValue(paletteIndex, out var color))
            {
                Cell(row, column).Style.Fill.BackgroundColor = color;
            }
        }

        public void CenterHorizontal(int row, int column) => Cell(row, column).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

        public void CenterHorizontal(string range) => worksheet.Range(range).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

        public void LeftHorizontal(int row, int column) => Cell(row, column).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

        /// <summary>
        /// This turns the text by 90 degrees; it does not change the vertical alignment.
        /// </summary>
        public void SetVerticalAlignment(int row, int column) => Cell(row, column).Style.Alignment.TextRotation = 90;

        public void SetVerticalAlignmentTop(int columnIndex) => worksheet.Column(columnIndex + 1).Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;

        public void SetColumnWidth(int columnIndex, double width) => worksheet.Column(columnIndex + 1).Width = width;

        /// <summary>
        /// Adds to the current width instead of replacing it.
        /// </summary>
        public void IncreaseColumnWidth(int columnIndex, double width) => worksheet.Column(columnIndex + 1).Width += width;

        public void IncreaseRowHeight(int rowIndex, double height) => worksheet.Row(rowIndex + 1).Height += height;

        public void AutoFitRow(int rowIndex) => worksheet.Row(rowIndex + 1).AdjustToContents();

        public void AutoFitColumns() => worksheet.Columns().AdjustToContents();

        public void Merge(int rowIndex)
        {
            // The merge runs to the last used column of the whole sheet, not of that row. On a
            // sheet with no used column, only column 1 is merged.
            int lastColumn = worksheet.LastColumnUsed()?.ColumnNumber() ?? 1;
            worksheet.Range(rowIndex + 1, 1, rowIndex + 1, lastColumn).Merge();
        }
    }
}
