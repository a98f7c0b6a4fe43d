// Stands in for NetSparkleUpdater's Ed25519 signature checker, its security mode and the update
// check's status. Nothing is downloaded here, so there is nothing to verify.
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater.Interfaces
{
    public interface ISignatureVerifier;
}

namespace NetSparkleUpdater.Enums
{
    public enum SecurityMode
    {
        OnlyVerifySoftwareDownloads,
    }

    public enum UpdateStatus
    {
        UpdateAvailable,
        UpdateNotAvailable,
        CouldNotDetermine,
    }
}

namespace NetSparkleUpdater.SignatureVerifiers
{
    public class Ed25519Checker(Enums.SecurityMode mode, string publicKey, string publicKeyFile) : ISignatureVerifier;
}
