/*
 * Command-line client that reads switches, points SOAP 1.2 service clients at a chosen base
 * address, runs at most one requested operation and returns an exit code. Main installs a
 * certificate validation callback and runs a licence check, then Run parses the switches into
 * static fields, rebuilds the endpoint addresses from ADDRESS and dispatches to one *Call method.
 * Each call gets its client from a get*Client helper, which sets the username and password and
 * attaches a behaviour that stamps a fresh WS-Addressing MessageID on every request. Inputs come
 * from INPUT_FILE, and results, logs and enriched positions go to RESULTS_FILE, LOG_FILE and
 * OUTPUT_FILE. The asynchronous variants submit work, wait in pollEx until the polling service
 * reports completion, then fetch the result with the same poll ID. Failures set the shared static
 * ERROR_CODE, which Run returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using IxlaBex.WSGatewayAsyncPolling;
using IxlaBex.WSGatewayConnectivity;
using IxlaBex.WSGatewayPortfolioManagement;
using IxlaBex.WSGatewayRiskAnalysis;
using IxlaBex.WSGatewayRiskServerDirect;
using IxlaBex.WSGatewaySecurityData;
using CustomBucketValueDataTypes = IxlaBex.WSGatewayPortfolioManagement.CustomBucketValueDataTypes;

namespace IxlaBex
{
	/// <summary>
	/// Keeps every setting in static fields shared by all calls, so Run must finish parsing before
	/// any *Call method reads them.
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Gives each outgoing message a new UniqueId as its WS-Addressing MessageID and prints it;
		/// replies pass through untouched.
		/// </summary>
		private class WSAMessageIdInspector : IClientMessageInspector
		{
			public void AfterReceiveReply(ref Message reply, object correlationState)
			{
			}

			public object BeforeSendRequest(ref Message request, IClientChannel channel)
			{
				// A new id is made on every send, so two calls on the same client never share a
				// MessageID.
				request.Headers.MessageId = new UniqueId();
				Console.WriteLine("Sending request with WSA MessageID=" + request.Headers.MessageId);
				// The returned value becomes the correlation state that WCF hands to
				// AfterReceiveReply, which ignores it.
				return request;
			}
		}

		/// <summary>
		/// Endpoint behaviour whose only effect is to register a WSAMessageIdInspector on the
		/// client runtime; every get*Client helper adds one instance to its endpoint.
		/// </summary>
		private class WSAMessageIdBehavior : IEndpointBehavior
		{
			public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
			{
			}

			public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
			{
				clientRuntime.MessageInspectors.Add(new WSAMessageIdInspector());
			}

			public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
			{
			}

			public void Validate(ServiceEndpoint endpoint)
			{
			}
		}

		/// <summary>
		/// Selects the branch taken in decompress: it is compared case-insensitively with deflate
		/// and gzip, and any other value returns responses as they arrived.
		/// </summary>
		readonly string COMPRESSION_BEHAVIOR = ""; // could be "gzip" or "deflate" or ""

		/// <summary>
		/// Process exit code shared by every method. It is 0 for success and -1 when an exception
		/// escapes to Main or Run. The 10xxx values are set by individual calls just before they
		/// throw or, in enrichPositionsCall, without throwing.
		/// </summary>
		private static int ERROR_CODE = 0;
		/// <summary>
		/// ASCII encoder used for the embedded resource strings; characters outside ASCII become
		/// '?' in the bytes that are sent.
		/// </summary>
		private static readonly ASCIIEncoding ENCODING = new ASCIIEncoding();

		/// <summary>
		/// Set only by /SP; the upload requests then mark the portfolio as shared.
		/// </summary>
		private static bool SHARE_PORTFOLIO = false;
		/// <summary>
		/// Set only by /LTR. PrepareAnalyzeRiskOfPortfolios copies it into both
		/// HandleLookThroughReferences and its Specified flag.
		/// </summary>
		private static bool LOOK_THROUGH_REF = false;

		// URL Addresses
		private static readonly String UAT_ADDRESS = "https://ondemand.uat.riskmetrics.com/ondemand/soap/";
		private static readonly String PRD_ADDRESS = "https://ondemand.riskmetrics.com/ondemand/soap/";

		/// <summary>
		/// The endpoint addresses below are built from this default (the WSGatewayAddress setting, else
		/// UAT) at type load. Run rebuilds them after /TE is parsed.
		/// </summary>
		private static String ADDRESS = ConfigurationManager.AppSettings["WSGatewayAddress"] ?? UAT_ADDRESS;

		/// <summary>
		/// Replaced by /U and /PW; every client helper copies these into ClientCredentials.UserName
		/// before returning the client.
		/// </summary>
		private static String USERNAME = "ws@company.example";
		private static String PASSWORD = "<password>";

		/// <summary>
		/// Static initialisers run in textual order, so ADDRESS must stay declared above these six
		/// lines. If it were moved below, they would concatenate a null and keep only the suffix.
		/// Run recomputes them with the same suffixes after /TE is parsed.
		/// </summary>
		private static String Soap12Endpoint_AsyncPolling_Addr = ADDRESS + "AsyncPolling.AsyncPollingHttpsSoap12Endpoint/";
		private static String Soap12Endpoint_Connectivity_Addr = ADDRESS + "Connectivity.ConnectivityHttpsSoap12Endpoint/";
		private static String Soap12Endpoint_PortfolioManagement_Addr = ADDRESS + "PortfolioManagement.PortfolioManagementHttpsSoap12Endpoint/";
		private static String Soap12Endpoint_RiskAnalysis_Addr = ADDRESS + "RiskAnalysis.RiskAnalysisHttpsSoap12Endpoint/";
		private static String Soap12Endpoint_RiskServerDirect_Addr = ADDRESS + "RiskServerDirect.RiskServerDirectHttpsSoap12Endpoint/";
		private static String Soap12Endpoint_SecurityData_Addr = ADDRESS + "SecurityData.SecurityDataHttpsSoap12Endpoint/";

		/// <summary>
		/// These are endpoint configuration names, passed as the first argument to each generated
		/// client constructor. That constructor takes binding and contract from the configuration
		/// entry of that name, while the matching *_Addr string supplies the address.
		/// </summary>
		private readonly String Soap12Endpoint_AsyncPolling = "AsyncPollingHttpsSoap12Endpoint";
		private static readonly String Soap12Endpoint_Connectivity = "ConnectivityHttpsSoap12Endpoint";
		private static readonly String Soap12Endpoint_PortfolioManagement = "PortfolioManagementHttpsSoap12Endpoint";
		private static readonly String Soap12Endpoint_RiskServerDirect = "RiskServerDirectHttpsSoap12Endpoint";
		private static readonly String Soap12Endpoint_RiskAnalysis = "RiskAnalysisHttpsSoap12Endpoint";
		private static readonly String Soap12Endpoint_SecurityData = "SecurityDataHttpsSoap12Endpoint";

		private static String PORTFOLIO_NAME = "EVTANIX";

		/// <summary>
		/// Empty means no reference portfolio; PrepareAnalyzeRiskOfPortfolios adds a second
		/// description only when /RP gives a non-empty name.
		/// </summary>
		private static String REFERENCE_PORTFOLIO_NAME = String.Empty;

		private static String PORTFOLIO_DATE = "20150911";

		// SOLRETOR 3 & 4 switch
		private static String RML_TYPE = "RML3";

		/// <summary>
		/// These default paths are replaced by /I, /O, /L and /R respectively.
		/// </summary>
		private static String INPUT_FILE = @"D:\ZALLERIA\EVTANIX\PositionsRM\FX Forward_118.rml";

		private static String OUTPUT_FILE = @"D:\TalsaVel\MSCI_WebService\RML3\Logs\Demo_RML3_Positions_Enriched.xml";

		private static String LOG_FILE = @"D:\ZALLERIA\EVTANIX\WS\PositionLog.xml";

		private static String RESULTS_FILE = @"D:\TalsaVel\MSCI_WebService\Results\ManagedQueryResults.xml";


		/// <summary>
		/// Both stay 0 unless /PI and /MaxPoll are given; ValidateAsyncParameters treats 0 as unset
		/// and rejects it before any asynchronous call starts.
		/// </summary>
		private static int POLL_INTERVAL = 0; // Minutes
		private static int MAX_POLL = 0;

		/// <summary>
		/// Runs the licence check only when no debugger is attached. Any exception during this
		/// setup, including the check reporting an unsupported licence, returns -1 without parsing
		/// arguments. Otherwise the exit code comes from Run.
		/// </summary>
		public static int Main(string[] args)
		{
			try
			{
				// Process-wide callback that accepts a server certificate only when the TLS layer
				// reported no policy errors; a name mismatch or an untrusted chain makes it return
				// false.
				System.Net.ServicePointManager.ServerCertificateValidationCallback =
			  (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

				var program = new Program();

				if (!Debugger.IsAttached)
				{
					program.CheckTalsaVelLicense();
				}
			}
			catch (Exception e)
			{
				ERROR_CODE = -1;
				Console.WriteLine(e.Message);
				Console.WriteLine("Request completed with errors");
				return ERROR_CODE;
			}

			return Run(args);
		}

		/// <summary>
		/// The work after the licence check: parses the switches, runs the chosen action and
		/// returns the exit code.
		/// </summary>
		internal static int Run(string[] args)
		{
			try
			{
				int index = 0;
				var program = new Program();

				// With /H the usage is printed and parsing continues, so /H together with an
				// action still runs that action. An empty array throws instead, and the catch
				// below turns that into exit code -1 with the usage text inside the printed
				// message.
				if (args.ContainsNoCase("/H") || args.Length == 0)
				{
					String msg = "" +
							"\r\n\r\nUsage: IxlaBex InputParameters Action\r\n\r\n" +
							"InputParameters (One or more):\r\n" +
							"    /D PORTFOLIO_DATE            : yyyymmdd\r\n" +
							"    /P PORTFOLIO_NAME            : portfolio name\r\n" +
							"    /RP REFERENCE_PORTFOLIO_NAME : reference portfolio name (optional)\r\n" +
							"    /I INPUT_FILE                : full path filename of positions or query\r\n" +
							"    /L LOG_FILE                  : full path filename of log file to create\r\n" +
							"    /O OUTPUT_FILE               : full path filename of output positions\r\n" +
							"    /R RESULTS_FILE              : full path filename of results from query\r\n" +
							"    /U USERNAME                  : webservice username\r\n" +
							"    /PW PASSWORD                 : webservice password\r\n" +
							"    /RT RML_TYPE                 : RML3 | RML4\r\n" +
							"    /TE TARGET_RM_EVIRONMENT     : UAT | PROD\r\n" +
							"    /SP                          : allow portfolio to be shared in Risk Manager\r\n" +
							"    /H                           : request to see this help\r\n" +
							"    /LTR                         : enable Look Through References\r\n" +
							"    /PI                          : number of minutes between polling tries (for async calls only)\r\n" +
							"    /MaxPoll                     : maximum number of polling tries before ending (for async calls only)\r\n" +
			"\r\n\r\n" +
							"Action (one)\r\n" +
							"    /MQ                          : submit and run the query specified in INPUT_FILE\r\n" +
							"    /WU                          : upload and save portfolios in INPUT_FILE\r\n" +
							"    /WU_async                    : asynchronous (polling) version of /WU\r\n" +
							"    /WE                          : upload and enrich portfolios in INPUT_FILE return enriched XML and log\r\n" +
							"    /AROPF                       : requests risk analysis of one or more portfolios from query specified in INPUT_FILE\r\n" +
							"    /AROPF_async                 : asynchronous (polling) version of /AROPF\r\n" +
							"    /DELETE_PORTFOLIO            : delete portfolio\r\n" +
							"    /ADD_POSITIONS               : adds positions to portfolio for a given date\r\n" +
							"    /UPLOAD_PORTFOLIOS           : upload and enrich multiple portfolios\r\n" +
							"    /UPLOAD_PORTFOLIOS_async     : asynchronous (polling) version of /UPLOAD_PORTFOLIOS\r\n" +
							"    /LIST_PORTFOLIOS             : display a list portfolios\r\n" +
							"    /PING                        : simple Connectivity Test\r\n";

					if (args.Length == 0)
					{
						ERROR_CODE = -1;
						throw new Exception("IxlaBex: Invalid number of arguments\n" + msg);
					}
					else
					{
						Console.Write(msg);
					}
				}

				// Each value switch reads the argument right after its first case-insensitive
				// match. A switch given last makes args[index + 1] throw IndexOutOfRangeException,
				// which ends in exit code -1. Example: /P ABC /D X sets PORTFOLIO_NAME to ABC and
				// PORTFOLIO_DATE to X.
				if (args.ContainsNoCase("/D"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/D"));
					PORTFOLIO_DATE = args[index + 1];
				}

				if (args.ContainsNoCase("/P"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/P"));
					PORTFOLIO_NAME = args[index + 1];
				}

				if (args.ContainsNoCase("/RP"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/RP"));
					REFERENCE_PORTFOLIO_NAME = args[index + 1];
				}

				if (args.ContainsNoCase("/I"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/I"));
					INPUT_FILE = args[index + 1];
				}

				if (args.ContainsNoCase("/L"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/L"));
					LOG_FILE = args[index + 1];
				}

				if (args.ContainsNoCase("/O"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/O"));
					OUTPUT_FILE = args[index + 1];
				}

				if (args.ContainsNoCase("/R"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/R"));
					RESULTS_FILE = args[index + 1];
				}

				if (args.ContainsNoCase("/U"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/U"));
					USERNAME = args[index + 1];
				}

				if (args.ContainsNoCase("/PW"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/PW"));
					PASSWORD = args[index + 1];
				}

				if (args.ContainsNoCase("/RT"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/RT"));
					// Upper-cased so that /RT rml4 matches the exact RML3 and RML4 comparisons in
					// the result handlers.
					RML_TYPE = args[index + 1].ToUpper();
				}

				if (args.ContainsNoCase("/PI"))
				{
					// Non-numeric text parses to 0, which ValidateAsyncParameters later rejects
					// for the async actions.
					POLL_INTERVAL = GetArgAsInt(args, "/PI");
				}

				if (args.ContainsNoCase("/MaxPoll"))
				{
					MAX_POLL = GetArgAsInt(args, "/MaxPoll");
				}

				if (args.ContainsNoCase("/TE"))
				{
					index = Array.FindIndex(args, argument => argument.EqualsNoCase("/TE"));
					// Only PROD changes the target. UAT or any other word leaves ADDRESS at its
					// startup value, taken from configuration or else the UAT default.
					if (args[index + 1].EqualsNoCase("PROD"))
					{
						ADDRESS = PRD_ADDRESS;
					}
				}
				if (args.ContainsNoCase("/SP"))
				{
					SHARE_PORTFOLIO = true;
				}
				if (args.ContainsNoCase("/LTR"))
				{
					LOOK_THROUGH_REF = true;
				}

				// Recomputed here because the field initialisers ran before /TE was read; without
				// this a PROD request would still go to the startup address.
				Soap12Endpoint_AsyncPolling_Addr = ADDRESS + "AsyncPolling.AsyncPollingHttpsSoap12Endpoint/";
				Soap12Endpoint_Connectivity_Addr = ADDRESS + "Connectivity.ConnectivityHttpsSoap12Endpoint/";
				Soap12Endpoint_PortfolioManagement_Addr = ADDRESS + "PortfolioManagement.PortfolioManagementHttpsSoap12Endpoint/";
				Soap12Endpoint_RiskAnalysis_Addr = ADDRESS + "RiskAnalysis.RiskAnalysisHttpsSoap12Endpoint/";
				Soap12Endpoint_RiskServerDirect_Addr = ADDRESS + "RiskServerDirect.RiskServerDirectHttpsSoap12Endpoint/";
				Soap12Endpoint_SecurityData_Addr = ADDRESS + "SecurityData.SecurityDataHttpsSoap12Endpoint/";

				// The first matching switch in this order runs and the rest are ignored. If none
				// matches, nothing is sent and the run still reports success.
				Console.WriteLine("Begin Request");
				if (args.ContainsNoCase("/WE"))
				{
					program.enrichPositionsCall(Soap12Endpoint_SecurityData);
				}
				else if (args.ContainsNoCase("/WU"))
				{
					program.uploadPortfolioCall(Soap12Endpoint_PortfolioManagement);
				}
				else if (args.ContainsNoCase("/WU_async"))
				{
					program.uploadPortfolioCallAsync(Soap12Endpoint_PortfolioManagement);
				}
				else if (args.ContainsNoCase("/UPLOAD_PORTFOLIOS"))
				{
					program.uploadPortfoliosCall(Soap12Endpoint_PortfolioManagement);
				}
				else if (args.ContainsNoCase("/UPLOAD_PORTFOLIOS_async"))
				{
					program.uploadPortfoliosCallAsync(Soap12Endpoint_PortfolioManagement);
				}
				else if (args.ContainsNoCase("/AROPF"))
				{
					program.analyzeRiskOfPortfoliosCall(Soap12Endpoint_RiskAnalysis);
				}
				else if (args.ContainsNoCase("/AROPF_async"))
				{
					program.analyzeRiskOfPortfoliosCallAsync(Soap12Endpoint_RiskAnalysis);
				}
				else if (args.ContainsNoCase("/PING"))
				{
					program.pingCall(Soap12Endpoint_Connectivity);
				}
				else if (args.ContainsNoCase("/LIST_PORTFOLIOS"))
				{
					program.listPortfoliosCall(Soap12Endpoint_PortfolioManagement);
				}
				else if (args.ContainsNoCase("/ADD_POSITIONS"))
				{
					program.addPositionsCall(Soap12Endpoint_PortfolioManagement);
				}
				else if (args.ContainsNoCase("/DELETE_PORTFOLIO"))
				{
					// Deletes PORTFOLIO_NAME at PORTFOLIO_DATE; unlike the other actions, the
					// portfolio id is passed in as an argument.
					program.deletePortfolioCall(Soap12Endpoint_PortfolioManagement, PORTFOLIO_NAME);
				}
				else if (args.ContainsNoCase("/MQ"))
				{
					program.managedQueryCall(Soap12Endpoint_RiskServerDirect);
				}
            }
			catch (Exception e)
			{
				// Overwrites any specific code a call set before throwing. For example, an upload
				// failure that set 10210 still exits with -1.
				ERROR_CODE = -1;
				Console.WriteLine(e.Message);
            }

			// A call can leave a non-zero code without throwing, as enrichPositionsCall does with
			// 10001, and that code becomes the exit code.
			if (ERROR_CODE == 0)
			{
				Console.WriteLine("Request completed successfully");
			}
			else
			{
				Console.WriteLine("Request completed with errors");
			}

			return ERROR_CODE;
		}

		/// <summary>
		/// Finds the first case-insensitive match of argName and parses the next argument. Text
		/// that int.TryParse rejects yields 0, and a switch in last position throws
		/// IndexOutOfRangeException. Example: /PI 5 gives 5, /PI five gives 0.
		/// </summary>
		public static int GetArgAsInt(string[] args, string argName)
		{
			int index = Array.FindIndex(args, argument => argument.EqualsNoCase(argName));
			int result = 0;
			int.TryParse(args[index + 1], out result);

			return result;
		}

		/// <summary>
		/// Create a websevice client over the input endpoint
		/// </summary>
		/// <param name="endpoint">The endpoint used to generate the service client.</param>
		/// <returns>A web service client instance</returns>
		private AsyncPollingPortTypeClient getAsyncPollingPortTypeClient(String endpoint)
		{
			// Uses the configuration name plus Soap12Endpoint_AsyncPolling_Addr, which Run has
			// already rebuilt for the chosen environment by the time any poll runs.
			AsyncPollingPortTypeClient asyncPollingClient = new AsyncPollingPortTypeClient(endpoint, Soap12Endpoint_AsyncPolling_Addr);

			asyncPollingClient.ClientCredentials.UserName.UserName = USERNAME;
			asyncPollingClient.ClientCredentials.UserName.Password = PASSWORD;

			asyncPollingClient.Endpoint.Behaviors.Add(new WSAMessageIdBehavior());

			return asyncPollingClient;
		}
		/// <summary>
		/// Each helper follows the same pattern: credentials from USERNAME and PASSWORD, and the
		/// MessageID behaviour added before the first call opens the channel.
		/// </summary>
		private ConnectivityPortTypeClient getConnectivityPortTypeClient(String endpoint)
		{
			ConnectivityPortTypeClient connectivityClient = new ConnectivityPortTypeClient(endpoint, Soap12Endpoint_Connectivity_Addr);

			connectivityClient.ClientCredentials.UserName.UserName = USERNAME;
			connectivityClient.ClientCredentials.UserName.Password = PASSWORD;

			connectivityClient.Endpoint.Behaviors.Add(new WSAMessageIdBehavior());

			return connectivityClient;
		}

		private PortfolioManagementPortTypeClient getPortfolioManagementPortTypeClient(String endpoint)
		{
			PortfolioManagementPortTypeClient portfolioManagementClient = new PortfolioManagementPortTypeClient(endpoint, Soap12Endpoint_PortfolioManagement_Addr);

			portfolioManagementClient.ClientCredentials.UserName.UserName = USERNAME;
			portfolioManagementClient.ClientCredentials.UserName.Password = PASSWORD;

			portfolioManagementClient.Endpoint.Behaviors.Add(new WSAMessageIdBehavior());

			return portfolioManagementClient;
		}

		private RiskAnalysisPortTypeClient getRiskAnalysisPortTypeClient(String endpoint)
		{
			RiskAnalysisPortTypeClient riskAnalysisClient = new RiskAnalysisPortTypeClient(endpoint, Soap12Endpoint_RiskAnalysis_Addr);

			riskAnalysisClient.ClientCredentials.UserName.UserName = USERNAME;
			riskAnalysisClient.ClientCredentials.UserName.Password = PASSWORD;

			riskAnalysisClient.Endpoint.Behaviors.Add(new WSAMessageIdBehavior());

			return riskAnalysisClient;
		}

		private RiskServerDirectPortTypeClient getRiskServerDirectPortTypeClient(String endpoint)
		{
			RiskServerDirectPortTypeClient riskServerDirectClient = new RiskServerDirectPortTypeClient(endpoint
					, Soap12Endpoint_RiskServerDirect_Addr);

			riskServerDirectClient.ClientCredentials.UserName.UserName = USERNAME;
			riskServerDirectClient.ClientCredentials.UserName.Password = PASSWORD;

			riskServerDirectClient.Endpoint.Behaviors.Add(new WSAMessageIdBehavior());

			return riskServerDirectClient;
		}

		private SecurityDataPortTypeClient getSecurityDataPortTypeClient(String endpoint)
		{
			SecurityDataPortTypeClient securityDataClient = new SecurityDataPortTypeClient(endpoint, Soap12Endpoint_SecurityData_Addr);

			securityDataClient.ClientCredentials.UserName.UserName = USERNAME;
			securityDataClient.ClientCredentials.UserName.Password = PASSWORD;

			securityDataClient.Endpoint.Behaviors.Add(new WSAMessageIdBehavior());

			return securityDataClient;
		}

		/// <summary>
		/// Synchronous risk analysis: builds the request from INPUT_FILE and the portfolio
		/// switches, then writes the returned bytes to RESULTS_FILE. The client is closed in
		/// finally even when the call fails.
		/// </summary>
		private void analyzeRiskOfPortfoliosCall(String endpoint)
		{
			RiskAnalysisPortTypeClient riskAnalysisClient = getRiskAnalysisPortTypeClient(endpoint);

			try
			{
				AnalyzeRiskOfPortfolios analyzeRiskArgs = PrepareAnalyzeRiskOfPortfolios();

				AnalyzeRiskOfPortfoliosResult result = riskAnalysisClient.AnalyzeRiskOfPortfolios(analyzeRiskArgs);

				HandleAnalyzeRiskOfPortfoliosResult(result);
			}
			finally
			{
				riskAnalysisClient.Close();
			}

		}

		/// <summary>
		/// Parameters are validated before a client is built, so a missing /PI or /MaxPoll fails
		/// without any network traffic.
		/// </summary>
		private void analyzeRiskOfPortfoliosCallAsync(String endpoint)
		{
			ValidateAsyncParameters();

			RiskAnalysisPortTypeClient riskAnalysisClient = getRiskAnalysisPortTypeClient(endpoint);

			try
			{
				AnalyzeRiskOfPortfolios analyzeRiskArgs = PrepareAnalyzeRiskOfPortfolios();

				string pollID = riskAnalysisClient.AsyncAnalyzeRiskOfPortfolios(analyzeRiskArgs);
				Console.WriteLine("AsyncAnalyzeRiskOfPortfolios Poll ID is " + pollID);

				// pollEx returns false once MAX_POLL + 1 polls have all reported in progress. The
				// result is fetched only after completion, using the same poll ID.
				if (!pollEx(pollID))
				{
					throw new Exception("Waiting for AsyncAnalyzeRiskOfPortfolios failed.");
				}

				var result = riskAnalysisClient.AsyncAnalyzeRiskOfPortfoliosResult(pollID);

				HandleAnalyzeRiskOfPortfoliosResult(result);
			}
			finally
			{
				riskAnalysisClient.Close();
			}
		}

		/// <summary>
		/// Builds the request shared by the synchronous and asynchronous analysis calls. The bytes
		/// of INPUT_FILE go into TemplateURI, and all three risk dates are PORTFOLIO_DATE with USD
		/// as base currency. Example: /P ABC /RP REF gives ABC (alias IxlaBexPortfolio) followed by
		/// REF (alias IxlaBexRefPortfolio); without /RP the list holds ABC only.
		/// </summary>
		private AnalyzeRiskOfPortfolios PrepareAnalyzeRiskOfPortfolios()
		{
			PortfolioDescription derivativePortfolioDescription = new PortfolioDescription();
			derivativePortfolioDescription.PortfolioID = PORTFOLIO_NAME;
			derivativePortfolioDescription.PortfolioAlias = "IxlaBexPortfolio";

			PortfolioDescription referenceDescription = null;
			if (!String.IsNullOrEmpty(REFERENCE_PORTFOLIO_NAME))
			{
				referenceDescription = new PortfolioDescription();
				referenceDescription.PortfolioID = REFERENCE_PORTFOLIO_NAME;
				referenceDescription.PortfolioAlias = "IxlaBexRefPortfolio";
			}

			AnalysisDefinition analysisDef = new AnalysisDefinition();
			analysisDef.TemplateURI = File.ReadAllBytes(INPUT_FILE);
			analysisDef.HandleLookThroughReferences = LOOK_THROUGH_REF;
			analysisDef.HandleLookThroughReferencesSpecified = LOOK_THROUGH_REF;


			RiskSettings settings = new RiskSettings();
			settings.AnalysisDate = PORTFOLIO_DATE;
			settings.PricingDate = PORTFOLIO_DATE;
			settings.AsOfDate = PORTFOLIO_DATE;
			settings.BaseCurrency = "USD";

			AnalyzeRiskOfPortfolios analyzeRiskArgs = new AnalyzeRiskOfPortfolios();

			analyzeRiskArgs.AnalysisDefinition = analysisDef;
			if (referenceDescription == null)
			{
				analyzeRiskArgs.PortfolioDescriptionList = new PortfolioDescription[]
				{ derivativePortfolioDescription };
			}
			else
			{
				analyzeRiskArgs.PortfolioDescriptionList = new PortfolioDescription[]
				{ derivativePortfolioDescription, referenceDescription };
			}
			analyzeRiskArgs.RiskSettings = settings;
			return analyzeRiskArgs;
		}

		private void HandleAnalyzeRiskOfPortfoliosResult(AnalyzeRiskOfPortfoliosResult result)
		{
			// The raw bytes are saved unchanged. The printed length is a byte count, because
			// getXML maps each byte to one char.
			File.WriteAllBytes(RESULTS_FILE, result.URI);
			Console.WriteLine("[AnalyzeRiskOfPortfolios] Result length: " + getXML(result.URI).Length.ToString() + "\r\n");
		}

		/// <summary>
		/// Analyses the embedded positions resource, encoded with ENCODING, against PORTFOLIO_NAME,
		/// using a server-side template id instead of a template file.
		/// </summary>
		private void analyzeRiskOfPositionsCall(String endpoint)
		{
			RiskAnalysisPortTypeClient riskAnalysisClient = getRiskAnalysisPortTypeClient(endpoint);

			PortfolioDescription portfolioDesc = new PortfolioDescription();
			portfolioDesc.PortfolioID = PORTFOLIO_NAME;

			AnalysisDefinition analysisDef = new AnalysisDefinition();
			analysisDef.TemplateID = "AROPositionsQueryTemplate";

			RiskSettings settings = new RiskSettings();
			settings.AnalysisDate = PORTFOLIO_DATE;

			AnalyzeRiskOfPositions analyzeRiskArgs = new AnalyzeRiskOfPositions();

			analyzeRiskArgs.AnalysisDefinition = analysisDef;
			analyzeRiskArgs.PortfolioDescription = portfolioDesc;
			analyzeRiskArgs.RiskSettings = settings;
			analyzeRiskArgs.URI = ENCODING.GetBytes(Properties.Resources.positions);

			AnalyzeRiskOfPositionsResult result = riskAnalysisClient.AnalyzeRiskOfPositions(analyzeRiskArgs);

			Console.WriteLine("[AnalyzeRiskOfPositions] Result length: " + getXML(result.URI).Length.ToString() + "\r\n");

			riskAnalysisClient.Close();
		}

		/// <summary>
		/// Submits the embedded date-range query asynchronously and waits with poll, which has no
		/// attempt limit and one-second steps. It then decompresses the result and decodes it as
		/// ASCII to report its length.
		/// </summary>
		private void asyncManagedQueryCall(String endpoint)
		{
			RiskServerDirectPortTypeClient riskServerDirectClient = getRiskServerDirectPortTypeClient(endpoint);

			QueryData query = buildQuery(Properties.Resources.getdaterange);

			// Submit the async call.
			var pollID = riskServerDirectClient.AsyncManagedQuery(query);

			// Poll for results.
			poll(pollID);

			// Obtain the results.
			byte[] compressedResponse = riskServerDirectClient.AsyncManagedQueryResult(pollID);

			// Check if the results are compressed and decompress then if they are.
			byte[] response = decompress(compressedResponse);

			string res = System.Text.Encoding.ASCII.GetString(response);

			Console.WriteLine("[AsyncManagedQuery] Result length: " + res.Length.ToString() + "\r\n");

			riskServerDirectClient.Close();
		}

		/// <summary>
		/// Asynchronous counterpart of pingCall; poll waits with no attempt limit before
		/// AsyncPingResult is read.
		/// </summary>
		private void asyncPingCall(String endpoint)
		{
			ConnectivityPortTypeClient connectivityClient = getConnectivityPortTypeClient(endpoint);

			// Submit the async call.
			var pollID = connectivityClient.AsyncPing("Caller");

			// Poll for results.
			poll(pollID);

			// Obtain the results.
			var str = connectivityClient.AsyncPingResult(pollID);

			Console.WriteLine("[AsyncPing] " + str + "\r\n");

			connectivityClient.Close();
		}

		/// <summary>
		/// Wraps raw query bytes as the URI of a QueryData request.
		/// </summary>
		protected QueryData buildQuery(byte[] query)
		{
			return new QueryData() { URI = query };
		}

		/// <summary>
		/// Polls once a second with no upper bound, so it returns only after the service reports
		/// completion or a Poll call throws.
		/// </summary>
		protected void poll(string pollId)
		{
			AsyncPollingPortTypeClient asyncPollingClient = getAsyncPollingPortTypeClient(Soap12Endpoint_AsyncPolling);

			for (; ; )
			{
				if (asyncPollingClient.Poll(pollId)) //true when call is completed
				{
					break;
				}

				Thread.Sleep(1000);
			}

			asyncPollingClient.Close();
		}

		/// <summary>
		/// Bounded wait used by the async actions. The loop runs for i = 0..MAX_POLL, so it makes
		/// MAX_POLL + 1 polls and sleeps POLL_INTERVAL minutes after each in-progress answer,
		/// including the last. Example: /PI 2 /MaxPoll 3 makes four polls and, if none completes,
		/// four 120000 ms sleeps before returning false. A negative MAX_POLL skips the loop and
		/// returns false at once.
		/// </summary>
		protected bool pollEx(string pollId)
		{
			AsyncPollingPortTypeClient asyncPollingClient = getAsyncPollingPortTypeClient(Soap12Endpoint_AsyncPolling);

			try
			{
				for (int i = 0; i <= MAX_POLL; i++)
				{
					// Attempts are numbered from 0, so the final attempt prints as
					// MAX_POLL/MAX_POLL.
					Console.WriteLine(String.Format("Polling - attempt {0}/{1}", i, MAX_POLL));
					if (asyncPollingClient.Poll(pollId)) //true when call is completed
					{
						Console.WriteLine("Polling result is COMPLETED");
						return true;
					}

					Console.WriteLine(String.Format("Polling result is IN PROGRESS, waiting for {0} min(s)...", POLL_INTERVAL));
					Thread.Sleep(POLL_INTERVAL * 60 * 1000);
				}

				Console.WriteLine(String.Format("Unable to get the result after {0} attempts. Last operation FAILED", MAX_POLL));
				return false;
			}
			finally
			{
				// Closed in finally, so the polling client is released on completion, timeout or
				// exception.
				asyncPollingClient.Close();
			}
		}

		//
		// If compression is enabled the reposnses returned from the service method are compressed - i.e. they
		// are returned in a deflated format. Before reading/storing them they must be decompressed.
		//
		private byte[] decompress(byte[] response)
		{
			// The branch is chosen only by COMPRESSION_BEHAVIOR, never by inspecting the response
			// bytes.
			if (COMPRESSION_BEHAVIOR.Equals("deflate", StringComparison.InvariantCultureIgnoreCase))
			{
				Console.WriteLine("Attempting to deflate response");
				MemoryStream memoryStream = new MemoryStream(response);
				// We have to account for the fact the compression that we expect is not zlib compression, but
				// pure Deflate.
				memoryStream.ReadByte();
				memoryStream.ReadByte();
				// Leaving the using block disposes both streams, and disposing the DeflateStream
				// also disposes memoryStream beneath it.
				using (var decompressionStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
				using (MemoryStream memoryStreamOut = new MemoryStream())
				{
					decompressionStream.CopyTo(memoryStreamOut);
					return memoryStreamOut.ToArray();
				}
			}
			else if (COMPRESSION_BEHAVIOR.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
			{
				Console.WriteLine("Attempting to decompress gzip response");
				// gzip compression
				byte[] gzbuffer = new byte[response.Length];
				System.IO.Compression.GZipStream gzipStream =
						new System.IO.Compression.GZipStream(new MemoryStream(response),
						System.IO.Compression.CompressionMode.Decompress);
				gzipStream.Read(gzbuffer, 0, gzbuffer.Length);
				if (gzipStream != null)
				{
					gzipStream.Close();
					gzipStream.Dispose();
				}
				return gzbuffer;
			}
			else
			{
				//No compression
				Console.WriteLine("Response is plaintext. No decompression required.");

				// The same array object that came in is returned, so callers get the bytes they
				// passed.
				return response;
			}
		}

		/// <summary>
		/// Converts each byte to the char with the same code (0 to 255), so the string length
		/// always equals the array length, and a null array throws NullReferenceException. Example:
		/// bytes 60, 97, 62 give "&lt;a&gt;".
		/// </summary>
		public static String getXML(byte[] response)
		{
			StringBuilder sb = new StringBuilder();
			for (int index = 0; index < response.Length; index++)
			{
				sb.Append((char)response[index]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Sends INPUT_FILE as positions to enrich for PORTFOLIO_DATE, then writes the returned log
		/// to LOG_FILE and the enriched positions to OUTPUT_FILE.
		/// </summary>
		private void enrichPositionsCall(String endpoint)
		{
			SecurityDataPortTypeClient securityDataClient = getSecurityDataPortTypeClient(endpoint);

			EnrichPositions args = new EnrichPositions();
			args.AsOfDate = PORTFOLIO_DATE;
			args.URI = File.ReadAllBytes(INPUT_FILE);

			EnrichRMLPositionsResult result = securityDataClient.EnrichPositions(args);

			try
			{
				// A failed write prints the message and sets 10001 without throwing, so the length
				// line still prints and Run exits with 10001. If this first write fails,
				// OUTPUT_FILE is not written.
				File.WriteAllBytes(LOG_FILE, result.logURI);
				File.WriteAllBytes(OUTPUT_FILE, result.resultURI);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				ERROR_CODE = 10001;
			}

			Console.WriteLine("[EnrichPositions] Result length: " + getXML(result.resultURI).Length.ToString() + "\r\n");

			securityDataClient.Close();
		}

		/// <summary>
		/// Fetches PORTFOLIO_NAME at PORTFOLIO_DATE and reports only the byte length of the
		/// returned document.
		/// </summary>
		private void getPortfolioCall(String endpoint)
		{
			PortfolioManagementPortTypeClient portfolioManagementClient =
					getPortfolioManagementPortTypeClient(endpoint);

			GetPortfolio args = new GetPortfolio();
			args.PortfolioID = PORTFOLIO_NAME;
			args.AsOfDate = PORTFOLIO_DATE;

			Result result = portfolioManagementClient.GetPortfolio(args);

			Console.WriteLine("[GetPortfolio] Result length: " + getXML(result.URI).Length.ToString() + "\r\n");

			portfolioManagementClient.Close();
		}

		/// <summary>
		/// Uploads INPUT_FILE as PORTFOLIO_NAME at PORTFOLIO_DATE and asks for the position detail
		/// log as an attachment, which HandleUploadPortfolioResult saves to LOG_FILE.
		/// </summary>
		private void uploadPortfolioCall(String endpoint)
		{
			PortfolioManagementPortTypeClient portfolioManagementClient =
					getPortfolioManagementPortTypeClient(endpoint);

			try
			{
				UploadPortfolio input = new UploadPortfolio();

				input.PositionDetailLogAsAttachment = true;
				input.PositionDetailLogAsAttachmentSpecified = true;
				input.SuppressPositionLog = false;
				input.SuppressPositionLogSpecified = false;
				input.URI = File.ReadAllBytes(INPUT_FILE);

				input.PortfolioID = PORTFOLIO_NAME;
				input.AsOfDate = PORTFOLIO_DATE;
				// The shared flag and its Specified flag are set only when /SP was given.
				if (SHARE_PORTFOLIO)
				{
					input.UploadSharedPortfolio = true;
					input.UploadSharedPortfolioSpecified = true;
				}

				UploadPortfolioResult result = portfolioManagementClient.UploadPortfolio(input);

				HandleUploadPortfolioResult(result);

			}
			catch (Exception ex)
			{
				// Any failure, including an unreadable INPUT_FILE, sets 10210 and is rethrown with
				// a prefix; Run then replaces the code with -1 and prints the message.
				ERROR_CODE = 10210;
				throw new Exception("Upload Portfolio Exception: " + ex.Message);
			}


			finally
			{
				portfolioManagementClient.Close();
			}
		}

		/// <summary>
		/// Sends the same request as uploadPortfolioCall, but asynchronously, and fetches the
		/// result after pollEx reports completion. A polling timeout goes through the same 10210
		/// path.
		/// </summary>
		private void uploadPortfolioCallAsync(String endpoint)
		{
			ValidateAsyncParameters();

			PortfolioManagementPortTypeClient portfolioManagementClient =
					getPortfolioManagementPortTypeClient(endpoint);

			try
			{
				UploadPortfolio input = new UploadPortfolio();

				input.PositionDetailLogAsAttachment = true;
				input.PositionDetailLogAsAttachmentSpecified = true;
				input.SuppressPositionLog = false;
				input.SuppressPositionLogSpecified = false;
				input.URI = File.ReadAllBytes(INPUT_FILE);

				input.PortfolioID = PORTFOLIO_NAME;
				input.AsOfDate = PORTFOLIO_DATE;
				if (SHARE_PORTFOLIO)
				{
					input.UploadSharedPortfolio = true;
					input.UploadSharedPortfolioSpecified = true;
				}

				string pollID = portfolioManagementClient.AsyncUploadPortfolio(input);
				Console.WriteLine("AsyncUploadPortfolio Poll ID is " + pollID);

				if (!pollEx(pollID))
				{
					throw new Exception("Waiting for AsyncUploadPortfolio failed.");
				}

				var result = portfolioManagementClient.AsyncUploadPortfolioResult(pollID);

				HandleUploadPortfolioResult(result);
			}
			catch (Exception ex)
			{
				ERROR_CODE = 10210;
				throw new Exception("Upload Portfolio Exception: " + ex.Message);
			}
			finally
			{
				portfolioManagementClient.Close();
			}
		}

		/// <summary>
		/// A log write failure is only printed. The result item is cast according to RML_TYPE: RML3
		/// prints the upload status, RML4 prints the loaded position count, and any other value
		/// prints nothing. An item of the other type makes the cast throw InvalidCastException.
		/// </summary>
		private void HandleUploadPortfolioResult(UploadPortfolioResult result)
		{
			try
			{
				File.WriteAllBytes(LOG_FILE, result.URI);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			if (RML_TYPE == "RML3")
			{
				Console.WriteLine("[UploadPortfolio] " + ((PortfolioUploadStatus)result.Item).Status + "\r\n");
			}
			if (RML_TYPE == "RML4")
			{
				PositionTranslationStatus status = (PositionTranslationStatus)result.Item;
				Console.WriteLine("[UploadPortfolio] " + status.SummaryInfo.PositionCount + " Positions Loaded\r\n");
			}
		}

		/// <summary>
		/// Uploads every portfolio in INPUT_FILE in one request; failures set 10201 and are
		/// rethrown with a prefix.
		/// </summary>
		private void uploadPortfoliosCall(String endpoint)
		{
			PortfolioManagementPortTypeClient portfolioManagementClient = getPortfolioManagementPortTypeClient(endpoint);
			try
			{
				UploadPortfolios input = PrepareUploadPortfolios();

				UploadPortfoliosResult result = portfolioManagementClient.UploadPortfolios(input);

				HandleUploadPortfoliosResult(result);
			}
			catch (Exception ex)
			{
				ERROR_CODE = 10201;
				throw new Exception("Upload Portfolios Exception: " + ex.Message);
			}
			finally
			{
				portfolioManagementClient.Close();
			}
		}

		private void uploadPortfoliosCallAsync(String endpoint)
		{
			ValidateAsyncParameters();

			PortfolioManagementPortTypeClient portfolioManagementClient = getPortfolioManagementPortTypeClient(endpoint);
			try
			{
				UploadPortfolios input = PrepareUploadPortfolios();

				string pollID = portfolioManagementClient.AsyncUploadPortfolios(input);
				Console.WriteLine("AsyncUploadPortfolios Poll ID is " + pollID);

				if (!pollEx(pollID))
				{
					throw new Exception("Waiting for AsyncUploadPortfolios failed.");
				}

				var result = portfolioManagementClient.AsyncUploadPortfoliosResult(pollID);
				HandleUploadPortfoliosResult(result);
			}
			catch (Exception ex)
			{
				ERROR_CODE = 10201;
				throw new Exception("Upload Portfolios Exception: " + ex.Message);
			}
			finally
			{
				portfolioManagementClient.Close();
			}
		}

		/// <summary>
		/// Builds the multi-portfolio upload shared by the sync and async paths.
		/// UploadSharedPortfolio is set true on every call, but its Specified flag is set only when
		/// /SP was given. Unlike the single upload, no PortfolioID is set.
		/// </summary>
		private static UploadPortfolios PrepareUploadPortfolios()
		{
			UploadPortfolios input = new UploadPortfolios();
			input.URI = File.ReadAllBytes(INPUT_FILE);
			input.AsOfDate = PORTFOLIO_DATE;
			input.SuppressPositionLog = false;
			input.PositionDetailLogAsAttachment = true;
			input.UploadSharedPortfolio = true;
			input.PositionDetailLogAsAttachmentSpecified = true;
			input.SuppressPositionLogSpecified = false;
			if (SHARE_PORTFOLIO)
			{
				input.UploadSharedPortfolio = true;
				input.UploadSharedPortfolioSpecified = true;
			}

			return input;
		}

		/// <summary>
		/// Saves the position log to LOG_FILE, printing any write error, then prints the position
		/// count. RML4 appends Positions Loaded, and any RML_TYPE other than RML3 or RML4 prints
		/// nothing.
		/// </summary>
		private static void HandleUploadPortfoliosResult(UploadPortfoliosResult result)
		{
			try
			{
				File.WriteAllBytes(LOG_FILE, result.URI);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			if (RML_TYPE == "RML3")
			{
				Console.WriteLine("[UploadPortfolio] " + result.PositionTranslationStatus.SummaryInfo.PositionCount + "\r\n");
			}
			if (RML_TYPE == "RML4")
			{
				PositionTranslationStatus status = result.PositionTranslationStatus;
				Console.WriteLine("[UploadPortfolio] " + status.SummaryInfo.PositionCount + " Positions Loaded\r\n");
			}
		}

		/// <summary>
		/// Adds the positions in INPUT_FILE for PORTFOLIO_DATE. A log write failure sets 10211 and
		/// throws, but the outer catch also catches that, sets 10212 and wraps it again. The
		/// message then reads Add Positions Exception: Add Positions Exception Logging: ..., and
		/// Run finally exits with -1.
		/// </summary>
		private void addPositionsCall(String endpoint)
		{
			PortfolioManagementPortTypeClient portfolioManagementClient = getPortfolioManagementPortTypeClient(endpoint);


			try
			{
				AddPositions input = new AddPositions();
				input.URI = File.ReadAllBytes(INPUT_FILE);
				input.AsOfDate = PORTFOLIO_DATE;
				input.SuppressPositionLog = false;
				input.PositionDetailLogAsAttachment = true;
				input.PositionDetailLogAsAttachmentSpecified = true;
				AddPositionsResult result = portfolioManagementClient.AddPositions(input);

				try
				{
					File.WriteAllBytes(LOG_FILE, result.URI);
				}
				catch (Exception ex)
				{
					ERROR_CODE = 10211;
					throw new Exception("Add Positions Exception Logging: " + ex.Message);
				}


				Console.WriteLine("[AddPositions] "
						+ result.PositionTranslationStatus.SummaryInfo.PositionCount + "\r\n");

			}
			catch (Exception ex)
			{
				ERROR_CODE = 10212;
				throw new Exception("Add Positions Exception: " + ex.Message);
			}
			finally
			{
				portfolioManagementClient.Close();
			}
		}

		/// <summary>
		/// Deletes the given portfolio at PORTFOLIO_DATE and prints its id; nothing is read from
		/// the response.
		/// </summary>
		private void deletePortfolioCall(String endpoint, String portfolioID)
		{
			PortfolioManagementPortTypeClient portfolioManagementClient =
					getPortfolioManagementPortTypeClient(endpoint);

			DeletePortfolio deleteArgs = new DeletePortfolio();
			deleteArgs.PortfolioID = portfolioID;
			deleteArgs.AsOfDate = PORTFOLIO_DATE;

			portfolioManagementClient.DeletePortfolio(deleteArgs);
			Console.WriteLine("[DeletePortfolio] Deleted portfolio: " + portfolioID + "\r\n");


			portfolioManagementClient.Close();
		}

		/// <summary>
		/// Lists all portfolios with their as-of dates. It prints one line per handle and date as
		/// DisplayName_PortfolioID_date, or DisplayName_PortfolioID when the handle has no date
		/// list, and returns the handle array.
		/// </summary>
		private PortfolioHandle[] listPortfoliosCall(String endpoint)
		{
			PortfolioManagementPortTypeClient portfolioManagementClient = getPortfolioManagementPortTypeClient(endpoint);

			ListPortfolios input = new ListPortfolios();
			input.IncludeAsOfDates = true;
			input.IncludeAllAttributes = false;
			input.ResultAsAttachment = true;


			Result result = portfolioManagementClient.ListPortfolios(input);
			// The list arrives in the polymorphic Item, so a different item type makes this cast
			// throw InvalidCastException.
			PortfolioHandleList portfoliolist = (PortfolioHandleList)result.Item;
			PortfolioHandle[] portfolioHandles = portfoliolist.PortfolioHandle;


			Console.WriteLine("[ListPortfolios] " + "Number of portfolios: " + portfolioHandles.Length + "\r\n");
			foreach (PortfolioHandle handle in portfolioHandles)
			{
				if (handle.AsOfDateList != null)
				{
					foreach (String asOfDate in handle.AsOfDateList)
					{

						Console.WriteLine(handle.DisplayName + "_" + handle.PortfolioID + "_" + asOfDate);
					}
				}
				else
				{

					Console.WriteLine(handle.DisplayName + "_" + handle.PortfolioID);
				}

			}


			portfolioManagementClient.Close();
			return portfolioHandles;
		}

		/// <summary>
		/// Self-contained round trip: uploads the embedded portfolio resource under a fixed test id
		/// for today's local date. It then deletes the positions tagged with custom dimension
		/// testReal equal to the real value 1.111 and prints how many were deleted.
		/// </summary>
		private void deletePositionsByTagCall(String endpoint)
		{
			String pfIDTest = "TestPortfolioToDelete";
			String asOfDateTest = DateTime.Now.ToString("yyyyMMdd");

			PortfolioManagementPortTypeClient portfolioManagementClient = getPortfolioManagementPortTypeClient(endpoint);

			UploadPortfolio upload = new UploadPortfolio();
			upload.PositionDetailLogAsAttachment = true;
			upload.PositionDetailLogAsAttachmentSpecified = true;
			upload.SuppressPositionLog = false;
			upload.SuppressPositionLogSpecified = false;
			upload.URI = ENCODING.GetBytes(Properties.Resources.portfolio);
			upload.PortfolioID = pfIDTest;
			upload.AsOfDate = asOfDateTest;
			portfolioManagementClient.UploadPortfolio(upload);

			DeletePositionsByTag input = new DeletePositionsByTag();
			input.PortfolioID = pfIDTest;
			input.AsOfDate = asOfDateTest;
			input.SetOperation = SetOperation.union;
			CustomBucket bucket = new CustomBucket();
			bucket.CustomDimensionName = "testReal";
			CustomBucketValue value = new CustomBucketValue();
			value.Value = "1.111";
			value.type = CustomBucketValueDataTypes.real;
			bucket.CustomBucketValue = value;
			input.CustomBucketList = new CustomBucket[]
			{
				bucket
			};



			DeletePositionsByTagResult result = portfolioManagementClient.DeletePositionsByTag(input);
			Console.WriteLine("[DeletePositionsByTag] "
					+ "Deleted position count: " + result.DeletedPositionHandleList.Length + "\r\n");



			portfolioManagementClient.Close();
		}

		/// <summary>
		/// Runs the query in INPUT_FILE synchronously and writes the response, after passing it
		/// through decompress, to RESULTS_FILE.
		/// </summary>
		private void managedQueryCall(String endpoint)
		{
			RiskServerDirectPortTypeClient riskServerDirectClient = getRiskServerDirectPortTypeClient(endpoint);

			QueryData query = buildQuery(File.ReadAllBytes(INPUT_FILE));

			byte[] compressedResponse = riskServerDirectClient.ManagedQuery(query);

			byte[] response = decompress(compressedResponse);

			File.WriteAllBytes(RESULTS_FILE, response);

			Console.WriteLine("[ManagedQuery] Successful\r\n");

			riskServerDirectClient.Close();
		}

		/// <summary>
		/// Sends a fixed caller string to the connectivity service and prints the reply; a failure
		/// propagates to Run as exit code -1.
		/// </summary>
		private void pingCall(String endpoint)
		{
			ConnectivityPortTypeClient connectivityClient = getConnectivityPortTypeClient(endpoint);

			var str = connectivityClient.Ping("Caller");

			Console.WriteLine("[Ping] " + str + "\r\n");

			connectivityClient.Close();
		}

		/// <summary>
		/// Checks the license to assure that utility can be run.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		private void CheckTalsaVelLicense()
		{
			// The HandleProcessCorruptedStateExceptions attribute on this method lets the catch
			// below receive an AccessViolationException, which the runtime otherwise does not
			// deliver to managed catch blocks. That exception is printed and execution continues.
			// The unsupported-licence exception is not caught here; it reaches Main, which returns
			// -1.
			try
			{
				SOLRETOR.FeatureManager.FeatureValidator validator = new SOLRETOR.FeatureManager.FeatureValidator(SOLRETOR.FeatureManager.FeatureSet.Utilities);

				if (!validator.IsFeatureAvailable(SOLRETOR.FeatureManager.UtilityType.WebConnect, null))
					throw new Exception("The current license key does not support this utility. Please contact TalsaVel.");
			}
			catch (AccessViolationException ex)
			{
				//Validation failed, but for the sake of execution just log the error
				Console.WriteLine("Exception while checking license, continuing execution... " + ex.Message);
			}
		}

		/// <summary>
		/// Check whether Async params were set correctly.
		/// </summary>
		/// <returns>Throws exception when params are not valid.</returns>
		private void ValidateAsyncParameters()
		{
			// Both settings are checked before throwing, so one run reports every missing switch
			// at once. Only zero is rejected; a negative MaxPoll passes here and makes pollEx
			// return false without polling.
			bool errorsDetected = false;

			if (POLL_INTERVAL == 0)
			{
				Console.WriteLine("ERROR: Poll Interval param should be defined and greater than zero for async mode. Use /PI cmd line argument to define it.");
				errorsDetected = true;

			}

			if (MAX_POLL == 0)
			{
				Console.WriteLine("ERROR: MaxPoll param should be defined and greater than zero for async mode. Use /MaxPoll cmd line argument to define it.");
				errorsDetected = true;
			}

			if (errorsDetected)
			{
				throw new Exception("Not all params needed for Async mode are specified");
			}
		}
	}
}
