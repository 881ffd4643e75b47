// Written by hand from the callers (the service's WSDL is not in the tree): the message contracts of
// PortfolioManagementPortType, one body member each, named as PortfolioManagementPortTypeClient uses them.
// Each body member names its namespace in XmlElement too: Mono's XmlSerializer formatter reads it only there.
namespace IxlaBex.WSGatewayPortfolioManagement {
    using System.ServiceModel;
    using System.Xml.Serialization;

    [MessageContract(IsWrapped=false)]
    public partial class GetMappingParametersRequest {
        /// <summary>
        /// With IsWrapped=false no operation element surrounds the body, so this one field is the
        /// whole SOAP body. Neither attribute sets a name, so the element is named
        /// GetMappingParameters after the field. Renaming the field renames the element on the
        /// wire, and the service would no longer match it.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public GetMappingParameters GetMappingParameters;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetMappingParametersResponse {
        /// <summary>
        /// The reply is a single string element; its text becomes MappingParameters, and a reply
        /// without that element leaves the field null.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public string MappingParameters;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AddPositionsRequest {
        /// <summary>
        /// Order=0 only ranks this member among body members. With one member per contract it
        /// changes nothing, but a second member added here would need its own Order to fix which
        /// element comes first.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public AddPositions AddPositions;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AddPositionsResponse {
        /// <summary>
        /// AddPositionsResult brings back URI bytes plus a PositionTranslationStatus, which is the
        /// same pair UploadPortfoliosResult carries.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public AddPositionsResult AddPositionsResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetTermsAndConditionsRequest {
        /// <summary>
        /// GetTermsAndConditions declares no members, so this request sends an empty
        /// GetTermsAndConditions element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public GetTermsAndConditions GetTermsAndConditions;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetTermsAndConditionsResponse {
        /// <summary>
        /// GetTermsAndConditionsResult has no members, so the serializer skips whatever children
        /// the reply element holds and the object carries no data.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public GetTermsAndConditionsResult GetTermsAndConditionsResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncUploadPortfolioRequest {
        /// <summary>
        /// The element is named UploadPortfolio after the field, not after this contract class. The
        /// payload carries one portfolio's id, date and upload flags.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public UploadPortfolio UploadPortfolio;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncUploadPortfolioResponse {
        /// <summary>
        /// The asynchronous upload answers with nothing but a poll id string, read from a PollId
        /// element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public string PollId;
    }

    [MessageContract(IsWrapped=false)]
    public partial class EnhancedCreateBlendRequest {
        /// <summary>
        /// EnhancedCreateBlend has no members, so the request body is an empty element of that
        /// name.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public EnhancedCreateBlend EnhancedCreateBlend;
    }

    [MessageContract(IsWrapped=false)]
    public partial class EnhancedCreateBlendResponse {
        /// <summary>
        /// EnhancedCreateBlendResult has no members, so any reply content is dropped on reading.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public EnhancedCreateBlendResult EnhancedCreateBlendResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class SetHoldingGroupTagsRequest {
        /// <summary>
        /// SetHoldingGroupTags has no members, so the request is an empty element and sends no
        /// tags.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public SetHoldingGroupTags SetHoldingGroupTags;
    }

    [MessageContract(IsWrapped=false)]
    public partial class SetHoldingGroupTagsResponse {
        /// <summary>
        /// WSGatewayDefaultResponse declares no members, so this reply yields at most an empty
        /// object. Returning without an exception is all it reports.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public WSGatewayDefaultResponse WSGatewayDefaultResponse;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncUploadPortfoliosResultRequest {
        /// <summary>
        /// This is the same element shape as the body of AsyncUploadPortfolioResponse: a lone
        /// PollId string in this namespace. A poll id read from that reply can therefore be set
        /// here unchanged.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public string PollId;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncUploadPortfoliosResultResponse {
        /// <summary>
        /// UploadPortfoliosResult holds URI bytes and one typed PositionTranslationStatus. Its
        /// SummaryInfo carries the position count.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public UploadPortfoliosResult UploadPortfoliosResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncUploadPortfoliosRequest {
        /// <summary>
        /// UploadPortfolios has the upload fields of UploadPortfolio but no PortfolioID.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public UploadPortfolios UploadPortfolios;
    }

    [MessageContract(IsWrapped=false)]
    public partial class DeletePortfolioRequest {
        /// <summary>
        /// DeletePortfolio names the portfolio and the as-of date as plain strings. A null string
        /// is left out of the element rather than sent empty.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public DeletePortfolio DeletePortfolio;
    }

