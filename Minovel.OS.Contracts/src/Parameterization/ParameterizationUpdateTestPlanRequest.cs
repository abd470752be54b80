namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Retry/cancel one existing Bookkeeper plan while keeping its exact
/// Case Definition Snapshot provenance. Actor/idempotency/plan-state live in CAS.
/// </summary>
public sealed record ParameterizationUpdateTestPlanRequest
{
    /// <summary>
    /// Adjustments default to empty, so an update with no per-scenario changes still carries a
    /// non-null list.
    /// </summary>
    public ParameterizationUpdateTestPlanRequest()
    {
        Adjustments = Array.Empty<ParameterizationTestScenarioAdjustment>();
    }

    public required string SessionToken { get; init; }

    /// <summary>Revalidated before plan replay resolution; muvake scope cannot update another CaseId.</summary>
    public required string CaseId { get; init; }

    public required string PlanId { get; init; }

    /// <summary>Optimistic concurrency for one mutable test plan. Different bodies under one Idempotency-Key conflict.</summary>
    public required string PlanFingerprint { get; init; }

    /// <summary>
    /// Adjustments refer to scenarios by ScenarioId; duplicates or unknown ids are not rejected
    /// here.
    /// </summary>
    public IReadOnlyList<ParameterizationTestScenarioAdjustment> Adjustments { get; init; }

    public required string Rationale { get; init; }
}

/// <summary>
/// Server-only scenario knobs sent from Parameterization Admin, never from Bookkeeper
/// clients directly. Numeric ranges stay within the public Orchestrator contract limits.
/// </summary>
public sealed record ParameterizationTestScenarioAdjustment
{
    /// <summary>
    /// ExpectedResult defaults to null, which leaves the scenario's current expected result as it
    /// is.
    /// </summary>
    public ParameterizationTestScenarioAdjustment(string ScenarioId, bool Included, int MinimumExamples, int MaximumExamples, string? ExpectedResult = null)
    {
        this.ScenarioId = ScenarioId;
        this.Included = Included;
        this.MinimumExamples = MinimumExamples;
        this.MaximumExamples = MaximumExamples;
        this.ExpectedResult = ExpectedResult;
    }

    public string ScenarioId { get; init; }

    public bool Included { get; init; }

    public int MinimumExamples { get; init; }

    public int MaximumExamples { get; init; }

    /// <summary>
    /// Null means no change to the expected result; any non-null string replaces it.
    /// </summary>
    public string? ExpectedResult { get; init; }

    public void Deconstruct(out string scenarioId, out bool included, out int minimumExamples, out int maximumExamples, out string? expectedResult)
    {
        scenarioId = ScenarioId;
        included = Included;
        minimumExamples = MinimumExamples;
        maximumExamples = MaximumExamples;
        expectedResult = ExpectedResult;
    }
}
