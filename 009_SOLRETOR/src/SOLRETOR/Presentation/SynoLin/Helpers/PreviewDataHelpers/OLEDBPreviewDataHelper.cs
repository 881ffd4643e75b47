/*
 * OLEDB variant of the preview data loader. It reports the OLEDB connection type to the base class
 * and fills the storage through InputDataStorageFillingHelper with the given connection string and
 * row limit.
 */
using System;
using System.Windows.Forms;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Presentation.SynoLin.Helpers.PreviewDataHelpers
{
    public class OLEDBPreviewDataHelper : BasePreviewDataHelper
    {
        protected override DBConnectionType GetDBConnectionType()
        {
            return DBConnectionType.OLEDB;
        }

        protected override bool LoadDataToStorage(RSTranslatorInputDataStorage dataStorage, string connectionString, int maxRowsCount)
        {
            try
            {
                InputDataStorageFillingHelper dataLoader = new InputDataStorageFillingHelper();
                dataLoader.LoadDataFromInputSource(new ConnectionParams(connectionString, DBConnectionType.OLEDB), string.Empty, maxRowsCount, dataStorage, null);
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show("An error occured while accessing to OLEDB." + Environment.NewLine + "Error details: " + exc.Message, "Error");
                return false;
            }
        }
    }
}
