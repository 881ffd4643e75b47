using System;

namespace SOLRETOR.LicenseManager
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LicenseTierName : Attribute
    {
        public string Name;

        public LicenseTierName(string name)
        {
            this.Name = name;
        }
    }

    public enum LicenseTier
    {
        [LicenseTierName("Free")]
        Free = 1,
        [LicenseTierName("Single User")]
        SingleUser = 2,
        [LicenseTierName("Professional")]
        Professional = 4,
        [LicenseTierName("Enterprise")]
        Enterprise = 8
    }
}
