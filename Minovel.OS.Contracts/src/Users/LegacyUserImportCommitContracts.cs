/*
 * Data shapes for committing a legacy user import: the request carries previewed items, the
 * actor's display name and a review flag, and the response returns run totals plus one result
 * record per item. All three are immutable records set through init accessors, with collections
 * and strings defaulting to empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Users;

public sealed record LegacyUserImportCommitRequest
{
    public IReadOnlyList<LegacyUserPreviewItem> Items { get; init; } = Array.Empty<LegacyUserPreviewItem>();
    public string ActorDisplayName { get; init; } = string.Empty;
    public bool AllowNeedsReview { get; init; }
}

public sealed record LegacyUserImportCommitResponse
{
    /// <summary>
    /// Guid.Empty stands when no run identifier is assigned.
    /// </summary>
    public Guid ImportRunId { get; init; } = Guid.Empty;
    /// <summary>
    /// The default is evaluated as each instance is created, so an unset response carries its
    /// construction time.
    /// </summary>
    public DateTimeOffset GeneratedAtUtc { get; init; } = DateTimeOffset.UtcNow;
    public int RequestedCount { get; init; }
    public int ImportedCount { get; init; }
    public int CreatedUserCount { get; init; }
    public int MergedUserCount { get; init; }
    public int LinkedCompanyCount { get; init; }
    public int LinkedModuleCount { get; init; }
    public int SkippedCount { get; init; }
    public int FailedCount { get; init; }
    public IReadOnlyList<LegacyUserImportCommitResult> Results { get; init; } = Array.Empty<LegacyUserImportCommitResult>();
}

public sealed record LegacyUserImportCommitResult
{
    public string Status { get; init; } = string.Empty;
    public string Message { get; init; } = string.Empty;
    /// <summary>
    /// Stays null when no user identifier is given, as KrUserId does.
    /// </summary>
    public Guid? UserId { get; init; }
    public string Login { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public string GreetingName { get; init; } = string.Empty;
    public string SourceApp { get; init; } = string.Empty;
    public string CompanyNo { get; init; } = string.Empty;
    public string CompanyName { get; init; } = string.Empty;
    public int? KrUserId { get; init; }
    public bool CreatedUser { get; init; }
    public bool LinkedCompany { get; init; }
    public int LinkedModuleCount { get; init; }
}
