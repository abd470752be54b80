namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// OS-internal handoff from the scheduler (or portal relay) to Evat for a deferred
/// child sync whose Minovel session/machine lease was unavailable at parent acceptance.
/// Contains no secrets; Evat resolves credentials when the session unlocks.
/// </summary>
public sealed record EvatSchedulerDeferredChildTicket
{
    /// <summary>
    /// Required, so every ticket ties the deferred child back to a background run.
    /// </summary>
    public required Guid BackgroundRunId { get; init; }

    /// <summary>
    /// Evat Minovel automatic-sync query identifier, e.g. <c>partners</c> or
    /// <c>employees</c>.
    /// </summary>
    public required string QueryType { get; init; }

    /// <summary>
    /// Canonical settlement period (<c>yyyy-MM</c>) for period-scoped child queries.
    /// </summary>
    public string? PeriodKey { get; init; }

    /// <summary>
    /// When <c>true</c>, the child must produce a digestible result or the parent
    /// program readiness check must block.
    /// </summary>
    public bool RequireDigestOutput { get; init; }
}
