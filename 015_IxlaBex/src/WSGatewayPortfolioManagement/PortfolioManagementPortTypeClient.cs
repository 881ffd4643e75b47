namespace IxlaBex.WSGatewayPortfolioManagement {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PortfolioManagementPortTypeClient : System.ServiceModel.ClientBase<PortfolioManagementPortType>, PortfolioManagementPortType {
        
        public PortfolioManagementPortTypeClient() {
        }
        
        public PortfolioManagementPortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PortfolioManagementPortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PortfolioManagementPortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PortfolioManagementPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.GetMappingParametersResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.GetMappingParameters(IxlaBex.WSGatewayPortfolioManagement.GetMappingParametersRequest request) {
            return base.Channel.GetMappingParameters(request);
        }
        
        public string GetMappingParameters(GetMappingParameters GetMappingParameters1) {
            IxlaBex.WSGatewayPortfolioManagement.GetMappingParametersRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.GetMappingParametersRequest();
            inValue.GetMappingParameters = GetMappingParameters1;
            IxlaBex.WSGatewayPortfolioManagement.GetMappingParametersResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).GetMappingParameters(inValue);
            return retVal.MappingParameters;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AddPositionsResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AddPositions(IxlaBex.WSGatewayPortfolioManagement.AddPositionsRequest request) {
            return base.Channel.AddPositions(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.AddPositionsResult AddPositions(AddPositions AddPositions1) {
            IxlaBex.WSGatewayPortfolioManagement.AddPositionsRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AddPositionsRequest();
            inValue.AddPositions = AddPositions1;
            IxlaBex.WSGatewayPortfolioManagement.AddPositionsResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AddPositions(inValue);
            return retVal.AddPositionsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.GetTermsAndConditionsResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.GetTermsAndConditions(IxlaBex.WSGatewayPortfolioManagement.GetTermsAndConditionsRequest request) {
            return base.Channel.GetTermsAndConditions(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.GetTermsAndConditionsResult GetTermsAndConditions(GetTermsAndConditions GetTermsAndConditions1) {
            IxlaBex.WSGatewayPortfolioManagement.GetTermsAndConditionsRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.GetTermsAndConditionsRequest();
            inValue.GetTermsAndConditions = GetTermsAndConditions1;
            IxlaBex.WSGatewayPortfolioManagement.GetTermsAndConditionsResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).GetTermsAndConditions(inValue);
            return retVal.GetTermsAndConditionsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AsyncUploadPortfolio(IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioRequest request) {
            return base.Channel.AsyncUploadPortfolio(request);
        }
        
        public string AsyncUploadPortfolio(UploadPortfolio UploadPortfolio) {
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioRequest();
            inValue.UploadPortfolio = UploadPortfolio;
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AsyncUploadPortfolio(inValue);
            return retVal.PollId;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.EnhancedCreateBlendResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.EnhancedCreateBlend(IxlaBex.WSGatewayPortfolioManagement.EnhancedCreateBlendRequest request) {
            return base.Channel.EnhancedCreateBlend(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.EnhancedCreateBlendResult EnhancedCreateBlend(EnhancedCreateBlend EnhancedCreateBlend1) {
            IxlaBex.WSGatewayPortfolioManagement.EnhancedCreateBlendRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.EnhancedCreateBlendRequest();
            inValue.EnhancedCreateBlend = EnhancedCreateBlend1;
            IxlaBex.WSGatewayPortfolioManagement.EnhancedCreateBlendResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).EnhancedCreateBlend(inValue);
            return retVal.EnhancedCreateBlendResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.SetHoldingGroupTagsResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.SetHoldingGroupTags(IxlaBex.WSGatewayPortfolioManagement.SetHoldingGroupTagsRequest request) {
            return base.Channel.SetHoldingGroupTags(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.WSGatewayDefaultResponse SetHoldingGroupTags(SetHoldingGroupTags SetHoldingGroupTags1) {
            IxlaBex.WSGatewayPortfolioManagement.SetHoldingGroupTagsRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.SetHoldingGroupTagsRequest();
            inValue.SetHoldingGroupTags = SetHoldingGroupTags1;
            IxlaBex.WSGatewayPortfolioManagement.SetHoldingGroupTagsResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).SetHoldingGroupTags(inValue);
            return retVal.WSGatewayDefaultResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AsyncUploadPortfoliosResult(IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest request) {
            return base.Channel.AsyncUploadPortfoliosResult(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.UploadPortfoliosResult AsyncUploadPortfoliosResult(string PollId) {
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest();
            inValue.PollId = PollId;
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AsyncUploadPortfoliosResult(inValue);
            return retVal.UploadPortfoliosResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AsyncUploadPortfolios(IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosRequest request) {
            return base.Channel.AsyncUploadPortfolios(request);
        }
        
        public string AsyncUploadPortfolios(UploadPortfolios UploadPortfolios) {
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosRequest();
            inValue.UploadPortfolios = UploadPortfolios;
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AsyncUploadPortfolios(inValue);
            return retVal.PollId;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.DeletePortfolioResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.DeletePortfolio(IxlaBex.WSGatewayPortfolioManagement.DeletePortfolioRequest request) {
            return base.Channel.DeletePortfolio(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.WSGatewayDefaultResponse DeletePortfolio(DeletePortfolio DeletePortfolio1) {
            IxlaBex.WSGatewayPortfolioManagement.DeletePortfolioRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.DeletePortfolioRequest();
            inValue.DeletePortfolio = DeletePortfolio1;
            IxlaBex.WSGatewayPortfolioManagement.DeletePortfolioResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).DeletePortfolio(inValue);
            return retVal.WSGatewayDefaultResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.ListPortfoliosResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.ListPortfolios(IxlaBex.WSGatewayPortfolioManagement.ListPortfoliosRequest request) {
            return base.Channel.ListPortfolios(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.ListPortfoliosResult ListPortfolios(ListPortfolios ListPortfolios1) {
            IxlaBex.WSGatewayPortfolioManagement.ListPortfoliosRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.ListPortfoliosRequest();
            inValue.ListPortfolios = ListPortfolios1;
            IxlaBex.WSGatewayPortfolioManagement.ListPortfoliosResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).ListPortfolios(inValue);
            return retVal.ListPortfoliosResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.UploadPortfolioResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.UploadPortfolio(IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioRequest request) {
            return base.Channel.UploadPortfolio(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.UploadPortfolioResult UploadPortfolio(UploadPortfolio UploadPortfolio1) {
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioRequest();
            inValue.UploadPortfolio = UploadPortfolio1;
            IxlaBex.WSGatewayPortfolioManagement.UploadPortfolioResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).UploadPortfolio(inValue);
            return retVal.UploadPortfolioResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.GetUnitizedSecuritiesResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.GetUnitizedSecurities(IxlaBex.WSGatewayPortfolioManagement.GetUnitizedSecuritiesRequest request) {
            return base.Channel.GetUnitizedSecurities(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.GetUnitizedSecuritiesResult GetUnitizedSecurities(GetUnitizedSecurities GetUnitizedSecurities1) {
            IxlaBex.WSGatewayPortfolioManagement.GetUnitizedSecuritiesRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.GetUnitizedSecuritiesRequest();
            inValue.GetUnitizedSecurities = GetUnitizedSecurities1;
            IxlaBex.WSGatewayPortfolioManagement.GetUnitizedSecuritiesResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).GetUnitizedSecurities(inValue);
            return retVal.GetUnitizedSecuritiesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.ListPositionsResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.ListPositions(IxlaBex.WSGatewayPortfolioManagement.ListPositionsRequest request) {
            return base.Channel.ListPositions(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.ListPositionsResult ListPositions(ListPositions ListPositions1) {
            IxlaBex.WSGatewayPortfolioManagement.ListPositionsRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.ListPositionsRequest();
            inValue.ListPositions = ListPositions1;
            IxlaBex.WSGatewayPortfolioManagement.ListPositionsResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).ListPositions(inValue);
            return retVal.ListPositionsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.CreateBlendResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.CreateBlend(IxlaBex.WSGatewayPortfolioManagement.CreateBlendRequest request) {
            return base.Channel.CreateBlend(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.CreateBlendResult CreateBlend(CreateBlend CreateBlend1) {
            IxlaBex.WSGatewayPortfolioManagement.CreateBlendRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.CreateBlendRequest();
            inValue.CreateBlend = CreateBlend1;
            IxlaBex.WSGatewayPortfolioManagement.CreateBlendResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).CreateBlend(inValue);
            return retVal.CreateBlendResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AsyncGetPortfolioResultResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AsyncGetPortfolioResult(IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest request) {
            return base.Channel.AsyncGetPortfolioResult(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.Result AsyncGetPortfolioResult(string PollId) {
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest();
            inValue.PollId = PollId;
            IxlaBex.WSGatewayPortfolioManagement.AsyncGetPortfolioResultResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AsyncGetPortfolioResult(inValue);
            return retVal.Result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.SetFxHedgePercentResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.SetFxHedgePercent(IxlaBex.WSGatewayPortfolioManagement.SetFxHedgePercentRequest request) {
            return base.Channel.SetFxHedgePercent(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.WSGatewayDefaultResponse SetFxHedgePercent(SetFxHedgePercent SetFxHedgePercent1) {
            IxlaBex.WSGatewayPortfolioManagement.SetFxHedgePercentRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.SetFxHedgePercentRequest();
            inValue.SetFxHedgePercent = SetFxHedgePercent1;
            IxlaBex.WSGatewayPortfolioManagement.SetFxHedgePercentResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).SetFxHedgePercent(inValue);
            return retVal.WSGatewayDefaultResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.UploadPortfolioResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AsyncUploadPortfolioResult(IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest request) {
            return base.Channel.AsyncUploadPortfolioResult(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.UploadPortfolioResult AsyncUploadPortfolioResult(string PollId) {
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest();
            inValue.PollId = PollId;
            IxlaBex.WSGatewayPortfolioManagement.UploadPortfolioResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AsyncUploadPortfolioResult(inValue);
            return retVal.UploadPortfolioResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AsyncAddPositions(IxlaBex.WSGatewayPortfolioManagement.AddPositionsRequest request) {
            return base.Channel.AsyncAddPositions(request);
        }
        
        public string AsyncAddPositions(AddPositions AddPositions) {
            IxlaBex.WSGatewayPortfolioManagement.AddPositionsRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AddPositionsRequest();
            inValue.AddPositions = AddPositions;
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AsyncAddPositions(inValue);
            return retVal.PollId;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.DeletePositionsResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.DeletePositions(IxlaBex.WSGatewayPortfolioManagement.DeletePositionsRequest request) {
            return base.Channel.DeletePositions(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.WSGatewayDefaultResponse DeletePositions(DeletePositions DeletePositions1) {
            IxlaBex.WSGatewayPortfolioManagement.DeletePositionsRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.DeletePositionsRequest();
            inValue.DeletePositions = DeletePositions1;
            IxlaBex.WSGatewayPortfolioManagement.DeletePositionsResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).DeletePositions(inValue);
            return retVal.WSGatewayDefaultResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.DeletePositionsByTagResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.DeletePositionsByTag(IxlaBex.WSGatewayPortfolioManagement.DeletePositionsByTagRequest request) {
            return base.Channel.DeletePositionsByTag(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.DeletePositionsByTagResult DeletePositionsByTag(DeletePositionsByTag DeletePositionsByTag1) {
            IxlaBex.WSGatewayPortfolioManagement.DeletePositionsByTagRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.DeletePositionsByTagRequest();
            inValue.DeletePositionsByTag = DeletePositionsByTag1;
            IxlaBex.WSGatewayPortfolioManagement.DeletePositionsByTagResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).DeletePositionsByTag(inValue);
            return retVal.DeletePositionsByTagResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AsyncGetPortfolioResultResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.GetPortfolio(IxlaBex.WSGatewayPortfolioManagement.GetPortfolioRequest request) {
            return base.Channel.GetPortfolio(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.Result GetPortfolio(GetPortfolio GetPortfolio1) {
            IxlaBex.WSGatewayPortfolioManagement.GetPortfolioRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.GetPortfolioRequest();
            inValue.GetPortfolio = GetPortfolio1;
            IxlaBex.WSGatewayPortfolioManagement.AsyncGetPortfolioResultResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).GetPortfolio(inValue);
            return retVal.Result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AsyncGetPortfolio(IxlaBex.WSGatewayPortfolioManagement.GetPortfolioRequest request) {
            return base.Channel.AsyncGetPortfolio(request);
        }
        
        public string AsyncGetPortfolio(GetPortfolio GetPortfolio) {
            IxlaBex.WSGatewayPortfolioManagement.GetPortfolioRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.GetPortfolioRequest();
            inValue.GetPortfolio = GetPortfolio;
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfolioResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AsyncGetPortfolio(inValue);
            return retVal.PollId;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.UploadPortfolios(IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosRequest request) {
            return base.Channel.UploadPortfolios(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.UploadPortfoliosResult UploadPortfolios(UploadPortfolios UploadPortfolios1) {
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosRequest();
            inValue.UploadPortfolios = UploadPortfolios1;
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).UploadPortfolios(inValue);
            return retVal.UploadPortfoliosResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IxlaBex.WSGatewayPortfolioManagement.AddPositionsResponse IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType.AsyncAddPositionsResult(IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest request) {
            return base.Channel.AsyncAddPositionsResult(request);
        }
        
        public IxlaBex.WSGatewayPortfolioManagement.AddPositionsResult AsyncAddPositionsResult(string PollId) {
            IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest inValue = new IxlaBex.WSGatewayPortfolioManagement.AsyncUploadPortfoliosResultRequest();
            inValue.PollId = PollId;
            IxlaBex.WSGatewayPortfolioManagement.AddPositionsResponse retVal = ((IxlaBex.WSGatewayPortfolioManagement.PortfolioManagementPortType)(this)).AsyncAddPositionsResult(inValue);
            return retVal.AddPositionsResult;
        }
    }
}
