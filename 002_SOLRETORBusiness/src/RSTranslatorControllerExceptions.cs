/*
 * Defines three exception types that set no message; only the unsupported-version exception
 * carries data, the project version it was given.
 */
using System;

namespace SOLRETOR.Business
{
    public class RSTranslatorControllerProjectNotFoundException : Exception
    {

    }
    public class RSTranslatorControllerProjectIsBrokenException : Exception
    {

    }

    public class RSTranslatorControllerProjectVersionUnsupportedException : Exception
    {
        public int CurrentProjectVersion { get; private set; }

        /// <summary>
        /// Stores only the version number and passes no message to the base Exception.
        /// </summary>
        public RSTranslatorControllerProjectVersionUnsupportedException(int currentProjectVersion)
        {
            this.CurrentProjectVersion = currentProjectVersion;
        }
    }
}
