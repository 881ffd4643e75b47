namespace SOLRETOR.Business
{
    public enum LogCategory
    {
        Output,
        Warning,
        Error,
        Highlight,
        None,
        Normal,
        Success,
        Trace,
        Info,
    }
    public interface ILogBuilder
    {
        void Write(LogCategory category, string message);
        void WriteLine(LogCategory category, string message);
        void WriteAllCollectedErrors(bool writeCaption);
    }
}
