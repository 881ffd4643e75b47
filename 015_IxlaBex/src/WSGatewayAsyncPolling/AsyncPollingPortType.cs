namespace IxlaBex.WSGatewayAsyncPolling {
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/AsyncPolling/1.0/wsdl", ConfigurationName="WSGatewayAsyncPolling.AsyncPollingPortType")]
    public interface AsyncPollingPortType {
        
        // CODEGEN: Generating message contract since the operation Poll is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:AsyncPolling:Poll", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/AsyncPolling/1.0/wsdl/AsyncPollingPortType/PollResp" +
            "onse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PollResponse Poll(PollRequest request);
    }
}
