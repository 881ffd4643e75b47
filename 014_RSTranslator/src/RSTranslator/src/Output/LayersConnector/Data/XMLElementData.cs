/*
 * Holds an element's name, type, raw and formatted values plus a list of attribute holders that
 * can grow after construction. LayersConnector looks elements up by Name and ValueFormatted.
 */
using System;
using System.Collections.Generic;

namespace RSTranslator.src.Output.LayersConnector.Data
{
    /// <summary>
    /// data container that describes XML element
    /// </summary>
    public class XMLElementData
    {
        public XMLElementData(Type dataType, string name, string valueRaw, string valueFormatted, List<XMLAttributeData> attributes)
        {
            DataType = dataType;
            Name = name;
            ValueRaw = valueRaw;
            ValueFormatted = valueFormatted;
            // The list passed in is stored by reference, so AddAttribute and AddAtributes change
            // the caller's list as well; with a null list both calls throw.
            Attributes = attributes;
        }

        public void AddAttribute(XMLAttributeData attribute)
        {
            Attributes.Add(attribute);
        }

        public void AddAtributes(List<XMLAttributeData> attributes)
        {
            Attributes.AddRange(attributes);
        }

        public Type DataType { get; private set; }
        public string Name { get; private set; }
        public string ValueRaw { get; private set; }
        public string ValueFormatted { get; private set; }
        public List<XMLAttributeData> Attributes { get; private set; }
    }
}
