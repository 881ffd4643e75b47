/*
 * CSV variant of the preview data loader. It reports the CSV connection type to the base class and
 * fills the storage through InputDataStorageFillingHelper, passing the connection string and row
 * limit through unchanged.
 */
using System;
using System.Windows.Forms;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Presentation.SynoLin.Helpers.PreviewDataHelpers
{
    public class CSVPreviewDataHelper : BasePreviewDataHelper
    {
        protected override DBConnectionType GetDBConnectionType()
        {
            return DBConnectionType.CSV;
        }

        protected override bool LoadDataToStorage(RSTranslatorInputDataStorage dataStorage, string connectionString, int maxRowsCount)
        {
            try
            {
                InputDataStorageFillingHelper dataLoader = new InputDataStorageFillingHelper();
                dataLoader.LoadDataFromInputSource(new ConnectionParams(connectionString, DBConnectionType.CSV), string.Empty, maxRowsCount, dataStorage, null);
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show("An error occured while reading CSV file." + Environment.NewLine + "Error details: " + exc.Message, "Error");
                return false;
            }
        }
    }
}
