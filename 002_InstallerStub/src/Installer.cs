/*
 * Runs the whole install. It checks the OS and elevation, unpacks embedded zip resources into a
 * fresh temp directory and validates the certificate found there. It then installs the MSIX bundle
 * either natively or through an MSIX Core fallback, and launches the installed app. Each step is
 * logged, and progress goes to the given reporter, partly through a PartialProgressReporter per
 * step. Failures are logged, sent to Telemetry with a formatted error code and rethrown, and the
 * temp directory is deleted in the finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace InstallerStub;

public static class Installer
{
    public static async Task Install(ILogger logger, IProgressReporter progressReporter)
    {
        // Starts empty so the failure telemetry in the catch blocks still has a dictionary when
        // collecting system info itself failed.
        System.Collections.Generic.IReadOnlyDictionary<string, string> systemInfo = new System.Collections.Generic.Dictionary<string, string>();
        string? tempDirectory = null;
        try
        {
            await progressReporter.SetMessage("Preparing installation...");
            await logger.LogInformation("Preparing installation...");

            systemInfo = SystemInfoHelper.GetSystemInfo();
            await logger.LogInformation("System Info: " + Environment.NewLine +
                                        string.Join(Environment.NewLine,
                                            systemInfo.Select(kv => kv.Key + ": " + kv.Value)));

            if (!Environment.OSVersion.IsSupported())
            {
                throw new InstallerException(InstallerComponent.Installer, ErrorCodes.OsVersionNotSupported, "Windows version is not supported");
            }

            // Elevation is required only for the fallback path, which is used when the OS lacks
            // native MSIX support.
            if (!Environment.OSVersion.HasNativeMsixSupport() && !ElevationHelper.IsElevated())
            {
                await logger.LogError("The installer is not running in elevated mode");
                throw new InstallerException(InstallerComponent.Installer, ErrorCodes.NotElevated, "The installer is not running in elevated mode");
            }

            tempDirectory = PrepareTempDirectory();
            await logger.LogInformation("Using temporary directory: " + tempDirectory);

            // extract code signing certificate
            await logger.LogInformation("Extracting certificate...");
            // The numbers given to PartialProgressReporter.Create rise through the run: 5, then 50
            // and 95 on the native path, or 30, 50, 60, 75 and 95 on the fallback. The values 10
            // and 100 are set directly.
            var certificatePath = await ExtractFileFromZipArchive(
                "package.zip",
                "*.cer",
                tempDirectory,
                await PartialProgressReporter.Create(progressReporter, 5));

            // validate code signing certificate
            await logger.LogInformation("Validating certificate...");
            // A false result is reported with the CertificateNotTrusted code as revoked. Other
            // trust failures have already thrown inside the validator.
            if (!await CertificateValidator.EnsureCertificateValid(certificatePath, logger))
                throw new InstallerException(InstallerComponent.Installer, ErrorCodes.CertificateNotTrusted, "The code signing certificate is revoked");

            // extract single package from the bundle
            await progressReporter.SetProgress(10);
            await progressReporter.SetMessage("Extracting package...");

            // The native path installs the bundle directly. The fallback extracts the x64
            // application package from the bundle and installs it with the MSIX Core installer
            // taken from the embedded msixmgr archive.
            if (Environment.OSVersion.HasNativeMsixSupport())
            {
                // native MSIX support - no need to extract the package
                await logger.LogInformation("Extracting bundle...");
                var bundlePath = await ExtractFileFromZipArchive(
                    "package.zip",
                    "*.msixbundle",
                    tempDirectory,
                    await PartialProgressReporter.Create(progressReporter, 50));
                
                await progressReporter.SetMessage("Installing...");
                await MsixInstaller.InstallPackage(
                    bundlePath,
                    logger,
                    await PartialProgressReporter.Create(progressReporter, 95));
            }
            else
            {
                await logger.LogInformation("Extracting bundle...");
                var bundlePath = await ExtractFileFromZipArchive(
                    "package.zip",
                    "*.msixbundle",
                    tempDirectory,
                    await PartialProgressReporter.Create(progressReporter, 30));
            
                await logger.LogInformation("Extracting package...");
                var packagePath = await ExtractPackageFromBundle(
                    bundlePath,
                    "x64",
                    tempDirectory,
                    await PartialProgressReporter.Create(progressReporter, 50));


                await logger.LogInformation("Preparing MSIX Core compatibility layer...");

                // extract MSI installer
                await logger.LogInformation("Extracting MSIX Core installer...");
                var installerPath = await ExtractFileFromZipArchive(
                    "msixmgr-1.2.0.0-x64.zip",
                    "*.msi",
                    tempDirectory,
                    await PartialProgressReporter.Create(progressReporter, 60));

                // install MSI and package
                await progressReporter.SetMessage("Installing...");

                await logger.LogInformation("Installing MSIX Core...");
                await MsixCoreInstaller.InstallMsi(installerPath, logger,
                    await PartialProgressReporter.Create(progressReporter, 75));

                await logger.LogInformation("Installing package...");
                await MsixCoreInstaller.InstallPackage(packagePath, logger,
                    await PartialProgressReporter.Create(progressReporter, 95));
            }

            await progressReporter.SetProgress(100);
            await progressReporter.SetMessage("Installation completed.");
            await logger.LogInformation("Installation completed.");

            await Task.Delay(1000);
            await logger.LogInformation("Starting pelsara App...");
            
            // The app is started through explorer.exe. A native install opens it by its package
            // application ID in the shell AppsFolder, and the fallback opens its all-users Start
            // menu shortcut.
            if(Environment.OSVersion.HasNativeMsixSupport())
            {
                Process.Start("explorer.exe", @"shell:AppsFolder\garrodexGmbH.pelsaraApp_bd9jfqpvxdg0r!App");
            }
            else
            {
                // ReSharper disable once StringLiteralTypo
                Process.Start("explorer.exe", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    @"Microsoft\Windows\Start Menu\Programs\pelsara App.lnk"));
            }

            // Success telemetry is sent only after the launch call returns without throwing.
            await Telemetry.TrackSuccess(systemInfo);
        }
        catch (InstallerException iee)
        {
            // Known failures keep their own formatted code, and any other exception is reported
            // under the UnhandledException code. Both are rethrown.
            await logger.LogError($"The installation failed with error {iee.ErrorCode}: {iee.Message}");
            await Telemetry.TrackFailure(iee.Message, iee.ErrorCode, systemInfo);
            throw;
        }
        catch (Exception ex)
        {
            await logger.LogError(ex, "The installation failed");
            await Telemetry.TrackFailure(ex.Message,
                ErrorCodeHelper.Format(InstallerComponent.Installer, ErrorCodes.UnhandledException),
                systemInfo);
            throw;
        }
        finally
        {
            // Runs on success and failure alike, so the display is set to 100 and the temporary
            // directory with every extracted file is removed.
            await progressReporter.SetProgress(100);
            if (tempDirectory != null)
                Directory.Delete(tempDirectory, true);
        }
    }

    /// <summary>
    /// Picks a random name under the user's temp folder, retries while that name already exists,
    /// and creates the directory.
    /// </summary>
    private static string PrepareTempDirectory()
    {
        string path;
        do
        {
            path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        } while (Directory.Exists(path));

        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// Resources are looked up as InstallerStub.Resources.&lt;name&gt;, for example
    /// InstallerStub.Resources.package.zip, and a missing resource counts as a corrupted installer.
    /// The single matching entry is copied into tempPath and its path is returned.
    /// </summary>
    private static async Task<string> ExtractFileFromZipArchive(string resourceName, string fileExtension,
        string tempPath, IProgressReporter progressReporter)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourcePath = $"{nameof(InstallerStub)}.Resources.{resourceName}";
        using var stream = assembly.GetManifestResourceStream(resourcePath);
        if (stream == null) throw new InstallerException(InstallerComponent.Installer, ErrorCodes.InstallerCorrupted,
            $"The installer is corrupted: the resource {resourceName} is missing.");

        using var zipArchive = new ZipArchive(stream);
        var entry = FindSingleEntry(zipArchive, resourceName, fileExtension);
        return await ExtractEntry(entry, tempPath, progressReporter);
    }

    /// <summary>
    /// Reads AppxBundleManifest.xml from the bundle to learn the file name of the package for the
    /// requested architecture, then extracts that entry from the same read-only archive.
    /// </summary>
    private static async Task<string> ExtractPackageFromBundle(string bundlePath, string architecture, string tempPath,
        IProgressReporter progressReporter)
    {
        var bundleName = Path.GetFileName(bundlePath);

        using var bundleStream = new FileStream(bundlePath, FileMode.Open, FileAccess.Read);
        using var bundleArchive = new ZipArchive(bundleStream);
        var x86PackageName = GetPackageNameFromManifest(FindSingleEntry(bundleArchive, bundleName, "AppxBundleManifest.xml"), architecture);

        var packageEntry = FindSingleEntry(bundleArchive, bundleName, x86PackageName);
        return await ExtractEntry(packageEntry, tempPath, progressReporter);
    }

    private static string GetPackageNameFromManifest(ZipArchiveEntry manifestEntry, string architecture)
    {
        using var manifestStream = manifestEntry.Open();
        try
        {
            var manifest = XDocument.Load(manifestStream);
            // XPath cannot match namespaced elements without a prefix, so ns is bound to the
            // bundle namespace.
            var nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("ns", "http://schemas.microsoft.com/appx/2013/bundle");

            // ReSharper disable once PossibleNullReferenceException
            var filename = manifest
                .XPathSelectElement($"//ns:Package[@Type='application' and @Architecture='{architecture}']", nsmgr)
                ?.Attribute(XName.Get("FileName"))?.Value;
            // A missing element, a missing FileName attribute or an empty value all end here as
            // InstallerCorrupted. Unreadable XML is mapped to the same code below.
            if (!string.IsNullOrEmpty(filename))
                return filename;
            
            throw new InstallerException(InstallerComponent.Installer, ErrorCodes.InstallerCorrupted,
                $"The manifest of the MSIX bundle does not contain an application package for the '{architecture}' architecture.");
        }
        catch (XmlException xmlException)
        {
            throw new InstallerException(InstallerComponent.Installer, ErrorCodes.InstallerCorrupted,
                $"The manifest of the MSIX bundle is corrupted: {xmlException.Message}");
        }
    }

    /// <summary>
    /// A leading * turns fileName into a case-insensitive suffix match, so *.cer also matches
    /// Signing.CER. Otherwise the name must equal fileName, ignoring case. Only the entry's file
    /// name is compared, so entries in subfolders match too. Zero or several matches both count as
    /// a corrupted installer.
    /// </summary>
    private static ZipArchiveEntry FindSingleEntry(ZipArchive zipArchive, string resourceName, string fileName)
    {
        var isWildcard = fileName.StartsWith("*", StringComparison.OrdinalIgnoreCase);
        var msixEntries = zipArchive.Entries.Where(e =>
            isWildcard
                ? e.Name.EndsWith(fileName.Substring(1), StringComparison.OrdinalIgnoreCase)
                : e.Name.Equals(fileName, StringComparison.OrdinalIgnoreCase)
        ).ToList();

        switch (msixEntries.Count)
        {
            case 0:
                throw new InstallerException(InstallerComponent.Installer, ErrorCodes.InstallerCorrupted,
                    $"The installer is corrupted: the '{resourceName}' does not contain any '{fileName}' file.");
            case > 1:
                throw new InstallerException(InstallerComponent.Installer, ErrorCodes.InstallerCorrupted,
                    $"The installer is corrupted: the '{resourceName}' contains multiple '{fileName}' files.");
        }

        return msixEntries[0];
    }

    private static async Task<string> ExtractEntry(ZipArchiveEntry entry, string tempPath,
        IProgressReporter progressReporter)
    {
        // The file is named after the entry, and FileMode.Create overwrites an existing file of
        // that name in tempPath. The entry's uncompressed length is passed to ProgressStream as
        // the total.
        var filePath = Path.Combine(tempPath, entry.Name);
        using var entryStream = entry.Open();
        using var fileStream = new FileStream(Path.Combine(tempPath, entry.Name), FileMode.Create);
        using var fileProgressStream = new ProgressStream(fileStream, entry.Length, progressReporter);

        await entryStream.CopyToAsync(fileProgressStream);
        return filePath;
    }
}
