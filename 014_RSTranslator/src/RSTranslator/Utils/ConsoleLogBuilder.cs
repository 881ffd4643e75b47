using SOLRETOR.Business;
using System;
using System.Collections.Generic;

namespace RSTranslator.Utils
{
    public class ConsoleLogBuilder : ILogBuilder
    {
        #region MS Private Properties

        static Dictionary<LogCategory, ConsoleColor> _colors;
        /// <summary>
        /// Static, so errors from every ConsoleLogBuilder instance gather into one list for
        /// WriteAllCollectedErrors.
        /// </summary>
        static List<string> errorMessages = new List<string>();
        #endregion


        #region MS Public Methods

        static ConsoleLogBuilder()
        {
            _colors = new Dictionary<LogCategory, ConsoleColor>();
            // Captures whatever colour the console had when the type was first used, so Output
            // text keeps the default colour.
            _colors[LogCategory.Output] = Console.ForegroundColor;
            _colors[LogCategory.Warning] = ConsoleColor.Yellow;
            _colors[LogCategory.Error] = ConsoleColor.Red;
            _colors[LogCategory.Highlight] = ConsoleColor.Green;
        }

        public void Write(LogCategory category, string message)
        {
            // An unknown category throws KeyNotFoundException before anything is written or
            // collected.
            Console.ForegroundColor = _colors[category];
            if (category == LogCategory.Error)
                errorMessages.Add(message);
            Console.Out.Write(message);
            Console.ResetColor();
        }
        public void WriteLine(LogCategory category, string message)
        {
            Console.ForegroundColor = _colors[category];
            if (category == LogCategory.Error)
                errorMessages.Add(message);
            Console.Out.WriteLine(message);
            Console.ResetColor();
        }

        /// <summary>
        /// The caption goes through WriteLine with Output, so it is never added to the error list.
        /// With no errors, only the caption prints.
        /// </summary>
        public void WriteAllCollectedErrors(bool writeCaption)
        {
            if (writeCaption)
            {
                string caption = errorMessages.Count > 0
                    ? "Process completed with errors:"
                    : "Process completed successfully.";
                WriteLine(LogCategory.Output, caption);
            }
            Console.ForegroundColor = _colors[LogCategory.Error];
            foreach (string error in errorMessages)
            {
                Console.Out.WriteLine(error);
            }
            Console.ResetColor();
        }
        #endregion
    }
}
