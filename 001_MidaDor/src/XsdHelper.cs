/*
 * Reads a CSV of schema edit records and applies them, in order, to an XSD loaded with LINQ to
 * XML, then writes the edited schema to a new file. getXsdOverridesFromCSV_Default turns each
 * well-formed CSV line into an XsdOverride. applyXsdOverrides sends each record, by its Operation
 * string, to a private static editor that changes the shared XDocument in place. Because every
 * editor works on that one document, a record can rely on an earlier one, such as a type made by
 * addType4 before addElement puts a child into it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;

namespace MidaDor
{
    public class XsdHelper
    {
        /* Get collection of XSD override definitions.
         * All elements are required.
         * Format:
         * Overrides contains ParentElement, TargetElement, ElementAttr, Operation, Value */

        public XsdOverride[] getXsdOverridesFromCSV_Default(string path)
        {
            // Each record must split into exactly this many comma-separated fields, so a value
            // containing a comma makes the line too long and it is skipped with a warning.
            int fieldCount = 5;
            string line;
            // Records are collected untyped and converted to an XsdOverride array on return; an
            // empty or header-only file yields an empty array.
            ArrayList overrides = new ArrayList();

            //ReadLine() advances pointer to next record. Null if EOF
            using (System.IO.TextReader reader = new System.IO.StreamReader(path))
            {
                // The first line is discarded as a header, so a file without a header loses its
                // first record.
                line = reader.ReadLine();  //Skip header record
                while ((line = reader.ReadLine()) != null)
                {
                    string[] name = line.Split(',');
                    if (name.Length == fieldCount)
                    {
                        // Fields are copied by position with no trimming, so spaces around commas
                        // stay in the values and then fail the exact string matches used by the
                        // editors.
                        XsdOverride xird = default(XsdOverride);
                        xird.ParentElement = name[0].ToString();
                        xird.TargetElement = name[1].ToString();
                        xird.ElementAttr = name[2].ToString();
                        xird.Operation = name[3].ToString();
                        xird.NewValue = name[4].ToString();
                        overrides.Add(xird);
                    }
                    else
                    {
                        Console.WriteLine("Warning: getXsdOverridesFromCSV_Default - wrong number of fields in Override record: " + line);
                        Console.WriteLine("Expected: ParentElement,TargetElement,ElementAttributeName,Operation,Value");
                    }

                }
            }
            return (XsdOverride[])overrides.ToArray(typeof(XsdOverride));
        }

        // Apply XSD Overrides to CDM XSD file. Input file is required.
        // Result is converted XSD.

        public void applyXsdOverrides(string inputXSD, string outputXSD, XsdOverride[] xo)
        {
            // Any exception from loading, editing or saving is only printed, not rethrown; since
            // saving is the last step, a failure in any record means no output file is written.
            try
            {
                //Load input XSD
                XDocument xmlDoc = XDocument.Load(inputXSD);

                foreach (XsdOverride overRec in xo)
                {
                    Console.WriteLine("Processing element: " + overRec.TargetElement + " " + overRec.Operation + ": " + overRec.NewValue);
                    // Operation is matched exactly and case-sensitively; a record with any other
                    // value is printed but changes nothing.
                    if (overRec.Operation == "updateAttr")
                    {
                        updateXSDElementAttribute(xmlDoc, overRec);
                    }
                    else if (overRec.Operation == "addEnum3")
                    {
                        addXSDenum(xmlDoc, overRec, "unary");
                    }
                    else if (overRec.Operation == "addEnum4")
                    {
                        addXSDenum(xmlDoc, overRec, "cdml4:unary");
                    }
                    else if (overRec.Operation == "addType4")
                    {
                        addType(xmlDoc, overRec);
                    }
                    else if (overRec.Operation == "addElement")
                    {
                        addXSDElement(xmlDoc, overRec);
                    }
                    else if (overRec.Operation == "addRestriction")
                    {
                        addXSDRestriction(xmlDoc, overRec);
                    }
                }
                xmlDoc.Save(outputXSD);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }


        //updateAttr
        //MaxLength:10;FactorFieldLength:20;StringValueFieldLength:40

        private static void updateXSDElementAttribute(XDocument xmlDoc, XsdOverride xsdo)
        {
            // Matching uses local names only, so any namespace prefix is accepted; every element
            // named TargetElement at any depth under every complexType named ParentElement is
            // changed, including ones in nested anonymous types.
            foreach (var eNode in xmlDoc.Elements()
                .Descendants()
                .Where(node => (node.Name.LocalName.Equals("complexType") && node.HasAttributes
                    && node.Attribute("name").Value.Equals(xsdo.ParentElement))) //Navigate to ComplexType defined as "Parent"
                .Descendants().Where(cNode => (cNode.Name.LocalName.Equals("element") && cNode.HasAttributes
                    && cNode.Attribute("name").Value.Equals(xsdo.TargetElement))))
            {
                    // SetAttributeValue replaces an existing attribute or adds a missing one, e.g.
                    // the record Parent,Target,maxOccurs,updateAttr,5 sets maxOccurs="5" on each
                    // match.
                    eNode.SetAttributeValue(xsdo.ElementAttr, xsdo.NewValue);
            }
        }

        //addElement
        private static void addXSDElement(XDocument xmlDoc, XsdOverride xsdo)
        {
            // New nodes are created in the namespace bound to the root's xsd prefix, so the schema
            // root must declare that prefix.
            var cdmlNSPrefix = xmlDoc.Root.GetNamespaceOfPrefix("xsd");

            // Candidates are all sequence nodes at any depth under the complexType named
            // ParentElement, visited in document order.
            foreach (var eNode in xmlDoc.Elements() //Root
                 .Descendants() //All complexType elements
                 .Where(node => (node.Name.LocalName.Equals("complexType") && node.HasAttributes
                     && node.Attribute("name").Value.Equals(xsdo.ParentElement))) //Parent complexType element
                 .Descendants().Where(cNode => cNode.Name.LocalName.Equals("sequence")))
            {

                // A sequence is skipped only when one of its direct children already has
                // TargetElement as its name, which keeps a repeated record from adding a duplicate
                // there.
                if (eNode.Elements().Where(tNode => tNode.Attribute("name").Value.Equals(xsdo.TargetElement)).Count() == 0)
                {
                    // if it does not find an element with the specified localname
                    XElement addElement = new XElement(cdmlNSPrefix + xsdo.NewValue);
                    // The new node's kind comes from NewValue (for example element or complexType)
                    // and its name attribute from TargetElement.
                    addElement.SetAttributeValue("name", xsdo.TargetElement);

                    // A new complexType gets an empty sequence so later addElement records naming
                    // it as parent have somewhere to insert.
                    if (xsdo.NewValue == "complexType")
                    {
                        XElement addSequenceElement = new XElement(cdmlNSPrefix + "sequence");
                        addElement.Add(addSequenceElement);
                    }
                    eNode.Add(addElement);

                    // Returning after the first insertion limits the edit to one sequence even
                    // when the parent contains several.
                    return;
                }
            }
        }

        //addEnum3
        private static void addXSDenum(XDocument xmlDoc, XsdOverride xsdo, string unaryType)
        {
            var eNode = xmlDoc.Root;
            var cdmlNSPrefix = eNode.GetNamespaceOfPrefix("xsd");

            //Check to see if ComplexType (TargetElement) exists.  Add if it doesn't.
            if (xmlDoc.Elements() //Root
                .Descendants() //All complexType elements
                .Where(node => (node.Name.LocalName.Equals("complexType") && node.HasAttributes
                        && node.Attribute("name").Value.Equals(xsdo.TargetElement))).Count() == 0)
            {
                // A missing complexType named TargetElement is appended at the end of the root
                // with an empty choice, so the loop below has a child to add to.
                XElement newCompCTElement = new XElement(cdmlNSPrefix + "complexType");
                newCompCTElement.SetAttributeValue("name", xsdo.TargetElement);
                newCompCTElement.Add(new XElement(cdmlNSPrefix + "choice"));

                eNode.Add(newCompCTElement);
            }

            // Every direct child of each complexType named TargetElement receives the new element,
            // so a type holding both an annotation and a choice gets one copy in each.
            foreach (var cNode in xmlDoc.Elements() //Root
                .Descendants() //All complexType elements
                .Where(node => (node.Name.LocalName.Equals("complexType") && node.HasAttributes
                        && node.Attribute("name").Value.Equals(xsdo.TargetElement)) //Target complexType element
                ).Elements()) //Add new enumeration elements after all enumeration elements
            {
                XElement addElement = new XElement(cdmlNSPrefix + "element");
                addElement.SetAttributeValue("name", xsdo.NewValue);
                addElement.SetAttributeValue("type", unaryType);
                // minOccurs 0 makes each added member optional; nothing checks for an existing
                // member, so repeating a record adds a duplicate.
                addElement.SetAttributeValue("minOccurs", "0");

                cNode.Add(addElement);

            }

        }

        //addRestriction
        private static void addXSDRestriction(XDocument xmlDoc, XsdOverride xsdo)
        {
            var eNode = xmlDoc.Root;
            var cdmlNSPrefix = eNode.GetNamespaceOfPrefix("xsd");

            //Check to see if SimpleType (TargetElement) exists. Add if it doesn't.
            if (xmlDoc.Elements() //Root
                .Descendants() //All SimpleType Elements
                .Where(node => (node.Name.LocalName.Equals("simpleType") && node.HasAttributes
                        && node.Attribute("name").Value.Equals(xsdo.TargetElement))).Count() == 0)
            {
                // A missing simpleType is built as simpleType, then restriction with base
                // xsd:string, and appended at the end of the root.
                XElement newSTElement = new XElement(cdmlNSPrefix + "restriction");
                newSTElement.SetAttributeValue("base", "xsd:string");

                XElement parentSNT = new XElement(cdmlNSPrefix + "simpleType");
                parentSNT.SetAttributeValue("name", xsdo.TargetElement);
                parentSNT.Add(newSTElement);

                eNode.Add(parentSNT);
            }
            

            // Each direct child of every simpleType named TargetElement, normally its restriction,
            // receives an enumeration whose value is NewValue.
            foreach (var cNode in xmlDoc.Elements() //Root
                .Descendants() //All SimpleType Elements
                .Where(node => (node.Name.LocalName.Equals("simpleType") && node.HasAttributes
                        && node.Attribute("name").Value.Equals(xsdo.TargetElement))) //Target simpleType element
                .Elements()) //Add new enumeration elements after all enumeration elements
            {
                XElement addElement = new XElement(cdmlNSPrefix + "enumeration");
                addElement.SetAttributeValue("value", xsdo.NewValue);

                cNode.Add(addElement);

            }

        }

        //addType
        private static void addType(XDocument xmlDoc, XsdOverride xsdo)
        {
            var eNode = xmlDoc.Root;
            var cdmlNSPrefix = eNode.GetNamespaceOfPrefix("xsd");

            //Check to see if ComplexType (TargetElement) exists.  Add if it doesn't.
            if (xmlDoc.Elements() //Root
                .Descendants() //All complexType elements
                .Where(node => (node.Name.LocalName.Equals("complexType") && node.HasAttributes
                        && node.Attribute("name").Value.Equals(xsdo.TargetElement))).Count() == 0)
            {
                // A top-level node whose kind is NewValue is appended to the root only when no
                // complexType named TargetElement exists; for NewValue complexType it also gets an
                // empty sequence for later addElement records.
                XElement addElement = new XElement(cdmlNSPrefix + xsdo.NewValue); //Insert type
                addElement.SetAttributeValue("name", xsdo.TargetElement);

                if (xsdo.NewValue == "complexType")
                {
                    XElement addSequenceElement = new XElement(cdmlNSPrefix + "sequence");
                    addElement.Add(addSequenceElement);
                }
                eNode.Add(addElement);
            }
        }
    }
}
