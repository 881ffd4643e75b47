/*
 * Attribute holding a tier's display name, exposed through Value and read by reflection in
 * FeatureValidator.
 */
using System;

namespace SOLRETOR.FeatureManager
{
	internal class FeatureTierDescriptionAttribute : Attribute
	{
		private string tierName;

		public FeatureTierDescriptionAttribute(string tierName)
		{
			this.tierName = tierName;
		}

		public string Value
		{
			get { return tierName; }
		}
	}
}
