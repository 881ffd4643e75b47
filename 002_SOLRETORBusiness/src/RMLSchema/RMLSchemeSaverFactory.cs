/*
 * Hands out RML schema savers by saver type from one lazily created factory instance, whose
 * constructor registers the supported savers once. Each request for a type returns the same
 * registered saver object, not a new one. Any state a saver holds is therefore shared by all
 * callers.
 */
using System;
using System.Collections.Generic;
using SOLRETOR.Business.LoadSave.RMLSchema;
using SOLRETOR.Business.RMLSchema.Concretes;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.RMLSchema
{
  /// <summary>
  /// Implements the factory pattern for saving RMLSchema structures
  /// </summary>
  public class RMLSchemeSaverFactory
  {
    #region singleton
    private static RMLSchemeSaverFactory instance;
    public static RMLSchemeSaverFactory Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new RMLSchemeSaverFactory();
        }
        return instance;
      }
    }
    #endregion singleton

    #region constructors
    private RMLSchemeSaverFactory()
    {
      RegisterSupportedRMLSchemeSavers();
    }
    #endregion constructors

    #region public members

    public BaseRMLSchemaSaver CreateRMLSchemeSaver(RMLSchemaSaverType saverType)
    {
      // An unregistered type throws a plain Exception naming it rather than returning null.
      if (!supportedSavers.ContainsKey(saverType))
      {
        throw new Exception(string.Format("No RML Scheme Loader exists for the Loader Type {0}", saverType));
      }

      return supportedSavers[saverType];
    }
    #endregion public members

    #region private members
    private Dictionary<RMLSchemaSaverType, BaseRMLSchemaSaver> supportedSavers;


    private void RegisterSupportedRMLSchemeSavers()
    {
      supportedSavers = new Dictionary<RMLSchemaSaverType, BaseRMLSchemaSaver>();

      // Only the custom saver type is registered, so any other value of RMLSchemaSaverType reaches
      // the throw above.
      supportedSavers.Add(RMLSchemaSaverType.CustomSchemaSaver, new CustomRMLSchemeSaver());
    }
    
    #endregion private members
  }
}
