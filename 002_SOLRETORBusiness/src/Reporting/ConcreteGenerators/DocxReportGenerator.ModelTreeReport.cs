/*
 * Builds a Word report through the Open XML SDK: a project file table, then for every layer
 * passing the report filter a tag map table, a global custom bucket table, a source column usage
 * table and a required column table. GenerateReport creates the package and calls AddTable once
 * per table. AddTable picks a header model by operation type, adds rows from the first layer entry
 * it is given, and appends the finished table, usually followed by a page break, to the body. The
 * column usage table relies on instance fields: questionNames picks a filter question name, while
 * columnNamesUsage and resolvingColumnNames gather referenced column names across calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SOLRETOR.Business.TranslationModelTree;
using TreeNode = System.Windows.Forms.TreeNode;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {
        /// <summary>
        /// Returns true only after the package has been saved; any exception while building or
        /// writing, including one thrown inside AddTable, is swallowed and gives false.
        /// </summary>
        public override bool GenerateReport(ReportingDataModel model, string reportFileName)
        {
            var success = false;
            var reportingDataModel = model;

            var reportFilter = GetReportFilter();

            // Only layers whose key is in the report filter get the four per-layer tables, while
            // the project file table lists every layer. The query is lazy and runs in the foreach
            // inside the try block, so a failure there also ends in false.
            var filteredLayersDataModel =
                reportingDataModel.LayersReportingDataModels.Where(l => reportFilter.Contains(l.Key));

            try
            {
                using (var package = WordprocessingDocument.Create(reportFileName, WordprocessingDocumentType.Document))
                {
                    package.AddMainDocumentPart();
                    package.MainDocumentPart.Document = new Document();
                    var body = package.MainDocumentPart.Document.AppendChild(new Body());
                    // isLastTable is read only by the column usage and column branches, so true
                    // here changes nothing and the project file table still ends with a page
                    // break.
                    AddTable(body, null, OperationType.ProjectFileTable, reportingDataModel, true);

                    // Each of these four tables is followed by a page break, since isLastTable
                    // keeps its default of false in these calls.
                    foreach (var layerReportingDataModel in filteredLayersDataModel)
                    {
                        AddTable(body, new[] { layerReportingDataModel }, OperationType.TagMapTable, reportingDataModel);
                        AddTable(body, new[] { layerReportingDataModel }, OperationType.CustomBucketsTable, reportingDataModel);
                        AddTable(body, new[] { layerReportingDataModel }, OperationType.ColumnUsageTable, reportingDataModel);
                        AddTable(body, new[] { layerReportingDataModel }, OperationType.ColumnTable, reportingDataModel);
                    }

                    package.Save();
                    success = true;
                }
            }
            catch (Exception)
            {
            }

            return success;
        }

        /// <summary>
        /// Copies the six key and value fields of a global bucket into a new row model; the caller
        /// still has to set Table and, where needed, TagMapOperationType before asking for a row.
        /// </summary>
        static WCustomBucketDataModel WCustomBucketDataModelFromGlobalCustomBucketDataModel(GlobalCustomBucketDataModel x)
        {
            var y = new WCustomBucketDataModel();
            y.BucketKeyPath = x.BucketKeyPath;
            y.BucketKeyType = x.BucketKeyType;
            y.BucketKey = x.BucketKey;
            y.BucketValuePath = x.BucketValuePath;
            y.BucketValueType = x.BucketValueType;
            y.BucketValue = x.BucketValue;
            return y;
        }

        /// <summary>
        /// Builds one table and appends it to the body. operationType must be one of the five
        /// handled values, or headerRow stays null. Only the first entry of
        /// layersReportingDataModels is read, and it is null for the project file table.
        /// </summary>
        private void AddTable(Body body, IEnumerable<KeyValuePair<StateLayers.StateLayer, StateLayerReportingDataModel>> layersReportingDataModels,
            OperationType operationType, ReportingDataModel projectReportingDataModel, bool isLastTable = false)
        {
            // Running row number for the column usage and column tables; each of those tables
            // counts from 1.
            var indexForColumnUsageTable = 0;

            // Single borders of ReportFont.BORDER_WIDTH on the outer and inner edges, so every
            // cell is boxed.
            var tableProperties = new TableProperties(new TableBorders(

                new TopBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = ReportFont.BORDER_WIDTH },
                    new BottomBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = ReportFont.BORDER_WIDTH},
                        new LeftBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = ReportFont.BORDER_WIDTH },
                    new RightBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = ReportFont.BORDER_WIDTH},
                new InsideHorizontalBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = ReportFont.BORDER_WIDTH},
            new InsideVerticalBorder() { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = ReportFont.BORDER_WIDTH }));

            var rows = new TableRow();
            var cells = new List<TableCell>();
            var positionMappingTable = new Table { TableProperties = tableProperties };

            TableRow headerRow = null;
            if (operationType == OperationType.ProjectFileTable)
                headerRow = new WordDataModel { Table = positionMappingTable}.GetHeaders();
            if (operationType == OperationType.TagMapTable)
                headerRow = new TagMapDataModel { Table = positionMappingTable}.GetHeaders();
            if (operationType == OperationType.CustomBucketsTable)
                headerRow = new WCustomBucketDataModel() { Table = positionMappingTable }.GetHeaders();
            if (operationType == OperationType.ColumnUsageTable)
                headerRow = new ColumnUsageDataModel { Table = positionMappingTable }.GetHeaders();
            if (operationType == OperationType.ColumnTable)
                headerRow = new ColumnDataModel { Table = positionMappingTable }.GetHeaders();

            cells = headerRow.Descendants<TableCell>().ToList();
            rows.Append(cells.ToArray());
            positionMappingTable.Append(rows);

            // The project file comes first, then one source file row per layer of the full model,
            // not only the filtered ones; for example, two layers give three data rows.
            if (operationType == OperationType.ProjectFileTable)
            {
                var projectFile = new ProjectFileReportDataModel()
                {
                    ProjectFile = projectReportingDataModel.ProjectFile,
                    ProjectFileDateTime = projectReportingDataModel.ProjectFileDateTime
                };

                var WData = new List<WordDataModel>() { projectFile.WordDataModel };

                foreach (var layerReportingDataModel in projectReportingDataModel.LayersReportingDataModels)
                {
                    var stateLayersReport = new StateLayerReportDataModel()
                    {
                        SourceFile = layerReportingDataModel.Value.SourceFile,
                        SourceFileDateTime = layerReportingDataModel.Value.SourceFileDateTime
                    };

                    WData.Add(stateLayersReport.WordDataModel);
                }

                foreach (var x in WData)
                    positionMappingTable.Append(x.GetDataWord());

                body.Append(positionMappingTable);
                body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
            }

            if (operationType == OperationType.TagMapTable)
            {
                // Reads the first layer entry only, so the sequence must hold at least one entry
                // here.
                var positions = layersReportingDataModels.FirstOrDefault().Value.Positions;

                // For each position the table receives a heading, a rule row, the position filter
                // row, the layer's global filter row if there is one, the tag map rows with their
                // bucket blocks, and finally a page break row.
                foreach (var position in positions)
                {
                    headerRow = new TagMapDataModel { Table = positionMappingTable, TagMapOperationType = TagMapOperationType.Heading }.GetHeaders(); ;

                    cells = headerRow.Descendants<TableCell>().ToList();
                    rows.Append(cells.ToArray());
                    positionMappingTable.Append(rows);

                    positionMappingTable.Append(new TagMapDataModel()
                    {
                        Table = positionMappingTable,
                        ModelType = position.ModelType,
                        RuleName = position.RuleName,
                        TagMapOperationType = TagMapOperationType.Heading
                    }.GetDataTagMap());

                    var pfTable = new TagMapDataModel() { Table = positionMappingTable, TagMapOperationType = TagMapOperationType.FilterExpression };

                    var pf = new List<TableRow>();
                    var filterExpressions = position.PositionFilterModel;
                    // Clone is called directly, so PositionFilterModel must be non-null here,
                    // whereas the global filter below is checked for null.
                    pfTable.FilterExpression = filterExpressions.Clone();

                    var pfRow = pfTable.GetDataFilterExpression();
                    pf.Add(pfRow);

                    foreach (var x in pf)
                        positionMappingTable.Append(x);

                    var globalFilterExpressions = layersReportingDataModels.FirstOrDefault().Value.GlobalPositionFilter;
                    var gfTable = new TagMapDataModel()
                    {
                        Table = positionMappingTable,
                        TagMapOperationType = TagMapOperationType.GlobalFilterExpresion
                    };

                    var gf = new List<TableRow>();

                    // The global filter row is always built but appended only when the layer has a
                    // global filter, and it is repeated under every position of the layer.
                    if (globalFilterExpressions != null)
                        gfTable.GlobalFilterExpression = globalFilterExpressions.Clone();

                    var gfRow = gfTable.GetDataGlobalFilterExpression();
                    gf.Add(gfRow);

                    if (globalFilterExpressions != null)
                    {
                        foreach (var x in gf)
                            positionMappingTable.Append(x);
                    }

                    // Rules with the most custom buckets come first; for example, counts 0, 3 and
                    // 1 are written in the order 3, 1, 0. OrderByDescending is stable, so equal
                    // counts keep their list order.
                    var tagMaps = position.MappingRuleItems.OrderByDescending(x => x.CustomBuckets.Count());

                    foreach (var tagMap in tagMaps)
                    {
                        var xi = new TagMapDataModel()
                        {
                            ModelTag = tagMap.ModelTag,
                            ModelTagPath = tagMap.RulePath,
                            RuleType = tagMap.RuleType,
                            RuleValue = tagMap.RuleValue,
                            Table = positionMappingTable,
                            TagMapOperationType = TagMapOperationType.TagMap
                        };

                        var tm = new List<TableRow>();
                        tm.Add(xi.GetDataTagMap());

                        foreach (var x in tm)
                            positionMappingTable.Append(x);

                        // A rule without buckets gets only its own row; the inner heading and
                        // bucket rows follow only the rules that have buckets.
                        if (tagMap.CustomBuckets.Count() == 0 || tagMap.CustomBuckets == null)
                            continue;

                        headerRow = new TagMapDataModel { Table = positionMappingTable, TagMapOperationType = TagMapOperationType.InnerHeading }.GetHeaders(); ;
                        cells = headerRow.Descendants<TableCell>().ToList();
                        rows.Append(cells.ToArray());
                        positionMappingTable.Append(rows);

                        foreach (var customBucket in tagMap.CustomBuckets)
                        {
                            var wcb = WCustomBucketDataModelFromGlobalCustomBucketDataModel(customBucket.Value);
                            wcb.Table = positionMappingTable;


                            // If a bucket has both flags set, InnerEachItem wins because it is
                            // assigned last; with neither flag set, TagMapOperationType keeps
                            // whatever default the model has.
                            if (customBucket.Value.IsForBaseItem)
                                wcb.TagMapOperationType = TagMapOperationType.InnerBaseItem;

                            if (customBucket.Value.IsForEachItem)
                                wcb.TagMapOperationType = TagMapOperationType.InnerEachItem;


                            positionMappingTable.Append(wcb.GetDataTagMap());
                        }
                    }

                    // A single-cell row holding a page break separates positions that share this
                    // one table.
                    foreach (var x in new List<TableRow>() { new TableRow(new TableCell(new Paragraph(new Run(new Break(){Type = BreakValues.Page}))))})
                        positionMappingTable.Append(x);

                }

                body.Append(positionMappingTable);
                body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
            }

            if (operationType == OperationType.CustomBucketsTable)
            {
                // Unlike the per-rule buckets above, these rows get no TagMapOperationType, so
                // each is produced with the model's default.
                var globalCustomBuckets = layersReportingDataModels.FirstOrDefault().Value.GlobalCustomBuckets;
                foreach (var customBucket in globalCustomBuckets)
                {
                    var wcb = WCustomBucketDataModelFromGlobalCustomBucketDataModel(customBucket.Value);
                    wcb.Table = positionMappingTable;                    
                    positionMappingTable.Append(wcb.GetDataTagMap());
                }

                body.Append(positionMappingTable);
                body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
            }

            if (operationType == OperationType.ColumnUsageTable)
            {
                var columnUsageData = layersReportingDataModels.FirstOrDefault().Value.ColumnUsageData;
                var positionRuleItems = layersReportingDataModels.FirstOrDefault().Value.Positions;

                // The Select changes each usage item in place, and ToList forces it to run now.
                // Every item gets the first position's rule name as MappingTreeItem, which
                // requires at least one position, and items with a ColumnName get
                // ChildColumnsInUse.
                var columnUsages = columnUsageData
                .Select(x =>
                    {
                        x.MappingTreeItem = positionRuleItems[0].RuleName;
                        if (x.ColumnName != null) x.ChildColumnsInUse = GetChildColumnsInUse(x.ColumnName, x.CalculatedFieldValue);
                        return x;
                    })
                    .ToList();

                var newColumnUsage = new List<string>();

                // Each ChildColumnsInUse is the shared columnNamesUsage list, so the same names
                // are gathered once per item; Distinct below reduces them to one row per name.
                foreach (var columnUsage in columnUsageData)
                {
                    if (columnUsage.ColumnName == null)
                        continue;

                    foreach (var fe in columnUsage.ChildColumnsInUse)
                    {
                        newColumnUsage.Add(fe);
                    }
                }

                var columnUsages2 = newColumnUsage
                    .Distinct()
                    .Select(r =>
                    {
                        return new ColumnUsageDataModel()
                        {
                            ColumnName = r
                        };
                    })
                    .ToList(); ;

                // Copies details from each original usage entry onto the row with the same name;
                // if several entries share a name, the last one in columnUsageData wins. Rows
                // whose name matches no entry, such as names found only in a calculated field
                // expression, keep just their ColumnName.
                foreach (var identicalColumnUsage in columnUsageData)
                {
                    for (int i = 0; i < columnUsages2.Count; i++)
                    {
                        if (columnUsages2[i].ColumnName == identicalColumnUsage.ColumnName)
                        {
                            columnUsages2[i].WorkingPositionDescription = identicalColumnUsage.WorkingPositionDescription;
                            columnUsages2[i].DescriptionFormula = identicalColumnUsage.DescriptionFormula;
                            columnUsages2[i].CalculatedFieldOperation = identicalColumnUsage.CalculatedFieldOperation;
                            columnUsages2[i].CalculatedFieldColumnToAdd = identicalColumnUsage.CalculatedFieldColumnToAdd;
                            // Joined with a space: operation "Add" and column "Tax" give "Add
                            // Tax", and if both are null the value is a single space.
                            columnUsages2[i].CalculatedFieldValue = $"{identicalColumnUsage.CalculatedFieldOperation} {identicalColumnUsage.CalculatedFieldColumnToAdd}";
                            columnUsages2[i].CalculatedFieldDescription = identicalColumnUsage.CalculatedFieldDescription;
                            columnUsages2[i].LookUpRuleDescription = identicalColumnUsage.LookUpRuleDescription;
                            columnUsages2[i].MappingTreeItem = identicalColumnUsage.MappingTreeItem;

                            if (identicalColumnUsage.FilterExpression != null)
                            {
                                columnUsages2[i].FilterExpression = identicalColumnUsage.FilterExpression;
                                // A fresh dictionary for each filter expression keeps questions
                                // from one entry out of the next.
                                questionNames = new ConcurrentDictionary<ReportingFilterExpressionDataModel,
                                    int>();

                                FilterExpressionQuestionNames(identicalColumnUsage.FilterExpression);
                                // Picks the collected question with the fewest expression items;
                                // when none was collected, the default pair has a null Key and the
                                // name stays null. Ties follow the dictionary's enumeration order.
                                columnUsages2[i].FilterExpressionQuestionName = questionNames.OrderBy(d => d.Value).FirstOrDefault().Key?.Name;
                            }
                        }
                    }
                }

                // Numbers the rows 1, 2, 3 in list order and passes the project model to each row
                // builder.
                foreach (var x in columnUsages2)
                {
                    indexForColumnUsageTable += 1;
                    x.Number = indexForColumnUsageTable.ToString();
                    positionMappingTable.Append(x.GetDataColumnUsage(projectReportingDataModel));
                }

                body.Append(positionMappingTable);

                if (!isLastTable)
                    body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
            }

            if (operationType == OperationType.ColumnTable)
            {
                var positionRuleItems = layersReportingDataModels.FirstOrDefault().Value.Positions;
                // Required columns come from the first position's tree view. Under the first child
                // of the first root node, each node whose text contains "[req]" contributes the
                // text of its first grandchild, so every such node needs a child that itself has a
                // child.
                var placeTreeItem = positionRuleItems[0].PositionTreeItem.TreeView;

                var columnProperties = placeTreeItem
                    .Nodes[0]
                    .FirstNode
                    .Nodes
                    .Cast<TreeNode>()?
                    .Where(r => r.Text.Contains("[req]"))?
                    .Select(r => r.Nodes[0].Nodes[0].Text);

                if (columnProperties == null)
                    return;

                // Restarts numbering at 1 for this table.
                indexForColumnUsageTable = 0;

                foreach (var columnProperty in columnProperties)
                {
                    indexForColumnUsageTable += 1;

                    var column = new ColumnDataModel()
                    {
                        Column = columnProperty,
                        Number = indexForColumnUsageTable.ToString()
                    };

                    positionMappingTable.Append(column.GetDataTagMap());
                }

                body.Append(positionMappingTable);
                if (!isLastTable)
                    body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
            }
        }

        /// <summary>
        /// Candidate filter questions mapped to their expression item counts; filled by
        /// FilterExpressionQuestionNames and replaced before each use in the column usage table.
        /// </summary>
        ConcurrentDictionary<ReportingFilterExpressionDataModel, int> questionNames = new ConcurrentDictionary<ReportingFilterExpressionDataModel, int>();

        /// <summary>
        /// Collects named nodes whose names contain neither "AND" nor "OR", using a case-sensitive
        /// substring test, so a name such as "ORDER" is skipped as well. Each is keyed by node with
        /// its item count as the value, and TryAdd skips a node that is already present. Children
        /// are visited only when the node itself has no expression items.
        /// </summary>
        private void FilterExpressionQuestionNames(ReportingFilterExpressionDataModel parentModel)
        {
            if (!string.IsNullOrEmpty(parentModel.Name) && !parentModel.Name.Contains("AND") &&
                !parentModel.Name.Contains("OR"))
            {
                questionNames.TryAdd(parentModel, parentModel.ExpressionItems.Count);
            }

            if (parentModel.ExpressionItems.Count == 0 && parentModel.Children.Count > 0)
            {
                foreach (ReportingFilterExpressionDataModel child in parentModel.Children)
                {
                    FilterExpressionQuestionNames(child);
                }
            }
        }

        /// <summary>
        /// Column names gathered by GetChildColumnsInUse. The list only grows, and that method
        /// returns the list itself, so every caller receives the same instance.
        /// </summary>
        private List<string> columnNamesUsage { get; set; } = new List<string>();

        /// <summary>
        /// Names currently being resolved; this keeps ResolveColumnName from recursing endlessly
        /// through entries that refer to each other.
        /// </summary>
        private HashSet<string> resolvingColumnNames = new HashSet<string>();

        /// <summary>
        /// Splits the column expression, and the calculated field expression if present, on '+';
        /// for example, "Price+Tax" yields "Price" and "Tax". Tokens are not trimmed, so "Price +
        /// Tax" yields "Price " and " Tax". New names are appended to columnNamesUsage without
        /// duplicates.
        /// </summary>
        private List<string> GetChildColumnsInUse(string columnExpression, string calculatedFieldExpression)
        {
            var columnNames = columnExpression.Split('+')
                .Select(t =>
                {
                    return ResolveColumnName(t);
                })
                .ToList();

            if (calculatedFieldExpression != null)
            {
                var calculatedColumnNames = calculatedFieldExpression.Split('+')
                    .Select(t =>
                    {
                        return ResolveColumnName(t);
                    })
                    .ToList();

                columnNames.AddRange(calculatedColumnNames);
            }

            foreach (var columnName in columnNames)
            {
                if (!columnNamesUsage.Contains(columnName))
                    columnNamesUsage.Add(columnName);
            }

            return columnNamesUsage;
        }

        /// <summary>
        /// Looks the name up by equality in columnUsageData; an unknown name, or one already being
        /// resolved, is returned unchanged.
        /// </summary>
        private string ResolveColumnName(string column)
        {
            var x = this.columnUsageData.FirstOrDefault(r => r.ColumnName == column);

            if (x == null)
                return column;

            if (!resolvingColumnNames.Add(column))
                return column;

            // Follows the entry's own name and its CalculatedFieldColumnToAdd; the own name is
            // skipped by the equality check below, and any other name is followed only if it is an
            // entry too.
            var columnNames = new List<string>() { x.ColumnName, x.CalculatedFieldColumnToAdd };

            foreach (var columnName in columnNames)
            {
                var y = this.columnUsageData.FirstOrDefault(o => o.ColumnName == columnName);
                if (y == null || columnName == column)
                    continue;
                ResolveColumnName(columnName);
            }

            // Releases the guard so that the same name can be resolved again on a later, separate
            // call.
            resolvingColumnNames.Remove(column);
            return x.ColumnName;
        }
    }
}
