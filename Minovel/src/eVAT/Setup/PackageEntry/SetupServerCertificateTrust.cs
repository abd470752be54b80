using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Minovel.eVAT.Setup.PackageEntry;

/// <summary>
/// Pinned trust for the setup's own HTTPS calls: the certificate counts only when it is issued for
/// the requested host and its thumbprint equals the pin configured for that host.
/// </summary>
internal static class SetupServerCertificateTrust
{
    /// <summary>
    /// The pin replaces chain trust, so chain and revocation results do not decide; a redirected
    /// request is never trusted, and a missing pin matches no certificate.
    /// </summary>
    internal static bool IsTrusted(X509Certificate2 certificate, string host, string? pin, bool revocationChecked,
        SslPolicyErrors errors, bool chainComplete = false, bool redirected = false)
        => !redirected && certificate.MatchesHostname(host)
        && string.Equals(certificate.Thumbprint, pin, StringComparison.OrdinalIgnoreCase);
}
