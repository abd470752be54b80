/*
 * Reply to a pipe request: Succeeded gives the outcome, with the result as raw JSON in Payload or
 * the failure in Error.
 */
using System.Text.Json;

namespace Minovel.OS.Contracts.Parameterization;

public sealed record ParameterizationServiceReplyEnvelope
{
    public string SchemaVersion { get; init; } = "melrilix.parameterization.named-pipe-envelope.v1";
    public required bool Succeeded { get; init; }
    public JsonElement? Payload { get; init; }
    public ParameterizationIssue? Error { get; init; }
}
