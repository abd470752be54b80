/*
 * Health reports an overall status alongside a list of named checks, each with its own status.
 */
namespace Minovel.OS.Contracts.Models;

public sealed record HealthCheck
{
    public string Name { get; init; } = string.Empty;
    public HealthStatus Status { get; init; }
    public string? Description { get; init; }
}

public sealed record Health
{
    public HealthStatus Status { get; init; }
    /// <summary>
    /// This defaults to an empty array, so an unset list reads as empty.
    /// </summary>
    public IReadOnlyList<HealthCheck> Checks { get; init; } = Array.Empty<HealthCheck>();
    /// <summary>
    /// This is stamped at construction unless set.
    /// </summary>
    public DateTimeOffset TimestampUtc { get; init; } = DateTimeOffset.UtcNow;
}
