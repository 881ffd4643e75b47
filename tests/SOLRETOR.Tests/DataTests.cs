/*
 * Checks two static helpers of the data layer: the mapping between connection types and their
 * names, and the XSLT path built for each node of an RML position tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using Xunit;

namespace SOLRETOR.Tests
{
    public class DataTests
    {
        [Fact]
        public void ConnectionTypeNamesRoundTripAndUnknownNamesAreRefused()
        {
            foreach (DBConnectionType type in new[] { DBConnectionType.CSV, DBConnectionType.OLEDB })
                Assert.Equal(type, ConnectionParams.GetConnectionType(ConnectionParams.GetConnectionTypeName(type)));

            // Parsing ignores case. A name outside the enum, or a numeric string, throws
            // ArgumentException.
            Assert.Equal(DBConnectionType.CSV, ConnectionParams.GetConnectionType("csv"));
            Assert.Equal(DBConnectionType.OLEDB, ConnectionParams.GetConnectionType("oledb"));
            Assert.Throws<ArgumentException>(() => ConnectionParams.GetConnectionType("Excel"));
            Assert.Throws<ArgumentException>(() => ConnectionParams.GetConnectionType("1"));
        }

        [Fact]
        public void XsltPathsFollowTheParentChainBelowTheRoot()
        {
            var nodes = new List<RMLPositionTreeNode>
            {
                new RMLPositionTreeNode { ID = 0, NodeType = "equity" },
                new RMLPositionTreeNode { ID = 1, ParentID = 0, NodeType = "positionName" },
                new RMLPositionTreeNode { ID = 2, ParentID = 0, NodeType = "customBucketList" },
                new RMLPositionTreeNode { ID = 3, ParentID = 2, NodeType = "customBucket" },
                new RMLPositionTreeNode { ID = 4, ParentID = 3, NodeType = "customBucketValue" },
            };

            // Paths leave out the root. Node 4 walks up through 3 and 2 to root 0, which gives
            // customBucketList/customBucket/customBucketValue, while the root keeps only its own
            // type.
            Assert.Equal(new[] { "equity", "positionName", "customBucketList", "customBucketList/customBucket", "customBucketList/customBucket/customBucketValue" },
                RMLPositionTreeNode.BuildXSLTPathSchema(nodes).Select(pair => pair.Value).ToArray());
        }
    }
}
