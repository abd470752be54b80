/*
 * Notification carries severity, title, body, creation time, and an optional retention hint and
 * target module.
 */
namespace Minovel.OS.Contracts.Models;

public sealed record Notification
{
    public string NotificationId { get; init; } = string.Empty;
    public NotificationSeverity Severity { get; init; }
    public string Title { get; init; } = string.Empty;
    public string Body { get; init; } = string.Empty;
    /// <summary>
    /// This defaults to the current UTC time at construction.
    /// </summary>
    public DateTimeOffset CreatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
    public string? RetentionHint { get; init; }
    /// <summary>
    /// Null leaves the notification without a target module.
    /// </summary>
    public Modules.ModuleId? TargetModuleId { get; init; }
}
