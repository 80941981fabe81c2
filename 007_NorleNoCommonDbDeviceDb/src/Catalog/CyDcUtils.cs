/*
 * Static helpers that classify a catalog device and format catalog values for display. Family
 * checks compare the device's hardware architecture name, and variant checks compare its hardware
 * die name, with fixed strings. Other helpers map processor and flash protection enums to resource
 * strings, choose the marketing container to show, and turn memory-size resources into byte
 * counts. `DeviceCatalog` forwards to the live `CyDcPlugin` instance.
 */
using System;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public static class CyDcUtils
    {
        /// <summary>
        /// These public values repeat `CyDcPlugin`'s internal constants, and some checks below use
        /// `CyDcPlugin`'s names directly, so the two sets must agree. All comparisons use string
        /// `==`, which is exact and case-sensitive.
        /// </summary>
        public const string ARCHITECTURE_NAME_PRIVONO3 = "PrivoNo3";
        public const string ARCHITECTURE_NAME_PRIVONO4 = "PrivoNo4";
        public const string ARCHITECTURE_NAME_PRIVONO5 = "PrivoNo5";
        public const string ARCHITECTURE_NAME_FM0P = "FM0p";
        public const string ARCHITECTURE_NAME_FM3 = "FM3";
        public const string ARCHITECTURE_NAME_FM4 = "FM4";
        public const string DIE_SYSTEM_NAME_GEN4 = "TMA4";
        public const string DIE_SYSTEM_NAME_PRIVONO4A = "PrivoNo4A";
        public const string FAMILY_NAME_PRIVONO4_GEN4 = "CY8CTMA4";
        public const string PART_FAMILY_PRIVONO3_CY8C32 = "CY8C32";
        public const string PART_FAMILY_PRIVONO3_CY8C34 = "CY8C34";
        public const string PDL_FM4_TYPE3 = "PDL_FM4_TYPE3";

        public static ICyDcCatalog DeviceCatalog
        {
            // Valid only while the plugin is registered, after `PostPluginsLoadedInit` and before
            // `Closed`, which sets the catalog to null.
            get { return CyDcPlugin.GetAppPlugin().DeviceCatalog; }
        }

        public static bool IsPrivoNo3(ICyDcDevice device)
        {
            // The device, its `HardwareDie` and that die's `HardwareArchitecture` must all be
            // non-null, or the chained access throws.
            return (device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_PRIVONO3);
        }

        public static bool IsPrivoNo5(ICyDcDevice device)
        {
            return (device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_PRIVONO5);
        }

        public static bool IsPrivoNo4(ICyDcDevice device)
        {
            return (device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_PRIVONO4);
        }

        public static bool IsFMStar(ICyDcDevice device)
        {
            // `IsFM3` and `IsFM4` return false, so this method and `IsFM` both give the same
            // result as `IsFM0`.
            return IsFM0(device) || IsFM3(device) || IsFM4(device);
        }

        public static bool IsFM0(ICyDcDevice device)
        {
            return (device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_FM0P);
        }

        public static bool IsFM3(ICyDcDevice device)
        {
            return (false);
        }

        public static bool IsFM4(ICyDcDevice device)
        {
            return (false);
        }

        public static bool IsFM(ICyDcDevice device)
        {
            return (IsFM0(device) || IsFM3(device) || IsFM4(device));
        }

        public static bool IsPrivoNo(ICyDcDevice device)
        {
            return (IsPrivoNo3(device) || IsPrivoNo4(device) || IsPrivoNo5(device));
        }

        public static bool IsPrivoNo4Gen4(ICyDcDevice device)
        {
            // This test uses the die name, not the architecture name, to tell PrivoNo4 dies apart.
            return (device.HardwareDie.Name == DIE_SYSTEM_NAME_GEN4);
        }

        public static bool IsPrivoNo4A(ICyDcDevice device)
        {
            // Only the exact die name matches, so a die named "PrivoNo4ABLE" does not count as
            // PrivoNo4A here.
            return (device.HardwareDie.Name == DIE_SYSTEM_NAME_PRIVONO4A);
        }
        public static bool IsPrivoNo4ABLE(ICyDcDevice device)
        {
            return (device.HardwareDie.Name == CyDcPlugin.PRIVONO4ABLE_SYSTEM_NAME);
        }
        public static bool IsPrivoNo4AL(ICyDcDevice device)
        {
            return (device.HardwareDie.Name == CyDcPlugin.PRIVONO4AL_SYSTEM_NAME);
        }
        public static bool IsPrivoNo4C(ICyDcDevice device)
        {
            return (device.HardwareDie.Name == CyDcPlugin.PRIVONO4C_SYSTEM_NAME);
        }

        /// <summary>
        /// True for the TMA4, PrivoNo4A and PrivoNo4U dies.
        /// </summary>
        public static bool IsPreHobto(ICyDcDevice device)
        {
            return (IsPrivoNo4Gen4(device) || IsPrivoNo4A(device) || device.HardwareDie.Name == CyDcPlugin.PRIVONO4U_SYSTEM_NAME);
        }

        public static bool IsFAKE(ICyDcDevice device)
        {
            // `string.Contains` is ordinal and case-sensitive, so "fake" in a part number does not
            // match.
            return device.PartNumber.Contains("FAKE");
        }

        public static bool UsesDriverStyleApis(ICyDcDevice device)
        {
            return ( IsFM0(device) );
        }

        public static string GetProcessorName(CyDcProcessorType processor)
        {
            // `NoTarget` and any value outside the listed cases fall back to the enum's own
            // `ToString` text, which is the number for an undefined value.
            switch (processor)
            {
                case CyDcProcessorType.DP8051:
                    return Resource1.dp8051;
                case CyDcProcessorType.CortexM0:
                    return Resource1.arm_cm0;
                case CyDcProcessorType.CortexM0p:
                    return Resource1.arm_cm0_plus;
                case CyDcProcessorType.CortexM3:
                    return Resource1.arm_cm3;
                case CyDcProcessorType.CortexM4:
                    return Resource1.arm_cm4;
                case CyDcProcessorType.CortexM7:
                    return Resource1.arm_cm7;
                case CyDcProcessorType.NoTarget:
                default:
                    return processor.ToString();
            }
        }

        public static string GetFlashSecurityName(CyFlashProtectionLevel level)
        {
            // The label names differ from the level names, for example `ReadProtected` maps to the
            // factory-upgrade label, so edit the pairs together. Levels not listed give an empty
            // string and do not throw.
            switch (level)
            {
                case CyFlashProtectionLevel.Unprotected:
                    return Resource1.FS_UnprotectedName;
                case CyFlashProtectionLevel.ReadProtected:
                    return Resource1.FS_FactoryUpgradeName;
                case CyFlashProtectionLevel.DisableExternalWrite:
                    return Resource1.FS_FieldUpgradeName;
                case CyFlashProtectionLevel.DisableInternalWrite:
                    return Resource1.FS_FullProtectionName;
                default:
                    return string.Empty;
            }
        }

        #region Hack to work around topdesign creation issues when the family category shows up
        public static ICyDcContainer GetPreferredMarketingCategory(ICyDcDevice device)
        {
            // When the family's `ShyAwayFromShowingSeries` flag is set, the family is returned
            // instead of the series. The cast gives both branches of the conditional operator the
            // common type `ICyDcContainer`.
            return device.MarketingSeries.MarketingFamily.ShyAwayFromShowingSeries
                ? (ICyDcContainer)device.MarketingSeries.MarketingFamily
                : device.MarketingSeries;
        }
        #endregion

        /// <summary>
        /// The resource value counts 1024-byte units. "32" gives 32768, and "0.5" takes the double
        /// branch and gives 512, with any fraction dropped by the cast. A missing or non-numeric
        /// resource gives 0.
        /// </summary>
        public static uint GetMemSizeInBytes(ICyDcDevice dev, CyDevCatRscs rsc)
        {
            uint count = 0;
            var flashRsrc = dev.GetResource(rsc);
            if (flashRsrc != null)
            {
                // Whole numbers are tried as uint first, so they skip the double multiply and
                // cast.
                if (flashRsrc.IsUint)
                {
                    count = 1024 * flashRsrc.UintValue;
                }
                else if (flashRsrc.IsDouble)
                {
                    count = (uint)(1024 * flashRsrc.DoubleValue);
                }
            }
            return count;
        }
    }
}
