using System.Text.Json;
using Minovel.OS.Contracts.Serialization;

namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// Links a preserved scheduler run to the eVAT background runs whose terminal
/// lifecycle events will later release it.
/// </summary>
public sealed record EvatSchedulerDeferredCompletionTicket
{
    /// <summary>
    /// Tickets whose Schema differs from this value, even only by case, fail validation.
    /// </summary>
    public const string CurrentSchema = "minovel.scheduler.evat-child-runs.v1";

    /// <summary>
    /// Identifies the deferred-ticket contract revision.
    /// </summary>
    public string Schema { get; init; } = CurrentSchema;

    /// <summary>
    /// Identifies the preserved parent scheduler run.
    /// </summary>
    public required string SchedulerRunId { get; init; }

    /// <summary>
    /// Identifies the eVAT scheduler capability contract.
    /// </summary>
    public required string CapabilityId { get; init; }

    /// <summary>
    /// Identifies the persisted scheduler task definition.
    /// </summary>
    public required string TaskId { get; init; }

    /// <summary>
    /// Identifies the immutable scheduler task definition revision.
    /// </summary>
    public required string TaskDefinitionId { get; init; }

    /// <summary>
    /// Carries the task display name for Studio completion summaries.
    /// </summary>
    public required string TaskDisplayName { get; init; }

    /// <summary>
    /// Gets the versioned eVAT scheduler target identifier.
    /// </summary>
    public required string TargetId { get; init; }

    /// <summary>
    /// Identifies every eVAT target expected by the scheduler task.
    /// </summary>
    public IReadOnlyList<string> ExpectedTargetIds { get; init; } = [];

    /// <summary>
    /// Identifies the business company and store read from the client Handoff.
    /// </summary>
    public required string CompanyId { get; init; }

    public required string CompanyStoreId { get; init; }

    /// <summary>
    /// Records whether the scheduler task was created by an operator or by the
    /// packaged 1.0 default-schedule activation.
    /// </summary>
    public SchedulerTaskOwnershipKind TaskOwnership { get; init; }
        = SchedulerTaskOwnershipKind.UserManaged;

    /// <summary>
    /// Must not be the default value and must be earlier than DeadlineUtc for the ticket to
    /// validate.
    /// </summary>
    public DateTimeOffset CreatedAtUtc { get; init; }

    /// <summary>
    /// Defines the hard UTC ceiling for waiting before Studio records failure.
    /// </summary>
    public DateTimeOffset DeadlineUtc { get; init; }

    /// <summary>
    /// Enumerates the background runs reported in this Minovel.exe response.
    /// </summary>
    public IReadOnlyList<EvatSchedulerDeferredChildTicket> Children { get; init; }
        = [];

    /// <summary>
    /// Determines whether the scheduler has waited until its deadline.
    /// </summary>
    public bool IsExpired(DateTimeOffset nowUtc)
        => nowUtc >= DeadlineUtc;
}

/// <summary>
/// Contains the verified terminal evidence owned by one deferred
/// eVAT background child run.
/// </summary>
public sealed record EvatSchedulerDeferredChildOutcome
{
    /// <summary>
    /// Identifies the eVAT background run that produced the outcome.
    /// </summary>
    public required Guid BackgroundRunId { get; init; }

    public required string QueryType { get; init; }

    public string? PeriodKey { get; init; }

    /// <summary>
    /// Success is decided by this flag; Status and ErrorCode are optional detail.
    /// </summary>
    public bool IsSuccess { get; init; }

    public string? Status { get; init; }

    public required string Summary { get; init; }

    public string? ErrorCode { get; init; }

    public Guid? AcquisitionRunId { get; init; }

    public string? BatchReference { get; init; }
}

/// <summary>
/// Represents the versioned handoff Minovel.exe writes after preserving a
/// scheduler run that has deferred eVAT child-run links.
/// </summary>
public sealed record EvatSchedulerDeferredCompletionResult
{
    /// <summary>
    /// This schema string differs from the ticket schema, so a result payload cannot pass as a
    /// ticket.
    /// </summary>
    public const string CurrentSchema = "minovel.scheduler.evat-background-result.v1";
    public string Schema { get; init; } = CurrentSchema;
    public required string SchedulerRunId { get; init; }
    public required string CompanyId { get; init; }
    public required string CompanyStoreId { get; init; }
    public required EvatSchedulerDeferredCompletionTicket Ticket { get; init; }
    public DateTimeOffset CompletedAtUtc { get; init; }
    /// <summary>
    /// Carries per-child terminal summaries without exposing a failed acquisition
    /// transaction or retaining an orphan batch.
    /// </summary>
    public IReadOnlyList<EvatSchedulerDeferredChildOutcome> Outputs { get; init; }
        = [];
}

