/*
 * Immutable description of a scheduled task, with defaults that make a newly created task enabled,
 * ready and user-managed, with no targets.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Scheduler;

public sealed record SchedulerTask
{
    public required string TaskId { get; init; }

    public required string CapabilityId { get; init; }

    public required string TaskDefinitionId { get; init; }

    public required string DisplayName { get; init; }

    public string Description { get; init; } = string.Empty;

    public SchedulerTaskOwnershipKind Ownership { get; init; } = SchedulerTaskOwnershipKind.UserManaged;

    public SchedulerTaskManagementPolicy ManagementPolicy { get; init; } = SchedulerTaskManagementPolicy.UserManaged;

    /// <summary>
    /// Defaults to an empty array, so readers can enumerate without a null check.
    /// </summary>
    public IReadOnlyList<SchedulerTaskTarget> Targets { get; init; } = Array.Empty<SchedulerTaskTarget>();

    public bool IsEnabled { get; init; } = true;

    public SchedulerTaskState State { get; init; } = SchedulerTaskState.Ready;

    public SchedulerTaskPrerequisite Prerequisite { get; init; }

    public string? ScheduleDefinition { get; init; }

    /// <summary>
    /// Null means no immediate run was requested; SchedulerImmediateRunPolicy.IsPending then
    /// returns false.
    /// </summary>
    public DateTimeOffset? ImmediateRunRequestedAtUtc { get; init; }

    public ScheduleNotificationPreference NotificationPreference { get; init; }

    /// <summary>
    /// Both timestamps default to the time the record is built, unless the initializer sets them.
    /// </summary>
    public DateTimeOffset CreatedAtUtc { get; init; } = DateTimeOffset.UtcNow;

    public DateTimeOffset UpdatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
