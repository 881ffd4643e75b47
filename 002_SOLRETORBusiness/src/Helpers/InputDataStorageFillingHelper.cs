/*
 * Opens a DataReader on the given connection and hands it, with a table name and rowsLimit, to the
 * input data storage to load from. The reader is disposed when loading returns or throws.
 */
using SOLRETOR.Data;
using SOLRETOR.Common.DataReader;
using SOLRETOR.Business.EnvironmentSettings;

namespace SOLRETOR.Business.Helpers
{
    public class InputDataStorageFillingHelper
    {
        public void LoadDataFromInputSource(ConnectionParams connectionParams, string tableName, int rowsLimit, 
                                            RSTranslatorInputDataStorage inputDataStorage, LayerSpecificEnvironmentSettings stateConfiguration)
        {
            using (var sourceDataReader = new DataReader())
            {
                sourceDataReader.Init(connectionParams);
                // Init must run before this point, because the reader's TableName is read as the
                // fallback here. That name is also stored as PositionsTableName when settings are
                // passed.
                if(string.IsNullOrEmpty(tableName))
                {
                    tableName = sourceDataReader.TableName;
                    if(stateConfiguration != null)
                    {
                        stateConfiguration.PositionsTableName = tableName;
                    }
                }
                inputDataStorage.LoadDataFromReader(sourceDataReader, tableName, rowsLimit);
            }
        }
    }
}
