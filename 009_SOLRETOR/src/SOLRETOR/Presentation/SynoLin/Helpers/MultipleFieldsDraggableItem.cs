using SOLRETOR.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// Used for drag-drop operations to/from mapping tree, when there are multiple fields on the source object.
    /// </summary>
    public class MultipleFieldsDraggableItem
    {
        /// <summary>
        /// Gets the type of the drag field.
        /// </summary>
        /// <value>
        /// The type of the drag field.
        /// </value>
        public FieldType DragFieldType { get; private set; }

        /// <summary>
        /// Gets the IDs of the columns from which stuff will be dragged.
        /// </summary>
        /// <value>
        /// The source columns.
        /// </value>
        public List<int> SourceColumns { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleFieldsDraggableItem"/> class.
        /// </summary>
        /// <param name="fieldType">Type of the field.</param>
        public MultipleFieldsDraggableItem(FieldType fieldType)
        {
            // The field type is fixed for the whole drag, so every source column is treated as the
            // same kind.
            DragFieldType = fieldType;
            // The list starts empty, so callers can add IDs without a null check. IDs keep the
            // order they were added in, and duplicates are not removed.
            SourceColumns = new List<int>();
        }

        /// <summary>
        /// Adds the source column ID.
        /// </summary>
        /// <param name="columnID">The column ID.</param>
        public void AddSourceColumnID(int columnID)
        {
            SourceColumns.Add(columnID);
        }
    }
}
