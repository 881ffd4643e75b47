// Written by hand from the callers (the service's WSDL is not in the tree): the PortfolioManagement
// payloads, with the members Program and the message contracts use.
namespace IxlaBex.WSGatewayPortfolioManagement {
    using System.Xml.Serialization;

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class UploadPortfolio {
        /// <summary>
        /// XmlSerializer writes a byte[] as base64 text, so URI travels as a base64 string of these
        /// bytes; a null array omits the element.
        /// </summary>
        public byte[] URI;
        /// <summary>
        /// XmlSerializer writes child elements in field declaration order, so reordering these
        /// fields reorders the elements sent.
        /// </summary>
        public string PortfolioID;
        /// <summary>
        /// The as-of date is a plain string, passed through with no format check here.
        /// </summary>
        public string AsOfDate;
        public bool PositionDetailLogAsAttachment;
        /// <summary>
        /// Because this Specified flag exists, XmlSerializer writes PositionDetailLogAsAttachment
        /// only when the flag is true. For example, setting the value to true with the flag still
        /// false sends no element at all. On reading, the flag turns true when the element is
        /// present.
        /// </summary>
        [XmlIgnore]
        public bool PositionDetailLogAsAttachmentSpecified;
        public bool SuppressPositionLog;
        /// <summary>
        /// SuppressPositionLog is written only when this flag is true.
        /// </summary>
        [XmlIgnore]
        public bool SuppressPositionLogSpecified;
        public bool UploadSharedPortfolio;
        /// <summary>
        /// UploadSharedPortfolio is likewise sent only with this flag set.
        /// </summary>
        [XmlIgnore]
        public bool UploadSharedPortfolioSpecified;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class UploadPortfolios {
        /// <summary>
        /// These fields match UploadPortfolio except for the missing PortfolioID, and they follow
        /// the same Specified rules.
        /// </summary>
        public byte[] URI;
        public string AsOfDate;
        public bool PositionDetailLogAsAttachment;
        [XmlIgnore]
        public bool PositionDetailLogAsAttachmentSpecified;
        public bool SuppressPositionLog;
        [XmlIgnore]
        public bool SuppressPositionLogSpecified;
        public bool UploadSharedPortfolio;
        [XmlIgnore]
        public bool UploadSharedPortfolioSpecified;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class AddPositions {
        public byte[] URI;
        public string AsOfDate;
        /// <summary>
        /// This SuppressPositionLog has no Specified partner, so it is always written, false
        /// included, unlike the flag of the same name in the upload payloads.
        /// </summary>
        public bool SuppressPositionLog;
        public bool PositionDetailLogAsAttachment;
        [XmlIgnore]
        public bool PositionDetailLogAsAttachmentSpecified;
    }

    /// <summary>
    /// Item is a PortfolioUploadStatus for an RML3 upload and a PositionTranslationStatus for RML4.
    /// </summary>
    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class UploadPortfolioResult {
        public byte[] URI;
        /// <summary>
        /// The two XmlElement attributes form a choice keyed by element name. A
        /// PortfolioUploadStatus element becomes a PortfolioUploadStatus object and a
        /// PositionTranslationStatus element a PositionTranslationStatus object. Serializing an
        /// Item of any other type throws.
        /// </summary>
        [XmlElement("PortfolioUploadStatus", typeof(PortfolioUploadStatus))]
        [XmlElement("PositionTranslationStatus", typeof(PositionTranslationStatus))]
        public object Item;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class PortfolioUploadStatus {
        /// <summary>
        /// Status is kept as raw text; no set of values is checked here.
        /// </summary>
        public string Status;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class PositionTranslationStatus {
        public SummaryInfo SummaryInfo;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class SummaryInfo {
        /// <summary>
        /// A missing PositionCount element leaves 0, and text that is not an integer makes
        /// deserialization throw.
        /// </summary>
        public int PositionCount;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class UploadPortfoliosResult {
        public byte[] URI;
        /// <summary>
        /// Unlike UploadPortfolioResult, the status here is a typed field rather than a choice, so
        /// no type test is needed.
        /// </summary>
        public PositionTranslationStatus PositionTranslationStatus;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class AddPositionsResult {
        public byte[] URI;
        public PositionTranslationStatus PositionTranslationStatus;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class DeletePortfolio {
        /// <summary>
        /// A null PortfolioID or AsOfDate is omitted from the request.
        /// </summary>
        public string PortfolioID;
        public string AsOfDate;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class ListPortfolios {
        /// <summary>
        /// None of the three bools has a Specified partner, so each is always sent.
        /// </summary>
        public bool IncludeAsOfDates;
        public bool IncludeAllAttributes;
        public bool ResultAsAttachment;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class Result {
        public byte[] URI;
        /// <summary>
        /// Only a PortfolioHandleList element maps to Item; with no such element Item stays null.
        /// </summary>
        [XmlElement("PortfolioHandleList", typeof(PortfolioHandleList))]
        public object Item;
    }

    /// <summary>
    /// The ListPortfolios answer has the shape of Result, which Program reads it as.
    /// </summary>
    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class ListPortfoliosResult : Result {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class PortfolioHandleList {
        /// <summary>
        /// XmlElement on an array writes each handle as a sibling PortfolioHandle element, with no
        /// wrapper element around them.
        /// </summary>
        [XmlElement("PortfolioHandle")]
        public PortfolioHandle[] PortfolioHandle;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class PortfolioHandle {
        public string DisplayName;
        public string PortfolioID;
        /// <summary>
        /// XmlArrayItem keeps a wrapper, so the dates sit as AsOfDate children inside an
        /// AsOfDateList element.
        /// </summary>
        [XmlArrayItem("AsOfDate")]
        public string[] AsOfDateList;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class PositionHandle {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class GetPortfolio {
        public string PortfolioID;
        public string AsOfDate;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class DeletePositionsByTag {
        public string PortfolioID;
        public string AsOfDate;
        public SetOperation SetOperation;
        /// <summary>
        /// The buckets go inside a CustomBucketList wrapper, one CustomBucket element each. A null
        /// array omits the wrapper, while an empty array sends it empty.
        /// </summary>
        [XmlArrayItem("CustomBucket")]
        public CustomBucket[] CustomBucketList;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class CustomBucket {
        public string CustomDimensionName;
        public CustomBucketValue CustomBucketValue;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class CustomBucketValue {
        /// <summary>
        /// The type value is written as an attribute named type on the CustomBucketValue element,
        /// not as a child element.
        /// </summary>
        [XmlAttribute]
        public CustomBucketValueDataTypes type;
        /// <summary>
        /// XmlText makes Value the element's text. For example, Value "Equity" gives
        /// &lt;CustomBucketValue type="..."&gt;Equity&lt;/CustomBucketValue&gt;.
        /// </summary>
        [XmlText]
        public string Value;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class DeletePositionsByTagResult {
        /// <summary>
        /// Each PositionHandle child deserializes to an empty object, so the array's length is the
        /// only information kept.
        /// </summary>
        [XmlArrayItem("PositionHandle")]
        public PositionHandle[] DeletedPositionHandleList;
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class WSGatewayDefaultResponse {
    }

    // Payloads of operations Program does not call: declared for the service contract, no members.

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class GetMappingParameters {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class GetTermsAndConditions {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class GetTermsAndConditionsResult {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class CreateBlend {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class CreateBlendResult {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class EnhancedCreateBlend {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class EnhancedCreateBlendResult {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class GetUnitizedSecurities {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class GetUnitizedSecuritiesResult {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class ListPositions {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class ListPositionsResult {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class SetFxHedgePercent {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class SetHoldingGroupTags {
    }

    [XmlType(Namespace="http://ondemand.riskmetrics.com/WSGateway/PortfolioManagement/1.0/wsdl")]
    public partial class DeletePositions {
    }
}
