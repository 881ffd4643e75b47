/*
 * Turns CSV rows into tab-separated .gdf files of Meta and Obs lines, writing one file per
 * configured series type. The constructor copies the meta, obs and source type tables from
 * GDFConfiguration. GetMapConfig then reads a mapping XML into static fields, and it must run
 * before GenerateCustomSeries, which loops over the static series-type array. For each series
 * type, GenerateCustomSeries filters the CSV rows, builds an mcs for each row and fills its
 * records by resolving map expressions against that row with ReplaceValue. Because these fields
 * are static, the last GetMapConfig call decides what every instance generates.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Text.RegularExpressions;
using MidaDor.Configuration;

namespace MidaDor {
    
    /// <summary>
    /// One series instance built from a series type: one Meta record with an empty value for each
    /// configured meta attribute type, plus a single Obs record.
    /// </summary>
    public class mcs
    {    
        private string _seriesName;
        private string _seriesType;
        private string _seriesFileName;

        public string SeriesName
        {         
            get
            {
                return _seriesName;
            }
            set
            {
                _seriesName = value;
            }
        }
        public string SeriesType
        {
            get
            {
                return _seriesType;
            }
            set
            {
                _seriesType = value;
            }
        }
        public string SeriesFileName
        {
            get
            {
                return _seriesFileName;
            }
            set
            {
                _seriesFileName = value;
            }
        }
        
        public ArrayList  metaRecords = new ArrayList();
        public mcsRecord obsRecord;
        
        const string META_ATTRIBUTES_SECTION = "Meta";

        /// <summary>
        /// sType must be a key of seriesTypes, of metaAttrTypes with a List&lt;string&gt; value,
        /// and of obsAttrTypes with a string value.
        /// </summary>
        public mcs(string sType,GdfHelper h)
        {
            
            SeriesType = sType;
            SeriesFileName = h.seriesTypes[SeriesType].ToString();
            if(!h.metaAttrTypes.ContainsKey(sType))
            {
                throw new Exception("Custom Series Type is not supported: " + sType);
            }
            
            string[] s = ((System.Collections.Generic.List<string>)h.metaAttrTypes[sType]).ToArray();
            string   o = (string)h.obsAttrTypes[sType];
            foreach (var attributeType in s.AsQueryable())
            {
                mcsRecord m = new mcsRecord(META_ATTRIBUTES_SECTION,sType);
                m.attributeType = attributeType.ToString();
                m.attributeValue = "";
                metaRecords.Add(m);
            }

            obsRecord = new mcsRecord("Obs",sType);
            obsRecord.attributeType = o;
        }
    }

    public class mcsMeta
    { 
        public mcsRecord[] metaRecords;
        public string[] Attributes;
        public Hashtable hAttributes;
        public string instrumentType;
        
        public mcsMeta() { }
        public mcsMeta(string instType)
        {
            instrumentType = instType;
        }
    }

    /// <summary>
    /// One seriesType element of the map file; the two maps pair each attribute name with an
    /// expression that ReplaceValue resolves against a CSV row.
    /// </summary>
    public class mcsSeriesType
    {
        public string SeriesTypeName;
        public string SeriesFileName;
        public string SeriesName;
        public SourceValuePair SeriesFilter;
        public string ConnectionString;
        public Hashtable MetaAttributesMap;
        public Hashtable ObsAttributesMap;

        public mcsSeriesType() { }
    }

    /// <summary>
    /// One output line; Meta lines use five of these fields and Obs lines use seven.
    /// </summary>
    public class mcsRecord
    {
        public string recordType; //Meta, Obs
        public string instrumentType;
        public string intrumentID;
        public string attributeType;
        public string attach;
        public string detach;
        public string maturity;
        public string nearbyValue;
        public string optionTerm;
        public string strike;
        public string isATM;
        public string date;
        public string attributeValue;

        public mcsRecord(string recType, string instType)
        {
            recordType = recType;
            instrumentType = instType;
        }
    }

    /// <summary>
    /// A column name and value that GenerateCustomSeries uses as an equality filter on CSV rows.
    /// </summary>
    public struct SourceValuePair
    {
        public  string FieldName;
        public string FieldValue;
        public SourceValuePair(string n,string v)
        {
            FieldName = n;
            FieldValue = v;
        }
    }

    public class GdfHelper
    {
        /// <summary>
        /// Static, so GetMapConfig sets it for all instances; it is lower-cased into each output
        /// file name.
        /// </summary>
        public static string clientCode = string.Empty;
        private static string localMktDataOutgoing = "";
        GDFConfiguration cfg = new GDFConfiguration();        
        private static string sourceType = string.Empty;
        int i;
        public Hashtable obsAttrTypes = new Hashtable();
        public Hashtable metaAttrTypes = new Hashtable();
        public Hashtable seriesTypes = new Hashtable();

        /// <summary>
        /// Replaced only when the map has at least one seriesType element; otherwise it keeps the
        /// previous load's array, or stays null if nothing has been loaded.
        /// </summary>
        private static mcsSeriesType[] customSeriesTypes = null;


        public GdfHelper()
        {
            InitAttributeTypes();
        }
        public void InitAttributeTypes()
        {
            metaAttrTypes = cfg.MetaAttributeTypes;
            obsAttrTypes = cfg.ObsAttributeTypes;
            seriesTypes = cfg.SourceTypes;
        }    
        public void GetMapConfig(string mapFile)
        {
            // The root must be GDFMapping, because a different root fails here, outside the try.
            // clientCode and sourceType are optional and keep their earlier values when absent.
            XElement map = XDocument.Load(mapFile).Element("GDFMapping");
            if (map.Elements("clientCode").Any())
            {
                clientCode = map.Element("clientCode").Value;
            }

            if (map.Elements("sourceType").Any())
            {
                sourceType = map.Element("sourceType").Value;
            }

            try
            { 
                if(map.Elements("seriesType").Any())
                    customSeriesTypes = new mcsSeriesType[map.Elements("seriesType").Count()];
                i = 0;
                foreach (XElement xmlSource in map.Elements("seriesType")) {
                    mcsSeriesType mcsType = new mcsSeriesType();
                    mcsType.SeriesName = xmlSource.Element("seriesName").Value;
                    mcsType.SeriesTypeName  = xmlSource.Element("seriesTypeName").Value;
                    // Only the first expression element and its first SeriesFilter are read.
                    XElement xmlSeriesFilter = xmlSource.Element("seriesFilterList").Element("expression").Element("SeriesFilter");
                    mcsType.SeriesFilter = new SourceValuePair(xmlSeriesFilter.Element("fieldName").Value, xmlSeriesFilter.Element("filter").Value);
                    mcsType.ConnectionString = xmlSource.Element("sourceConnectionString").Value;
                    XElement xmlMeta = xmlSource.Element("Meta");
                    XElement xmlObs = xmlSource.Element("Obs");
                    mcsType.MetaAttributesMap = new Hashtable();
                    // Every descendant of fieldMapList becomes a key named after its element, with
                    // the element's text as the value; <maturity>[Expiry]</maturity> gives the key
                    // maturity and the value [Expiry].
                    foreach (XElement xmlMetaFields in xmlMeta.Elements("fieldMapList").Descendants()) {
                        mcsType.MetaAttributesMap.Add(xmlMetaFields.Name.ToString(), xmlMetaFields.Value);
                    }
                    mcsType.ObsAttributesMap = new Hashtable();
                    foreach (XElement xmlObsFields in xmlObs.Elements("fieldMapList").Descendants()) {
                        mcsType.ObsAttributesMap.Add(xmlObsFields.Name.ToString(), xmlObsFields.Value);
                    }
                    // The counter is an instance field and is reset before each load.
                    customSeriesTypes[i] = mcsType;
                    i++;
                }
            } catch (Exception ex) {
				throw new Exception("Error setting Series types from map file: " + ex.Message);
			}
        }

        private static string RemoveSquareBrackets(string s)
        {            
            return s.Replace("[", "").Replace("]", "");
        }

        private static string RemoveQuotes(string s) {
            return s.Replace("\"", "");
        }

        /// <summary>
        /// Resolves a map expression for one row. If the expression contains a double-quoted
        /// literal, all double quotes are removed and nothing is substituted, so "USD" becomes USD.
        /// Text with no [..] is returned with its quotes removed. Otherwise each [Column] is
        /// replaced by that column's value in r, so [Sym]_[Tenor] with Sym ES and Tenor 3M becomes
        /// ES_3M.
        /// </summary>
        private static string ReplaceValue(string expression, DataRow r)
        {
            string rValue = string.Empty;
            string o = string.Empty;
            string firstest = string.Empty;

            // Matches a double-quoted run on a single line and allows backslash escapes inside it.
            Regex expReg = new Regex("\"[^\"\\r\\n\\\\]*(?:\\\\.[^\"\\r\\n\\\\]*)*\"");
            var m = expReg.Matches(expression);
            if (m.Count > 0)
            {
                rValue = RemoveQuotes(expression);
            }
            else
            {
                // The lazy match keeps adjacent placeholders apart, so [A][B] gives two matches.
                Regex regexData = new Regex(@"\[.+?\]");
                var value = regexData.Matches(expression);
                if (value.Count == 0)
                {
                    rValue = RemoveQuotes(expression);
                }
                else
                {
                    foreach (var v in value)
                    {
                        string jdo =v.ToString();
                        o = RemoveSquareBrackets(jdo);
                        
                        // A name that is not a column of r makes the DataRow indexer throw.
                        firstest=r[o].ToString();
                        // Replace swaps every occurrence, so a placeholder that appears twice is
                        // filled both times.
                        expression = expression.Replace(jdo, firstest);
                    }

                    rValue = expression;
                }
            }
            return rValue;
        }

        /// <summary>
        /// sDate is used only in file names. An empty inFile makes each series type read the CSV
        /// named by its own ConnectionString; otherwise every type reads inFile.
        /// </summary>
        public void GenerateCustomSeries(string sDate, string inFile,string outDir)
        {
            mcsRecord mcsr;
            mcs mItem;
            string concatenatedDef = string.Empty;

            localMktDataOutgoing = outDir;

            System.Data.DataRow[] dt;
            ArrayList aSeriesName = new ArrayList();
            ArrayList aMeta = new ArrayList();
            ArrayList Obs = new ArrayList();

            string s  = string.Empty; 
            string  absSource = string.Empty;
            absSource = inFile;
            RSCSVHelper csv = new RSCSVHelper(CSVProcessingType.OLEDBProcessing);
            foreach (mcsSeriesType m in customSeriesTypes)
            {
                aMeta = new ArrayList();
                Obs = new ArrayList();
                aSeriesName = new ArrayList();
                if (inFile.Length ==0)
                    absSource = m.ConnectionString;

                // Builds FieldName = 'value' with single quotes doubled, so it's becomes 'it''s';
                // FieldName is not bracketed and must be a plain column name.
                dt = csv.CSVtoDataTable(absSource).Select( m.SeriesFilter.FieldName + " = '" +
                                m.SeriesFilter.FieldValue.Replace("'", "''") + "'");

                // When no rows match, no file is written for this type.
                if (dt.Count() > 0)
                {
                    foreach (DataRow r in dt.AsQueryable())
                    {
                        // A new mcs for each row keeps each row's records separate, since aMeta
                        // and Obs hold references to them.
                        mItem = new mcs(m.SeriesTypeName, this);
                        mItem.SeriesName = ReplaceValue(m.SeriesName, r);
                        m.SeriesFileName = mItem.SeriesFileName;
                        // Meta lines come only from the first row of each series name, while every
                        // row adds an Obs line; rows named ES, ES and NQ give two Meta blocks and
                        // three Obs lines.
                        if (!aSeriesName.Contains(mItem.SeriesName))
                        {
                            aSeriesName.Add(mItem.SeriesName);
                            foreach (mcsRecord mcsRec in mItem.metaRecords)
                            {
                                mcsRec.intrumentID = mItem.SeriesName;
                                // MetaAttributesMap needs a key for every meta attribute type of
                                // this series type, or ToString on the missing entry throws.
                                s = m.MetaAttributesMap[mcsRec.attributeType].ToString();
                                mcsRec.attributeValue = ReplaceValue(s, r);
                                aMeta.Add(mcsRec);
                            }
                        }

                        mcsr = mItem.obsRecord;
                        mcsr.instrumentType = mItem.SeriesType;
                        mcsr.intrumentID = mItem.SeriesName;

                        // ObsAttributesMap needs maturity, date and attributeValue keys.
                        mcsr.maturity = ReplaceValue(m.ObsAttributesMap["maturity"].ToString(), r);
                        mcsr.date = ReplaceValue(m.ObsAttributesMap["date"].ToString(), r);
                        mcsr.attributeValue = ReplaceValue(m.ObsAttributesMap["attributeValue"].ToString(), r);

                        Obs.Add(mcsr);
                    }

                    // The name is sDate, client code and series file name, then .gdf, with the
                    // last two lower-cased, so client ABC and file Futures give
                    // <sDate>.abc.futures.gdf; an existing file is overwritten.
                    TextWriter w = new StreamWriter(Path.Combine(localMktDataOutgoing, sDate + "." + clientCode.ToLower() + "." + m.SeriesFileName.ToLower() + ".gdf"));
                    foreach (mcsRecord mcsRec in aMeta)
                    {
                        // Every Meta line is written before any Obs line, as five tab-separated
                        // fields.
                        concatenatedDef = String.Join("\t", new string[] { mcsRec.recordType, mcsRec.instrumentType, mcsRec.intrumentID, mcsRec.attributeType, mcsRec.attributeValue });
                        w.WriteLine(concatenatedDef);
                    }

                    foreach (mcsRecord mcsRec in Obs)
                    {
                        // Obs lines add maturity and date before the value, giving seven fields.
                        concatenatedDef = String.Join("\t", new string[] { mcsRec.recordType, mcsRec.instrumentType, mcsRec.intrumentID,mcsRec.attributeType,mcsRec.maturity,mcsRec.date,mcsRec.attributeValue });
                        w.WriteLine(concatenatedDef);
                    }
                    w.Close();
                }
            }
        }
    }       
}
