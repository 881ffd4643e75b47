/*
 * Declares two exception types, one for validation failures and one for configuration failures,
 * each carrying a message and a wrapped cause.
 */
using System;

namespace RSTranslator
{
    class ValidationException : Exception
    {
        public ValidationException(String message, Exception innerException) : base(message, innerException) { }
    }

    class ConfigurationException : Exception
    {
        public ConfigurationException(String message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Passes null as the cause, so InnerException stays null.
        /// </summary>
        public ConfigurationException(String message) : base(message, null) { }
    }
}
