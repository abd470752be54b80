namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Локальная Parameterization-сборка initial test-plan только из подписанного
/// Melrilix session token и exact Case Definition Snapshot EDT provenance.
/// </summary>
public sealed record ParameterizationCreateTestPlanRequest
{
    /// <summary>Opaque signed membership/policy/replay proof. Никогда не пишется в Bookkeeper.</summary>
    public required string SessionToken { get; init; }

    /// <summary>Известный Parameterization CaseId. Browser/model не выбирает repository, EDT project или EndpointSet.</summary>
    public required string CaseId { get; init; }

    /// <summary>Fail-closed provenance exact current public Case Parameter Set.</summary>
    public required ParameterizationTestPlanScope Scope { get; init; }
}
