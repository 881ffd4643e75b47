/*
 * Flag set of licensable product areas; Utilities is 3, the RML3 and RML4 bits together.
 */
using System;

namespace SOLRETOR.LicenseManager
{
    [Flags]
    public enum LicenseSet
    {
        RML3 = 1,
        RML4 = 2,
        Utilities = 3
    }
}
