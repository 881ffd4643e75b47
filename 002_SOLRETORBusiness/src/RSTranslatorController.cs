using SOLRETOR.Business;
using SOLRETOR.Business.MappingValidation;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace SOLRETOR.Business
{
    public class RSTranslatorController
    {
        public RSTranslatorControllerState ControllerState { get; private set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public RSTranslatorController()
        {
            ControllerState = new RSTranslatorControllerState();
        }

        /// <summary>
        /// Initializes translator layer manager.
        /// </summary>
        public RSTranslatorLayerManager InitializeLayerManager()
        {
            // Holdings is added before Securities; both share ControllerState and use feature set
            // B.
            RSTranslatorLayerManager layerManager = new RSTranslatorLayerManager();
          
            layerManager.AddStateLayer(new HoldingsStateLayer(ControllerState, new FeatureValidator(FeatureSet.RML4)));

            layerManager.AddStateLayer(new SecuritiesStateLayer(ControllerState, new FeatureValidator(FeatureSet.RML4)));

            // The manager starts on the Holdings layer.
            layerManager.ActiveLayerType = LayerType.Holdings;

            return layerManager;
        }

        /// <summary>
        /// Current mapping validation result object holds all errors and shows if mapper is valid.
        /// </summary>
        /// <returns>Mapping validation result.</returns>
        public MappingValidationResult GetMappingValidationResult()
        {
            // Returns the validator's current result object as it stands; it does not run
            // validation.
            return ControllerState.MappingValidator.ValidationResult;
        }

        /// <summary>
        /// Determine if there are any step in state to undo.
        /// </summary>
        /// <returns>True if there are any undo step available, otherwise false.</returns>
        public bool IsUndoAvailable()
        {
            return ControllerState.UndoRedoManager.CanUndo();
        }

        /// <summary>
        /// Determine if there are any step in state to redo.
        /// </summary>
        /// <returns>True if there are any redo step available, otherwise false.</returns>
        public bool IsRedoAvailable()
        {
            return ControllerState.UndoRedoManager.CanRedo();
        }

        #region Methods
        /// <summary>
        /// Loading raw text from file.
        /// </summary>
        /// <param name="pathToRmlFile"> Path to file, which needs to be loaded.</param>
        /// <param name="rowsLimit">Maximum number of rows to read.</param>
        /// <returns>Return text readed from file.</returns>
        public string LoadTextFromFile(string pathToRmlFile, int rowsLimit)
        {
            string text = string.Empty;
            // An empty or null path, or a missing file, yields an empty string rather than an
            // exception.
            if (string.IsNullOrEmpty(pathToRmlFile)||!File.Exists(pathToRmlFile))
            {
                return text;
            }

            FileInfo fileInfo = new FileInfo(pathToRmlFile);
            // Checked again because the file may vanish between the two checks.
            if (fileInfo.Exists)
            {
                StringBuilder sb = new StringBuilder();
                int rows = 0;
                using (StreamReader sr = fileInfo.OpenText())
                {
                    // do-while reads at least one line even when rowsLimit is zero or negative; on
                    // an empty file that line is null, so the result is a single newline.
                    do
                    {
                        sb.Append(sr.ReadLine());
                        // A newline follows every line read, including the last; with rowsLimit 3
                        // on a 10-line file the text holds three lines and three newlines.
                        sb.Append(Environment.NewLine);
                        rows++;
                    } while (rows < rowsLimit && !sr.EndOfStream);
                }
                text = sb.ToString();
            }

            return text;
        }
        #endregion
    }
}
