namespace Minovel.OS.Contracts.Klienskapu;

/// <summary>
/// Response body wrapping the audit event list; required, so empty means no events rather than
/// missing.
/// </summary>
public sealed record KlienskapuEventListResponse
{
    public required IReadOnlyList<KlienskapuEventSummary> Events { get; init; }
}
