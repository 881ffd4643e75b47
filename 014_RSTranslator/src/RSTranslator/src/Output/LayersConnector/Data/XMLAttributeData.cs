/*
 * Holder for one attribute's name, .NET type and value, kept both as raw text and as formatted
 * text; private setters leave the values fixed after construction.
 */
using System;

namespace RSTranslator.src.Output.LayersConnector.Data
{
    /// <summary>
    /// data container that describes XML attribute
    /// </summary>
    public class XMLAttributeData
    {
        public XMLAttributeData(Type dataType, string name, string valueRaw, string valueFormatted)
        {
            DataType = dataType;
            Name = name;
            ValueRaw = valueRaw;
            ValueFormatted = valueFormatted;
        }

        public Type DataType { get; private set; }
        public string Name { get; private set; }
        public string ValueRaw { get; private set; }
        public string ValueFormatted { get; private set; }
    }
}
