/*
 * A form built at run time, with one path row per output file and one DataSourceControl per
 * LayerType value, each seeded from the EnvironmentManager's current settings. OK copies the
 * trimmed paths into the common settings row, rewrites only the layer rows whose source or type
 * changed, and then revalidates the whole environment. If that fails, the header is rebuilt from
 * the per-setting validators and the form stays open. DescribeInvalidSettings depends on
 * OutputPaths and its error-bit array being in the same order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Controls.DataSource;
using SOLRETOR.Presentation.SynoLin.Controls.ProgressiveLoader;

namespace SOLRETOR.Presentation.SynoLin.Dialogs.ProgressiveLoader
{
    /// <summary>
    /// Shown while a project loads when its environment settings do not hold: the output files
    /// (results, report, map, unprocessed and overlapped records) must be files that can be
    /// written, and each layer's source must open. The user corrects them here; OK writes them into
    /// the environment and closes only once they all hold, so the loader can go on.
    /// </summary>
    public class WrongEnvironmentSettingsDialog : Form
    {
        /// <summary>
        /// The output paths of the common settings, by column, with their captions.
        /// </summary>
        private static readonly string[,] OutputPaths =
        {
            { "ResultsFilePath", "Results file:" },
            { "ReportFilePath", "Report file:" },
            { "IntermediateFilePath", "Map file:" },
            { "MissingRecordsFilePath", "Unprocessed records:" },
            { "OverlappedRecordsFilePath", "Overlapped records:" },
        };

        private readonly EnvironmentManager environmentManager;
        private readonly string referencePath;
        /// <summary>
        /// The key is the common-settings column name, so OK can write each box straight back to
        /// its column.
        /// </summary>
        private readonly Dictionary<string, TextBox> pathTextBoxes = new Dictionary<string, TextBox>();
        /// <summary>
        /// There is one control per LayerType value, and OK walks these to find changed sources.
        /// </summary>
        private readonly Dictionary<LayerType, DataSourceControl> sourceControls = new Dictionary<LayerType, DataSourceControl>();

        private ProgressiveLoaderErrorHeader errorHeader;
        private Button okButton;
        private Button cancelButton;

        /// <param name="stateLayer">The layer that failed, or null when the project's settings as a
        /// whole failed; its licence decides whether OLEDB may be chosen.</param>
        public WrongEnvironmentSettingsDialog(EnvironmentManager environmentManager, string referencePath, StateLayer stateLayer)
        {
            this.environmentManager = environmentManager;
            this.referencePath = referencePath;

            InitializeComponent();

            // With no layer given, every source control gets a validator built from
            // FeatureSet.RML4.
            FeatureValidator featureValidator = stateLayer != null ? stateLayer.FeatureValidator : new FeatureValidator(FeatureSet.RML4);
            RSTranslatorEnvironmentDO.CommonSettingsRow commonSettings = environmentManager.GetCommonSettings();
            // Rows start just below the 84-pixel header, 28 pixels apart. For example, the fifth
            // path row sits at 92 + 4×28 = 204, and the first source row then at 92 + 5×28 = 232.
            int top = 92;
            for (int i = 0; i < OutputPaths.GetLength(0); i++)
            {
                string column = OutputPaths[i, 0];
                Label label = new Label { Text = OutputPaths[i, 1], Location = new Point(12, top + 3), Size = new Size(120, 20) };
                // If the column holds DBNull or a non-string, 'as string' gives null and the box
                // starts empty.
                TextBox textBox = new TextBox { Name = column, Text = commonSettings[column] as string ?? string.Empty, Location = new Point(134, top), Size = new Size(420, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
                // The button's Tag holds its text box, so the one shared browseButton_Click
                // handler knows which path to fill.
                Button browseButton = new Button { Text = "...", Tag = textBox, Location = new Point(560, top - 1), Size = new Size(28, 22), Anchor = AnchorStyles.Top | AnchorStyles.Right };
                browseButton.Click += browseButton_Click;
                this.Controls.Add(label);
                this.Controls.Add(textBox);
                this.Controls.Add(browseButton);
                this.pathTextBoxes.Add(column, textBox);
                top += 28;
            }

            // One source row is added per LayerType value, 32 pixels apart, below the path rows.
            foreach (LayerType layerType in Enum.GetValues(typeof(LayerType)))
            {
                RSTranslatorEnvironmentDO.LayerSpecificSettingsRow layerSettings = environmentManager.GetLayerSpecificSettings(layerType);
                DataSourceControl sourceControl = new DataSourceControl();
                sourceControl.Caption = layerType + ":";
                sourceControl.FeatureValidator = featureValidator;
                sourceControl.ReferencePath = referencePath;
                // A row with no stored data type is shown as a CSV source.
                sourceControl.ConnectionParams = new ConnectionParams(layerSettings.ConnectionString,
                    layerSettings.IsInputSourceDataTypeNull() ? DBConnectionType.CSV : ConnectionParams.GetConnectionType(layerSettings.InputSourceDataType));
                sourceControl.Location = new Point(12, top);
                sourceControl.Size = new Size(576, 28);
                sourceControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                this.Controls.Add(sourceControl);
                this.sourceControls.Add(layerType, sourceControl);
                top += 32;
            }

            // The header lists every setting that fails as stored, before any edit.
            this.errorHeader.TextBoxText = DescribeInvalidSettings();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            RSTranslatorEnvironmentDO.CommonSettingsRow commonSettings = this.environmentManager.GetCommonSettings();
            foreach (KeyValuePair<string, TextBox> path in this.pathTextBoxes)
            {
                // Paths are only trimmed here; whether they can be written is checked by
                // ValidateEnvironmentSettings below.
                commonSettings[path.Key] = path.Value.Text.Trim();
            }

            foreach (KeyValuePair<LayerType, DataSourceControl> source in this.sourceControls)
            {
                RSTranslatorEnvironmentDO.LayerSpecificSettingsRow layerSettings = this.environmentManager.GetLayerSpecificSettings(source.Key);
                ConnectionParams connectionParams = source.Value.ConnectionParams;
                // A source whose string and type name both equal the stored ones is skipped, so
                // its relative-path flag and positions table stay as stored.
                if (connectionParams.ConnectionString == layerSettings.ConnectionString
                    && ConnectionParams.GetConnectionTypeName(connectionParams.ConnectionType) == (layerSettings.IsInputSourceDataTypeNull() ? null : layerSettings.InputSourceDataType))
                {
                    continue;
                }

                // A new source is stored with its full path, and its table is read again from it.
                ConnectionStringValidationResult result = source.Value.ValidateSource();
                // If validation fails, the typed text is still stored, so the revalidation below
                // reports it instead of the edit being lost.
                layerSettings.ConnectionString = result.Succeeded ? result.ConnectionString : connectionParams.ConnectionString;
                layerSettings.InputSourceDataType = ConnectionParams.GetConnectionTypeName(connectionParams.ConnectionType);
                layerSettings.IsPathToInputSourceFileRelative = false;
                // The old source's table name no longer applies to the new source, so it is
                // cleared.
                layerSettings.PositionsTableName = string.Empty;
            }

            // All settings are checked after every write; on failure the list in the header is
            // refreshed and OK can be pressed again.
            if (!this.environmentManager.ValidateEnvironmentSettings(this.referencePath))
            {
                this.errorHeader.TextBoxText = DescribeInvalidSettings();
                return;
            }

            // The OK button carries no DialogResult of its own, so the form closes only here,
            // after validation passes.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// One line per setting that does not hold, e.g. "Results file: cannot be written".
        /// </summary>
        private string DescribeInvalidSettings()
        {
            StringBuilder text = new StringBuilder("The project's environment settings are not valid. Correct them to go on loading:");
            // The common validator returns a bit mask in which each bit below marks one output
            // path.
            int commonErrors = this.environmentManager.ValidateCommonEnvironmentSettings(this.referencePath);
            // Index i must match row i of OutputPaths, because the caption is looked up by
            // position. For example, if only the REPORT bit is set, i = 1 gives "Report file:
            // cannot be written".
            int[] errorBits =
            {
                (int)EnvironmentManager.EnvironmentValidationCommonErrorType.RESULTS_FILE_PATH_ERROR,
                (int)EnvironmentManager.EnvironmentValidationCommonErrorType.REPORT_FILE_PATH_ERROR,
                (int)EnvironmentManager.EnvironmentValidationCommonErrorType.INTERMEDIATE_FILE_PATH_ERROR,
                (int)EnvironmentManager.EnvironmentValidationCommonErrorType.MISSED_RECORDS_FILE_PATH_ERROR,
                (int)EnvironmentManager.EnvironmentValidationCommonErrorType.OVERLAPPED_RECORDS_FILE_PATH_ERROR,
            };
            for (int i = 0; i < errorBits.Length; i++)
            {
                if ((commonErrors & errorBits[i]) != 0)
                {
                    text.AppendLine().Append(OutputPaths[i, 1]).Append(" cannot be written");
                }
            }

            foreach (LayerType layerType in Enum.GetValues(typeof(LayerType)))
            {
                // Any result other than NO_ERROR adds one line for the layer, without saying which
                // check failed.
                if (this.environmentManager.ValidateLayerEnvironmentSettings(layerType, this.referencePath) != (int)EnvironmentManager.EnvironmentValidationLayerErrorType.NO_ERROR)
                {
                    text.AppendLine().Append(layerType).Append(" source: cannot be opened");
                }
            }

            return text.ToString();
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)((Button)sender).Tag;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = textBox.Text;
                // Picking an existing file raises no prompt, since choosing it here only sets the
                // path.
                dialog.OverwritePrompt = false;
                // Cancelling the file dialog leaves the text as it was.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBox.Text = dialog.FileName;
                }
            }
        }

        private void InitializeComponent()
        {
            this.errorHeader = new ProgressiveLoaderErrorHeader();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // errorHeader
            // 
            this.errorHeader.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.errorHeader.Location = new Point(0, 0);
            this.errorHeader.Name = "errorHeader";
            this.errorHeader.Size = new Size(600, 84);
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Location = new Point(432, 305);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(513, 305);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // WrongEnvironmentSettingsDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(600, 340);
            this.Controls.Add(this.errorHeader);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MinimizeBox = false;
            this.Name = "WrongEnvironmentSettingsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Environment Settings Loading Error";
            this.ResumeLayout(false);
        }
    }
}
