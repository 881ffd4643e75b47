// Written by hand in the shape of the generated PortfolioManagementPortTypeClient (the service's WSDL is
// not in the tree): the RiskServerDirect client, its message contracts and the payload Program uses.
// Each body member names its namespace in XmlElement too: Mono's XmlSerializer formatter reads it only there.
namespace IxlaBex.WSGatewayRiskServerDirect {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl")]
    public partial class QueryData {
        /// <summary>
        /// XmlSerializer writes a byte array as xs:base64Binary, so the bytes travel as base64
        /// text. A null array leaves the element out of the message.
        /// </summary>
        public byte[] URI;
    }

    [MessageContract(IsWrapped=false)]
    public partial class ManagedQueryRequest {
        /// <summary>
        /// With IsWrapped=false this member is the whole SOAP body rather than a child of an
        /// element named after the operation. Order=0 puts it first, and it is the only body
        /// member.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl")]
        public QueryData QueryData;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncManagedQueryResponse {
        /// <summary>
        /// This is the service's handle for a query started by AsyncManagedQuery.
        /// AsyncManagedQueryResult(string) copies it into the request class below to fetch that
        /// query's result.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl")]
        public string PollId;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncManagedQueryResultRequest {
        /// <summary>
        /// This carries a PollId taken from an AsyncManagedQueryResponse. As with every message
        /// here, this single element is the whole body.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl")]
        public string PollId;
    }

    /// <summary>
    /// The query's results, compressed or not as the service is set up.
    /// </summary>
    [MessageContract(IsWrapped=false)]
    public partial class AsyncManagedQueryResultResponse {
        /// <summary>
        /// ManagedQuery and AsyncManagedQueryResult share this response type, so both read the
        /// result from the same QueryResult element. The field stays null when the reply body lacks
        /// that element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl")]
        public byte[] QueryResult;
    }

    // Messages of an operation Program does not call: declared for the service contract, no members.

    [MessageContract(IsWrapped=false)]
    public partial class GetQuerySimpleStatusRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetQuerySimpleStatusResponse {
    }

    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these one-line forwarding bodies instead of
    /// into them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RiskServerDirectPortTypeClient : System.ServiceModel.ClientBase<RiskServerDirectPortType>, RiskServerDirectPortType {

        /// <summary>
        /// endpointConfigurationName selects a client endpoint in the application's configuration,
        /// and remoteAddress replaces the address given there. ClientBase throws if no endpoint has
        /// that name.
        /// </summary>
        public RiskServerDirectPortTypeClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        /// <summary>
        /// This explicit, message-level implementation is hidden from IntelliSense by
        /// EditorBrowsable Advanced. It hands the request to the channel, which serializes it and
        /// blocks until the reply arrives or the call fails.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncManagedQueryResultResponse IxlaBex.WSGatewayRiskServerDirect.RiskServerDirectPortType.AsyncManagedQueryResult(AsyncManagedQueryResultRequest request) {
            // Channel is created from the endpoint when first used. SOAP faults and communication
            // errors reach the caller as exceptions thrown from this call.
            return base.Channel.AsyncManagedQueryResult(request);
        }

        /// <summary>
        /// Fetches the result of a query started with AsyncManagedQuery. It wraps PollId in a
        /// request, sends it and returns only the QueryResult bytes.
        /// </summary>
        public byte[] AsyncManagedQueryResult(string PollId) {
            AsyncManagedQueryResultRequest inValue = new AsyncManagedQueryResultRequest();
            inValue.PollId = PollId;
            // The cast is required because the message-level overload is an explicit interface
            // member, reachable only through the interface type. The public overload takes a
            // string and could not accept the request.
            AsyncManagedQueryResultResponse retVal = ((RiskServerDirectPortType)(this)).AsyncManagedQueryResult(inValue);
            return retVal.QueryResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncManagedQueryResultResponse IxlaBex.WSGatewayRiskServerDirect.RiskServerDirectPortType.ManagedQuery(ManagedQueryRequest request) {
            return base.Channel.ManagedQuery(request);
        }

        /// <summary>
        /// Runs a query and waits for its result in one call. The reply has the same type as
        /// AsyncManagedQueryResult, so the bytes arrive in the same QueryResult element as on the
        /// polling route.
        /// </summary>
        public byte[] ManagedQuery(QueryData QueryData) {
            ManagedQueryRequest inValue = new ManagedQueryRequest();
            inValue.QueryData = QueryData;
            AsyncManagedQueryResultResponse retVal = ((RiskServerDirectPortType)(this)).ManagedQuery(inValue);
            return retVal.QueryResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncManagedQueryResponse IxlaBex.WSGatewayRiskServerDirect.RiskServerDirectPortType.AsyncManagedQuery(ManagedQueryRequest request) {
            return base.Channel.AsyncManagedQuery(request);
        }

        /// <summary>
        /// Starts a query without waiting and returns its PollId, to be passed later to
        /// AsyncManagedQueryResult(string). The method returns null if the reply omits the PollId
        /// element.
        /// </summary>
        public string AsyncManagedQuery(QueryData QueryData) {
            ManagedQueryRequest inValue = new ManagedQueryRequest();
            inValue.QueryData = QueryData;
            AsyncManagedQueryResponse retVal = ((RiskServerDirectPortType)(this)).AsyncManagedQuery(inValue);
            return retVal.PollId;
        }

        /// <summary>
        /// This operation has no public wrapper. It is reachable only by casting the client to
        /// RiskServerDirectPortType, and it sends a body with no elements.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetQuerySimpleStatusResponse IxlaBex.WSGatewayRiskServerDirect.RiskServerDirectPortType.GetQuerySimpleStatus(GetQuerySimpleStatusRequest request) {
            return base.Channel.GetQuerySimpleStatus(request);
        }
    }
}
