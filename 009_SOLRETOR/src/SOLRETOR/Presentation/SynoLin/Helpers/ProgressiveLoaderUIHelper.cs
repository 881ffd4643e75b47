/*
 * Turns a failed progressive-loading step into user interaction and tells the loader whether to
 * retry. HandleFail picks at most one handler from the failed step's type; each handler shows a
 * message box or dialog, and only a confirming answer sets continueLoading, which HandleFail then
 * copies into RetryLoading on the event args. Some handlers also rewrite the state layer's
 * configuration so the retry uses the user's corrected values. For changed source columns, the
 * user must first save a backup project before the layers reload their column lists. The event
 * args given to the constructor are the state that all handlers read and write.
 */
namespace SOLRETOR.Presentation.SynoLin.Helpers
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Windows.Forms;
  using SOLRETOR.Business;
  using SOLRETOR.Business.Helpers;
  using SOLRETOR.Business.LoadSave;
  using SOLRETOR.Business.StateLayers;
  using SOLRETOR.Common.Helpers;
  using SOLRETOR.Data;
  using SOLRETOR.Data.Enums;
  using static SOLRETOR.Data.RSTranslatorControllerStateDO;
  using SOLRETOR.Presentation.SynoLin.Dialogs;
  using SOLRETOR.Presentation.SynoLin.Dialogs.ProgressiveLoader;
  using RSTranslator.Dialogs;

  /// <summary>
  /// Helper for manaingg user interaction during progressibe loading
  /// </summary>
  public class ProgressiveLoaderUIHelper
  {
    /// <summary>
    /// Loading Error
    /// </summary>
    private const string LOADING_ERROR = " Loading Error";

    /// <summary>
    /// _ event args
    /// </summary>
    private ProgressiveLoaderLoadingFailedEventArgs _eventArgs;

    /// <summary>
    /// The continue loading
    /// </summary>
    private bool continueLoading;

    /// <summary>
    /// Sync dialog title
    /// </summary>
    private const string SYNC_DIALOG_TITLE = "Source Data Columns Have Changed";

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressiveLoaderUIHelper"/> class.
    /// </summary>
    /// <param name="eventArgs">The event args.</param>
    public ProgressiveLoaderUIHelper(ProgressiveLoaderLoadingFailedEventArgs eventArgs)
    {
      _eventArgs = eventArgs;
      // Starting at false means that a step type with no case, or a dialog closed without
      // confirming, leaves RetryLoading false.
      continueLoading = false;
    }

    /// <summary>
    /// Handles the fail.
    /// </summary>
    public void HandleFail()
    {
      switch (_eventArgs.LoaderStep.GetProgressiveLoaderStepType())
      {
        case ProgressiveLoaderStepType.LoadFileHeader:
          HandleLoadFileHeaderFailIssue();
          break;
        case ProgressiveLoaderStepType.ValidateInputSourceLocked:
          HandleInputSourceFileLocked();
          break;
        case ProgressiveLoaderStepType.LoadMappingDO:
          HandleLoadMappingFailIssue();
          break;
        case ProgressiveLoaderStepType.LoadDataFromInputSource:
          HandleWrongConnectionStringIssue();
          break;
        case ProgressiveLoaderStepType.ValidateInputSourceConsistency:
          HandleInputSourceConsistencyIssue();
          break;
        case ProgressiveLoaderStepType.CopyEnvironmentSettings:
          HandleEnvironmentSettingsIssue();
          break;
        case ProgressiveLoaderStepType.CheckLicenseFeatures:
          HandleAllowedFeaturesIssue();
          break;
      }

      // Set only after the switch, so the result is whatever the chosen handler left in
      // continueLoading.
      _eventArgs.RetryLoading = continueLoading;
    }

    /// <summary>
    /// Handles the allowed features issue.
    /// </summary>
    private void HandleAllowedFeaturesIssue()
    {
      MessageBox.Show(_eventArgs.LoaderStep.ErrorDescription, "Invalid TalsaVel License", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      // A license feature failure only informs the user; loading never retries from here.
      continueLoading = false;
    }

    /// <summary>
    /// Handles the environment settings issue.
    /// </summary>
    private void HandleEnvironmentSettingsIssue()
    {
      var dialog = new WrongEnvironmentSettingsDialog(_eventArgs.ControllerState.EnvironmentManager, _eventArgs.ControllerState.GetReferencePath(), _eventArgs.StateLayer);
      var resCreate = dialog.ShowDialog();
      // Only OK enables a retry; any other dialog result leaves loading stopped.
      if (resCreate == DialogResult.OK)
      {
        continueLoading = true;
      }
    }

    /// <summary>
    /// Handles the wrong connection string issue.
    /// </summary>
    private void HandleWrongConnectionStringIssue()
    {
      var dialog = new WrongConnectionStringResolverDialog(_eventArgs.StateLayer.GetLayerDisplayName() + LOADING_ERROR, _eventArgs.LoaderStep.OccuredException.Message,
        _eventArgs.LoaderStep.OccuredException.StackTrace, _eventArgs.StateLayer.LayerConfiguration.ConnectionString, _eventArgs.ControllerState.GetReferencePath(), ConnectionParams.GetConnectionType(_eventArgs.StateLayer.LayerConfiguration.InputSourceDataType), _eventArgs.StateLayer.FeatureValidator);
      var resCreate = dialog.ShowDialog();

      // On Yes the connection string, positions table name and data type name are copied from the
      // dialog into the layer configuration, and the path is marked as not relative so the retry
      // uses the dialog's connection string as given.
      if (resCreate == DialogResult.Yes)
      {
        _eventArgs.StateLayer.LayerConfiguration.ConnectionString = dialog.ConnectionParams.ConnectionString;
        _eventArgs.StateLayer.LayerConfiguration.PositionsTableName = dialog.PositionLabelText;
        _eventArgs.StateLayer.LayerConfiguration.InputSourceDataType = ConnectionParams.GetConnectionTypeName(dialog.ConnectionParams.ConnectionType);
        _eventArgs.StateLayer.LayerConfiguration.IsPathToInputSourceFileRelative = false;
        continueLoading = true;
      }
    }

    /// <summary>
    /// Handles the input source consistency issue.
    /// </summary>
    private void HandleInputSourceConsistencyIssue()
    {
      // The layer manager itself is enumerated, giving one StateLayer per layer.
      var layerConfigurations = _eventArgs.LayerManager;
      var inputRemovedColumnNames = new Dictionary<StateLayer, IEnumerable<string>>();
      var layerRemovedColumnNames = new Dictionary<StateLayer, IEnumerable<string>>();

      foreach (var layer in layerConfigurations)
      {
        var layerInput = layer.InputDataStorage;
        var availableSourceColumnNames = layerInput.GetColumnNames();

        // Column names previously recorded in the saved state for this layer, matched by the layer
        // type's integer value.
        var prevSourceColumnNames = _eventArgs.ControllerState.StateDO.InputDatasetColumns.Where(
          column => column.LayerType == (int)layer.LayerType).Select(column => column.ColumnName).ToList();

        // Example: source columns {A, B, C} and recorded columns {A, B, D} give {C} here and {D}
        // on the next line.
        var removedColumnNames = availableSourceColumnNames.Except(prevSourceColumnNames);
        var addedColumnNames = prevSourceColumnNames.Except(availableSourceColumnNames);

        // The first set is listed to the user as deleted columns, the second as appended ones and
        // is also used for the mapping lookup and the reload; Add throws if the same layer is
        // enumerated twice.
        inputRemovedColumnNames.Add(layer, removedColumnNames);
        layerRemovedColumnNames.Add(layer, addedColumnNames);
      }

      var deletedColumns = new List<string>();
      var appendedColumns = new List<string>();

      // prefix each deleted column with layer name
      foreach (var valuePair in inputRemovedColumnNames)
      {
        var namePart = valuePair.Key.GetLayerDisplayName();
        foreach (var valuePairItem in valuePair.Value)
        {
          // Each entry reads layer display name, backslash, column name, e.g. layer "Main" and
          // column "C" give "Main\C".
          deletedColumns.Add(namePart + "\\" + valuePairItem);
        }
      }

      // prefix each appended column with layer name
      foreach (var valuePair in layerRemovedColumnNames)
      {
        var namePart = valuePair.Key.GetLayerDisplayName();
        foreach (var valuePairItem in valuePair.Value)
        {
          appendedColumns.Add(namePart + "\\" + valuePairItem);
        }
      }

      // Collects mappings that refer to the columns recorded in the saved state but missing from
      // the source, so the dialog can show what they affect.
      var columnMappingDescriptors = _eventArgs.ControllerState.GetAllMappingReferredToColumn(layerRemovedColumnNames);

      //show resolver dialog
      var dialog = new InconsistencyOfDataResolverDialog(deletedColumns, appendedColumns, columnMappingDescriptors,
        SYNC_DIALOG_TITLE, _eventArgs.LoaderStep.ErrorDescription, _eventArgs.ControllerState, _eventArgs.LayerManager);

      if (dialog.ShowDialog() == DialogResult.Yes)
      {
        // If the user cancels the backup save, nothing is reloaded and loading does not retry.
        if (!SaveBackupProject(_eventArgs.ControllerState, layerConfigurations))
          {
            return;
          }

        // The reload uses the replacement dictionary chosen in the dialog, and runs only after a
        // backup was saved.
        ReloadInputDataSetColumns(layerRemovedColumnNames, _eventArgs.ControllerState, dialog.ReplacementDictionary);
        continueLoading = true;
      }

    }

    /// <summary>
    /// Reloads the input data set columns.
    /// </summary>
    /// <param name="removedColumnNames">Removed column names.</param>
    /// <param name="controllerState">State of the controller.</param>
    /// <param name="replaceDic">The replace dic.</param>
    private void ReloadInputDataSetColumns(Dictionary<StateLayer, IEnumerable<string>> removedColumnNames, RSTranslatorControllerState controllerState, 
      Dictionary<string, string> replaceDic)
  {
      foreach (KeyValuePair<StateLayer, IEnumerable<string>> entry in removedColumnNames)
      {
        var layer = entry.Key;
        var removedLayerColumnNames = entry.Value;
        // Each layer's reload runs inside its own HourGlassHelper scope, disposed when that layer
        // finishes.
        using (var hourglass = new HourGlassHelper())
        {
          layer.ReloadInputDataSetColumns(removedLayerColumnNames, replaceDic);
        }
      }
    }

    /// <summary>
    /// Handles the load mapping fail issue.
    /// </summary>
    private void HandleLoadMappingFailIssue()
    {
      var ErrorDescription = string.Empty;
      var ErrorDetails = string.Empty;

      // Without an error description the exception message is shown with its stack trace as
      // details; otherwise only the description is shown and the details stay empty. This handler
      // never sets continueLoading, so loading stops.
      if (string.IsNullOrEmpty(_eventArgs.LoaderStep.ErrorDescription))
      {
        ErrorDescription = _eventArgs.LoaderStep.OccuredException.Message;
        ErrorDetails = _eventArgs.LoaderStep.OccuredException.StackTrace;
      }
      else
      {
        ErrorDescription = _eventArgs.LoaderStep.ErrorDescription;
      }

      var dialog = new ShowErrorDialog(
        "Error",
        ErrorDescription,
        ErrorDetails);

      dialog.ShowDialog();
    }

    /// <summary>
    /// Handles the load file header fail issue.
    /// </summary>
    private void HandleLoadFileHeaderFailIssue()
    {
      var ErrorDescription = string.Empty;
      var ErrorDetails = string.Empty;

      // Same fallback as the mapping handler: the exception message and stack trace are used only
      // when no description is present, and no retry follows.
      if (string.IsNullOrEmpty(_eventArgs.LoaderStep.ErrorDescription))
      {
        ErrorDescription = _eventArgs.LoaderStep.OccuredException.Message;
        ErrorDetails = _eventArgs.LoaderStep.OccuredException.StackTrace;
      }
      else
      {
        ErrorDescription = _eventArgs.LoaderStep.ErrorDescription;
      }
      
      var dialog = new ShowErrorDialog(
        "Error",
        ErrorDescription,
        ErrorDetails);

      dialog.ShowDialog();
    }

    /// <summary>
    /// Handles the input source file locked.
    /// </summary>
    private void HandleInputSourceFileLocked()
    {
      MessageBox.Show(
        string.Format("The Data File {0} you are attempting to load exists, however it is locked by another process. Please unlock the file before opening the project.", _eventArgs.StateLayer.LayerConfiguration.ConnectionString),
        @"File is locked",
        MessageBoxButtons.OK,
        MessageBoxIcon.Error);

        // A locked input file always ends loading; the message names the layer's connection string
        // as the file.
        continueLoading = false;
    }

    /// <summary>
    /// Saves the backup project.
    /// </summary>
    /// <param name="controllerState">potential controller state</param>
    /// <param name="manager">The layer manager.</param>
    /// <returns>
    ///   <c>true</c> if [save backup project] [the specified controller state]; otherwise, <c>false</c>.
    /// </returns>
    public static bool SaveBackupProject(RSTranslatorControllerState controllerState, RSTranslatorLayerManager manager)
    {
      // Each layer's current configuration version is remembered by layer type, then replaced by
      // the version from the file header for that type, so the backup is written with the header's
      // versions.
      Dictionary<LayerType, int> layers = new Dictionary<LayerType, int>();
      foreach (StateLayer layer in manager)
      {
        layers[layer.LayerType] = layer.RMLSchemaData.ConfigurationVersion;
        layer.RMLSchemaData.ConfigurationVersion = controllerState.FileHeader.GetConfigurationVersionByLayerType(layer.LayerType);
      }

      DateTime date = DateTime.Now;

      var culture = System.Threading.Thread.CurrentThread.CurrentCulture;

      // Short time and short date in the current culture; in many cultures these contain '/' or
      // ':', which ReplaceForbiddenChars turns into '_'.
      var time = date.ToString("t", culture);
      var day = date.ToString("d", culture);
      
      var name = string.Format("{0}_{1}", day, time);
      // The suggested name has the form project name, "_backup_", date, "_", time.
      var fileName = string.Format("{0}_{1}_{2}", controllerState.ProjectName, "backup", name);

      fileName = ReplaceForbiddenChars(fileName);

      SaveFileDialog dlg = new SaveFileDialog();

      //Set default file name and extension (only extension)
      dlg.FileName = fileName;
      // DefaultExt takes no leading dot, and the filter lists the same extension.
      dlg.DefaultExt = "solretor4";

      // Set filter for file extension and default file extension
      dlg.Filter = @"RSR Mapping RML4 Projects|*.solretor4|All Files|*.*";

      // The dialog opens in a folder taken from the controller state.
      InitialDirectoryHelper.ApplyInitialDirectoryFromControllerState(dlg, controllerState);

      var saveAs = false;

      // The project is saved only when the user confirms, and only then does the method return
      // true.
      if (dlg.ShowDialog() == DialogResult.OK)
      {
        controllerState.SaveMappingAs(dlg.FileName, false, manager);
        saveAs = true;
      }

      // The remembered versions are put back whether or not the user saved, so the in-memory
      // layers keep their own configuration versions.
      foreach (StateLayer layer in manager)
      {
        layer.RMLSchemaData.ConfigurationVersion = layers[layer.LayerType];
      }

      return saveAs;
    }

    /// <summary>
    /// Replaces the forbidden chars.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns>Edited file name</returns>
    private static string ReplaceForbiddenChars(string fileName)
    {
      // Folds over every invalid file-name and path character, replacing each occurrence with '_';
      // characters in both sets just repeat a replace that changes nothing.
      return (new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars())).Aggregate(fileName,
        (current, c) => current.Replace(c.ToString(), "_"));
    }

  }
}
