namespace IxlaBex.WSGatewaySecurityData
{
    using System.Xml.Serialization;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl")]
    public enum RMLType {
        
        /// <remarks/>
        RML3,
        
        /// <remarks/>
        RML4,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl", ConfigurationName="WSGatewaySecurityData.SecurityDataPortType")]
    public interface SecurityDataPortType
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:SecurityData:AsyncFastEnrichment", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl/SecurityDataPortType/" +
            "AsyncFastEnrichmentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncFastEnrichmentResponse AsyncFastEnrichment(AsyncFastEnrichmentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:SecurityData:FastEnrichment", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl/SecurityDataPortType/F" +
            "astEnrichmentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        FastEnrichmentResponse FastEnrichment(AsyncFastEnrichmentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:SecurityData:EnrichPositions", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl/SecurityDataPortType/" +
            "EnrichPositionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EnrichPositionsResponse EnrichPositions(EnrichPositionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:SecurityData:AsyncFastEnrichmentResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/SecurityData/1.0/wsdl/SecurityDataPortType/" +
            "AsyncFastEnrichmentResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        FastEnrichmentResponse AsyncFastEnrichmentResult(AsyncFastEnrichmentResultRequest request);
    }
}
