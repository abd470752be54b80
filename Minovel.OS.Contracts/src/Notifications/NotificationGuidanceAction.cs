namespace Minovel.OS.Contracts.Notifications;

/// <summary>
/// Lightweight guidance action attached to a notification.
/// </summary>
public sealed record NotificationGuidanceAction
{
    public required string Label { get; init; }

    public required string Description { get; init; }

    /// <summary>
    /// Optional, unlike Label and Description, which must be set at initialization.
    /// </summary>
    public string? ActionKind { get; init; }

    public string? ActionTarget { get; init; }
}
