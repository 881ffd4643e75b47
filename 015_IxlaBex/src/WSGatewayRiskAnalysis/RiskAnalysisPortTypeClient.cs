// Written by hand in the shape of the generated PortfolioManagementPortTypeClient (the service's WSDL is
// not in the tree): the RiskAnalysis client, its message contracts and the payloads Program uses.
// Each body member names its namespace in XmlElement too: Mono's XmlSerializer formatter reads it only there.
namespace IxlaBex.WSGatewayRiskAnalysis {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public partial class AnalyzeRiskOfPortfolios {
        /// <summary>
        /// AnalysisDefinition, the description list and RiskSettings go out as child elements in
        /// this declaration order.
        /// </summary>
        public AnalysisDefinition AnalysisDefinition;
        /// <summary>
        /// Several portfolios go in one request as PortfolioDescription children of a
        /// PortfolioDescriptionList wrapper. A null array omits the wrapper.
        /// </summary>
        [XmlArrayItem("PortfolioDescription")]
        public PortfolioDescription[] PortfolioDescriptionList;
        public RiskSettings RiskSettings;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public partial class AnalyzeRiskOfPositions {
        /// <summary>
        /// The positions variant names one PortfolioDescription directly, with no list wrapper, and
        /// adds the URI bytes as its last element.
        /// </summary>
        public AnalysisDefinition AnalysisDefinition;
        public PortfolioDescription PortfolioDescription;
        public RiskSettings RiskSettings;
        /// <summary>
        /// XmlSerializer sends this byte[] as base64 text.
        /// </summary>
        public byte[] URI;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public partial class AnalysisDefinition {
        /// <summary>
        /// TemplateURI is sent as base64 and TemplateID as text. Either one is omitted when null.
        /// </summary>
        public byte[] TemplateURI;
        public string TemplateID;
        public bool HandleLookThroughReferences;
        /// <summary>
        /// HandleLookThroughReferences is written only when this flag is true; the flag is set on
        /// reading when the element appears.
        /// </summary>
        [XmlIgnore]
        public bool HandleLookThroughReferencesSpecified;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public partial class PortfolioDescription {
        public string PortfolioID;
        /// <summary>
        /// A null alias is left out, so the element is sent only when the alias is set.
        /// </summary>
        public string PortfolioAlias;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public partial class RiskSettings {
        /// <summary>
        /// The three dates and the currency are plain strings with no parsing here, and each null
        /// one is omitted from RiskSettings.
        /// </summary>
        public string AnalysisDate;
        public string PricingDate;
        public string AsOfDate;
        public string BaseCurrency;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public partial class AnalyzeRiskOfPortfoliosResult {
        /// <summary>
        /// The portfolios analysis result holds nothing but URI bytes, read from base64.
        /// </summary>
        public byte[] URI;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public partial class AnalyzeRiskOfPositionsResult {
        /// <summary>
        /// This has the same shape as AnalyzeRiskOfPortfoliosResult but is a separate class, so the
        /// two cannot be assigned to each other.
        /// </summary>
        public byte[] URI;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncAnalyzeRiskOfPortfoliosRequest {
        /// <summary>
        /// This request class is sent by both AsyncAnalyzeRiskOfPortfolios and
        /// AnalyzeRiskOfPortfolios below, so changing it changes both operations' bodies.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
        public AnalyzeRiskOfPortfolios AnalyzeRiskOfPortfolios;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncAnalyzeRiskOfPortfoliosResultResponse {
        /// <summary>
        /// Both the AsyncAnalyzeRiskOfPortfoliosResult poll and the synchronous
        /// AnalyzeRiskOfPortfolios call return this class.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
        public AnalyzeRiskOfPortfoliosResult AnalyzeRiskOfPortfoliosResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AnalyzeRiskOfPositionsRequest {
        /// <summary>
        /// This class is the body of both AnalyzeRiskOfPositions and AsyncAnalyzeRiskOfPositions.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
        public AnalyzeRiskOfPositions AnalyzeRiskOfPositions;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncAnalyzeRiskOfPositionsResultResponse {
        /// <summary>
        /// Both the AsyncAnalyzeRiskOfPositionsResult poll and the synchronous
        /// AnalyzeRiskOfPositions call return this class.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
        public AnalyzeRiskOfPositionsResult AnalyzeRiskOfPositionsResult;
    }

    /// <summary>
    /// The poll id of every RiskAnalysis Async* call.
    /// </summary>
    [MessageContract(IsWrapped=false)]
    public partial class AsyncAnalyzeRiskOfWhatIfResponse {
        /// <summary>
        /// The element is named PollId after the field. Because several operations return this one
        /// class, renaming the field alters all of their replies at once.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
        public string PollId;
    }

    /// <summary>
    /// The poll id handed to every RiskAnalysis Async*Result call.
    /// </summary>
    [MessageContract(IsWrapped=false)]
    public partial class AsyncAnalyzeRiskOfPositionsResultRequest {
        /// <summary>
        /// A null PollId leaves the element out, so the request body is sent empty.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
        public string PollId;
    }

    // Messages of operations Program does not call: declared for the service contract, no members.

    [MessageContract(IsWrapped=false)]
    public partial class UploadQueryTemplateRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class UploadQueryTemplateResponse {
    }

    [MessageContract(IsWrapped=false)]
    public partial class ListQueryTemplatesRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class ListQueryTemplatesResponse {
    }

    [MessageContract(IsWrapped=false)]
    public partial class DeleteQueryTemplateRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class DeleteQueryTemplateResponse {
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetQueryTemplateRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetQueryTemplateResponse {
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncAnalyzeRiskOfWhatIfRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class AnalyzeRiskOfWhatIfResponse {
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncAnalyzeRiskOfHoldingGroupsRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncAnalyzeRiskOfHoldingGroupsResultResponse {
    }

    /// <summary>
    /// A WCF client over RiskAnalysisPortType. Each explicit interface member sends its message
    /// contract through ClientBase's Channel in one SOAP exchange. The public methods wrap a
    /// payload in a contract, call through the interface and return the contract's single body
    /// field. DebuggerStepThrough lets the debugger step over these forwarding bodies.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RiskAnalysisPortTypeClient : System.ServiceModel.ClientBase<RiskAnalysisPortType>, RiskAnalysisPortType {

        /// <summary>
        /// ClientBase looks up the named endpoint in the application's configuration and puts
        /// remoteAddress in place of its address. A name missing from the configuration makes
        /// construction throw.
        /// </summary>
        public RiskAnalysisPortTypeClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        /// <summary>
        /// The explicit members are reachable only through a RiskAnalysisPortType reference, which
        /// is why the public wrappers cast this before calling.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadQueryTemplateResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.UploadQueryTemplate(UploadQueryTemplateRequest request) {
            // Faults returned by the service surface as exceptions from this call rather than as a
            // response object.
            return base.Channel.UploadQueryTemplate(request);
        }

        /// <summary>
        /// The poll-id request class used here is shared by the Portfolios, HoldingGroups and
        /// WhatIf result polls too.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfPositionsResultResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AsyncAnalyzeRiskOfPositionsResult(AsyncAnalyzeRiskOfPositionsResultRequest request) {
            return base.Channel.AsyncAnalyzeRiskOfPositionsResult(request);
        }

        /// <summary>
        /// AsyncAnalyzeRiskOfWhatIfRequest has no body members, so this call sends an empty body.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfWhatIfResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AsyncAnalyzeRiskOfWhatIf(AsyncAnalyzeRiskOfWhatIfRequest request) {
            return base.Channel.AsyncAnalyzeRiskOfWhatIf(request);
        }

        /// <summary>
        /// Starting a portfolios analysis returns the shared PollId reply, not a result.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfWhatIfResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AsyncAnalyzeRiskOfPortfolios(AsyncAnalyzeRiskOfPortfoliosRequest request) {
            return base.Channel.AsyncAnalyzeRiskOfPortfolios(request);
        }

        /// <summary>
        /// This wrapper starts the analysis and returns only the poll id string. That string is the
        /// value type AsyncAnalyzeRiskOfPortfoliosResult takes.
        /// </summary>
        public string AsyncAnalyzeRiskOfPortfolios(AnalyzeRiskOfPortfolios AnalyzeRiskOfPortfolios) {
            AsyncAnalyzeRiskOfPortfoliosRequest inValue = new AsyncAnalyzeRiskOfPortfoliosRequest();
            inValue.AnalyzeRiskOfPortfolios = AnalyzeRiskOfPortfolios;
            // The cast reaches the explicit member above. Without it, the name would bind to this
            // public overload, whose parameter type does not fit inValue.
            AsyncAnalyzeRiskOfWhatIfResponse retVal = ((RiskAnalysisPortType)(this)).AsyncAnalyzeRiskOfPortfolios(inValue);
            // A reply without a PollId element returns null here rather than throwing.
            return retVal.PollId;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ListQueryTemplatesResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.ListQueryTemplates(ListQueryTemplatesRequest request) {
            return base.Channel.ListQueryTemplates(request);
        }

        /// <summary>
        /// The portfolios result poll reuses the poll-id request class named for positions.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfPortfoliosResultResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AsyncAnalyzeRiskOfPortfoliosResult(AsyncAnalyzeRiskOfPositionsResultRequest request) {
            return base.Channel.AsyncAnalyzeRiskOfPortfoliosResult(request);
        }

        /// <summary>
        /// This wrapper takes a poll id and returns the AnalyzeRiskOfPortfoliosResult body field,
        /// which is null when the reply lacks that element.
        /// </summary>
        public AnalyzeRiskOfPortfoliosResult AsyncAnalyzeRiskOfPortfoliosResult(string PollId) {
            AsyncAnalyzeRiskOfPositionsResultRequest inValue = new AsyncAnalyzeRiskOfPositionsResultRequest();
            inValue.PollId = PollId;
            AsyncAnalyzeRiskOfPortfoliosResultResponse retVal = ((RiskAnalysisPortType)(this)).AsyncAnalyzeRiskOfPortfoliosResult(inValue);
            return retVal.AnalyzeRiskOfPortfoliosResult;
        }

        /// <summary>
        /// AsyncAnalyzeRiskOfHoldingGroupsResultResponse has no members, so this poll yields an
        /// object with nothing to read.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfHoldingGroupsResultResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AsyncAnalyzeRiskOfHoldingGroupsResult(AsyncAnalyzeRiskOfPositionsResultRequest request) {
            return base.Channel.AsyncAnalyzeRiskOfHoldingGroupsResult(request);
        }

        /// <summary>
        /// The holding-groups request has no members, so the body sent is empty.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfWhatIfResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AsyncAnalyzeRiskOfHoldingGroups(AsyncAnalyzeRiskOfHoldingGroupsRequest request) {
            return base.Channel.AsyncAnalyzeRiskOfHoldingGroups(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteQueryTemplateResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.DeleteQueryTemplate(DeleteQueryTemplateRequest request) {
            return base.Channel.DeleteQueryTemplate(request);
        }

        /// <summary>
        /// The synchronous positions call returns the class used by the asynchronous positions
        /// poll, so both replies read the same element.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfPositionsResultResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AnalyzeRiskOfPositions(AnalyzeRiskOfPositionsRequest request) {
            return base.Channel.AnalyzeRiskOfPositions(request);
        }

        /// <summary>
        /// This wrapper sends the positions analysis in one exchange and returns its result
        /// directly, with no poll id step.
        /// </summary>
        public AnalyzeRiskOfPositionsResult AnalyzeRiskOfPositions(AnalyzeRiskOfPositions AnalyzeRiskOfPositions1) {
            AnalyzeRiskOfPositionsRequest inValue = new AnalyzeRiskOfPositionsRequest();
            inValue.AnalyzeRiskOfPositions = AnalyzeRiskOfPositions1;
            // The cast is needed to reach the explicit member rather than this overload.
            AsyncAnalyzeRiskOfPositionsResultResponse retVal = ((RiskAnalysisPortType)(this)).AnalyzeRiskOfPositions(inValue);
            return retVal.AnalyzeRiskOfPositionsResult;
        }

        /// <summary>
        /// The synchronous portfolios call shares its request class with the asynchronous start and
        /// its response class with the result poll.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfPortfoliosResultResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AnalyzeRiskOfPortfolios(AsyncAnalyzeRiskOfPortfoliosRequest request) {
            return base.Channel.AnalyzeRiskOfPortfolios(request);
        }

        /// <summary>
        /// This wrapper runs the portfolios analysis in one exchange and returns the result field,
        /// or null when the reply lacks it.
        /// </summary>
        public AnalyzeRiskOfPortfoliosResult AnalyzeRiskOfPortfolios(AnalyzeRiskOfPortfolios AnalyzeRiskOfPortfolios1) {
            AsyncAnalyzeRiskOfPortfoliosRequest inValue = new AsyncAnalyzeRiskOfPortfoliosRequest();
            inValue.AnalyzeRiskOfPortfolios = AnalyzeRiskOfPortfolios1;
            // The cast selects the explicit member, since the public overload takes the payload
            // rather than the contract.
            AsyncAnalyzeRiskOfPortfoliosResultResponse retVal = ((RiskAnalysisPortType)(this)).AnalyzeRiskOfPortfolios(inValue);
            return retVal.AnalyzeRiskOfPortfoliosResult;
        }

        /// <summary>
        /// Both the request and the response of the WhatIf analysis have no members, so no data
        /// passes either way.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AnalyzeRiskOfWhatIfResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AnalyzeRiskOfWhatIf(AsyncAnalyzeRiskOfWhatIfRequest request) {
            return base.Channel.AnalyzeRiskOfWhatIf(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetQueryTemplateResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.GetQueryTemplate(GetQueryTemplateRequest request) {
            return base.Channel.GetQueryTemplate(request);
        }

        /// <summary>
        /// The asynchronous positions start has no public wrapper in this class, so it is called
        /// only through the interface and returns a PollId reply.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfWhatIfResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AsyncAnalyzeRiskOfPositions(AnalyzeRiskOfPositionsRequest request) {
            return base.Channel.AsyncAnalyzeRiskOfPositions(request);
        }

        /// <summary>
        /// The synchronous holding-groups call returns the memberless response class of the
        /// holding-groups poll.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncAnalyzeRiskOfHoldingGroupsResultResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AnalyzeRiskOfHoldingGroups(AsyncAnalyzeRiskOfHoldingGroupsRequest request) {
            return base.Channel.AnalyzeRiskOfHoldingGroups(request);
        }

        /// <summary>
        /// The WhatIf result poll returns AnalyzeRiskOfWhatIfResponse, which has no members, so a
        /// successful poll yields nothing to read.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AnalyzeRiskOfWhatIfResponse IxlaBex.WSGatewayRiskAnalysis.RiskAnalysisPortType.AsyncAnalyzeRiskOfWhatIfResult(AsyncAnalyzeRiskOfPositionsResultRequest request) {
            return base.Channel.AsyncAnalyzeRiskOfWhatIfResult(request);
        }
    }
}