    [MessageContract(IsWrapped=false)]
    public partial class DeletePortfolioResponse {
        /// <summary>
        /// The delete reply is the memberless default response, so it returns no count or status.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public WSGatewayDefaultResponse WSGatewayDefaultResponse;
    }

    [MessageContract(IsWrapped=false)]
    public partial class ListPortfoliosRequest {
        /// <summary>
        /// All three ListPortfolios flags are plain bools without Specified partners, so every
        /// request sends all three, false included.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public ListPortfolios ListPortfolios;
    }

    [MessageContract(IsWrapped=false)]
    public partial class ListPortfoliosResponse {
        /// <summary>
        /// ListPortfoliosResult inherits URI and Item from Result. Item is set only when the reply
        /// holds a PortfolioHandleList element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public ListPortfoliosResult ListPortfoliosResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class UploadPortfolioResponse {
        /// <summary>
        /// Item in UploadPortfolioResult takes the class of whichever status element arrived, so a
        /// reader must test its runtime type before using it.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public UploadPortfolioResult UploadPortfolioResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetUnitizedSecuritiesRequest {
        /// <summary>
        /// GetUnitizedSecurities has no members, so this request is an empty element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public GetUnitizedSecurities GetUnitizedSecurities;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetUnitizedSecuritiesResponse {
        /// <summary>
        /// GetUnitizedSecuritiesResult has no members, so the reply's content is not read.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public GetUnitizedSecuritiesResult GetUnitizedSecuritiesResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class ListPositionsRequest {
        /// <summary>
        /// ListPositions has no members, so this request sends an empty element with no portfolio
        /// or date.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public ListPositions ListPositions;
    }

    [MessageContract(IsWrapped=false)]
    public partial class ListPositionsResponse {
        /// <summary>
        /// ListPositionsResult has no members, so the listed positions are not read into it.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public ListPositionsResult ListPositionsResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class CreateBlendRequest {
        /// <summary>
        /// CreateBlend has no members, so the request is an empty element.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public CreateBlend CreateBlend;
    }

    [MessageContract(IsWrapped=false)]
    public partial class CreateBlendResponse {
        /// <summary>
        /// CreateBlendResult has no members, so nothing from the reply is kept.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public CreateBlendResult CreateBlendResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class AsyncGetPortfolioResultResponse {
        /// <summary>
        /// The body is the base Result type, so only a PortfolioHandleList child lands in Item.
        /// Other children of the reply element are not read into it.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public Result Result;
    }

    [MessageContract(IsWrapped=false)]
    public partial class SetFxHedgePercentRequest {
        /// <summary>
        /// SetFxHedgePercent has no members, so no percentage is sent.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public SetFxHedgePercent SetFxHedgePercent;
    }

    [MessageContract(IsWrapped=false)]
    public partial class SetFxHedgePercentResponse {
        /// <summary>
        /// The reply is the memberless default response.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public WSGatewayDefaultResponse WSGatewayDefaultResponse;
    }

    [MessageContract(IsWrapped=false)]
    public partial class DeletePositionsRequest {
        /// <summary>
        /// DeletePositions has no members, so this request names no positions.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public DeletePositions DeletePositions;
    }

    [MessageContract(IsWrapped=false)]
    public partial class DeletePositionsResponse {
        /// <summary>
        /// The reply is the memberless default response.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public WSGatewayDefaultResponse WSGatewayDefaultResponse;
    }

    [MessageContract(IsWrapped=false)]
    public partial class DeletePositionsByTagRequest {
        /// <summary>
        /// DeletePositionsByTag selects positions by portfolio, date, a SetOperation and a wrapped
        /// list of CustomBucket tags.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public DeletePositionsByTag DeletePositionsByTag;
    }

    [MessageContract(IsWrapped=false)]
    public partial class DeletePositionsByTagResponse {
        /// <summary>
        /// The result lists handles of the deleted positions. Since PositionHandle has no members,
        /// only the array's length says how many were deleted.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public DeletePositionsByTagResult DeletePositionsByTagResult;
    }

    [MessageContract(IsWrapped=false)]
    public partial class GetPortfolioRequest {
        /// <summary>
        /// GetPortfolio carries a portfolio id and an as-of date, each left out when null.
        /// </summary>
        [MessageBodyMember(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl", Order=0)]
        [XmlElement(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
        public GetPortfolio GetPortfolio;
    }
}
