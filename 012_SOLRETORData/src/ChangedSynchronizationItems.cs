using System.Collections.Generic;

namespace SOLRETOR.Data
{
    /// <summary>
    /// The XSLT paths that a synchronization added, updated and deleted. The lists are copied, so
    /// the caller may clear its own lists afterwards.
    /// </summary>
    public class ChangedSynchronizationItems
    {
        public ChangedSynchronizationItems(List<string> addedItems, List<string> updatedItems, List<string> deletedItems)
        {
            AddedItemsList = new List<string>(addedItems);
            UpdatedItemsList = new List<string>(updatedItems);
            DeletedItemsList = new List<string>(deletedItems);
        }

        public List<string> AddedItemsList { get; private set; }
        public List<string> UpdatedItemsList { get; private set; }
        public List<string> DeletedItemsList { get; private set; }

        public void Clear()
        {
            AddedItemsList.Clear();
            UpdatedItemsList.Clear();
            DeletedItemsList.Clear();
        }
    }
}
