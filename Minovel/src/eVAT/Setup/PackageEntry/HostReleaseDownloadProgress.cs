using System.Security.Cryptography;
using System.Text.Json;

namespace Minovel.eVAT.Setup.PackageEntry;

/// <param name="Phase">The current resumable release-acquisition phase.</param>
/// <param name="CompletedBytes">Bytes verified in the current release acquisition.</param>
/// <param name="TotalBytes">Known size of the phase, or zero when unknown.</param>
internal sealed record HostReleaseDownloadProgress(
   HostReleaseDownloadPhase Phase,
   long CompletedBytes = 0,
   long TotalBytes = 0);
