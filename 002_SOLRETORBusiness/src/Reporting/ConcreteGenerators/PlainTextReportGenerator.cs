/*
 * Writes the translation report as plain text. It starts with a header and the project and source
 * files with their modification dates. Then, for each layer, it writes a rule list, the layer's
 * global filter and a detailed section for every mapping position, and finally global custom
 * buckets and source field usage across all layers. GenerateReport owns the writer and passes it
 * to private helpers that each print one section. Filter expressions are printed by a recursive
 * walk that indents four spaces per level, and the width of the tag map column follows the longest
 * rule path.
 */
using System.IO;
using System.Linq;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public class PlainTextReportGenerator : BaseReportGenerator
    {
        /// <summary>
        /// Column titles shared by the rule list of each layer and the section of each mapping
        /// rule.
        /// </summary>
        private const string MODEL_TYPE = "Model Type";
        private const string RULE_NAME = "Rule Name";

        /// <summary>
        /// File.CreateText overwrites an existing file; any exception gives false. Every layer in
        /// the model is written, since no filter is applied here.
        /// </summary>
        public override bool GenerateReport(ReportingDataModel model, string reportFileName)
        {
            try
            {
                using (TextWriter writer = File.CreateText(reportFileName))
                {
                    // first write the header
                    writer.WriteLine("-----------------------------------TRANSLATION REPORT-----------------------------------");
                    writer.WriteLine();

                    // print the list of project files.
                    writer.WriteLine("PROJECT FILES");
                    // The project file line is followed by one line per layer giving its display
                    // name, source file and modification date.
                    writer.WriteLine("Project File {0} with modification date {1}", model.ProjectFile, model.ProjectFileDateTime.ToString());
                    foreach (var layerReportingDataModel in model.LayersReportingDataModels)
                    {
                        writer.WriteLine("Source Data File for type{0} - {1} with modification date {2}",
                            layerReportingDataModel.Key.GetLayerDisplayName(), layerReportingDataModel.Value.SourceFile,
                            layerReportingDataModel.Value.SourceFileDateTime.ToString());
                    }
                    writer.WriteLine();

                    // print all the mapping rules
                    writer.WriteLine("MAPPING RULES");
                    foreach (var layerReportingDataModel in model.LayersReportingDataModels)
                    {
                        writer.WriteLine("{0} : ", layerReportingDataModel.Key.GetLayerDisplayName());
                        writer.WriteLine("The following mapping rules are described in this document:");
                        // {0,-30}{1,-50} left-aligns the model type in 30 characters and the rule
                        // name in 50; longer values are not cut and push the next column to the
                        // right.
                        writer.WriteLine(string.Format("\t{0,-30}{1,-50}", MODEL_TYPE, RULE_NAME));

                        foreach (var position in layerReportingDataModel.Value.Positions)
                        {
                            writer.WriteLine("\t{0,-30}{1,-50}", position.ModelType, position.RuleName);
                        }
                        writer.WriteLine();

                        // write global position filter table for current layer
                        WriteGlobalPositionFilterTable(writer, layerReportingDataModel.Value.GlobalPositionFilter);

                        // write up each mapping position on the layer
                        foreach (var position in layerReportingDataModel.Value.Positions)
                        {
                            WriteMappingPosition(writer, position);
                        }
                    }

                    // Both sections cover every layer, so they follow the layer loop once.
                    WriteCustomBuckets(writer, model);
                    WriteColumnUsage(writer, model);
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// One section per position: title, model type and rule name, then the position filter if
        /// any and the model tag map, closed by a dashed line.
        /// </summary>
        private void WriteMappingPosition(TextWriter writer, ReportingPositionDataModel position)
        {
            writer.WriteLine();
            writer.WriteLine(string.Format("MAPPING RULE: {0}", position.RuleName));
            writer.WriteLine(string.Format("\t{0,-30}{1,-50}", MODEL_TYPE, RULE_NAME));
            writer.WriteLine("\t{0,-30}{1,-50}", position.ModelType, position.RuleName);

            // print de position filter
            WritePositionFilter(writer, position.PositionFilterModel, false);

            // write model tag map.
            WriteModelTagMap(writer, position);

            writer.WriteLine();
            writer.WriteLine("-----------------------------------------------------------------------------------------------");
        }

        private void WriteGlobalPositionFilterTable(TextWriter writer, ReportingFilterExpressionDataModel globalFilterModel)
        {
            // write only if filter model exists
            if (globalFilterModel != null)
            {
                WritePositionFilter(writer, globalFilterModel, true);
            }
        }

        private void WritePositionFilter(TextWriter writer, ReportingFilterExpressionDataModel expressionModel, bool forGlobalFilter)
        {
            // A position without a filter has no filter model (the generator sets none); its section is left out.
            if (expressionModel == null)
                return;

            writer.WriteLine();
            writer.WriteLine(forGlobalFilter ? "GLOBAL FILTER" : "POSITION FILTER:");

            // the starting depth level is 0
            var depthLevel = 0;
            WritePositionFilterRecursive(writer, expressionModel, depthLevel);
        }

        /// <summary>
        /// Prints the node's name after depthLevel*4 spaces, prefixed by its Operation padded to
        /// four characters when one is present; for example, depth 1 with Operation "OR" and Name
        /// "Q2" gives four spaces and then "OR  Q2". Expression items are printed one level deeper.
        /// Children are visited only when the node has no items, each at depthLevel + 1.
        /// </summary>
        private void WritePositionFilterRecursive(TextWriter writer, ReportingFilterExpressionDataModel parentModel, int depthLevel)
        {
            if (!string.IsNullOrEmpty(parentModel.Name))
            {
                WriteSpaces(writer, depthLevel);
                if (string.IsNullOrEmpty(parentModel.Operation))
                {
                    writer.WriteLine(string.Format("{0}", parentModel.Name));
                }
                else
                {
                    writer.WriteLine(string.Format("{0,-4}{1}", parentModel.Operation, parentModel.Name));
                }
            }

            if (parentModel.ExpressionItems.Count != 0)
            {
                foreach (ReportingFilterExpressionItemDataModel expressionItem in parentModel.ExpressionItems)
                {
                    WriteSpaces(writer, depthLevel + 1);
                    // Without an operation, the empty Operation still sits between two single
                    // spaces, so SourceField and Value end up two spaces apart.
                    if (string.IsNullOrEmpty(expressionItem.Operation))
                    {
                        writer.WriteLine("{0} {1} {2}", expressionItem.SourceField, expressionItem.Operation,
                            expressionItem.Value);
                    }
                    else
                    {
                        // With an Operation, the item's Operator, padded to four characters, comes
                        // before the field.
                        writer.WriteLine("{0,-4} {1} {2} {3}", expressionItem.Operator, expressionItem.SourceField,
                            expressionItem.Operation, expressionItem.Value);
                    }
                }
            }
            else if (parentModel.Children.Count > 0)
            {
                depthLevel++;
                foreach (ReportingFilterExpressionDataModel child in parentModel.Children)
                {
                    WritePositionFilterRecursive(writer, child, depthLevel);
                }
            }
        }

        private void WriteModelTagMap(TextWriter writer, ReportingPositionDataModel position)
        {
            writer.WriteLine();
            writer.WriteLine("MODEL TAG MAP:");

            // An empty rule list prints a notice instead of the table.
            if (position.MappingRuleItems.Count == 0)
            {
                writer.WriteLine("No Model Tags mapped for this Position Item");
                return;
            }

            // identify the lenght of the biggest rule path on the mapping rules.
            var length = position.MappingRuleItems.Max((pos) => pos.RulePath.Length);
            length += 4; // add some extra space for facility purpuses

            var outputFormat = string.Format("{{0, -{0}}} {{1, -15}} {{2}}", length);
            writer.WriteLine(string.Format(outputFormat, "Model Tag (full path)", "Map Type", "Value"));
            foreach (var mappingRule in position.MappingRuleItems)
            {
                writer.WriteLine(string.Format(outputFormat, mappingRule.RulePath, mappingRule.RuleType, mappingRule.RuleValue));
            }
        }

        /// <summary>
        /// Each global bucket prints two lines, first key path, type and key, then value path, type
        /// and value, with the path left-aligned in 50 characters.
        /// </summary>
        private void WriteCustomBuckets(TextWriter writer, ReportingDataModel model)
        {
            writer.WriteLine();
            writer.WriteLine("GLOBAL CUSTOM BUCKETS");
            writer.WriteLine("The following customBucket tags are to be applied to all positions mapped:");
            foreach (var layerReportingDataModel in model.LayersReportingDataModels)
            {
                writer.WriteLine("  {0} :", layerReportingDataModel.Key.GetLayerDisplayName());
                writer.WriteLine(string.Format("{0, -50} {1,-15} {2}", "Model Tag (full path)", "Map Type", "Value"));
                foreach (var globalCustomBuket in layerReportingDataModel.Value.GlobalCustomBuckets)
                {
                    writer.WriteLine(string.Format("{0, -50} {1,-15} {2}", globalCustomBuket.Value.BucketKeyPath,
                        globalCustomBuket.Value.BucketKeyType, globalCustomBuket.Value.BucketKey));
                    writer.WriteLine(string.Format("{0, -50} {1,-15} {2}", globalCustomBuket.Value.BucketValuePath,
                        globalCustomBuket.Value.BucketValueType, globalCustomBuket.Value.BucketValue));
                }
            }
        }

        /// <summary>
        /// Prints one line per ColumnUsageData item for each layer; null fields are written as
        /// empty text.
        /// </summary>
        private void WriteColumnUsage(TextWriter writer, ReportingDataModel model)
        {
            writer.WriteLine();
            writer.WriteLine("SOURCE FIELD USAGE");
            writer.WriteLine("The following customBucket tags are to be applied to all positions mapped:");
            foreach (var layerReportingDataModel in model.LayersReportingDataModels)
            {
                writer.WriteLine("  {0} :", layerReportingDataModel.Key.GetLayerDisplayName());
                writer.WriteLine(string.Format("{0, -30} {1,-30} {2, -30} {3, -30} {4, -30}", "Source Field Name",
                    "Working Position", "Calculated Field ", "Mapping Tree Item", "Filter Expression"));
                foreach (var columnItem in layerReportingDataModel.Value.ColumnUsageData)
                {
                    writer.WriteLine(string.Format("{0, -20} {1,-30} {2, -30} {3, -30} {4, -30}",
                        columnItem.ColumnName, columnItem.WorkingPositionDescription,
                        columnItem.CalculatedFieldDescription, columnItem.MappingTreeItem, columnItem.FilterExpression));
                }
            }
        }

        /// <summary>
        /// Writes depthLevel*4 spaces, so depth 2 gives eight; a depth of zero or below writes
        /// nothing.
        /// </summary>
        private void WriteSpaces(TextWriter writer, int depthLevel)
        {
            var spaceBuffer = new System.Text.StringBuilder();

            for (int i = 0; i < depthLevel * 4; i++)
            {
                spaceBuffer.Append(" ");
            }

            writer.Write(spaceBuffer.ToString());
        }
    }
}
