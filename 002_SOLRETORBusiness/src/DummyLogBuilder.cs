/*
 * An ILogBuilder whose three methods do nothing, so every message and error-report request sent to
 * it is discarded.
 */
namespace SOLRETOR.Business
{
    public class DummyLogBuilder : ILogBuilder
    {
        public void Write(LogCategory category, string message)
        {
        }

        public void WriteLine(LogCategory category, string message)
        {
        }

        public void WriteAllCollectedErrors(bool writeCaption)
        {
        }
    }
}
