using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Data;
using System.Linq;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
  /// <summary>
  /// Helper class for TreeView
  /// </summary>
  public class SchemaTreeViewHelper
  {
    /// <summary>
    /// Builds the tree view list.
    /// </summary>
    /// <param name="positions">The positions.</param>
    /// <param name="treeView">The tree view.</param>
    public static void BuildTreeViewList(List<RMLPositionTreeNode> positions, TreeView treeView)
    {
      // The tree is hidden while it is rebuilt, so nodes are not drawn one at a time; an empty
      // list leaves it cleared and hidden.
      treeView.Visible = false;
      treeView.Nodes.Clear();

      if (positions.Count() == 0) { return; }

      // Exactly one position must have no ParentID; zero or several roots make FindRootItem throw,
      // and the tree stays hidden.
      BuildTreeViewRecursive(FindRootItem(positions), null, treeView, positions);
      treeView.ExpandAll();
      // The root node is selected, so the first node is always the selection after a rebuild.
      treeView.SelectedNode = treeView.Nodes[0];
      treeView.Visible = true;
    }

    /// <summary>
    /// Finds the root item.
    /// </summary>
    /// <param name="positions">The positions.</param>
    /// <returns>Found Root Item</returns>
    /// <exception cref="System.Exception">
    /// No Root Items found in Schema Tree.
    /// or
    /// More than one Root Item found in Schema Tree.
    /// </exception>
    private static RMLPositionTreeNode FindRootItem(List<RMLPositionTreeNode> positions)
    {
      // The query is lazy, so each Count() below runs it again over the list.
      var rootItems = positions.Where(treeItem => treeItem.ParentID == null);

      if (rootItems.Count() == 0)
      {
        throw new Exception(string.Format("No Root Items found in Schema Tree "));
      }

      if (rootItems.Count() > 1)
      {
        throw new Exception("More than one Root Item found in Schema Tree");
      }

      return rootItems.First();
    }

    /// <summary>
    /// Builds the TreeView recursively
    /// </summary>
    /// <param name="parentTreeItem">The parent tree item.</param>
    /// <param name="parentNode">The parent node.</param>
    /// <param name="treeView">The tree view.</param>
    /// <param name="positions">The positions.</param>
    protected static void BuildTreeViewRecursive(
      RMLPositionTreeNode parentTreeItem,
      TreeNode parentNode,
      TreeView treeView,
      List<RMLPositionTreeNode> positions)
    {
      // Add parent node first
      TreeNode currentParentNode = CreateTreeViewNode(parentTreeItem);

      if (parentNode == null)
      {
        treeView.Nodes.Add(currentParentNode);
      }
      else
      {
        parentNode.Nodes.Add(currentParentNode);
      }

      // Then the childs
      var filterChilds =
        from treeRow in positions
        where treeRow.ParentID == parentTreeItem.ID
        select treeRow;

      if (filterChilds.Count() == 0)
      {
        return;
      }

      foreach (var child in filterChilds)
      {
        BuildTreeViewRecursive(child, currentParentNode, treeView, positions);
      }
    }

    /// <summary>
    /// Creates the tree view node.
    /// </summary>
    /// <param name="treeItem">The tree item.</param>
    /// <returns>Newly Crwated Tree View UserNode</returns>
    private static TreeNode CreateTreeViewNode(RMLPositionTreeNode treeItem)
    {
      TreeNode aTreeViewNode = new TreeNode();

      UpdateTreeNode(aTreeViewNode, treeItem);

      return aTreeViewNode;
    }

    /// <summary>
    /// Updates the tree node.
    /// </summary>
    /// <param name="treeNode">The tree node.</param>
    /// <param name="treeItem">The tree item.</param>
    public static void UpdateTreeNode(TreeNode treeNode, RMLPositionTreeNode treeItem)
    {
      // A null node or item leaves the call without effect.
      if (treeNode == null || treeItem == null) { return; }

      treeNode.Text = treeItem.NodeType;
      treeNode.Tag = treeItem;

      treeNode.ForeColor = MappingVisualizationHelper.GetTreeNodeColor(treeItem);

      treeNode.SelectedImageIndex = MappingVisualizationHelper.GetTreeIconIndex(treeItem);
      // Both image indexes get the same icon, so a node looks the same when selected.
      treeNode.ImageIndex = MappingVisualizationHelper.GetTreeIconIndex(treeItem);
    }

  }
}
