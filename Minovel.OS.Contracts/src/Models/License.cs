/*
 * License ties an id to a company and to entitlement names, valid from a start time.
 */
namespace Minovel.OS.Contracts.Models;

/// <summary>
/// Immutable license record.
/// </summary>
public sealed record License
{
    public string LicenseId { get; init; } = string.Empty;
    public string CompanyId { get; init; } = string.Empty;
    public IReadOnlyList<string> Entitlements { get; init; } = Array.Empty<string>();
    public DateTimeOffset ValidFrom { get; init; }
    /// <summary>
    /// Null leaves the end time unset.
    /// </summary>
    public DateTimeOffset? ValidUntil { get; init; }
}
