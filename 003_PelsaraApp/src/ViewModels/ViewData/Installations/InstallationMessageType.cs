/*
 * Whether an installation message is informational or reports an error.
 */
namespace Pelsara.App.ViewModels.ViewData.Installations;

public enum InstallationMessageType
{
    Info,
    Error
}
