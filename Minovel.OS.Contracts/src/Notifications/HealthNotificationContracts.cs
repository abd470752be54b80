/*
 * Defines incident state and source kind enums for health notifications; both are written to JSON
 * as member names and have pinned numbers.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Notifications;

[JsonConverter(typeof(JsonStringEnumConverter<NotificationIncidentState>))]
public enum NotificationIncidentState
{
    Active = 0,
    Resolved = 1
}

[JsonConverter(typeof(JsonStringEnumConverter<NotificationSourceKind>))]
public enum NotificationSourceKind
{
    Scheduler = 0,
    Host = 1,
    System = 2
}
