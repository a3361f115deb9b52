using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using InstallerStub;
using Xunit;

namespace Program.Tests.Installer;

public class InstallerTests
{
    [Fact]
    public async Task Install_on_an_unsupported_system_fails_with_its_code_logs_it_and_ends_the_bar()
    {
        var logPath = Path.GetTempFileName();
        var progress = new RecordingProgressReporter();

        InstallerException error;
        using (var logger = new Logger(logPath))
        {
            error = await Assert.ThrowsAsync<InstallerException>(() => InstallerStub.Installer.Install(logger, progress));
        }

        Assert.Equal("installer-0xa0000100", error.ErrorCode);
        Assert.Contains("ERROR: The installation failed with error installer-0xa0000100", File.ReadAllText(logPath));
        Assert.Equal(100, progress.Progress[^1]);
        File.Delete(logPath);
    }

    [Fact]
    public async Task A_self_signed_certificate_is_not_trusted()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=Untrusted Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.3") }, false));
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var path = Path.GetTempFileName();
        File.WriteAllBytes(path, certificate.Export(X509ContentType.Cert));
        var logPath = Path.GetTempFileName();

        using (var logger = new Logger(logPath))
        {
            var error = await Assert.ThrowsAsync<InstallerException>(() => CertificateValidator.EnsureCertificateValid(path, logger));
            Assert.Equal("installer-0xa0000203", error.ErrorCode);
        }

        File.Delete(path);
        File.Delete(logPath);
    }

    [Fact]
    public async Task Partial_progress_maps_into_the_parents_range_and_never_goes_down()
    {
        var parent = new RecordingProgressReporter();
        await parent.SetProgress(20);
        var partial = await PartialProgressReporter.Create(parent, 60);

        await partial.SetProgress(50);
        await partial.SetProgress(10);
        await partial.SetProgress(150);

        Assert.Equal(new double[] { 20, 40, 40, 60 }, parent.Progress);
        Assert.Equal(100, await partial.GetCurrentProgress());
    }

    [Fact]
    public async Task Fake_progress_completes_at_100_without_going_down()
    {
        var parent = new RecordingProgressReporter();
        using var fake = new FakeProgressReporter(parent);
        fake.Start();
        await fake.SetProgress(60);
        await Task.Delay(1200);

        await fake.Complete();

        Assert.NotEmpty(parent.Progress);
        Assert.Equal(100, parent.Progress[^1]);
        for (var i = 1; i < parent.Progress.Count; i++)
            Assert.True(parent.Progress[i] >= parent.Progress[i - 1]);
    }

    [Fact]
    public void Error_codes_print_negative_hresults_as_eight_hex_digits_under_the_default_component()
    {
        Assert.Equal("msixcoremsi-0x80070643", ErrorCodeHelper.Format(InstallerComponent.MsixCoreMsi, unchecked((int)0x80070643)));
        Assert.Equal("installer-0x00000005", new InstallerException(5, "exit code").ErrorCode);
        Assert.Equal(InstallerComponent.Installer, new InstallerException(ErrorCodes.InstallerCorrupted).Component);
    }
}
