/*
 * Records for filtering notification reads, applying one change to a set of notifications, and
 * leasing a notification's delivery to a client. A claim request names a notification and client,
 * its result may carry a ClaimId, and a transition request requires that ClaimId alongside the
 * notification.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Notifications;

public sealed record NotificationReadQuery
{
    public string? NotificationId { get; init; }
    public Guid? ReaderUserId { get; init; }
    public DateTimeOffset? SinceUtc { get; init; }
    public NotificationSeverity? Severity { get; init; }
    public string? Category { get; init; }
    public string? SourceCapabilityKey { get; init; }
    public string? ModuleId { get; init; }
    public string? CompanyId { get; init; }
    public string? UserId { get; init; }
    public string? TargetModuleId { get; init; }
    public string? Destination { get; init; }
    public bool? IsRead { get; init; }
    public string? IncidentKey { get; init; }
    public NotificationDeliveryState? DeliveryState { get; init; }
    /// <summary>
    /// Defaults to 100 when unset, while every other filter starts as null.
    /// </summary>
    public int Limit { get; init; } = 100;
}

public sealed record NotificationPersonalReadState(
    Guid UserId,
    bool IsRead,
    DateTimeOffset UpdatedUtc);

public sealed record NotificationMutationRequest
{
    /// <summary>
    /// Starts as an empty array rather than null, so it can be enumerated without a null check.
    /// </summary>
    public IReadOnlyList<string> NotificationIds { get; init; } = Array.Empty<string>();
    public NotificationReadQuery? Query { get; init; }
}

public sealed record NotificationDeliveryClaimRequest
{
    public required string NotificationId { get; init; }
    public required string ClientId { get; init; }
    /// <summary>
    /// Lease length in seconds, 30 unless set.
    /// </summary>
    public int LeaseSeconds { get; init; } = 30;
}

public sealed record NotificationDeliveryClaimResult
{
    public bool Succeeded { get; init; }
    public string? ClaimId { get; init; }
    public NotificationDeliveryState DeliveryState { get; init; }
    public string? Reason { get; init; }
}

public sealed record NotificationDeliveryTransitionRequest
{
    public required string NotificationId { get; init; }
    /// <summary>
    /// Both properties are required, so an initializer omitting either fails to compile.
    /// </summary>
    public required string ClaimId { get; init; }
}
