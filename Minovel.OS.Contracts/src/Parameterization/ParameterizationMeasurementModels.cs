/*
 * Records describing one parameterization trial on a case: a measurement pairs Before and After
 * surfaces with a control check, an Xsd20Valid flag and an outcome. Two request records carry a
 * session token and case id.
 */
namespace Minovel.OS.Contracts.Parameterization;

public sealed record ParameterizationTrialMeasurement
{
    /// <summary>
    /// Defaults to a fixed version tag; every other member except EvidenceIds is required, so an
    /// initializer that omits one will not compile.
    /// </summary>
    public string SchemaVersion { get; init; } = "melrilix.codex.trial-measurement.v1";

    public required string MeasurementId { get; init; }

    public required string CaseId { get; init; }

    public required string InputPayloadHash { get; init; }

    public required ParameterizationMeasuredSurface Before { get; init; }

    public required ParameterizationMeasuredSurface After { get; init; }

    public required ParameterizationControlMeasurement Control { get; init; }

    public required bool Xsd20Valid { get; init; }

    public required string AnykOriginFunction { get; init; }

    public required ParameterizationMeasurementOutcome Outcome { get; init; }

    /// <summary>
    /// Defaults to an empty array when not set.
    /// </summary>
    public IReadOnlyList<string> EvidenceIds { get; init; } = Array.Empty<string>();
}

public sealed record ParameterizationMeasuredSurface(
    string CatalogSetId,
    string Line31TaxBase,
    string Line31Tax,
    int Gyk95TraceItemCount,
    bool IncludedOnKSheet,
    string AnykContentHash,
    string PayloadContentHash);

/// <summary>
/// SemanticallyUnchanged is stored as given, not derived from the hashes here.
/// </summary>
public sealed record ParameterizationControlMeasurement(
    string CaseId,
    bool SemanticallyUnchanged,
    string BeforeAnykContentHash,
    string AfterAnykContentHash,
    string BeforePayloadContentHash,
    string AfterPayloadContentHash);

public sealed record ParameterizationMeasurementRequest
{
    public required string SessionToken { get; init; }

    public required string CaseId { get; init; }
}

/// <summary>
/// Same members as the measurement request, but record equality also compares type, so the two
/// never compare equal.
/// </summary>
public sealed record ParameterizationCleanupTrialRequest
{
    public required string SessionToken { get; init; }

    public required string CaseId { get; init; }
}
