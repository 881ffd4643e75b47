/*
 * Turns a filter clause into text by prefixing its name to its value after outer quotes are
 * removed and operators are translated.
 */
using System;
using System.Linq;

namespace SOLRETOR.Business.Query
{
	// Changes filter type operators with appropriate operators
	// Ex. '==' -> '=', '!=' -> '<>'
	public class FilterDecorator : IDecorator
	{
		public string Decorate<T>(T decoratee)
		{
			QueryFilterClause decoratedFilter = decoratee as QueryFilterClause;

			// Remove the " from the filter value
			string tmpStr = decoratedFilter.FilterValue;

			// Strips quotes only from values longer than two characters that start with " or '. A
			// value that starts with a quote must also end with one, or an ArgumentException is
			// thrown.
			if (tmpStr.Length > 2)
			{
				if (tmpStr[0] == '\"' || tmpStr[0] == '\'')
				{
					tmpStr = tmpStr.Substring(1);
					if (tmpStr[tmpStr.Length - 1] == '\"' || tmpStr[tmpStr.Length - 1] == '\'')
					{
						tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
					}
					else
					{
						throw new ArgumentException("Filter value does not have closing quotes.");
					}
				}
			}

			// For example, the name Status and the value "==1" give Status=1.
			tmpStr = tmpStr.Replace("==", "=");
			tmpStr = tmpStr.Replace("!=", "<>");
			tmpStr = tmpStr.Replace("\"", "\"");

			return decoratedFilter.FilterName + tmpStr;
		}
	}
}
