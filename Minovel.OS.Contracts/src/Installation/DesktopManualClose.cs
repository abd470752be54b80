/*
 * Decides which remote running copies may be asked to close by hand: a presence row must pass the
 * freshness test, two rows describe one copy only when all identity fields agree, and claim and
 * proof records link through ClaimId.
 */
using System;
using System.Linq;

namespace Minovel.OS.Contracts.Installation;

public static class DesktopManualClosePolicy
{
    public const string ObserverArgument = "--manual-update-close-observer";

    public static readonly TimeSpan MaximumPresenceAge = TimeSpan.FromSeconds(45);
    public static readonly TimeSpan PreparedLifetime = TimeSpan.FromMinutes(2);
    public static readonly TimeSpan ConfirmedLifetime = TimeSpan.FromMinutes(3);
    public static readonly TimeSpan GracefulWait = TimeSpan.FromSeconds(120);

    /// <summary>
    /// Every identity field must match, so a restarted process with a new ProcessId or start time
    /// counts as a different copy; only the machine name ignores case.
    /// </summary>
    public static bool SameInstance(
        DesktopMaintenancePresence a,
        DesktopMaintenancePresence b)
        => a.DeviceId == b.DeviceId
           && a.InstanceId == b.InstanceId
           && a.Module == b.Module
           && a.ProcessId == b.ProcessId
           && a.ProcessStartedUtc == b.ProcessStartedUtc
           && a.WindowsSessionId == b.WindowsSessionId
           && a.RuntimeVersion == b.RuntimeVersion
           && a.ExecutableSha256 == b.ExecutableSha256
           && a.CanRequestManualClose == b.CanRequestManualClose
           && a.CanObserveManualClose == b.CanObserveManualClose
           && string.Equals(a.MachineName, b.MachineName, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Rows dated after now fail; otherwise the age must be at most 45 seconds, so a row last seen
    /// 50 seconds ago is rejected. The hash must be exactly 64 hex characters.
    /// </summary>
    public static bool IsFreshTarget(
        DesktopMaintenancePresence row,
        DateTimeOffset now)
        => !row.IsLocal
           && !row.IsStale
           && row.DeviceId != Guid.Empty
           && row.InstanceId != Guid.Empty
           && row.CanRequestManualClose
           && row.WindowsSessionId is >= 0
           && row.ProcessId > 0
           && row.ProcessStartedUtc.Year >= 2000
           && row.LastSeenUtc <= now
           && now - row.LastSeenUtc <= MaximumPresenceAge
           && row.Module is "os" or "evat"
           && row.ExecutableSha256 is { Length: 64 }
              && row.ExecutableSha256.All(Uri.IsHexDigit);

    /// <summary>
    /// Any state outside these five, including an unknown string, is treated as not final.
    /// </summary>
    public static bool IsTerminal(string state)
        => state is "closed" or "blocked" or "failed"
            or "expired" or "cancelled";
}

public sealed record DesktopManualCloseClaim(
    Guid ClaimId,
    DesktopManualCloseOperation Operation,
    DesktopMaintenancePresence Observer);

public sealed record DesktopManualCloseProof(
    Guid ClaimId,
    bool TargetExited,
    bool RemainingBlockers);
