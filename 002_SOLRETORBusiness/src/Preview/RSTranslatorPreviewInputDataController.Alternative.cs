/*
 * Declares an internal controller class with no state, whose parameterless constructor does
 * nothing.
 */
using SOLRETOR.Business.StateLayers;
using SOLRETOR.FeatureManager;

namespace SOLRETOR.Business.Preview
{
    class RSTranslatorPreviewInputDataController
    {
        public RSTranslatorPreviewInputDataController()
        {
            
        }
    }
}
