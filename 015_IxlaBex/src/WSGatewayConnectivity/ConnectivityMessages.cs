// Written by hand from the callers (the service's WSDL is not in the tree): the message contracts of
// ConnectivityPortType, one body member each, named as ConnectivityPortTypeClient uses them.
// Each body member names its namespace in XmlElement too: Mono's XmlSerializer formatter reads it only there.
namespace IxlaBex.WSGatewayConnectivity {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [MessageContract(IsWrapped=false)]
    public partial class AsyncPingRequest {
        /// <summary>
        /// With the contract unwrapped, this field is the whole SOAP body: an element named after
        /// the field, in the Connectivity namespace, with no wrapper element around it.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl")]
        public string Ping;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncPingResultRequest {
        /// <summary>
        /// The element name comes from the field name, so renaming PollId changes the message on
        /// the wire.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl")]
        public string PollId;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncPingResultResponse {
        /// <summary>
        /// Order 0 puts this member first; as the only body member it is the only element read from
        /// the response.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl")]
        public string Pong;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncConsumeTimeRequest {
        /// <summary>
        /// MillisToSleep is carried as a string, not a number, so any conversion is left to the
        /// caller.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl")]
        public string MillisToSleep;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncConsumeTimeResponse {
        /// <summary>
        /// This member has the same element name and namespace as the PollId of
        /// AsyncPingResultRequest.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl")]
        public string PollId;
    }

    [MessageContract(IsWrapped=false)]
    public partial class ConsumeTimeResponse {
        /// <summary>
        /// TimeSlept comes back as a string, read as it stands.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl")]
        public string TimeSlept;
    }
}
