/*
 * Rebuilds rule objects from a rules XML node. Each child node that has attributes is matched by
 * element name to a rule class through PostProcessRulesManager, then deserialized from its own XML
 * with XmlSerializer.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRETOR.Business
{
	public class PostProcessRulesSchemeloader
	{
		public List<PostProcessRule> LoadPostProcesRulesSchema(XmlNode node)
		{
			List<PostProcessRule> postProcesRules = new List<PostProcessRule>();
			foreach (XmlNode tempNode in node.ChildNodes)
			{
				// XmlNode.Attributes is null for non-element nodes such as text or comments, so
				// those nodes are skipped.
				if (null != tempNode.Attributes)
				{
					// An element name that is not registered throws KeyNotFoundException.
					XmlSerializer xmlSerializer = new XmlSerializer(PostProcessRulesManager.GetPostProcessRuleTypeByXMLName(tempNode.Name));
					PostProcessRule tempRule = xmlSerializer.Deserialize(new StringReader(tempNode.OuterXml)) as PostProcessRule;

					postProcesRules.Add( tempRule );
				}
			}
			return postProcesRules;
		}

		/// <summary>
		/// Copies attributes into a name-to-value dictionary in document order; xmlNode must have a
		/// non-null Attributes collection.
		/// </summary>
		protected Dictionary<string, string> BuildXMLNodeAttributesList(XmlNode xmlNode)
		{
			Dictionary<string, string> attributesList = new Dictionary<string, string>();
			for (int attrIndex = 0; attrIndex < xmlNode.Attributes.Count; attrIndex++)
			{
				attributesList.Add(xmlNode.Attributes.Item(attrIndex).Name, xmlNode.Attributes.Item(attrIndex).Value);
			}
			return attributesList;
		}
	}
}
