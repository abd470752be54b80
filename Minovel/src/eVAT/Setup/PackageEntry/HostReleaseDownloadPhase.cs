/*
 * Names four phases; an unset value defaults to CheckingManifest, the zero member.
 */
namespace Minovel.eVAT.Setup.PackageEntry;

internal enum HostReleaseDownloadPhase
{
    CheckingManifest,
    Downloading,
    Verifying,
    CheckingCachedCore
}
