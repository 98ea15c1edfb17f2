namespace Snippets.ViewModels
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Keeps a grid's selected rows in the active selection colours while the grid has no focus.
  /// </summary>
  public class InactiveSelectionBehavior : IDisposable
  {
    private readonly DataGrid _grid;

    public InactiveSelectionBehavior(DataGrid grid)
    {
      _grid = grid;
      _grid.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = SystemColors.HighlightBrush;
      _grid.Resources[SystemColors.InactiveSelectionHighlightTextBrushKey] = SystemColors.HighlightTextBrush;
    }

    public void Dispose()
    {
      _grid.Resources.Remove(SystemColors.InactiveSelectionHighlightBrushKey);
      _grid.Resources.Remove(SystemColors.InactiveSelectionHighlightTextBrushKey);
    }
  }
}
