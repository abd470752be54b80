using System.Diagnostics.CodeAnalysis;

namespace Minovel.OS.Contracts.Nyugtaguard;

public sealed record NyugtaguardCompanySettings
{
    /// <summary>
    /// Used as the record copy constructor, so every `with` expression passes through here. Any new
    /// property must be copied here or `with` resets it to its default. SetsRequiredMembers lets
    /// this compile without an initializer for CompanyDatabaseKey.
    /// </summary>
    [SetsRequiredMembers]
    private NyugtaguardCompanySettings(NyugtaguardCompanySettings original)
    {
        CompanyDatabaseKey = original.CompanyDatabaseKey;
        Environment = original.Environment;
        Enabled = original.Enabled;
        APNumbers = original.APNumbers;
        IntervalHours = original.IntervalHours;
        Revision = original.Revision;
        ApprovedByUserId = original.ApprovedByUserId;
        UpdatedAtUtc = original.UpdatedAtUtc;
        LegacyTransferEnabled = original.LegacyTransferEnabled;
    }

    public required string CompanyDatabaseKey { get; init; }

    public NyugtaguardNavEnvironment Environment { get; init; }

    public bool Enabled { get; init; }

    public IReadOnlyList<string> APNumbers { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Stays 24 when an initializer omits it.
    /// </summary>
    public int IntervalHours { get; init; } = 24;

    public long Revision { get; init; }

    public Guid ApprovedByUserId { get; init; }

    public DateTimeOffset? UpdatedAtUtc { get; init; }

    public bool LegacyTransferEnabled { get; init; }

    /// <summary>
    /// Computed, so it is not copied and is always false.
    /// </summary>
    public bool EReceiptTransferEnabled => false;
}

public sealed record NyugtaguardCompanyRequest(
    string CompanyDatabaseKey);

public sealed record NyugtaguardSaveRequest(
    NyugtaguardCompanySettings Settings);
