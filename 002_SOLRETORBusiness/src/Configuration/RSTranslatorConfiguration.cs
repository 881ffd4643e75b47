/*
 * Loads, holds and saves application settings kept in one XML settings file, through a lazily
 * created singleton shared by the whole process. On first access, the per-user settings file is
 * created from the copy shipped in the application directory if it is missing. Three sections are
 * then read: the recent project list through MRUHelper, the flat CommonConfiguration section into
 * a string dictionary, and LayerTypeConfigurations, which is deserialized into per-layer settings
 * keyed by layer type number. Property getters store defaults into the string dictionary on first
 * read. Setters change only memory. Saving reloads the file, replaces the layer and common
 * sections with the in-memory state, appends the recent list and writes the file back.
 */
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRETOR.Business.Configuration
{
    /// <summary>
    /// All access goes through Instance. The private constructor reads the settings file, so the
    /// first Instance call does disk I/O and throws if the file cannot be copied, loaded or
    /// deserialized.
    /// </summary>
    public class RSTranslatorConfiguration
    {
        /// <summary>
        /// Marked volatile so that the double-checked lock in Instance cannot publish a reference
        /// whose constructor writes are not yet visible to other threads.
        /// </summary>
        private static volatile RSTranslatorConfiguration instance;
        private static object syncRoot = new Object();
        /// <summary>
        /// Relative path. For reading and writing it is resolved against the per-user folder by
        /// AppDataPathHelper. When the per-user copy is missing, the same path under the
        /// application base directory supplies the default file.
        /// </summary>
        private const string SETTINGS_FILE = @"Settings\SynoLinSettingsRML4.xml";
        private const string LAYER_CONFIGURATIONS_ATTRIBUTE_NAME = "LayerTypeConfigurations";
        private const string CONFIGURATION_ROOT_NAME = "SynoLinSettings";

        /// <summary>
        /// These key names are element names inside the CommonConfiguration section and also keys
        /// of commonConfigurationsDic.
        /// </summary>
        private const string RSTISSUESMAP_PATH = "SOLRETORIssuesMapPath";
        private const string SCHEMAS_FOLDER = "SchemasFolder";
        private const string COMMON_CONFIGURATION = "CommonConfiguration";
        private const string WORKING_DIRECTORY = "WorkingDirectory";
        private const string OVERRIDE_PATH_WITH_WORKING_DIRECTORY = "OverridePathWithWorkingDirectory";
        private const string INTERNET_REFERENCES = "InternetReferences";
        private const string NAME = "name";
        private const string URL = "url";
        private const string ENABLE_SOURCE_FILTERING = "EnableSourceFiltering2";
        private const string USER_NAME = "UserName";

        /// <summary>
        /// Stays null when the settings file has no LayerTypeConfigurations element. In that case
        /// the indexer throws a NullReferenceException.
        /// </summary>
        private Dictionary<int, RSTranslatorConfigurationSettings> layerConfigurationsDic;
        /// <summary>
        /// Holds every element of CommonConfiguration by element name, including unknown ones, so
        /// those are written back unchanged on save. Values stay raw strings, and the typed
        /// properties convert them on each read.
        /// </summary>
        private Dictionary<string, string> commonConfigurationsDic;

        public const string RM3DOUTPUT_CONFIGURATION_FILE = "RM3DOutputConfiguration.xml";
        public const int DEFAULT_ROWS_LIMIT = 100000;

        private MRUHelper mruHelper;

        /// <summary>
        /// Reads straight through to MRUHelper's list. Changes go through AddToRecentUsedProject
        /// and RemoveFromRecentUsedProjects, which also save the file.
        /// </summary>
        public List<string> RecentUsedProjects { get { return mruHelper.RecentProjects; } private set { } }

        public string SOLRETORIssuesMapPath
        {
            get
            {
                // A missing key gets the default path stored in the dictionary, so it is written
                // to the file on the next save even if nobody changes it.
                if (!commonConfigurationsDic.ContainsKey(RSTISSUESMAP_PATH))
                    commonConfigurationsDic[RSTISSUESMAP_PATH] = GetSOLRETORIssuesDefaultPath();

                return commonConfigurationsDic[RSTISSUESMAP_PATH];
            }
            set
            {
                // Only an existing file is accepted. The new value stays in memory until
                // SaveConfigurations runs.
                if (File.Exists(value))
                {
                    commonConfigurationsDic[RSTISSUESMAP_PATH] = value;
                }
                else
                    throw new FileNotFoundException();
            }
        }

        public string SchemasFolder
        {
            get
            {
                if (!commonConfigurationsDic.ContainsKey(SCHEMAS_FOLDER))
                    commonConfigurationsDic[SCHEMAS_FOLDER] = GetSchemasDefaultFolder();

                return commonConfigurationsDic[SCHEMAS_FOLDER];
            }
            set
            {
                // Only an existing directory is accepted, otherwise FileNotFoundException is
                // thrown.
                if (Directory.Exists(value))
                {
                    commonConfigurationsDic[SCHEMAS_FOLDER] = value;
                }
                else
                    throw new FileNotFoundException();
            }
        }

        public bool EnableSourceFiltering
        {
            get
            {
                // The default is true. If the stored text is not a boolean, TryParse leaves result
                // false, so unreadable text reads as false rather than as the default.
                bool result = true;
                if (!commonConfigurationsDic.ContainsKey(ENABLE_SOURCE_FILTERING))
                    commonConfigurationsDic[ENABLE_SOURCE_FILTERING] = result.ToString();

                 bool.TryParse(commonConfigurationsDic[ENABLE_SOURCE_FILTERING], out result);
                return result;
            }
            set
            {
                commonConfigurationsDic[ENABLE_SOURCE_FILTERING] = value.ToString();
            }
        }

        public string UserName
        {
            get
            {
              // A missing user name is stored as Unknown and is saved with the next write.
              if (!commonConfigurationsDic.ContainsKey(USER_NAME))
                  commonConfigurationsDic[USER_NAME] = "Unknown";

              return commonConfigurationsDic[USER_NAME];

            }
            set
            {
                commonConfigurationsDic[USER_NAME] = value;
            }
        }

        public string WorkingDirectory
        {
            get
            {
                // The default is empty. With OverridePathWithWorkingDirectory on, Path.Combine on
                // an empty directory returns just the file name.
                if (!commonConfigurationsDic.ContainsKey(WORKING_DIRECTORY))
                    commonConfigurationsDic[WORKING_DIRECTORY] = string.Empty;

                return commonConfigurationsDic[WORKING_DIRECTORY];
            }
            set
            {
                // An empty string cannot be set here, because Directory.Exists returns false for
                // it.
                if (Directory.Exists(value))
                {
                    commonConfigurationsDic[WORKING_DIRECTORY] = value;
                }
                else
                    throw new FileNotFoundException();
            }
        }

        public bool OverridePathWithWorkingDirectory
        {
            get
            {
                if (!commonConfigurationsDic.ContainsKey(OVERRIDE_PATH_WITH_WORKING_DIRECTORY))
                    commonConfigurationsDic[OVERRIDE_PATH_WITH_WORKING_DIRECTORY] = false.ToString();

                // bool.Parse accepts only True or False, ignoring case, and throws FormatException
                // for any other stored text.
                return bool.Parse(commonConfigurationsDic[OVERRIDE_PATH_WITH_WORKING_DIRECTORY]);
            }
            set
            {
                commonConfigurationsDic[OVERRIDE_PATH_WITH_WORKING_DIRECTORY] = value.ToString();
            }
        }

        /// <summary>
        /// SOLRETORIssuesMapPath falls back to this path under the common application data folder
        /// when its key is absent.
        /// </summary>
        public string GetSOLRETORIssuesDefaultPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\TalsaVelRisk\Configuration\SOLRETORIssuesMap.csv";
        }

        public string GetSchemasDefaultFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\TalsaVelRisk\Schemas\";
        }

        /// <summary>
        /// When the override is on, only the file name is kept and placed in WorkingDirectory. For
        /// example, C:\a\map.xml with WorkingDirectory D:\work gives D:\work\map.xml, and with an
        /// empty WorkingDirectory gives map.xml. When the override is off, the input is returned
        /// unchanged.
        /// </summary>
        public string CombineWithWorkingDirectoryIfNeeded(string pathToCombine)
        {
            if (OverridePathWithWorkingDirectory)
                return Path.Combine(WorkingDirectory, Path.GetFileName(pathToCombine));
            return pathToCombine;
        }


        /// <summary>
        /// The outer null check skips the lock once the instance exists. The inner check stops two
        /// threads that both saw null from each building an instance.
        /// </summary>
        public static RSTranslatorConfiguration Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new RSTranslatorConfiguration();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// mruHelper and the common dictionary must exist before LoadConfigurations, because it
        /// fills both.
        /// </summary>
        private RSTranslatorConfiguration()
        {
            mruHelper = new MRUHelper();
            commonConfigurationsDic = new Dictionary<string, string>();

            LoadConfigurations();
        }

        public void AddToRecentUsedProject(string fileName)
        {
            // Saving here persists every pending in-memory change, not just the recent list, and
            // clears IsFirstStart on all layer settings.
            mruHelper.Add(fileName);

            SaveConfigurations();
        }

        public void RemoveFromRecentUsedProjects(string fileName)
        {
            mruHelper.Remove(fileName);

            SaveConfigurations();
        }

        private void LoadConfigurations()
        {
            XmlDocument xmlDoc = LoadSettingsXMLWithExistanceCheck();

            mruHelper.InitFromXMLNode(xmlDoc);

            LoadCommonConfigurations(xmlDoc);

            // When this section is absent, layerConfigurationsDic stays null and post-processing
            // is skipped.
            var listNode = xmlDoc.GetElementsByTagName(LAYER_CONFIGURATIONS_ATTRIBUTE_NAME);
            if (listNode.Count != 0)
            {
                StringReader sr = new StringReader(listNode[0].OuterXml);
                // The explicit root name lets the array be read from the LayerTypeConfigurations
                // element instead of the serializer's default array root.
                var serializer = new XmlSerializer(typeof(RSTranslatorConfigurationSettings[]), new XmlRootAttribute { ElementName = LAYER_CONFIGURATIONS_ATTRIBUTE_NAME });

                var configurations = (RSTranslatorConfigurationSettings[])serializer.Deserialize(sr);

                // ToDictionary throws ArgumentException if two entries share the same LayerType.
                var dict = configurations.ToDictionary(i => i.LayerType, i => i);
                layerConfigurationsDic = dict;

                // Runs only after the dictionary is assigned, because it reads the Holdings entry
                // through the indexer.
                PostProcessConfigurations();
            }
        }

        public void SaveConfigurations()
        {
            // After any save, IsFirstStart is false for every layer. The RowsLimit reset in
            // PostProcessConfigurations therefore applies only to loads that happen before the
            // first save.
            if (layerConfigurationsDic != null)
                layerConfigurationsDic.Values.ToList().ForEach(o => o.IsFirstStart = false);

            // The file is reread from disk rather than cached, so elements these methods do not
            // replace are written back as they currently are on disk.
            XmlDocument xmlDoc = LoadSettingsXMLWithExistanceCheck();

            var parentNodeOfSettings = xmlDoc.GetElementsByTagName(LAYER_CONFIGURATIONS_ATTRIBUTE_NAME);
            // The old layer section is removed first, so appending the new one does not leave two
            // copies.
            if (parentNodeOfSettings.Count != 0)
                parentNodeOfSettings[0].ParentNode.RemoveChild(parentNodeOfSettings[0]);

            var serializeSettingsString = layerConfigurationsDic == null ? null : SerializeConfigurationSettingsToXml(layerConfigurationsDic.Values.ToArray());
            // Null means serialization failed or no layer configurations were loaded. The layer
            // section was already removed above, so the saved file then has no layer configurations.
            if (!string.IsNullOrEmpty(serializeSettingsString))
            {
                var domFrag = xmlDoc.CreateDocumentFragment();
                domFrag.InnerXml = serializeSettingsString;
                xmlDoc.DocumentElement.AppendChild(domFrag);
            }

            xmlDoc.DocumentElement.AppendChild(mruHelper.SaveToXMLNode(xmlDoc));

            // SaveCommonConfigurations removes the old CommonConfiguration element itself before
            // returning the new one.
            xmlDoc.DocumentElement.AppendChild(SaveCommonConfigurations(xmlDoc));

            //NOTICE: Path helper is used because settings file can be undar Windows folder.
            xmlDoc.Save(Common.Helpers.AppDataPathHelper.AttachLocalAppDataFolderToSettings(SETTINGS_FILE));
        }

        /// <summary>
        /// If the per-user file is missing, the shipped default is copied there and its folder is
        /// created when needed. File.Copy throws if the default copy is also missing.
        /// </summary>
        private XmlDocument LoadSettingsXMLWithExistanceCheck()
        {
            var xmlDoc = new XmlDocument();

            //NOTICE: Path helper is used because settings file can be undar Windows folder.
            string filePath = Common.Helpers.AppDataPathHelper.AttachLocalAppDataFolderToSettings(SETTINGS_FILE);
            if (!File.Exists(filePath))
            {
                string defaultFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SETTINGS_FILE);
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                File.Copy(defaultFilePath, filePath);
            }

            xmlDoc.Load(filePath);

            return xmlDoc;
        }

        private string SerializeConfigurationSettingsToXml(RSTranslatorConfigurationSettings[] settings)
        {
            XmlNode serializeSettingsNode = null;

            var serializer = new XmlSerializer(typeof(RSTranslatorConfigurationSettings[]), new XmlRootAttribute { ElementName = LAYER_CONFIGURATIONS_ATTRIBUTE_NAME });

            // Each schema path is reduced to a bare file name, which changes the passed objects
            // themselves. The FullPath properties rebuild full paths from SchemasFolder.
            settings.ToList().ForEach(conf =>
            {
                conf.RMLSchemaFileName = Path.GetFileName(conf.RMLSchemaFileName);
                conf.RMLSchemaConfigurationFileName = Path.GetFileName(conf.RMLSchemaConfigurationFileName);
            });

            using (MemoryStream stream = new MemoryStream())
            {
                //NOTICE: Serialization can fail if model type is not serializable. So we have to ignore it.
                try
                {
                    serializer.Serialize(stream, settings);
                }
                catch (InvalidOperationException) { return null; }

                // The stream is rewound so the document loads from the start of what was just
                // written.
                stream.Position = 0;
                var replaceDoc = new XmlDocument();

                replaceDoc.Load(stream);
                serializeSettingsNode = replaceDoc.DocumentElement;
            }

            // Loading into XmlDocument and returning the root element's OuterXml gives the markup
            // without an XML declaration, so it can be set as a document fragment's InnerXml.
            return serializeSettingsNode.OuterXml;
        }

        //NOTICE: If is incorrect layer type then exception will be thrown.
        public RSTranslatorConfigurationSettings this[LayerType layerType]
        {
            get
            {
                return layerConfigurationsDic[(int)layerType];
            }
            set
            {
                // The existing entry is read first, so a layer type that was never loaded throws
                // KeyNotFoundException. A value whose LayerType differs from the stored entry's
                // LayerType is rejected.
                if (value.LayerType != layerConfigurationsDic[(int)layerType].LayerType)
                    throw new InvalidDataException("Incorrect layer type in new settings.");

                layerConfigurationsDic[(int)layerType] = value;
            }
        }

        private void PostProcessConfigurations()
        {
            // Throws KeyNotFoundException if the file has no Holdings entry. Holdings is the
            // fallback source for DefaultProjectName.
            var settingOfGeneric = this[LayerType.Holdings];

            // For example, a layer with an empty DefaultProjectName takes the Holdings value.
            // Holdings itself stays empty if its own value is empty.
            foreach (var traslatorConfig in layerConfigurationsDic.Values)
            {
                if (string.IsNullOrEmpty(traslatorConfig.DefaultProjectName))
                    traslatorConfig.DefaultProjectName = settingOfGeneric.DefaultProjectName;

                traslatorConfig.RMLSchemaConfigurationFileName = Path.GetFileName(traslatorConfig.RMLSchemaConfigurationFileName);
                traslatorConfig.RMLSchemaFileName = Path.GetFileName(traslatorConfig.RMLSchemaFileName);

                // First-start entries get RowsLimit 100000 whatever value the file holds.
                if (traslatorConfig.IsFirstStart)
                    traslatorConfig.RowsLimit = DEFAULT_ROWS_LIMIT;
            }
        }

        private void LoadCommonConfigurations(XmlDocument xmlDoc)
        {
            var nodeList = xmlDoc.GetElementsByTagName(COMMON_CONFIGURATION);
            if (nodeList.Count != 0)
            {
                // Every child element becomes a key, including unknown ones. Non-element nodes
                // such as comments are skipped.
                foreach (XmlNode childNode in nodeList[0].ChildNodes)
                {
                    if (childNode.NodeType == XmlNodeType.Element)
                        commonConfigurationsDic[childNode.Name] = childNode.InnerText;
                }
            }
        }

        /// <summary>
        /// CreateElement throws for keys that are not valid XML names. The keys come from element
        /// names read from the file or from the constants above.
        /// </summary>
        private XmlElement SaveCommonConfigurations(XmlDocument xmlDoc)
        {
            var nodeList = xmlDoc.GetElementsByTagName(COMMON_CONFIGURATION);
            if (nodeList.Count != 0)
                nodeList[0].ParentNode.RemoveChild(nodeList[0]);

            var elem = xmlDoc.CreateElement(COMMON_CONFIGURATION);

            foreach (var key in commonConfigurationsDic.Keys)
            {
                var childElem = xmlDoc.CreateElement(key);
                childElem.InnerText = commonConfigurationsDic[key];

                elem.AppendChild(childElem);
            }
            return elem;
        }
    }

    /// <summary>
    /// Settings for one layer as stored in LayerTypeConfigurations. XmlSerializer fills it through
    /// the public parameterless constructor and the public read-write properties.
    /// </summary>
    public class RSTranslatorConfigurationSettings
    {
        /// <summary>
        /// Integer value of a LayerType enum member. The indexer casts the enum to int to look
        /// entries up.
        /// </summary>
        public int LayerType { get; set; }
        public RMLSchemaLoaderType RMLLoaderType { get; set; }
        [XmlElement(ElementName = "RMLSchemaFile")]
        public string RMLSchemaFileName { get; set; }
        [XmlElement(ElementName = "RMLSchemaConfigurationFile")]
        public string RMLSchemaConfigurationFileName { get; set; }
        public int RowsLimit { get; set; }
        public int RowsLimitForSourceDataScheme { get; set; }
        public bool AllowDeletingMappingTreeItemsFromTree { get; set; }
        public int RowsLimitForOutputFiles { get; set; }
        public string DefaultProjectName { get; set; }
        public string UserCommentForMapFile { get; set; }
        public List<string> ExcludedFromAddListModelNames { get; set; }
        /// <summary>
        /// The parameterless constructor sets this true, so an entry deserialized without this
        /// element counts as first start.
        /// </summary>
        public bool IsFirstStart { get; set; }

        [XmlIgnore]
        public string RMLSchemaFileFullPath { get { return Path.Combine(RSTranslatorConfiguration.Instance.SchemasFolder, RMLSchemaFileName); } }
        [XmlIgnore]
        public string RMLSchemaConfigurationFileFullPath { get { return Path.Combine(RSTranslatorConfiguration.Instance.SchemasFolder, RMLSchemaConfigurationFileName); } }

        public RSTranslatorConfigurationSettings() { IsFirstStart = true; }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves IsFirstStart false and
        /// ExcludedFromAddListModelNames null.
        /// </summary>
        private RSTranslatorConfigurationSettings(int layerType, RMLSchemaLoaderType loaderType, string rmlSchemaFile,
            string rmlSchemaConfigurationFile, int rowsLimit, int rowsLimitForSourceDataScheme, bool allowDeletingMappingTreeItemsFromTree,
            int rowsLimitForOutputFiles, string defaultProjectName, string userTextTagForMapFile)
        {
            LayerType = layerType;
            RMLLoaderType = loaderType;
            RMLSchemaFileName = rmlSchemaFile;
            RMLSchemaConfigurationFileName = rmlSchemaConfigurationFile;
            RowsLimit = rowsLimit;
            RowsLimitForSourceDataScheme = rowsLimitForSourceDataScheme;
            AllowDeletingMappingTreeItemsFromTree = allowDeletingMappingTreeItemsFromTree;
            RowsLimitForOutputFiles = rowsLimitForOutputFiles;
            DefaultProjectName = defaultProjectName;
            UserCommentForMapFile = userTextTagForMapFile;
        }
    }
}
