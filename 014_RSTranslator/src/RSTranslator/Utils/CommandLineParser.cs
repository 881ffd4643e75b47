/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
using SOLRETOR.Data.Enums;

namespace RSTranslator.Utils
{
    class CommandLineParser
    {
        #region MS Public Methods
        public CommandLineParser()
        { }
        #endregion MS Public Methods
    }
}
