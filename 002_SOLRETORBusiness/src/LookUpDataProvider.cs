/*
 * Loads lookup tables and answers value-replacement queries against them. Init groups rules by
 * LookUpSource, reads each source once into a DataTable, and maps every rule's ColumnNameToAdd to
 * that shared table. GetValueForReplacement finds a rule's table by that column name and scans it.
 * Each source's DataReader is kept until Dispose releases it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SOLRETOR.Common.DataReader;
using SOLRETOR.Data;

namespace SOLRETOR.Business
{
	public class LookUpDataProvider : System.IDisposable
	{
		private Dictionary<string, DataTable> dataTableDictionary;
		private List<DataReader> processedDataReaders;
		public LookUpDataProvider()
		{
			dataTableDictionary = new Dictionary<string, DataTable>();
			processedDataReaders = new List<DataReader>();
		}

		public void Init(List<LookUpRule> rulesList)
		{
			if (rulesList == null || rulesList.Count == 0) return;

			// Rules that share a source share one load, and the first rule's SourceType picks the
			// connection type for the whole group.
			var groups = rulesList.GroupBy(rule => { return rule.LookUpSource; }).Select(newGroup => newGroup);

			foreach (var group in groups)
			{
				try
				{
					string dbName = group.Key;
					string sourceType = group.First().SourceType;
					DataReader reader = new DataReader();
					reader.Init(new ConnectionParams(dbName, ConnectionParams.GetConnectionType(sourceType)));
					var myData = reader.ExecuteReader(string.Empty, " * ");
					var dt = new DataTable();
					dt.Load(myData);
					foreach (LookUpRule rule in group)
					{
						dataTableDictionary[rule.ColumnNameToAdd] = dt;
					}
					processedDataReaders.Add(reader);
				}
				catch(System.Exception)
				{
                    // The inner exception is discarded; only the source name reaches the caller.
                    throw new System.Exception("Can not load lookUp data from " + group.Key);
				}
			}
		}

		public DataTable GetTableByColumnNameToAdd(string columnName)
		{
			if (dataTableDictionary == null || !dataTableDictionary.Keys.Contains(columnName)) return null;
			return dataTableDictionary[columnName];
		}

		public void Dispose()
		{
			if (processedDataReaders == null) return;
			foreach (var dataReader in processedDataReaders)
			{
				dataReader.Dispose();
			}
		}

		public string GetValueForReplacement(string originalValue, LookUpRule lookUpRule)
		{
			DataTable dt = GetTableByColumnNameToAdd(lookUpRule.ColumnNameToAdd);
			if (dt == null) return null;
			// Compares the string form of the key column with originalValue and takes the first
			// match. No match gives null, while a DBNull value gives an empty string.
			var row = dt.AsEnumerable().Where(myRow => myRow[lookUpRule.LookUpKeyRaw].ToString() == originalValue).
							  Select(myRow => myRow[lookUpRule.LookUpValueRaw]).FirstOrDefault();
			if (row == null) return null;
			return row.ToString();
		}
	}

}
