/*
 * Base for dock panels whose grid rows can be dragged out as a set of IDs. A subclass must
 * override GetIDColumnIndex and may override AllowDragProcessing to refuse a hit cell; its
 * mouse-down handler then calls HandleDragDrop.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Data.Enums;
using WeifenLuo.WinFormsUI.Docking;
using SOLRETOR.Presentation.SynoLin.Helpers;

namespace RSTranslator.Forms.FloatingDockContents
{
    public class DataGridDockContentBase : DockContent
    {
        /// <summary>
        /// HandleDragDrop calls this once per selected row, so a subclass that allows drags must
        /// override it.
        /// </summary>
        protected virtual int GetIDColumnIndex()
        {
            throw new InvalidOperationException("Derived classes must provide the ID column index.");
        }

        protected virtual bool AllowDragProcessing(int rowIndex, int columnIndex)
        {
            return true;
        }

        /// <summary>
        /// Returns true only when a drag was started; false when nothing is selected, the button is
        /// not left, the hit is refused, or the press falls outside the rows.
        /// </summary>
        protected bool HandleDragDrop(DataGridView gridView, MouseEventArgs e, PositionDataTreeItemMappingType mappingType)
        {
            if (gridView.SelectedRows == null || gridView.SelectedRows.Count == 0)
            {
                return false;
            }

            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                DataGridView.HitTestInfo hit = gridView.HitTest(e.X, e.Y);
                
                int rowIndex = hit.RowIndex;
                int columnIndex = hit.ColumnIndex;

                if (!this.AllowDragProcessing(rowIndex, columnIndex))
                {
                    return false;
                }

                // A hit on a column header or empty space gives a row index of -1, so no drag
                // starts.
                if (rowIndex >= 0 && rowIndex < gridView.Rows.Count)
                {
                    gridView.Rows[rowIndex].Selected = true;
                    MultipleFieldsDraggableItem multipleFieldsDraggableItem = 
                        new MultipleFieldsDraggableItem(FieldTypeMappingTypeConversionHelper.GetFieldTypeEquivalent(mappingType));
                    
                    foreach (DataGridViewRow rowLoop in gridView.SelectedRows)
                    {
                        // The ID cell's text goes through int.Parse, so a non-integer value throws
                        // here.
                        int idColumnIndex = int.Parse(rowLoop.Cells[this.GetIDColumnIndex()].Value.ToString());
                        multipleFieldsDraggableItem.AddSourceColumnID(idColumnIndex);
                    }

                    gridView.DoDragDrop(multipleFieldsDraggableItem, DragDropEffects.Copy);
                    return true;
                }
            }
            return false;
        }
    }
}
