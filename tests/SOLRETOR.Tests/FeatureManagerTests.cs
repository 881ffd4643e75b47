/*
 * Checks feature gating when no licence is present. A FeatureValidator built for a feature set
 * reports the Free tier and counts actions, such as added mapping rules or calculated fields,
 * against that tier's limits. It answers availability queries either in the default mode or in the
 * Loading mode, which weighs only what a loaded project has recorded. The QLM licence manager is
 * also checked directly: it refuses any key and asks for activation.
 */
using System.Linq;
using SOLRETOR.FeatureManager;
using SOLRETOR.LicenseManager;
using SOLRETOR.LicenseManager.QLM;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// No licence key exists on a test machine, so every validator runs in the Free tier.
    /// </summary>
    public class FeatureManagerTests
    {
        [Fact]
        public void EditorSetWithoutLicenceIsFreeTierAndCountsMappingRulesAgainstItsLimit()
        {
            FeatureValidator validator = new FeatureValidator(FeatureSet.RML4);

            Assert.Equal(FeatureTier.Free, validator.GetActiveFeatureTier());
            Assert.Equal("Free", validator.GetActiveFeatureTierName());
            Assert.True(validator.IsFeatureAvailable(FeatureType.Real_Mapping_Generator).IsAllowed);

            // Five position types leave the mapping-rule count at the Free limit of 5, which is
            // still allowed.
            validator.HandleFeatureAction(FeatureAction.OnPositionTypeAdded, 5);
            Assert.True(validator.IsFeatureAvailable(FeatureType.MappingRulesLimitation).IsAllowed);

            // One more action, here with a null argument, takes the count past 5, so the check
            // refuses with the tier's message.
            validator.HandleFeatureAction(FeatureAction.OnPositionTypeAdded, null);
            Response response = validator.IsFeatureAvailable(FeatureType.MappingRulesLimitation);
            Assert.False(response.IsAllowed);
            Assert.Equal("Maximum Mapping Rules count is limited to 5 in your License Tier.", response.Message);

            // Closing the MDI window clears the counted rules, so the same check is allowed again.
            validator.HandleFeatureAction(FeatureAction.OnMDIWindowClosed);
            Assert.True(validator.IsFeatureAvailable(FeatureType.MappingRulesLimitation).IsAllowed);
        }

        [Fact]
        public void LoadingModeRefusesOnlyWhatTheLoadedProjectUses()
        {
            FeatureValidator validator = new FeatureValidator(FeatureSet.RML4);

            // With nothing recorded yet, Loading mode lets calculated fields through, while the
            // default mode refuses them in the Free tier.
            Assert.True(validator.IsFeatureAvailable(FeatureType.CalculatedFields, null, FeatureRuleExecutionMode.Loading).IsAllowed);
            Assert.False(validator.IsFeatureAvailable(FeatureType.CalculatedFields).IsAllowed);

            // Recording two calculated fields and an OLEDB connection string marks the loaded
            // project as using both, so Loading mode now refuses each of them.
            validator.HandleFeatureAction(FeatureAction.OnCalculatedFieldsAdded, 2);
            validator.HandleFeatureAction(FeatureAction.ConnectionStringChanged, "OLEDB");
            Assert.Equal("Usage of Calculated Fields is not allowed in your License Tier.",
                validator.IsFeatureAvailable(FeatureType.CalculatedFields, null, FeatureRuleExecutionMode.Loading).Message);
            Assert.False(validator.IsFeatureAvailable(FeatureType.OleDbConnetion, null, FeatureRuleExecutionMode.Loading).IsAllowed);
            Assert.Contains(FeatureType.UniqueHoldings, validator.GetFeatureTypesForActiveTier());
        }

        [Fact]
        public void EveryUtilityIsRefusedWithoutLicence()
        {
            FeatureValidator validator = new FeatureValidator(FeatureSet.Utilities);

            // Every value of UtilityType is checked through the overload that returns a plain
            // bool.
            Assert.All(System.Enum.GetValues(typeof(UtilityType)).Cast<UtilityType>(),
                type => Assert.False(validator.IsFeatureAvailable(type, null)));
        }

        [Fact]
        public void QlmLicenseManagerRefuses()
        {
            Assert.Equal(LicenseTier.Free, QLMLicenseManager.Instance.GetActiveTier(LicenseSet.RML4));
            Assert.Empty(QLMLicenseManager.Instance.GetAllowedUtilities());

            bool needsActivation = false;
            string message = null;
            // ValidateLicense reports failure through its return value and sets needsActivation
            // through its ref parameter, whatever key is passed.
            Assert.False(QLMLicenseManager.Instance.ValidateLicense("any-key", "", "computer", true, ref needsActivation, ref message));
            Assert.True(needsActivation);
        }
    }
}
