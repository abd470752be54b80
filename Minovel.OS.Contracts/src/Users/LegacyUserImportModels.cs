/*
 * Init-only records carry a legacy user import preview: a request with scan limits and filters,
 * and a response holding per-company scan results, preview users and summary counts. They only
 * hold data; nothing here fills the counts or ties them to the lists.
 */
namespace Minovel.OS.Contracts.Users;

public sealed record LegacyUserImportPreviewRequest
{
    /// <summary>
    /// Defaults to 1000; nothing here checks its range.
    /// </summary>
    public int MaxUsersPerCompany { get; init; } = 1000;
    public bool IncludeSchemaDiscovery { get; init; } = true;
    /// <summary>
    /// Starts empty rather than null, so it can be enumerated without a null check.
    /// </summary>
    public IReadOnlyList<Guid> CompanyIds { get; init; } = Array.Empty<Guid>();
    public IReadOnlyList<string> SourceApps { get; init; } = ["kontir", "naplo"];
}

public sealed record LegacyUserImportPreviewResponse
{
    /// <summary>
    /// The initializer runs for each instance, so a response is stamped with its creation time
    /// unless a value is set.
    /// </summary>
    public DateTimeOffset GeneratedAtUtc { get; init; } = DateTimeOffset.UtcNow;
    public IReadOnlyList<LegacyUserCompanyScanResult> CompanyResults { get; init; } = Array.Empty<LegacyUserCompanyScanResult>();
    public IReadOnlyList<LegacyUserPreviewItem> Users { get; init; } = Array.Empty<LegacyUserPreviewItem>();
    public int ScannedCompanyCount { get; init; }
    public int FailedCompanyCount { get; init; }
    public int TotalUserCount { get; init; }
    public int NewUserCandidateCount { get; init; }
    public int MergeCandidateCount { get; init; }
    public int NeedsReviewCount { get; init; }
    public int SkippedUserCount { get; init; }
}

public sealed record LegacyUserCompanyScanResult
{
    public Guid CompanyId { get; init; }
    public string SourceApp { get; init; } = string.Empty;
    public string CompanyNo { get; init; } = string.Empty;
    public string CompanyName { get; init; } = string.Empty;
    /// <summary>
    /// Unlike the other strings, ServerName and DatabaseName have no default and stay null unless
    /// set.
    /// </summary>
    public string ServerName { get; init; }
    public string DatabaseName { get; init; }
    public bool IsSuccess { get; init; }
    public bool HasKrUserTable { get; init; }
    public int UserCount { get; init; }
    public IReadOnlyList<string> RelatedTables { get; init; } = Array.Empty<string>();
    public string ErrorCode { get; init; } = string.Empty;
    public string Message { get; init; } = string.Empty;
}
