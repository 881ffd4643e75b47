/*
 * Loads a preview table off the UI thread through one reused BackgroundWorker, then shows it in a
 * read-only grid or shows a message in a label docked above the grid. A bind asked for while a
 * load runs is only recorded in a flag. When that load completes, its result is dropped and one
 * fresh load starts instead. DoWork clears the shared fields, calls the derived fill and turns any
 * exception into the message. Completion then binds the grid or shows that message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Presentation.SynoLin.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// Base of the docks that show rows of a data table in a grid. A derived class fills
    /// columnNames and rowsLimit, then calls BindSourceDataSchemaAsyncImpl; its
    /// InitPreviewDataAndColumnNames then runs off the UI thread and sets previewData, or leaves
    /// it null and says why in errorMessageFromDataProvider, which the grid's place shows instead.
    /// </summary>
    public abstract class DataTableDockContentBase : DockContent
    {
        protected SynoLinMDIChildForm childForm;
        protected RSTranslatorLayerManager layerManager;
        protected List<string> columnNames;
        protected int rowsLimit;
        protected DataTable previewData;
        protected string errorMessageFromDataProvider;
        protected DataGridView dataGridView;

        private Label messageLabel;
        /// <summary>
        /// One worker serves the dock's whole lifetime. RunWorkerCompleted is raised on the context
        /// that called RunWorkerAsync, so the grid and label are updated from the UI thread.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Set when a bind is asked for while one runs; the newer request runs once that one ends.
        /// </summary>
        private bool bindRequestedWhileBusy;

        protected DataTableDockContentBase(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
        {
            this.childForm = childForm;
            this.layerManager = layerManager;

            InitializeComponent();

            this.worker = new BackgroundWorker();
            this.worker.DoWork += Worker_DoWork;
            this.worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        protected StateLayer GetActiveStateLayer()
        {
            return this.layerManager.ActiveLayer;
        }

        protected RSTranslatorConfigurationSettings GetConfiguration()
        {
            return RSTranslatorConfiguration.Instance[GetActiveStateLayer().LayerType];
        }

        /// <summary>
        /// Fills previewData (or errorMessageFromDataProvider) from the fields the derived class set.
        /// Runs on a worker thread.
        /// </summary>
        protected abstract void InitPreviewDataAndColumnNames();

        protected void BindSourceDataSchemaAsyncImpl()
        {
            // RunWorkerAsync throws while the worker is busy, so the request is only flagged.
            // Three binds during one load still give a single extra load.
            if (this.worker.IsBusy)
            {
                this.bindRequestedWhileBusy = true;
                return;
            }

            this.messageLabel.Text = "Loading...";
            this.messageLabel.Visible = true;
            this.worker.RunWorkerAsync();
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cleared first so nothing from an earlier load carries into this one.
            this.previewData = null;
            this.errorMessageFromDataProvider = string.Empty;
            try
            {
                InitPreviewDataAndColumnNames();
            }
            catch (Exception ex)
            {
                // The fill may have set previewData before it failed; clearing it makes the
                // message show instead of partial rows.
                this.previewData = null;
                this.errorMessageFromDataProvider = ex.Message;
            }
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            // The worker is no longer busy here, so the newer load starts at once and this result
            // is never shown.
            if (this.bindRequestedWhileBusy)
            {
                this.bindRequestedWhileBusy = false;
                BindSourceDataSchemaAsyncImpl();
                return;
            }

            // A null table empties the grid.
            this.dataGridView.DataSource = this.previewData;
            if (this.previewData == null)
            {
                // An empty message means the fill set no table and threw nothing.
                this.messageLabel.Text = string.IsNullOrEmpty(this.errorMessageFromDataProvider) ? "No data." : this.errorMessageFromDataProvider;
                this.messageLabel.Visible = true;
            }
            else
            {
                this.messageLabel.Visible = false;
            }
        }

        private void InitializeComponent()
        {
            this.dataGridView = new DataGridView();
            this.messageLabel = new Label();
            ((ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            // 
            // messageLabel
            // 
            this.messageLabel.Dock = DockStyle.Top;
            this.messageLabel.Height = 40;
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Padding = new Padding(4);
            this.messageLabel.Visible = false;
            // 
            // DataTableDockContentBase
            // 
            this.ClientSize = new System.Drawing.Size(600, 250);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.messageLabel);
            this.Name = "DataTableDockContentBase";
            ((ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
