/*
 * Pairs a named argument with the error text shown when that argument is missing; the text's {0}
 * is later filled with the argument name.
 */
namespace RSTranslator.src.Utils
{
    class ReportBatchValidationItem
    {
        public string argumentName
        {
            get;
            private set;
        }
        public string errorMessage
        {
            get;
            private set;
        }

        public ReportBatchValidationItem(string argumentName, string errorMessage)
        {
            this.argumentName = argumentName;
            this.errorMessage = errorMessage;
        }
    }
}
