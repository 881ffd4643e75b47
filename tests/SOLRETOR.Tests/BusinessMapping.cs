using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLRETOR.Tests
{
    /// <summary>
    /// Points the user's application data (Mono reads XDG_DATA_HOME) at a folder of the test run's own.
    /// </summary>
    public static class IsolatedAppData
    {
        static IsolatedAppData()
        {
            string appData = Path.Combine(Path.GetTempPath(), "solretor-appdata-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(appData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", appData);
        }

        public static void Ensure()
        {
        }
    }

    /// <summary>
    /// A new mapping made as the editor makes one: a controller with its Holdings and Securities
    /// layers over the CSV files of Data/, the shipped settings and schemas. Application settings go
    /// to a folder of the test's own.
    /// </summary>
    public sealed class BusinessMapping : IDisposable
    {
        static BusinessMapping()
        {
            IsolatedAppData.Ensure();
            RSTranslatorConfiguration.Instance.SchemasFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemas");
        }

        public BusinessMapping()
        {
            Folder = Path.Combine(Path.GetTempPath(), "solretor-business-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data")))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));

            Controller = new RSTranslatorController();
            LayerManager = Controller.InitializeLayerManager();
            LayerManager.CreateNewMapping(new Dictionary<LayerType, CreateNewConfigurationData>
            {
                { LayerType.Holdings, new CreateNewConfigurationData(Path.Combine(Folder, "holdings.csv"), DBConnectionType.CSV) },
                { LayerType.Securities, new CreateNewConfigurationData(Path.Combine(Folder, "securities.csv"), DBConnectionType.CSV) },
            });
        }

        public string Folder { get; private set; }
        public RSTranslatorController Controller { get; private set; }
        public RSTranslatorLayerManager LayerManager { get; private set; }
        public RSTranslatorControllerState State { get { return Controller.ControllerState; } }
        public StateLayer Holdings { get { return LayerManager.GetStateLayerByType(LayerType.Holdings); } }

        public int Column(StateLayer layer, string name)
        {
            return layer.GetInputDatasetColumns().Single(column => column.ColumnName == name).ID;
        }

        public MappingTreeItemsRow TreeItem(StateLayer layer, string name)
        {
            return layer.GetMappingTreeItemsByPositionID(layer.ActivePositionID).Single(item => item.TreeItemName == name);
        }

        /// <summary>
        /// An equity mapping rule with positionName mapped to a column and positionId to a constant.
        /// </summary>
        public void AddEquityRule()
        {
            Holdings.AddPosition(PostionTypeProxy.Instance.GetPostionTypeByID(1), "Equities", true, ProcessingType.Reporting, 0);
            Holdings.MapSourceColumnToTreeItem(Column(Holdings, "SecurityName"), TreeItem(Holdings, "positionName").ID, PositionDataTreeItemMappingType.InputDatasetColumn);
            Holdings.UpdateTreeItemMapping(TreeItem(Holdings, "positionId"), PositionDataTreeItemMappingType.Constant, null, null, null, "EQ-1", false);
        }

        /// <summary>
        /// Keeps the rule's rows whose AssetType is EQ: an item in the rule's default filter expression.
        /// </summary>
        public FilterExpressionItemsRow AddEquityFilter()
        {
            var expression = Holdings.GetFilterExpressionsForActivePosition().Single();
            Holdings.AddFilterExpressionItem(Column(Holdings, "AssetType"), PositionDataFilterMappingType.InputColumn, "==", "'EQ'", false, expression.ID, false);
            return Holdings.GetFilterItemsByExpressionID(expression.ID).Single();
        }

        /// <summary>
        /// Maps quantity to a new calculated field.
        /// </summary>
        public void MapQuantityToCalculatedField()
        {
            Holdings.AddCalculatedField("DoubleQuantity", "[Quantity] * 2");
            Holdings.UpdateTreeItemMapping(TreeItem(Holdings, "quantity"), PositionDataTreeItemMappingType.CalculatedField, null, Holdings.GetCalculatedFields().Single().ID, null, null, false);
        }

        /// <summary>
        /// The output paths the environment settings need before a project can be loaded back.
        /// </summary>
        public void SetOutputPaths()
        {
            State.CommonStateConfiguration.ResultsFilePath = Path.Combine(Folder, "results.rml");
            State.CommonStateConfiguration.MissingRecordsFilePath = Path.Combine(Folder, "missing.csv");
            State.CommonStateConfiguration.OverlappedRecordsFilePath = Path.Combine(Folder, "overlapped.csv");
            State.CommonStateConfiguration.UpdateIntermediateAndReportFilePath(Path.Combine(Folder, "map.xml"), Path.Combine(Folder, "report.docx"), Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
