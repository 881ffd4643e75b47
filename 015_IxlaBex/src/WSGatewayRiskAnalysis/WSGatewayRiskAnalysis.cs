namespace IxlaBex.WSGatewayRiskAnalysis
{
    using System.Xml.Serialization;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", IncludeInSchema=false)]
    public enum ItemChoiceType1 {
        
        /// <remarks/>
        Quantity,
        
        /// <remarks/>
        Scale,
        
        /// <remarks/>
        Weight,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum Operator {
        
        /// <remarks/>
        intersection,
        
        /// <remarks/>
        union,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum PortfolioType {
        
        /// <remarks/>
        client,
        
        /// <remarks/>
        rmg,
        
        /// <remarks/>
        @virtual,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum PositionLogMode {
        
        /// <remarks/>
        SuppressSuccessfulPositions,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum RMLType {
        
        /// <remarks/>
        RML3,
        
        /// <remarks/>
        RML4,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum RealConstraintDimensionType {
        
        /// <remarks/>
        yearsToMaturity,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum ResultsAttachmentFormat {
        
        /// <remarks/>
        ETML,
        
        /// <remarks/>
        RML,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum StrictAsOfDateCheckOptions {
        
        /// <remarks/>
        checkPortfolio,
        
        /// <remarks/>
        checkFilterHoldingGroup,
        
        /// <remarks/>
        checkBlendConstituent,
        
        /// <remarks/>
        excludeInvalidConstituents,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl")]
    public enum TagConstraintDimensionType {
        
        /// <remarks/>
        currency,
        
        /// <remarks/>
        longShort,
        
        /// <remarks/>
        positionType,
        
        /// <remarks/>
        securityType,
        
        /// <remarks/>
        yieldCurveFamily,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl", ConfigurationName="WSGatewayRiskAnalysis.RiskAnalysisPortType")]
    public interface RiskAnalysisPortType
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:UploadQueryTemplate", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/UploadQueryTemplateResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UploadQueryTemplateResponse UploadQueryTemplate(UploadQueryTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AsyncAnalyzeRiskOfPositionsResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AsyncAnalyzeRiskOfPositionsResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfPositionsResultResponse AsyncAnalyzeRiskOfPositionsResult(AsyncAnalyzeRiskOfPositionsResultRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AsyncAnalyzeRiskOfWhatIf", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AsyncAnalyzeRiskOfWhatIfResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfWhatIfResponse AsyncAnalyzeRiskOfWhatIf(AsyncAnalyzeRiskOfWhatIfRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AsyncAnalyzeRiskOfPortfolios", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AsyncAnalyzeRiskOfPortfoliosResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfWhatIfResponse AsyncAnalyzeRiskOfPortfolios(AsyncAnalyzeRiskOfPortfoliosRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:ListQueryTemplates", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/ListQueryTemplatesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ListQueryTemplatesResponse ListQueryTemplates(ListQueryTemplatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AsyncAnalyzeRiskOfPortfoliosResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AsyncAnalyzeRiskOfPortfoliosResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfPortfoliosResultResponse AsyncAnalyzeRiskOfPortfoliosResult(AsyncAnalyzeRiskOfPositionsResultRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AsyncAnalyzeRiskOfHoldingGroupsResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AsyncAnalyzeRiskOfHoldingGroupsResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfHoldingGroupsResultResponse AsyncAnalyzeRiskOfHoldingGroupsResult(AsyncAnalyzeRiskOfPositionsResultRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AsyncAnalyzeRiskOfHoldingGroups", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AsyncAnalyzeRiskOfHoldingGroupsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfWhatIfResponse AsyncAnalyzeRiskOfHoldingGroups(AsyncAnalyzeRiskOfHoldingGroupsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:DeleteQueryTemplate", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/DeleteQueryTemplateResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteQueryTemplateResponse DeleteQueryTemplate(DeleteQueryTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AnalyzeRiskOfPositions", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AnalyzeRiskOfPositionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfPositionsResultResponse AnalyzeRiskOfPositions(AnalyzeRiskOfPositionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AnalyzeRiskOfPortfolios", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AnalyzeRiskOfPortfoliosResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfPortfoliosResultResponse AnalyzeRiskOfPortfolios(AsyncAnalyzeRiskOfPortfoliosRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AnalyzeRiskOfWhatIf", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AnalyzeRiskOfWhatIfResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AnalyzeRiskOfWhatIfResponse AnalyzeRiskOfWhatIf(AsyncAnalyzeRiskOfWhatIfRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:GetQueryTemplate", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/GetQueryTemplateResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetQueryTemplateResponse GetQueryTemplate(GetQueryTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AsyncAnalyzeRiskOfPositions", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AsyncAnalyzeRiskOfPositionsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfWhatIfResponse AsyncAnalyzeRiskOfPositions(AnalyzeRiskOfPositionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AnalyzeRiskOfHoldingGroups", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AnalyzeRiskOfHoldingGroupsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AsyncAnalyzeRiskOfHoldingGroupsResultResponse AnalyzeRiskOfHoldingGroups(AsyncAnalyzeRiskOfHoldingGroupsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:RiskMetricsWS:1.0:RiskAnalysis:AsyncAnalyzeRiskOfWhatIfResult", ReplyAction="http://ondemand.riskmetrics.com/WSGateway/RiskAnalysis/1.0/wsdl/RiskAnalysisPorty" +
            "pe/AsyncAnalyzeRiskOfWhatIfResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AnalyzeRiskOfWhatIfResponse AsyncAnalyzeRiskOfWhatIfResult(AsyncAnalyzeRiskOfPositionsResultRequest request);
    }
}
