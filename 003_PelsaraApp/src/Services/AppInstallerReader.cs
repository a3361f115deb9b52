/*
 * Reads the Version attribute from the root element of an App Installer XML stream. It returns
 * null when the document has no root or the root has no such attribute.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Pelsara.App.Services;
internal static class AppInstallerReader
{
    public static string? GetVersionFromAppInstaller(Stream appInstallerStream)
    {
        if (appInstallerStream == null || !appInstallerStream.CanRead)
            throw new ArgumentException("Invalid or unreadable stream provided.", nameof(appInstallerStream));

        try
        {
            var xmlDoc = XDocument.Load(appInstallerStream);
            var root = xmlDoc.Root;
            return root?.Attribute("Version")?.Value;
        }
        catch (Exception ex)
        {
            // Every load or parse failure surfaces as InvalidOperationException, with the original
            // exception kept as the inner one.
            throw new InvalidOperationException("Failed to read version from AppInstaller stream.", ex);
        }
    }
}
