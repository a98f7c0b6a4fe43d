namespace DrateTo.ServiceInterfaces;

public interface IExcelService
{
    /// <summary>
    /// A new workbook holding one empty sheet of that name.
    /// </summary>
    IExcelWorkbook CreateWorkbook(string firstWorksheetName, ExcelVersion version);
}

public interface IExcelWorkbook
{
    IExcelWorksheet GetOrCreateWorksheet(string name);

    /// <summary>
    /// Sets a colour slot that SetBackground refers to by its index.
    /// </summary>
    void SetPaletteColor(int index, byte a, byte r, byte g, byte b);
    Task Save(IStorageFileWrapper file);
    void Close();
}

/// <summary>
/// Cells are given by 1-based row and column; whole rows and columns by 0-based index.
/// </summary>
public interface IExcelWorksheet
{
    /// <summary>
    /// wrap breaks the text onto several lines within the cell.
    /// </summary>
    void SetText(int row, int column, string text, bool wrap = false);
    void SetNumber(int row, int column, double number);
    void SetDate(int row, int column, DateTime date);
    void SetBold(int row, int column, bool bold);
    void SetStrikethrough(int row, int column, bool strikethrough);
    void SetColorRed(int row, int column);
    void SetIndentLevel(int row, int column, int level);
    void SetBackground(IExcelWorkbook workbook, int row, int column, int paletteIndex);
    void CenterHorizontal(int row, int column);

    /// <summary>
    /// range in A1 notation, e.g. "A2:G100".
    /// </summary>
    void CenterHorizontal(string range);
    void LeftHorizontal(int row, int column);

    /// <summary>
    /// Turns the cell's text upright, as for column headings.
    /// </summary>
    void SetVerticalAlignment(int row, int column);
    void SetVerticalAlignmentTop(int columnIndex);
    void SetColumnWidth(int columnIndex, double width);
    void IncreaseColumnWidth(int columnIndex, double width);
    void IncreaseRowHeight(int rowIndex, double height);
    void AutoFitRow(int rowIndex);
    void AutoFitColumns();

    /// <summary>
    /// Joins the row's cells across the sheet's used columns into one.
    /// </summary>
    void Merge(int rowIndex);
}

public enum ExcelVersion
{
    Excel2007,
    Excel2003,
}
