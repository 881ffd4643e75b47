namespace IxlaBex.WSGatewayPortfolioManagement {
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", ConfigurationName="WSGatewayPortfolioManagement.PortfolioManagementPortType")]
    public interface PortfolioManagementPortType {
        
        // CODEGEN: Generating message contract since the operation GetMappingParameters is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:GetMappingParameters", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/PortfolioMa" +
            "nagementPortType/GetMappingParametersResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        GetMappingParametersResponse GetMappingParameters(GetMappingParametersRequest request);
        
        // CODEGEN: Generating message contract since the operation AddPositions is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AddPositions", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/PortfolioMa" +
            "nagementPortType/AddPositionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AddPositionsResponse AddPositions(AddPositionsRequest request);
        
        // CODEGEN: Generating message contract since the operation GetTermsAndConditions is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:GetTermsAndConditions", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/GetTermsAndConditionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        GetTermsAndConditionsResponse GetTermsAndConditions(GetTermsAndConditionsRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncUploadPortfolio is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AsyncUploadPortfolio", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/AsyncUploadPortfolioResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AsyncUploadPortfolioResponse AsyncUploadPortfolio(AsyncUploadPortfolioRequest request);

        // CODEGEN: Generating message contract since the operation EnhancedCreateBlend is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:EnhancedCreateBlend", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/EnhancedCreateBlendResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        EnhancedCreateBlendResponse EnhancedCreateBlend(EnhancedCreateBlendRequest request);
        
        // CODEGEN: Generating message contract since the operation SetHoldingGroupTags is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:SetHoldingGroupTags", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/SetHoldingGroupTagsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        SetHoldingGroupTagsResponse SetHoldingGroupTags(SetHoldingGroupTagsRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncUploadPortfoliosResult is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AsyncUploadPortfoliosResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/AsyncUploadPortfoliosResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AsyncUploadPortfoliosResultResponse AsyncUploadPortfoliosResult(AsyncUploadPortfoliosResultRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncUploadPortfolios is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AsyncUploadPortfolios", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/AsyncUploadPortfoliosResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AsyncUploadPortfolioResponse AsyncUploadPortfolios(AsyncUploadPortfoliosRequest request);
        
        // CODEGEN: Generating message contract since the operation DeletePortfolio is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:DeletePortfolio", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/DeletePortfolioResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        DeletePortfolioResponse DeletePortfolio(DeletePortfolioRequest request);
        
        // CODEGEN: Generating message contract since the operation ListPortfolios is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:ListPortfolios", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/ListPortfoliosResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        ListPortfoliosResponse ListPortfolios(ListPortfoliosRequest request);
        
        // CODEGEN: Generating message contract since the operation UploadPortfolio is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:UploadPortfolio", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/UploadPortfolioResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        UploadPortfolioResponse UploadPortfolio(AsyncUploadPortfolioRequest request);
        
        // CODEGEN: Generating message contract since the operation GetUnitizedSecurities is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:GetUnitizedSecurities", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/GetUnitizedSecuritiesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        GetUnitizedSecuritiesResponse GetUnitizedSecurities(GetUnitizedSecuritiesRequest request);
        
        // CODEGEN: Generating message contract since the operation ListPositions is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:ListPositions", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/ListPositionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        ListPositionsResponse ListPositions(ListPositionsRequest request);
        
        // CODEGEN: Generating message contract since the operation CreateBlend is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:CreateBlend", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/CreateBlendResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        CreateBlendResponse CreateBlend(CreateBlendRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncGetPortfolioResult is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AsyncGetPortfolioResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/AsyncGetPortfolioResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AsyncGetPortfolioResultResponse AsyncGetPortfolioResult(AsyncUploadPortfoliosResultRequest request);
        
        // CODEGEN: Generating message contract since the operation SetFxHedgePercent is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:SetFxHedgePercent", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/SetFxHedgePercentResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        SetFxHedgePercentResponse SetFxHedgePercent(SetFxHedgePercentRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncUploadPortfolioResult is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AsyncUploadPortfolioResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/AsyncUploadPortfolioResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        UploadPortfolioResponse AsyncUploadPortfolioResult(AsyncUploadPortfoliosResultRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncAddPositions is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AsyncAddPositions", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/AsyncAddPositionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AsyncUploadPortfolioResponse AsyncAddPositions(AddPositionsRequest request);
        
        // CODEGEN: Generating message contract since the operation DeletePositions is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:DeletePositions", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/DeletePositionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        DeletePositionsResponse DeletePositions(DeletePositionsRequest request);
        
        // CODEGEN: Generating message contract since the operation DeletePositionsByTag is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:DeletePositionsByTag", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/DeletePositionsByTagResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        DeletePositionsByTagResponse DeletePositionsByTag(DeletePositionsByTagRequest request);
        
        // CODEGEN: Generating message contract since the operation GetPortfolio is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:GetPortfolio", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/GetPortfolioResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AsyncGetPortfolioResultResponse GetPortfolio(GetPortfolioRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncGetPortfolio is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AsyncGetPortfolio", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/AsyncGetPortfolioResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AsyncUploadPortfolioResponse AsyncGetPortfolio(GetPortfolioRequest request);
        
        // CODEGEN: Generating message contract since the operation UploadPortfolios is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:UploadPortfolios", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/UploadPortfoliosResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AsyncUploadPortfoliosResultResponse UploadPortfolios(AsyncUploadPortfoliosRequest request);
        
        // CODEGEN: Generating message contract since the operation AsyncAddPositionsResult is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:PortfolioManagement:AsyncAddPositionsResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl/Portfoli" +
            "oManagementPortType/AsyncAddPositionsResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PositionHandle[]))]
        AddPositionsResponse AsyncAddPositionsResult(AsyncUploadPortfoliosResultRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public enum SetOperation {
        
        intersection,
        
        union,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public enum BlendConstituentStatus {
        
        SUCCESS,
        
        WARNING,
        
        FAILURE,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public enum StrictAsOfDateCheckOptions {
        
        checkPortfolio,
        
        checkFilterHoldingGroup,
        
        checkBlendConstituent,
        
        excludeInvalidConstituents,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public enum CustomBucketValueDataTypes {
        
        real,
        
        date,
        
        @string,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        PortfolioScale,
        
        PortfolioValue,
        
        PortfolioWeight,
    }
}
