/*
 * Holds one process-wide string-to-string dictionary, created when the type loads. Data returns
 * that same mutable instance, so a change made through it is seen by every other caller.
 */
using System.Collections.Generic;

namespace RSTranslator.Utils
{
    class Configuration
    {
        #region MS Private Properties
        private static Dictionary<string, string> _config 
            = new Dictionary<string, string>();
        #endregion MS Private Properties
        #region MS Public Properties
        public static Dictionary<string, string> Data
        {
            get { return _config; }
        }
        #endregion MS Public Properties
    }
}
