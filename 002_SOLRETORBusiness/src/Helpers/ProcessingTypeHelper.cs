using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.Helpers
{
    public class ProcessingTypeHelper
    {
        /// <summary>
        /// The Securities layer always processes immediately, whatever the flag. Other layers are
        /// immediate only when uniqHoldingsChecked is set.
        /// </summary>
        public static ProcessingType CalculateProcessingType (LayerType layerType, bool uniqHoldingsChecked = false)
        {
            if (layerType == LayerType.Securities)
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
