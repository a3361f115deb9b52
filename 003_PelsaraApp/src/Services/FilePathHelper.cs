using System.IO;
namespace Pelsara.App.Services;

public static class FilePathHelper
{
    /// <summary>
    /// The full path of the file in the first folder of PATH that holds it, else null.
    /// </summary>
    public static string? GetFullPathFromWindows(string fileName)
    {
        var paths = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
        foreach (var folder in paths.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
        {
            var fullPath = Path.Combine(folder.Trim(), fileName);
            if (File.Exists(fullPath))
                return Path.GetFullPath(fullPath);
        }

        return null;
    }
}
