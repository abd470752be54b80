/*
 * Outcome for one company in an evat membership batch: success flag, active state, optional
 * company id and a message.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

public sealed record CompanyEvatMembershipBatchItem
{
    public Guid RegistryCompanyId { get; init; }
    public string? CompanyId { get; init; }
    public bool Success { get; init; }
    public bool IsActive { get; init; }
    public string Message { get; init; } = string.Empty;
}
