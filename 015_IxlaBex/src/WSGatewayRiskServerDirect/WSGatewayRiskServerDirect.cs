namespace IxlaBex.WSGatewayRiskServerDirect
{
    using System.Xml.Serialization;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl")]
    public enum ExecutionContext {
        
        /// <remarks/>
        analysis,
        
        /// <remarks/>
        reference,
        
        /// <remarks/>
        validation,
        
        /// <remarks/>
        ANY,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl")]
    public enum RSQueryStatus {
        
        /// <remarks/>
        QUERY_NOT_FOUND,
        
        /// <remarks/>
        QUERY_STATUS_GENERATED,
        
        /// <remarks/>
        PENDING,
        
        /// <remarks/>
        IN_PROGRESS,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl")]
    public enum SpecialHandle {
        
        /// <remarks/>
        latestInDatabase,
        
        /// <remarks/>
        ANY,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl", ConfigurationName="WSGatewayRiskServerDirect.RiskServerDirectPortType")]
    public interface RiskServerDirectPortType
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskServerDirect:AsyncManagedQueryResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl/RiskServerD" +
            "irectPortType/AsyncManagedQueryResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncManagedQueryResultResponse AsyncManagedQueryResult(AsyncManagedQueryResultRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskServerDirect:ManagedQuery", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl/RiskServerD" +
            "irectPortType/ManagedQueryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncManagedQueryResultResponse ManagedQuery(ManagedQueryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskServerDirect:AsyncManagedQuery", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl/RiskServerD" +
            "irectPortType/AsyncManagedQueryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncManagedQueryResponse AsyncManagedQuery(ManagedQueryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskServerDirect:GetQuerySimpleStatus", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskServerDirect/1.0/wsdl/RiskServerD" +
            "irectPortType/GetQuerySimpleStatusResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetQuerySimpleStatusResponse GetQuerySimpleStatus(GetQuerySimpleStatusRequest request);
    }
}
