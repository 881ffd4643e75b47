/*
 * Reads per-layer key/value settings for the Holdings and Securities layers from the executable's
 * .config file and serves them from memory by layer and key. The constructor loads both layers at
 * once, so both LayerSettings sections must exist when the helper is built. For each section,
 * LoadSettings takes the raw XML from the configuration API, or reads the file directly when that
 * yields none. It then turns every child element's key and value attributes into one dictionary
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using System.Reflection;

using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.Helpers
{
    public class ConfigurationHelper
    {
        private Dictionary<LayerType, Dictionary<string, string>> layerSettings;

        /// <summary>
        /// A null or empty path is rejected before any file access.
        /// </summary>
        public ConfigurationHelper(string exeFilePath)
        {
            if (string.IsNullOrEmpty(exeFilePath))
            {
                throw new Exception();
            }

            this.layerSettings = new Dictionary<LayerType, Dictionary<string, string>>();

            this.layerSettings[LayerType.Holdings] = LoadSettings(LayerType.Holdings, exeFilePath);
            this.layerSettings[LayerType.Securities] = LoadSettings(LayerType.Securities, exeFilePath);
        }

        /// <summary>
        /// Uses the entry assembly's location as the executable path, so the settings come from
        /// that program's own .config file.
        /// </summary>
        public ConfigurationHelper()
            : this(Assembly.GetEntryAssembly().Location)
        {
        }

        private Dictionary<string, string> LoadSettings(LayerType layerType, string exeFilePath)
        {
            // Get the configuration file.
            System.Configuration.Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap() { ExeConfigFilename = exeFilePath+".config" },
                     ConfigurationUserLevel.None);

            string want = string.Empty;
            
            switch (layerType)
            {
                case LayerType.Holdings:
                    want = configuration.GetSection("LayersConfiguration/Holdings/LayerSettings").SectionInformation.GetRawXml();
                    break;

                case LayerType.Securities:
                    want = configuration.GetSection("LayersConfiguration/Securities/LayerSettings").SectionInformation.GetRawXml();
                    break;
            }

            // Mono returns no raw XML for these sections, so there the section is read from the
            // file itself.
            if (want == null)
            {
                XmlDocument configDocument = new XmlDocument();
                configDocument.Load(exeFilePath + ".config");
                // The enum name fills the XPath, so Holdings selects
                // /configuration/LayersConfiguration/Holdings/LayerSettings.
                want = configDocument.SelectSingleNode("/configuration/LayersConfiguration/" + layerType + "/LayerSettings").OuterXml;
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();

            XmlDocument doc = new XmlDocument();

            doc.LoadXml(want);

            foreach (XmlNode node in doc.FirstChild.ChildNodes)
            {
                // A repeated key makes Add throw, and a child without a key or value attribute
                // fails on .Value, so either aborts construction.
                dic.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
            }
            return dic;
        }

        public string LayerSettings(LayerType layerType, string key)
        {
            // A layer or key that was not loaded throws KeyNotFoundException instead of returning
            // a default.
            return layerSettings[layerType][key].ToString();
        }
    }
}
