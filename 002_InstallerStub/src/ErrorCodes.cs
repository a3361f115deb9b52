/*
 * Numeric failure codes grouped by range: 0xA00001xx for unmet system requirements, 0xA00002xx for
 * installer faults and 0xA00004xx for MSIX installation. ErrorCodeHelper.Format turns them into
 * the displayed error code.
 */
namespace InstallerStub;

public static class ErrorCodes
{
    // installer codes 
    public static int OsVersionNotSupported = unchecked((int)0xA0000100);
    public static int NotElevated = unchecked((int)0xA0000101);
    public static int UnhandledException = unchecked((int)0xA0000200);
    public static int InstallerCorrupted = unchecked((int)0xA0000201);
    public static int ProcessNotStarted = unchecked((int)0xA0000202);
    public static int CertificateNotTrusted = unchecked((int)0xA0000203);

    // MSIX install codes
    public static int MsixPsRemoteException = unchecked((int)0xA0000400);
    public static int MsixNoHResult = unchecked((int)0xA0000401);
    public static int MsixInvalidHResult = unchecked((int)0xA0000402);

}
