/*
 * Classifies rows of a position log DataTable for a translation step. Issue patterns are read from
 * a CSV into static collections, each with a compiled regex. enrichPositionLogDataTable loads
 * these patterns, adds nine SOLRETOR columns, and then ProcessDataTable sets each row's status and
 * confidence from its status level and proxy text. It also splits the issue message into up to
 * five details and maps the whole message to an issue through findIssue. The pattern list, its
 * duplicate index and the lookup cache are static, so every instance shares them and patterns
 * build up across loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MidaDor
{
    public class SOLRETORIssue
    {
        public int IssueID { get; set; }

        public string Issue { get; set; }

        public SOLRETORIssue(int id, string name)
        {
            IssueID = id;
            Issue = name;
        }
    }

    /// <summary>
    /// One pattern-to-issue entry. Regex is set only when compileRegex is true, and findIssue calls
    /// Regex.IsMatch, so entries placed in lstIssueMap need it set, as CSVtoHT_IssueMap does.
    /// </summary>
    public class SOLRETORIssueMap
    {
        public int IssueID { get; set; }

        public string Issue { get; set; }

        public string IssuePattern { get; set; }

        public System.Text.RegularExpressions.Regex Regex { get; set; }

        public SOLRETORIssueMap(string pattern, int id, string name, bool compileRegex = false)
        {
            IssuePattern = pattern;
            IssueID = id;
            Issue = name;

            if (compileRegex)
            {
                Regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Compiled);
            }
        }
    }

    public class RMMonitor
    {
        /// <summary>
        /// Pattern text mapped to its load position, used to skip a pattern that is already loaded.
        /// Because it is static, a pattern loaded in an earlier call is skipped in every later one.
        /// </summary>
        private static Hashtable htIssueMap = new Hashtable();
        /// <summary>
        /// Patterns in CSV order; findIssue stops at the first regex that matches, so earlier rows
        /// take priority.
        /// </summary>
        private static List<SOLRETORIssueMap> lstIssueMap = new List<SOLRETORIssueMap>();
        /// <summary>
        /// Maps each exact message to its lookup result, including the unknown entry, so repeated
        /// messages skip the regex scan.
        /// </summary>
        private static Dictionary<string, SOLRETORIssueMap> issueCache = new Dictionary<string, SOLRETORIssueMap>();

        /// <summary>
        /// Maps a process and issue to a confidence from 0 to 1. Only RM_TRANSLATION has entries:
        /// PROXY_TO_CASH is 0.2, ERROR and WARN are 0.0, and any other pair returns the default
        /// 1.0.
        /// </summary>
        public double getConfidenceLevel(string mnProcess, string mnIssue)
        {
            // Default to 100% confident     

            Double confLevel = 1.0;

            if (mnProcess.Equals("RM_TRANSLATION"))
            {

                if (mnIssue.Equals("PROXY_TO_CASH"))
                {
                    confLevel = 0.2;
                }
                else if (mnIssue.Equals("ERROR"))
                {
                    confLevel = 0.0;
                }
                else if (mnIssue.Equals("WARN"))
                {
                    confLevel = 0.0;
                }
                else if (mnIssue.Equals("VALIDATED"))
                {
                    confLevel = 1.0;
                }
            }
          
            return confLevel;
        }

        /// <summary>
        /// First checks the cache for the exact string, then tries each pattern in order. IsMatch
        /// finds a match anywhere in the message unless the pattern is anchored. A message with no
        /// match gets a new entry with ID -1 and that entry is cached.
        /// </summary>
        public SOLRETORIssueMap findIssue(string issue)
        {
            if (issueCache.Keys.Contains(issue))
                return issueCache[issue];

            foreach (var issueMap in lstIssueMap)
            {
                if (issueMap.Regex.IsMatch(issue))
                {
                    issueCache[issue] = issueMap;
                    return issueMap;
                }
            }

            var dummyIssue = new SOLRETORIssueMap("", -1, "Unkown Issue Type", false);
            issueCache[issue] = dummyIssue;

            return dummyIssue;
        }

        /// <summary>
        /// 
        /// Function to get issue Key with passed Issue
        /// </summary>
        /// <param name="issue"></param>
        /// <returns></returns>
        public string getIssueKey(string issue)
        {
            return findIssue(issue).IssueID.ToString();

        }

        public SOLRETORIssueMap getIssueMap(string issue)
        {
            return findIssue(issue);
        }

        public string getIssueType(string issue)
        {
            return findIssue(issue).Issue;

        }

        /// <summary>
        /// This will populate array list with Issue Map from CSV file
        /// </summary>
        /// <param name="csvSource"></param>
        /// <returns>Array List with Issue Map</returns>
        public ArrayList CSVtoArrayList_IssueMap(string csvSource)
        {
            // Skips the header line and any line with fewer than three comma-separated fields. The
            // entries are built without a Regex and are only returned, not added to the shared
            // list. Because the ID is parsed as a short, an ID outside that range or a non-numeric
            // ID throws.
            ArrayList alIssues = new ArrayList();

            string line = string.Empty;
            using (StreamReader sr = new StreamReader(csvSource))
            {
                sr.ReadLine();
                while ((line = sr.ReadLine()) != null)
                {
                    string[] stringSplits = line.Split(',');
                    if (stringSplits.Length > 2)
                    {
                        SOLRETORIssueMap issueItem = new SOLRETORIssueMap(stringSplits[0], short.Parse(stringSplits[1]), stringSplits[2]);
                        alIssues.Add(issueItem);
                    }
                }
            }
            return alIssues;
        }

        public void CSVtoHT_IssueMap(string csvSource)
        {
            using (FileStream stream = new FileStream(csvSource, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                CSVtoHT_IssueMap(stream);
        }

        /// <summary>
        /// The count starts at 0 on each call, so the value stored for a new pattern is its
        /// position among the patterns added in this call.
        /// </summary>
        public void CSVtoHT_IssueMap(Stream stream)
        {
            var line = string.Empty;

            // Disposing the StreamReader also closes the stream passed in.
            using (var sr = new StreamReader(stream))
            {
                // Discards the header row.
                sr.ReadLine();

                int count = 0;

                while ((line = sr.ReadLine()) != null)
                {
                    var fields = line.Split(',');

                    if (fields.Length > 2)
                    {
                        if (!htIssueMap.ContainsKey(fields[0]))
                        {
                            htIssueMap.Add(fields[0], count);
                            count++;

                            // int.Parse throws FormatException on a non-numeric ID;
                            // enrichPositionLogDataTable wraps that error.
                            lstIssueMap.Add(new SOLRETORIssueMap(fields[0], int.Parse(fields[1]), fields[2], true));
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Loads the patterns before adding any columns, so a failed load leaves the table
        /// unchanged. The table must not already contain these column names, or Columns.Add throws
        /// DuplicateNameException. The new columns have no type given, so they default to string,
        /// and a confidence such as 0.2 is stored as text.
        /// </summary>
        public void enrichPositionLogDataTable(DataTable dataTable, string rmMode, Stream issuesMapStream)
        {
            DataColumn solretorStatus = new DataColumn("SOLRETOR_Status");
            DataColumn solretorIssueID = new DataColumn("SOLRETOR_IssueID");
            DataColumn solretorIssue = new DataColumn("SOLRETOR_Issue");
            DataColumn solretorConfLevelRMTranslate = new DataColumn("SOLRETOR_ConfLevel_RMTranslate");
            DataColumn solretorIssueDetail1 = new DataColumn("SOLRETOR_IssueDetail1");
            DataColumn solretorIssueDetail2 = new DataColumn("SOLRETOR_IssueDetail2");
            DataColumn solretorIssueDetail3 = new DataColumn("SOLRETOR_IssueDetail3");
            DataColumn solretorIssueDetail4 = new DataColumn("SOLRETOR_IssueDetail4");
            DataColumn solretorIssueDetail5 = new DataColumn("SOLRETOR_IssueDetail5");

            try
            {
                CSVtoHT_IssueMap(issuesMapStream);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw new Exception("Exception reading issues into array: " + ex.Message);
            }

            DataColumn[] solretorStatusCols = { solretorStatus, solretorIssueID, solretorIssue, solretorConfLevelRMTranslate, solretorIssueDetail1, solretorIssueDetail2, solretorIssueDetail3, solretorIssueDetail4, solretorIssueDetail5 };

            foreach (DataColumn colItem in solretorStatusCols)
            {
                dataTable.Columns.Add(colItem);
            }

            ProcessDataTable(dataTable.AsEnumerable(), rmMode);
        }

        /// <summary>
        /// Copies the input to a list and yields consecutive slices of it; for example, 10 items
        /// with chunkSize 4 give slices of 4, 4 and 2. chunkSize must be positive, or the loop
        /// never advances.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> ToChunks<T>(IEnumerable<T> enumerable, int chunkSize)
        {
            int itemsReturned = 0;
            var list = enumerable.ToList();
            int count = list.Count;
            while (itemsReturned < count)
            {
                int currentChunkSize = Math.Min(chunkSize, count - itemsReturned);
                yield return list.GetRange(itemsReturned, currentChunkSize);
                itemsReturned += currentChunkSize;
            }
        }

        /// <summary>
        /// Returns tables with fewer than 10 rows unchanged. Otherwise the chunk size is a quarter
        /// of the row count, so 10 rows give a chunk size of 2 and five chunks, each handled by its
        /// own task. SetMaxThreads changes the thread pool limit for the whole process.
        /// </summary>
        private DataTable ProcessDataTableWithThreads(DataTable dataTable, string rmMode)
        {
            if (dataTable.Rows.Count < 10)          // Threading isn't worth it for small tables
                return dataTable;

            int chunkSize = dataTable.Rows.Count / 4;
            var groupSplit = ToChunks(dataTable.AsEnumerable(), chunkSize);
            var tasks = new List<Task>();

            ThreadPool.SetMaxThreads(4, 4);

            foreach (var group in groupSplit)
            {
                tasks.Add(Task.Factory.StartNew(() =>
                {
                    lock (group)
                    {
                        ProcessDataTable(group.AsEnumerable(), rmMode);

                    }
                }));
            }

            Task.WaitAll(tasks.ToArray());
            return ConvertToDataTable<DataTable>(groupSplit);
        }

        private DataTable ConvertToDataTable<TSource>(IEnumerable<IEnumerable<DataRow>> source)
        {
            var props = typeof(IEnumerable<DataRow>).GetProperties();
            var dt = new DataTable();
            dt.Columns.AddRange(props.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());
            source.ToList().ForEach(i =>
                dt.Rows.Add(props.Select(p => p.GetValue(i, null)).ToArray()));
            return dt;
        }

        /// <summary>
        /// RML4 tables (Rml4Helper) name the columns HldStatus, ResolutionMessage and ProxyMessage.
        /// The cache is cleared per pass so lookups reflect the currently loaded patterns.
        /// </summary>
        private void ProcessDataTable(IEnumerable<DataRow> dataTableRows, string rmMode)
        {
            // Column names used for any mode other than RML4. Every row must have these columns,
            // or the indexer throws ArgumentException.
            var statusLevelColName = "Status Level";
            var issueMessageColName = "Issue Message";
            var proxyMessageColName = "Proxy Message";

            if (rmMode == "RML4")
            {
                statusLevelColName = "HldStatus";
                issueMessageColName = "ResolutionMessage";
                proxyMessageColName = "ProxyMessage";
            }

            issueCache.Clear();

            string[] splitDataTableResults;
            string dataRm = string.Empty;

            foreach (DataRow row in dataTableRows)
            {
                // Defaults for a clean row; the status checks below only overwrite them.
                row["SOLRETOR_Status"] = "SUCCESS";
                row["SOLRETOR_ConfLevel_RMTranslate"] = 1;

                dataRm = row[issueMessageColName].ToString();
                splitDataTableResults = dataRm.Split('~');

                // ERROR is tested first, so a status level containing both ERROR and WARN is
                // treated as a failure with confidence 0.0.
                if (row[statusLevelColName].ToString().Contains("ERROR"))
                {
                    row["SOLRETOR_Status"] = "FAILURE";
                    row["SOLRETOR_ConfLevel_RMTranslate"] = getConfidenceLevel("RM_TRANSLATION", "ERROR");
                }
                else if (row[statusLevelColName].ToString().Contains("WARN"))
                {
                    // The proxy text is upper-cased, so either phrase matches in any letter case
                    // and turns the warning into a failure with confidence 0.2.
                    if (row[proxyMessageColName].ToString().ToUpper().Contains("PROXIED TO CASH") ||
                        row[proxyMessageColName].ToString().ToUpper().Contains("PROXY TO CASH"))
                    {
                        row["SOLRETOR_Status"] = "FAILURE";
                        row["SOLRETOR_ConfLevel_RMTranslate"] = getConfidenceLevel("RM_TRANSLATION", "PROXY_TO_CASH");
                    }
                    else
                    {
                        row["SOLRETOR_Status"] = "WARNING";
                        row["SOLRETOR_ConfLevel_RMTranslate"] = getConfidenceLevel("RM_TRANSLATION", "WARN");
                    }
                }

                // An empty message leaves the detail columns empty. Otherwise, for example,
                // "A~B~C" fills Detail1 to Detail3, and any parts after the fifth are dropped.
                if (dataRm.ToString().Length > 0)
                {
                    row["SOLRETOR_IssueDetail1"] = splitDataTableResults[0];
                    if (splitDataTableResults.Length > 1)
                        row["SOLRETOR_IssueDetail2"] = splitDataTableResults[1];
                    if (splitDataTableResults.Length > 2)
                        row["SOLRETOR_IssueDetail3"] = splitDataTableResults[2];
                    if (splitDataTableResults.Length > 3)
                        row["SOLRETOR_IssueDetail4"] = splitDataTableResults[3];
                    if (splitDataTableResults.Length > 4)
                        row["SOLRETOR_IssueDetail5"] = splitDataTableResults[4];
                }
                // Looks up the whole message, including an empty one, so every row gets an issue
                // ID and name, which is -1 when nothing matches.
                var solretorIssue = findIssue(dataRm);
                row["SOLRETOR_IssueID"] = solretorIssue.IssueID;
                row["SOLRETOR_Issue"] = solretorIssue.Issue;
            }
        }

        /// <summary>
        /// Finds the issues CSV in a fixed folder under the common application data path, falling
        /// back to the current directory, and throws FileNotFoundException if neither file exists.
        /// The stream opened here is closed when the other overload's reader is disposed.
        /// </summary>
        public void enrichPositionLogDataTable(DataTable dataTable, string rmMode)
        {
            string appSettingsFilePath = string.Empty;
            string csvSource = string.Empty;

            // Read issues CSV 
            try
            {
                // The path is built with backslash separators.
                appSettingsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\SelvoTia\Configuration\SOLRETORIssuesMap.csv";

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new FileNotFoundException();
            }

            // The common application data copy takes precedence over a file with the same name in
            // the working directory.
            csvSource = File.Exists(appSettingsFilePath) ? appSettingsFilePath : Environment.CurrentDirectory.ToString() + @"\SOLRETORIssuesMap.csv";

            if (!File.Exists(csvSource))
            {
                throw new FileNotFoundException();
            }

            enrichPositionLogDataTable(dataTable, rmMode, new FileStream(csvSource, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }
    }
}
