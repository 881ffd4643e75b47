using SOLRETOR.Business.Reporting;

namespace SOLRETOR.Business.OutputFileGeneration
{
    /// <summary>
    /// Handles calling the appropriate transformation code specific to different framework types (json/xml).
    /// </summary>
    public abstract class BaseMappingGenerator
    {
        #region Constructor

        /// <summary>
        /// Only derived generators can call this.
        /// </summary>
        protected BaseMappingGenerator()
        {
        }

        #endregion

        /// <summary>
        /// Produces an output file transformed into the appropriate output type.
        /// </summary>
        /// <param name="layerManager"></param>
        /// <param name="controllerState"></param>
        /// <param name="outputFileName"></param>
        /// <returns></returns>
        public abstract bool GenerateOutputFile(RSTranslatorLayerManager layerManager, RSTranslatorControllerState controllerState, string outputFileName);

        /// <summary>
        /// Takes the same layer manager and controller state as GenerateOutputFile but returns
        /// text, with no output file name.
        /// </summary>
        public abstract string GenerateInfo(RSTranslatorLayerManager layerManager, RSTranslatorControllerState controllerState);
    }
}
