/*
 * Classifies the running OS by build number: IsSupported accepts builds from 10240 upward, and
 * HasNativeMsixSupport accepts builds from 17763 upward.
 */
using System;

namespace InstallerStub
{
    public static class OperatingSystemExtensions
    {
        public static bool IsSupported(this OperatingSystem operatingSystem)
        {
            return operatingSystem.Version.Build >= 10240;
        }

        public static bool HasNativeMsixSupport(this OperatingSystem operatingSystem)
        {
            return operatingSystem.Version.Build >= 17763;
        }
    }
}
