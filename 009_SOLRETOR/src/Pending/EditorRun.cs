// Placeholders for [editor-run] (see Pending.cs): the output docks, the map-file export dialog and
// the base of the source-data preview helpers.
using SOLRETOR.Business;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Pending;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>Placeholder for the missing OutputFileDockContent.</summary>
    public class OutputFileDockContent : PendingDockContent
    {
        public OutputFileDockContent(SynoLinMDIChildForm childForm) { }
        public string XmlEditorText { get; set; }
        public void OnTreeMappingSelectionChanged() { }
    }

    /// <summary>Placeholder for the missing ResultsFileDockContent.</summary>
    public class ResultsFileDockContent : PendingDockContent
    {
        public ResultsFileDockContent(SynoLinMDIChildForm childForm) { }
        public string XmlEditorText { set { } }
        public string TextBoxText { set { } }
        public void HideTextEditor() { }
        public void OnTreeMappingSelectionChanged() { }
    }

    /// <summary>Placeholder for the missing TranslationReportDockContent.</summary>
    public class TranslationReportDockContent : PendingDockContent
    {
        public TranslationReportDockContent(SynoLinMDIChildForm childForm) { }
    }

    /// <summary>Placeholder for the missing DataTableDockContent (overlapped and unprocessed records).</summary>
    public class DataTableDockContent : PendingDockContent
    {
        public DataTableDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
        public bool GridViewVisible { set { } }
        public void BindSourceDataSchemaAsync(ConnectionParams connectionParams) { }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>Placeholder for the missing ExportOutputFileDialog.</summary>
    public class ExportOutputFileDialog : PendingDialog
    {
        public ExportOutputFileDialog(string exportFilePath, string mappingFileName, string reportFilePath, bool realGeneratorAllowed) { }
        public string ExportFileName { get; }
        public string ReportFileName { get; }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>Placeholder for the missing BasePreviewDataHelper, base of the CSV and OLE DB preview helpers.</summary>
    public abstract class BasePreviewDataHelper
    {
        public void Preview(string connectionString, string referencePath) { }
        protected abstract DBConnectionType GetDBConnectionType();
        protected abstract bool LoadDataToStorage(RSTranslatorInputDataStorage dataStorage, string connectionString, int maxRowsCount);
    }
}
