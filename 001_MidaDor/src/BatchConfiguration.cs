/*
 * Describes a batch of table transformations that is read from and written to XML with
 * XmlSerializer. Load builds a BatchConfiguration and its list of command objects, whose concrete
 * types come from the XmlInclude list on the base class. The helper and holidays path are not
 * serialized, so Init has to run after Load and before any command's Invoke; it hands the same
 * RSCSVHelper and path to every command. Each command's Invoke takes one DataTable and returns the
 * table produced by a single RSCSVHelper operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace MidaDor {
    public class BatchConfiguration {
        /// <summary>
        /// Set only by Init; XmlIgnore keeps it out of the XML, so it is null right after Load.
        /// </summary>
        [XmlIgnore]
        protected RSCSVHelper CsvHelper;

        [XmlIgnore]
        public string HolidaysPath { get; protected set; }

        [XmlAttribute]
        public string InputFile { get; set; }

        [XmlAttribute]
        public string OutputFile { get; set; }

        /// <summary>
        /// With XmlElement on the list, each command is written as a repeated Configuration element
        /// directly under the root, and xsi:type names its derived class.
        /// </summary>
        [XmlElement]
        public List<BatchCommandBase> Configuration { get; set; }

        public BatchConfiguration() {
            // Configuration starts as an empty list, so Init's ForEach also works on an object
            // that has no commands.
            Configuration = new List<BatchCommandBase>();
        }

        /// <summary>
        /// The returned object has no helper or holidays path, and neither do its commands, until
        /// Init is called on it.
        /// </summary>
        public static BatchConfiguration Load(string path) {
            using(TextReader reader = new StreamReader(path)) {
                XmlSerializer serializer = new XmlSerializer(typeof(BatchConfiguration));
                BatchConfiguration config = serializer.Deserialize(reader) as BatchConfiguration;
                reader.Close();
                return config;
            }
        }

        public static void Save(string path, BatchConfiguration configuration) {
            using (TextWriter writer = new StreamWriter(path)) {
                XmlSerializer serializer = new XmlSerializer(typeof(BatchConfiguration));
                serializer.Serialize(writer, configuration);
                writer.Close();
            }
        }

        /// <summary>
        /// Pushes the helper and path into every command already in Configuration; commands added
        /// to the list afterwards do not receive them.
        /// </summary>
        public void Init(RSCSVHelper csvHelper, string holidaysPath) {
            this.CsvHelper = csvHelper;
            this.HolidaysPath = holidaysPath;
            this.Configuration.ForEach(o => o.Init(csvHelper, holidaysPath));
        }
    }

    /// <summary>
    /// The serializer recognizes only the derived command types listed here, so a new command class
    /// needs its own XmlInclude before it can be loaded from or saved to XML.
    /// </summary>
    [XmlInclude(typeof(LookUpCommand))]
    [XmlInclude(typeof(AddColumnCommand))]
    [XmlInclude(typeof(ConcatenateColumnsCommand))]
    [XmlInclude(typeof(UnionFilesCommand))]
    [XmlInclude(typeof(GroupDataCommand))]
    [XmlInclude(typeof(SelectDataCommand))]
    [XmlInclude(typeof(FilterDataCommand))]
    public abstract class BatchCommandBase {
        [XmlIgnore]
        protected RSCSVHelper csvHelper;
        [XmlIgnore]
        protected string holidaysPath;

        /// <summary>
        /// Each command returns the table from its helper call; whether source itself is changed
        /// depends on that helper.
        /// </summary>
        public abstract DataTable Invoke(DataTable source);

        public void Init(RSCSVHelper csvHelper, string holidaysPath) {
            this.csvHelper = csvHelper;
            this.holidaysPath = holidaysPath;
        }
    }

	public class LookUpCommand : BatchCommandBase {
		
		[XmlAttribute]
		public string LookupFile { get; set; }
		
		[XmlAttribute]
		public string LookupCol { get; set; }
		
		[XmlAttribute]
		public string ColumnName { get; set; }
		
		[XmlAttribute]
		public string Delim { get; set; }
		
		[XmlAttribute]
		public string Prefix { get; set; }
		
		public LookUpCommand() {
            LookupFile = string.Empty;
            LookupCol = string.Empty;
            Delim = ",";
            Prefix = string.Empty;
            ColumnName = string.Empty;
		}

		/// <summary>
		/// Reads the lookup CSV again on every Invoke and passes it, with the source table and its
		/// name, to the helper's lookup.
		/// </summary>
		public override DataTable Invoke(DataTable source) {
            DataTable lkUpTable = csvHelper.CSVtoDataTable(LookupFile);
            return csvHelper.lookupDataByColToTable(source, lkUpTable, LookupCol, ColumnName, Prefix, source.TableName);
		}
	}

	public class AddColumnCommand : BatchCommandBase {
	
		[XmlAttribute]
		public string ColumnName { get; set; }
		
		[XmlAttribute]
		public string ColumnValue { get; set; }
		
		public AddColumnCommand() {
            ColumnName = string.Empty;
            ColumnValue = string.Empty;
		}

		public override DataTable Invoke(DataTable source) {
            string colVal = ColumnValue;
            // These four tokens are replaced by a business date in yyyyMMdd form, counted from the
            // current time with holidays taken from holidaysPath; any other value is added as a
            // literal. For T_2, Substring(2) is "2", so AddBusinessDays(-2) steps back two
            // business days, while T_LBD calls LatestBusinessDay instead.
            if (colVal == "T_0" || colVal == "T_1" || colVal == "T_2" || colVal == "T_LBD") {
                XDateTime t = new XDateTime(DateTime.Now.ToString(), XDateTimeType.Business);
                System.Collections.Hashtable hashHolidays = null;
                // The holiday file is read again on each Invoke that uses a token.
                hashHolidays = csvHelper.CSVtoHashtable(this.holidaysPath);
                t.Holidays = hashHolidays;
                if (colVal == "T_LBD") {
                    t.LatestBusinessDay();
                } else {
                    short offset = 0;
                    // Reached only for T_0, T_1 and T_2, so the parse yields 0, 1 or 2.
                    short.TryParse(colVal.Substring(2), out offset);
                    t.AddBusinessDays((short)(0 - offset));
                }
                colVal = t.Date.ToString("yyyyMMdd");
            }
            return csvHelper.addCol(source, ColumnName, colVal);
        }
	}

	public class ConcatenateColumnsCommand : BatchCommandBase {
	
		[XmlAttribute]
		public string ColumnList { get; set; }
		
		[XmlAttribute]
		public string ColumnName { get; set; }
		
		[XmlAttribute]
		public string ColumnDelimeter { get; set; }
		
		public ConcatenateColumnsCommand() {
            ColumnList = string.Empty;
            ColumnName = string.Empty;
            ColumnDelimeter = string.Empty;
		}

		public override DataTable Invoke(DataTable source) {
            return csvHelper.concatenateCols(source, ColumnList, ColumnName, ColumnDelimeter);
        }
	}

	public class UnionFilesCommand : BatchCommandBase {
        [XmlAttribute]
		public string FileToMerge { get; set; }
        
		public UnionFilesCommand() {
            FileToMerge = string.Empty;
        }

		public override DataTable Invoke(DataTable source) {
            // FixNamesWithDots runs on the merged file's table only, before the union with source.
            DataTable unionedTable = csvHelper.CSVtoDataTable(FileToMerge);
            csvHelper.FixNamesWithDots(unionedTable);
            return csvHelper.unionFiles(source, unionedTable); 
		}
	}
	public class GroupDataCommand : BatchCommandBase {
	
		[XmlAttribute]
		public string ColumnName { get; set; }
		
		public GroupDataCommand() {
            ColumnName = string.Empty;
		}

		public override DataTable Invoke(DataTable source) {
            // The third argument is always the literal "Count".
            return csvHelper.groupDataByCol(source, ColumnName, "Count"); 
		}        
	}

	public class SelectDataCommand : BatchCommandBase {
	
		[XmlAttribute]
		public string FieldList { get; set; }
		
		[XmlAttribute]
		public string Delimeter { get; set; }
		
		public SelectDataCommand() {
            FieldList = string.Empty;
            Delimeter = ",";
		}

		public override DataTable Invoke(DataTable source) {
            return csvHelper.selectCols(source, FieldList, Delimeter);
        }
	}

	public class FilterDataCommand : BatchCommandBase {
	
		[XmlAttribute]
		public string FilterColumn { get; set; }
		
		[XmlAttribute]
		public string FilterCriteria { get; set; }
		
		public FilterDataCommand() {
            FilterColumn = string.Empty;
            FilterCriteria = string.Empty;
        }

		public override DataTable Invoke(DataTable source) {
            return csvHelper.filterDataByCol(source, FilterColumn, FilterCriteria);
		}
	}
}
