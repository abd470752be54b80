/*
 * Decides whether a task's request for an immediate run still awaits handling by comparing the
 * task's request timestamp with its latest run, and builds the trigger-source string that ties a
 * run to one such request.
 */
using System;

namespace Minovel.OS.Contracts.Scheduler;

public static class SchedulerImmediateRunPolicy
{
    public static bool IsPending(SchedulerTask task, SchedulerRun? latestRun)
    {
        if (task.ImmediateRunRequestedAtUtc is not { } requestedAt)
        {
            return false;
        }

        // Pending if no run exists, if the request is newer than the latest run, or if that run is
        // still queued or running under this request's own trigger source.
        return latestRun is null
            || requestedAt > latestRun.RequestedAtUtc
            || (latestRun.State
                is SchedulerRunState.Queued
                or SchedulerRunState.Running
                && string.Equals(latestRun.TriggerSource, TriggerSource(requestedAt), StringComparison.Ordinal));
    }

    /// <summary>
    /// The round-trip "O" format keeps the full offset and sub-second precision, so distinct
    /// request timestamps give distinct strings.
    /// </summary>
    public static string TriggerSource(DateTimeOffset requestedAt)
        => $"host-immediate:{requestedAt:O}";
}

public sealed record SchedulerRun
{
    public required string RunId { get; init; }

    public required string CapabilityId { get; init; }

    public required string TaskId { get; init; }

    public SchedulerRunState State { get; init; }

    public DateTimeOffset RequestedAtUtc { get; init; } = DateTimeOffset.UtcNow;

    public DateTimeOffset? StartedAtUtc { get; init; }

    public DateTimeOffset? CompletedAtUtc { get; init; }

    public string TriggerSource { get; init; } = string.Empty;

    public string CorrelationId { get; init; } = string.Empty;

    public string Summary { get; init; } = string.Empty;

    public string ErrorCode { get; init; } = string.Empty;
}
