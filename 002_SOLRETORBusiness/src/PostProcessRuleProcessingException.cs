/*
 * An exception for a failed expression post-process rule that keeps the rule's expression, its
 * working node, and the mapping rule's type and description. It builds its message from these
 * values and the inner exception's message.
 */
using System;
using System.Linq;
using SOLRETOR.Data;

namespace SOLRETOR.Business
{
    /// <summary>
    /// Describes errors raised while evaluating an expression post-process rule
    /// </summary>
    public class PostProcessRuleProcessingException : Exception
    {
		 #region Properties

	    public string Expression
	    {
		    get ;

		    private set ;
	    }

		public string WorkingNode { get; private set; }

		public string MappingRuleType { get; private set; }
		public string MappingRuleDescription { get; private set; }

		#endregion

        #region Construction & Finalization

		/// <summary>
		/// innerException must be non-null, because the message is built from its Message before
		/// the base constructor runs.
		/// </summary>
		public PostProcessRuleProcessingException(string expression, string workingNode, string mappingRuleType, string mappingRuleDescription, Exception innerException)
			: base(PrepareDescription(expression, workingNode, mappingRuleType, mappingRuleDescription, innerException), innerException)
		{
			Expression = expression;
			WorkingNode = workingNode;
			MappingRuleType = mappingRuleType;
			MappingRuleDescription = mappingRuleDescription;
		}

		private static string PrepareDescription(string expression, string workingNode, string mappingRuleType, string mappingRuleDescription, Exception innerException)
		{
			// The placeholders are used out of order. With "X>1", "a/b", "Field", "Price" and an
			// inner message "bad", the result is "Expression post process rule <X>1> binded to
			// <a/b> from <Field(Price)> causes error: bad".
			return String.Format("Expression post process rule <{0}> binded to <{1}> from <{3}({4})> causes error: {2}", expression, workingNode, innerException.Message, mappingRuleType, mappingRuleDescription);
		}

        #endregion
    }
}
