using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// View Source Data: checks a source's connection string as its connection type's validator
    /// does (a relative CSV path is taken from the reference path), loads the source through the
    /// derived helper and shows its rows in a window of their own.
    /// </summary>
    public abstract class BasePreviewDataHelper
    {
        public void Preview(string connectionString, string referencePath)
        {
            DataTable previewData = LoadPreviewData(connectionString, referencePath);
            if (previewData == null)
            {
                return;
            }

            Form previewForm = new Form();
            DataGridView previewDataGrid = new DataGridView();
            previewDataGrid.AllowUserToAddRows = false;
            previewDataGrid.AllowUserToDeleteRows = false;
            previewDataGrid.Dock = DockStyle.Fill;
            previewDataGrid.ReadOnly = true;
            previewDataGrid.DataSource = previewData;
            previewForm.ClientSize = new Size(800, 450);
            previewForm.Controls.Add(previewDataGrid);
            previewForm.ShowInTaskbar = false;
            previewForm.StartPosition = FormStartPosition.CenterScreen;
            previewForm.Text = string.Format("Source Data: {0} ({1} rows)", connectionString, previewData.Rows.Count);
            previewForm.Show();
        }

        /// <summary>
        /// The source's rows (distinct rows, as the project's own source preview reads them), or
        /// null once the reason has been shown.
        /// </summary>
        internal DataTable LoadPreviewData(string connectionString, string referencePath)
        {
            ConnectionStringValidationResult validationResult = ConnectionStringValidatorsFactory.GetValidatorByDBConnectionType(GetDBConnectionType()).Validate(connectionString, referencePath);
            if (!validationResult.Succeeded)
            {
                MessageBox.Show(validationResult.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            RSTranslatorInputDataStorage dataStorage = new RSTranslatorInputDataStorage();
            if (!LoadDataToStorage(dataStorage, validationResult.ConnectionString, RSTranslatorConfiguration.DEFAULT_ROWS_LIMIT))
            {
                return null;
            }

            return dataStorage.GetTableWithDistinctRows(dataStorage.ActiveTableName, dataStorage.GetColumnNames());
        }

        protected abstract DBConnectionType GetDBConnectionType();

        protected abstract bool LoadDataToStorage(RSTranslatorInputDataStorage dataStorage, string connectionString, int maxRowsCount);
    }
}
