using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SOLRETOR.Business.Reporting
{
    public partial class DocxToMarkdownConverter
    {
        /// <summary>
        /// Converts the runs and hyperlinks inside a paragraph or hyperlink, in document order.
        /// Other containers (fields, content controls, insertions) are walked for their runs.
        /// </summary>
        private string ConvertInlineContent(OpenXmlElement element)
        {
            var sb = new StringBuilder();
            foreach (var child in element.Elements())
            {
                switch (child)
                {
                    case Run run:
                        sb.Append(ConvertRun(run));
                        break;

                    case Hyperlink link:
                        sb.Append(ConvertHyperlink(link));
                        break;

                    default:
                        if (child is OpenXmlCompositeElement)
                            sb.Append(ConvertInlineContent(child));
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
