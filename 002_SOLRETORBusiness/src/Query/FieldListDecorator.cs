/*
 * Builds a select column list from a field list after removing duplicate unique field names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.Business.Query
{
	// Adds ',' between 'fields'
	public class FieldListDecorator : IDecorator
	{
		// Select all "unique" fields that we need to fetch in the complex query.
		public string Decorate<T>(T decoratee)
		{
			QueryFieldList decoratedList = decoratee as QueryFieldList;

			Dictionary<string, QueryFieldClause> unique = new Dictionary<string, QueryFieldClause>();
			// A later node with the same FieldNameUnique replaces the earlier one.
			FindUniqueNodes(decoratedList, unique);

			if (! String.IsNullOrEmpty(decoratedList.OwnerQueryInfo.SeparatedFileDestination))
			{
				 return BuildStringFromSeparatedFieldList(unique);
			}
			else
			{
				 return BuildStringFromCommonFieldList(unique);
			}
		}

		/// <summary>
		/// Joins the node strings with " ,", for example "A ,B", and adds no separator when the
		/// text so far already ends with a comma.
		/// </summary>
		private string BuildStringFromCommonFieldList(Dictionary<string, QueryFieldClause> unique)
		{
			string returnString = string.Empty;
			foreach (QueryFieldClause node in unique.Values)
			{
				if (returnString != string.Empty && returnString[returnString.Length - 1] != ',')
					returnString += " ,";

				returnString += node.ToString();
			}

			return returnString;
		}

		/// <summary>
		/// Returns "*," followed by the first unique node. An empty list makes First throw
		/// InvalidOperationException before the null check runs.
		/// </summary>
		private string BuildStringFromSeparatedFieldList(Dictionary<string, QueryFieldClause> unique)
		{
			string selectString = string.Empty;

			// We are needing only one field - the node description
			QueryFieldClause descriptionNode = unique.Values.AsEnumerable<QueryFieldClause>().First();
			if (descriptionNode != null)
			{
				selectString = "*," + descriptionNode.ToString();
			}
			else
			{
				throw new ArgumentException("NoModel mapping rule must contain description node");
			}

			return selectString;
		}

		public void FindUniqueNodes(QueryFieldList fieldList, Dictionary<string, QueryFieldClause> unique)
		{
			foreach (QueryFieldClause node in fieldList)
			{
				unique[node.FieldNameUnique] = node;
			}
		}
	}
}
