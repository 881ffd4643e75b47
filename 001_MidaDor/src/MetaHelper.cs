/*
 * Fills placeholders in XML metadata templates and edits single attributes in metadata files.
 * GetConfiguration reads a MetaConfiguration file for the namespace, the fund account numbers and
 * a list of placeholders. It then reads the first fund's row from a CSV source through
 * GetSourceValues and stores the placeholder-to-value map in hAttributes. The parameterless
 * UpdateMetaFilePlaceholders depends on that map, so GetConfiguration must run before it.
 * UpdateMetaFileAttribute and the static GetPath helper work without any configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MidaDor
{
      /// <summary>
      /// Creates and updates metadata files from templates.
      /// </summary>
    public class MetaHelper
    {
        /// <summary>
        /// Fund account numbers in the order they appear in fundList. Only element 0 is used, as
        /// the representative fund whose CSV row supplies the replacement values.
        /// </summary>
        private string[] _funds;
        private string _nameSpace = string.Empty;
        private string _defaultConfig = string.Empty;

        /// <summary>
        /// Maps each placeholder text to its replacement value. It stays null until
        /// GetConfiguration finds entries under replaceAttributeList.
        /// </summary>
        private Hashtable hAttributes;

        private string _replaceValuesSource = string.Empty;
        private string _fundFilter = string.Empty;
        /// <summary>
        /// Maps each CSV column name to that column's value in one row. GetSourceValues creates it
        /// again on every call.
        /// </summary>
        private Hashtable hSourceValues;

        /// <summary>
        /// Stores the path only; nothing is read until GetConfiguration() is called.
        /// </summary>
        public MetaHelper(string configFile)
        {
            this.DefaultConfiguration = configFile;
        }

        public MetaHelper()
        {
        }

        public string NameSpace
        {
            get
            {
                return _nameSpace;
            }
            set
            {
                _nameSpace = value;
            }
        }

        public string FundFilter
        {
            get
            {
                return _fundFilter;
            }
            set
            {
                _fundFilter = value;
            }
        }

        public string DefaultConfiguration
        {
            get
            {
                return _defaultConfig;
            }
            set
            {
                _defaultConfig = value;
            }
        }

        public string ReplaceValuesSource
        {
            get
            {
                return _replaceValuesSource;
            }
            set
            {
                _replaceValuesSource = value;
            }
        }

        public string[] Funds
        {
            get
            {
                return _funds;
            }
            set
            {
                _funds = value;
            }
        }

        public Hashtable ReplaceValues
        {
            get
            {
                return this.hSourceValues;
            }
            set
            {
                hSourceValues = value;
            }
        }

        /// <summary>
        /// Uses the map built by GetConfiguration. If GetConfiguration has not run, hTags is null,
        /// and the failure surfaces as the wrapped "Error overwriting tag" exception.
        /// </summary>
        public void UpdateMetaFilePlaceholders(string inFile, string outFile)
        {
            this.UpdateMetaFilePlaceholders(inFile, outFile, this.hAttributes);
        }

        /// <summary>
        /// Replaces leaf elements whose entire text equals a key. For example,
        /// &lt;a&gt;PH1&lt;/a&gt; with key PH1 becomes the mapped value, while
        /// &lt;a&gt;xPH1y&lt;/a&gt; and elements that have children are left alone. A missing or
        /// null value makes ToString throw, which is reported with the key being processed.
        /// </summary>
        public void UpdateMetaFilePlaceholders(string inFile, string outFile, Hashtable hTags)
        {
            XDocument doc = null;
            XmlWriterSettings xmlWriterSettings = null;
            // Declared outside the try so the error message can name the placeholder that failed.
            string key = string.Empty;

            try
            {
                xmlWriterSettings = new System.Xml.XmlWriterSettings();
                // UTF8Encoding(false) writes the output without a byte order mark.
                xmlWriterSettings.Encoding = new UTF8Encoding(false);

                doc = XDocument.Load(inFile);
                XNamespace nSpace = XNamespace.Get(this.NameSpace);

                foreach (object oKey in hTags.Keys)
                {

                    key = oKey.ToString();
                    // ToList takes a snapshot of the elements so values can be set while the loop
                    // is running.
                    foreach (XElement elem in doc.Descendants().ToList())
                    {
                        if (!elem.HasElements && elem.Value == key)
                        {
                            elem.SetValue(hTags[oKey].ToString());
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Error overwriting tag " + key + ": " + ex.Message);
            }

            // Runs outside the try, so write errors are not wrapped. The input is fully loaded by
            // this point, so outFile may be the same path as inFile.
            using (XmlWriter xmlWriter = XmlWriter.Create(outFile, xmlWriterSettings))
            {
                doc.Save(xmlWriter);
                xmlWriter.Flush();
            }
        }

        /// <summary>
        /// Gets the configuration details from config file
        /// </summary>
        /// <param name="configFile"></param>
        /// <returns></returns>
        public void GetConfiguration(string configFile)
        {
            // The root must be MetaConfiguration. Otherwise xConfig is null and the next line
            // throws before any of the wrapping try blocks.
            XDocument xdoc = System.Xml.Linq.XDocument.Load(configFile);
            XElement xConfig = xdoc.Element("MetaConfiguration");

            int fundCount = 0;
            int i = 0;

            if (xConfig.Elements("metaNamespace").Any())
            {
                this.NameSpace = xConfig.Element("metaNamespace").Value;
            }

            try
            {
                if (xConfig.Elements("fundList").Any())
                {
                    // Each fund needs a fundAccountNumber child; if one is missing, reading its
                    // value throws and is reported as a fund list error.
                    fundCount = xConfig.Element("fundList").Elements("fund").Count();

                    this.Funds = new string[fundCount];

                    IEnumerable<XElement> iFunds = xConfig.Elements("fundList").Elements("fund");

                    foreach (XElement fund in iFunds)
                    {
                        this.Funds[i] = fund.Element("fundAccountNumber").Value;
                        i++;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Error setting Fund List from metafile: " + ex.Message);
            }

            try
            {
                if (xConfig.Elements("replaceAttributes").Any())
                {
                    XElement xAttributes = xConfig.Element("replaceAttributes");

                    if (xAttributes.Elements("replaceValuesSource").Any())
                    {
                        this.ReplaceValuesSource = xAttributes.Element("replaceValuesSource").Value;

                    }
                    if (xAttributes.Elements("replaceValuesFilter").Any())
                    {
                        this.FundFilter = xAttributes.Element("replaceValuesFilter").Value;

                    }

                    // Needs at least one fund. Without a fundList, Funds is null and this call
                    // fails inside the "replacing attributes" wrapper.
                    this.GetSourceValues(this.ReplaceValuesSource, this.Funds[0]);

                    if (xAttributes.Element("replaceAttributeList").Elements().Any())
                    {

                        this.hAttributes = new Hashtable();
                        foreach (XElement e in xAttributes.Element("replaceAttributeList").Elements())
                        {
                            // The name attribute is the placeholder and the element text is a CSV
                            // column name; for example, <x name="PH_A">Account</x> maps PH_A to
                            // that row's Account value. A duplicate name makes Add throw, and an
                            // unknown column stores null.
                            this.hAttributes.Add(e.Attribute("name").Value, this.hSourceValues[e.Value]);

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Error replacing attributes in metafile template: " + ex.Message);
            }

        }

        /// <summary>
        /// Gets the configuration details from default config file
        /// </summary>
        /// <returns></returns>
        public void GetConfiguration()
        {
            this.GetConfiguration(this.DefaultConfiguration);
        }

        /// <summary>
        /// Get source values for representative account. Used for replacing placeholders in base template
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fund"></param>
        /// <returns></returns>
        public void GetSourceValues(string fileName, string fund)
        {

            try
            {
                RSCSVHelper csvHelper = new RSCSVHelper(CSVProcessingType.OLEDBProcessing);
                hSourceValues = new Hashtable();


                DataTable ctlTable = csvHelper.CSVtoDataTable(fileName);


                // Builds a DataTable.Select expression with the fund value inserted unquoted; for
                // example, FundFilter "Account" and fund "12345" give "[Account]=12345".
                string fundFilter = "[" + this.FundFilter + "]=" + fund;

                // Takes the first matching row; if no row matches, indexing the empty result
                // throws and the error is wrapped.
                DataRow sRow = ctlTable.Select(fundFilter)[0];
                DateTime testDate;

                foreach (DataColumn col in ctlTable.Columns)
                {
                    // Any cell text that parses as a date is stored as eight-digit yyyyMMdd text;
                    // every other cell keeps its raw object value.
                    if (DateTime.TryParse(sRow[col].ToString(), out testDate))
                    {
                        hSourceValues.Add(col.ColumnName, testDate.ToString("yyyyMMdd"));
                    }
                    else
                    {
                        hSourceValues.Add(col.ColumnName, sRow[col]);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting replacement values for metafile template: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds a slash-separated path of local names from the root down. An index is added only
        /// when the element is not the first sibling with its name, so it gives root/item[2]/name
        /// rather than root[1]/item[2]/name[1].
        /// </summary>
        public static string GetPath(XElement element)
        {
            return string.Join("/", element.AncestorsAndSelf()
              .Reverse()
              .Select(e => GetIndex(e) == 1 ? e.Name.LocalName : string.Format("{0}[{1}]", e.Name.LocalName, GetIndex(e))));
        }

        /// <summary>
        /// Returns the element's 1-based position among siblings with the same name. The root has
        /// no parent and always counts as 1.
        /// </summary>
        private static int GetIndex(XElement element)
        {
            var i = 1;
            if (element.Parent == null)
                return 1;

            foreach (var e in element.Parent.Elements(element.Name))
            {
                if (e == element)
                    break;
                i++;
            }
            return i;
        }

        /// <summary>
        /// Selects an element by XPath relative to the positionGroupMetadata root, sets or adds the
        /// attribute, and writes the result back over the same file. If nothing matches, xParm is
        /// null, the wrapped error is thrown, and the file is left unchanged.
        /// </summary>
        public void UpdateMetaFileAttribute(string path, string paramPath, string paramAttribute, string paramValue)
        {

            XDocument xDoc = null;
            XmlWriterSettings xmlWriterSettings = null;
            XmlWriter xmlWriter = null;

            try
            {
                xmlWriterSettings = new System.Xml.XmlWriterSettings();
                xmlWriterSettings.Encoding = new UTF8Encoding(false);
                xDoc = XDocument.Load(path);

                XElement xParm = xDoc.Element("positionGroupMetadata").XPathSelectElement(paramPath);
                xParm.SetAttributeValue(paramAttribute, paramValue);

            }
            catch (Exception ex)
            {
                throw new Exception("Error overwriting tag " + paramPath + ": " + ex.Message);
            }

            xmlWriter = XmlWriter.Create(path, xmlWriterSettings);
            xDoc.Save(xmlWriter);
            xmlWriter.Close();
            xmlWriter.Flush();

        }

    }

}
