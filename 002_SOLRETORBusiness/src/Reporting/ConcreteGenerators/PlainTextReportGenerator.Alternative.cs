/*
 * Writes a plain text translation report for a ReportingDataModel to a file. The report opens with
 * a title and the project file list. Then, for each layer, it writes a summary table of mapping
 * rules, the layer's global filter and a detail block for each position. It ends with custom
 * bucket and source field usage sections that cover all layers. GenerateReport is the only entry
 * point; the private helpers share only the open TextWriter passed to them and write in the order
 * they are called.
 */
using SOLRETOR.Business.FilterManager;
using SOLRETOR.Business.StateLayers;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    /// <summary>
    /// Produces a plain text translation report.
    /// </summary>
    public class PlainTextReportGenerator : BaseReportGenerator
    {
        #region Constants

        /// <summary>
        /// Header labels used by both the per-layer summary table and each rule's detail block, so
        /// both tables show the same column titles.
        /// </summary>
        private const string MODEL_TYPE = "Model Type";
        private const string RULE_NAME = "Rule Name";

        #endregion

        #region Overridden

        /// <summary>
        /// Returns true only when every section has been written. Any exception is caught and
        /// turned into false, whether it comes from File.CreateText on a bad path or from a null
        /// member of the model. The using block disposes the writer on both paths. File.CreateText
        /// overwrites an existing file of the same name.
        /// </summary>
        public override bool GenerateReport(ReportingDataModel model, string reportFileName)
        {
            try
            {
                using (TextWriter writer = File.CreateText(reportFileName))
                {
                    writer.WriteLine("-----------------------------------TRANSLATION REPORT-----------------------------------");
                    writer.WriteLine();

                    writer.WriteLine("PROJECT FILES");
                    // ToString() with no format formats the date with the current culture, so the
                    // report text depends on the machine's settings.
                    writer.WriteLine("Project File {0} with modification date {1}", model.ProjectFile, model.ProjectFileDateTime.ToString());
                    foreach (var kvp in model.LayersReportingDataModels)
                    {
                        writer.WriteLine("Source Data File for type{0} - {1} with modification date {2}", kvp.Key.GetLayerDisplayName(), kvp.Value.SourceFile, kvp.Value.SourceFileDateTime.ToString());
                    }

                    writer.WriteLine();
                    writer.WriteLine("MAPPING RULES");
                    foreach (var kvp in model.LayersReportingDataModels)
                    {
                        writer.WriteLine("{0} : ", kvp.Key.GetLayerDisplayName());
                        writer.WriteLine("The following mapping rules are described in this document:");
                        // The alignment specifiers left-align and pad the cells to 30 and 50
                        // characters. Longer values are not truncated, so they push the next
                        // column to the right.
                        writer.WriteLine(string.Format("\t{0,-30}{1,-50}", MODEL_TYPE, RULE_NAME));

                        foreach (var position in kvp.Value.Positions)
                        {
                            writer.WriteLine("\t{0,-30}{1,-50}", position.ModelType, position.RuleName);
                        }

                        writer.WriteLine();

                        // The global filter is written once per layer, before that layer's detail
                        // blocks. A null filter is skipped inside the helper.
                        WriteGlobalPositionFilterTable(writer, kvp.Value.GlobalPositionFilter);
                        foreach (var position in kvp.Value.Positions)
                        {
                            WriteMappingPosition(writer, position);
                        }
                    }

                    // Both helpers loop over every layer in the model, so they run once, after
                    // the layer loop.
                    WriteCustomBuckets(writer, model);
                    WriteColumnUsage(writer, model);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region MappingRuleWriting

        /// <summary>
        /// Writes one rule's detail block: the header row again, the position filter, the model tag
        /// map and a closing separator line.
        /// </summary>
        private void WriteMappingPosition(TextWriter writer, ReportingPositionDataModel position)
        {
            writer.WriteLine();
            writer.WriteLine(string.Format("MAPPING RULE: {0}", position.RuleName));
            writer.WriteLine(string.Format("\t{0,-30}{1,-50}", MODEL_TYPE, RULE_NAME));
            writer.WriteLine("\t{0,-30}{1,-50}", position.ModelType, position.RuleName);

            // Passing false selects the "POSITION FILTER:" heading. Unlike the global filter,
            // there is no null check here, so a null PositionFilterModel throws inside the
            // recursive writer and GenerateReport returns false.
            WritePositionFilter(writer, position.PositionFilterModel, false);
            WriteModelTagMap(writer, position);

            writer.WriteLine();
            writer.WriteLine("-----------------------------------------------------------------------------------------------");
        }

        /// <summary>
        /// Write the Global Filter Expression to a table.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="globalFilterModel"></param>
        private void WriteGlobalPositionFilterTable(System.IO.TextWriter writer, ReportingFilterExpressionDataModel globalFilterModel)
        {
            // When the model is null, the whole section is left out, heading included.
            if (globalFilterModel == null) return;

            WritePositionFilter(writer, globalFilterModel, true);
        }

        private void WritePositionFilter(TextWriter writer, ReportingFilterExpressionDataModel expressionModel, bool forGlobalFilter)
        {
            writer.WriteLine();
            writer.WriteLine(forGlobalFilter ? "GLOBAL FILTER" : "POSITION FILTER:");

            // The root node is written at depth 0, so its name has no indent.
            int depthLevel = 0;
            WritePositionFilterRecursive(writer, expressionModel, depthLevel);

        }

        /// <summary>
        /// Walks the filter tree depth-first. A node with a Name prints one line indented by 4
        /// spaces per depth level, with any Operation padded to 4 characters before the name. For
        /// example, children of the root sit at depth 1, and their expression items print at depth
        /// 2 with 8 spaces.
        /// </summary>
        private void WritePositionFilterRecursive(TextWriter writer, ReportingFilterExpressionDataModel parentModel, int depthLevel)
        {
            if (!string.IsNullOrEmpty(parentModel.Name))
            {
                this.WriteSpaces(writer, depthLevel);

                if (string.IsNullOrEmpty(parentModel.Operation))
                {
                    writer.WriteLine(string.Format("{0}", parentModel.Name));
                }
                else
                {
                    writer.WriteLine(string.Format("{0,-4}{1}", parentModel.Operation, parentModel.Name));
                }
            }

            // Expression items take precedence: a node that has items never visits its Children,
            // even if it has some.
            if(parentModel.ExpressionItems.Count != 0)
            {
                foreach(ReportingFilterExpressionItemDataModel expressionItem in parentModel.ExpressionItems)
                {
                    WriteSpaces(writer, depthLevel + 1);
                    if (string.IsNullOrEmpty(expressionItem.Operation))
                    {
                        // When Operation is empty, the Operator column is not written.
                        writer.WriteLine("{0} {1} {2}",
                            expressionItem.SourceField, expressionItem.Operation, expressionItem.Value);
                    }
                    else
                    {
                        // {0,-4} pads the operator to four characters, so "OR" is written as "OR
                        // " followed by the separating space.
                        writer.WriteLine("{0,-4} {1} {2} {3}",
                            expressionItem.Operator, expressionItem.SourceField, expressionItem.Operation, expressionItem.Value);
                    }
                }
            }
            else if(parentModel.Children.Count > 0)
            {
                // The depth is raised once, before the loop, so every sibling child is written at
                // the same indent.
                depthLevel = depthLevel + 1;
                foreach(ReportingFilterExpressionDataModel childModel in parentModel.Children)
                {
                    WritePositionFilterRecursive(writer, childModel, depthLevel);
                }
            }
        }
        
        /// <summary>
        /// Write the Mapping Item Model Tag Map rules
        /// </summary>
        /// <param name="position"></param>
        private void WriteModelTagMap(TextWriter writer, ReportingPositionDataModel position)
        {
            writer.WriteLine();
            writer.WriteLine("MODEL TAG MAP:");
            // The early return also keeps Max from running on an empty sequence, where it would
            // throw InvalidOperationException.
            if (position.MappingRuleItems.Count == 0)
            {
                writer.WriteLine("No Model Tags mapped for this Position Item");
                return;
            }

            // The first column's width is the longest RulePath plus 4. For example, a longest path
            // of 26 characters gives 30, and the format becomes "{0, -30} {1, -15} {2}"; the
            // doubled braces become single literal braces.
            int width = position.MappingRuleItems.Max(pos => pos.RulePath.Length);
            width += 4;

            string format = string.Format("{{0, -{0}}} {{1, -15}} {{2}}", width);
            writer.WriteLine(string.Format(format,
                "Model Tag (full path)",
                "Map Type",
                "Value"));

            foreach (ReportingMappingRuleDataModel ruleItem in position.MappingRuleItems)
            {
                writer.WriteLine(string.Format(format,
                    ruleItem.RulePath, ruleItem.RuleType, ruleItem.RuleValue));
            }
        }

        #endregion

        #region SourceBucketWriting

        /// <summary>
        /// For each layer, every custom bucket produces two rows: one for its key path, type and
        /// key, and one for its value path, type and value. Only the Value of each bucket entry is
        /// read.
        /// </summary>
        private void WriteCustomBuckets(TextWriter writer, ReportingDataModel model)
        {
            writer.WriteLine();
            writer.WriteLine("GLOBAL CUSTOM BUCKETS");
            writer.WriteLine("The following customBucket tags are to be applied to all positions mapped:");

            foreach (var kvp in model.LayersReportingDataModels)
            {
                writer.WriteLine("  {0} :", kvp.Key.GetLayerDisplayName());

                writer.WriteLine(string.Format("{0, -50} {1,-15} {2}",
                                    "Model Tag (full path)",
                                    "Map Type",
                                    "Value"));
                foreach (var customBucket in kvp.Value.GlobalCustomBuckets)
                {
                    writer.WriteLine(string.Format("{0, -50} {1,-15} {2}",
                        customBucket.Value.BucketKeyPath,
                        customBucket.Value.BucketKeyType,
                        customBucket.Value.BucketKey));

                    writer.WriteLine(string.Format("{0, -50} {1,-15} {2}",
                        customBucket.Value.BucketValuePath,
                        customBucket.Value.BucketValueType,
                        customBucket.Value.BucketValue));
                }
            }
        }
        
        #endregion

        #region ColumnUsageDataModel

        /// <summary>
        /// Writes one row for each column usage entry of each layer, with fixed column widths under
        /// a per-layer header row.
        /// </summary>
        private void WriteColumnUsage(TextWriter writer, ReportingDataModel model)
        {
            writer.WriteLine();
            writer.WriteLine("SOURCE FIELD USAGE");
            writer.WriteLine("The following customBucket tags are to be applied to all positions mapped:");

            foreach (var kvp in model.LayersReportingDataModels)
            {
                writer.WriteLine("  {0} :", kvp.Key.GetLayerDisplayName());

                writer.WriteLine(string.Format("{0, -30} {1,-30} {2, -30} {3, -30} {4, -30}",
                                    "Source Field Name",
                                    "Working Position",
                                    "Calculated Field ",
                                    "Mapping Tree Item", 
                                    "Filter Expression"));
                foreach (var columnUsage in kvp.Value.ColumnUsageData)
                {
                    writer.WriteLine(string.Format("{0, -20} {1,-30} {2, -30} {3, -30} {4, -30}",
                        columnUsage.ColumnName,
                        columnUsage.WorkingPositionDescription,
                        columnUsage.CalculatedFieldDescription,
                        columnUsage.MappingTreeItem,
                        columnUsage.FilterExpression));
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Indents the report text by four spaces per depth level.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="depthLevel"></param>
        private void WriteSpaces(TextWriter writer, int depthLevel)
        {
            // Builds depthLevel * 4 spaces. Depth 2 gives 8 spaces; depth 0 or below writes an
            // empty string.
            StringBuilder sb = new StringBuilder();
            for (int idx = 0; idx < depthLevel * 4; idx++)
            {
                sb.Append(" ");
            }

            writer.Write(sb.ToString());
        }

        #endregion
    }
}
