namespace IxlaBex.WSGatewayConnectivity {
    using System.Diagnostics;
    using System.ComponentModel;
    using System;
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl", ConfigurationName="WSGatewayConnectivity.ConnectivityPortType")]
    public interface ConnectivityPortType {
        
        // CODEGEN: Generating message contract since the operation AsyncPingResult is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:Connectivity:AsyncPingResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl/ConnectivityPortTy" +
            "pe/AsyncPingResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncPingResultResponse AsyncPingResult(AsyncPingResultRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncConsumeTime is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:Connectivity:AsyncConsumeTime", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl/ConnectivityPortTy" +
            "pe/AsyncConsumeTimeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncConsumeTimeResponse AsyncConsumeTime(AsyncConsumeTimeRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncPing is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:Connectivity:AsyncPing", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl/ConnectivityPortTy" +
            "pe/AsyncPingResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncConsumeTimeResponse AsyncPing(AsyncPingRequest request);
        
        // CODEGEN: Generating message contract since the operation ConsumeTime is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:Connectivity:ConsumeTime", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl/ConnectivityPortTy" +
            "pe/ConsumeTimeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ConsumeTimeResponse ConsumeTime(AsyncConsumeTimeRequest request);

        // CODEGEN: Generating message contract since the operation Ping is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:Connectivity:Ping", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl/ConnectivityPortTy" +
            "pe/PingResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncPingResultResponse Ping(AsyncPingRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncConsumeTimeResult is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:Connectivity:AsyncConsumeTimeResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/Connectivity/1.0/wsdl/ConnectivityPortTy" +
            "pe/AsyncConsumeTimeResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ConsumeTimeResponse AsyncConsumeTimeResult(AsyncPingResultRequest request);
    }
    

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ConnectivityPortTypeClient : System.ServiceModel.ClientBase<ConnectivityPortType>, ConnectivityPortType {
        
        public ConnectivityPortTypeClient() {
        }
        
        public ConnectivityPortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ConnectivityPortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ConnectivityPortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ConnectivityPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncPingResultResponse IxlaBex.WSGatewayConnectivity.ConnectivityPortType.AsyncPingResult(AsyncPingResultRequest request) {
            return base.Channel.AsyncPingResult(request);
        }
        
        public string AsyncPingResult(string PollId) {
            AsyncPingResultRequest inValue = new AsyncPingResultRequest();
            inValue.PollId = PollId;
            AsyncPingResultResponse retVal = ((ConnectivityPortType)(this)).AsyncPingResult(inValue);
            return retVal.Pong;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncConsumeTimeResponse IxlaBex.WSGatewayConnectivity.ConnectivityPortType.AsyncConsumeTime(AsyncConsumeTimeRequest request) {
            return base.Channel.AsyncConsumeTime(request);
        }
        
        public string AsyncConsumeTime(string MillisToSleep) {
            AsyncConsumeTimeRequest inValue = new AsyncConsumeTimeRequest();
            inValue.MillisToSleep = MillisToSleep;
            AsyncConsumeTimeResponse retVal = ((ConnectivityPortType)(this)).AsyncConsumeTime(inValue);
            return retVal.PollId;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncConsumeTimeResponse IxlaBex.WSGatewayConnectivity.ConnectivityPortType.AsyncPing(AsyncPingRequest request) {
            return base.Channel.AsyncPing(request);
        }
        
        public string AsyncPing(string Ping) {
            AsyncPingRequest inValue = new AsyncPingRequest();
            inValue.Ping = Ping;
            AsyncConsumeTimeResponse retVal = ((ConnectivityPortType)(this)).AsyncPing(inValue);
            return retVal.PollId;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsumeTimeResponse IxlaBex.WSGatewayConnectivity.ConnectivityPortType.ConsumeTime(AsyncConsumeTimeRequest request) {
            return base.Channel.ConsumeTime(request);
        }
        
        public string ConsumeTime(string MillisToSleep) {
            AsyncConsumeTimeRequest inValue = new AsyncConsumeTimeRequest();
            inValue.MillisToSleep = MillisToSleep;
            ConsumeTimeResponse retVal = ((ConnectivityPortType)(this)).ConsumeTime(inValue);
            return retVal.TimeSlept;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AsyncPingResultResponse IxlaBex.WSGatewayConnectivity.ConnectivityPortType.Ping(AsyncPingRequest request) {
            return base.Channel.Ping(request);
        }
        
        public string Ping(string Ping1) {
            AsyncPingRequest inValue = new AsyncPingRequest();
            inValue.Ping = Ping1;
            AsyncPingResultResponse retVal = ((ConnectivityPortType)(this)).Ping(inValue);
            return retVal.Pong;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsumeTimeResponse IxlaBex.WSGatewayConnectivity.ConnectivityPortType.AsyncConsumeTimeResult(AsyncPingResultRequest request) {
            return base.Channel.AsyncConsumeTimeResult(request);
        }
        
        public string AsyncConsumeTimeResult(string PollId) {
            AsyncPingResultRequest inValue = new AsyncPingResultRequest();
            inValue.PollId = PollId;
            ConsumeTimeResponse retVal = ((ConnectivityPortType)(this)).AsyncConsumeTimeResult(inValue);
            return retVal.TimeSlept;
        }
    }
}
