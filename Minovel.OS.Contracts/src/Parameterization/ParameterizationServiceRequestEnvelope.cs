/*
 * Request sent over the pipe: Route names the target, Payload holds its JSON, and the default
 * schema version equals the reply's.
 */
using System.Text.Json;

namespace Minovel.OS.Contracts.Parameterization;

public sealed record ParameterizationServiceRequestEnvelope
{
    public string SchemaVersion { get; init; } = "melrilix.parameterization.named-pipe-envelope.v1";
    public required string Route { get; init; }
    public required ParameterizationServiceInvocationContext Invocation { get; init; }
    public required JsonElement Payload { get; init; }
}
