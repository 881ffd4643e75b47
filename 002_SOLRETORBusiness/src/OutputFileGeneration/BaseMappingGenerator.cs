/*
 * Defines the abstract contract for mapping generators: write an output file and report success,
 * or describe the output as text.
 */
namespace SOLRETOR.Business.OutputFileGeneration
{
    public abstract class BaseMappingGenerator
    {
        public abstract bool GenerateOutputFile(RSTranslatorLayerManager layerManager, RSTranslatorControllerState controllerState, string outputFileName);
        public abstract string GenerateInfo(RSTranslatorLayerManager layerManager, RSTranslatorControllerState controllerState);
    }
}
