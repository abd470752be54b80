/*
 * Holds the counts, issues, timing and per-APNumber continuation cursors from one download run for
 * a single company database, as an immutable record whose collections default to empty arrays so
 * readers need no null checks.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Nyugtaguard;

/// <summary>
/// Outcome of one download run scoped to a single company database.
/// </summary>
public sealed record NyugtaguardDownloadResult
{
    public required Guid RunId { get; init; }

    public required string CompanyDatabaseKey { get; init; }

    public NyugtaguardRunState State { get; init; }

    /// <summary>
    /// Defaults to an empty string when no summary is set.
    /// </summary>
    public string Summary { get; init; } = string.Empty;

    public int ArchivedResponses { get; init; }

    public int ArchivedFiles { get; init; }

    public int PreparedRows { get; init; }

    public int PreparedFiles { get; init; }

    public int PreparationIssueCount { get; init; }

    public int TransferredFiles { get; init; }

    public int InsertedRows { get; init; }

    public int AlreadyPresentFiles { get; init; }

    public int TransferIssueCount { get; init; }

    public IReadOnlyList<string> TransferIssues { get; init; } = Array.Empty<string>();

    public IReadOnlyList<NavOpgPreparationIssue> PreparationIssues { get; init; } =
        Array.Empty<NavOpgPreparationIssue>();

    public IReadOnlyList<NyugtaguardPreparationReportReference> PreparationReports { get; init; } =
        Array.Empty<NyugtaguardPreparationReportReference>();

    public DateTimeOffset StartedAtUtc { get; init; }

    public DateTimeOffset CompletedAtUtc { get; init; }

    public DateTimeOffset? RetryAfterUtc { get; init; }

    public NyugtaguardNavEnvironment Environment { get; init; }

    public long SettingsRevision { get; init; }

    /// <summary>
    /// Cursors that record, for each APNumber, the next file number to read and the end of its
    /// current snapshot.
    /// </summary>
    public IReadOnlyList<NyugtaguardContinuation> Continuations { get; init; } =
        Array.Empty<NyugtaguardContinuation>();

    public bool LegacyTransferEnabled { get; init; }
    /// <summary>
    /// Computed rather than stored, so it reads false on every instance and cannot be set with an
    /// initializer.
    /// </summary>
    public bool EReceiptTransferEnabled => false;
}
