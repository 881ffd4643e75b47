using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// Used to sort nodes within the tree
    /// </summary>
    public class MappingTreeViewNodesSorter : IComparer
    {
        /// <summary>
        /// Compares the tags of two tree nodes and returns a comparity check result
        /// </summary>
        /// <param name="x">The first tree node.</param>
        /// <param name="y">The second tree node.</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // Both arguments are expected to be TreeNode objects whose Tag may hold a mapping row.
            TreeNode first = x as TreeNode;
            TreeNode second = y as TreeNode;
            MappingTreeItemsRow firstNode = first.Tag as MappingTreeItemsRow;
            MappingTreeItemsRow secondNode = second.Tag as MappingTreeItemsRow;

            // Nodes without a mapping row in their Tag compare as equal, so this check does not
            // move them relative to other nodes.
            if (firstNode == null || secondNode == null)
            {
                return 0;
            }

            // Sorts ascending by RelativePositionInTree, so 2 comes before 5. Equal positions
            // return 0.
            if (firstNode.RelativePositionInTree > secondNode.RelativePositionInTree)
            {
                return 1;
            }
            else if (firstNode.RelativePositionInTree < secondNode.RelativePositionInTree)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
