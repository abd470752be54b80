/*
 * Records one company's active flag, its last update time and optionally the user who made it.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

public sealed record CompanyEvatMembership
{
    public string CompanyId { get; init; } = string.Empty;
    public bool IsActive { get; init; }
    public DateTimeOffset UpdatedAtUtc { get; init; }
    public Guid? UpdatedByUserId { get; init; }
}
