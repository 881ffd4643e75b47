using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SOLRETOR.Business.Query;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data.Enums;
using RSTranslator.Output.RM3DOutput;
using RSTranslator.src.Output.LayersConnector;
using RSTranslator.Utils;

namespace RSTranslator.Output.Concretes
{
	/// <summary>
	/// Provides ability to write Reference Data to 'RM3D' file format.
	/// </summary>
	public class RM3DPlainDataFormatter : BaseOutputDataFormatter
	{
		private const string PREDEFINED_XSLT_PATH_FOR_POSITION_NAME = "@@RSR_PREDEFINED_TAG_POSITION_NAME@@";
		private const char RM3D_OUTPUT_FILE_FIELDSEPARATOR = ',';
		private const char RM3D_OUTPUT_FILE_SUBFIELDSEPARATOR = '|';
		private const char RM3D_OUTPUT_FILE_DECIMALSEPARATOR = '.';
		private const string RM3D_OUTPUT_FILE_DATETIME_REPRESENTATION = "yyyyMMdd";
		private const string RM3D_OUTPUT_POSITION_FORMAT = "\"{0}\"";
		private const string RM3D_BELONG_TO_PARENT_SEPARATOR = "@";

		private Dictionary<string, XmlNode> inputXmlNodes;
		private Dictionary<XmlNode, int> dataIndices;

		private IDataReader resultDataReader;
		private StreamWriter outputFileWriter;
		private int writtenRecords;

		/// <summary>
		/// Initializes a new instance of the <see cref="RM3DPlainDataFormatter"/> class for writing formatted data to <see cref="StreamWriter"/> object.
		/// </summary>
		public RM3DPlainDataFormatter( string filename, string exePath )
		{
			PathHelper.EnsurePathExists( filename );

			// FileMode.Create truncates an existing file of the same name.
			var fStream = new FileStream( filename, FileMode.Create, FileAccess.Write );

			inputXmlNodes = null;
			dataIndices = null;

			outputFileWriter = new StreamWriter( fStream );
		}
				
		/// <summary>
		/// Generates header for the RM3D file.
		/// </summary>
		public override void GenerateHeader()
		{
			outputFileWriter.WriteLine( "START-OF-FILE" );
			outputFileWriter.WriteLine( "DATEFORMAT=" + RM3D_OUTPUT_FILE_DATETIME_REPRESENTATION );
			outputFileWriter.WriteLine( "FIELDSEPARATOR=" + RM3D_OUTPUT_FILE_FIELDSEPARATOR );
			outputFileWriter.WriteLine( "SUBFIELDSEPARATOR=" + RM3D_OUTPUT_FILE_SUBFIELDSEPARATOR );
			outputFileWriter.WriteLine( "DECIMALSEPARATOR=" + RM3D_OUTPUT_FILE_DECIMALSEPARATOR );
			// The start and finish times use the current culture's default DateTime format, not
			// the DATEFORMAT declared above.
			outputFileWriter.WriteLine( "TIMESTARTED=" + DateTime.Now );
			outputFileWriter.WriteLine( "START-OF-DATA" );
		}
				
		/// <summary>
		/// Generates footer for the export output file.
		/// </summary>
		public override void Close()
		{
			// The footer is written from Close, so Close must be called after the last
			// WriteQueryResult for the record count to be present.
			GenerateFooter( writtenRecords );

			outputFileWriter.Flush();
			outputFileWriter.Close();
		}

