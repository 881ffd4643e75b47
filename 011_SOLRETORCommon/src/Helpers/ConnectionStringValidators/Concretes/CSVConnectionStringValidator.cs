/*
 * Checks a CSV path in order of rising cost: non-empty, resolved against a reference path,
 * existing, openable, and then header content through the CSV adapter.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using System.IO;

namespace SOLRETOR.Common.Helpers.ConnectionStringValidators.Concretes
{
    public class CSVConnectionStringValidator : BaseConnectionStringValidator
    {
        public override ConnectionStringValidationResult Validate(string connectionString, string referencePath)
        {
            if (connectionString == string.Empty)
            {
                return new ConnectionStringValidationResult(false, "The CSV file name is not specified.", ConnectionStringValidationResult.MessageType.Short, connectionString);
            }

            // Every later result reports this absolute path, and on success callers get it back as
            // the connection string.
            string absoluteConnectionString = RelativePathHelper.RelativeToAbsolute(connectionString, referencePath);

            if (!File.Exists(absoluteConnectionString))
            {
                return new ConnectionStringValidationResult(false, "The CSV file specified does not exist.", ConnectionStringValidationResult.MessageType.Short, absoluteConnectionString);
            }

            if (!FileConnectionHelper.CanOpenConnection(absoluteConnectionString))
            {
                // This message shows the path as the caller gave it, not the resolved one.
                string errorMsg = string.Format("File {0} could not be opened. It is already opened by another user,or appropriate permissions are needed.", connectionString);
                return new ConnectionStringValidationResult(false, errorMsg, ConnectionStringValidationResult.MessageType.Long, absoluteConnectionString);
            }

            // There is no try/catch here, so an exception raised while reading the file's header
            // reaches the caller.
            ConnectionStringValidationResult result = ValidateDataSourceContent(new ConnectionParams(absoluteConnectionString, DBConnectionType.CSV));

            if (!result.Succeeded)
            {
                return result;
            }

            // Success carries MessageType.Undefined, not the Short type from the adapter.
            return new ConnectionStringValidationResult(absoluteConnectionString);
        }
    }
}
