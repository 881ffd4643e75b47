/*
 * Hosts the translator's main window. It loads the holdings, securities, map and output paths from
 * the controller's shared state, validates them, turns them into a command line, and runs the
 * external translator process, streaming its output into the log box. Init must run before any
 * Browse or Run handler, because those handlers read Controller, layerManager and pathToDirectory.
 * On Run, HandleInputFields fills the four path fields and moves pathToDirectory to the map file's
 * folder; BuildArgumentsString then reads those fields, so validation has to come first. Process
 * callbacks reach the controls through Invoke, and the exit callback re-enables the inputs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data.Enums;

namespace BeldeVo
{
    public partial class RSRGeneratorMainForm : Form
    {
        /// <summary>
        /// Positions in both connection-type combo boxes, matching the designer's item order of CSV
        /// then OleDB. The code compares these indices everywhere instead of the item text.
        /// </summary>
        const int CSV_TYPE_INDEX = 0;
        const int OLEDB_TYPE_INDEX = 1;
        /// <summary>
        /// Positions in the output format combo box (RML4, RM3D). BrowseForFileToSave maps them to
        /// entries 1 and 2 of RML_FILTER.
        /// </summary>
        const int RML4_INDEX = 0;
        const int RM3D_INDEX = 1;

        /// <summary>
        /// Default names shown in the unprocessed and overlapped boxes when the shared state holds
        /// no path for them.
        /// </summary>
        static string ARGVALUE_MISSINGRECONRDSFILENAME = "unprocessed.csv";
        static string ARGVALUE_OVERLAPPEDRECORDSFILENAME = "overlapped.csv";
        static string ARGVALUE_DUPLICATEDRECORDSFILENAME = "duplicated.csv";

        /// <summary>
        /// Sent as -rmlType in the report batch arguments whatever the output format combo shows.
        /// </summary>
        static string RML_TYPE = "RML4";

        /// <summary>
        /// Dialog filters. RML_FILTER is also compared by value in BrowseForFileToSave to decide
        /// whether the format combo picks the initial filter entry.
        /// </summary>
        const string CSV_FILTER = "CSV Files(*.csv)|*.csv|All Files(*.*)|*.*";
        const string RML_FILTER = "RML Files (*.rml)|*.rml|RM3D Files (*.rm3d)|*.rm3d|All Files (*.*)|*.*";
        const string FORM_NAME = "TalsaVel Translator RML4";

        /// <summary>
        /// Set only through Init. The parameterless constructor leaves it null, and several
        /// handlers dereference it without a check.
        /// </summary>
        SOLRETOR.Business.RSTranslatorController Controller = null;
        /// <summary>
        /// Base folder for relative paths typed in the boxes. Init sets it to the working-dir
        /// reference path. Each validation pass resets it the same way, then moves it to the map
        /// file's folder if that folder exists.
        /// </summary>
        string pathToDirectory = null;
        string _initialDirectory = string.Empty;

        // file path to work
        string configurationFilePath = null;
        /// <summary>
        /// Absolute paths filled during validation by HandleInputTextBox and ValidateOutputFields,
        /// and read by BuildArgumentsString. A path stays empty when its box fails validation.
        /// </summary>
        string resultsFilePath = null;
        string missingRecordsFilePath = null;
        string overlappedRecordsFilePath = null;

        /// <summary>
        /// Source of the per-layer configuration and of the feature checks behind the two optional
        /// checkboxes.
        /// </summary>
        SOLRETOR.Business.RSTranslatorLayerManager layerManager;

        /// <summary>
        /// True from UpdateUI(true) on Run until UpdateUI(false), which runs when the process exits
        /// or fails to start.
        /// </summary>
        public bool IsTranslating { get; private set; }

        /// <summary>
        /// Designer-only setup with CSV and RML4 preselected. It does not call Init, so Controller
        /// and layerManager stay null until Init is called.
        /// </summary>
        public RSRGeneratorMainForm()
        {
            InitializeComponent();

            comboBoxHoldingsConnectionType.SelectedIndex = CSV_TYPE_INDEX;
            comboBoxSecuritiesConnectionType.SelectedIndex = CSV_TYPE_INDEX;
            comboBxOutputFormat.SelectedIndex = 0;

            this.pathToDirectory = string.Empty;
            this.configurationFilePath = string.Empty;
            this.resultsFilePath = string.Empty;
            this.missingRecordsFilePath = string.Empty;
            this.overlappedRecordsFilePath = string.Empty;

            this.errorProviderCommandLine.Clear();
        }

        /// <summary>
        /// Full setup: builds the controls, then loads every field from the controller's state
        /// through Init.
        /// </summary>
        public RSRGeneratorMainForm(SOLRETOR.Business.RSTranslatorController controller, SOLRETOR.Business.RSTranslatorLayerManager layerManager)
        {
            InitializeComponent();
            Init(controller, layerManager);
        }

        #region Init controls
        /// <summary>
        /// Assigns the two managers first, because UpdateLauchCIBCheckBox and
        /// GetConnectionStringText read them. It also sets pathToDirectory before any
        /// ShrinkAbsolutePathToRelative call, so stored paths are shortened against the working
        /// directory.
        /// </summary>
        public void Init(SOLRETOR.Business.RSTranslatorController controller, SOLRETOR.Business.RSTranslatorLayerManager layerManager)
        {
            this.layerManager = layerManager;
            this.Controller = controller;

            pathToDirectory = Controller.ControllerState.GetReferencePathAccordingWorkingDir();

            UpdateLauchCIBCheckBox();

            // The window title shows the base folder, as in "TalsaVel Translator RML4 - [folder]".
            this.Text = string.Format("{0} - [{1}]", FORM_NAME, pathToDirectory);

            CommonEnvironmentSettings state = controller.ControllerState.CommonStateConfiguration;

            // Init connection strings
            this.textBoxHoldingsData.Text = GetConnectionStringText(this.layerManager, SOLRETOR.Data.Enums.LayerType.Holdings);
            this.textBoxSecuritiesData.Text = GetConnectionStringText(this.layerManager, SOLRETOR.Data.Enums.LayerType.Securities);
            textBoxConfigFileName.Text = ShrinkAbsolutePathToRelative(state.IntermediateFilePath);

            // With no saved results path, the default is the mapping file's base name plus .rml,
            // so map.xml gives map.rml.
            if (string.IsNullOrEmpty(state.ResultsFilePath))
            {
                textBoxResultsFileName.Text = Path.GetFileNameWithoutExtension(Controller.ControllerState.MappingFileName) + ".rml";
            }
            else
            {
                textBoxResultsFileName.Text = ShrinkAbsolutePathToRelative(state.ResultsFilePath);
            }

            if (string.IsNullOrEmpty(state.MissingRecordsFilePath))
            {
                this.textBoxMissingRecordsFile.Text = ARGVALUE_MISSINGRECONRDSFILENAME;
            }
            else
            {
                this.textBoxMissingRecordsFile.Text = ShrinkAbsolutePathToRelative(state.MissingRecordsFilePath);
            }

            if (string.IsNullOrEmpty(state.OverlappedRecordsFilePath))
            {
                this.textBoxOverlappedRecordsFile.Text = ARGVALUE_OVERLAPPEDRECORDSFILENAME;
            }
            else
            {
                this.textBoxOverlappedRecordsFile.Text = ShrinkAbsolutePathToRelative(state.OverlappedRecordsFilePath);
            }

            // Init connection types
            this.comboBoxHoldingsConnectionType.SelectedIndex = GetConnectionTypeIndex(this.layerManager.GetStateLayerByType(SOLRETOR.Data.Enums.LayerType.Holdings).LayerConfiguration.InputSourceDataType);
            // When an index actually changes, setting SelectedIndex raises the
            // SelectedIndexChanged handlers, which revalidate both data boxes against the text
            // just loaded.
            this.comboBoxSecuritiesConnectionType.SelectedIndex = GetConnectionTypeIndex(this.layerManager.GetStateLayerByType(SOLRETOR.Data.Enums.LayerType.Securities).LayerConfiguration.InputSourceDataType);

            // Only the exact lowercase .rm3d extension selects RM3D. An empty or any other
            // extension falls back to RML4.
            if (Path.GetExtension(state.ResultsFilePath) == ".rm3d")
            {
                comboBxOutputFormat.SelectedIndex = 1;
            }
            else
            {
                comboBxOutputFormat.SelectedIndex = 0;
            }

            // Prevents choosing a batch date later than the moment Init ran.
            cibDatePicker.MaxDate = DateTime.Now;
            cibDatePicker.Enabled = lauchCIBCheckBox.Checked;

            this.errorProviderCommandLine.Clear();

            UpdateConstrainedHoldingsCheckbox();
        }

        /// <summary>
        /// Hides and disables the constrained-holdings option when the active layer's feature check
        /// refuses it. Nothing in this form shows it again afterwards.
        /// </summary>
        private void UpdateConstrainedHoldingsCheckbox()
        {
            if (!layerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(SOLRETOR.FeatureManager.FeatureType.ConstrainedHoldings).IsAllowed)
            {
                checkBoxUseConstrainedHoldings.Enabled = false;
                checkBoxUseConstrainedHoldings.Visible = false;
            }
        }

        /// <summary>
        /// Enables the report batch option only when the feature is allowed, and unchecks it
        /// otherwise, so a refused feature adds no batch arguments to the command line.
        /// </summary>
        private void UpdateLauchCIBCheckBox()
        {
            var response = layerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(SOLRETOR.FeatureManager.FeatureType.LaunchReportBatch);

            lauchCIBCheckBox.Enabled = response.IsAllowed;

            if(response.IsAllowed == false)
            {
                lauchCIBCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Returns the text for a data box. The layer's InputSourceDataType decides the connection
        /// type. CSV paths are expanded to absolute against the controller's reference path, OleDB
        /// strings are returned unchanged, and any other type throws.
        /// </summary>
        private string GetConnectionStringText(SOLRETOR.Business.RSTranslatorLayerManager layerManager, SOLRETOR.Data.Enums.LayerType layerType)
        {
            var rawConnString = layerManager.GetStateLayerByType(layerType).LayerConfiguration.InputSourceDataType;

            SOLRETOR.Data.Enums.DBConnectionType connType = SOLRETOR.Data.ConnectionParams.GetConnectionType(rawConnString);

            string resultProperty = layerManager.GetStateLayerByType(layerType).LayerConfiguration.ConnectionString;

            switch (connType)
            {
                case SOLRETOR.Data.Enums.DBConnectionType.CSV:
                    {
                        return SOLRETOR.Common.Helpers.RelativePathHelper.RelativeToAbsolute(resultProperty, Controller.ControllerState.GetReferencePath());
                    }
                case SOLRETOR.Data.Enums.DBConnectionType.OLEDB:
                    {
                        return resultProperty;
                    }
            }

            throw new Exception("Unknown connection type!");
        }

        /// <summary>
        /// Maps a stored source type to a combo index. Any type other than OleDB, including unknown
        /// ones, reaches the CSV branch through the shared default label.
        /// </summary>
        private int GetConnectionTypeIndex(string dataSourceType)
        {
            var type = SOLRETOR.Data.ConnectionParams.GetConnectionType(dataSourceType);
            switch (type)
            {
                default:
                case SOLRETOR.Data.Enums.DBConnectionType.CSV:
                    {
                        return CSV_TYPE_INDEX;
                    }
                case SOLRETOR.Data.Enums.DBConnectionType.OLEDB:
                    {
                        return OLEDB_TYPE_INDEX;
                    }
            }
        }
        #endregion

        #region Supply methods

        /// <summary>
        /// Opens a file picker seeded from the box's current text and writes the chosen full path
        /// back into the box. Returns false when the dialog is cancelled, leaving the box
        /// unchanged.
        /// </summary>
        bool BrowseForFile(string filter, TextBox textboxToSave)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Filter = filter;
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;
            fileDialog.ShowReadOnly = false;
            fileDialog.ValidateNames = true;

            InitialDirectoryHelper.ApplyInitialDirectoryFromFileName(fileDialog, textboxToSave.Text, Controller.ControllerState);

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                textboxToSave.Text = fileDialog.FileName;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Save-dialog counterpart. The box's file name prefills the dialog, and for the results
        /// filter the format combo picks the initial filter: RML4 gives entry 1 (*.rml) and RM3D
        /// gives entry 2 (*.rm3d). Overwriting is prompted, but the folder need not exist.
        /// </summary>
        bool BrowseForFileToSave(string filter, ref TextBox textboxToSave)
        {
            var saveFileDialog = new SaveFileDialog();

            saveFileDialog.AddExtension = true;

            saveFileDialog.Filter = filter;

            // FilterIndex is 1-based, so 1 is the first filter pair. Filters other than RML keep
            // this value.
            int index = 1;

            saveFileDialog.FileName = Path.GetFileName(textboxToSave.Text);

            InitialDirectoryHelper.ApplyInitialDirectoryFromFileName(saveFileDialog, textboxToSave.Text, Controller.ControllerState);

            if (RML_FILTER == filter)
            {
                switch (comboBxOutputFormat.SelectedIndex)
                {
                    case RML4_INDEX:
                        {
                            index = 1;
                            break;
                        }
                    case RM3D_INDEX:
                        {
                            index = 2;
                            break;
                        }
                }
            }

            saveFileDialog.FilterIndex = index;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.CheckPathExists = false;
            saveFileDialog.CheckFileExists = false;
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.ValidateNames = true;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                textboxToSave.Text = saveFileDialog.FileName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the translator command line from the validated path fields, so HandleInputFields
        /// must run first. For CSV holdings and OleDB securities it yields -holdingssourcetype csv
        /// -securitiessourcetype oledb -outputfiletype rml4 -holdingsconnectionstring &lt;absolute
        /// csv path&gt; -securitiesconnectionstring "&lt;connection string&gt;". The map, results,
        /// unprocessed and overlapped paths follow as positional arguments in that order.
        /// </summary>
        string BuildArgumentsString()
        {
            // holdingSourceType securitiesSourceType
            string command = " -holdingssourcetype " + SelectedIndexToSourceType(this.comboBoxHoldingsConnectionType.SelectedIndex);
            command += " -securitiessourcetype " + SelectedIndexToSourceType(this.comboBoxSecuritiesConnectionType.SelectedIndex);

            // The output type sent here is rml4 whatever the format combo shows.
            command += " -outputfiletype rml4 -holdingsconnectionstring ";
            command += PrepareConnectionString(this.comboBoxHoldingsConnectionType.SelectedIndex, this.textBoxHoldingsData.Text);

            command += " -securitiesconnectionstring ";
            command += PrepareConnectionString(this.comboBoxSecuritiesConnectionType.SelectedIndex, this.textBoxSecuritiesData.Text);

            command += " ";

            command += this.GetArgumentForArgumentBuilder(this.configurationFilePath);

            // Each optional path is appended only if its box has text, but the value written comes
            // from the path field set during validation, expanded once more.
            if(!string.IsNullOrEmpty(textBoxResultsFileName.Text))
            {
                command += " ";

                command += GetArgumentForArgumentBuilder(resultsFilePath);
            }

            if (!string.IsNullOrEmpty(textBoxMissingRecordsFile.Text))
            {
                command += " ";

                command += GetArgumentForArgumentBuilder(this.missingRecordsFilePath);
            }

            if (!string.IsNullOrEmpty(textBoxOverlappedRecordsFile.Text))
            {
                command += " ";

                command += GetArgumentForArgumentBuilder(this.overlappedRecordsFilePath);
            }

            // The bare flag and the batch arguments go last, after all positional paths.
            if (checkBoxUseConstrainedHoldings.Checked)
            {
                command += " constrainholdings";
            }

            if (lauchCIBCheckBox.Checked)
            {
                command += this.BuildCIBArgumentString();
            }

            return command;
        }

        /// <summary>
        /// Appends the report batch settings read from CIBConfigurationHelper.
        /// CreateNonEmptyKeyValuePair drops every setting that is null or empty, and its key is
        /// left out with it.
        /// </summary>
        string BuildCIBArgumentString()
        {
            string text = string.Empty;

            text += CreateNonEmptyKeyValuePair(" -batchfilepath ", CIBConfigurationHelper.BatchFilePath);
            text += CreateNonEmptyKeyValuePair(" -cibFolderLocation ", GetDirectoryNameEx(CIBConfigurationHelper.CIBFolderLocation));

            // LaunchMode "CIB" selects the plain credentials. Any other value, including empty,
            // selects the web ones and later sends launchMode WS.
            var userName = CIBConfigurationHelper.LaunchMode == "CIB" ? CIBConfigurationHelper.UserName :CIBConfigurationHelper.WebUserName;
            var userPassword = CIBConfigurationHelper.LaunchMode == "CIB" ? CIBConfigurationHelper.UserPassword : CIBConfigurationHelper.WebUserPassword;


            text += CreateNonEmptyKeyValuePair(" -userName ", userName);
            text += CreateNonEmptyKeyValuePair(" -userPassword ", userPassword);

            // Unlike the other keys, this value is appended without quotes.
            if (!string.IsNullOrEmpty(CIBConfigurationHelper.DesirableEnvironment))
            {
                text += " -desirableEnvironment " + CIBConfigurationHelper.DesirableEnvironment;
            };

            text += CreateNonEmptyKeyValuePair(" -locationForOutputFiles ", GetDirectoryNameEx(CIBConfigurationHelper.LocationForOutputFiles));

            text += CreateNonEmptyKeyValuePair(" -batchnameValue ", CIBConfigurationHelper.BatchNameValue);
            // The picker's date is formatted as eight digits, year then month then day,
            // independent of the picker's own CustomFormat.
            text += CreateNonEmptyKeyValuePair(" -datevalue ", $"{this.cibDatePicker.Value:yyyyMMdd}");

            text += CreateNonEmptyKeyValuePair(" -rmlType ", RML_TYPE);


            var launchMode = CIBConfigurationHelper.LaunchMode == "CIB" ? "CIB" : "WS";

            text += CreateNonEmptyKeyValuePair(" -launchMode ", launchMode);

            return text;
        }

        /// <summary>
        /// Returns the prefix plus the value in double quotes, or an empty string when the value is
        /// null or empty. For example, (" -rmlType ", "RML4") gives  -rmlType "RML4".
        /// </summary>
        string CreateNonEmptyKeyValuePair(string prefix, string nonEmtpyValue)
        {
            if(string.IsNullOrEmpty(nonEmtpyValue))
            {
                return string.Empty;
            }

            return prefix + "\"" + nonEmtpyValue + "\"";
        }

        /// <summary>
        /// For a path naming an existing file, returns that file's folder, so an existing
        /// folder\tool.bat gives folder. Anything else, including a missing file or a directory,
        /// comes back unchanged.
        /// </summary>
        public string GetDirectoryNameEx(string path)
        {
            if(!File.Exists(path))
            {
                return path;
            }

            // Check if path pointing to file or folder
            if ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                return path;
            }

            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Any index other than CSV, including -1 for no selection, maps to oledb.
        /// </summary>
        string SelectedIndexToSourceType(int selectedIndex)
        {
            if (selectedIndex == CSV_TYPE_INDEX)
            {
                return "csv";
            }

            return "oledb";

        }

        /// <summary>
        /// CSV paths are expanded to absolute and quoted only when they contain a space. OleDB
        /// strings are always quoted exactly as typed.
        /// </summary>
        string PrepareConnectionString(int selectedIndex, string rawConnectionString)
        {
            if (selectedIndex == CSV_TYPE_INDEX)// csv
            {
                return GetArgumentForArgumentBuilder(rawConnectionString);
            }
            return "\"" + rawConnectionString + "\"";
        }



        /// <summary>
        /// Locks every input while the translator runs and unlocks them afterwards. The report
        /// batch box is re-enabled only through the feature check, so a refused feature stays
        /// disabled after a run.
        /// </summary>
        void UpdateUI(bool processStarted)
        {
            this.IsTranslating = processStarted;

            comboBoxHoldingsConnectionType.Enabled = !processStarted;
            comboBoxSecuritiesConnectionType.Enabled = !processStarted;
            textBoxHoldingsData.Enabled = !processStarted;
            textBoxSecuritiesData.Enabled = !processStarted;
            buttonBrowseHoldingsCSVFile.Enabled = !processStarted;
            buttonBrowseSecuritiesCSVFile.Enabled = !processStarted;
            textBoxConfigFileName.Enabled = !processStarted;
            buttonBrowseConfigFile.Enabled = !processStarted;
            textBoxResultsFileName.Enabled = !processStarted;
            buttonBrowseResultsFile.Enabled = !processStarted;
            textBoxMissingRecordsFile.Enabled = !processStarted;
            buttonBrowseMissingRecordsFile.Enabled = !processStarted;
            textBoxOverlappedRecordsFile.Enabled = !processStarted;
            buttonBrowseOverlappedRecordsFile.Enabled = !processStarted;
            this.cibDatePicker.Enabled = !processStarted;

            this.checkBoxUseConstrainedHoldings.Enabled = !processStarted;

            this.comboBxOutputFormat.Enabled = !processStarted;
            this.checkBoxClearBeforeRun.Enabled = !processStarted;

            if (!processStarted)
            {
                UpdateLauchCIBCheckBox();
            }
            else
            {
                lauchCIBCheckBox.Enabled = false;
            }

            buttonRun.Enabled = !processStarted;

        }
        #endregion

        #region Event handlers
        private void btnClearLog_Click(object sender, EventArgs e)
        {
            richLogStrings.Clear();
        }

        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            Clipboard.SetData(DataFormats.Rtf, richLogStrings.Rtf);
            Clipboard.SetData(DataFormats.Text, richLogStrings.Text);
        }

        /// <summary>
        /// Shows the Browse button only for CSV and revalidates both data boxes, since
        /// ValidateConnectionString checks file existence only for CSV. Switching to OleDB does not
        /// clear an earlier CSV error here; HandleInputTextBox resets it on Run.
        /// </summary>
        private void comboBoxSourceConnectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonBrowseHoldingsCSVFile.Visible = comboBoxHoldingsConnectionType.SelectedIndex == CSV_TYPE_INDEX;
            textBoxHoldingsData_TextChanged(null, null);
            textBoxSecuritiesData_TextChanged(null, null);
        }

        private void comboBoxSecuritiesConnectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonBrowseSecuritiesCSVFile.Visible = comboBoxSecuritiesConnectionType.SelectedIndex == CSV_TYPE_INDEX;
            textBoxHoldingsData_TextChanged(null, null);
            textBoxSecuritiesData_TextChanged(null, null);
        }

        private void buttonBrowseConfigFile_Click(object sender, EventArgs e)
        {
            string filter = "XML Files(*.xml)|*.xml|All Files(*.*)|*.*";

            BrowseForFile(filter, textBoxConfigFileName);
        }

        private void buttonBrowseResultsFile_Click(object sender, EventArgs e)
        {
            const string filter = RML_FILTER;
            BrowseForFileToSave(filter, ref textBoxResultsFileName);
        }

        private void buttonBrowseMissingRecordsFile_Click(object sender, EventArgs e)
        {
            string filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            BrowseForFileToSave(filter, ref textBoxMissingRecordsFile);
        }

        private void buttonBrowseOverlappedRecordsFile_Click(object sender, EventArgs e)
        {
            string filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            BrowseForFileToSave(filter, ref textBoxOverlappedRecordsFile);
        }

        /// <summary>
        /// Run sequence: append default extensions, validate and fill the path fields, stop at any
        /// error left on the six boxes, save the box texts into shared state, optionally clear the
        /// log, then lock the UI and start the process. The order matters because
        /// BuildArgumentsString reads fields that only validation sets.
        /// </summary>
        private void buttonRun_Click(object sender, EventArgs e)
        {
            AppendDefaultExtensions();

            if (this.HandleInputFields() == false)
            {
                return;
            }

            // Any nonempty ErrorProvider message on one of these boxes aborts the run, independent
            // of the boolean returned above.
            if (!string.IsNullOrEmpty(this.errorProviderCommandLine.GetError(textBoxHoldingsData)))
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.errorProviderCommandLine.GetError(textBoxSecuritiesData)))
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.errorProviderCommandLine.GetError(textBoxConfigFileName)))
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.errorProviderCommandLine.GetError(textBoxResultsFileName)))
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.errorProviderCommandLine.GetError(textBoxMissingRecordsFile)))
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.errorProviderCommandLine.GetError(textBoxOverlappedRecordsFile)))
            {
                return;
            }


            if (this.Controller != null)
            {
                // The texts are stored as typed, possibly relative, not as the expanded paths held
                // in the fields.
                this.Controller.ControllerState.CommonStateConfiguration.IntermediateFilePath = this.textBoxConfigFileName.Text;
                this.Controller.ControllerState.CommonStateConfiguration.ResultsFilePath = this.textBoxResultsFileName.Text;
                this.Controller.ControllerState.CommonStateConfiguration.MissingRecordsFilePath = this.textBoxMissingRecordsFile.Text;
                this.Controller.ControllerState.CommonStateConfiguration.OverlappedRecordsFilePath = this.textBoxOverlappedRecordsFile.Text;
                this.Controller.ControllerState.CommonStateConfiguration.OutputFileFormatType = this.comboBxOutputFormat.Text;
            }

            if (checkBoxClearBeforeRun.Checked)
            {
                richLogStrings.Clear();
            }

            try
            {
                this.UpdateUI(processStarted: true);
                // The argument string is built after UpdateUI but inside the try. A failure while
                // building or starting therefore re-enables the controls before the exception
                // propagates.
                var launch = new LaunchCommandAsProcess(this, "RSTranslator.exe", BuildArgumentsString());

                launch.OutputReceived += launch_OutputReceived;
                launch.ProcessExited += launch_ProcessExited;

                launch.Start();

                // The controller is notified only after Start returns without throwing.
                this.Controller.ControllerState.NotifyTranslationProcessStarted();
            }
            catch
            {
                this.UpdateUI(false);

                throw;
            }
        }

        /// <summary>
        /// Validates through the validator for the given type. Without a controller, an empty
        /// reference path is passed.
        /// </summary>
        SOLRETOR.Common.Helpers.ConnectionStringValidators.ConnectionStringValidationResult ValidateDataSourceConnection(DBConnectionType type, string connString)
        {
            BaseConnectionStringValidator validator = ConnectionStringValidatorsFactory.GetValidatorByDBConnectionType(type);
            string refPath = this.Controller == null ? string.Empty : this.Controller.ControllerState.GetReferencePath();
            return validator.Validate(connString, refPath);
        }

        /// <summary>
        /// Validates both data boxes with &amp;= rather than &amp;&amp;, so the second box is still
        /// checked and marked when the first fails.
        /// </summary>
        bool HandleInputFields()
        {
            bool resultValues = true;

            resultValues &= HandleInputTextBox(this.textBoxHoldingsData, this.comboBoxHoldingsConnectionType.SelectedIndex);
            resultValues &= HandleInputTextBox(this.textBoxSecuritiesData, this.comboBoxSecuritiesConnectionType.SelectedIndex);

            return resultValues;
        }

        /// <summary>
        /// Besides checking one data box, each call resets the four path fields, recomputes
        /// pathToDirectory, and validates the map file and all output boxes. Because
        /// HandleInputFields calls it twice, the fields end up holding the values from the second
        /// call.
        /// </summary>
        private bool HandleInputTextBox(TextBox textBox, int connectionTypeIndex)
        {
            bool result = true;

            this.configurationFilePath = string.Empty;
            this.resultsFilePath = string.Empty;
            this.missingRecordsFilePath = string.Empty;
            this.overlappedRecordsFilePath = string.Empty;

            string directory = "";

            errorProviderCommandLine.SetError(textBox, string.Empty);

            SOLRETOR.Common.Helpers.ConnectionStringValidators.ConnectionStringValidationResult validationResult;
            switch (connectionTypeIndex)
            {
                case CSV_TYPE_INDEX:
                    {
                        validationResult = ValidateDataSourceConnection(DBConnectionType.CSV, textBox.Text);

                        if (validationResult.Succeeded == false)
                        {
                            errorProviderCommandLine.SetError(textBox, validationResult.Message);
                            result = false;
                        }
                    }
                    break;
                case OLEDB_TYPE_INDEX:
                    {
                        validationResult = ValidateDataSourceConnection(DBConnectionType.OLEDB, textBox.Text);

                        if (validationResult.Succeeded == false)
                        {
                            errorProviderCommandLine.SetError(textBox, validationResult.Message);
                            result = false;
                        }
                    }
                    break;
                default:
                    {
                        errorProviderCommandLine.SetError(textBox, "Unsupported connection type");
                        result = false;
                        break;
                    }
            }

            // A relative path in the map box resolves against the working-dir reference path. Once
            // the map file is found, its folder becomes the base for the output boxes checked in
            // ValidateOutputFields.
            pathToDirectory = Controller.ControllerState.GetReferencePathAccordingWorkingDir();

            // Handle configuration file path
            errorProviderCommandLine.SetError(textBoxConfigFileName, string.Empty);

            string tempFilePath = ExpandRelativePathToAbsolute(textBoxConfigFileName.Text);
            if (!File.Exists(tempFilePath))
            {
                errorProviderCommandLine.SetError(textBoxConfigFileName, "Invalid XML file name");
                result = false;
            }
            else
            {
                this.configurationFilePath = tempFilePath;
            }

            // configurationFilePath is empty unless the file was found above, so this runs only on
            // success. pathToDirectory keeps the reference path if the directory check fails.
            if (File.Exists(configurationFilePath))
            {
                directory = Path.GetDirectoryName(configurationFilePath);
                pathToDirectory = Directory.Exists(directory) ? directory : pathToDirectory;
            }

            result &= ValidateOutputFields();

            return result;
        }

        private void textBoxHoldingsData_TextChanged(object sender, EventArgs e)
        {
            ValidateConnectionString(textBoxHoldingsData);
        }

        private void textBoxSecuritiesData_TextChanged(object sender, EventArgs e)
        {
            ValidateConnectionString(textBoxSecuritiesData);
        }

        /// <summary>
        /// Live check run on every text change. For CSV, the text is accepted if it exists as typed
        /// or joined to pathToDirectory; for example, base D:\data and hold.csv gives
        /// D:\data\hold.csv. OleDB text is not checked here; ValidateDataSourceConnection does that
        /// on Run.
        /// </summary>
        void ValidateConnectionString(TextBox textBox)
        {
            // if CSV imput chosen try to get absolute path
            string tempFilePath = string.Format("{0}\\{1}", this.pathToDirectory, textBox.Text);
            ComboBox connectionTypeComboBox = textBox == textBoxSecuritiesData ? comboBoxSecuritiesConnectionType : comboBoxHoldingsConnectionType;
            if (connectionTypeComboBox.SelectedIndex == CSV_TYPE_INDEX)
            {
                if (!File.Exists(textBox.Text) && !File.Exists(tempFilePath))
                {
                    errorProviderCommandLine.SetError(textBox, "Invalid CSV file name");
                    return;
                }
                errorProviderCommandLine.SetError(textBox, string.Empty);
            }
        }

        /// <summary>
        /// Expands each output box against pathToDirectory and requires the three absolute paths to
        /// differ. Comparison is exact string equality, so paths that differ only in letter case
        /// pass. A box that fails IsFileNameCorrect leaves its field empty, and two empty fields
        /// compare equal. SetError keeps only the last message per box, so a uniqueness error can
        /// replace "Invalid path".
        /// </summary>
        bool ValidateOutputFields()
        {
            bool result = true;

            if (IsFileNameCorrect(textBoxResultsFileName))
            {
                resultsFilePath = ExpandRelativePathToAbsolute(textBoxResultsFileName.Text);

            }
            else
            {
                result = false;
            }

            if (IsFileNameCorrect(textBoxOverlappedRecordsFile))
            {
                overlappedRecordsFilePath = ExpandRelativePathToAbsolute(textBoxOverlappedRecordsFile.Text);
            }
            else
            {
                result = false;
            }

            if (IsFileNameCorrect(textBoxMissingRecordsFile))
            {
                missingRecordsFilePath = ExpandRelativePathToAbsolute(textBoxMissingRecordsFile.Text);

            }
            else
            {
                result = false;
            }

            // Each pair is tested from both sides, so every box involved in a clash gets its own
            // error. If results and unprocessed both expand to the same out.csv, those two boxes
            // are marked but the overlapped one is not.
            if (this.resultsFilePath == this.overlappedRecordsFilePath ||
                this.resultsFilePath == this.missingRecordsFilePath)
            {
                this.errorProviderCommandLine.SetError(this.textBoxResultsFileName, "Result path must be unique");
                result = false;
            }

            if (this.overlappedRecordsFilePath == this.resultsFilePath ||
                this.overlappedRecordsFilePath == this.missingRecordsFilePath)
            {
                this.errorProviderCommandLine.SetError(this.textBoxOverlappedRecordsFile, "Overlapped path must be unique");
                result = false;
            }

            if (this.missingRecordsFilePath == this.overlappedRecordsFilePath ||
                this.missingRecordsFilePath == this.resultsFilePath)
            {
                this.errorProviderCommandLine.SetError(this.textBoxMissingRecordsFile, "Missing path must be unique");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Clears the box's previous error first, then rejects empty text or any character
        /// contained in Path.GetInvalidPathChars.
        /// </summary>
        bool IsFileNameCorrect(TextBox control)
        {
            errorProviderCommandLine.SetError(control, string.Empty);

            if (-1 != control.Text.IndexOfAny(
                Path.GetInvalidPathChars()) ||
                string.IsNullOrEmpty(control.Text))
            {
                errorProviderCommandLine.SetError(control, "Invalid path");
                return false;
            }

            return true;
        }
        #endregion

        #region Process events
        /// <summary>
        /// Ignores output that arrives before the window handle exists or after disposal, since
        /// Invoke needs a live handle. The text is converted to RTF, inserted at the log's current
        /// selection through Invoke, and then forwarded to the controller state.
        /// </summary>
        public void launch_OutputReceived(object sendingProcess, EventArgsForCommand e)
        {
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }

            var formattedMessage = FormatTextAsRTF(e.OutputData);

            this.Invoke(
                (MethodInvoker)delegate
                {
                    // Using the RichTextBox.SelectedTextChanged Property  
                    richLogStrings.SelectedRtf = formattedMessage;
                });

            Controller.ControllerState.NotifyTranslationProcessMessageReceived(formattedMessage);
        }

        /// <summary>
        /// Escapes backslashes first and braces second. In the reverse order, the backslashes added
        /// for braces would be doubled; with this order a{b correctly becomes a\{b. Every message
        /// ends with \line.
        /// </summary>
        public string FormatTextAsRTF(string textToInsert)
        {
            string rtfFormatedText = textToInsert.Replace("\\", "\\\\");
            rtfFormatedText = rtfFormatedText.Replace("{", "\\{");
            rtfFormatedText = rtfFormatedText.Replace("}", "\\}");
            string escapeCharacters = "{\\rtf1\\ansi " + rtfFormatedText + " \\line }";

            // Text containing Error in any letter case uses colour 2 of a table whose second entry
            // is red (255,0,0); \cf1 switches back to black afterwards.
            if (textToInsert.IndexOf("Error", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                escapeCharacters = "{\\rtf1\\ansi {\\colortbl;\\red0\\green0\\blue0;\\red255\\green0\\blue0;} \\cf2 " + rtfFormatedText + " \\cf1 \\line }";
            }

            // This check is case-sensitive and runs after the Error one, so a line containing both
            // words gets the orange (255,165,0) table.
            if (textToInsert.Contains("Warning"))
            {
                escapeCharacters = "{\\rtf1\\ansi {\\colortbl;\\red0\\green0\\blue0;\\red255\\green165\\blue0;} \\cf2 " + rtfFormatedText + " \\cf1 \\line }";
            }
            return escapeCharacters;
        }

        /// <summary>
        /// Re-enables the controls and tells the controller the output files may have changed, both
        /// through Invoke. Skipped if the form has no handle or is disposed.
        /// </summary>
        public void launch_ProcessExited(object sendingProcess)
        {
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }

            this.Invoke(
               (MethodInvoker)delegate
               {
                   UpdateUI(processStarted: false);

                   if (this.Controller != null)
                   {
                       this.Controller.ControllerState.NotifyOutputFilesChanged();
                   }
               });
        }

        #endregion

        #region Line composing methods

        /// <summary>
        /// Both path helpers resolve against the current pathToDirectory. Validation can move that
        /// base to the map file's folder, so the same text can expand differently before and after
        /// a run.
        /// </summary>
        private string ShrinkAbsolutePathToRelative(string pathToFile)
        {
            return SOLRETOR.Common.Helpers.RelativePathHelper.AbsoluteToRelative(pathToFile, pathToDirectory);
        }

        string ExpandRelativePathToAbsolute(string textFromControl)
        {
            return SOLRETOR.Common.Helpers.RelativePathHelper.RelativeToAbsolute(textFromControl, pathToDirectory);
        }

        /// <summary>
        /// Expands the text to absolute and wraps it in double quotes only when it contains a
        /// space; a path without spaces is passed bare.
        /// </summary>
        string GetArgumentForArgumentBuilder(string textControl)
        {
            var fileName = ExpandRelativePathToAbsolute(textControl);

            if (fileName.IndexOf(' ') != -1)
            {
                return string.Format("\"" + fileName + "\"", Array.Empty<object>());
            }

            return fileName;
        }

        #endregion

        #region"Staff"

        /// <summary>
        /// Runs before validation, so the names adjusted by AppendDefaultExtensionIfNeeded are the
        /// ones validated, saved to state and passed to the process.
        /// </summary>
        private void AppendDefaultExtensions()
        {
            AppendDefaultExtensionTo(this.textBoxConfigFileName, ".xml");

            AppendDefaultExtensionTo(this.textBoxResultsFileName, ".rml");

            AppendDefaultExtensionTo(this.textBoxMissingRecordsFile, ".csv");

            AppendDefaultExtensionTo(this.textBoxOverlappedRecordsFile, ".csv");
        }

        /// <summary>
        /// Writes back only when the helper changed the text, which avoids a needless TextChanged.
        /// Update repaints the box right away while the Run handler is still busy.
        /// </summary>
        private void AppendDefaultExtensionTo(TextBox textBox, string defaultExtension)
        {
            var current = textBox.Text;
            var resultForCurrent = AppDataPathHelper.AppendDefaultExtensionIfNeeded(current, defaultExtension);
            if (!current.Equals(resultForCurrent))
            {
                textBox.Text = resultForCurrent;
                textBox.Update();
            }
        }

        #endregion

        #region Event handlers
        private void buttonBrowseHoldingsCSVFile_Click(object sender, EventArgs e)
        {
            BrowseForFile(CSV_FILTER, this.textBoxHoldingsData);
        }

        private void buttonBrowseSecuritiesCSVFile_Click(object sender, EventArgs e)
        {
            BrowseForFile(CSV_FILTER, this.textBoxSecuritiesData);
        }

        /// <summary>
        /// The batch date is used only with the launch option, so the picker follows that
        /// checkbox's state.
        /// </summary>
        private void lauchCIBCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.cibDatePicker.Enabled = lauchCIBCheckBox.Checked;
        }
        #endregion
    }
}
