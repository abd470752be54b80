/*
 * Holds per-company Nyugtaguard settings, with request records that carry a company key or
 * settings to save.
 */
namespace Minovel.OS.Contracts.Nyugtaguard;

public sealed record NyugtaguardCompanySettings
{
    public required string CompanyDatabaseKey { get; init; }

    public NyugtaguardNavEnvironment Environment { get; init; }

    public bool Enabled { get; init; }

    public IReadOnlyList<string> APNumbers { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Defaults to 24 when the initializer omits it.
    /// </summary>
    public int IntervalHours { get; init; } = 24;

    public long Revision { get; init; }

    public Guid ApprovedByUserId { get; init; }

    public DateTimeOffset? UpdatedAtUtc { get; init; }

    public bool LegacyTransferEnabled { get; init; }

    /// <summary>
    /// Fixed to false, unlike LegacyTransferEnabled, which callers can set.
    /// </summary>
    public bool EReceiptTransferEnabled => false;
}

public sealed record NyugtaguardCompanyRequest(
    string CompanyDatabaseKey);

public sealed record NyugtaguardSaveRequest(
    NyugtaguardCompanySettings Settings);
