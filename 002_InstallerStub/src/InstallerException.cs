/*
 * An exception that carries a numeric result and the component it belongs to. ErrorCode combines
 * both through ErrorCodeHelper.Format for logs and telemetry.
 */
using System;

namespace InstallerStub;

public class InstallerException : Exception
{
    /// <summary>
    /// The constructors without a component leave Component at the enum's default value.
    /// </summary>
    public InstallerException(int componentHResult)
    {
        ComponentHResult = componentHResult;
    }

    public InstallerException(InstallerComponent component, int hResult, string message) : base(message)
    {
        ComponentHResult = hResult;
        Component = component;
    }

    public InstallerException(int componentHResult, string message) : base(message)
    {
        ComponentHResult = componentHResult;
    }

    public int ComponentHResult { get; }
    public InstallerComponent Component { get; }
    public string ErrorCode => ErrorCodeHelper.Format(Component, ComponentHResult);
}
