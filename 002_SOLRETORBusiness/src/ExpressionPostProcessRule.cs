/*
 * An expression post-process rule decides whether a data row passes by looking the row up in a
 * table of rows that match the rule's filter expression. The rule holds an expression and a result
 * mode. Init hands it a PostProcessExpressionDataCache, which several rules can share. Each
 * CheckPostProcessCondition call first makes sure the cache holds the table for that (expression,
 * mode) pair, then asks whether the row's id is in that table. The cache runs one query per
 * distinct pair through its DataReader, negating the filter for SumExcluded. It keys each loaded
 * table on the id column, so the membership test is a primary-key lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SOLRETOR.Data.Enums;
using System.Data;

namespace SOLRETOR.Business
{
	/// <summary>
	/// PostProcessRulesManager registers this class under its XmlType name and uses that name to
	/// pick the serializer for an element, so changing it changes which XML elements load as this
	/// rule.
	/// </summary>
	[XmlType("expressionRule")]
	public class ExpressionPostProcessRule : PostProcessRule
	{
		#region Properties

		[XmlElement(ElementName = "expressionValue")]
		public string Expression { get; set; }

		[XmlAttribute("expressionResult")]
		public PostProcessExpressionRuleResult ExpressionResult { get; set; }

		/// <summary>
		/// XmlSerializer needs this parameterless constructor; it starts with an empty expression
		/// and SumValue, which deserialization then overwrites.
		/// </summary>
		public ExpressionPostProcessRule() 
			: base()
		{
			RuleType = SOLRETOR.Data.Enums.PostProcessRuleType.Expression;
			Expression = string.Empty;
			WorkingNode = string.Empty;
			ExpressionResult = PostProcessExpressionRuleResult.SumValue;
		}

		public ExpressionPostProcessRule(string workingNode, string expression, PostProcessExpressionRuleResult result)
			: base()
		{
			RuleType = SOLRETOR.Data.Enums.PostProcessRuleType.Expression;
			Expression = expression;
			WorkingNode = workingNode;
			ExpressionResult = result;
		}

		#endregion

		#region  Fields

		/// <summary>
		/// Stays null until Init receives a non-null cache, and checking a condition before that
		/// throws.
		/// </summary>
		private PostProcessExpressionDataCache dataCache;
		#endregion

		#region  Methods

		/// <summary>
		/// A null argument is ignored, so any cache already assigned is kept.
		/// </summary>
		public void Init(PostProcessExpressionDataCache dataCache)
		{
			if (null == dataCache)
				return;
			this.dataCache = dataCache;
		}
		


		/// <summary>
		/// Throws a plain Exception when no cache has been assigned. Otherwise it loads the
		/// filtered table on first use and reports whether dataRow's id is among its rows.
		/// </summary>
		public override bool CheckPostProcessCondition(List<KeyValuePair<string, System.Xml.XmlNode>> relatedElements, DataRow dataRow, Dictionary<System.Xml.XmlNode, int> dataIndices)
		{
			if (null == dataCache)
				throw new Exception();
			if (!dataCache.IsInitialyzed)
				throw new Exception();

			// When the pair is already cached this returns at once, so only the first check for a
			// given expression and mode queries the data source.
			dataCache.AddFilterToCache(Expression, ExpressionResult);			
			return dataCache.CheckDataRowExistence(Expression, ExpressionResult, dataRow);
		}
		#endregion
	}

	public class PostProcessExpressionDataCache
	{
		#region Construction & Finalization

		/// <summary>
		/// The key is the exact expression text paired with the result mode, so "A" with SumValue
		/// and "A" with SumExcluded are two tables. Text that differs only in spacing is also a
		/// separate entry.
		/// </summary>
		private Dictionary<KeyValuePair<string, PostProcessExpressionRuleResult>, DataTable> filterToDataDictionary = new Dictionary<KeyValuePair<string, PostProcessExpressionRuleResult>, DataTable>();

		private SOLRETOR.Common.DataReader.DataReader dataReader;
		private string tableName;
		private string fieldString;
		private string idColumnName;

		#region Properties

		public bool IsInitialyzed { get; private set; }

		#endregion


		public PostProcessExpressionDataCache(SOLRETOR.Common.DataReader.DataReader dataReader, string tableName, string fieldString, string idColumn)
		{
			this.dataReader = dataReader;
			this.fieldString = fieldString;
			this.tableName = tableName;
			this.idColumnName = idColumn;
			// Set here and nowhere else, so any constructed cache reports itself initialized.
			IsInitialyzed = true;
		}

		public void AddFilterToCache(string filter, PostProcessExpressionRuleResult result)
		{
			KeyValuePair<string, PostProcessExpressionRuleResult> pair = new KeyValuePair<string,PostProcessExpressionRuleResult>(filter, result);
			if (filterToDataDictionary.Keys.Contains(pair))
				return;
			// Lines are reached only for a pair that is not yet cached, so each stored table is
			// loaded once.
			filterToDataDictionary[pair] = GetCorrespondingDataByFiler(pair);
		}

		private DataTable GetCorrespondingDataByFiler(KeyValuePair<string, PostProcessExpressionRuleResult> pair)
		{
			DataTable resultTable = new DataTable();
			string resultFilter = string.Empty;
			resultFilter = PrepareFilterByExpressionResult(pair);

			// The prepared filter becomes the read condition and fieldString selects the columns,
			// so the id column must be among those fields.
			IDataReader dReader = dataReader.ExecuteReader(tableName, resultFilter, fieldString);
			resultTable.Load(dReader);
			DataColumn idColumn = resultTable.Columns[idColumnName];
			// Setting the primary key requires the loaded ids to be unique and non-null, and it is
			// what lets Rows.Find locate a row by id.
			resultTable.PrimaryKey = new DataColumn[] { idColumn };
			return resultTable;
		}

		/// <summary>
		/// Example: "Amount &gt; 0" with SumValue stays "Amount &gt; 0", while with SumExcluded it
		/// becomes "NOT (Amount &gt; 0)". The parentheses negate a compound expression such as "A
		/// OR B" as a whole; any other mode throws.
		/// </summary>
		private string PrepareFilterByExpressionResult(KeyValuePair<string, PostProcessExpressionRuleResult> pair)
		{
			switch (pair.Value)
			{
				case PostProcessExpressionRuleResult.SumValue:
					return pair.Key;
				case PostProcessExpressionRuleResult.SumExcluded:
					return "NOT (" + pair.Key + ")";				
				default:
					throw new NotImplementedException();
			}			
		}

		/// <summary>
		/// Uses the dictionary indexer, so a pair that was never added throws KeyNotFoundException.
		/// </summary>
		public DataTable GetTableByKey(string filter, PostProcessExpressionRuleResult result)
		{
			KeyValuePair<string, PostProcessExpressionRuleResult> pair = new KeyValuePair<string,PostProcessExpressionRuleResult>(filter, result);
			return filterToDataDictionary[pair];
		}

		/// <summary>
		/// Returns false for a pair that was never added rather than loading it. dataRow must have
		/// a column named like the cache's id column.
		/// </summary>
		public bool CheckDataRowExistence(string filter, PostProcessExpressionRuleResult result, DataRow dataRow)
		{
			KeyValuePair<string, PostProcessExpressionRuleResult> pair = new KeyValuePair<string, PostProcessExpressionRuleResult>(filter, result);
			if (!filterToDataDictionary.Keys.Contains(pair))
				return false;
			return filterToDataDictionary[pair].Rows.Find(dataRow[idColumnName]) != null;
		}

		#endregion

	}
}
