/*
 * Loads lookup sources into in-memory tables and answers value replacements from them. Init groups
 * the rules by source, so each source is read once, and all columns that come from that source
 * share one table. The readers that were opened are kept until Dispose. GetValueForReplacement
 * then scans the shared table for the first row whose key matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SOLRETOR.Data;
using SOLRETOR.Common.DataReader;

namespace SOLRETOR.Business.Query
{
  public class LookUpDataProvider: IDisposable
  {
    /// <summary>
    /// Maps each rule's ColumnNameToAdd to its source table; several keys can point to the same
    /// table.
    /// </summary>
    private Dictionary<string, DataTable> dataTableDictionary;
    /// <summary>
    /// Kept only so that Dispose can release them.
    /// </summary>
    private List<DataReader> processedDataReaders;

    public LookUpDataProvider()
    {
      dataTableDictionary = new Dictionary<string, DataTable>();
      processedDataReaders = new List<DataReader>();
    }

    /// <summary>
    /// A null or empty list does nothing. A later group that uses the same ColumnNameToAdd
    /// overwrites the earlier entry.
    /// </summary>
    public void Init(List<LookUpRule> rulesList)
    {
      if (rulesList == null || rulesList.Count() == 0)
      {
        return;
      }
      foreach (var newGroup in from rule in rulesList group rule by rule.LookUpSource into newGroup select newGroup)
      {
        try
        {
          string lookUpSourcePath = newGroup.Key;
          // The source type comes from the first rule in the group, so the other rules' types are
          // not used.
          string lookUpSourceType = newGroup.First().SourceType;
          //Open a fake reader and put the datasource info
          DataReader dataReader = new DataReader();
          dataReader.Init(new ConnectionParams(lookUpSourcePath, ConnectionParams.GetConnectionType(lookUpSourceType)));
          IDataReader processedDataReader = dataReader.ExecuteReader(string.Empty, " * ");
          //Load the query result in a in-memory datatable
          DataTable lookUpTable = new DataTable();
          lookUpTable.Load(processedDataReader); //Load all data from source
          //Reference the same table for all columns that need to be looked up
          foreach (var rule in newGroup)
          {
            dataTableDictionary[rule.ColumnNameToAdd] = lookUpTable;
          }
          processedDataReaders.Add(dataReader);
        }
        catch (Exception)
        {
          // Any failure while opening or loading a source is reported as a plain Exception that
          // names only the source key.
          throw new Exception("Can not load lookUp data from " + newGroup.Key);
        }

      }
    }

    /// <summary>
    /// Returns null for an unknown column instead of throwing.
    /// </summary>
    public DataTable GetTableByColumnNameToAdd(string columnName)
    {
      if (dataTableDictionary == null || !(dataTableDictionary.Keys.Contains(columnName)))
      {
        return null;
      }
      return dataTableDictionary[columnName];
    }

    public void Dispose() //close all opened readers
    {
      if (processedDataReaders == null)
      {
        return;
      }
      foreach (DataReader dataReader in processedDataReaders)
      {
        dataReader.Dispose();
      }
    }

    /// <summary>
    /// Compares the key column's string form with originalValue using a case-sensitive equality
    /// check, and returns the value column of the first match.
    /// </summary>
    public string GetValueForReplacement(string originalValue, LookUpRule lookUpRule)
    {
      DataTable lookUpTable = GetTableByColumnNameToAdd(lookUpRule.ColumnNameToAdd);
      if (lookUpTable == null)
      {
        return null;
      }
      object cellValue = (from myRow in lookUpTable.AsEnumerable()
                          where myRow[lookUpRule.LookUpKeyRaw].ToString() == originalValue
                          select myRow[lookUpRule.LookUpValueRaw]).FirstOrDefault();
      // No matching row, or no table, gives null; a DBNull cell gives an empty string through
      // ToString.
      if (cellValue == null)
      {
        return null;
      }
      return cellValue.ToString();
    }
  }
}