		/// <summary>
		/// Writes given <paramref name="queryInfo"/> result set to RM3D file.
		/// </summary>
		/// <param name="layerType">Type of the data layer from which data was read.</param>
		/// <param name="queryInfo"><see cref="QueryInfo"/> object representing query to be executed.</param>
		/// <param name="dataReader"><see cref="IDataReader"/> object representing query result set to be written.</param>
		/// <param name="idColumnName">Name of the column that contains ID of the record.</param>
		/// <param name="layersConnector"><see cref="LayersConnector"/> object representing the layers connector.</param>
		public override List<string> WriteQueryResult( LayerType layerType, QueryInfo queryInfo, IDataReader dataReader, string idColumnName, LayersConnector layersConnector )
		{			
			base.WriteQueryResult( layerType, queryInfo, dataReader, idColumnName, layersConnector );
			var result = GenerateBody( queryInfo, dataReader );
			// The footer count is the number of returned IDs, not the number of written rows, and
			// only the result of the latest call is kept when this is called more than once.
			writtenRecords = result.Count;

			return result;
		}

		/// <summary>
		/// Generates body of the RM3D file.
		/// </summary>
		/// <param name="queryInfo"><see cref="QueryInfo"/> object for which body is to be generated.</param>
		/// <param name="dataReader"><see cref="IDataReader"/> object to read data from.</param>
		/// <returns>List of exported IDs.</returns>
		private List<string> GenerateBody( QueryInfo queryInfo, IDataReader dataReader )
		{
			dataIndices = PrepareDataIndices( queryInfo, dataReader );
			resultDataReader = dataReader;

			RM3DOutputConfiguration rm3dOutputConfiguration = LoadRML3DOutputConfiguration();

			var exportedItemIDs = new List<string>();

			while ( dataReader.Read() )
			{				
				string fieldMapNodeName = queryInfo.FieldMapNode.Name;
				// The path-to-node map is rebuilt for each row although it depends only on the
				// field map node, since the other methods read it through the field.
				inputXmlNodes = new Dictionary<string, XmlNode>();
				BuildXSLTDictionary( queryInfo.FieldMapNode, inputXmlNodes, fieldMapNodeName );

				string instrumentTypeName;

				// If query name is the same as its internal name, then perhaps this is T0OI, and no internal name is specified in the XSD -> use queryInfo.Name for output
				// to retain backwards compatibility
				if ( queryInfo.Name == queryInfo.InternalName || String.IsNullOrEmpty( queryInfo.InternalName ) )
				{
					instrumentTypeName = queryInfo.Name;
				}
				else
				{
					instrumentTypeName = queryInfo.InternalName;
				}

				RM3DOutputConfigurationInstrumentType instrumentType = rm3dOutputConfiguration.GetInstrumentTypeByPositionName( instrumentTypeName );
				if ( instrumentType == null )
				{
					// The message names the query name even when the lookup used the internal
					// name.
					throw new InvalidDataException( String.Format( "RM3D Formatter: configuration for Instrument Type {0} not found!", queryInfo.Name ) );
				}

				List<RM3DOutputConfigurationItem> instrumentTypeMappingList = instrumentType.Configuration;

				var positionID = 1;
				var stringBuilder = new StringBuilder();

				foreach ( RM3DOutputConfigurationItem configurationItem in instrumentTypeMappingList )
				{
					// Configuration items must be listed in order with position IDs counting 1, 2,
					// 3 and so on; a gap or a repeat stops the whole export with an exception
					// rather than writing a shifted row.
					if ( configurationItem.PositionID != positionID )
					{
						throw new InvalidDataException( String.Format( "Position Index for Output Configuration Item is {0}, but expecting {1}. Check the configuration!", configurationItem.PositionID, positionID ) );
					}

					// A predefined position that yields null or an empty string falls through to
					// the generic mapping for the same item.
					string positionData = GetPredefinedPositionData( queryInfo, configurationItem );

					if ( String.IsNullOrEmpty( positionData ) )
					{
						positionData = GetGenericPositionData( queryInfo, configurationItem );
					}

					stringBuilder.Append( positionData );
					stringBuilder.Append( RM3D_OUTPUT_FILE_FIELDSEPARATOR );
					positionID++;
				}

				// Each position appends a trailing comma, so only the final one is removed; a row
				// for an instrument type with no positions stays empty.
				string formattedRow = CutExcessiveEndCharacter( stringBuilder.ToString(), RM3D_OUTPUT_FILE_FIELDSEPARATOR );

				outputFileWriter.WriteLine( formattedRow );

				int exportedItemID;

				// Only IDs that parse as 32-bit integers are reported; the row is written to the
				// file either way, so the returned list can be shorter than the number of data
				// lines.
				if ( Int32.TryParse( dataReader.GetValue( indexForIDColumn ).ToString(), out exportedItemID ) )
				{
					exportedItemIDs.Add( exportedItemID.ToString() );
				}
			}

			return exportedItemIDs;
		}

