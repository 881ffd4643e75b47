/*
 * Exposes one layer's settings row as typed properties. Each get or set asks the manager for that
 * layer's row again, so the values follow the manager's current dataset through loads and
 * cleanups. Reading any property may create the manager's default row for the layer. Setters
 * change the row without accepting the changes.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.EnvironmentSettings
{
  public class LayerSpecificEnvironmentSettings : BaseEnvironmentSettings
  {
    private LayerType layerType;
    private const string DEFAULT_OUTPUT_FILE_FORMAT_TYPE = "RML3";


    /// <summary>
    /// Only stores the layer; the row is looked up lazily on each property access.
    /// </summary>
    public LayerSpecificEnvironmentSettings(LayerType layerType, EnvironmentManager environmentManager)
      : base(environmentManager)
    {
      this.layerType = layerType;
    }

    public string ConnectionString
    {
      get
      {
        return GetLayerSettings().ConnectionString;
      }
      set
      {
        GetLayerSettings().ConnectionString = value;
      }
    }

    public string PositionsTableName
    {
      get
      {
        return GetLayerSettings().PositionsTableName;
      }
      set
      {
        GetLayerSettings().PositionsTableName = value;
      }
    }

    public int RMLSchemaLoaderType
    {
      get
      {
        return GetLayerSettings().RMLSchemaLoaderType;
      }
      set
      {
        GetLayerSettings().RMLSchemaLoaderType = value;
      }
    }

    public string InputSourceDataType
    {
      get
      {
        return GetLayerSettings().InputSourceDataType;
      }
      set
      {
        GetLayerSettings().InputSourceDataType = value;
      }
    }

    /// <summary>
    /// A null value in the row is reported as false instead of throwing.
    /// </summary>
    public bool IsPathToInputSourceFileRelative
    {
      get
      {
        RSTranslatorEnvironmentDO.LayerSpecificSettingsRow row = GetLayerSettings();
        if (row.IsIsPathToInputSourceFileRelativeNull())
        {
          return false;
        }

        return row.IsPathToInputSourceFileRelative;
      }
      set
      {
        GetLayerSettings().IsPathToInputSourceFileRelative = value;
      }
    }

    /// <summary>
    /// Delegates to GetLayerSpecificSettings, so a missing row is created with CSV defaults.
    /// </summary>
    private RSTranslatorEnvironmentDO.LayerSpecificSettingsRow GetLayerSettings()
    {
      return environmentManager.GetLayerSpecificSettings(layerType);
    }
  }

  
}
