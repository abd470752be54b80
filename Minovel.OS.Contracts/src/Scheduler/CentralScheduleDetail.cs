/*
 * Holds the detail view of one central schedule as an immutable record that only carries values
 * and derives nothing, so every label and state is whatever its producer set.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Scheduler;

public sealed record CentralScheduleDetail
{
    public required string ScheduleId { get; init; }
    public string CapabilityId { get; init; } = string.Empty;
    public required string ModuleId { get; init; }
    public string ModuleDisplayName { get; init; } = string.Empty;
    public string CompanyId { get; init; } = string.Empty;
    public string CompanyName { get; init; } = string.Empty;
    public string FrequencyLabel { get; init; } = string.Empty;
    public string PeriodBehaviorLabel { get; init; } = string.Empty;
    public DateTimeOffset? NextRunAtUtc { get; init; }
    public IReadOnlyList<OutcomeSummaryEntry> RecentOutcomes { get; init; } = [];
    public ScheduleNotificationPreference NotificationPreference { get; init; }
    public string SchedulerHostState { get; init; } = string.Empty;
    /// <summary>
    /// With no initializer, Description is null unless set, unlike the empty-string defaults above.
    /// </summary>
    public string Description { get; init; }
}
