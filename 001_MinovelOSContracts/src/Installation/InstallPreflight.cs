using System;
using System.Collections.Generic;
using System.Linq;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Результат ранней проверки на выбранной машине до изменения состояния.
/// </summary>
public sealed record InstallPreflightResult(IReadOnlyList<InstallPreflightCheck> Checks)
{
    /// <summary>
    /// Skipped checks count as success, and an empty list of checks also succeeds.
    /// </summary>
    public bool Succeeded => Checks.All(check => check.Status != InstallPreflightCheckStatus.Failed);
}

public sealed record InstallPreflightCheck
{
    public required InstallationPortPurpose Purpose { get; init; }
    /// <summary>
    /// Nullable because a check can concern a purpose whose port was never specified.
    /// </summary>
    public int? Port { get; init; }
    public required InstallPreflightCheckStatus Status { get; init; }
    public required string Code { get; init; }
    public required string Message { get; init; }

    public static InstallPreflightCheck Passed(
        InstallationPortPurpose purpose,
        int? port,
        string code,
        string message) =>
        new()
        {
            Purpose = purpose, Port = port, Status = InstallPreflightCheckStatus.Passed,
            Code = code, Message = message
        };

    public static InstallPreflightCheck Skipped(
        InstallationPortPurpose purpose,
        int? port,
        string code,
        string message) =>
        new()
        {
            Purpose = purpose, Port = port, Status = InstallPreflightCheckStatus.Skipped,
            Code = code, Message = message
        };

    public static InstallPreflightCheck Failed(
        InstallationPortPurpose purpose,
        int? port,
        string code,
        string message) =>
        new()
        {
            Purpose = purpose, Port = port, Status = InstallPreflightCheckStatus.Failed,
            Code = code, Message = message
        };
}

/// <summary>
/// Кандидаты ищутся без диапазонов и волатильного состояния между повторными запусками.
/// </summary>
public sealed record InstallPortFallbackPolicy
{
    public int Step { get; init; } = 1;
    public int MaxAutomaticAttempts { get; init; } = 10;
    public string ExhaustedSetupLevel { get; init; } = "advanced";

    /// <summary>
    /// Valid attempts run from 1 to MaxAutomaticAttempts, and anything else throws. Example: port
    /// 8080, step 1, attempt 3 gives 8083. No upper bound on the port is applied here.
    /// </summary>
    public int GetCandidatePort(int initialPort, int attempt)
    {
        if (attempt < 1 || attempt > MaxAutomaticAttempts)
        {
            throw new ArgumentOutOfRangeException(nameof(attempt));
        }

        return initialPort + (attempt * Step);
    }

    public int GetCandidatePort(int initialPort, int attempt, InstallationPortPurpose purpose)
    {
        // Called only to reuse the range check on attempt, and its result is discarded.
        GetCandidatePort(initialPort, attempt);
        var candidate = initialPort;
        // Each step may skip 1434 for SQL Server, so later candidates shift by one step. Example:
        // 1430 with step 1 gives 1435 at attempt 4.
        for (var index = 0; index < attempt; index++)
        {
            candidate += Step;
            // Порт 1434 для SQL Server пропускается без расширения MaxAutomaticAttempts.
            if (purpose == InstallationPortPurpose.SqlServer && candidate == 1434)
            {
                // Only one step is skipped, and the new candidate is not checked against 1434
                // again.
                candidate += Step;
            }
        }

        return candidate;
    }
}