		/// <summary>
		/// Generates footer for RM3D file.
		/// </summary>
		/// <param name="recordsCounter">Number of records in the RM3D file.</param>
		private void GenerateFooter( int recordsCounter )
		{
			outputFileWriter.WriteLine( "END-OF-DATA" );
			outputFileWriter.WriteLine( "DATARECORDS=" + recordsCounter );
			outputFileWriter.WriteLine( "TIMEFINISHED=" + DateTime.Now );
			outputFileWriter.WriteLine( "END-OF-FILE" );
		}

		/// <summary>
		/// Gets predefined data. This mean special action is conducted depending on the metadata from rules configuration.
		/// Some positions do not relate to XSLT paths in the source XML, instead these positions are populated with the special values based on the information from reference data query.
		/// </summary>
		/// <param name="queryInfo"><see cref="QueryInfo"/> object representing query being executed.</param>
		/// <param name="outputConfigurationItem"><see cref="RM3DOutputConfigurationItem"/> representing RM3D rule for the position.</param>
		/// <returns>Predefined position value.</returns>
		private string GetPredefinedPositionData( QueryInfo queryInfo, RM3DOutputConfigurationItem outputConfigurationItem )
		{
			// In the nodes with this XSLT path value should be inserted the Name of the bracket
			if ( outputConfigurationItem.XSLTPath == PREDEFINED_XSLT_PATH_FOR_POSITION_NAME )
			{
				if ( outputConfigurationItem.ContainsStaticValue() )
				{
					return QuoteString( outputConfigurationItem.StaticValue );
				}

				// The query name is written without the surrounding quotes that every other
				// position gets.
				return queryInfo.Name;
			}

			return null;
		}

		private string GetGenericPositionData( QueryInfo queryInfo, RM3DOutputConfigurationItem outputConfigurationItem )
		{
			// Paths that are not found in the field map produce a tag default, a static value or
			// an empty quoted field, in that order of preference.
			if ( !inputXmlNodes.ContainsKey( outputConfigurationItem.XSLTPath ) )
			{
				// This seems to simply be something like No NAICS positions in AM reference data
				// has original subnode but not rsr
				// Leave empty the positions where the XPaths are not inside the ReferenceData.
				return GetUnmappedNodePositionData( outputConfigurationItem );
			}

			// A static value wins over subfields and unary tag rules whenever the path is present.
			if ( outputConfigurationItem.ContainsStaticValue() )
			{
				return QuoteString( outputConfigurationItem.StaticValue );
			}

			if ( outputConfigurationItem.ContainsSubfields() )
			{
				return QuoteString( GetSubfieldsPositionData( queryInfo, outputConfigurationItem ) );
			}

			if ( outputConfigurationItem.ContainsUnaryTagRules() )
			{
				return QuoteString( GetUnaryTagsPositionData( outputConfigurationItem ) );
			}

			XmlNode node = inputXmlNodes[ outputConfigurationItem.XSLTPath ];
			return QuoteString( GetDataForXMLNode( node ) );
		}

