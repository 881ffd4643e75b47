/*
 * Returns a fresh validator for the CSV or OLEDB connection types; any other value falls out of
 * the switch and raises InvalidOperationException.
 */
using SOLRETOR.Common.Helpers.ConnectionStringValidators.Concretes;
using SOLRETOR.Data.Enums;
using System;

namespace SOLRETOR.Common.Helpers.ConnectionStringValidators
{
    public class ConnectionStringValidatorsFactory
    {
        /// <summary>
        /// Creates a new instance on each call, and the validators have no fields, so callers share
        /// no state.
        /// </summary>
        public static BaseConnectionStringValidator GetValidatorByDBConnectionType(DBConnectionType connectionType)
        {
            switch (connectionType)
            {
                case DBConnectionType.CSV:
                    return new CSVConnectionStringValidator();

                case DBConnectionType.OLEDB:
                    return new OLEDBConnectionStringValidator();
            }

            throw new InvalidOperationException("No Connection String Validator exist for this DBConnectionType!");

        }
    }
}
