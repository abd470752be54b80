/*
 * Converts deferred eVAT completion results to and from JSON using the shared contract options,
 * with one validity check guarding both directions. Serialize throws on null or invalid input.
 * TryDeserialize returns false for a blank payload, a JsonException, a null value or an invalid
 * value. A valid result has the fixed v1 schema string, non-blank identifiers and a set completion
 * time. Its ticket must be valid and carry the same run id, and its outputs must pair one-to-one
 * with the ticket's children.
 */
using System.Linq;
using System.Text.Json;
using Minovel.OS.Contracts.Serialization;

namespace Minovel.OS.Contracts.Scheduler;

public static class EvatSchedulerDeferredCompletionResultCodec
{
    public static string Serialize(EvatSchedulerDeferredCompletionResult result)
    {
        // The null check comes before IsValid, so a null argument raises ArgumentNullException
        // rather than the ArgumentException for invalid content.
        ArgumentNullException.ThrowIfNull(result);
        if (!IsValid(result))
            throw new ArgumentException("The eVAT scheduler deferred completion result is invalid.", nameof(result));
        return JsonSerializer.Serialize(result, ContractsJson.DefaultOptions);
    }

    public static bool TryDeserialize(string? payload, out EvatSchedulerDeferredCompletionResult? result)
    {
        // Clearing the out value first means every false return leaves the caller with null.
        result = null;
        if (string.IsNullOrWhiteSpace(payload))
            return false;

        try
        {
            var value = JsonSerializer.Deserialize<EvatSchedulerDeferredCompletionResult>(
                payload,
                ContractsJson.DefaultOptions);
            if (value is null || !IsValid(value))
                return false;

            result = value;
            return true;
        }
        catch (JsonException)
        {
            // Only JsonException becomes false here; any other exception type raised during
            // deserialization is not caught.
            return false;
        }
    }

    private static bool IsValid(EvatSchedulerDeferredCompletionResult result)
    {
        // Ticket and Outputs are checked for null first because the checks below dereference both.
        if (result is null || result.Ticket is null || result.Outputs is null)
            return false;
        if (!string.Equals(
                result.Schema,
                "minovel.scheduler.evat-background-result.v1",
                StringComparison.Ordinal)) return false;
        if (string.IsNullOrWhiteSpace(result.SchedulerRunId) ||
            string.IsNullOrWhiteSpace(result.CompanyId) ||
            string.IsNullOrWhiteSpace(result.CompanyStoreId) ||
            result.CompletedAtUtc == default)
            return false;
        // The ticket has to pass its own codec's rules, and its run id must equal the result's by
        // ordinal comparison.
        if (!EvatSchedulerDeferredCompletionTicketCodec.IsValid(result.Ticket) ||
            !string.Equals(
                result.SchedulerRunId,
                result.Ticket.SchedulerRunId,
                StringComparison.Ordinal))
            return false;

        // Every output needs a non-empty run id, query type and summary, and there must be exactly
        // one output per ticket child, matched by background run id.
        return result.Outputs.All(output =>
                   output is not null &&
                   output.BackgroundRunId != Guid.Empty &&
                   !string.IsNullOrWhiteSpace(output.QueryType) &&
                   !string.IsNullOrWhiteSpace(output.Summary)) &&
               result.Outputs.Select(output => output.BackgroundRunId).Order()
                   .SequenceEqual(result.Ticket.Children.Select(child => child.BackgroundRunId).Order());
    }
}
