using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.StateLayers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using System.Linq;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
  /// <summary>
  /// Custom Data Grid view class with additional logic
  /// </summary>
  public class SOLRETORCustomDataGridView : Zuby.ADGV.AdvancedDataGridView
  {
    #region Nested types
    /// <summary>
    /// Source for column names
    /// </summary>
    public enum TypeColumnSource
    {
      /// <summary>
      /// TableHeader takes the grid column's Name; CellContent takes the cell's own value as the
      /// source column name.
      /// </summary>
      TableHeader,
      CellContent
    }
    #endregion

    #region PrivateMembers

    /// <summary>
    /// Previous state of Autosize columns option
    /// </summary>
    private DataGridViewAutoSizeColumnsMode prevAutosizeGridColumnsMode;

    /// <summary> 
    /// Previous state of Autosize options per column
    /// </summary>
  private List<DataGridViewAutoSizeColumnMode> prevAutosizeColumnModes;

    #endregion

    #region PublicMembers

    /// <summary>
    /// Gets or sets the state layer.
    /// </summary>
    /// <value>The state layer.</value>
    public StateLayer ActiveStateLayer { get; set; }

    /// <summary>
    /// Gets or sets the name of the column.
    /// </summary>
    /// <value>The name of the column.</value>
    public TypeColumnSource ColumnNameSource { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="SOLRETORCustomDataGridView"/>
    /// </summary>
    public SOLRETORCustomDataGridView()
    {
      // The tooltip handler is attached in every constructor, so it always runs on mouse enter.
      ColumnNameSource = TypeColumnSource.TableHeader;
      CellMouseEnter += SOLRETORCustomDataGridView_CellMouseEnter;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SOLRETORCustomDataGridView" /> class.
    /// </summary>
    /// <param name="controllerState">State of the controller.</param>
    public SOLRETORCustomDataGridView(TypeColumnSource source, RSTranslatorControllerState controllerState)
    {
      ColumnNameSource = source;
      CellMouseEnter += SOLRETORCustomDataGridView_CellMouseEnter;
    }

    #endregion

    #region EventHandlers

    /// <summary>
    /// RSTs the custom data grid view cell mouse enter.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellEventArgs"/> instance containing the event data.</param>
    private void SOLRETORCustomDataGridView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
    {
      // A negative row or column index means a header cell, which gets no type tooltip.
      if (e.RowIndex < 0 || e.ColumnIndex < 0)
      {
        return;
      }
      DataGridViewCell cell = this[e.ColumnIndex, e.RowIndex];

      // Without an active layer, the tooltip is cleared so an old type name is not left on the
      // cell.
      if (ActiveStateLayer == null)
      {
        cell.ToolTipText = string.Empty;
        return;
      }

      // Empty cells keep whatever tooltip they already had.
      if (cell.Value == null) { return;}

      // Only the first exact name match decides the type shown; with no match the tooltip is
      // cleared.
      var column = ActiveStateLayer.SearchForExactColumnName(GetColumnName(e.ColumnIndex, cell.Value.ToString())).FirstOrDefault();
      if (column != null)
      {
        cell.ToolTipText = OleDBTypeConversionHelper.GetSupportedTypeName(column.ColumnType);
      }
      else
      {
        cell.ToolTipText = string.Empty;
      }

    }

    #endregion

    /// <summary>
    /// Gets the name of the column.
    /// </summary>
    /// <param name="columnIndex">Index of the column.</param>
    /// <param name="cellValue">The cell value.</param>
    /// <returns>Name of the column</returns>
    private string GetColumnName(int columnIndex, string cellValue)
    {
      if (ColumnNameSource != TypeColumnSource.CellContent)
      {
        return Columns[columnIndex].Name;
      }
      return cellValue;
    }

    /// <summary>
    /// Disables Autosize.
    /// 
    /// Use to achieve better performance while filling large amount of data in the grid view
    /// </summary>
    public void DisableAutosizeColumns()
    {
      // Saves the grid-wide mode and each column's mode so EnableAutosizeColumns can put them back
      // in the same order.
      prevAutosizeGridColumnsMode = AutoSizeColumnsMode;
      AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

      prevAutosizeColumnModes = new List<DataGridViewAutoSizeColumnMode>();

      // Iterate through the Columns collection
      // and store state of each autosize mode and then clear it
      foreach (DataGridViewColumn column in Columns)
      {
        prevAutosizeColumnModes.Add(column.AutoSizeMode);
        column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
      }
    }

    /// <summary>
    /// Enables Autosize.
    /// 
    /// Use to achieve better performance while filling large amount of data in the grid view
    /// </summary>
    public void EnableAutosizeColumns()
    {
      // The saved modes are matched to columns by position, so if columns were added or removed
      // since disabling, nothing is restored.
      if (prevAutosizeColumnModes == null || prevAutosizeColumnModes.Count != Columns.Count)
      {
        return;
      }

      // Restore the column autosize mode to previous state
      AutoSizeColumnsMode = prevAutosizeGridColumnsMode;

      // Iterate through the saved sizing modes, and restore the settings
      // for each column
      var index = 0;
      foreach (var mode in prevAutosizeColumnModes)
      {
        Columns[index].AutoSizeMode = mode;
        index++;
      }
    }
  }
}
