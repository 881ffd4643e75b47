/*
 * Chooses the folder a file or folder dialog opens in. Each overload first tries the directory of
 * the given file name, if it exists on disk. Otherwise it falls back either to the path the
 * controller state derives from the working directory or to the folder of the mapping file. The
 * FileDialog overloads set InitialDirectory, while the FolderBrowserDialog overload sets
 * SelectedPath.
 */
using System.IO;
using System.Windows.Forms;

namespace SOLRETOR.Business.Helpers
{
    public class InitialDirectoryHelper
    {
        /// <summary>
        /// With no controller state, the initial directory is set to an empty string instead of
        /// keeping whatever value the dialog already had.
        /// </summary>
        public static void ApplyInitialDirectoryFromControllerState(FileDialog fileDialog, RSTranslatorControllerState controllerState)
        {
            if(controllerState == null)
            {
                fileDialog.InitialDirectory = string.Empty;
                return;
            }
            
            var initialDirectory = controllerState.GetReferencePathAccordingWorkingDir();            
            fileDialog.InitialDirectory = initialDirectory;
        }

        public static void ApplyInitialDirectoryFromFileName(FileDialog fileDialog, string fileName, RSTranslatorControllerState controllerState)
        {
            var fileDirectory = string.IsNullOrEmpty(fileName) ? null : Path.GetDirectoryName(fileName);            

            // A null or empty name gives a null directory and Directory.Exists returns false;
            // the fallback is the controller state.
            if(!string.IsNullOrEmpty(fileName)
                && Directory.Exists(fileDirectory))
            {             
                fileDialog.InitialDirectory = fileDirectory;
                return;
            }

            ApplyInitialDirectoryFromControllerState(fileDialog, controllerState);
        }

        /// <summary>
        /// If the file's folder does not exist and mappingFileName is null or empty,
        /// InitialDirectory is left unchanged.
        /// </summary>
        public static void ApplyInitialDirectoryFromFileName(FileDialog fileDialog, string fileName, string mappingFileName)
        {
            var fileDirectory = string.IsNullOrEmpty(fileName) ? null : Path.GetDirectoryName(fileName);
            
            if(!string.IsNullOrEmpty(fileName) 
                && Directory.Exists(fileDirectory))
            {
                fileDialog.InitialDirectory = fileDirectory;
                return;
            }

            if(!string.IsNullOrEmpty(mappingFileName))
            {
                fileDialog.InitialDirectory = Path.GetDirectoryName(mappingFileName);
            }

        }

        /// <summary>
        /// Here fileName is tested as a directory in its own right, not as a file whose folder is
        /// taken. If it does not exist and no controller state is given, SelectedPath keeps its
        /// current value.
        /// </summary>
        public static void ApplyInitialDirectoryFromFileName(FolderBrowserDialog openFolderDialog, string fileName, 
                                                            RSTranslatorControllerState controllerState, string workingDirectory)
        {
            if(Directory.Exists(fileName))
            {
                openFolderDialog.SelectedPath = fileName;
                return;
            }

            if(controllerState != null)
            {
                openFolderDialog.SelectedPath = controllerState.GetReferencePathAccordingWorkingDir();
            }
        }
    }
}
