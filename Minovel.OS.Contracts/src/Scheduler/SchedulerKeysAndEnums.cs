/*
 * Defines the scheduler's vocabulary: event type strings, approval metadata keys, a deferred
 * notification code, the identity of the corrected-downloads capability, and enums for launch
 * actions, severities, schedule status, outcome categories, notification preferences, toast
 * events, and task and run state. Enums with a generic JsonStringEnumConverter are written to JSON
 * by member name and pin their numbers. SchedulerEventSeverity and the last four enums have
 * neither, so their numbers follow declaration order.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// Every event type is dotted and starts with scheduler. The types fall into capability, task, run,
/// maintenance, notification, module and diag groups.
/// </summary>
public static class SchedulerEventTypes
{
    public const string CapabilityRegistered = "scheduler.capability.registered";

    public const string TaskCreated = "scheduler.task.created";
    public const string TaskUpdated = "scheduler.task.updated";
    public const string TaskEnabled = "scheduler.task.enabled";
    public const string TaskDisabled = "scheduler.task.disabled";

    public const string RunStarted = "scheduler.run.started";
    public const string RunCompleted = "scheduler.run.completed";
    public const string RunFailed = "scheduler.run.failed";
    public const string RunCancelled = "scheduler.run.cancelled";
    public const string RunStuck = "scheduler.run.stuck";

    public const string MaintenancePaused = "scheduler.maintenance.paused";
    public const string MaintenanceResumed = "scheduler.maintenance.resumed";

    public const string NotificationEmitted = "scheduler.notification.emitted";

    public const string ModuleOutcomeSummary = "scheduler.module.outcome-summary";

    public const string DiagScenarioExecuted = "scheduler.diag.scenario.executed";
}

public static class SchedulerApprovalMetadataKeys
{
    public const string ApprovedByUserId = "os.approval.userId";
    public const string ApprovedCompanyIds = "os.approval.companyIds";
}

public static class EvatSchedulerDeferredNotificationCodes
{
    public const string EnrichmentAdvisoryGap = "evat.enrichment-advisory-gap";
}

/// <summary>
/// Uses the same shape as NewsCapabilityContracts: CapabilityId and TaskId wrap the shared name in
/// the scheduler. and scheduler- prefixes, TaskDefinitionId adds -polling, and SourceCapabilityKey
/// starts with os.
/// </summary>
public static class CustomerPortalCorrectedDownloadsCapabilityContracts
{
    public const string CapabilityId = "scheduler.customer-portal-corrected-downloads";
    public const string TaskDefinitionId = "customer-portal-corrected-downloads-polling";
    public const string TaskId = "scheduler-customer-portal-corrected-downloads";
    public const string SourceCapabilityKey = "os.customer-portal.corrected-downloads";
    public const string DefaultDisplayName = "Javítások ellenőrzése";
    public const string DefaultDescription = "Beépített, system-owned ügyfélkapus javított mentés ellenőrzés.";
}

[JsonConverter(typeof(JsonStringEnumConverter<ModuleLaunchAction>))]
public enum ModuleLaunchAction
{
    Open = 0,
    Edit = 1,
    History = 2,
}

/// <summary>
/// Event severity has no Success level. SchedulerNotificationSeverity has one.
/// </summary>
public enum SchedulerEventSeverity
{
    Info,
    Warning,
    Error
}

/// <summary>
/// Member names are written to JSON as they stand, so renaming any of them changes stored or sent
/// text; the numbers 0 to 3 stay pinned.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<CentralScheduleStatus>))]
public enum CentralScheduleStatus
{
    Aktiv = 0,
    Szunetel = 1,
    Hibas = 2,
    FigyelmetIgenyel = 3,
}

[JsonConverter(typeof(JsonStringEnumConverter<OutcomeSummaryCategory>))]
public enum OutcomeSummaryCategory
{
    Sikeres = 0,
    SikeresNincsUjAdat = 1,
    ReszbenSikeres = 2,
    Sikertelen = 3,
    Megszakitva = 4,
    Kihagyva = 5,
    SzunetelNemFut = 6,
    Informacios = 7,
}

[JsonConverter(typeof(JsonStringEnumConverter<ScheduleNotificationPreference>))]
public enum ScheduleNotificationPreference
{
    CsakHiba = 0,
    HibaEsErdemiValtozas = 1,
    Kikapcsolva = 2,
}

[JsonConverter(typeof(JsonStringEnumConverter<TrayToastEventKind>))]
public enum TrayToastEventKind
{
    RunFailed = 0,
    RunPartialSuccess = 1,
    RunNewMeaningfulData = 2,
    SchedulesSuspended = 3
}

public enum SchedulerCapabilityAuthoringMode
{
    SystemOwnedOnly,
    UserManagedSupported
}

public enum SchedulerTaskOwnershipKind
{
    SystemOwned,
    UserManaged
}

public enum SchedulerTaskState
{
    /// <summary>
    /// Disabled is declared first, so it is both 0 and the default value of SchedulerTaskState.
    /// </summary>
    Disabled,
    Ready,
    Blocked
}

/// <summary>
/// Queued is 0 and therefore the default value. With no explicit numbers, inserting a member shifts
/// every later number.
/// </summary>
public enum SchedulerRunState
{
    Queued,
    Running,
    Succeeded,
    Failed,
    Skipped,
    Cancelled,
    Stuck
}
