/*
 * Checks a certificate file against a chain that must carry the given application-policy OID,
 * trying an offline revocation check first and an online one only when that fails. It returns true
 * for a valid chain and false when the failing chain's statuses all include Revoked. In any other
 * case it throws an InstallerException listing every online chain status.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace InstallerStub;

public class CertificateValidator
{
    public static async Task<bool> EnsureCertificateValid(string certificatePath, ILogger logger)
    {
        await logger.LogInformation("Validating code-signing certificate...");

        var certificate = new X509Certificate2(certificatePath);

        var offlineChain = new X509Chain();
        offlineChain.ChainPolicy.RevocationMode = X509RevocationMode.Offline;
        offlineChain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
        // Expired or badly nested validity periods are ignored, so trust, policy and revocation
        // decide the outcome.
        offlineChain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid | X509VerificationFlags.IgnoreNotTimeNested;
        offlineChain.ChainPolicy.ApplicationPolicy.Add(new System.Security.Cryptography.Oid("1.3.6.1.5.5.7.3.3"));

        var isOfflineValid = offlineChain.Build(certificate);
        // When Build fails but every status flag includes Revoked, this branch returns the false
        // Build result without trying online, and the caller then reports the certificate as
        // revoked.
        if (isOfflineValid || offlineChain.ChainStatus.All(cs => (cs.Status & X509ChainStatusFlags.Revoked) != 0))
        {
            await logger.LogInformation("Offline validation of code-signing certificate was successful.");
            return isOfflineValid;
        }

        await logger.LogInformation(
            "Offline validation of code-signing certificate failed. Attempting online validation...");

        // Uses the same policy as the offline chain, except that revocation data may be fetched
        // over the network.
        var onlineChain = new X509Chain();
        onlineChain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
        onlineChain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
        onlineChain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid | X509VerificationFlags.IgnoreNotTimeNested;
        onlineChain.ChainPolicy.ApplicationPolicy.Add(new System.Security.Cryptography.Oid("1.3.6.1.5.5.7.3.3"));

        var isOnlineValid = onlineChain.Build(certificate);
        if (isOnlineValid || onlineChain.ChainStatus.All(cs => (cs.Status & X509ChainStatusFlags.Revoked) != 0))
        {
            await logger.LogInformation("Online validation of code-signing certificate was successful.");
            return isOnlineValid;
        }

        var errors = string.Join(Environment.NewLine,
            onlineChain.ChainStatus.Select(s => $"{s.Status}: {s.StatusInformation}"));
        throw new InstallerException(InstallerComponent.Installer, ErrorCodes.CertificateNotTrusted, $"The code signing certificate is not trusted:{Environment.NewLine}{errors}");
    }
}
