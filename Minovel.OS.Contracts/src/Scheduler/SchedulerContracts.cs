using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// Immutable scheduler platform event delivered to any authorized OS module that subscribes to the scheduler SSE stream.
/// Scheduler has no knowledge of module names or module-specific payload schemas.
/// </summary>
public sealed record SchedulerEvent
{
    /// <summary>
    /// Platform-level event identifier. Modules can also embed their own business id inside <see cref="Payload"/>,
    /// but scheduler only depends on this stable envelope id.
    /// </summary>
    public string EventId { get; init; } = Guid.NewGuid().ToString("N");

    /// <summary>
    /// Envelope metadata describing the event. Scheduler treats it as opaque.
    /// </summary>
    public required SchedulerEventMetadata Metadata { get; init; }

    /// <summary>
    /// Module-specific JSON payload encoded as a string. Scheduler never inspects the schema; consumers must version it.
    /// </summary>
    public string Payload { get; init; } = "{}";
}

/// <summary>
/// Stable platform-level notification severity used by system notifications.
/// The enum is serialized as a string.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<SchedulerNotificationSeverity>))]
public enum SchedulerNotificationSeverity
{
    /// <summary>
    /// The enum is written as its member name, so renaming a member changes the wire value, while
    /// reordering the members does not.
    /// </summary>
    Info,
    Success,
    Warning,
    /// <summary>
    /// Only Warning and Error go beyond the default Info; a notification keeps Info unless the
    /// producer sets Severity.
    /// </summary>
    Error
}

/// <summary>
/// Platform notification shown in the system tray and notification centre.
/// Scheduler does not generate this payload today; producers publish already-formatted notifications.
/// </summary>
public sealed record SchedulerNotification
{
    /// <summary>
    /// Platform-level notification identifier generated when the producer omits it.
    /// </summary>
    public string NotificationId { get; init; } = Guid.NewGuid().ToString("N");

    /// <summary>
    /// Envelope metadata describing the notification's source. Scheduler does not interpret this value.
    /// </summary>
    public required SchedulerEventMetadata Metadata { get; init; }

    /// <summary>
    /// Severity chosen by the module; UI may use it for notification tone or icon selection.
    /// </summary>
    public SchedulerNotificationSeverity Severity { get; init; } = SchedulerNotificationSeverity.Info;

    /// <summary>
    /// User-visible short headline. Producers should avoid exposing secrets or unredacted customer data.
    /// </summary>
    public string Title { get; init; } = string.Empty;

    /// <summary>
    /// User-visible body text. Producers are responsible for localization and redaction.
    /// </summary>
    public string Body { get; init; } = string.Empty;

    /// <summary>
    /// Whether the notification was already acknowledged before being published to clients.
    /// </summary>
    public bool IsRead { get; init; }
}

/// <summary>
/// Agreed vocabulary for the <c>category</c> and <c>severity</c> fields of a
/// <c>PlatformEvent</c> published by the scheduler.
///
/// The scheduler emits events in two distinct shapes:
/// run-lifecycle events (one per <c>scheduler.run.*</c> lifecycle transition) and
/// module notifications (<c>scheduler.notification.emitted</c>). This class
/// is the one place that encodes that convention so every
/// call-site that builds a <c>PlatformEvent</c> and every
/// subscriber that filters on it agree on the same values.
///
/// The <c>severity</c> vocabulary is <see cref="SchedulerEventSeverity"/>, and the
/// <c>category</c> vocabulary is the constants declared here. A new value must
/// never be invented at a call site.
/// </summary>
public static class SchedulerEventConventions
{
    /// <summary>
    /// Source recorded on every <c>PlatformEvent</c> the scheduler
    /// publishes through the event broker.
    /// </summary>
    public const string Source = "Minovel.OS.Scheduler";

    /// <summary>
    /// Category stamped on run-lifecycle events
    /// (<c>scheduler.run.started</c>, <c>scheduler.run.succeeded</c>,
    /// <c>scheduler.run.failed</c>, <c>scheduler.run.cancelled</c>).
    /// </summary>
    public const string RunLifecycleCategory = "scheduler.run.lifecycle";

    /// <summary>
    /// Category stamped on module notifications (<c>scheduler.notification.emitted</c>).
    /// </summary>
    public const string NotificationCategory = "scheduler.notification";

    /// <summary>
    /// Additive versioning marker carried on every scheduler event
    /// <c>Payload</c> per the platform event envelope forward-compat policy
    /// (plugin development guide → Forward-compatibility for additive event payloads).
    ///
    /// The scheduler's run-lifecycle and notification payloads are
    /// positional records today, so there is no discriminator to bump and
    /// existing fields are never renamed or repurposed. Version <c>1</c> is
    /// the baseline every consumer written before this marker still parses;
    /// a future payload change that re-numbers or repurposes a field is
    /// exactly what must increment this constant instead of silently
    /// reshaping the envelope.
    /// </summary>
    public const int CurrentPayloadVersion = 1;

    /// <summary>
    /// Maps a <c>scheduler.*</c> event type to its <see cref="NotificationCategory"/>
    /// or <see cref="RunLifecycleCategory"/>.
    ///
    /// Only <c>scheduler.notification.emitted</c> maps to the notification category;
    /// every other event type is treated as a run-lifecycle event.
    /// </summary>
    public static string ResolveCategory(string eventType) =>
        string.Equals(eventType, "scheduler.notification.emitted", StringComparison.Ordinal)
            ? NotificationCategory
            : RunLifecycleCategory;

    /// <summary>
    /// Maps a <c>scheduler.*</c> event type to its platform
    /// <see cref="SchedulerEventSeverity"/> value.
    ///
    /// <c>scheduler.notification.emitted</c> is intentionally
    /// <c>Info</c>: a notification's real severity is carried on the
    /// notification payload (<see cref="SchedulerNotification.Severity"/>)
    /// and inside the forwarded SSE event, not in this envelope field.
    /// </summary>
    public static SchedulerEventSeverity ResolveSeverity(string eventType) =>
        eventType switch
        {
            "scheduler.run.failed" => SchedulerEventSeverity.Error,
            "scheduler.run.cancelled" => SchedulerEventSeverity.Warning,
            _ => SchedulerEventSeverity.Info
        };

    /// <summary>
    /// Whether a <c>scheduler.*</c> event type should also drive the inbox
    /// (<c>PlatformNotification</c>) path, in addition to its
    /// <c>PlatformEvent</c> lifecycle row.
    ///
    /// Only <c>scheduler.run.failed</c> qualifies. Promoting a failed run to a
    /// notification is what makes scheduler failures user-visible. It deliberately
    /// does NOT fan out for <c>succeeded</c> or <c>cancelled</c> runs, which stay
    /// lifecycle-only so the inbox is not flooded on every healthy tick.
    /// </summary>
    public static bool IsNotificationEligible(string eventType) =>
        string.Equals(eventType, "scheduler.run.failed", StringComparison.Ordinal);
}
