/*
 * Preflight succeeds when no check failed, so Skipped checks and an empty list both count as
 * success.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallPreflightResult(IReadOnlyList<InstallPreflightCheck> Checks)
{
    public bool Succeeded => Checks.All(check => check.Status != InstallPreflightCheckStatus.Failed);
}