/// <summary>
/// Converts tickets to and from JSON with the shared contract options, enforcing IsValid in both
/// directions.
/// </summary>
public static class EvatSchedulerDeferredCompletionTicketCodec
{
    public static string Serialize(
        EvatSchedulerDeferredCompletionTicket ticket)
    {
        ArgumentNullException.ThrowIfNull(ticket);
        // Validation runs before writing so an invalid ticket is never persisted; it throws
        // instead of returning a partial payload.
        Validate(ticket);
        return JsonSerializer.Serialize(
            ticket,
            ContractsJson.DefaultOptions);
    }

    public static bool TryDeserialize(
        string? payload,
        out EvatSchedulerDeferredCompletionTicket? ticket)
    {
        // The out value is cleared first so every false return leaves it null.
        ticket = null;
        if (string.IsNullOrWhiteSpace(payload))
        {
            return false;
        }
        try
        {
            // Deserialize returns null for the JSON literal null, which is treated like any other
            // invalid payload.
            var parsed = JsonSerializer.Deserialize<EvatSchedulerDeferredCompletionTicket>(
                payload,
                ContractsJson.DefaultOptions);
            // Parsed tickets pass the same rules as serialized ones, so a structurally valid JSON
            // ticket with, say, an empty Children list is still rejected.
            if (parsed is null || !IsValid(parsed))
            {
                return false;
            }
            ticket = parsed;
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    public static bool IsValid(EvatSchedulerDeferredCompletionTicket ticket)
    {
        // A ticket is valid only if it has at least one child, the exact current schema (ordinal),
        // non-blank identity strings, a set creation time and a deadline strictly after it; a
        // deadline equal to the creation time is rejected.
        if (ticket is null
            || ticket.ExpectedTargetIds is null
            || ticket.Children is not { Count: > 0 } children
            || !string.Equals(
                ticket.Schema,
                EvatSchedulerDeferredCompletionTicket.CurrentSchema,
                StringComparison.Ordinal)
            || string.IsNullOrWhiteSpace(ticket.SchedulerRunId)
            || string.IsNullOrWhiteSpace(ticket.CapabilityId)
            || string.IsNullOrWhiteSpace(ticket.TaskId)
            || string.IsNullOrWhiteSpace(ticket.TaskDefinitionId)
            || string.IsNullOrWhiteSpace(ticket.TaskDisplayName)
            || string.IsNullOrWhiteSpace(ticket.TargetId)
            || string.IsNullOrWhiteSpace(ticket.CompanyId)
            || string.IsNullOrWhiteSpace(ticket.CompanyStoreId)
            || ticket.CreatedAtUtc == default
            || ticket.DeadlineUtc <= ticket.CreatedAtUtc
            || children.Any(child =>
                child is null
                || child.BackgroundRunId == Guid.Empty
                || string.IsNullOrWhiteSpace(child.QueryType))
            || children.Select(child => child.BackgroundRunId).Distinct().Count()
                != children.Count)
        {
            return false;
        }

        // The expected targets must be non-empty, non-blank, unique under ordinal comparison and
        // must include TargetId; for example ["a", "b"] with TargetId "c" fails.
        return ticket.ExpectedTargetIds.Count > 0
            && ticket.ExpectedTargetIds.All(targetId => !string.IsNullOrWhiteSpace(targetId))
            && ticket.ExpectedTargetIds.Distinct(StringComparer.Ordinal).Count()
                == ticket.ExpectedTargetIds.Count
            && ticket.ExpectedTargetIds.Contains(ticket.TargetId, StringComparer.Ordinal);
    }

    private static void Validate(
        EvatSchedulerDeferredCompletionTicket ticket)
    {
        if (!IsValid(ticket))
        {
            throw new ArgumentException(
                "The eVAT scheduler deferred completion ticket is invalid.",
                nameof(ticket));
        }
    }
}
