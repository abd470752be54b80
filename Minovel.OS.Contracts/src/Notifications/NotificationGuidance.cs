namespace Minovel.OS.Contracts.Notifications;

/// <summary>
/// Optional status guidance copy for operator decisions, attached to a notification or a
/// scheduler run result.
/// </summary>
public sealed record NotificationGuidance;
