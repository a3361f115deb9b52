/*
 * The kinds of request an ApplicationMessage can make of the application.
 */
namespace Pelsara.App.Messages;

public enum ApplicationMessageType
{
    ApplicationShutdown,
    ShowMainWindow,
    StartupElevationRequired,
    ActivateHotkeys,
    DeactivateHotkeys
}
