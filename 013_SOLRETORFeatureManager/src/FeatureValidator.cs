/*
 * Reads the active license tier and the allowed utilities from the inner license manager once, at
 * construction. After that it answers feature queries against the matrix for the chosen set.
 * Feature checks and action notifications go to that matrix with the cached tier, so rule state
 * lives in the matrix this validator owns. License enums are turned into feature enums through
 * fixed dictionaries, and any value missing from them throws NotImplementedException.
 */
using System;
using System.Collections.Generic;

using ILM = SOLRETOR.LicenseManager.ILM;

namespace SOLRETOR.FeatureManager
{

	public class FeatureValidator
	{
		private FeatureSet activeFeatureSet;
		private FeatureTier activeFeatureTier;
		private BaseFeatureMatrix activeFeatureMatrix;
		private List<UtilityType> allowedUtilities;

		/// <summary>
		/// Only the Free and Enterprise license tiers are mapped; any other active tier makes
		/// construction throw.
		/// </summary>
		private readonly Dictionary<LicenseManager.LicenseTier, FeatureTier> licanseToFeatureTierDic = new Dictionary<LicenseManager.LicenseTier, FeatureTier>()
		{
			{ LicenseManager.LicenseTier.Free, FeatureTier.Free },
			{ LicenseManager.LicenseTier.Enterprise, FeatureTier.Enterprise }
		};

		private readonly Dictionary<FeatureSet, LicenseManager.LicenseSet> featureSetToLicenseSetDic = new Dictionary<FeatureSet, LicenseManager.LicenseSet>()
		{
			{ FeatureSet.RML3, LicenseManager.LicenseSet.RML3 },
			{ FeatureSet.RML4, LicenseManager.LicenseSet.RML4 },
			{ FeatureSet.Utilities, LicenseManager.LicenseSet.Utilities }
		};

		/// <summary>
		/// Every allowed license utility must appear here, or GetAllowedUtilities throws during
		/// construction.
		/// </summary>
		private readonly Dictionary<LicenseManager.UtitilitiesLicenseType, UtilityType> licenseUtilToFeatureUtilDic = new Dictionary<LicenseManager.UtitilitiesLicenseType, UtilityType>()
		{
			{ LicenseManager.UtitilitiesLicenseType.EldaNix, UtilityType.EldaNix },
			{ LicenseManager.UtitilitiesLicenseType.RMLUtility, UtilityType.RMLUtility },
			{ LicenseManager.UtitilitiesLicenseType.LogUtility, UtilityType.LogUtility },
			{ LicenseManager.UtitilitiesLicenseType.TextUtility, UtilityType.TextUtility },
			{ LicenseManager.UtitilitiesLicenseType.FTPConnect, UtilityType.FTPConnect },
			{ LicenseManager.UtitilitiesLicenseType.WebConnect, UtilityType.WebConnect },
			{ LicenseManager.UtitilitiesLicenseType.ExcelUtility, UtilityType.ExcelUtility },
			{ LicenseManager.UtitilitiesLicenseType.RSTranslator, UtilityType.RSTranslator },
		};

		#region Construction

		public FeatureValidator(FeatureSet set)
		{
			activeFeatureSet = set;
			activeFeatureTier = GetActiveTierAccordingLicanse();
			allowedUtilities = GetAllowedUtilities();

			// For Utilities no matrix is created and activeFeatureMatrix stays null. Such a
			// validator supports only the UtilityType overload, tier queries and expiration days.
			if (set == FeatureSet.Utilities)
				return;
			
			// Each validator creates its own factory, so its rules and their tracked counts are
			// not shared with other validators.
			FeatureMatrixFactory factory = new FeatureMatrixFactory();
			activeFeatureMatrix = factory.GetFeatureMatrixByFeatureSet(set);
		}

		#endregion
		
		#region Methods

		/// <summary>
		/// A denial is passed through with its message. An allowed result is replaced by a default
		/// Response, which is also allowed and has an empty message.
		/// </summary>
		public Response IsFeatureAvailable(FeatureType featureType, object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			Response isAllowedResponse = activeFeatureMatrix.IsAllowed(activeFeatureTier, featureType, featureData, executionMode);

			if (!isAllowedResponse.IsAllowed)
				return isAllowedResponse;

			return new Response();
		}

		/// <summary>
		/// featureData is not read; the answer is whether the type is in the list cached at
		/// construction.
		/// </summary>
		public bool IsFeatureAvailable(UtilityType type, object featureData = null)
		{
			return allowedUtilities.Contains(type);
		}

		public FeatureTier GetActiveFeatureTier()
		{
			return activeFeatureTier;
		}

		public string GetActiveFeatureTierName()
		{
			FeatureTier tier = GetActiveFeatureTier();
			// Reflection reads the FeatureTierDescription value on the tier's enum member. A
			// member without that attribute would throw IndexOutOfRangeException.
			return ((FeatureTierDescriptionAttribute)typeof(FeatureTier).GetMember(tier.ToString())[0].GetCustomAttributes(typeof(FeatureTierDescriptionAttribute), false)[0]).Value;
			
		}

		public void HandleFeatureAction(FeatureAction featureAction, object actionData = null)
		{
			// Every rule in the active tier receives the action, and each rule ignores actions it
			// does not track.
			activeFeatureMatrix.HandleFeatureAction(activeFeatureTier, featureAction, actionData);
		}

		public List<FeatureType> GetFeatureTypesForActiveTier()
		{
			return activeFeatureMatrix.GetFeatureTypesForMatrix(activeFeatureTier);
		}

		private FeatureTier GetActiveTierAccordingLicanse()
		{
			ILM.InnerLicenseManager lm = new ILM.InnerLicenseManager();
			return GetFeatureTierByLicenseTier(lm.GetActiveTier(GetFeatureSetByLicenseSet(activeFeatureSet)));
		}

		private FeatureTier GetFeatureTierByLicenseTier(LicenseManager.LicenseTier licenseTier)
		{
			if (!licanseToFeatureTierDic.ContainsKey(licenseTier))
				throw new NotImplementedException();

			return licanseToFeatureTierDic[licenseTier];
		}

		private LicenseManager.LicenseSet GetFeatureSetByLicenseSet(FeatureSet featureSet)
		{
			if (!featureSetToLicenseSetDic.ContainsKey(featureSet))
				throw new NotImplementedException();

			return featureSetToLicenseSetDic[featureSet];
		}

		private UtilityType GetUtilityTypeByLicenseUtility(LicenseManager.UtitilitiesLicenseType type)
		{
			if (!licenseUtilToFeatureUtilDic.ContainsKey(type))
				throw new NotImplementedException();

			return licenseUtilToFeatureUtilDic[type];
		}

		private List<UtilityType> GetAllowedUtilities()
		{
			List<LicenseManager.UtitilitiesLicenseType> allowedUtilities = new ILM.InnerLicenseManager().GetAllowedUtilities();
			List<UtilityType> retList = new List<UtilityType>();

			// Translation stops at the first unmapped utility with NotImplementedException.
			allowedUtilities.ForEach(o => { retList.Add(GetUtilityTypeByLicenseUtility(o)); });

			return retList;
		}

		public string GetLicenseExpirationDays()
		{
			return new ILM.InnerLicenseManager().GetLicenseExpirationDays();
		}

		#endregion
	}
}
