/*
 * Renders a field node as "(value) AS uniqueName", for example "(x+1) AS F1", or an empty string
 * when there is no value.
 */
namespace SOLRETOR.Business.Query
{
	// Adds ' (<nodeBinding>) AS ' entry to the select statement
	public class FieldDecorator : IDecorator
	{
		/// <summary>
		/// The decoratee must be a QueryFieldClause; another type would give a null node here.
		/// </summary>
		public string Decorate<T>(T decoratee)
		{
			QueryFieldClause decoratedNode = decoratee as QueryFieldClause;

			if (decoratedNode.FieldValue == null || decoratedNode.FieldValue.Length == 0)
				return string.Empty;

			return "(" + decoratedNode.FieldValue + ") AS " + decoratedNode.FieldNameUnique;
		}
	}
}