		/// <summary>
		/// Gets data for position where XSLT path from configuration is not found in the reference data.
		/// </summary>
		/// <param name="outputConfigurationItem"><see cref="RM3DOutputConfigurationItem"/> representing rule for the position.</param>
		/// <returns></returns>
		private string GetUnmappedNodePositionData( RM3DOutputConfigurationItem outputConfigurationItem )
		{
			// Consider that the configuration has an XSLT path that is not mapped in ReferenceData.
			if ( outputConfigurationItem.ContainsUnaryTagRules() )
			{
				return QuoteString( GetDefaultValueForUnaryTag( outputConfigurationItem, String.Empty ) );
			}

			if ( outputConfigurationItem.ContainsStaticValue() )
			{
				return QuoteString( outputConfigurationItem.StaticValue );
			}


			return String.Format( RM3D_OUTPUT_POSITION_FORMAT, String.Empty );
		}

		/// <summary>
		/// Gets subfields (pipe-delimited) position data.
		/// Compound data positions now allow 'compound' data elements as well as normal data elements. 
		/// To double quote each pipe-delimited subfield
		/// To accommodate multiple data types in the same position
		/// 
		/// Subsequent pipe-delimited subfields exist to provide additional subfield information which is related to the data in the first pipe-delimited subfield.
		/// For example, (indexes in the example below are only 
		/// 
		/// a) position 55 (replicate) will have data from XSLT 'GR/GR46/GR46.1' (maturity date for instrument groups) 
		/// and then a pipe-delimited subfield (subfield equivalent). 
		/// So the first subfield on position 55 would be gk_date (predefined)

