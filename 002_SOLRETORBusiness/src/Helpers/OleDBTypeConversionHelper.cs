/*
 * Translates OLE DB type names into .NET types and into MS Jet column type names, using lookup
 * tables filled once in the static constructor. An unknown name falls back to string or "Text"
 * instead of throwing. The list of supported system type names is built from the .NET type table,
 * so a new mapping there also widens what GetSupportedTypeName accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.Business.Helpers
{
    public class OleDBTypeConversionHelper
    {
        /// <summary>
        /// Maps an OLE DB type name such as DBTYPE_I4 to the .NET type used for its values.
        /// </summary>
        private static Dictionary<string, Type> conversionDictionary = new Dictionary<string, Type>();
        /// <summary>
        /// Takes both OLE DB names and .NET type names as keys, so one lookup serves either form.
        /// </summary>
        private static Dictionary<string, string> conversionMSJetDictionary = new Dictionary<string, string>();
        private static List<string> supportedSystemTypeNames = new List<string>();

        static OleDBTypeConversionHelper ()

        {
            conversionDictionary.Add("DBTYPE_I2", typeof(Int16));
            conversionDictionary.Add("DBTYPE_I4", typeof(Int32));
            conversionDictionary.Add("DBTYPE_I8", typeof(Int64));
            // Unsigned one-byte values are widened to Int16, which holds their whole 0 to 255
            // range.
            conversionDictionary.Add("DBTYPE_UI1", typeof(Int16));
            conversionDictionary.Add("DBTYPE_R8", typeof(Double));
            conversionDictionary.Add("DBTYPE_R4", typeof(Single));
            conversionDictionary.Add("DBTYPE_NUMERIC", typeof(Decimal));
            conversionDictionary.Add("DBTYPE_WLONGVARCHAR", typeof(String));
            conversionDictionary.Add("DBTYPE_WCHAR", typeof(String));
            conversionDictionary.Add("DBTYPE_WVARCHAR", typeof(String));
            conversionDictionary.Add("DBTYPE_BOOL", typeof(Boolean));
            conversionDictionary.Add("DBTYPE_DATE", typeof(DateTime));
            conversionDictionary.Add("DBTYPE_DBDATE", typeof(DateTime));
            conversionDictionary.Add("DBTYPE_DBTIME", typeof(DateTime));
            conversionDictionary.Add("DBTYPE_DBTIMESTAMP", typeof(DateTime));
            
            conversionMSJetDictionary.Add("DBTYPE_I2", "Short");
            conversionMSJetDictionary.Add("DBTYPE_I4", "Long");
            conversionMSJetDictionary.Add("DBTYPE_I8", "Long");
            conversionMSJetDictionary.Add("DBTYPE_UI1", "Short");
            conversionMSJetDictionary.Add("DBTYPE_R8", "Double");
            conversionMSJetDictionary.Add("DBTYPE_R4", "Double");
            conversionMSJetDictionary.Add("DBTYPE_NUMERIC", "Double");
            conversionMSJetDictionary.Add("DBTYPE_WLONGVARCHAR", "Text");
            conversionMSJetDictionary.Add("DBTYPE_WCHAR", "Text");
            conversionMSJetDictionary.Add("DBTYPE_WVARCHAR", "Text");
            conversionMSJetDictionary.Add("DBTYPE_BOOL", "Bit");
            conversionMSJetDictionary.Add("DBTYPE_DATE", "DateTime");
            conversionMSJetDictionary.Add("DBTYPE_DBDATE", "DateTime");
            conversionMSJetDictionary.Add("DBTYPE_DBTIME", "DateTime");
            conversionMSJetDictionary.Add("DBTYPE_DBTIMESTAMP", "DateTime");

            // These keys let the Name of a type returned by ConvertOleDBTypeToSystemType be mapped
            // to Jet as well; for example, Int32 gives Long.
            conversionMSJetDictionary.Add("Int16", "Short");
            conversionMSJetDictionary.Add("Int32", "Long");
            conversionMSJetDictionary.Add("Int64", "Long");
            conversionMSJetDictionary.Add("Double", "Double");
            conversionMSJetDictionary.Add("Single", "Double");
            conversionMSJetDictionary.Add("Decimal", "Double");
            conversionMSJetDictionary.Add("String", "Text");
            conversionMSJetDictionary.Add("Boolean", "Bit");
            conversionMSJetDictionary.Add("DateTime", "DateTime");

            // Distinct removes the repeats that several OLE DB names share, such as String and
            // DateTime. That leaves nine names: Int16, Int32, Int64, Double, Single, Decimal,
            // String, Boolean and DateTime.
            supportedSystemTypeNames = conversionDictionary.Values.Select(o => o.Name).Distinct().ToList();
        }

        /// <summary>
        /// Lookup uses the dictionary's default case-sensitive comparer, so "dbtype_i4" is unknown
        /// and maps to string.
        /// </summary>
        public static Type ConvertOleDBTypeToSystemType(string oleDBTypeName)
        {
            if(conversionDictionary.ContainsKey(oleDBTypeName))
            {
                return conversionDictionary[oleDBTypeName];
            }

            return typeof(string);
        }

        public static IEnumerable<string> GetAllSupportedSystemTypeNames()
        {
            return supportedSystemTypeNames;
        }

        public static string ConvertOleDBTypeToMSJetType(string oleDBTypeName)
        {
            if (conversionMSJetDictionary.ContainsKey(oleDBTypeName))
            {
                return conversionMSJetDictionary[oleDBTypeName];
            }

            return "Text";
        }

        /// <summary>
        /// A short name that is already supported comes back unchanged. Any other name is resolved
        /// as a type, so "System.Int32" gives "Int32".
        /// </summary>
        public static string GetSupportedTypeName(string typeName)
        {
            if(supportedSystemTypeNames.Contains(typeName))
            {
                return typeName;
            }

            // A resolved type's name is returned even if it is not in the supported list, so
            // "System.Guid" gives "Guid". A name Type.GetType cannot resolve ends up as "String".
            var loadedType = Type.GetType(typeName);

            if(loadedType != null)
            {
                return loadedType.Name;
            }

            return typeof(string).Name;            
        }

    }
}
