using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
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

            Assert.Equal(new[] { "equity", "positionName", "customBucketList", "customBucketList/customBucket", "customBucketList/customBucket/customBucketValue" },
                RMLPositionTreeNode.BuildXSLTPathSchema(nodes).Select(pair => pair.Value).ToArray());
        }

        [Fact]
        public void ProjectBodyKeepsRowsIdsAndNullsThroughWriteAndFragmentRead()
        {
            var state = new RSTranslatorControllerStateDO();
            var position = state.WorkingPositions.AddWorkingPositionsRow((int)LayerType.Holdings, 7, "Equities", true, 0, 1);
            var second = state.WorkingPositions.AddWorkingPositionsRow((int)LayerType.Holdings, 8, "Bonds", false, 0, 2);
            Assert.NotEqual(position.ID, second.ID);

            var expression = state.FilterExpressions.NewFilterExpressionsRow();
            expression.LayerType = (int)LayerType.Holdings;
            expression.WorkingPositionID = second.ID;
            expression.RuleName = "rule";
            expression.RuleType = "AND";
            state.FilterExpressions.AddFilterExpressionsRow(expression);
            expression.SetGroupParentIDNull();

            var item = state.FilterExpressionItems.NewFilterExpressionItemsRow();
            item.FilterExpressionID = expression.ID;
            item.InputDatasetColumnID = 1;
            item.FilterTypeID = 2L;
            item.FilterOperation = "==";
            item.LayerType = (int)LayerType.Holdings;
            state.FilterExpressionItems.AddFilterExpressionItemsRow(item);
            state.AcceptChanges();

            var read = new RSTranslatorControllerStateDO();
            using (var stream = new MemoryStream())
            {
                state.WriteXml(stream);
                stream.Position = 0;
                read.ReadXml(stream, XmlReadMode.Fragment);
            }

            Assert.Equal(new[] { "Equities", "Bonds" }, read.WorkingPositions.Select(row => row.Description).ToArray());
            var readExpression = read.FilterExpressions.Single();
            Assert.Equal(second.ID, readExpression.WorkingPositionID);
            Assert.True(readExpression.IsGroupParentIDNull());
            var readItem = read.FilterExpressionItems.Single();
            Assert.Same(readExpression, readItem.FilterExpressionsRow);
            Assert.True(readItem.IsFilterValueNull());

            var third = read.WorkingPositions.AddWorkingPositionsRow((int)LayerType.Holdings, 9, "Funds", true, 0, 3);
            Assert.True(third.ID > second.ID);
        }
    }
}
