/*
 * An immutable record holding a work assignment's admin data, run status, timing and permissions
 * in one object for a client to display. Each field is set by whoever builds it. Only the run hint
 * is computed. Both status enums come with separate text labels.
 */
using Minovel.OS.Contracts.Scheduler;

namespace Minovel.OS.Contracts.Assistant;

/// <summary>Admin megbízás projekció MAUI (vagy későbbi kliens) számára.</summary>
public sealed record WorkAssignmentProjection
{
    /// <summary>
    /// Defaults to the shared workbench descriptor, the one mode whose CanExecuteWork is true.
    /// </summary>
    public AssistantModeDescriptor Mode { get; init; } = AssistantModeDescriptors.Workbench;

    public required string AssignmentId { get; init; }

    public string AssistantRole { get; init; } = "Könyvelő Asszisztens";

    /// <summary>
    /// The default worker id and the default role text are separate initializers. Overriding one
    /// leaves the other at its default.
    /// </summary>
    public string WorkerId { get; init; } = "minovel.worker.accountant";

    /// <summary>Üres string = inline assignment, nem named pattern.</summary>
    public string WorkPatternId { get; init; } = string.Empty;

    public required string CapabilityId { get; init; }

    public string ModuleId { get; init; } = string.Empty;

    public required string Title { get; init; }

    public string ScopeSummary { get; init; } = string.Empty;

    public string FrequencySummary { get; init; } = string.Empty;

    public string PeriodSummary { get; init; } = string.Empty;

    /// <summary>Szervezeti/admin állapot. Nem execution state.</summary>
    public WorkAssignmentLifecycleStatus LifecycleStatus { get; init; }

    /// <summary>Aktuális futási állapot.</summary>
    public WorkExecutionStatus CurrentWorkStatus { get; init; }

    /// <summary>
    /// The labels are not derived from LifecycleStatus or CurrentWorkStatus here. A producer that
    /// changes a status must set its label as well, or the label stays empty.
    /// </summary>
    public string LifecycleStatusLabel { get; init; } = string.Empty;

    public string CurrentWorkStatusLabel { get; init; } = string.Empty;

    /// <summary>
    /// These timestamps are nullable and stay null unless set.
    /// </summary>
    public DateTimeOffset? NextWorkAtUtc { get; init; }

    public DateTimeOffset? LastWorkAtUtc { get; init; }

    public DateTimeOffset? LastSuccessfulWorkAtUtc { get; init; }

    public string LastReportSummary { get; init; } = string.Empty;

    public DateTimeOffset? LastVerifiedAtUtc { get; init; }

    public string NextExpectedEvent { get; init; } = string.Empty;

    public ScheduleNotificationPreference NotificationPreference { get; init; }

    public string NotificationPreferenceLabel { get; init; } = string.Empty;

    public string CompanyId { get; init; } = string.Empty;

    public string CompanyName { get; init; } = string.Empty;

    public string CreatedBy { get; init; } = string.Empty;

    public string LastModifiedBy { get; init; } = string.Empty;

    /// <summary>
    /// These permission flags default to false, so a projection allows no edit, pause, reactivate
    /// or close unless the builder sets each flag.
    /// </summary>
    public bool CanEdit { get; init; }

    public bool CanPause { get; init; }

    public bool CanReactivate { get; init; }

    public bool CanClose { get; init; }

    /// <summary>Kézi futtatási jog ebben a kontextusban.</summary>
    public bool CanRunInCurrentContext { get; init; } = true;

    /// <summary>Magyar indoklás, ha nem futtatható (pl. cég szükséges).</summary>
    public string RunUnavailableReason { get; init; } = string.Empty;

    /// <summary>Itt és most azonnal futtatható a megbízás.</summary>
    public bool CanRunNow => CanRunInCurrentContext;

    /// <summary>
    /// When running is allowed the hint is a fixed Hungarian sentence. Otherwise it is
    /// RunUnavailableReason as given, which is an empty string unless the producer supplied a
    /// reason.
    /// </summary>
    public string RunActionHint => CanRunNow
        ? "A megbízás kézi futtatása."
        : RunUnavailableReason;

    /// <summary>Opcionális mély hivatkozás (pl. futási állapotra nyitáshoz).</summary>
    public string DeepLink { get; init; } = string.Empty;
}
