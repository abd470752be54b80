/*
 * Holds category keys and enums for in-app notifications: severity, scope and preference level.
 * Each enum is serialized by member name.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Notifications;

public static class NotificationCategories
{
    public const string News = "news";
    public const string Scheduler = "scheduler";
    public const string BackgroundJob = "background-job";
    public const string DomainOutcome = "domain-outcome";
    public const string Klienskapu = "klienskapu";
}

/// <summary>
/// Unlike NotificationSeverity in the Models namespace, this enum adds Success at 1. Warning is
/// therefore 2 here but 1 there, so converting between the two types by number misaligns them.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<NotificationSeverity>))]
public enum NotificationSeverity
{
    Info = 0,
    Success = 1,
    Warning = 2,
    Error = 3
}

[JsonConverter(typeof(JsonStringEnumConverter<NotificationScope>))]
public enum NotificationScope
{
    Company = 0,
    User = 1,
    System = 2
}

[JsonConverter(typeof(JsonStringEnumConverter<NotificationPreferenceLevel>))]
public enum NotificationPreferenceLevel
{
    Off = 0,
    ErrorsOnly = 1,
    ErrorsAndWarnings = 2,
    AllResults = 3
}
