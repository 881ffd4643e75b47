/*
 * Holds the fixed list of model names allowed in the light edition and decides whether the current
 * license is light by asking a LicenseValidator handed in once through
 * InitialyzeAllowedLicenseFeaturesHelper. All state is static, so one validator serves the whole
 * process, and until it is set IsLicenseLight reports false.
 */
using SOLRETOR.Common.QLM;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace SOLRETOR.Common.Helpers
{

    public class AllowedLicenseFeaturesHelper
    {
        /// <summary>
        /// Null until InitialyzeAllowedLicenseFeaturesHelper runs; IsLicenseLight checks for that
        /// before use.
        /// </summary>
        private static LicenseValidator validator;

        /// <summary>
        /// Read-only wrapper, so callers reading AllowedModelsForLightVersion can enumerate the
        /// names but cannot add or remove any.
        /// </summary>
        private static ReadOnlyCollection<string> allowedModelsForLightVersion = new ReadOnlyCollection<string>(new List<string>()
        {
            "exchangeTradedModel",
            "holdingGroup",
            "cashModel",
            "commodityModel",
            "commodityOptionModel",
            "commoditySwap_FastFillModel",
            "contractForDifference_FastFillModel",
            "creditDefaultSwap_FastFillModel",
            "creditDefaultSwapOption_FastFillModel",
            "equityModel",
            "equityOptionModel",
            "equitySwap_FastFillModel",
            "exchangeTradedModel",
            "fra_FastFillModel",
            "fxForward_FastFillModel",
            "fxOption_FastFillModel",
            "genericBondModel",
            "hedgeFundModel",
            "interestRateCap_FastFillModel",
            "interestRateFloor_FastFillModel",
            "interestRateSwap_FastFillModel",
            "moneyMarketModel",
            "option_FastFillModel",
            "overnightIndexedSwap_FastFillModel",
            "privateEquityModel",
            "privateRealEstateModel",
            "rateSwapModel",
            "repo_FastFillModel",
            "swaption_FastFillModel"
        });

        public static ReadOnlyCollection<string> AllowedModelsForLightVersion
        {
            get { return allowedModelsForLightVersion; }
        }

        public static void InitialyzeAllowedLicenseFeaturesHelper(LicenseValidator licenseValidator)
        {
            validator = licenseValidator;
        }

        public static bool IsLicenseLight()
        {
            if (validator == null)
            {
                return false;
            }
            // Light when feature set 0 enables feature 8 or feature 32; the answer comes straight
            // from ValidateFeature, so it follows whatever license the stored validator holds.
            return
                validator.ValidateFeature(0, 8) ||
                validator.ValidateFeature(0, 32);
        }
    }
}