		/// b) position 193 (replicate) will have data from GR/GR49/GR49.1 or (Fixed Coupon indicator for instrument groups) 
		/// and then a pipe-delimited subfield (subfield equivalent). 
		/// So the first subfield on position 193 would be gt_value (component from GR49 and GR50 combined in one position)
		/// 
		/// c) position 223 (replicate) will have data from GR66.1 (Country of last Pricing/Level 3 Source) 
		/// and then a pipe-delimited subfield (subfield equivalent)
		/// In the above example, each pipe-delimited subfield would provide additional subfield data - in this case 'GR66.3' (Country of last Pricing/Level 3 Source Type and Category) 
		/// and the 'GR66.1' and 'GR66.3' values would be pipe-delimited.
		/// </summary>
		/// <param name="queryInfo"><see cref="QueryInfo"/> object representing query being executed.</param>
		/// <param name="outputConfigurationItem"><see cref="RM3DOutputConfigurationItem"/> representing RM3D rule for the position.</param>
		/// <returns></returns>
		private string GetSubfieldsPositionData( QueryInfo queryInfo, RM3DOutputConfigurationItem outputConfigurationItem )
		{
			var stringBuilder = new StringBuilder();

			XmlNode node = inputXmlNodes[ outputConfigurationItem.XSLTPath ];
			string nodeName = node.Name;

			var subfieldNodes = new Dictionary<string, List<XmlNode>>();
			ProcessAttributes( node, outputConfigurationItem.XSLTPath, subfieldNodes );

			foreach ( XmlNode childNode in node.ChildNodes )
			{
				GetSubfieldsPositionDataRecursive( childNode, nodeName, outputConfigurationItem, subfieldNodes );
			}

			string firstSubfieldValue = null;
			if ( inputXmlNodes.ContainsKey( outputConfigurationItem.XSLTPath ) )
			{
				XmlNode firstSubfieldNode = inputXmlNodes[ outputConfigurationItem.XSLTPath ];
				bool isDataObtained = false;
				firstSubfieldValue = GetDataForXMLNode( firstSubfieldNode, out isDataObtained );

				if ( !isDataObtained )
				{
					firstSubfieldValue = null;
				}
			}

			var xNodePathes = new List<KeyValuePair<string, List<XmlNode>>>();
			var xSubfieldSeparators = new Dictionary<string, char>();

			foreach ( RM3DSubfieldConfigurationItem subfieldConfiguration in outputConfigurationItem.Subfields )
			{
				string subfieldXSLTPath = subfieldConfiguration.SubfieldXSLTPath;

				if ( !subfieldNodes.ContainsKey( subfieldXSLTPath ) )
				{
					xNodePathes.Add( new KeyValuePair<string, List<XmlNode>>( subfieldXSLTPath, null ) );
					xSubfieldSeparators.Add( subfieldXSLTPath, outputConfigurationItem.GetCustomSeparator( subfieldXSLTPath, RM3D_OUTPUT_FILE_SUBFIELDSEPARATOR ) );
				}
				else
				{
					List<XmlNode> xmlNode = subfieldNodes[ subfieldXSLTPath ];

					xNodePathes.Add( new KeyValuePair<string, List<XmlNode>>( subfieldXSLTPath, xmlNode ) );
					xSubfieldSeparators.Add( subfieldXSLTPath, outputConfigurationItem.GetCustomSeparator( subfieldXSLTPath, RM3D_OUTPUT_FILE_SUBFIELDSEPARATOR ) );
				}
			}

			// The value of the position's own node leads the subfield list, followed by a pipe,
			// only when the node has a reader column; otherwise the position starts directly with
			// the first group.
			if ( firstSubfieldValue != null )
			{
				stringBuilder.Append( firstSubfieldValue );
				stringBuilder.Append( RM3D_OUTPUT_FILE_SUBFIELDSEPARATOR );
			}

			int hHasCOunt = 0;

			if ( xNodePathes.Count > 0 )
			{
				// The first subfield path sets how many groups are written; later paths are
				// indexed by the same group number, so a later path with fewer matched nodes than
				// the first leaves its slot empty in the extra groups. A missing first path still yields one group.
				hHasCOunt = xNodePathes[ 0 ].Value == null ? 1 : xNodePathes[ 0 ].Value.Count;
			}

			for ( int currentNode = 0; currentNode < hHasCOunt; currentNode++ )
			{
				for ( int xNodeIdx = 0; xNodeIdx < xNodePathes.Count; xNodeIdx++ )
				{
					if ( xNodePathes[ xNodeIdx ].Value != null )
					{
						// A path that matched no nodes leaves an empty slot, but its separator is
						// still written so the subfield columns stay aligned.
						if ( currentNode < xNodePathes[ xNodeIdx ].Value.Count && xNodePathes[ xNodeIdx ].Value[ currentNode ] != null )
						{
							XmlNode xNode = GetXMLNodeBySubfieldPath( xNodePathes[ xNodeIdx ].Key, xNodePathes[ xNodeIdx ].Value[ currentNode ] );
							stringBuilder.Append( GetDataForXMLNode( xNode ) );
						}
					}

					// Separators go between subfield paths only, never after the last path of a
					// group; each separator is the one configured for the path before it,
					// defaulting to the pipe.
					if ( xNodeIdx != xNodePathes.Count - 1 )
					{
						stringBuilder.Append( xSubfieldSeparators[ xNodePathes[ xNodeIdx ].Key ] );
					}
				}

				// Every group, including the last, ends with a pipe, so a position with two groups
				// of paths A and B comes out as "a1|b1|a2|b2|" with the trailing pipe kept inside
				// the quotes.
				stringBuilder.Append( RM3D_OUTPUT_FILE_SUBFIELDSEPARATOR );
			}

			return stringBuilder.ToString();
		}

		//To support Multiple Extraction Fields from Same xml Node, instead of the XML Tag Name, the XSLTPath should have the Attribute Name. Added check in condition to get attribute value.
		private XmlNode GetXMLNodeBySubfieldPath( string subfieldXSLTPath, XmlNode subfieldNode )
		{
			// A path such as "GR/GR46@code" reads the attribute "code" from the collected node
			// instead of the node itself.
			int AttributeIndex = subfieldXSLTPath.IndexOf( RM3D_BELONG_TO_PARENT_SEPARATOR );

			if ( AttributeIndex == -1 )
			{
				return subfieldNode;
			}
			else
			{
				string attributeKey = subfieldXSLTPath.Substring( AttributeIndex + 1 );
				return subfieldNode.Attributes[ attributeKey ];
			}
		}

