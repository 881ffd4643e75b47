/*
 * Base for per-source validators: subclasses implement Validate, and ValidateDataSourceContent
 * hands the content checks to the matching data adapter.
 */
using SOLRETOR.Common.DataReader;
using SOLRETOR.Data;

namespace SOLRETOR.Common.Helpers.ConnectionStringValidators
{
    public abstract class BaseConnectionStringValidator
    {
        //Main validation method
        public abstract ConnectionStringValidationResult Validate(string connectionString, string referencePath);

        /// <summary>
        /// Uses an uninitialised DataReader, whose Dispose then does nothing; unsupported types
        /// raise InvalidDataException.
        /// </summary>
        public ConnectionStringValidationResult ValidateDataSourceContent(ConnectionParams connectionParams)
        {
            using (DataReader.DataReader dataReader = new DataReader.DataReader())
            {
                return dataReader.ValidateConnectionString(connectionParams);
            }
        }
    }
}
