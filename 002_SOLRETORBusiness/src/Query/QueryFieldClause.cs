/*
 * Represents one mapped field: a name, a source value and the XML node it came from. Its text is
 * rendered by the decorator chosen for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data;

namespace SOLRETOR.Business.Query
{
    // This class defines the value of a query section
    public class QueryFieldClause
    {
        public string FieldName
        {
            get => _fieldName;
            set
            {
                _fieldName = value;
                // Setting FieldName also recomputes FieldNameUnique, so the two always stay in
                // step.
                _fieldNameUnique = UniqueNameBuilder.BuildUniqueName(_fieldName);
            }
        }

        public string FieldValue
        {
            get => _fieldValue;
            set => _fieldValue = value;
        }

        public string FieldNameUnique => _fieldNameUnique;

        public XmlNode FieldFormatNode
        {
            get => _fieldFormatNode;
            set => _fieldFormatNode = value;
        }

        // Constructor
        public QueryFieldClause(string fieldName, string fieldValue, XmlNode fieldFormatNode, bool useForSelectDistinct, List<LookUpRule> lookUpRules)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
            FieldFormatNode = fieldFormatNode;
            UseForSelectDistinct = useForSelectDistinct;

            // This overwrites the plain assignment above: double quotes become single quotes, so
            // "x" becomes 'x'.
            FieldValue = fieldValue.Replace("\"", "'"); // escape double quotes if any

            if (lookUpRules != null && lookUpRules.Count > 0)
            {
                // The quote-replaced value is matched against each rule's ColumnNameToAdd. On a
                // match, the value is replaced by the rule's DataSourceBindingColumnName and the
                // rule is kept in ReferenceLookUpRule.
                var lookUpRule = lookUpRules.Where(
                       o => o.ColumnNameToAdd == FieldValue).FirstOrDefault();

                if (lookUpRule != null)
                {
                    ReferenceLookUpRule = lookUpRule;
                    FieldValue = lookUpRule.DataSourceBindingColumnName;
                }
            }
        }
        public bool UseForSelectDistinct { get; private set; }
        public SOLRETOR.Data.LookUpRule ReferenceLookUpRule { get; private set; }

        public override string ToString()
        {
            return DecoratorFactory.GetDecorator(this).Decorate(this);
        }

        private string _fieldName;
        private string _fieldValue;
        private string _fieldNameUnique;
        private XmlNode _fieldFormatNode;

    }
}
