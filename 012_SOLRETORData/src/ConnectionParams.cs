using System;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Data
{
    /// <summary>
    /// A data-source connection string with its connection type. The type's name is what project
    /// files and command lines store ("CSV", "csv", "OLEDB", "oledb").
    /// </summary>
    public class ConnectionParams
    {
        public ConnectionParams(string connectionString, DBConnectionType connectionType)
        {
            ConnectionString = connectionString;
            ConnectionType = connectionType;
        }

        public string ConnectionString { get; private set; }

        public DBConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Names match case-insensitively; an unknown name, or a number, throws ArgumentException.
        /// </summary>
        public static DBConnectionType GetConnectionType(string connectionTypeName)
        {
            DBConnectionType connectionType;
            if (string.IsNullOrEmpty(connectionTypeName) || char.IsDigit(connectionTypeName.Trim()[0])
                || !Enum.TryParse(connectionTypeName.Trim(), true, out connectionType))
            {
                throw new ArgumentException(string.Format("Unknown connection type '{0}'.", connectionTypeName));
            }

            return connectionType;
        }

        public static string GetConnectionTypeName(DBConnectionType connectionType)
        {
            return connectionType.ToString();
        }
    }
}
