using System;
using System.IO;
using System.Text;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using XmlHelper;
using System.Data;
using SOLRETOR.Business.EnvironmentSettings;
using System.Windows.Forms;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    /// <summary>
    /// This step allows to load the file header
    /// </summary>
    public class LoadFileHeaderStep : BaseGeneralProgressiveLoaderStep
    {
        /// <summary>
        /// This method returns ProgressiveLoaderStepType 
        /// </summary>
        /// <returns></returns>
        public override ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            // Must be the first general step, because later steps read FileHeader.FileVersionID.
            return ProgressiveLoaderStepType.LoadFileHeader;
        }

        /// <summary>
        /// This method allows to  load the file header
        /// </summary>
        /// <param name="controllerState">The state of the controller</param>
        /// <param name="layerManager">The layer manager</param>
        /// <returns></returns>
        public override bool Load(RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager)
        {
            try
            {
                using (StorageController storage = new StorageController(controllerState.MappingFileName))
                {
                    // The header was written as UTF-8, so it is read back as UTF-8.
                    string header = storage.GetSectionValue("Header", false);

                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(header));

                    controllerState.FileHeader.LoadFromStream(stream);

                    // The project name is taken from the header, not from the file name.
                    controllerState.ProjectName = controllerState.FileHeader.ProjectName;

                    stream.Close();
                }

                // Parsing can succeed while the content is still rejected, so Validate runs after
                // the stream has been read.
                return Validate(controllerState);
            }
            catch(Exception ex)
            {
                OccuredException = ex;
                return false;
            }
        }

        private bool Validate(RSTranslatorControllerState controllerState)
        {
            if (controllerState.FileHeader.FileVersionID == MappingFileFormatVersionID.Default)
            {
                // Files in this format version are refused outright, with no conversion attempted.
                ErrorDescription = string.Format("This project version was created in previous (non-RML4) version of SynoLin and currently can not be opened.");
                return false;
            }

            // If the project name is empty and the version id is -1
            if (controllerState.FileHeader.ProjectName == null && (int)controllerState.FileHeader.FileVersionID == -1)
            {
                // A null name together with a version id of -1 is treated as a header that was
                // never filled in.
                ErrorDescription = string.Format("The header section in {0} is incorect.", controllerState.MappingFileName);
                return false;
            }

            return true;
        }
    }
}
