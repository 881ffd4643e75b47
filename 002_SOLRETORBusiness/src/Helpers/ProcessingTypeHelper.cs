using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.Helpers
{
    public class ProcessingTypeHelper
    {
        /// <summary>
        /// Reference layers always process immediately, whatever the flag. Other layers are
        /// immediate only when uniqHoldingsChecked is set.
        /// </summary>
        public static ProcessingType CalculateProcessingType (LayerType layerType, bool uniqHoldingsChecked = false)
        {
            if (layerType == LayerType.References)
            {
                return ProcessingType.Immediate;
            }

            if (uniqHoldingsChecked)
            {
                return ProcessingType.Immediate;
            }

            return ProcessingType.Reporting;
        }
    }
}
