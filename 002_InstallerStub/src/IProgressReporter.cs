using System.Threading.Tasks;

namespace InstallerStub;

/// <summary>
/// Progress from 0 to 100 and a message for the user.
/// </summary>
public interface IProgressReporter
{
    Task<double> GetCurrentProgress();
    Task SetProgress(double progress);
    Task SetMessage(string message);
}
