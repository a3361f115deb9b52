using System;
using System.IO;
using System.Text;
using Pelsara.App.Services;
using Xunit;

namespace Program.Tests.App;

public class AppInstallerReaderTests
{
    private static Stream Xml(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

    [Fact]
    public void The_version_is_read_from_the_root()
    {
        Assert.Equal("0.4.2.0", AppInstallerReader.GetVersionFromAppInstaller(
            Xml("<AppInstaller xmlns=\"http://schemas.microsoft.com/appx/appinstaller/2018\" Version=\"0.4.2.0\" Uri=\"https://localhost/a.appinstaller\" />")));
        Assert.Null(AppInstallerReader.GetVersionFromAppInstaller(Xml("<AppInstaller />")));
    }

    [Fact]
    public void Bad_xml_and_unreadable_streams_are_rejected()
    {
        Assert.Throws<InvalidOperationException>(() => AppInstallerReader.GetVersionFromAppInstaller(Xml("<AppInstaller")));

        var closed = Xml("<AppInstaller />");
        closed.Dispose();
        Assert.Throws<ArgumentException>(() => AppInstallerReader.GetVersionFromAppInstaller(closed));
    }
}
