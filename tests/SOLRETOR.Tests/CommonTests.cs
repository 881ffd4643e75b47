/*
 * Exercises the shared data-access helpers against copies of the shipped Data files: the CSV and
 * generic database readers, the CSV connection validator and the batch settings store. The
 * constructor fills a temporary folder for each test and Dispose deletes it. IsolatedAppData keeps
 * saved settings out of the real user profile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using SOLRETOR.Common.DataReader;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using Xunit;

namespace SOLRETOR.Tests
{
    public class CommonTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test works on its own uniquely named
        /// folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "solretor-common-" + Guid.NewGuid().ToString("N"));

        public CommonTests()
        {
            // Runs IsolatedAppData's static constructor before anything here resolves the
            // application data folder, so the settings test writes under a temporary
            // XDG_DATA_HOME.
            IsolatedAppData.Ensure();
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Reads one column of every row as text, and disposes the reader once drained or if
        /// reading throws.
        /// </summary>
        private static List<string> ReadColumn(IDataReader reader, string column)
        {
            var values = new List<string>();
            using (reader)
            {
                while (reader.Read())
                    values.Add(Convert.ToString(reader[column]));
            }
            return values;
        }

        [Fact]
        public void CsvSourceIsReadWithFiltersFieldListsTopAndOrder()
        {
            using (var dataReader = new DataReader())
            {
                dataReader.Init(new ConnectionParams(Path.Combine(folder, "positions.csv"), DBConnectionType.CSV));

                Assert.Equal(4, dataReader.GetRowCount());
                // Both conditions must hold. The quoted value containing a comma comes back as one
                // field, and the alias field_1 is readable by name next to *.
                Assert.Equal(new[] { "Alpha", "Gamma, Inc" },
                    ReadColumn(dataReader.ExecuteReader("([Country] = 'US' AND [Amount] > 10)", "*,([Name]) AS field_1"), "field_1"));
                // The arguments are the table name, an empty filter, an empty field list and a top
                // of 2, so the first two rows come back in file order.
                Assert.Equal(new[] { "Alpha", "Beta" }, ReadColumn(dataReader.ExecuteReader("positions.csv", "", "", 2), "Name"));
                // Rows with a null Amount drop out and the rest sort ascending by Amount, so Beta
                // holds the smallest of the three amounts.
                Assert.Equal(new[] { "Beta", "Alpha", "Gamma, Inc" },
                    ReadColumn(dataReader.ExecuteReaderOrderBy("[Amount] IS NOT NULL", "", "[Amount]"), "Name"));

                using (IDataReader typed = dataReader.ExecuteReader("[Id] = 4", ""))
                {
                    Assert.True(typed.Read());
                    // Columns come back typed, not as text: Id is a boxed int, and the empty
                    // Amount is DBNull in a column typed as double.
                    Assert.Equal(4, typed["Id"]);
                    Assert.True(typed.IsDBNull(typed.GetOrdinal("Amount")));
                    Assert.Equal("DBTYPE_R8", typed.GetDataTypeName(typed.GetOrdinal("Amount")));
                }
            }
        }

        [Fact]
        public void GenericOleDbSourceReadsTheSourceTableOfItsDatabase()
        {
            string database = Path.Combine(folder, "source.db");
            using (var connection = new SqliteConnection("Data Source=" + database))
            {
                connection.Open();
                using (var command = new SqliteCommand("CREATE TABLE positions (Id INT, Name TEXT); INSERT INTO positions VALUES (1, 'Alpha'), (2, 'Beta'), (3, 'Gamma');", connection))
                    command.ExecuteNonQuery();
            }

            // The Source Table key names the table to read. The last assertion shows that
            // validation fails without it.
            string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + database + ";Source Table=positions";
            Assert.True(new DataReader().ValidateConnectionString(new ConnectionParams(connectionString, DBConnectionType.OLEDB)).Succeeded);

            using (var dataReader = new DataReader())
            {
                dataReader.Init(new ConnectionParams(connectionString, DBConnectionType.OLEDB));
                Assert.Equal("positions", dataReader.TableName);
                Assert.Equal(3, dataReader.GetRowCount());
                // The arguments are table, filter, field list, order and top. Ids 2 and 3 pass the
                // filter, descending Id puts Gamma first, and a top of 5 cuts nothing.
                Assert.Equal(new[] { "Gamma", "Beta" }, ReadColumn(dataReader.ExecuteReaderOrderBy("positions", "[Id] > 1", "[Name] AS field_1", "[Id] DESC", 5), "field_1"));
            }

            Assert.False(new DataReader().ValidateConnectionString(new ConnectionParams("Data Source=" + database, DBConnectionType.OLEDB)).Succeeded);
        }

        [Fact]
        public void CsvConnectionValidationRefusesMissingLockedAndDottedSources()
        {
            BaseConnectionStringValidator validator = ConnectionStringValidatorsFactory.GetValidatorByDBConnectionType(DBConnectionType.CSV);
            Assert.True(validator.Validate("positions.csv", folder).Succeeded);
            Assert.False(validator.Validate("missing.csv", folder).Succeeded);

            string dotted = Path.Combine(folder, "dotted.csv");
            File.WriteAllText(dotted, "Id,Price.Local\r\n1,2\r\n");
            // A header whose column name contains a dot is refused, and the message names that
            // column.
            ConnectionStringValidationResult result = validator.Validate(dotted, folder);
            Assert.False(result.Succeeded);
            Assert.Contains("Price.Local", result.Message);

            // While another handle holds the file with no sharing, the same source that passed
            // above is refused.
            using (File.Open(Path.Combine(folder, "positions.csv"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.False(validator.Validate("positions.csv", folder).Succeeded);
        }

        [Fact]
        public void BatchSettingsAreSavedWithEncryptedPasswordsAndReadBack()
        {
            // The settings file lies under the isolated application data folder, and its directory
            // is created before saving.
            Directory.CreateDirectory(Path.GetDirectoryName(CIBConfigurationHelper.GetConfigFilePath()));

            CIBConfigurationHelper.SaveConfiguration(folder, "user", "pässword", "PROD", folder, "Nightly", "run.bat", "Local", "web", "web-secret");

            string saved = File.ReadAllText(CIBConfigurationHelper.GetConfigFilePath());
            // Neither password appears as plain text in the saved file, yet loading restores both
            // exactly, including the non-ASCII character.
            Assert.DoesNotContain("pässword", saved);
            Assert.DoesNotContain("web-secret", saved);

            CIBConfigurationHelper.LoadConfiguration();
            Assert.Equal("pässword", CIBConfigurationHelper.UserPassword);
            Assert.Equal("web-secret", CIBConfigurationHelper.WebUserPassword);
            // The environment was saved in upper case and reads back in lower case.
            Assert.Equal("prod", CIBConfigurationHelper.DesirableEnvironment);
            Assert.Equal("Nightly", CIBConfigurationHelper.BatchNameValue);
        }
    }
}
