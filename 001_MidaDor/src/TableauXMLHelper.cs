/*
 * Sets one attribute in a workbook XML file in place. The file is loaded, the element at paramPath
 * under the root workbook element gets the attribute, and the document is written back as UTF-8
 * without a byte-order mark.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq;

namespace MidaDor {
	public class TableauXMLHelper {
		public void UpdateTableauParameter(string workbookName, string paramPath, string paramAttribute, string paramValue){
			XDocument xdoc = null;
			XmlWriterSettings s = null;
			XmlWriter w = null;

			try{
				s = new XmlWriterSettings();
				s.Encoding = new System.Text.UTF8Encoding( false );
				xdoc = XDocument.Load( workbookName );
				XElement nodesw = xdoc.Element( "workbook" ).XPathSelectElement( paramPath );
				nodesw.SetAttributeValue( paramAttribute, paramValue );
			}catch( Exception e ){
				Console.WriteLine("Error overwriting tag " + paramPath + ": " + e.Message  );
			}
			// Only a failed load leaves xdoc null and the file untouched. A later failure, such as
			// paramPath selecting nothing, is only logged, and the unchanged document is still
			// saved.
			if( xdoc == null ){
				return;
			}
			w = XmlWriter.Create( workbookName, s );
			xdoc.Save( w );
			w.Close();
			w.Flush();
		}

		public XElement createMissingNode(XElement node, string Xpath){		
			if(!node.XPathSelectElements(Xpath).Any()){
				string[] x = Xpath.Split('/' );
				string xp = ".";

				string xXpath = "";
				XElement parent = node;

				foreach( string s in x){
					xXpath = xp + "/" + s;
					if( !node.XPathSelectElements( xXpath ).Any() ){
						parent.Add( new XElement( s ) );
					}
					parent = parent.Element( s );
					xp = xXpath;
				}
			}

			return node.XPathSelectElement( Xpath );
		}
	}
}
