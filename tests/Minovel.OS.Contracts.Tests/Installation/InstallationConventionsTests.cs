/*
 * Tests conventions shared across processes: manual-close targeting, shutdown event names, the LAN
 * discovery canonical string, and default workspace and bundle paths. One baseline presence row is
 * changed one field at a time to show which fields disqualify a row as a manual-close target.
 * Names, strings and paths are compared exactly.
 */
using Minovel.OS.Contracts.Installation;

namespace Minovel.OS.Contracts.Tests.Installation;

public sealed class InstallationConventionsTests
{
    /// <summary>
    /// A fixed clock keeps freshness checks deterministic; the baseline row's times are set
    /// relative to it.
    /// </summary>
    private static readonly DateTimeOffset Now = new(2026, 12, 18, 10, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// The baseline row is remote, not stale, seen ten seconds ago, has a session, may request a
    /// manual close, and has a 64-character hex hash. The theory below flips each of these.
    /// </summary>
    private static readonly DesktopMaintenancePresence Row = new(
        Guid.NewGuid(), Guid.NewGuid(), "evat", "PC-01", 4242, Now.AddHours(-1), "1.2.3", Now.AddSeconds(-10), false, false)
    {
        WindowsSessionId = 1,
        CanRequestManualClose = true,
        ExecutableSha256 = new string('a', 64)
    };

    [Fact]
    public void ManualClose_FreshRemoteRow_IsATargetAndNamesItsShutdownEvent()
    {
        Assert.True(DesktopManualClosePolicy.IsFreshTarget(Row, Now));
        // SameInstance ignores the machine name's case and the last-seen time but not the process
        // start time. A restarted process with the same pid therefore counts as a different
        // instance.
        Assert.True(DesktopManualClosePolicy.SameInstance(Row, Row with { MachineName = "pc-01", LastSeenUtc = Now }));
        Assert.False(DesktopManualClosePolicy.SameInstance(Row, Row with { ProcessStartedUtc = Now }));
        // "cancelled" ends a close request; "confirmed" does not.
        Assert.True(DesktopManualClosePolicy.IsTerminal("cancelled"));
        Assert.False(DesktopManualClosePolicy.IsTerminal("confirmed"));

        var started = new DateTime(2026, 12, 18, 9, 0, 0, DateTimeKind.Utc);
        // The global name embeds the module, the pid and the start time in UTC ticks. A local-kind
        // time throws, and so does the module "Other". The local name carries only the pid, and a
        // pid of 0 is out of range.
        Assert.Equal($@"Global\Minovel.eVAT.Desktop.MaintenanceShutdown.4242.{started.Ticks}",
            DesktopMaintenanceShutdownContract.GetGlobalEventName("eVAT", 4242, started));
        Assert.Equal(@"Local\Minovel.OS.Desktop.MaintenanceShutdown.4242", DesktopMaintenanceShutdownContract.GetEventName(4242));
        Assert.Throws<ArgumentException>(() => DesktopMaintenanceShutdownContract.GetGlobalEventName("eVAT", 4242, started.ToLocalTime()));
        Assert.Throws<ArgumentException>(() => DesktopMaintenanceShutdownContract.GetGlobalEventName("Other", 4242, started));
        Assert.Throws<ArgumentOutOfRangeException>(() => DesktopMaintenanceShutdownContract.GetEventName(0));
    }

    [Theory]
    [InlineData("local")]
    [InlineData("stale")]
    [InlineData("seen-50s-ago")]
    [InlineData("seen-in-future")]
    [InlineData("cannot-request")]
    [InlineData("no-session")]
    [InlineData("other-module")]
    [InlineData("short-hash")]
    [InlineData("non-hex-hash")]
    public void ManualClose_UnfitRow_IsNotATarget(string change)
    {
        // A row seen 50 seconds ago is not fresh, though the baseline 10 seconds passes. A
        // last-seen time in the future is refused, and so is any module other than the baseline's.
        // The hash must be exactly 64 hex characters: 63 fails, and 'g' is not hex.
        var row = change switch
        {
            "local" => Row with { IsLocal = true },
            "stale" => Row with { IsStale = true },
            "seen-50s-ago" => Row with { LastSeenUtc = Now.AddSeconds(-50) },
            "seen-in-future" => Row with { LastSeenUtc = Now.AddSeconds(1) },
            "cannot-request" => Row with { CanRequestManualClose = false },
            "no-session" => Row with { WindowsSessionId = null },
            "other-module" => Row with { Module = "scheduler" },
            "short-hash" => Row with { ExecutableSha256 = new string('a', 63) },
            _ => Row with { ExecutableSha256 = new string('g', 64) }
        };

        Assert.False(DesktopManualClosePolicy.IsFreshTarget(row, Now));
    }

    [Fact]
    public void LanDiscovery_CanonicalString_ListsFieldsInOrderWithUtcTimeAndNoSignature()
    {
        // The canonical string lists the fields in a fixed order, one per line, from the protocol
        // id to the algorithm. The signature is left out and a null nonce becomes empty. SignedAt
        // is converted to UTC in round-trip format, so 12:30 at +02:00 becomes 10:30 at +00:00.
        var response = new LanServerDiscoveryResponse
        {
            EnvironmentId = "env-1",
            ServerDisplayName = "SRV01",
            Endpoint = "https://srv01:48731",
            OsVersion = "1.4.0",
            CertificateThumbprint = "AB12",
            Nonce = null!,
            SignedAt = new DateTimeOffset(2026, 12, 18, 12, 30, 0, TimeSpan.FromHours(2)),
            Signature = "c2ln"
        };

        Assert.Equal(
            "ProtocolId=minovel-os-lan-discovery-v1\nEnvironmentId=env-1\nServerDisplayName=SRV01\nEndpoint=https://srv01:48731\n" +
            "OsVersion=1.4.0\nCertificateThumbprint=AB12\nNonce=\nSignedAt=2026-12-18T10:30:00.0000000+00:00\nSignatureAlgorithm=SHA256-RSA",
            LanServerDiscoveryCanonicalizer.CreateCanonicalString(response));
    }

    [Fact]
    public void WorkspaceAndBundle_DefaultPathsAndRequiredFiles()
    {
        // The default layout lists no shared data folders, and service-host local storage is
        // "_local" under the service data root. The offline bundle must equal the six online paths
        // followed by the SQL payload, in that order, because Assert.Equal compares sequences by
        // position.
        var layout = InstallationWorkspaceConventions.CreateDefaultLayout();
        var bundle = InstallerBundleLayout.DefaultEvatBundle();

        Assert.Equal(Path.Combine(InstallationWorkspaceConventions.SharedDataRootPath, "SupportCsomag"), InstallationWorkspaceConventions.SupportPackageDirectoryPath);
        Assert.Equal("Minovel", Path.GetFileName(layout.ProgramDataRootPath));
        Assert.Empty(layout.GetSharedDataDirectoryPaths());
        Assert.Equal(Path.Combine(InstallationWorkspaceConventions.ResolveServiceHostDataRootPath(), "_local"), InstallationWorkspaceConventions.ResolveServiceHostLocalStoragePath());
        Assert.Equal("Minovel OS", Path.GetFileName(InstallationWorkspaceConventions.ResolveServiceHostDataRootPath()));
        Assert.Equal(InstallerBundleUiMode.FullyEmbedded, bundle.UiMode);
        Assert.Equal(6, bundle.GetRequiredRelativePaths(InstallerBundlePackageKind.Online).Count);
        Assert.Equal(
            bundle.RequiredOnlineRelativePaths.Append(bundle.OfflineSqlPayloadRelativePath),
            bundle.GetRequiredRelativePaths(InstallerBundlePackageKind.Offline));
        Assert.Contains(bundle.OsMsiRelativePath, bundle.RequiredOnlineRelativePaths);
    }
}
