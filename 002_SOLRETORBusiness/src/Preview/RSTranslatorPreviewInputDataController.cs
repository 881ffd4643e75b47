/*
 * Declares an internal controller that holds no state and has only an empty constructor.
 */
namespace SOLRETOR.Business.Preview
{
    internal class RSTranslatorPreviewInputDataController
    {
        public RSTranslatorPreviewInputDataController()
        {
        }
    }
}
