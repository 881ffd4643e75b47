// Written by hand in the shape of the generated ConnectivityPortTypeClient (the service's WSDL is not
// in the tree): the AsyncPolling client and its message contracts.
// Each body member names its namespace in XmlElement too: Mono's XmlSerializer formatter reads it only there.
namespace IxlaBex.WSGatewayAsyncPolling {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [MessageContract(IsWrapped=false)]
    public partial class PollRequest {
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/AsyncPolling/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/AsyncPolling/1.0/wsdl")]
        public string PollId;
    }

    /// <summary>
    /// Completed is true once the call behind the poll id has finished.
    /// </summary>
    [MessageContract(IsWrapped=false)]
    public partial class PollResponse {
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/AsyncPolling/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/AsyncPolling/1.0/wsdl")]
        public bool Completed;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class AsyncPollingPortTypeClient : System.ServiceModel.ClientBase<AsyncPollingPortType>, AsyncPollingPortType {

        public AsyncPollingPortTypeClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PollResponse IxlaBex.WSGatewayAsyncPolling.AsyncPollingPortType.Poll(PollRequest request) {
            return base.Channel.Poll(request);
        }

        public bool Poll(string PollId) {
            PollRequest inValue = new PollRequest();
            inValue.PollId = PollId;
            PollResponse retVal = ((AsyncPollingPortType)(this)).Poll(inValue);
            return retVal.Completed;
        }
    }
}
