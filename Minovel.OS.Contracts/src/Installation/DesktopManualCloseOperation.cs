/*
 * Records for a manual close: a request naming the target and version, the tracked operation with
 * its state and expiry, and a directive citing it by id.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record DesktopManualClosePrepare(
    string TargetVersion,
    DesktopMaintenancePresence Target);

public sealed record DesktopManualCloseOperation(
    Guid OperationId,
    string TargetVersion,
    DesktopMaintenancePresence Target,
    Guid ObserverInstanceId,
    string State,
    DateTimeOffset ExpiresUtc,
    string Message);

public sealed record DesktopManualCloseDirective(Guid OperationId);
