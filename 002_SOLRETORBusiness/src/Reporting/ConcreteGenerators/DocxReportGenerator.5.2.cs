namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {
    }
}
