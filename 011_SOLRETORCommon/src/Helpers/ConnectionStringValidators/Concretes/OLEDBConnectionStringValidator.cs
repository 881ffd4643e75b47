/*
 * Validates an OLE DB connection string with no path resolution, letting the generic adapter open
 * the source and inspect its column names.
 */
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using System;

namespace SOLRETOR.Common.Helpers.ConnectionStringValidators.Concretes
{
    public class OLEDBConnectionStringValidator : BaseConnectionStringValidator
    {
        public override ConnectionStringValidationResult Validate(string connectionString, string referencePath)
        {
            // Null and empty are both rejected here, while the CSV validator tests only for an
            // empty string.
            if (String.IsNullOrEmpty(connectionString))
            {
                return new ConnectionStringValidationResult(false, "OLEDB Connection String is empty.", ConnectionStringValidationResult.MessageType.Short, connectionString);
            }

            try
            {
                //validation by reading the data source
                ConnectionStringValidationResult result = ValidateDataSourceContent(new ConnectionParams(connectionString, DBConnectionType.OLEDB));

                if (!result.Succeeded)
                {
                    return result;
                }
                
                return new ConnectionStringValidationResult(connectionString);

            }
            catch (Exception ex)
            {
                // Anything thrown outside the adapter's own try block lands here and is returned
                // with a fixed prefix and the Long type.
                return new ConnectionStringValidationResult(false, "DataBase access error:" + ex.Message, ConnectionStringValidationResult.MessageType.Long, connectionString);
            }
        }
    }
}
