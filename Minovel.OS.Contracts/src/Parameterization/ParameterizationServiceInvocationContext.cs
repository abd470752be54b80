/*
 * Caller identity and tracing data carried in each request envelope; Capabilities is an empty list
 * when not set.
 */
namespace Minovel.OS.Contracts.Parameterization;

public sealed record ParameterizationServiceInvocationContext
{
    public required string CorrelationId { get; init; }
    public required string UserId { get; init; }
    public required string DisplayName { get; init; }
    public required string WindowsUser { get; init; }
    public required string DeviceId { get; init; }
    public IReadOnlyList<string> Capabilities { get; init; } = [];
}
