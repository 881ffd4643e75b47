namespace SOLRETOR.Presentation.SynoLin.Helpers
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using SOLRETOR.Business;
  using SOLRETOR.Business.Helpers;
  using SOLRETOR.Business.StateLayers;
  using SOLRETOR.Data.Enums;
  using static SOLRETOR.Data.RSTranslatorControllerStateDO;
  using SOLRETOR.Presentation.SynoLin.Properties;

  /// <summary>
  /// Controller for Source Fields Grid
  /// </summary>
  public class SourceFieldsGridHelper
  {
    #region Constants

    /// <summary> 
    /// Grid View Column Indexes
    /// </summary>
    private const int IDColumnIndex = 0;
    /// <summary>
    /// These indexes must match the column order set up in the grid's designer.
    /// </summary>
    private const int VisibleIDColumnIndex = 1;
    private const int NameColumnIndex = 2;
    private const int TreeCounterColumnIndex = 3;
    private const int FilterCounterColumnIndex = 4;

    #endregion

    /// <summary>
    /// Fills the source fields grid.
    /// </summary>
    /// <param name="gridView">The grid view.</param>
    /// <param name="stateLayer">The state layer.</param>
    /// <param name="includeCounters">if set to <c>true</c> [include counters].</param>
    public static void FillSourceFieldsGrid(DataGridView gridView, StateLayer stateLayer, bool includeCounters)
    {
      gridView.Rows.Clear();

      List<InputDatasetColumnsRow> columns = stateLayer.GetInputDatasetColumns();

      int columnsCount = columns.Count();

      if (columnsCount == 0)
      {
        return;
      }

      // All rows are added at once and then filled by index, so the row count equals the column
      // count.
      gridView.Rows.Add(columnsCount);

      int i = 0;
      foreach (var column in columns)
      {
        gridView.Rows[i].Cells[IDColumnIndex].Value = column.ID;
        gridView.Rows[i].Cells[NameColumnIndex].Value = column.ColumnName;
        // The shown ID is the 1-based row number, not the stored column ID.
        gridView.Rows[i].Cells[VisibleIDColumnIndex].Value = i + 1;

        if (includeCounters)
        {

          int countertotal = column.TreeCounter;

          if (!column.IsCustomBucketsCounterNull())
          {
            // The tree counter shows tree use plus custom-bucket use when that value is set, e.g.
            // 3 tree uses and 2 bucket uses show 5.
            countertotal += column.CustomBucketsCounter;
          }


          gridView.Rows[i].Cells[TreeCounterColumnIndex].Value = countertotal;
          gridView.Rows[i].Cells[FilterCounterColumnIndex].Value = column.FilterCounter;

          gridView.Rows[i].DefaultCellStyle.ForeColor = MappingVisualizationHelper.InputDataSetColumnColor(column);
        }

        i++;
      }
      
    }

    /// <summary>
    /// Paints the source fields grid header.
    /// </summary>
    /// <param name="eventArgs">The <see cref="System.Windows.Forms.DataGridViewCellPaintingEventArgs"/> instance containing the event data.</param>
    /// <param name="treeCounterColumnIndex"> index of the tree counter column</param>
    /// <param name="filterCounterColumnIndex"> index of the filter counter column</param>
    public static void PaintSourceFieldsGridHeader(
      DataGridViewCellPaintingEventArgs eventArgs, 
      int treeCounterColumnIndex = TreeCounterColumnIndex, 
      int filterCounterColumnIndex = FilterCounterColumnIndex)
    {
      // Row index -1 is the header row; the icon is drawn in place of the header text, and Handled
      // stops the default painting over it.
      if (eventArgs.RowIndex == -1 && eventArgs.ColumnIndex == treeCounterColumnIndex)
      {
        var image = Resources.mappedField;

        eventArgs.Paint(eventArgs.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
        eventArgs.Graphics.DrawImage(image, eventArgs.CellBounds.X + 1, eventArgs.CellBounds.Y + 1);

        eventArgs.Handled = true;
      }

      if (eventArgs.RowIndex == -1 && eventArgs.ColumnIndex == filterCounterColumnIndex)
      {
        var image = Resources.filteredField;

        eventArgs.Paint(eventArgs.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
        eventArgs.Graphics.DrawImage(image, eventArgs.CellBounds.X + 1, eventArgs.CellBounds.Y + 1);

        eventArgs.Handled = true;
      }
    }

    /// <summary>
    /// Selects the name of the column in grid.
    /// </summary>
    /// <param name="gridView">The grid view.</param>
    /// <param name="row">The row.</param>
    public static void SelectColumnNameInGrid(DataGridView gridView, InputDatasetColumnsRow row)
    {

      if (row == null)
      {
        return;
      }

      var rows = gridView.Rows;
      for (int i = 0; i < rows.Count; i++)
      {
        // Matches on the hidden ID column (index 0) filled by FillSourceFieldsGrid; a row with a
        // null ID there throws here.
        if (rows[i].Cells[0].Value.Equals(row.ID))
        {
          rows[i].Selected = true;

          foreach (DataGridViewCell cell in rows[i].Cells)
          {
            if (cell.Visible)
            {
              // CurrentCell must be a visible cell, so the first visible cell in the row is used.
              gridView.CurrentCell = cell;
              break;
            }
          }
          break;
        }
      }
    }

    /// <summary>
    /// Inserts the source field name into text box.
    /// </summary>
    /// <param name="sourceFieldName">Name of the source field.</param>
    /// <param name="textBox">The text box.</param>
    public static void InsertSourceFieldNameIntoTextBox(string sourceFieldName, TextBox textBox)
    {
      // The name is wrapped by EmbraceColumnName and followed by a space, so the next text typed
      // is kept apart.
      sourceFieldName = string.Format("{0} ", StringHelper.EmbraceColumnName(sourceFieldName));

      var curPos = textBox.SelectionStart;
      textBox.Text = textBox.Text.Insert(curPos, sourceFieldName);
      // The caret goes after the inserted text, e.g. at position 4 with 6 characters inserted it
      // ends at 10.
      textBox.SelectionStart = curPos + sourceFieldName.Length;
      textBox.Select();
    }
  }
}