		private void ProcessAttributes( XmlNode nodeToTakeAttributesFrom, string nodeXSLTPath, Dictionary<string, List<XmlNode>> subfieldNodes )
		{
			if ( nodeToTakeAttributesFrom.Attributes == null )
			{
				return;
			}

			foreach ( XmlNode attribute in nodeToTakeAttributesFrom.Attributes )
			{
				// Attribute keys are built as path, "@", attribute name, matching the form
				// GetXMLNodeBySubfieldPath splits on.
				string key = string.Format( "{0}{1}{2}", nodeXSLTPath, RM3D_BELONG_TO_PARENT_SEPARATOR, attribute.Name );

				if ( !subfieldNodes.ContainsKey( key ) )
				{
					subfieldNodes.Add( key, new List<XmlNode>() );
				}

				subfieldNodes[ key ].Add( nodeToTakeAttributesFrom );
			}
		}

		private void GetSubfieldsPositionDataRecursive( XmlNode parentNode, string terminatingNodeText, RM3DOutputConfigurationItem outputConfigurationItem, Dictionary<string, List<XmlNode>> subfieldNodes )
		{
			string nodeXSLTPath = PathHelper.BuildXSLTPathForNode( parentNode, terminatingNodeText );

			if ( outputConfigurationItem.HasSubfieldNode( nodeXSLTPath ) )
			{
				if ( !subfieldNodes.ContainsKey( nodeXSLTPath ) )
				{
					subfieldNodes.Add( nodeXSLTPath, new List<XmlNode>() );
				}

				subfieldNodes[ nodeXSLTPath ].Add( parentNode );
			}

			ProcessAttributes( parentNode, nodeXSLTPath, subfieldNodes );

			foreach ( XmlNode childNode in parentNode.ChildNodes )
			{
				if ( childNode is XmlElement )
				{
					GetSubfieldsPositionDataRecursive( childNode, terminatingNodeText, outputConfigurationItem, subfieldNodes );
				}
			}
		}

		/// <summary>
		/// Gets data for position, configured to host unary tags.
		/// Some unary element like FlagCode, ROI, etc.
		/// </summary>
		/// <param name="outputConfigurationItem"><see cref="RM3DOutputConfigurationItem"/> representing RM3D rule for the position.</param>
		/// <returns>Unary tags position data.</returns>
		private string GetUnaryTagsPositionData( RM3DOutputConfigurationItem outputConfigurationItem )
		{
			XmlNode node = inputXmlNodes[ outputConfigurationItem.XSLTPath ];

			bool isDataObtained = false;
			string nodeValue = GetDataForXMLNode( node, out isDataObtained );

			if ( !isDataObtained )
			{
				// With no reader column for the node, the tag name itself, or its first child
				// element's name, stands in as the value to match against the rules.
				nodeValue = GetNodeValueForUnaryTag( outputConfigurationItem, node );
			}

			// Tag names are matched case-insensitively and the first matching rule is used; with
			// no match the raw node value is written.
			var rmlTagRules = outputConfigurationItem.UnaryTagRules.Where( unaryTagRule => unaryTagRule.TagName.ToLower() == nodeValue.ToLower() );

			if ( rmlTagRules == null || rmlTagRules.Count() == 0 )
			{
				return nodeValue;
			}

			return rmlTagRules.First().TagValue;
		}

