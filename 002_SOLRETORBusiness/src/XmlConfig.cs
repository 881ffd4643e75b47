using System;
using System.Xml;

namespace SOLRETOR.Business
{
	/// <summary>
	/// Provides ready-to-use methods for XmlConfig parsing
	/// </summary>
	public class XmlConfig
	{
		/// <summary>
		/// Gets the config node value.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns></returns>
		public static string GetConfigNodeValue(XmlNode node)
		{
			// A node with no text children yields an empty string, not null.
			string value = string.Empty;
			if (node.ChildNodes !=null)
			{
				foreach (XmlNode subNode in node.ChildNodes)
				{
					// Only direct text children are joined, so element children and their text are
					// skipped.
					if (subNode is XmlText && !String.IsNullOrEmpty((subNode as XmlText).Value))
					{
						value += (subNode as XmlText).Value;
					}
				}
			}
			return value;
		}
	}
}
