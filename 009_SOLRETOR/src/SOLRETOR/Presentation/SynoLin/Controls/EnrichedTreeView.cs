/*
 * Extends TreeView so that vertical scrolling of one tree, by mouse wheel or scroll bar, is copied
 * onto a paired tree after the native control has handled it. On Windows the paired tree receives
 * both scroll bar positions, read through user32. On Unix the place is matched by node order
 * instead, using the pre-order list built by the GetAllNodes extensions. PairedTreeView must be
 * set before any such message arrives.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Controls
{
    public static class EnrichedTreeViewExtensions
    {
        /// <summary>
        /// Flattens every root and its descendants in pre-order, including nodes under collapsed
        /// parents; an empty tree gives an empty list.
        /// </summary>
        public static List<TreeNode> GetAllNodes(this TreeView _self)
        {
            List<TreeNode> _result = new List<TreeNode>();

            foreach (TreeNode _node in _self.Nodes)
            {
                _result.AddRange(_node.GetAllNodes());
            }

            return _result;
        }

        public static List<TreeNode> GetAllNodes(this TreeNode _self)
        {
            // Add the current node
            List<TreeNode> _result = new List<TreeNode>();
            // The node goes in before its children, so a parent's index is always lower than the
            // index of any of its descendants.
            _result.Add(_self);

            // Recursively go through the child nodes
            foreach (TreeNode _node in _self.Nodes)
            {
                _result.AddRange(_node.GetAllNodes());
            }

            return _result;
        }
    }

    public class EnrichedTreeView : TreeView
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetScrollPos(System.IntPtr hWnd, int nBar);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SetScrollPos(System.IntPtr hWnd, int nBar, int nPos, bool bRedraw);

        /// <summary>
        /// Tree that mirrors this one's scrolling; the pairing runs one way unless the other tree
        /// also points back here.
        /// </summary>
        public EnrichedTreeView PairedTreeView { get; set; }

        private const int WM_HSCROLL = 0x114;
        private const int WM_VSCROLL = 0x115;
        private const int MOUSEWHEEL = 0x20a;
        private const int SB_HORZ = 0x0;
        private const int SB_VERT = 0x1;
        private const int KEYDOWN = 0x100;

        public void SetTreeViewScrollPos(Point scrollPosition)
        {
            SetScrollPos(this.Handle, SB_HORZ, scrollPosition.X, true);
            SetScrollPos(this.Handle, SB_VERT, scrollPosition.Y, true);
        }

        public void UpdatePosition(Point scrollPos)
        {
            // BeginUpdate and EndUpdate suspend repainting of the tree while both positions
            // change.
            this.BeginUpdate();
            this.SetTreeViewScrollPos(scrollPos);
            this.EndUpdate();
        }

        protected override void WndProc(ref Message m)
        {
            // The base call runs first so that the position read below is the one after this
            // message took effect.
            base.WndProc(ref m);

            if (m.Msg == MOUSEWHEEL || m.Msg == EnrichedTreeView.WM_VSCROLL)
            {
                // Mono: user32.dll is Windows-only; there the paired tree shows at its top the
                // node that has the same place in it as this tree's top node.
                if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
                {
                    // The index also counts hidden nodes, so the paired tree shows the matching
                    // node only when both trees have the same structure; a null TopNode gives -1
                    // and nothing moves.
                    int _topIndex = this.GetAllNodes().IndexOf(this.TopNode);
                    List<TreeNode> _pairedNodes = this.PairedTreeView.GetAllNodes();
                    if (_topIndex >= 0 && _topIndex < _pairedNodes.Count)
                        this.PairedTreeView.TopNode = _pairedNodes[_topIndex];
                    return;
                }
                Point _scrollPoint = GetTreeViewScrollPos(this);
                this.PairedTreeView.UpdatePosition(_scrollPoint);
            }
        }

        private Point GetTreeViewScrollPos(TreeView treeView)
        {
            return new Point(GetScrollPos(treeView.Handle, 0), GetScrollPos(treeView.Handle, 1));
        }
    }
}
