using Avalonia.Controls;
using Avalonia.Data;

namespace TeacherStudio.CrossPlatform.Helpers;

/// <summary>
/// A template column of the course performance table: its cells show the row's cell number CellIndex
/// (StudentPerformanceViewModel.Cells).
/// </summary>
public class DataGridCellTemplateColumn : DataGridTemplateColumn
{
    public int CellIndex { get; set; }

    protected override Control GenerateElement(DataGridCell cell, object dataItem)
    {
        var element = base.GenerateElement(cell, dataItem);
        element[!Control.DataContextProperty] = new Binding($"Cells[{CellIndex}]");
        return element;
    }
}
