namespace IxlaBex.WSGatewayRiskAnalysis {
    using System;
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum CustomBucketValueDataTypes {
        
        real,
        
        date,
        
        @string,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum HoldingGroupRefType {
        
        client,
        
        rmg,
        
        @virtual,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum HoldingGroupType {
        
        client,
        
        rmg,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        PortfolioScale,
        
        PortfolioValue,
        
        PortfolioWeight,
    }
}
