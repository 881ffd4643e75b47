// Stand-in for System.Data.OleDb on Mono (see OleDbConnection.cs): commands, readers and the
// adapter. The Jet SQL the project writes runs on SQLite, which reads [bracketed] names and a
// closing ";" as Jet does; "SELECT TOP n" becomes a LIMIT.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class OleDbCommand : IDisposable
    {
        /// <summary>
        /// Only a TOP right after the leading SELECT becomes a LIMIT, so "SELECT TOP 5 * FROM t;"
        /// gives "SELECT * FROM t LIMIT 5;". A TOP in a subquery or after DISTINCT reaches SQLite
        /// unchanged, unlike Jet.
        /// </summary>
        private static readonly Regex SelectTop = new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);

        public OleDbCommand()
        {
        }

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public OleDbConnection Connection { get; set; }

        public OleDbDataReader ExecuteReader()
        {
            SqliteCommand command = CreateSqliteCommand();
            try
            {
                return new OleDbDataReader(command.ExecuteReader(), command);
            }
            catch (SqliteException ex)
            {
                command.Dispose();
                throw new OleDbException(ex.Message, ex);
            }
        }

        /// <summary>
        /// A count comes back as Int32, as Jet returns it.
        /// </summary>
        public object ExecuteScalar()
        {
            using (SqliteCommand command = CreateSqliteCommand())
            {
                try
                {
                    object result = command.ExecuteScalar();
                    // Any Int64 in the Int32 range becomes Int32, not only a count.
                    // System.Data.OleDb returns Int64 for an 8-byte integer column.
                    if (result is long && (long)result >= int.MinValue && (long)result <= int.MaxValue)
                        return (int)(long)result;
                    return result;
                }
                catch (SqliteException ex)
                {
                    throw new OleDbException(ex.Message, ex);
                }
            }
        }

        public void Dispose()
        {
        }

        internal static string ToSqlite(string statement)
        {
            Match top = SelectTop.Match(statement);
            if (!top.Success)
                return statement;

            string rest = statement.Substring(top.Length).TrimEnd();
            bool closed = rest.EndsWith(";");
            if (closed)
                rest = rest.Substring(0, rest.Length - 1);
            return "SELECT " + rest + " LIMIT " + top.Groups[1].Value + (closed ? ";" : string.Empty);
        }

        private SqliteCommand CreateSqliteCommand()
        {
            // A null Connection fails here with NullReferenceException, where System.Data.OleDb
            // throws InvalidOperationException.
            Connection.LoadTablesNamedIn(CommandText);
            return new SqliteCommand(ToSqlite(CommandText), Connection.Sqlite);
        }
    }

    /// <summary>
    /// Reads the SQLite result; type names are the OLE DB ones (DBTYPE_...) that Jet reports.
    /// </summary>
    internal sealed class OleDbDataReader : DbDataReader
    {
        private readonly SqliteDataReader reader;
        private readonly SqliteCommand command;

        internal OleDbDataReader(SqliteDataReader reader, SqliteCommand command)
        {
            this.reader = reader;
            this.command = command;
        }

        public override int Depth { get { return reader.Depth; } }
        public override int FieldCount { get { return reader.FieldCount; } }
        public override bool HasRows { get { return reader.HasRows; } }
        public override bool IsClosed { get { return reader.IsClosed; } }
        public override int RecordsAffected { get { return reader.RecordsAffected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool GetBoolean(int ordinal) { return reader.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return reader.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return reader.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override DateTime GetDateTime(int ordinal) { return reader.GetDateTime(ordinal); }
        /// <summary>
        /// This method, GetDouble and the GetInt and GetString methods below convert the value, so
        /// text "12" reads as int 12 and DBNull reads as an empty string. System.Data.OleDb throws
        /// InvalidCastException in both cases.
        /// </summary>
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override Type GetFieldType(int ordinal) { return reader.GetFieldType(ordinal); }
        public override float GetFloat(int ordinal) { return reader.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return reader.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override string GetName(int ordinal) { return reader.GetName(ordinal); }
        public override int GetOrdinal(string name) { return reader.GetOrdinal(name); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override object GetValue(int ordinal) { return reader.GetValue(ordinal); }
        public override bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }
        public override DataTable GetSchemaTable() { return reader.GetSchemaTable(); }
        public override bool NextResult() { return reader.NextResult(); }
        public override bool Read() { return reader.Read(); }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        public override string GetDataTypeName(int ordinal)
        {
            switch (Type.GetTypeCode(GetFieldType(ordinal)))
            {
                case TypeCode.Int16: return "DBTYPE_I2";
                case TypeCode.Int32: return "DBTYPE_I4";
                case TypeCode.Int64: return "DBTYPE_I8";
                case TypeCode.Byte: return "DBTYPE_UI1";
                case TypeCode.Double: return "DBTYPE_R8";
                case TypeCode.Single: return "DBTYPE_R4";
                case TypeCode.Decimal: return "DBTYPE_NUMERIC";
                case TypeCode.Boolean: return "DBTYPE_BOOL";
                case TypeCode.DateTime: return "DBTYPE_DATE";
                // Guid and byte[] columns also land here, unlike System.Data.OleDb, which names
                // them DBTYPE_GUID and DBTYPE_BYTES.
                default: return "DBTYPE_WVARCHAR";
            }
        }

        public override void Close()
        {
            reader.Close();
            command.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }

    internal sealed class OleDbDataAdapter
    {
        private readonly OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Unlike DbDataAdapter.Fill, this does not open a closed connection, so the command
        /// throws.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            int before = dataTable.Rows.Count;
            using (OleDbDataReader reader = selectCommand.ExecuteReader())
            {
                dataTable.Load(reader);
            }
            return dataTable.Rows.Count - before;
        }
    }
}
