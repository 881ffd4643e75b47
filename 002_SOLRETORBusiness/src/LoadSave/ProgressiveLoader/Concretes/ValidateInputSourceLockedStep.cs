/*
 * Per-layer loading step that reports whether the layer's input source file can be opened for
 * reading. It returns false only when the file exists and opening it throws an IOException.
 */
using SOLRETOR.Business.StateLayers;
using System.IO;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    internal class ValidateInputSourceLockedStep : BaseStateLayerProgressiveLoaderStep
    {
        public override SOLRETOR.Data.Enums.ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            return SOLRETOR.Data.Enums.ProgressiveLoaderStepType.ValidateInputSourceLocked;
        }

        public override bool Load(SOLRETOR.Business.StateLayers.StateLayer stateLayer)
        {
            string connectionString = stateLayer.LayerConfiguration.ConnectionString;

            // A relative source path is joined to the mapping file's directory with a backslash.
            if (stateLayer.LayerConfiguration.IsPathToInputSourceFileRelative)
            {
                connectionString = System.IO.Path.GetDirectoryName(stateLayer.ControllerState.MappingFileName)+"\\"+ connectionString;
            }

            // A missing file or a non-file connection string passes here; the connection check in
            // the next loading step deals with it.
            if (File.Exists(connectionString))
            {
                try
                {
                    // FileShare.Read lets others only read, so the open fails if another handle
                    // already has the file open for writing.
                    using (File.Open(connectionString, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
