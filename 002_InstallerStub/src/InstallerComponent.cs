namespace InstallerStub;

/// <summary>
/// The part of the installation an error code belongs to; Installer is the default.
/// </summary>
public enum InstallerComponent
{
    Installer,
    Msix,
    MsixCore,
    MsixCoreMsi
}