		private string GetNodeValueForUnaryTag( RM3DOutputConfigurationItem outputConfigurationItem, XmlNode node )
		{
			if ( !outputConfigurationItem.ContainsUnaryTagRules() )
			{
				return string.Empty;
			}

			switch ( outputConfigurationItem.UnaryTagsPosition )
			{
				case UnaryTagsPositions.ThisNode:
					return node.Name;

				case UnaryTagsPositions.ChildNodes:
					if ( node.FirstChild != null && node.FirstChild is XmlElement )
					{
						// Here we need to return Name of the first child (i.e. are of type XmlElement)...
						return node.FirstChild.Name;
					}
					else
					{
						return string.Empty;
					}
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Gets default value for unary tag. Default value is defined by <see cref="RM3DUnaryTagRuleConfigurationItem"/> object for which TagName is empty.
		/// </summary>
		/// <param name="outputConfigurationItem"><see cref="RM3DOutputConfigurationItem"/> containing collection of <see cref="RM3DUnaryTagRuleConfigurationItem"/> objects.</param>
		/// <param name="defaultValue">Value to be returned if corresponding <see cref="RM3DUnaryTagRuleConfigurationItem"/> object is not found.</param>
		/// <returns>Default value for unary tag.</returns>
		private string GetDefaultValueForUnaryTag( RM3DOutputConfigurationItem outputConfigurationItem, string defaultValue )
		{
			if ( !outputConfigurationItem.ContainsUnaryTagRules() )
			{
				return defaultValue;
			}

			// A rule with an empty tag name acts as the default for positions whose path is
			// absent.
			var rmlTagRules = outputConfigurationItem.UnaryTagRules.Where( unaryTagRule => String.IsNullOrEmpty( unaryTagRule.TagName ) );

			if ( rmlTagRules == null || rmlTagRules.Count() == 0 )
			{
				return defaultValue;
			}

			return rmlTagRules.First().TagValue;
		}

		private string GetDataForXMLNode( XmlNode node )
		{
			bool isDataObtained = false;
			return GetDataForXMLNode( node, out isDataObtained );
		}

		/// <summary>
		/// Gets the data for xml node, output bool param signifies whether the data was successfully obtained
		/// </summary>
		/// <param name="node"></param>
		/// <param name="isDataObtained"></param>
		/// <returns></returns>
		private string GetDataForXMLNode( XmlNode node, out bool isDataObtained )
		{
			// Nodes with no reader column, such as attributes, give an empty string and report no
			// data, which callers use to choose fallbacks.
			if ( !dataIndices.ContainsKey( node ) )
			{
				// This happens in the case of attributes, if there isn't any tv:ReferenceData in the input file
				isDataObtained = false;
				return String.Empty;
			}

			int ordinalNumber = dataIndices[ node ];
			Type dataType = resultDataReader.GetFieldType( ordinalNumber );
			object dataValue = resultDataReader.GetValue( ordinalNumber );

			isDataObtained = true;
			return ApplyDataFormatting( dataType, dataValue );
		}

		/// <summary>
		/// Applies common RM3D data formatting.
		/// </summary>
		/// <param name="dataType">Data type.</param>
		/// <param name="dataValue">Data value.</param>
		/// <returns>Formatted data.</returns>
		private string ApplyDataFormatting( Type dataType, Object dataValue )
		{
			// A database null has no DateTime or number form and so is written through its
			// ToString result.
			string result = dataValue.ToString();

			if ( dataValue is DateTime )
			{
				result = ( (DateTime) dataValue ).ToString( RM3D_OUTPUT_FILE_DATETIME_REPRESENTATION );
			}

			if ( dataType == typeof ( decimal ) || dataType == typeof ( float ) || dataType == typeof ( double ) )
			{
				// Fixed-point separator keeps decimals as "1234.5" regardless of the machine
				// culture; only the decimal separator is overridden.
				result = String.Format( new NumberFormatInfo { NumberDecimalSeparator = RM3D_OUTPUT_FILE_DECIMALSEPARATOR.ToString() }, "{0}", dataValue );
			}

			return result;
		}

		/// <summary>
		/// Returns string with double quotes to both sides.
		/// </summary>
		/// <param name="inputString">String to be quoted.</param>
		/// <returns>String with double quotes at both sides.</returns>
		private string QuoteString( string inputString )
		{
			return string.Format( RM3D_OUTPUT_POSITION_FORMAT, inputString );
		}

		private RM3DOutputConfiguration LoadRML3DOutputConfiguration()
		{
			RM3DOutputConfiguration result = null;

			string rm3dConfigurationPath = AppDataPathHelper.AttachCommonAppDataFolderToSettings( ConfigurationManager.AppSettings[ "RM3D_Output_Configuration" ] );


			using ( Stream reader = File.Open( rm3dConfigurationPath, FileMode.Open, FileAccess.Read ) )
			{
				var serializer = new XmlSerializer( typeof ( RM3DOutputConfiguration ) );
				result = (RM3DOutputConfiguration) serializer.Deserialize( reader );
			}

			if ( !InternalConfigurationValidation( result ) )
			{
				throw new Exception( "Error in " + rm3dConfigurationPath + ", wrong XSLTPath or PositionID." );
			}

			return result;
		}

		private bool InternalConfigurationValidation( RM3DOutputConfiguration configuration )
		{
			foreach ( RM3DOutputConfigurationInstrumentType instrumentType in configuration.InstrumentTypes )
			{
				var nonEmptyXSLTPaths = new HashSet<string>();

				for ( int configurationIdx = 0; configurationIdx < instrumentType.Configuration.Count; configurationIdx++ )
				{
					bool isDuplicated = false;

					// Empty XSLT paths may repeat; only non-empty paths must be unique within an
					// instrument type, because the map is keyed by path.
					if ( !String.IsNullOrEmpty( instrumentType.Configuration[ configurationIdx ].XSLTPath ) )
					{
						int count = nonEmptyXSLTPaths.Count;
						nonEmptyXSLTPaths.Add( instrumentType.Configuration[ configurationIdx ].XSLTPath );
						isDuplicated = nonEmptyXSLTPaths.Count == count;
					}

					// Item N in the list must carry position ID N, the same rule GenerateBody
					// checks while writing.
					if ( instrumentType.Configuration[ configurationIdx ].PositionID != ( configurationIdx + 1 ) || isDuplicated )
					{
						return false;
					}
				}
			}

			return true;
		}

		private void BuildXSLTDictionary( XmlNode parentNode, Dictionary<string, XmlNode> inputXmlNodes, string nodeToStopXSLTPathBuildingName )
		{
			if ( parentNode is XmlElement )
			{
				string xsltPath = PathHelper.BuildXSLTPathForNode( parentNode, nodeToStopXSLTPathBuildingName );

				// When two elements build the same path, the first in document order is kept, so
				// repeated elements map only their first occurrence.
				if ( !String.IsNullOrEmpty( xsltPath ) && !inputXmlNodes.ContainsKey( xsltPath ) )
				{
					inputXmlNodes.Add( xsltPath, parentNode );
				}
			}

			foreach ( object childNode in parentNode.ChildNodes )
			{
				if ( childNode is XmlElement )
				{
					BuildXSLTDictionary( (XmlNode) childNode, inputXmlNodes, nodeToStopXSLTPathBuildingName );
				}
			}
		}

		/// <summary>
		/// Cuts excessive end character if it has been encountered in the end of the string (i.e. ABC,DEF, => ABC,DEF).
		/// </summary>
		/// <param name="data">Data to be validated.</param>
		/// <param name="excessiveChar">Character.</param>
		/// <returns>Trimmed data.</returns>
		private string CutExcessiveEndCharacter( string data, char excessiveChar )
		{
			if ( data == null || data.Length == 0 )
			{
				return data;
			}

			if ( data[ data.Length - 1 ] == excessiveChar )
			{
				return data.Remove( data.Length - 1, 1 );
			}

			return data;
		}
	}
}
