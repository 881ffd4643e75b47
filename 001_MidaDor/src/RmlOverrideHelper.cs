/*
 * Turns override files into RMLOverride records and writes those records into XML position
 * elements. getRMLOverridesFromCSV picks a parser by overrideFileType. Each parser splits lines on
 * commas, warns on the console and skips any line with the wrong field count, and fills the tag
 * group, list item and pairs in its own layout. getRMLOverridesFromDB reads one-pair records from
 * the command selectRMLOverrides. The add methods write a record's pairs under an XElement, with
 * createMissingNode building missing paths first. filterRMLOverrides keeps one instrument's
 * records through the shared iKey field.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data.SqlClient;
using System.Xml.XPath;
using System.Xml.Linq;
using System.IO;

namespace MidaDor {
	/// <summary>
	/// Default is pinned to 1, so SinkSchedule is 2 and the members run through SyntheticCDOIssuer
	/// at 8.
	/// </summary>
	public enum overrideFileType {
		Default	= 1,
		SinkSchedule,
		CashFlow,
		CashFlowNotional,
		PutCallSchedule,
		SecTrancheCollat,
		SyntheticCDO,
		SyntheticCDOIssuer
	}

	public class RmlOverrideHelper {
		/// <summary>
		/// Holds the key from the latest filterRMLOverrides call, and matchInstrument compares
		/// against it.
		/// </summary>
		private string iKey;

		/// <summary>
		/// CashFlow and CashFlowNotional share one parser that differs only in the tag group
		/// passed. The two synthetic CDO types differ only in the doIssuer flag. A value with no
		/// case returns null, not an empty array.
		/// </summary>
		public RMLOverride[] getRMLOverridesFromCSV(overrideFileType ofType, string path) {
			RMLOverride[] rmlo = null;
			
			//	verify format specification for each file type
			switch( ofType ) {
				case( overrideFileType.Default ) :			rmlo = getRMLOverridesFromCSV_Default( path );			break;	
				case( overrideFileType.CashFlow ) :			rmlo = getRMLOverridesFromCSV_CashFlow( path, "cashFlows" );			break;
				case( overrideFileType.CashFlowNotional ) :	rmlo = getRMLOverridesFromCSV_CashFlow( path, "cashFlowsNotional" );			break;
				case( overrideFileType.SinkSchedule ):		rmlo = getRMLOverridesFromCSV_SinkSchedule( path );		break;
				case( overrideFileType.PutCallSchedule ):	rmlo = getRMLOverridesFromCSV_PutCallSchedule( path );	break;	
				case( overrideFileType.SecTrancheCollat ):	rmlo = getRMLOverridesFromCSV_SecTrancheCollat( path );	break;	
				case( overrideFileType.SyntheticCDO ):		rmlo = getRMLOverridesFromCSV_SyntheticCdoCollat( path, false );	break;	
				case( overrideFileType.SyntheticCDOIssuer ):	rmlo = getRMLOverridesFromCSV_SyntheticCdoCollat( path, true );	break;	
			}

			return rmlo;
		}

		/// <summary>
		/// Each line must have 12 fields: key, tag group, operation, list item, then four
		/// name/value pairs. With numOverrides 4, expectedNumElements is 4 + 8 = 12. Pair i reads
		/// fields 2i+4 and 2i+5, so pair 3 takes fields 10 and 11. No header is skipped, so a
		/// header line with another field count only draws a warning.
		/// </summary>
		public RMLOverride[] getRMLOverridesFromCSV_Default(string path){
			string line;
			int numOverrides = 4;
			int expectedNumElements = 4 + (numOverrides * 2);
			ArrayList alOverrides = new ArrayList();

			using( TextReader tr = new StreamReader(path)){ 
				while ( (line = tr.ReadLine() ) != null){
					string[] delimitedLine = line.Split(',');

					//	verify / validate format of Default CSV Overrides
					if( delimitedLine.Length == expectedNumElements ){
						RMLOverride rmlo = new RMLOverride();
						rmlo.InstrumentKey = delimitedLine[0].ToString();
						rmlo.TagGroup = delimitedLine[1].ToString();
						rmlo.Operation = delimitedLine[2].ToString();
						rmlo.ListItem = delimitedLine[3].ToString();
						// overridePair is a struct, so the array elements below are assigned in
						// place; each starts with null key and value.
						rmlo.overridePairs = new overridePair[numOverrides];
						
						for( int i = 0 ; i < numOverrides ; i++){
							rmlo.overridePairs[i].tagKey = delimitedLine[(2 *i)+4].ToString() ;
							rmlo.overridePairs[i].tagValue = delimitedLine[(2 *i)+5].ToString();
						}

						//	add Override record
						alOverrides.Add( rmlo );
					}else {
						Console.WriteLine("Warning: getRMLOverridesFromCSV_Default - wrong number of fields in Override record: " + line);
						Console.WriteLine("Expected: overrideKey,TagGroup,Operation,ListItem,TagName1,TagValue1,TagName2,TagValue2,TagName3,TagValue3,TagName4,TagValue4");
					}
				}
			}

			//	return arraylist as RMLOverride[]
			return (RMLOverride[])alOverrides.ToArray( typeof(RMLOverride) );
		}

		/// <summary>
		/// Lines need exactly key, sink date and amount. The tag group and list item are fixed, and
		/// Operation stays null.
		/// </summary>
		public RMLOverride[] getRMLOverridesFromCSV_SinkSchedule(string path){
			string line;
			int numOverrides = 2;
			int expectedNumElements = 3;

			ArrayList alOverrides = new ArrayList();

			using( TextReader tr = new StreamReader(path)){ 
				while ( (line = tr.ReadLine() ) != null){
					string[] delimitedLine = line.Split(',');

					//	verify / validate format of Sinking Schedule CSV Overrides
					if( delimitedLine.Length == expectedNumElements ){
						RMLOverride rmlo = new RMLOverride();
						rmlo.InstrumentKey = delimitedLine[0].ToString();
						rmlo.TagGroup = "sinkingFundProvisions/sinkSchedule";
						rmlo.ListItem = "sink";
						rmlo.overridePairs = new overridePair[numOverrides];

						rmlo.overridePairs[0].tagKey = "sinkDate/explicitDate";
						rmlo.overridePairs[0].tagValue = delimitedLine[1].ToString();

						rmlo.overridePairs[1].tagKey = "sinkAmount";
						rmlo.overridePairs[1].tagValue = delimitedLine[2].ToString();

						//	add Override record
						alOverrides.Add( rmlo );
					}else {
						Console.WriteLine("Warning: getRMLOverridesFromCSV_SinkSchedule - wrong number of fields in Override record: " + line);
						Console.WriteLine("Expected: overrideKey,sinkDate,sinkAmount");
					}
				}
			}

			//	return arraylist as RMLOverride[]
			return (RMLOverride[])alOverrides.ToArray( typeof(RMLOverride) );
		}

		public RMLOverride[] getRMLOverridesFromCSV_PutCallSchedule(string path){
			string line;
			int numOverrides = 2;
			int expectedNumElements = 4;

			ArrayList alOverrides = new ArrayList();

			using( TextReader tr = new StreamReader(path)){ 
				while ( (line = tr.ReadLine() ) != null){
					string[] delimitedLine = line.Split(',');

					//	verify / validate format of Put/Call Schedule CSV Overrides
					if( delimitedLine.Length == expectedNumElements ){
						RMLOverride rmlo = new RMLOverride();
						// Put or Call is matched without regard to case. Any other word leaves
						// TagGroup null, yet the record is still added.
						if( delimitedLine[1].ToUpper().Equals("CALL") ){
							rmlo.TagGroup = "callProvisions/optionSchedule";
						}
						if( delimitedLine[1].ToUpper().Equals("PUT") ){
							rmlo.TagGroup = "putProvisions/optionSchedule";
						}
						rmlo.InstrumentKey = delimitedLine[0].ToString();
						rmlo.ListItem = "strike";
						rmlo.overridePairs = new overridePair[numOverrides];

						rmlo.overridePairs[0].tagKey = "strikeDate/explicitDate";
						rmlo.overridePairs[0].tagValue = delimitedLine[2].ToString();

						rmlo.overridePairs[1].tagKey = "strikePrice";
						rmlo.overridePairs[1].tagValue = delimitedLine[3].ToString();

						//	add Override record
						alOverrides.Add( rmlo );
					}else {
						Console.WriteLine("Warning: getRMLOverridesFromCSV_PutCallSchedule - wrong number of fields in Override record: " + line);
						Console.WriteLine("Expected: overrideKey,'Put'|'Call',strikeDate,strikePrice");
					}
				}
			}

			//	return arraylist as RMLOverride[]
			return (RMLOverride[])alOverrides.ToArray( typeof(RMLOverride) );
		}

		/// <summary>
		/// Skips one header line, then expects key, currency, date, amount and discount curve.
		/// Pairs are stored as maturityDate, currency, notional, discountCurve, so index 2 is the
		/// notional that addRmlCashFlowsNotional scales.
		/// </summary>
		public RMLOverride[] getRMLOverridesFromCSV_CashFlow(string path, string tagGroup){
			string line;
			int numOverrides = 4;
			int expectedNumElements = 5;
			ArrayList alOverrides = new ArrayList();

			using( TextReader tr = new StreamReader(path)){ 
				line = tr.ReadLine();				// 1 line header
				while ( (line = tr.ReadLine() ) != null){
					string[] delimitedLine = line.Split(',');
					//	verify / validate format of CashFlow CSV Overrides
					if( delimitedLine.Length == expectedNumElements ){
						RMLOverride rmlo = new RMLOverride();
						rmlo.InstrumentKey = delimitedLine[0].ToString();
						rmlo.TagGroup = tagGroup;
						rmlo.ListItem = "flow";
						rmlo.overridePairs = new overridePair[numOverrides];
						
						rmlo.overridePairs[0].tagKey = "maturityDate";
						rmlo.overridePairs[0].tagValue = delimitedLine[2].ToString();
						rmlo.overridePairs[1].tagKey = "currency";
						rmlo.overridePairs[1].tagValue = delimitedLine[1].ToString();
						rmlo.overridePairs[2].tagKey = "notional";
						rmlo.overridePairs[2].tagValue = delimitedLine[3].ToString();
						rmlo.overridePairs[3].tagKey = "discountCurve";
						rmlo.overridePairs[3].tagValue = delimitedLine[4].ToString();
						
						//	add Override record
						alOverrides.Add( rmlo );
					}else {
						Console.WriteLine("Warning: getRMLOverridesFromCSV_CashFlow - wrong number of fields in Override record: " + line);
						Console.WriteLine("Expected: overrideKey,Currency,CashFlowDate,CashflowAmount,DiscountCurve");
					}
				}
			}
		
			//	return arraylist as RMLOverride[]
			return (RMLOverride[])alOverrides.ToArray( typeof(RMLOverride) ) ;
		}

		public RMLOverride[] getRMLOverridesFromCSV_SecTrancheCollat(string path){
			string line;
			ArrayList alOverrides = new ArrayList();

			using( TextReader tr = new StreamReader(path)){ 
				line = tr.ReadLine();				// 1 line header
				while ( (line = tr.ReadLine() ) != null){
					string[] delimitedLine = line.Split(',');
					int csvLength = delimitedLine.Length;
					// Two fixed pairs come first, so the count is the file's pairs plus 2. For
					// example, 5 fields give (5-1)/2+2 = 4, and fields 1-2 and 3-4 land in slots 2
					// and 3.
					int numOverrides = (csvLength - 1) / 2 + 2;

					//	verify / validate format of Securitized Tranche Collateral CSV Overrides
					if( (csvLength - 1) % 2 == 0 ){
						RMLOverride rmlo = new RMLOverride();
						rmlo.InstrumentKey = delimitedLine[0].ToString();
						rmlo.TagGroup = "rmlFieldListCollat";
						rmlo.Operation = "xml";
						rmlo.ListItem = "rmlField";
						rmlo.overridePairs = new overridePair[numOverrides];
						rmlo.overridePairs[0].tagKey = "rmlFieldName";
						rmlo.overridePairs[0].tagValue = "securitizedTrancheDetails/collateralRepaymentForecastOverrideList";
						// Slot 1 gets a key but no value. addRmlFieldListCollat matches on slot 0
						// and reads file pairs from index 2.
						rmlo.overridePairs[1].tagKey = "rmlFieldValue";
						for( int i = 0; i < (numOverrides - 2); i++){
							rmlo.overridePairs[i+2].tagKey = delimitedLine[(2 * i) + 1].ToString();
							rmlo.overridePairs[i+2].tagValue = delimitedLine[(2 * i) + 2].ToString();
						}
						
						//	add Override record
						alOverrides.Add( rmlo );
					}else {
						Console.WriteLine("Warning: getRMLOverridesFromCSV_SecTrancheCollat - wrong number of fields in Override record: " + line);
						Console.WriteLine("Expected: overrideKey,key1,value1,key2,value2,....");
					}
				}
			}
	
			//	return arraylist as RMLOverride[]
			return (RMLOverride[])alOverrides.ToArray( typeof(RMLOverride) );
		}

		public RMLOverride[] getRMLOverridesFromCSV_SyntheticCdoCollat(string path, bool doIssuer){
			string line;
			ArrayList alOverrides = new ArrayList();

			using( TextReader tr = new StreamReader(path)){ 
				line = tr.ReadLine();				// 1 line header
				while ( (line= tr.ReadLine() ) != null){
					string[] delimitedLine = line.Split(',');
					int csvLength = delimitedLine.Length;
					// There are no fixed pairs here, so 7 fields give (7-1)/2 = 3 pairs.
					// addRmlSynthticCdoCollat reads indices up to 6, so it needs lines of at least
					// 15 fields.
					int numOverrides = (csvLength - 1) / 2;

					//	verify / validate format of Synthetic CDO Collateral CSV Overrides
					if( (csvLength - 1) % 2 == 0 ){
						RMLOverride rmlo = new RMLOverride();
						rmlo.InstrumentKey = delimitedLine[0].ToString();
						if( doIssuer ){
							rmlo.TagGroup = "syntheticCdoCollatIssuer";
						}else{
							rmlo.TagGroup = "syntheticCdoCollat";
						}
						rmlo.overridePairs = new overridePair[numOverrides];
						for( int i = 0; i < numOverrides; i++){
							rmlo.overridePairs[i].tagKey = delimitedLine[(2 * i) + 1].ToString();
							rmlo.overridePairs[i].tagValue = delimitedLine[(2 * i) + 2].ToString();
						}
						
						//	add Override record
						alOverrides.Add( rmlo );
					}else {
						Console.WriteLine("Warning: getRMLOverridesFromCSV_SyntheticCdoCollat - wrong number of fields in Override record: " + line);
						Console.WriteLine("Expected: overrideKey,key1,value1,key2,value2,....");
					}
				}
			}
			//	return arraylist as RMLOverride[]
			return (RMLOverride[])alOverrides.ToArray( typeof(RMLOverride) );
		}

		/// <summary>
		/// Each row becomes a record with exactly one pair. Columns 0 to 4 are key, tag group,
		/// operation, tag key and tag value, and ListItem stays null. A NULL column becomes an
		/// empty string through DBNull.ToString.
		/// </summary>
		public RMLOverride[] getRMLOverridesFromDB(string connectionString){
			SqlConnection myConnection = new SqlConnection(connectionString);
			SqlCommand myCommand = new SqlCommand("selectRMLOverrides", myConnection);

			myConnection.Open();

			ArrayList alOverrides = new ArrayList();
			SqlDataReader myReader = myCommand.ExecuteReader();
	
			while( myReader.Read() ) {
				RMLOverride rmlo = new RMLOverride();
				rmlo.InstrumentKey = myReader.GetValue(0).ToString();
				rmlo.TagGroup = myReader.GetValue(1).ToString();
				rmlo.Operation = myReader.GetValue(2).ToString();
				rmlo.overridePairs = new overridePair[1];
				rmlo.overridePairs[0].tagKey = myReader.GetValue(3).ToString();
				rmlo.overridePairs[0].tagValue = myReader.GetValue(4).ToString();
				alOverrides.Add(rmlo);
			}

			myReader.Close();
			myConnection.Close();

			return (RMLOverride[])alOverrides.ToArray( typeof(RMLOverride) );
		}

		/// <summary>
		/// Reuses or creates the tagGroup path, then appends a new ListItem element with op set to
		/// Operation. A null Operation adds no op attribute. Pair 0 is always written and pair 1
		/// only when its key is not blank, so the record needs at least two pairs.
		/// </summary>
		public void addRmlFieldList(XElement pos, RMLOverride r, string tagGroup){
			XElement rmlFieldList =  createMissingNode( pos, tagGroup );
			XElement rmlField = new XElement( r.ListItem );
			rmlField.SetAttributeValue( "op", r.Operation );
			
			addRmlTag( rmlField, r.overridePairs[0].tagValue, r.overridePairs[0].tagKey );
			if( !string.IsNullOrWhiteSpace( r.overridePairs[1].tagKey ) ){
				addRmlTag( rmlField, r.overridePairs[1].tagValue, r.overridePairs[1].tagKey );
			}

			rmlFieldList.Add( rmlField );
		}

		/// <summary>
		/// Makes sure some rmlField under rmlFieldList holds pair 0 as a child element. Then, for
		/// every element whose descendant matches pair 0's name and value, it appends a
		/// collateralRepaymentForecastOverride built from pairs 2 onward. Repeated records for one
		/// field name add further overrides to that field, not new fields.
		/// </summary>
		public void addRmlFieldListCollat(XElement pos, RMLOverride r, string tagGroup){
			XElement rmlFieldList = createMissingNode( pos, "rmlFieldList" );
			if( (from node in rmlFieldList.Elements().Descendants()
				where node.Name.LocalName.Equals( r.overridePairs[0].tagKey ) &&
					node.Value.Equals( r.overridePairs[0].tagValue )
				select node
				).Count() == 0
			){
				//	if node name/value pair doesn't exist, create it
				XElement rmlField = new XElement( "rmlField" );
				rmlField.SetAttributeValue( "op", "xml" );
				rmlField.Add( new XElement( r.overridePairs[ 0 ].tagKey, r.overridePairs[0].tagValue ) );
				rmlFieldList.Add( rmlField );
			}

			//	find rmlField nodes holding the name/value pair
			foreach( XElement myNode in from node in rmlFieldList.Elements().Descendants()
			 	where node.Name.LocalName.Equals( r.overridePairs[0].tagKey ) &&
			        node.Value.Equals( r.overridePairs[0].tagValue )
			    select node
			    into node1
			    select node1.Parent
			 ){
				// The variable is reused to hold the rmlFieldValue child of the matched element.
				rmlFieldList = createMissingNode( myNode, "rmlFieldValue" );
				XElement collateralRepaymentForecastOverride = new XElement( "collateralRepaymentForecastOverride" );
				rmlFieldList.Add( collateralRepaymentForecastOverride );
				XElement myTag;
				for( int i = 2; i < r.overridePairs.Length; i++ ){
					// A key containing Units turns the value into the name of an empty child
					// element, not text. Key xUnits with value Y gives <xUnits><Y/></xUnits>. The
					// value must therefore be a valid XML name, or the XElement constructor
					// throws.
					if( r.overridePairs[i].tagKey.Contains( "Units" )){
						myTag = new XElement( r.overridePairs[ i ].tagKey );
						myTag.Add( new XElement( r.overridePairs[ i ].tagValue ) );
					}else {
						myTag = new XElement( r.overridePairs[ i ].tagKey, r.overridePairs[i].tagValue );
					}
					collateralRepaymentForecastOverride.Add( myTag );
				}
			}
		}

		/// <summary>
		/// Writes all four pairs into a new ListItem element under tagGroup. This needs the
		/// four-pair layout made by the cash-flow parser.
		/// </summary>
		public void addRmlCashflows(XElement pos, RMLOverride r, string tagGroup){
			XElement cashFlows =  createMissingNode( pos, tagGroup );
			XElement flow = new XElement( r.ListItem );
			addRmlTag( flow, r.overridePairs[0].tagValue, r.overridePairs[0].tagKey );
			addRmlTag( flow, r.overridePairs[1].tagValue, r.overridePairs[1].tagKey );
			addRmlTag( flow, r.overridePairs[2].tagValue, r.overridePairs[2].tagKey );
			addRmlTag( flow, r.overridePairs[3].tagValue, r.overridePairs[3].tagKey );

			cashFlows.Add( flow );
		}

		/// <summary>
		/// Temporarily replaces pair 2 with the position's rs_notional times the file value, writes
		/// the flow, then restores the file value. The record can then be applied to other
		/// positions unchanged. For example, rs_notional 1000000 and a file value of 0.25 give
		/// 250000. pos must have an rs_notional child that parses as a double.
		/// </summary>
		public void addRmlCashFlowsNotional(XElement pos, RMLOverride r, string tagGroup){
			string localNotional = r.overridePairs[2].tagValue;
			double notional = double.Parse(pos.Element("rs_notional").Value);
			notional *= double.Parse(r.overridePairs[2].tagValue);
			r.overridePairs[2].tagValue = notional.ToString();
			addRmlCashflows( pos, r, tagGroup );
			r.overridePairs[2].tagValue = localNotional;
		}

		/// <summary>
		/// Builds a cdsInfo under cdsInfoList from pairs 1, 2 and 5 (inside cdsSpreadCurveModel),
		/// pair 4 (inside maturity) and pair 6. With doIssuer it also appends an issuer holding
		/// pair 3 and the same three spread-curve tags. Pair 0 is not written. Every call appends
		/// new elements, so repeating a record duplicates them.
		/// </summary>
		public void addRmlSynthticCdoCollat(XElement pos, RMLOverride r, bool doIssuer){
			string path = "calibratedModel/syntheticCDOModel/cdsInfoList";
			XElement posCreate = createMissingNode( pos, path );

			XElement cdsInfo = new XElement( "cdsInfo" );
			XElement obligorDefaultModel = new XElement( "obligorDefaultModel" );

			XElement cdsSpreadCurveModel = new XElement( "cdsSpreadCurveModel" );
			addRmlTag( cdsSpreadCurveModel, r.overridePairs[1].tagValue, r.overridePairs[1].tagKey ); 
			addRmlTag( cdsSpreadCurveModel, r.overridePairs[2].tagValue, r.overridePairs[2].tagKey ); 
			addRmlTag( cdsSpreadCurveModel, r.overridePairs[5].tagValue, r.overridePairs[5].tagKey ); 
			obligorDefaultModel.Add( cdsSpreadCurveModel );
			cdsInfo.Add( obligorDefaultModel );

			
			XElement maturity = new XElement( "maturity" );
			addRmlTag( maturity, r.overridePairs[4].tagValue, r.overridePairs[4].tagKey ); 
			cdsInfo.Add( maturity );

			addRmlTag( cdsInfo, r.overridePairs[6].tagValue, r.overridePairs[6].tagKey ); 

			posCreate.Add( cdsInfo );

			if( doIssuer ){
				path = "calibratedModel/syntheticCDOModel/mappingMethod/expectedTrancheLoss/issuerList";
				XElement posCreate1 = createMissingNode( pos, path );

				XElement issuer = new XElement( "issuer" );
				addRmlTag( issuer, r.overridePairs[3].tagValue, r.overridePairs[3].tagKey ); 

				cdsSpreadCurveModel = new XElement( "cdsSpreadCurveModel" );
				addRmlTag( cdsSpreadCurveModel, r.overridePairs[1].tagValue, r.overridePairs[1].tagKey ); 
				addRmlTag( cdsSpreadCurveModel, r.overridePairs[2].tagValue, r.overridePairs[2].tagKey ); 
				addRmlTag( cdsSpreadCurveModel, r.overridePairs[5].tagValue, r.overridePairs[5].tagKey ); 
				issuer.Add( cdsSpreadCurveModel );

				posCreate1.Add( issuer );
			}
		}

		/// <summary>
		/// If an element under tagGroup already has a child named pair 0's key with pair 0's value,
		/// pair 1 is set on each such parent. Otherwise a new ListItem element with both pairs is
		/// appended. This way repeated records update the same list entry rather than adding
		/// duplicates.
		/// </summary>
		public void addRmlTagGroupElement(XElement pos, RMLOverride r, string tagGroup){
			XElement blah =  createMissingNode( pos, tagGroup );

			var nodeLabels =
			    from node in blah.Elements().Descendants()
			    where node.Name.LocalName.Equals( r.overridePairs[0].tagKey ) &&
			        node.Value.Equals( r.overridePairs[0].tagValue )
			    select node;

			if( nodeLabels.Count()>0){
				foreach (var nodeLabel in nodeLabels){
					var node = nodeLabel.Parent;
					addRmlTag( node, r.overridePairs[1].tagValue, r.overridePairs[1].tagKey );
				}
			}else{
				XElement mySwap = new XElement( r.ListItem );
				addRmlTag( mySwap, r.overridePairs[0].tagValue, r.overridePairs[0].tagKey );
				addRmlTag( mySwap, r.overridePairs[1].tagValue, r.overridePairs[1].tagKey );
				blah.Add( mySwap );
			}
		}
	
		/// <summary>
		/// Walks or creates the tagKey path under pos and sets its text. An empty tagValue leaves
		/// an existing value in place and a newly created node empty.
		/// </summary>
		public void addRmlTag(XElement pos, string tagValue, string tagKey){
			XElement updateTagXml =  createMissingNode( pos, tagKey );
			if( tagValue != ""){
				updateTagXml.SetValue( tagValue );
			}
		}

		/// <summary>
		/// Returns the first element matching Xpath, creating missing segments first. For a/b/c
		/// where only a exists, it tests ./a, ./a/b and ./a/b/c in turn, adding b under a and c
		/// under b. Each segment is also passed to new XElement, so segments must be plain element
		/// names.
		/// </summary>
		public XElement createMissingNode(XElement node, string Xpath){		
			if(!node.XPathSelectElements(Xpath).Any()){
				string[] x = Xpath.Split('/' );
				string xp = ".";

				string xXpath = "";
				XElement parent = node;

				foreach( string s in x){
					xXpath = xp + "/" + s;
					// The existence test runs from node, but a new element is added under parent,
					// the element reached through the previous segment.
					if(!node.XPathSelectElements( xXpath ).Any() ){
						parent.Add( new XElement( s ) );
					}
					parent = parent.Element( s );
					xp = xXpath;
				}
			}

			return node.XPathSelectElement( Xpath );
		}

		/// <summary>
		/// Keeps records whose InstrumentKey equals instrumentKey by ordinal, case-sensitive
		/// comparison, in their original order. Nothing matching gives an empty array.
		/// </summary>
		public RMLOverride[] filterRMLOverrides( string instrumentKey, RMLOverride[] ro ){
			iKey = instrumentKey ;
			return Array.FindAll( ro, matchInstrument);
		}

		private bool matchInstrument( RMLOverride o){
			return ( o.InstrumentKey==iKey );
		}
	}
}
