/*
 * Names a prerequisite task; the successful-run and not-running requirements both default to true.
 */
namespace Minovel.OS.Contracts.Scheduler;

public sealed record SchedulerTaskPrerequisite
{
    public required string TaskId { get; init; }

    public bool RequireSuccessfulRun { get; init; } = true;

    public bool RequireNotRunning { get; init; } = true;
}
