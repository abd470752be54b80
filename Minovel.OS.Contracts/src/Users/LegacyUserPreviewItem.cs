/*
 * Immutable record holding one preview row: the source company and database, the account fields
 * read from the legacy data, suggested values, and a preview status with its conflict code and
 * message. Every property is init-only, so values are fixed once the object is built. Record
 * equality compares each property, but the module list is compared by reference.
 */
namespace Minovel.OS.Contracts.Users;

public sealed record LegacyUserPreviewItem
{
    public Guid CompanyId { get; init; }

    /// <summary>
    /// Text properties default to an empty string, so any that are left unset read as empty rather
    /// than null.
    /// </summary>
    public string SourceApp { get; init; } = string.Empty;

    public string CompanyNo { get; init; } = string.Empty;

    public string CompanyName { get; init; } = string.Empty;

    public string ServerName { get; init; } = string.Empty;

    public string DatabaseName { get; init; } = string.Empty;

    public string SourceProgram { get; init; } = string.Empty;

    /// <summary>
    /// This is nullable, so an absent value stays null instead of becoming 0.
    /// </summary>
    public int? KrUserId { get; init; }

    public int? KrUserGroupId { get; init; }

    public string KrUserName { get; init; } = string.Empty;

    public string UserProfile { get; init; } = string.Empty;

    public string AccountName { get; init; } = string.Empty;

    public bool HasLegacyPassword { get; init; }

    public DateTime? ValidTo { get; init; }

    public int? SecurityLevel { get; init; }

    public string Email { get; init; } = string.Empty;

    public string Mobile { get; init; } = string.Empty;

    public string SecurityCode { get; init; } = string.Empty;

    public DateTime? GeneratedAt { get; init; }

    public string SuggestedLogin { get; init; } = string.Empty;

    public string SuggestedDisplayName { get; init; } = string.Empty;

    public string SuggestedGreetingName { get; init; } = string.Empty;

    public string SuggestedCompanyAction { get; init; } = string.Empty;

    /// <summary>
    /// This defaults to a shared empty array, so it can be enumerated without a null check.
    /// </summary>
    public IReadOnlyList<string> SuggestedModuleCodes { get; init; } = Array.Empty<string>();

    public string PreviewStatus { get; init; } = string.Empty;

    public string ConflictCode { get; init; } = string.Empty;

    public string Message { get; init; } = string.Empty;
}
