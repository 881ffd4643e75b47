/*
 * Defines the log sink that query building writes to, tagging each message with one of four
 * categories.
 */
namespace SOLRETOR.Business
{
    public enum LogCategory
    {
        Output,
        Warning,
        Error,
        Highlight,
    }
    public interface ILogBuilder
    {
        void Write(LogCategory category, string message);
        void WriteLine(LogCategory category, string message);
        void WriteAllCollectedErrors(bool writeCaption);
    }
}
