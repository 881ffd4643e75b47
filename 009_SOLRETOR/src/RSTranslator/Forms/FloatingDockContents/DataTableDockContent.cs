using System.Collections.Generic;
using SOLRETOR.Business;
using SOLRETOR.Business.Query;
using SOLRETOR.Data;
using SOLRETOR.Presentation.SynoLin.Forms;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// Overlapped Data and Unprocessed Data: the records file the translator wrote, all its
    /// columns, as many rows as the active layer's RowsLimitForOutputFiles.
    /// </summary>
    public class DataTableDockContent : DataTableDockContentBase
    {
        private ConnectionParams connectionParams;

        public DataTableDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
            : base(childForm, layerManager)
        {
        }

        /// <summary>
        /// Hidden while the project names no such file.
        /// </summary>
        public bool GridViewVisible
        {
            set { this.dataGridView.Visible = value; }
        }

        public void BindSourceDataSchemaAsync(ConnectionParams connectionParams)
        {
            // Read on the worker thread by InitPreviewDataAndColumnNames.
            this.connectionParams = connectionParams;
            // No names select every column of the file.
            this.columnNames = new List<string>();
            this.rowsLimit = GetConfiguration().RowsLimitForOutputFiles;
            BindSourceDataSchemaAsyncImpl();
        }

        protected override void InitPreviewDataAndColumnNames()
        {
            using (var dataProvider = new SourceDataProvider(GetActiveStateLayer(), false))
            {
                this.previewData = dataProvider.GetSourceTable(this.connectionParams, string.Empty, this.columnNames, this.rowsLimit, ref this.errorMessageFromDataProvider);
            }
        }
    }
}
