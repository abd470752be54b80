/*
 * Immutable record shapes for notification delivery transition outcomes, unread counts and
 * per-user preferences; the upsert request carries the same user, scope, level and hint fields as
 * a stored preference but no id or timestamp.
 */
namespace Minovel.OS.Contracts.Notifications;

public sealed record NotificationDeliveryTransitionResult
{
    public bool Succeeded { get; init; }

    public NotificationDeliveryState DeliveryState { get; init; }

    public string? Reason { get; init; }
}

public sealed record NotificationUnreadCountResult
{
    public int Count { get; init; }
}

public sealed record NotificationPreference
{
    public required string PreferenceId { get; init; }

    public required string UserId { get; init; }

    public string? ModuleId { get; init; }

    public string? CapabilityId { get; init; }

    /// <summary>
    /// Falls back to AllResults when unset, the same default the upsert request uses.
    /// </summary>
    public NotificationPreferenceLevel Level { get; init; } = NotificationPreferenceLevel.AllResults;

    public DeliveryHint DeliveryHint { get; init; }

    /// <summary>
    /// Takes the current UTC time when the record is constructed, unless an initializer supplies a
    /// value.
    /// </summary>
    public DateTimeOffset UpdatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

public sealed record NotificationPreferenceQuery
{
    public string? UserId { get; init; }

    public string? ModuleId { get; init; }

    public string? CapabilityId { get; init; }
}

public sealed record NotificationPreferenceUpsertRequest
{
    public required string UserId { get; init; }

    public string? ModuleId { get; init; }

    public string? CapabilityId { get; init; }

    public NotificationPreferenceLevel Level { get; init; } = NotificationPreferenceLevel.AllResults;

    public DeliveryHint DeliveryHint { get; init; }
}
