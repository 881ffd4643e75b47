/*
 * Holds a static table that maps GUIDs to dates, and defines LicenseTierNameAttribute, which
 * attaches a string to enum fields. DummyLicenseManager reads that attribute by reflection to find
 * a LicenseTier member from its string. The table is a public static field, built once when
 * LicenseData is first touched and shared by every caller. The parameterless constructor does no
 * work, so instances carry no state of their own.
 */
using SOLRETOR.LicenseManager.QLM;
using System;
using System.Collections.Generic;
using System.Security.AccessControl;

namespace SOLRETOR.LicenseManager
{
    public class LicenseData
    {
        public LicenseData()
        {

        }
        /// <summary>
        /// The table has 94 entries whose GUID literals count up in their final digits, and each
        /// value is the first day of the month after the previous entry's month. Because this is a
        /// Dictionary collection initializer, a repeated GUID would throw ArgumentException during
        /// static initialization, seen by callers as TypeInitializationException on first use of
        /// LicenseData. Reading an absent key through the indexer throws KeyNotFoundException,
        /// while TryGetValue returns false instead. The field is neither readonly nor synchronized,
        /// so any code can replace or change the table, and concurrent writers need their own
        /// locking.
        /// </summary>
        public static Dictionary<Guid, DateTime> LicenseKeys = new Dictionary<Guid, DateTime> { {new Guid("00000000-0000-0000-0000-000000000001"),new DateTime(2022,7,1) },
            {new Guid("00000000-0000-0000-0000-000000000002"),new DateTime(2022,8,1) },
            {new Guid("00000000-0000-0000-0000-000000000003"),new DateTime(2022,9,1) },
            {new Guid("00000000-0000-0000-0000-000000000004"),new DateTime(2022,10,1) },
            {new Guid("00000000-0000-0000-0000-000000000005"),new DateTime(2022,11,1) },
            {new Guid("00000000-0000-0000-0000-000000000006"),new DateTime(2022,12,1) },
            {new Guid("00000000-0000-0000-0000-000000000007"),new DateTime(2023,1,1) },
            {new Guid("00000000-0000-0000-0000-000000000008"),new DateTime(2023,2,1) },
            {new Guid("00000000-0000-0000-0000-000000000009"),new DateTime(2023,3,1) },
            {new Guid("00000000-0000-0000-0000-000000000010"),new DateTime(2023,4,1) },
            {new Guid("00000000-0000-0000-0000-000000000011"),new DateTime(2023,5,1) },
            {new Guid("00000000-0000-0000-0000-000000000012"),new DateTime(2023,6,1) },
            {new Guid("00000000-0000-0000-0000-000000000013"),new DateTime(2023,7,1) },
            {new Guid("00000000-0000-0000-0000-000000000014"),new DateTime(2023,8,1) },
            {new Guid("00000000-0000-0000-0000-000000000015"),new DateTime(2023,9,1) },
            {new Guid("00000000-0000-0000-0000-000000000016"),new DateTime(2023,10,1) },
            {new Guid("00000000-0000-0000-0000-000000000017"),new DateTime(2023,11,1) },
            {new Guid("00000000-0000-0000-0000-000000000018"),new DateTime(2023,12,1) },
            {new Guid("00000000-0000-0000-0000-000000000019"),new DateTime(2024,1,1) },
            {new Guid("00000000-0000-0000-0000-000000000020"),new DateTime(2024,2,1) },
            {new Guid("00000000-0000-0000-0000-000000000021"),new DateTime(2024,3,1) },
            {new Guid("00000000-0000-0000-0000-000000000022"),new DateTime(2024,4,1) },
            {new Guid("00000000-0000-0000-0000-000000000023"),new DateTime(2024,5,1) },
            {new Guid("00000000-0000-0000-0000-000000000024"),new DateTime(2024,6,1) },
            {new Guid("00000000-0000-0000-0000-000000000025"),new DateTime(2024,7,1) },
            {new Guid("00000000-0000-0000-0000-000000000026"),new DateTime(2024,8,1) },
            {new Guid("00000000-0000-0000-0000-000000000027"),new DateTime(2024,9,1) },
            {new Guid("00000000-0000-0000-0000-000000000028"),new DateTime(2024,10,1) },
            {new Guid("00000000-0000-0000-0000-000000000029"),new DateTime(2024,11,1) },
            {new Guid("00000000-0000-0000-0000-000000000030"),new DateTime(2024,12,1) },
            {new Guid("00000000-0000-0000-0000-000000000031"),new DateTime(2025,1,1) },
            {new Guid("00000000-0000-0000-0000-000000000032"),new DateTime(2025,2,1) },
            {new Guid("00000000-0000-0000-0000-000000000033"),new DateTime(2025,3,1) },
            {new Guid("00000000-0000-0000-0000-000000000034"),new DateTime(2025,4,1) },
            {new Guid("00000000-0000-0000-0000-000000000035"),new DateTime(2025,5,1) },
            {new Guid("00000000-0000-0000-0000-000000000036"),new DateTime(2025,6,1) },
            {new Guid("00000000-0000-0000-0000-000000000037"),new DateTime(2025,7,1) },
            {new Guid("00000000-0000-0000-0000-000000000038"),new DateTime(2025,8,1) },
            {new Guid("00000000-0000-0000-0000-000000000039"),new DateTime(2025,9,1) },
            {new Guid("00000000-0000-0000-0000-000000000040"),new DateTime(2025,10,1) },
            {new Guid("00000000-0000-0000-0000-000000000041"),new DateTime(2025,11,1) },
            {new Guid("00000000-0000-0000-0000-000000000042"),new DateTime(2025,12,1) },
            {new Guid("00000000-0000-0000-0000-000000000043"),new DateTime(2026,1,1) },
            {new Guid("00000000-0000-0000-0000-000000000044"),new DateTime(2026,2,1) },
            {new Guid("00000000-0000-0000-0000-000000000045"),new DateTime(2026,3,1) },
            {new Guid("00000000-0000-0000-0000-000000000046"),new DateTime(2026,4,1) },
            {new Guid("00000000-0000-0000-0000-000000000047"),new DateTime(2026,5,1) },
            {new Guid("00000000-0000-0000-0000-000000000048"),new DateTime(2026,6,1) },
            {new Guid("00000000-0000-0000-0000-000000000049"),new DateTime(2026,7,1) },
            {new Guid("00000000-0000-0000-0000-000000000050"),new DateTime(2026,8,1) },
            {new Guid("00000000-0000-0000-0000-000000000051"),new DateTime(2026,9,1) },
            {new Guid("00000000-0000-0000-0000-000000000052"),new DateTime(2026,10,1) },
            {new Guid("00000000-0000-0000-0000-000000000053"),new DateTime(2026,11,1) },
            {new Guid("00000000-0000-0000-0000-000000000054"),new DateTime(2026,12,1) },
            {new Guid("00000000-0000-0000-0000-000000000055"),new DateTime(2027,1,1) },
            {new Guid("00000000-0000-0000-0000-000000000056"),new DateTime(2027,2,1) },
            {new Guid("00000000-0000-0000-0000-000000000057"),new DateTime(2027,3,1) },
            {new Guid("00000000-0000-0000-0000-000000000058"),new DateTime(2027,4,1) },
            {new Guid("00000000-0000-0000-0000-000000000059"),new DateTime(2027,5,1) },
            {new Guid("00000000-0000-0000-0000-000000000060"),new DateTime(2027,6,1) },
            {new Guid("00000000-0000-0000-0000-000000000061"),new DateTime(2027,7,1) },
            {new Guid("00000000-0000-0000-0000-000000000062"),new DateTime(2027,8,1) },
            {new Guid("00000000-0000-0000-0000-000000000063"),new DateTime(2027,9,1) },
            {new Guid("00000000-0000-0000-0000-000000000064"),new DateTime(2027,10,1) },
            {new Guid("00000000-0000-0000-0000-000000000065"),new DateTime(2027,11,1) },
            {new Guid("00000000-0000-0000-0000-000000000066"),new DateTime(2027,12,1) },
            {new Guid("00000000-0000-0000-0000-000000000067"),new DateTime(2028,1,1) },
            {new Guid("00000000-0000-0000-0000-000000000068"),new DateTime(2028,2,1) },
            {new Guid("00000000-0000-0000-0000-000000000069"),new DateTime(2028,3,1) },
            {new Guid("00000000-0000-0000-0000-000000000070"),new DateTime(2028,4,1) },
            {new Guid("00000000-0000-0000-0000-000000000071"),new DateTime(2028,5,1) },
            {new Guid("00000000-0000-0000-0000-000000000072"),new DateTime(2028,6,1) },
            {new Guid("00000000-0000-0000-0000-000000000073"),new DateTime(2028,7,1) },
            {new Guid("00000000-0000-0000-0000-000000000074"),new DateTime(2028,8,1) },
            {new Guid("00000000-0000-0000-0000-000000000075"),new DateTime(2028,9,1) },
            {new Guid("00000000-0000-0000-0000-000000000076"),new DateTime(2028,10,1) },
            {new Guid("00000000-0000-0000-0000-000000000077"),new DateTime(2028,11,1) },
            {new Guid("00000000-0000-0000-0000-000000000078"),new DateTime(2028,12,1) },
            {new Guid("00000000-0000-0000-0000-000000000079"),new DateTime(2029,1,1) },
            {new Guid("00000000-0000-0000-0000-000000000080"),new DateTime(2029,2,1) },
            {new Guid("00000000-0000-0000-0000-000000000081"),new DateTime(2029,3,1) },
            {new Guid("00000000-0000-0000-0000-000000000082"),new DateTime(2029,4,1) },
            {new Guid("00000000-0000-0000-0000-000000000083"),new DateTime(2029,5,1) },
            {new Guid("00000000-0000-0000-0000-000000000084"),new DateTime(2029,6,1) },
            {new Guid("00000000-0000-0000-0000-000000000085"),new DateTime(2029,7,1) },
            {new Guid("00000000-0000-0000-0000-000000000086"),new DateTime(2029,8,1) },
            {new Guid("00000000-0000-0000-0000-000000000087"),new DateTime(2029,9,1) },
            {new Guid("00000000-0000-0000-0000-000000000088"),new DateTime(2029,10,1) },
            {new Guid("00000000-0000-0000-0000-000000000089"),new DateTime(2029,11,1) },
            {new Guid("00000000-0000-0000-0000-000000000090"),new DateTime(2029,12,1) },
            {new Guid("00000000-0000-0000-0000-000000000091"),new DateTime(2030,1,1) },
            {new Guid("00000000-0000-0000-0000-000000000092"),new DateTime(2030,2,1) },
            {new Guid("00000000-0000-0000-0000-000000000093"),new DateTime(2030,3,1) },
            {new Guid("00000000-0000-0000-0000-000000000094"),new DateTime(2030,4,1) }
        };
    }

    //
    // Summary:
    //     Custom Attribute for adding a string value to license tier enum.
    //
    // Remarks:
    //     This attribute is used to represent a string value for a RiskModeler license
    //     tier value.
    [AttributeUsage(AttributeTargets.Field)]
    internal class LicenseTierNameAttribute : Attribute
    {
        //
        // Summary:
        //     Initializes a new instance of the SOLRETOR.LicenseManager.LicenseTierNameAttribute
        //     class.
        //
        // Parameters:
        //   tierName:
        //     The value to store for a Enum member.
        public LicenseTierNameAttribute(string tierName)
        {
            // The string is stored exactly as given; a null argument makes Value return null,
            // which never equals the non-empty setting that DummyLicenseManager compares against,
            // so that member can never be selected.
            this.tierName = tierName;
        }

        //
        // Summary:
        //     Gets the string value held by a valid Enum.
        public string Value
        {
            // There is no setter, so the name is fixed by the attribute arguments written on the
            // enum field, which must be compile-time constants.
            get { return tierName; }
        }
        /// <summary>
        /// AttributeUsage limits the attribute to fields, which fits how enum members are reached
        /// by reflection through Type.GetField using the member's name.
        /// </summary>
        private string tierName;
    }
}
