/*
 * Keeps the translator's environment settings in one dataset of common rows and per-layer rows,
 * and loads it from or saves it to a file named after the project. Callers normally load the
 * dataset, read or edit rows, validate, and then save. Reading a common or layer row creates a
 * default row when none exists, so a missing row becomes an empty one instead of an error.
 * Validation first checks that rows exist, then checks the common output paths unless
 * SkipCommonValidation is set, then checks the Holdings and Securities connection strings, and it
 * stops at the first failure.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Common.Helpers;

namespace SOLRETOR.Business.EnvironmentSettings
{
  public class EnvironmentManager
  {
    /// <summary>
    /// Bit flags, so several path errors can be combined into one int result with |.
    /// </summary>
    public enum EnvironmentValidationCommonErrorType
    {
      NO_ERROR = 0x00,
      RESULTS_FILE_PATH_ERROR      = 0x01,
      REPORT_FILE_PATH_ERROR       = 0x02,
      INTERMEDIATE_FILE_PATH_ERROR = 0x04,
      MISSED_RECORDS_FILE_PATH_ERROR = 0x08,
      OVERLAPPED_RECORDS_FILE_PATH_ERROR = 0x10,
      /// <summary>
      /// Both record-file bits together: 0x08 | 0x10 = 0x18.
      /// </summary>
      DUPLICATED_RECORDS_FILE_PATH_ERROR = MISSED_RECORDS_FILE_PATH_ERROR | OVERLAPPED_RECORDS_FILE_PATH_ERROR
    }

    /// <summary>
    /// Only one flag exists, so a layer result is either 0 or 1.
    /// </summary>
    public enum EnvironmentValidationLayerErrorType
    {
      NO_ERROR = 0x00,
      CONNECTION_STRING_ERROR = 0x01  
    }

    /// <summary>
    /// Replaces the project file's extension to give the settings file's path.
    /// </summary>
    private const string ENVIRONMENT_FILE_EXTENSION = ".environment";

    /// <summary>
    /// The single dataset every public method reads and changes; loads, copies and cleanups all
    /// change its contents instead of replacing it.
    /// </summary>
    private RSTranslatorEnvironmentDO environmentDO;

    /// <summary>
    /// Read only by ValidateEnvironmentSettings; LoadFromProjectFile resets it to false.
    /// </summary>
    public bool SkipCommonValidation
    {
      get; set;
    }

    public EnvironmentManager()
    {
      environmentDO = new RSTranslatorEnvironmentDO();
      SkipCommonValidation = false;
    }

    /// <summary>
    /// Resets the skip flag, then loads from the project's matching .environment file; the boolean
    /// result of the load is ignored here.
    /// </summary>
    public void LoadFromProjectFile(string projectFileName)
    {
      SkipCommonValidation = false;
      var environmentFile = GetEnvironmentFileName(projectFileName);
      LoadFromEnvironmentFile(environmentFile);
    }

    /// <summary>
    /// Returns true only when the file exists and reads without an exception. In every other case
    /// the dataset is left empty.
    /// </summary>
    public bool LoadFromEnvironmentFile(string environmentFileName)
    {
      bool result = false;
      if (File.Exists(environmentFileName))
      {
        try
        {
          // Clearing first stops the XML rows from being merged with rows that are already loaded.
          environmentDO.Clear();
          environmentDO.ReadXml(environmentFileName);
          result = true;
        }
        catch (Exception)
        {
          result = false;
        }
      }

      // Covers both a missing file and a failed read, so rows read before an exception do not
      // remain.
      if (!result)
      {
        environmentDO.Clear();
      }

      return result;
    }

    /// <summary>
    /// Returns false as soon as one check fails: missing rows, then common paths (unless skipped),
    /// then Holdings, then Securities.
    /// </summary>
    public bool ValidateEnvironmentSettings(string referencePath)
    {
      if (!EnvironmentSettingsLoaded())
      {
        return false;
      }

      if (!SkipCommonValidation)
      {
        if (ValidateCommonEnvironmentSettings(referencePath) != (int)EnvironmentValidationCommonErrorType.NO_ERROR)
        {
          return false;
        }
      }
      // The loaded check only requires at least one layer row, so a missing Holdings or Securities
      // row is created here with an empty connection string and then fails.
      if (ValidateLayerEnvironmentSettings(LayerType.Holdings, referencePath) != (int)EnvironmentValidationLayerErrorType.NO_ERROR)
      {
        return false;
      }
      if (ValidateLayerEnvironmentSettings(LayerType.Securities, referencePath) != (int)EnvironmentValidationLayerErrorType.NO_ERROR)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Fetches, and may create, the row for the layer, then applies the row-based check.
    /// </summary>
    public int ValidateLayerEnvironmentSettings(LayerType layerType, string referencePath)
    {
      RSTranslatorEnvironmentDO.LayerSpecificSettingsRow currentLayerSettings =
        GetLayerSpecificSettings(layerType);
      return ValidateLayerEnvironmentSettings(currentLayerSettings, referencePath);
    }

    /// <summary>
    /// Returns 0 or CONNECTION_STRING_ERROR (1).
    /// </summary>
    public int ValidateLayerEnvironmentSettings(RSTranslatorEnvironmentDO.LayerSpecificSettingsRow layerSettings, string referencePath)
    {
      int result = (int)EnvironmentValidationLayerErrorType.NO_ERROR;
      // A null source type or an empty connection string fails without calling any validator.
      if (layerSettings.IsInputSourceDataTypeNull() || String.IsNullOrEmpty(layerSettings.ConnectionString))
      {
        result |= (int)EnvironmentValidationLayerErrorType.CONNECTION_STRING_ERROR;
      }
      else
      {
        // The source data type string gives the connection type, the factory gives a validator for
        // that type, and the validator checks the string against referencePath.
        if (!ConnectionStringValidatorsFactory.GetValidatorByDBConnectionType(
          ConnectionParams.GetConnectionType(
          layerSettings.InputSourceDataType)).Validate(layerSettings.ConnectionString, referencePath).Succeeded)
        {
          result |= (int)EnvironmentValidationLayerErrorType.CONNECTION_STRING_ERROR;
        }
      }

      return result;
    }

    /// <summary>
    /// Uses GetCommonSettings, so a default row with empty paths may be created and then checked.
    /// </summary>
    public int ValidateCommonEnvironmentSettings(string referencePath)
    {
      return ValidateCommonEnvironmentSettings(GetCommonSettings(), referencePath);
    }

    /// <summary>
    /// ORs one bit into the result for each path that cannot be created. For example, if the
    /// results path and the missing-records path fail, the result is 0x01 | 0x08 = 0x09. All five
    /// paths are checked even after one fails.
    /// </summary>
    public int ValidateCommonEnvironmentSettings(RSTranslatorEnvironmentDO.CommonSettingsRow commonSettings, string referencePath)
    {
      int result = (int)EnvironmentValidationCommonErrorType.NO_ERROR;
      
      if (!CanFileBeCreated(commonSettings.ResultsFilePath, referencePath))
      {
        result |= (int)EnvironmentValidationCommonErrorType.RESULTS_FILE_PATH_ERROR;
      }
      if (!CanFileBeCreated(commonSettings.ReportFilePath, referencePath))
      {
        result |= (int)EnvironmentValidationCommonErrorType.REPORT_FILE_PATH_ERROR;
      }
      if (!CanFileBeCreated(commonSettings.IntermediateFilePath, referencePath))
      {
        result |= (int)EnvironmentValidationCommonErrorType.INTERMEDIATE_FILE_PATH_ERROR;
      }
      // For the two record files, a null value counts as an error in the same way as a path that
      // cannot be created.
      if (commonSettings.IsMissingRecordsFilePathNull() || !CanFileBeCreated(commonSettings.MissingRecordsFilePath, referencePath))
      {
        result |= (int)EnvironmentValidationCommonErrorType.MISSED_RECORDS_FILE_PATH_ERROR;
      }
      if (commonSettings.IsOverlappedRecordsFilePathNull() || !CanFileBeCreated(commonSettings.OverlappedRecordsFilePath, referencePath))
      {
        result |= (int)EnvironmentValidationCommonErrorType.OVERLAPPED_RECORDS_FILE_PATH_ERROR;
      }

      return result;
    }

    /// <summary>
    /// Writes the whole dataset, for example to demo.environment for the project file demo.proj.
    /// </summary>
    public void Save(string projectFileName)
    {
      environmentDO.WriteXml(GetEnvironmentFileName(projectFileName));
    }

    /// <summary>
    /// Returns the first common row that is not deleted, or adds and returns a default row whose
    /// path and format fields are empty strings.
    /// </summary>
    public RSTranslatorEnvironmentDO.CommonSettingsRow GetCommonSettings()
    {
      var commonSettingsList = environmentDO.CommonSettings.Where(row => row.RowState != DataRowState.Deleted);
      if (commonSettingsList.Count() == 0)
      {
        RSTranslatorEnvironmentDO.CommonSettingsRow row = environmentDO.CommonSettings.NewCommonSettingsRow();
        row.ResultsFilePath = String.Empty;
        row.ReportFilePath = String.Empty;
        row.IntermediateFilePath = String.Empty;
        row.MissingRecordsFilePath = String.Empty;
        row.OverlappedRecordsFilePath = String.Empty;
        row.OutputFileFormatType = String.Empty;
        environmentDO.CommonSettings.AddCommonSettingsRow(row);
        // Accepting changes marks the new default row as unchanged.
        environmentDO.AcceptChanges();
        return row;
      }

      return commonSettingsList.First();
    }

    /// <summary>
    /// Copies the five file paths into the current common row and leaves OutputFileFormatType as it
    /// is.
    /// </summary>
    public void SetCommonSettings(RSTranslatorEnvironmentDO.CommonSettingsRow commonSettings)
    {
      RSTranslatorEnvironmentDO.CommonSettingsRow row = GetCommonSettings();

      row.ResultsFilePath = commonSettings.ResultsFilePath;
      row.ReportFilePath = commonSettings.ReportFilePath;
      row.IntermediateFilePath = commonSettings.IntermediateFilePath;
      row.MissingRecordsFilePath = commonSettings.MissingRecordsFilePath;
      row.OverlappedRecordsFilePath = commonSettings.OverlappedRecordsFilePath;

      // Accepts the edits on this row only.
      row.AcceptChanges();
    }

    /// <summary>
    /// Empties the table and accepts the change, so the next GetCommonSettings creates a fresh
    /// default row.
    /// </summary>
    public void CleanupCommonSettings()
    {
      environmentDO.CommonSettings.Clear();
      environmentDO.CommonSettings.AcceptChanges();
    }

    /// <summary>
    /// Finds the first non-deleted row with a matching layer code. If there is none, it adds a
    /// default row: empty connection string, CSV source type, loader type 1.
    /// </summary>
    public RSTranslatorEnvironmentDO.LayerSpecificSettingsRow GetLayerSpecificSettings(LayerType layerType)
    {
      var layerSettings = environmentDO.LayerSpecificSettings.Where(row => row.RowState != DataRowState.Deleted && row.LayerType == (int)layerType);
      if (layerSettings.Count() == 0)
      {
        RSTranslatorEnvironmentDO.LayerSpecificSettingsRow row = environmentDO.LayerSpecificSettings.NewLayerSpecificSettingsRow();
        row.LayerType = (int)layerType;
        row.ConnectionString = String.Empty;
        row.InputSourceDataType = "CSV";
        row.RMLSchemaLoaderType = 1;
        environmentDO.LayerSpecificSettings.AddLayerSpecificSettingsRow(row);
        environmentDO.LayerSpecificSettings.AcceptChanges();
        return row;
      }

      return layerSettings.First();
    }

    /// <summary>
    /// The layerType argument picks the target row, and six fields are copied from the source row;
    /// the source row's own LayerType is not used.
    /// </summary>
    public void AddLayerSettings(LayerType layerType, RSTranslatorEnvironmentDO.LayerSpecificSettingsRow layerSettings)
    {
      RSTranslatorEnvironmentDO.LayerSpecificSettingsRow row = GetLayerSpecificSettings(layerType);
      row.ConnectionString = layerSettings.ConnectionString;
      row.PositionsTableName = layerSettings.PositionsTableName;
      row.RMLSchemaLoaderType = layerSettings.RMLSchemaLoaderType;
      row.InputSourceDataType = layerSettings.InputSourceDataType;
      row.IsPathToInputSourceFileRelative = layerSettings.IsPathToInputSourceFileRelative;
      row.ProjectName = layerSettings.ProjectName;
      row.AcceptChanges();
    }

    /// <summary>
    /// After this call, the next GetLayerSpecificSettings call for any layer creates a default row.
    /// </summary>
    public void CleanupLayerSettings()
    {
      environmentDO.LayerSpecificSettings.Clear();
      environmentDO.LayerSpecificSettings.AcceptChanges();
    }

    /// <summary>
    /// True when both tables hold at least one row; it does not check that each layer has its own
    /// row.
    /// </summary>
    public bool EnvironmentSettingsLoaded()
    {
      return environmentDO.LayerSpecificSettings.Count() > 0 && environmentDO.CommonSettings.Count() > 0;
    }
    
    /// <summary>
    /// Appends the rows from both tables without clearing the existing ones. Because the getters
    /// return the first matching row, earlier rows take precedence over the copies unless the
    /// matching Cleanup method runs first.
    /// </summary>
    public void CopyEnvironmentSettingsFromStateDO(
      RSTranslatorControllerStateDO.CommonConfigurationDataTable commonConfiguration,
      RSTranslatorControllerStateDO.ConfigurationDataTable layerSpecificConfiguration)
    {
      CopyCommonEnvironmentSettings(commonConfiguration);
      CopyLayerSpecificEnvironmentSettings(layerSpecificConfiguration);

      // Only the layer table's changes are accepted here.
      environmentDO.LayerSpecificSettings.AcceptChanges();
    }

    /// <summary>
    /// Adds one layer row for each source row and carries nulls over explicitly for the nullable
    /// columns.
    /// </summary>
    private void CopyLayerSpecificEnvironmentSettings(RSTranslatorControllerStateDO.ConfigurationDataTable configuration)
    {
      foreach (RSTranslatorControllerStateDO.ConfigurationRow cfg in configuration)
      {
        RSTranslatorEnvironmentDO.LayerSpecificSettingsRow row = environmentDO.LayerSpecificSettings.NewLayerSpecificSettingsRow();
        row.LayerType = cfg.LayerType;
        row.ConnectionString = cfg.ConnectionString;
        if (cfg.IsPositionsTableNameNull())
        {
          row.SetPositionsTableNameNull();
        }
        else
        {
          row.PositionsTableName = cfg.PositionsTableName;
        }
        if (cfg.IsRMLSchemeLoaderTypeNull())
        {
          row.SetRMLSchemaLoaderTypeNull();
        }
        else
        {
          row.RMLSchemaLoaderType = cfg.RMLSchemeLoaderType;
        }
        if (cfg.IsInputSourceDataTypeNull())
        {
          row.SetInputSourceDataTypeNull();
        }
        else
        {
          row.InputSourceDataType = cfg.InputSourceDataType;
        }
        if (cfg.IsIsPathToInputSourceFileRelativeNull())
        {
          row.SetIsPathToInputSourceFileRelativeNull();
        }
        else
        {
          row.IsPathToInputSourceFileRelative = cfg.IsPathToInputSourceFileRelative;
        }
        environmentDO.LayerSpecificSettings.AddLayerSpecificSettingsRow(row);
      }
    }

    /// <summary>
    /// Adds one common row for each source row; the three main paths are copied directly, and the
    /// three nullable columns keep their nulls.
    /// </summary>
    private void CopyCommonEnvironmentSettings(RSTranslatorControllerStateDO.CommonConfigurationDataTable commonConfiguration)
    {
      foreach (RSTranslatorControllerStateDO.CommonConfigurationRow comcfg in commonConfiguration)
      {
        RSTranslatorEnvironmentDO.CommonSettingsRow row = environmentDO.CommonSettings.NewCommonSettingsRow();
        row.ResultsFilePath = comcfg.ResultsFilePath;
        row.ReportFilePath = comcfg.ReportFilePath;
        row.IntermediateFilePath = comcfg.IntermediateFilePath;
        if (comcfg.IsMissingRecordsFilePathNull())
        {
          row.SetMissingRecordsFilePathNull();
        }
        else
        {
          row.MissingRecordsFilePath = comcfg.MissingRecordsFilePath;
        }
        if (comcfg.IsOverlappedRecordsFilePathNull())
        {
          row.SetOverlappedRecordsFilePathNull();
        }
        else
        {
          row.OverlappedRecordsFilePath = comcfg.OverlappedRecordsFilePath;
        }
        if (comcfg.IsOutputFileFormatTypeNull())
        {
          row.SetOutputFileFormatTypeNull();
        }
        else
        {
          row.OutputFileFormatType = comcfg.OutputFileFormatType;
        }
        environmentDO.CommonSettings.AddCommonSettingsRow(row);
      }
    }

    /// <summary>
    /// Path.ChangeExtension replaces the last extension or appends one if there is none.
    /// </summary>
    private string GetEnvironmentFileName(string projectFileName)
    {
      return Path.ChangeExtension(projectFileName, ENVIRONMENT_FILE_EXTENSION);
    }

    /// <summary>
    /// Resolves filePath against referencePath. An existing file passes at once; otherwise the
    /// method creates and deletes a probe file, and any exception counts as failure.
    /// </summary>
    private bool CanFileBeCreated(string filePath, string referencePath)
    {
      var absolutePath = RelativePathHelper.RelativeToAbsolute(filePath, referencePath);
      // A path that resolves to null or empty cannot be created.
      if (String.IsNullOrEmpty(absolutePath))
      {
        return false;
      }

      if (File.Exists(absolutePath))
      {
        return true;
      }
      try
      {
        // Close is needed before Delete so that the handle is released.
        File.Create(absolutePath).Close();
        File.Delete(absolutePath);
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }

  }
}
