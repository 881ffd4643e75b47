/*
 * Shows a fixed legend of tree nodes, each pairing a description with an icon and a text color.
 * The constructor gets the nodes from BuildingTreeNodeArray, makes element 0 the single root,
 * nests every other element under it in array order, and expands the tree. Icons come from the
 * designer's infoIconList, so each ImageIndex is a position in that list. Once shown, the Load
 * handler gives focus to the Close button, and clicking it closes the form.
 */
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    public partial class MappingTreeInfoIconColorDialog : Form
    {
        /// <summary>
        /// This must equal the number of nodes BuildingTreeNodeArray fills (indices 0 to 20),
        /// because the constructor's loop reads every slot up to it.
        /// </summary>
        private const int ARRAYSIZE = 21;

        public MappingTreeInfoIconColorDialog()
        {
            InitializeComponent();
            // The image list is attached before any node is added so that each node's ImageIndex
            // resolves against infoIconList; for example, index 14 is the image keyed
            // calc_field_non_obligatory.png.
            this.iconAndColorInfoTreeVeiw.ImageList = this.infoIconList;
            TreeNode[] iconInfoNodesArray = new TreeNode[ARRAYSIZE];
            iconInfoNodesArray = BuildingTreeNodeArray();
            // Element 0 becomes the only top-level node, so the whole legend hangs under one
            // expandable root.
            TreeNode R0 = iconInfoNodesArray[0];
            this.iconAndColorInfoTreeVeiw.Nodes.Add(R0);
            // The loop starts at 1 because slot 0 is already the root, so it adds the remaining 20
            // entries as children in array order.
            for (int i = 1; i < ARRAYSIZE; i++)
            {
                R0.Nodes.Add(iconInfoNodesArray[i]);
            }
            // ExpandAll runs after all children are attached so every entry is visible without
            // clicking the root.
            iconAndColorInfoTreeVeiw.ExpandAll();
        }

        /// <summary>
        /// Builds the entries in display order. Each node sets ImageIndex and SelectedImageIndex to
        /// the same value so its icon does not change when the node is selected.
        /// </summary>
        private TreeNode[] BuildingTreeNodeArray()
        {
            TreeNode[] result = new TreeNode[ARRAYSIZE];

            TreeNode N0 = new TreeNode();
            N0.Text = "Node with this icon and this color defines root item or items which are not used for multiply instances and can not be mapped";
            // Colors are read from MappingVisualizationHelper rather than written here, so the
            // legend follows whatever values those fields hold.
            N0.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.DefaultTreeItemColor;
            N0.SelectedImageIndex = 0;
            N0.ImageIndex = 0;
            result[0] = N0;

            TreeNode N1 = new TreeNode();
            N1.Text = "Node with this icon and this color defines items, which can be duplicated but can not be mapped";
            N1.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MultipleInstancesTreeItemColor;
            // This entry reuses image 0 from the root entry and differs from it only by color.
            N1.SelectedImageIndex = 0;
            N1.ImageIndex = 0;
            result[1] = N1;

            TreeNode N2 = new TreeNode();
            N2.Text = "Node with this icon and this color defines items, which are obligatory and can be used for mapping";
            N2.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.ObligatoryNotMappedTreeItemColor;
            N2.SelectedImageIndex = 1;
            N2.ImageIndex = 1;
            result[2] = N2;

            TreeNode N3 = new TreeNode();
            N3.Text = "Node with this icon and this color defines items, which are not obligatory and can be used for mapping";
            N3.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.NotObligatoryNotMappedTreeItemColor;
            N3.SelectedImageIndex = 2;
            N3.ImageIndex = 2;
            result[3] = N3;

            TreeNode N4 = new TreeNode();
            N4.Text = "Node with this icon and this color defines items, which can be duplicated and can be mapped";
            // This entry shares image 2 with the previous entry, so only the color tells them
            // apart.
            N4.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MultipleInstancesTreeItemColor;
            N4.SelectedImageIndex = 2;
            N4.ImageIndex = 2;
            result[4] = N4;

            TreeNode N5 = new TreeNode();
            N5.Text = "Node with this icon and this color defines items, which are mapped with Column";
            N5.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MappedTreeItemColor;
            N5.SelectedImageIndex = 3;
            N5.ImageIndex = 3;
            result[5] = N5;

            TreeNode N6 = new TreeNode();
            N6.Text = "Node with this icon and this color defines items, which are mapped with Constant";
            N6.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MappedTreeItemColor;
            N6.SelectedImageIndex = 4;
            N6.ImageIndex = 4;
            result[6] = N6;

            TreeNode N7 = new TreeNode();
            N7.Text = "Node with this icon and this color defines items, which are mapped with Expression";
            N7.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MappedTreeItemColor;
            N7.SelectedImageIndex = 5;
            N7.ImageIndex = 5;
            result[7] = N7;

            TreeNode N8 = new TreeNode();
            N8.Text = "Node with this icon and this color defines items, which are mapped with Calculated Field";
            N8.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MappedTreeItemColor;
            // The calculated-field icons sit at positions 14 and 15 of the image list, so the
            // indices here do not follow the array order.
            N8.SelectedImageIndex = 14;
            N8.ImageIndex = 14;
            result[8] = N8;

            TreeNode N9 = new TreeNode();
            N9.Text = "Node with this icon defines items, which are unary/restricted and active";
            // Entries whose text speaks only of the icon use the system ControlText color instead
            // of a mapping color.
            N9.ForeColor = System.Drawing.SystemColors.ControlText;
            N9.SelectedImageIndex = 6;
            N9.ImageIndex = 6;
            result[9] = N9;

            TreeNode N10 = new TreeNode();
            N10.Text = "Node with this icon defines items, which are unary/restricted and inactive";
            N10.ForeColor = System.Drawing.SystemColors.ControlText;
            N10.SelectedImageIndex = 7;
            N10.ImageIndex = 7;
            result[10] = N10;

            TreeNode N11 = new TreeNode();
            N11.Text = "Node with this icon defines items, which are unary and active in defined groups";
            N11.ForeColor = System.Drawing.SystemColors.ControlText;
            N11.SelectedImageIndex = 8;
            N11.ImageIndex = 8;
            result[11] = N11;

            TreeNode N12 = new TreeNode();
            N12.Text = "Node with this icon defines items, which are unary and inactive in defined groups";
            N12.ForeColor = System.Drawing.SystemColors.ControlText;
            N12.SelectedImageIndex = 9;
            N12.ImageIndex = 9;
            result[12] = N12;

            TreeNode N13 = new TreeNode();
            N13.Text = "Node with this icon and this color defines items, which are obligatory mapped with Column";
            N13.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MappedTreeItemColor;
            // The obligatory mapped variants use images 10 to 12, plus 15 for a calculated field,
            // each paired with the non-obligatory entry above it.
            N13.SelectedImageIndex = 10;
            N13.ImageIndex = 10;
            result[13] = N13;

            TreeNode N14 = new TreeNode();
            N14.Text = "Node with this icon and this color defines items, which are obligatory mapped with Constant";
            N14.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MappedTreeItemColor;
            N14.SelectedImageIndex = 11;
            N14.ImageIndex = 11;
            result[14] = N14;

            TreeNode N15 = new TreeNode();
            N15.Text = "Node with this icon and this color defines items, which are obligatory mapped with Expression";
            N15.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MappedTreeItemColor;
            N15.SelectedImageIndex = 12;
            N15.ImageIndex = 12;
            result[15] = N15;

            TreeNode N16 = new TreeNode();
            N16.Text = "Node with this icon and this color defines items, which are obligatory mapped with Calculated Field";
            N16.ForeColor = SOLRETOR.Presentation.SynoLin.Helpers.MappingVisualizationHelper.MappedTreeItemColor;
            N16.SelectedImageIndex = 15;
            N16.ImageIndex = 15;
            result[16] = N16;

            TreeNode N17 = new TreeNode();
            N17.Text = "Node with this icon defines items, which belong to parent item and will be exported in spec. way";
            N17.ForeColor = System.Drawing.SystemColors.ControlText;
            // Image 13 is the one keyed field_is_belong_to_parent.png.
            N17.SelectedImageIndex = 13;
            N17.ImageIndex = 13;
            result[17] = N17;

            TreeNode N18 = new TreeNode();
            N18.Text = "Node with this icon defines items, which contain restricted items.(non obligatory)";
            N18.ForeColor = System.Drawing.SystemColors.ControlText;
            // Images 18 and 19 are the restricted-parent icons, non-obligatory and obligatory.
            N18.SelectedImageIndex = 18;
            N18.ImageIndex = 18;
            result[18] = N18;

            TreeNode N19 = new TreeNode();
            N19.Text = "Node with this icon defines items, which contain restricted items.(obligatory)";
            N19.ForeColor = System.Drawing.SystemColors.ControlText;
            N19.SelectedImageIndex = 19;
            N19.ImageIndex = 19;
            result[19] = N19;

            TreeNode N20 = new TreeNode();
            N20.Text = "Node with this color defines items, which are recommended by Bluefield Software.";
            // The color here is built from a packed ARGB integer instead of a helper field, and
            // the root's image 0 is reused, because this entry's text concerns only the color.
            N20.ForeColor = System.Drawing.Color.FromArgb(13187328);
            N20.SelectedImageIndex = 0;
            N20.ImageIndex = 0;
            result[20] = N20;

            // The array order is the order in which the constructor adds the children, so
            // inserting an entry means shifting the later indices and raising ARRAYSIZE.
            return result;
        }

        /// <summary>
        /// Focus is moved from the tree to the Close button, so pressing Enter or Space closes the
        /// dialog straight away.
        /// </summary>
        private void MappingTreeInfoColorDialog_Load(object sender, System.EventArgs e)
        {
            this.btnClose.Select();
        }

        /// <summary>
        /// Close ends the form whether it was shown modally or not; the button's Cancel
        /// DialogResult and the Accept and Cancel button settings also route Enter and Escape here.
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
