/*
 * Fetches a limited preview of source rows for a layer as a DataTable. With filtering off, it asks
 * the layer's input storage for distinct rows of its active table. With filtering on, it builds
 * QueryData from the position XML through LayerQueryBuilder, turns the global and position filters
 * into one filter string, and reads the selected columns through a DataReader. Most failures come
 * back as a null table with a message in errorMessage rather than as an exception; the reader is
 * created in the constructor and released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common;
using SOLRETOR.Common.DataReader;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.Query
{
    public class SourceDataProvider: IDisposable
    {
        public bool FilteringEnabled { get; private set; }

        public SourceDataProvider(StateLayer layer, bool filteringEnabled)
        {
            reader = new DataReader();
            this.layer = layer;
            FilteringEnabled = filteringEnabled;
        }

        public DataTable GetSourceTable(string postionTypeXmlPresentation, 
            List<string> columnNames, int rowsLimit, 
            ref string errorMessage)
        {
            errorMessage = String.Empty;

            if (!FilteringEnabled)
                return layer.InputDataStorage.GetContentOfDistinctTable(layer.InputDataStorage.ActiveTableName, columnNames, rowsLimit);

            QueryData queryData;

               // Any exception from building the query data, including the bare exceptions thrown
               // by GetQueryData, becomes the error message and a null result.
               try
                {
                    queryData = GetQueryData(postionTypeXmlPresentation);
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return null;
                }

            // Null here means the XML was null or empty, which GetQueryData returns as null
            // instead of throwing.
            if (queryData.IsNull())
            {
                errorMessage = EmptyDataMessage;
                return null;
            }

            // Filter errors that LayerQueryBuilder recorded for dropped positions are joined one
            // per line, and any such error fails the whole request.
            errorMessage = String.Join(Environment.NewLine, queryData.FilteringErrors);
            if(!String.IsNullOrEmpty(errorMessage))
                return null;

            // GetFiletersString is called outside the try above, so its exception for more than
            // one position query propagates to the caller.
            var filters = GetFiletersString(queryData);
            var connParams = new ConnectionParams(layer.GetPathToDataSource(), 
                                ConnectionParams.GetConnectionType(layer.LayerConfiguration.InputSourceDataType));

            return GetSourceTable(connParams, filters, columnNames, rowsLimit, ref errorMessage);
        }

        public DataTable GetSourceTable(ConnectionParams connParams, string filtersString, List<string> columnNames, int rowsLimit, ref string errorMessage)
        {
            errorMessage = String.Empty;

            return GetDataTableAccordingFilters(columnNames, filtersString, rowsLimit, connParams, ref errorMessage);
        }

        public void Dispose()
        {
            if(reader.IsNull())
                return;

            reader.Dispose();
        }
        /// <summary>
        /// Column names are wrapped with EmbraceColumnName and joined with a comma and space. An
        /// empty result table is reported as EmptyDataMessage with a null result, as is any
        /// exception from initialising or reading.
        /// </summary>
        private DataTable GetDataTableAccordingFilters(List<string> columnNames, string filtersString, int rowsLimit, 
            ConnectionParams connParams, ref string errorMessage)
        {
            var embracedColumnNames = new List<string>();
            foreach (var item in columnNames)
            {
                embracedColumnNames.Add(item.EmbraceColumnName());
            }
            var valueString = String.Join(", ", embracedColumnNames);

            DataTable result = null;
            try
            {
                reader.Init(connParams);
                var data = reader.ExecuteReader(reader.TableName, filtersString, valueString, rowsLimit);

                result = new DataTable();
                result.Load(data);

                if (result.Rows.Count == 0)
                {
                    errorMessage = EmptyDataMessage;
                    return null;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
            return result;
        }

        private QueryData GetQueryData(string postionTypeXmlPresentation)
        {
            // A null or empty XML string yields null without touching the file system.
            if (String.IsNullOrEmpty(postionTypeXmlPresentation))
                return null;
             
            var builder = new LayerQueryBuilder();

            // Try to find tha executable
            var locationExe = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);

            // The builder needs the path of EXECUTABLE_NAME in the entry assembly's folder. If
            // that file is absent, a bare Exception is thrown and reaches the catch in
            // GetSourceTable.
            var filesWithTargetName = Directory.GetFiles(locationExe, EXECUTABLE_NAME); 

            if (filesWithTargetName.Count() == 0) throw new Exception();

            var exe = Path.Combine(locationExe, EXECUTABLE_NAME);

            // The XML text is passed directly as the configuration, and the layer's connection
            // string overrides the XML one when it is non-empty; messages go to a DummyLogBuilder,
            // not to the caller.
            var queryData = builder.Configure(layer.LayerType,
                postionTypeXmlPresentation,
                layer.LayerConfiguration.ConnectionString,
                exe,  new DummyLogBuilder());

            if (queryData.IsNull()) throw new Exception();

            return queryData;
        }
        /// <summary>
        /// Joins the global filter and the single position filter with AND: global G and position P
        /// give "G AND P", only P gives "P", and neither gives an empty string. More than one
        /// position query throws. Double quotes in the result are then turned into single quotes.
        /// </summary>
        private string GetFiletersString(QueryData queryData)
        {
            if (queryData.IsNull()) return string.Empty;

            string result = string.Empty;

            string globalFilters = queryData.globalFilterExpression != null && queryData.globalFilterExpression.Tokens.Count > 0 ? queryData.globalFilterExpression.ToString() : string.Empty;
            if (!String.IsNullOrEmpty(globalFilters))
                result = globalFilters;

            if (queryData.queryDict.Keys.Count > 1)
                throw new Exception();

            var queryFilter = queryData.queryDict.Keys.Count > 0 ? queryData.queryDict.First().Value.FilterExpression.ToString() : string.Empty;

            if (!String.IsNullOrEmpty(queryFilter))
            {
                if (!String.IsNullOrEmpty(globalFilters))
                    result += " AND ";
                result += queryFilter;
            }
            result = result.Replace("\"", "'"); // escape double quotes if any
            return result;
        }

        private SOLRETOR.Business.StateLayers.StateLayer layer;
        DataReader reader;

        private const string EXECUTABLE_NAME = "RSTranslator.exe";
        private const string EmptyDataMessage = "No data currently matches selected mapping rule filter.";

    }
}
