/*
 * Renders an expression's tokens joined by single spaces inside parentheses.
 */
namespace SOLRETOR.Business.Query
{
	// Adds brackets to the expression
	public class FilterExpressionDecorator : IDecorator
	{
		public string Decorate<T>(T decoratee)
		{
			QueryFilterExpression decoratedExpression = decoratee as QueryFilterExpression;
			
			// For example, the tokens A, AND and B give "(A AND B)"; no tokens give an empty
			// string.
			if (decoratedExpression.Tokens.Count == 0)
				return string.Empty;

			string returnString = "(";
			for (int i = 0; i < decoratedExpression.Tokens.Count; ++i)
			{
				if (i != 0)
					returnString += " ";
				returnString += decoratedExpression.Tokens[i].ToString();
			}
			returnString += ")";

			return returnString;
		}
	}

}
