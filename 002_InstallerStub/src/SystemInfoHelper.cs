/*
 * Collects the installer version, OS, architecture, runtime, processor count and UI culture as
 * name and value strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace InstallerStub;

public static class SystemInfoHelper
{
    /// <summary>
    /// What the installer can read on any system; logged and sent with telemetry.
    /// </summary>
    public static IReadOnlyDictionary<string, string> GetSystemInfo()
    {
        // A new dictionary is built on every call. The processor count uses the invariant culture,
        // so its text does not depend on the user's locale.
        return new Dictionary<string, string>
        {
            ["InstallerVersion"] = ThisAssembly.AssemblyInformationalVersion,
            ["OSVersion"] = Environment.OSVersion.Version.ToString(),
            ["OSDescription"] = RuntimeInformation.OSDescription,
            ["OSArchitecture"] = RuntimeInformation.OSArchitecture.ToString(),
            ["ProcessArchitecture"] = RuntimeInformation.ProcessArchitecture.ToString(),
            ["Runtime"] = RuntimeInformation.FrameworkDescription,
            ["ProcessorCount"] = Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture),
            ["Culture"] = CultureInfo.CurrentUICulture.Name
        };
    }
}
