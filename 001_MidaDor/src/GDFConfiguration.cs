using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SOLRETOR.Common.Helpers;

namespace MidaDor.Configuration
{
    /// <summary>
    /// The custom series types that GdfHelper writes, read from GDF.Config.xml in the common
    /// application-data Configuration folder, else in the current directory (without either, no
    /// type is known):
    /// &lt;GDFConfiguration&gt;&lt;seriesType name="..." fileName="..."&gt;&lt;metaAttribute&gt;...&lt;/metaAttribute&gt;*
    /// &lt;obsAttribute&gt;...&lt;/obsAttribute&gt;&lt;/seriesType&gt;*&lt;/GDFConfiguration&gt;.
    /// </summary>
    public class GDFConfiguration
    {
        private const string GDF_CONFIG_FILE = "GDF.Config.xml";
        private const string CONFIGURATION_DIR = "Configuration";

        /// <summary>series type name to the List&lt;string&gt; of its meta attribute types</summary>
        public Hashtable MetaAttributeTypes { get; private set; }

        /// <summary>series type name to its observation attribute type</summary>
        public Hashtable ObsAttributeTypes { get; private set; }

        /// <summary>series type name to the series file name part of its .gdf files</summary>
        public Hashtable SourceTypes { get; private set; }

        public GDFConfiguration()
        {
            MetaAttributeTypes = new Hashtable();
            ObsAttributeTypes = new Hashtable();
            SourceTypes = new Hashtable();

            string configFile = AppDataPathHelper.AttachCommonAppDataFolderToSettings(Path.Combine(CONFIGURATION_DIR, GDF_CONFIG_FILE));
            if (!File.Exists(configFile))
                configFile = Path.Combine(Directory.GetCurrentDirectory(), GDF_CONFIG_FILE);
            if (!File.Exists(configFile))
                return;

            foreach (XElement seriesType in XDocument.Load(configFile).Root.Elements("seriesType"))
            {
                string name = (string)seriesType.Attribute("name");
                MetaAttributeTypes[name] = seriesType.Elements("metaAttribute").Select(e => e.Value).ToList();
                ObsAttributeTypes[name] = (string)seriesType.Element("obsAttribute");
                SourceTypes[name] = (string)seriesType.Attribute("fileName");
            }
        }
    }
}
