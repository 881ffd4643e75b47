/*
 * Checks the editor's editing tools without a window, each on a fresh BusinessMapping. These cover
 * filter expressions and their criteria, look-up rules mapped to tree items, and post-process
 * rules set, replaced and cleared on nodes. They also cover copy, paste, export and import of
 * whole mapping rules, and the Free tier's limits. Tests change the fixture's Holdings layer as
 * the docks and dialogs would, then read the result back through the layer, the generated mapping
 * info or a source-data preview. CopyPasteMappingRuleHelper keeps the copied rule between calls,
 * so the constructor clears it before every test. PreviewSecurityNames ties filters to data: it
 * turns the mapping info into the layer's query and runs that query's filter against the holdings
 * source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SOLRETOR.Business;
using SOLRETOR.Business.Query;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Helpers;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The editor's editing tools (009 RSRMapper.exe) where their logic runs without a screen: the
    /// filter, look-up and post-process changes as the docks and dialogs hand them to the state
    /// layer, the mapping-rule copy, paste, export and import, and the Free tier's refusals. The
    /// windows themselves are tried under Xvfb.
    /// </summary>
    public class EditorToolsTests : IDisposable
    {
        /// <summary>
        /// Per-test fixture; its Holdings layer is where every rule in these tests is built.
        /// </summary>
        private readonly BusinessMapping mapping = new BusinessMapping();

        public EditorToolsTests()
        {
            // The helper keeps a copied rule in static state that outlives an instance, so a copy
            // left by an earlier test would otherwise still be pasteable here.
            CopyPasteMappingRuleHelper.CleanupMappingRule();
        }

        public void Dispose()
        {
            mapping.Dispose();
        }

        [Fact]
        public void AnOrExpressionWithAListCriterionWidensTheRulesFilter()
        {
            // The equity rule plus its EQ filter expression; the Bonds expression added next is
            // combined with it by OR.
            mapping.AddEquityRule();
            mapping.AddEquityFilter();
            // Add... on the filter tree's root, then a source field dropped on the new expression's
            // grid, then the criterion as the filter-type dialog returns it: IN a list of constants.
            mapping.Holdings.AddFilterExpression("Bonds", "OR", null, true, true, false);
            // Found by its rule name among the active rule's expressions.
            var bonds = mapping.Holdings.GetFilterExpressionsForActivePosition().Single(expression => expression.RuleName == "Bonds");
            // The item starts with an empty operator and value, as a dropped field does; the
            // update below fills both in.
            mapping.Holdings.AddFilterExpressionItem(mapping.Column(mapping.Holdings, "AssetType"), PositionDataFilterMappingType.InputColumn, string.Empty, string.Empty, true, bonds.ID, false);
            var item = mapping.Holdings.GetFilterExpressionItemByFilterExpressionID(bonds.ID).Single();
            // The criterion becomes a constant IN test whose value BuildMultipleValue builds from
            // BD and FX, so the expression keeps rows whose AssetType is BD or FX.
            mapping.Holdings.UpdateFilterExpressionItem(item.ID, item.InputDatasetColumnID, "AND", PositionDataFilterMappingType.Constant, "IN",
                MultipleFilterValuesParser.BuildMultipleValue(new List<string> { "BD", "FX" }), false);

            // Four names in source-file order, one of them twice, so repeated securities are not
            // collapsed by the widened filter.
            Assert.Equal(new[] { "Acme Corp", "Beta Bond", "Acme Corp", "Gamma Inc" }, PreviewSecurityNames());
        }

        [Fact]
        public void ATreeItemDroppedOnALookUpRuleIsMappedToItUntilTheRuleIsRemoved()
        {
            mapping.AddEquityRule();
            // The look-up joins securities.csv on Security and adds its Currency column to the
            // holdings rows.
            mapping.Holdings.AddLookUpRule(new LookUpRule
            {
                ColumnNameToAdd = "Currency", DataSourceBindingColumnName = "Security", SourceType = "CSV",
                LookUpSource = Path.Combine(mapping.Folder, "securities.csv"), LookUpKey = "Security", LookUpValue = "Currency"
            });
            // This is the layer's only look-up rule, so Single reads its ID back.
            int ruleID = mapping.Holdings.GetLookUpRuleRows().Single().ID;

            // With the LookUpRule mapping type, the first argument is the rule's ID rather than a
            // source column ID.
            mapping.Holdings.MapSourceColumnToTreeItem(ruleID, mapping.TreeItem(mapping.Holdings, "quantity").ID, PositionDataTreeItemMappingType.LookUpRule);
            Assert.Equal(ruleID, mapping.TreeItem(mapping.Holdings, "quantity").LookUpRuleID);
            // The look-up's added column appears in the generated mapping info once a tree item
            // uses the rule.
            Assert.Contains("Currency", mapping.State.GenerateMappingInfoToString(mapping.LayerManager, MappingGeneratorType.RSTranslator));

            // Deleting the rule must clear LookUpRuleID on every tree item mapped to it, here
            // quantity.
            mapping.Holdings.DeleteLookUpRule(ruleID);
            Assert.True(mapping.TreeItem(mapping.Holdings, "quantity").IsLookUpRuleIDNull());
        }

        [Fact]
        public void APostProcessRuleSetOnANodeIsRemovedWhenTheDialogReturnsNone()
        {
            mapping.AddEquityRule();
            var quantity = mapping.TreeItem(mapping.Holdings, "quantity");
            // The node's XSLT path within the active rule serves as the working node of the rules
            // set below.
            string path = mapping.Holdings.GetXSLTPathToMappingTreeItemRow(mapping.Holdings.ActivePositionID, quantity);

            // The rule's condition value "0" is stored and read back as ConditionValue.
            mapping.Holdings.UpdatePostProcessRuleForMappingRow(quantity, new ReduceIfEmptyPostProcessRule(path, path, "0"), true);
            var rule = Assert.IsType<ReduceIfEmptyPostProcessRule>(mapping.Holdings.GetPostProcessRuleByMappingItem(quantity));
            Assert.Equal("0", rule.ConditionValue);
            // Setting a rule of another type on the same node replaces the first rather than
            // adding a second.
            mapping.Holdings.UpdatePostProcessRuleForMappingRow(quantity, new ExpressionPostProcessRule(path, "1", PostProcessExpressionRuleResult.SumValue), true);
            Assert.IsType<ExpressionPostProcessRule>(mapping.Holdings.GetPostProcessRuleByMappingItem(quantity));

            // null is what the dialog returns for None; it clears the node's rule ID and removes
            // the stored rule row.
            mapping.Holdings.UpdatePostProcessRuleForMappingRow(quantity, null, true);
            Assert.True(quantity.IsPostProcessRuleIDNull());
            Assert.Empty(mapping.Holdings.GetAllPostProcessRuleRows());

            // Del on a duplicated holding whose quantity carries a rule, while the project window
            // reads the tree again on every rule change, removes the whole duplicate.
            mapping.State.OnPostProcessRulesChanged += (sender, e) =>
                mapping.Holdings.GetMappingTreeItems().ForEach(item => item.TreeItemName.ToString());
            // Item count before duplicating; deleting the copy must bring the count back to
            // exactly this.
            int itemCount = mapping.Holdings.GetMappingTreeItems().Count;
            var holding = mapping.TreeItem(mapping.Holdings, "holding");
            // Duplicates the holding node together with its children, quantity included.
            mapping.Holdings.DuplicateMappingTreeItem(holding, false);
            // The copy is told apart from the original by having the same name and another ID.
            var copy = mapping.Holdings.GetMappingTreeItems().Single(item => item.TreeItemName == "holding" && item.ID != holding.ID);
            var copiedQuantity = mapping.Holdings.GetChildrenOfMappigTreeItemRow(copy).Single(item => item.TreeItemName == "quantity");
            // The copy and its quantity point at the same schema parents as the originals, at both
            // levels.
            Assert.Equal(holding.RMLSchemaParentID, copy.RMLSchemaParentID);
            Assert.Equal(quantity.RMLSchemaParentID, copiedQuantity.RMLSchemaParentID);
            // The copied quantity gets a rule of its own, so the delete has a rule row to remove.
            mapping.Holdings.UpdatePostProcessRuleForMappingRow(copiedQuantity, new ReduceIfEmptyPostProcessRule(path, path, "0"), true);

            mapping.Holdings.DeleteMappingTreeItem(copy.ID, true, true);
            Assert.Equal(itemCount, mapping.Holdings.GetMappingTreeItems().Count);
            // The state's raw table is checked too, limited to the active rule, so no rows of the
            // copy survive there.
            Assert.Equal(itemCount, mapping.State.StateDO.MappingTreeItems.Count(item => item.WorkingPositionID == mapping.Holdings.ActivePositionID));
            // The copy's rule goes with it, and the original's was cleared earlier, so no rule
            // rows remain.
            Assert.Empty(mapping.Holdings.GetAllPostProcessRuleRows());
        }

        [Fact]
        public void APastedMappingRuleIsANewRuleWithTheCopiedMappingFilterAndPostProcessRule()
        {
            mapping.AddEquityRule();
            mapping.MapQuantityToCalculatedField();
            mapping.AddEquityFilter();
            var positionName = mapping.TreeItem(mapping.Holdings, "positionName");
            string path = mapping.Holdings.GetXSLTPathToMappingTreeItemRow(mapping.Holdings.ActivePositionID, positionName);
            mapping.Holdings.UpdatePostProcessRuleForMappingRow(positionName, new ReduceIfEmptyPostProcessRule(path, path, string.Empty), true);
            // The copied rule's ID, to show the paste creates another rule rather than reusing
            // this one.
            int copiedID = mapping.Holdings.ActivePositionID;

            CopyPasteMappingRuleHelper.CopyMappingRule(mapping.Holdings, copiedID);
            // Paste is refused on the Securities layer, which is not the layer the rule was copied
            // from.
            Assert.False(CopyPasteMappingRuleHelper.CanPasteMappingRule(mapping.LayerManager.GetStateLayerByType(LayerType.Securities)));
            // The pasted rule becomes the active one, so the TreeItem lookups below read its
            // items, not the original's.
            Assert.True(CopyPasteMappingRuleHelper.PasteMappingRule(mapping.Holdings).IsAllowed);

            Assert.Equal(2, mapping.Holdings.GetPositions().Count);
            Assert.NotEqual(copiedID, mapping.Holdings.ActivePositionID);
            var pastedName = mapping.TreeItem(mapping.Holdings, "positionName");
            Assert.Equal(mapping.Column(mapping.Holdings, "SecurityName"), pastedName.InputDatasetColumnID);
            // The post-process rule is copied as a new row with another ID but the same working
            // node path.
            Assert.NotEqual(positionName.PostProcessRuleID, pastedName.PostProcessRuleID);
            Assert.Equal(path, mapping.Holdings.GetPostProcessRuleByMappingItem(pastedName).WorkingNode);
            // Constant values are copied too, so positionId keeps EQ-1.
            Assert.Equal("EQ-1", mapping.TreeItem(mapping.Holdings, "positionId").TreeItemValue);
            // Single shows the layer still has one calculated field, so the pasted quantity points
            // at the existing field rather than a new one.
            Assert.Equal(mapping.Holdings.GetCalculatedFields().Single().ID, mapping.TreeItem(mapping.Holdings, "quantity").CalculatedFieldID);
            var filter = mapping.Holdings.GetFilterExpressionsForActivePosition().Single();
            // The filter expression is copied with its criterion, keeping the quoted value 'EQ'.
            Assert.Equal("'EQ'", mapping.Holdings.GetFilterExpressionItemByFilterExpressionID(filter.ID).Single().FilterValue);
        }

        [Fact]
        public void AnImportedMappingRuleListsTheSourceFieldsWhoseTypeDiffers()
        {
            mapping.AddEquityRule();
            // SecurityName is typed String in the exporting layer, so it differs from the Double
            // set in the importing one.
            mapping.Holdings.UpdateTypeInInputColumns(mapping.Column(mapping.Holdings, "SecurityName"), "String");
            string file = Path.Combine(mapping.Folder, "rule.xml");
            // Writes the active rule to rule.xml in the fixture folder.
            CopyPasteMappingRuleHelper.ExportMappingRule(mapping.Holdings, mapping.Holdings.ActivePositionID, file);

            // A second fixture, independent of the first, receives the import.
            using (var other = new BusinessMapping())
            {
                other.Holdings.UpdateTypeInInputColumns(other.Column(other.Holdings, "SecurityName"), "Double");

                // ImportMappingRule returns the type discrepancies and still imports the rule;
                // exactly one discrepancy, for SecurityName, is expected.
                var discrepancy = Assert.Single(CopyPasteMappingRuleHelper.ImportMappingRule(other.Holdings, file));

                Assert.Equal("SecurityName", discrepancy.ColumnName);
                Assert.Equal("String", discrepancy.SrcTypeName);
                Assert.Equal("Double", discrepancy.DstTypeName);
                Assert.Equal("Equities", other.Holdings.GetPositions().Single().Description);
                Assert.Equal(other.Column(other.Holdings, "SecurityName"), other.TreeItem(other.Holdings, "positionName").InputDatasetColumnID);
            }
        }

        [Fact]
        public void AnImportNamingASourceFieldTheLayerLacksAddsNothing()
        {
            mapping.AddEquityRule();
            string file = Path.Combine(mapping.Folder, "rule.xml");
            CopyPasteMappingRuleHelper.ExportMappingRule(mapping.Holdings, mapping.Holdings.ActivePositionID, file);

            using (var other = new BusinessMapping())
            {
                // Renaming the target's column leaves the exported SecurityName without a match in
                // this layer.
                other.Holdings.GetInputDatasetColumns().Single(column => column.ColumnName == "SecurityName").ColumnName = "Name";

                // The import throws InvalidOperationException naming the missing field, and adds
                // no rule at all.
                var error = Assert.Throws<InvalidOperationException>(() => CopyPasteMappingRuleHelper.ImportMappingRule(other.Holdings, file));

                Assert.Contains("SecurityName", error.Message);
                Assert.Empty(other.Holdings.GetPositions());
            }
        }

        [Fact]
        public void TheFreeTierRefusesAPasteBeyondItsMappingRulesLimit()
        {
            mapping.AddEquityRule();
            CopyPasteMappingRuleHelper.CopyMappingRule(mapping.Holdings, mapping.Holdings.ActivePositionID);
            // Four more rules of type 2 make five, the Free tier's maximum, so the paste has no
            // room.
            for (int i = 0; i < 4; i++)
                mapping.Holdings.AddPosition(PostionTypeProxy.Instance.GetPostionTypeByID(2), "Bonds " + i, true, ProcessingType.Reporting, i + 1);

            Response response = CopyPasteMappingRuleHelper.PasteMappingRule(mapping.Holdings);

            Assert.False(response.IsAllowed);
            // The refusal comes back as a response with its message, not as an exception.
            Assert.Equal("Maximum Mapping Rules count is limited to 5 in your License Tier.", response.Message);
            // The refused paste leaves the rule count at five.
            Assert.Equal(5, mapping.Holdings.GetPositions().Count);
        }

        [Fact]
        public void TheFreeTierRefusesTheGlobalFilterLookUpsPostProcessingAndCopyPaste()
        {
            // The validator comes from the layer and answers for each feature with a response
            // carrying IsAllowed and Message.
            FeatureValidator validator = mapping.Holdings.FeatureValidator;

            Assert.Equal("Global Filter is not allowed in your License Tier.", validator.IsFeatureAvailable(FeatureType.GlobalFilter).Message);
            Assert.Equal("Usage of Lookup Fields is not allowed in your License Tier.", validator.IsFeatureAvailable(FeatureType.LookUpFields).Message);
            Assert.Equal("Postprocessing is not allowed in your License Tier.", validator.IsFeatureAvailable(FeatureType.EnablePostProcessing).Message);
            Assert.Equal("Copy/Paste Mapping Rule functionality is not allowed in your License Tier.", validator.IsFeatureAvailable(FeatureType.CopyPaste).Message);
            // Filter criteria stay available in the Free tier, unlike the four features above.
            Assert.True(validator.IsFeatureAvailable(FeatureType.EnableFilterCriteria).IsAllowed);
        }

        /// <summary>
        /// The source rows the active rule's filter keeps, as the Source Data dock previews them.
        /// </summary>
        private string[] PreviewSecurityNames()
        {
            // The query builder is configured from the mapping info as generated text, so the
            // filters set above reach it only through this string.
            string mappingInfo = mapping.State.GenerateMappingInfoToString(mapping.LayerManager, MappingGeneratorType.RSTranslator);
            // The builder gets the layer type, the mapping info, the layer's connection string and
            // the translator's path; its log goes to a DummyLogBuilder.
            QueryData queries = new LayerQueryBuilder().Configure(LayerType.Holdings, mappingInfo, mapping.Holdings.LayerConfiguration.ConnectionString,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RSTranslator.exe"), new DummyLogBuilder());
            string error = null;
            using (var provider = new SourceDataProvider(mapping.Holdings, true))
            {
                // The filter of the only query built is applied to the layer's own data source,
                // reading just SecurityName with a 100-row limit.
                DataTable table = provider.GetSourceTable(new ConnectionParams(mapping.Holdings.GetPathToDataSource(), DBConnectionType.CSV),
                    queries.queryDict.Values.Single().FilterExpression.ToString(), new List<string> { "SecurityName" }, 100, ref error);
                // error starts as null, so this also checks that the provider set it to an empty
                // string.
                Assert.Equal(string.Empty, error);
                return table.AsEnumerable().Select(row => row.Field<string>("SecurityName")).ToArray();
            }
        }
    }
}
