/*
 * Common base for loader steps. Each step reports its step type and, on failure, may leave a
 * message in ErrorDescription or the caught exception in OccuredException for the loader to pass
 * on.
 */
using System;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader
{
    /// <summary>
    /// BaseProgressiveLoaderStep
    /// </summary>
    public abstract class BaseProgressiveLoaderStep
    {
        public abstract ProgressiveLoaderStepType GetProgressiveLoaderStepType();

        public string ErrorDescription { get; protected set;}

        public Exception OccuredException { get; protected set; }
    }
}
