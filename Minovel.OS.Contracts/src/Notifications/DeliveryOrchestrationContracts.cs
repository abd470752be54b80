/*
 * Defines how a notification is delivered: a delivery hint, a delivery state, a destination and an
 * importance. Each enum carries a generic JsonStringEnumConverter, so JSON holds member names. The
 * explicit numbers keep stored or cast values stable.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Notifications;

[JsonConverter(typeof(JsonStringEnumConverter<DeliveryHint>))]
public enum DeliveryHint
{
    InboxOnly = 0,
    InboxAndTray = 1,
    HighlightedToast = 2
}

[JsonConverter(typeof(JsonStringEnumConverter<NotificationDeliveryState>))]
public enum NotificationDeliveryState
{
    Created = 0,
    Queued = 1,
    Displayed = 2,
    Acknowledged = 3,
    Expired = 4
}

[JsonConverter(typeof(JsonStringEnumConverter<NotificationDestination>))]
public enum NotificationDestination
{
    Inbox = 0,
    Tray = 1,
    Toast = 2
}

[JsonConverter(typeof(JsonStringEnumConverter<NotificationImportance>))]
public enum NotificationImportance
{
    Low = 0,
    Normal = 1,
    High = 2,
    Critical = 3
}

/// <summary>
/// The value is the member name spelled out, so it compares as a plain string.
/// </summary>
public static class NotificationPresentationHints
{
    public const string MustDeliverUntilAcknowledged = "MustDeliverUntilAcknowledged";
}
