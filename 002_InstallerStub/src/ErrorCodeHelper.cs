/*
 * Formats, for example, Installer with 0xA0000203 as installer-0xa0000203.
 */
namespace InstallerStub;

public static class ErrorCodeHelper
{
    public static string Format(InstallerComponent component, int hResult)
    {
        return $"{component.ToString().ToLowerInvariant()}-0x{(uint)hResult:x8}";
    }
}
