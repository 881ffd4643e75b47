using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using System;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// Used to add information to Custom Bucket tree nodes
    /// </summary>
    public class CustomBucketTreeNodeItem
    {
        /// <summary>The ID of the root custom bucket node.</summary>
        public const int ROOT_TREE_NODE_ID = -1;
        /// <summary>The Text of the root custom bucket node.</summary>
        public const string ROOT_TREE_NODE_TEXT = "Global Custom Buckets";
        /// <summary>The Text of the custom bucket node.</summary>
        public const string NAME_TREE_NODE_TEXT = "customBucket";
        /// <summary>The Text of the custom dimension name node.</summary>
        public const string KEY_TREE_NODE_TEXT = "customDimensionName";
        /// <summary>The Text of the custom dimension value node.</summary>
        public const string VALUE_TREE_NODE_TEXT = "customBucketValue";

        /// <summary>
        /// Gets the Node ID.
        /// </summary>
        /// <value>
        /// The Node ID.
        /// </value>
        public int NodeID { get; private set; }

        /// <summary>
        /// Gets the Node Type.
        /// </summary>
        /// <value>
        /// The Node Type.
        /// </value>
        public CustomBucketNodeType NodeType { get; private set; }

        /// <summary>
        /// Gets the custom bucket.
        /// </summary>
        /// <value>
        /// The custom bucket.
        /// </value>
        public GlobalCustomBucketsRow CustomBucket { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomBucketTreeNodeItem"/> class.
        /// </summary>
        /// <param name="nodeID">The node ID.</param>
        /// <param name="nodeType">Type of the node.</param>
        /// <param name="customBucket">The custom bucket.</param>
        public CustomBucketTreeNodeItem(int nodeID, CustomBucketNodeType nodeType, GlobalCustomBucketsRow customBucket)
        {
            // The setters are private, so these three values are fixed once the item is built,
            // though the bucket row it refers to can still change. The root node uses
            // ROOT_TREE_NODE_ID (-1). A null customBucket is kept as given, and the colour lookup
            // returns the default colour for it.
            NodeID = nodeID;
            NodeType = nodeType;
            CustomBucket = customBucket;
        }
    }
}
