/*
 * Asynchronous logging at error, information, warning and verbose levels; one error overload also
 * takes an exception.
 */
using System;
using System.Threading.Tasks;

namespace InstallerStub;

public interface ILogger
{
    Task LogError(string message);
    Task LogError(Exception ex, string message);
    Task LogInformation(string message);
    Task LogWarning(string message);
    Task LogVerbose(string message);
}
