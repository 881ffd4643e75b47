// Written by hand in the shape of the generated PortfolioManagementPortTypeClient (the service's WSDL is
// not in the tree): the SecurityData client, its message contracts and the payloads Program uses.
// Each body member names its namespace in XmlElement too: Mono's XmlSerializer formatter reads it only there.
namespace IxlaBex.WSGatewaySecurityData {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl")]
    public partial class EnrichPositions {
        /// <summary>
        /// Sent as a plain string element with no conversion here, so the caller's text is what the
        /// service receives.
        /// </summary>
        public string AsOfDate;
        /// <summary>
        /// XmlSerializer writes this byte array as base64 text.
        /// </summary>
        public byte[] URI;
    }

    /// <summary>
    /// logURI is the position log, resultURI the enriched positions.
    /// </summary>
    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl")]
    public partial class EnrichRMLPositionsResult {
        /// <summary>
        /// XmlSerializer takes element names from these field names, so logURI and resultURI must
        /// keep this exact case to match the reply XML. A missing element leaves its field null.
        /// </summary>
        public byte[] logURI;
        public byte[] resultURI;
    }

    [MessageContract(IsWrapped=false)]
    public partial class EnrichPositionsRequest {
        /// <summary>
        /// With IsWrapped=false, the EnrichPositions element is the SOAP body itself.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl")]
        public EnrichPositions EnrichPositions;
    }

    [MessageContract(IsWrapped=false)]
    public partial class EnrichPositionsResponse {
        /// <summary>
        /// The reply body is this single element. Its two byte arrays are passed to the caller
        /// undecoded.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl")]
        public EnrichRMLPositionsResult EnrichRMLPositionsResult;
    }

    // Messages of operations Program does not call: declared for the service contract, no members.

    [MessageContract(IsWrapped=false)]
    public partial class AsyncFastEnrichmentRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncFastEnrichmentResponse {
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncFastEnrichmentResultRequest {
    }

    [MessageContract(IsWrapped=false)]
    public partial class FastEnrichmentResponse {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SecurityDataPortTypeClient : System.ServiceModel.ClientBase<SecurityDataPortType>, SecurityDataPortType {

        /// <summary>
        /// The client endpoint is looked up by name in the application's configuration, and
        /// remoteAddress overrides the address found there.
        /// </summary>
        public SecurityDataPortTypeClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        /// <summary>
        /// AsyncFastEnrichment, FastEnrichment and AsyncFastEnrichmentResult have only these
        /// explicit, hidden forwards and exchange empty messages. A caller must cast the client to
        /// SecurityDataPortType to reach them.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncFastEnrichmentResponse IxlaBex.WSGatewaySecurityData.SecurityDataPortType.AsyncFastEnrichment(AsyncFastEnrichmentRequest request) {
            return base.Channel.AsyncFastEnrichment(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FastEnrichmentResponse IxlaBex.WSGatewaySecurityData.SecurityDataPortType.FastEnrichment(AsyncFastEnrichmentRequest request) {
            // FastEnrichment takes the same request type as AsyncFastEnrichment and returns the
            // same response type as AsyncFastEnrichmentResult.
            return base.Channel.FastEnrichment(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EnrichPositionsResponse IxlaBex.WSGatewaySecurityData.SecurityDataPortType.EnrichPositions(EnrichPositionsRequest request) {
            return base.Channel.EnrichPositions(request);
        }

        /// <summary>
        /// Wraps the payload in a request message and calls through the interface. It returns only
        /// the result element, or null when the reply lacks it.
        /// </summary>
        public EnrichRMLPositionsResult EnrichPositions(EnrichPositions EnrichPositions1) {
            EnrichPositionsRequest inValue = new EnrichPositionsRequest();
            inValue.EnrichPositions = EnrichPositions1;
            // The interface cast selects the explicit message-level member. The public overload
            // takes an EnrichPositions payload and would not accept the request.
            EnrichPositionsResponse retVal = ((SecurityDataPortType)(this)).EnrichPositions(inValue);
            return retVal.EnrichRMLPositionsResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FastEnrichmentResponse IxlaBex.WSGatewaySecurityData.SecurityDataPortType.AsyncFastEnrichmentResult(AsyncFastEnrichmentResultRequest request) {
            return base.Channel.AsyncFastEnrichmentResult(request);
        }
    }
}
