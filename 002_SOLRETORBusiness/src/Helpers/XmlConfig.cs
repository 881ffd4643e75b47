/*
 * Returns a node's text by joining the values of its direct XmlText children. Text inside child
 * elements, CDATA sections and whitespace nodes is left out. A node without such text gives an
 * empty string.
 */
using SOLRETOR.Common.Logging;
using System.Xml;

namespace SOLRETOR.Business.Helpers
{
    public class XmlConfig
    {       
        public static string GetConfigNodeValue(XmlNode node)
        {
            var result = string.Empty;

            if (node.ChildNodes != null)
            {
                foreach (var iterNode in node.ChildNodes)
                {
                    if (iterNode is XmlText && !string.IsNullOrEmpty((iterNode as XmlText).Value))
                    {
                        result += (iterNode as XmlText).Value;
                    }
                }
            }

            return result;
        }
    }       
}
