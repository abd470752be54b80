/*
 * Enumerates the phases of a host release download.
 */
namespace Minovel.eVAT.Setup.PackageEntry
{
    internal enum HostReleaseDownloadPhase
    {
        CheckingManifest,
        Downloading,
        Verifying,
        CheckingCachedCore
    }
}
