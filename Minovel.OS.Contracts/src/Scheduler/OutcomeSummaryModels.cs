using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// User-safe one-paragraph outcome summary rendered by the portal or tray UI.
/// Raw source identifiers belong on <see cref="ModuleOutcomeSummary"/>.
/// </summary>
public sealed record OutcomeSummaryEntry
{
    public required string RunId { get; init; }

    /// <summary>
    /// Without an explicit value this is the enum's zero member, so an unset entry still carries a
    /// category.
    /// </summary>
    public OutcomeSummaryCategory Category { get; init; }

    public string ShortTitle { get; init; } = string.Empty;

    public string ShortSummary { get; init; } = string.Empty;

    public bool HasMeaningfulChange { get; init; }

    /// <summary>
    /// Defaults to the zero DateTimeOffset when unset, so an unset time can be mistaken for a real
    /// one.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; }
}

/// <summary>
/// Structured per-module outcome with raw identifiers, notification category, and
/// an optional suggested tray notification kind.
/// </summary>
public sealed record ModuleOutcomeSummary
{
    public required string ModuleId { get; init; }

    public required string ScheduleId { get; init; }

    /// <summary>
    /// The background run identifier.
    /// </summary>
    public required string RunId { get; init; }

    /// <summary>
    /// The original run that was retried, or <c>null</c> for the initial attempt.
    /// </summary>
    public string? SourceRunId { get; init; }

    /// <summary>
    /// The run this attempt restarted from, if any.
    /// </summary>
    public string? RestartedFromSourceRunId { get; init; }

    /// <summary>
    /// 1-based attempt number in a retry chain (1 for the first attempt).
    /// </summary>
    public int AttemptNumber { get; init; }

    /// <summary>
    /// No default is given, so an instance built without setting this leaves it null even though
    /// the type is non-nullable.
    /// </summary>
    public string SourceStatus { get; init; }

    public OutcomeSummaryCategory OutcomeType { get; init; }

    public SchedulerNotificationSeverity Severity { get; init; }

    public string ShortTitle { get; init; } = string.Empty;

    public string ShortSummary { get; init; } = string.Empty;

    /// <summary>
    /// Kept separate from the category so a successful run can still be told apart when it brought
    /// new data.
    /// </summary>
    public bool HasMeaningfulChange { get; init; }

    /// <summary>
    /// Optional notification tray hint; the tray applies local notification preferences
    /// before showing a balloon.
    /// </summary>
    public TrayToastEventKind? SuggestedNotificationKind { get; init; }

    public DateTimeOffset OccurredAtUtc { get; init; }
}

/// <summary>
/// Outbound navigation intent for opening a registered module at a specific company
/// and context. Launch consumers resolve the module descriptor and apply company context
/// and exact-match requirements before navigating.
/// </summary>
public sealed record ModuleLaunchIntent
{
    public required string ModuleId { get; init; }

    /// <summary>
    /// Null leaves the company unspecified, so a launch consumer applies its own company context.
    /// </summary>
    public string? CompanyId { get; init; }

    public string? ScheduleId { get; init; }

    /// <summary>
    /// Optional deep-link path under the module root.
    /// </summary>
    public string? DeepLink { get; init; }

    /// <summary>
    /// When <c>true</c>, the launch request must target the same tenant, user, and
    /// company context the run was produced under. A mismatch must redirect to the
    /// current context instead of silently retargeting the launch.
    /// </summary>
    public bool RequireExactCompanyContext { get; init; }

    public string? NavigationSource { get; init; }

    /// <summary>
    /// Correlation identifier for analytics and deep-link attribution.
    /// </summary>
    public string? SourceReferenceId { get; init; }

    /// <summary>
    /// Without an explicit value this is the enum's zero member.
    /// </summary>
    public ModuleLaunchAction Action { get; init; }
}

/// <summary>
/// Per-event-kind notification preference rule. Rules pair with
/// <see cref="DefaultRules"/> and may be overridden per user or operator policy
/// before tray balloons are shown.
/// </summary>
public sealed record TrayToastEventRule
{
    /// <summary>
    /// Required, so every rule names its event kind; the defaults hold one rule per kind, which
    /// lets callers look a rule up by kind.
    /// </summary>
    public required TrayToastEventKind EventKind { get; init; }

    public bool ShouldNotify { get; init; }

    /// <summary>
    /// The reason text is user-facing and kept in Hungarian, matching the defaults below.
    /// </summary>
    public string Reason { get; init; } = string.Empty;

    /// <summary>
    /// Default notification rules: failures, partial success, meaningful new data,
    /// and suspended schedules notify.
    /// </summary>
    public static IReadOnlyList<TrayToastEventRule> DefaultRules { get; } =
    [
        new TrayToastEventRule
        {
            // Only these four kinds get a default rule, and all of them notify; a kind without a
            // rule here has no default entry at all.
            EventKind = TrayToastEventKind.RunFailed,
            ShouldNotify = true,
            Reason = "automatikus futás hibával zárult",
        },
        new TrayToastEventRule
        {
            EventKind = TrayToastEventKind.RunPartialSuccess,
            ShouldNotify = true,
            Reason = "automatikus futás részben sikerült",
        },
        new TrayToastEventRule
        {
            EventKind = TrayToastEventKind.RunNewMeaningfulData,
            ShouldNotify = true,
            Reason = "automatikus futás új, érdemi adatot hozott",
        },
        new TrayToastEventRule
        {
            EventKind = TrayToastEventKind.SchedulesSuspended,
            ShouldNotify = true,
            Reason = "automatikus frissítések szünetelnek vagy nem működnek",
        },
    ];
}
