/*
 * Immutable data records carrying the outcome of a parameterization test batch, its per-case
 * results and coverage issues, plus the request and result of running a trial. They hold no logic,
 * so any agreement between the counts and the Results list depends on whoever builds them.
 */
namespace Minovel.OS.Contracts.Parameterization;

public sealed record ParameterizationBookkeeperTestBatchResult
{
    /// <summary>
    /// Falls back to a fixed schema tag when an initializer omits it; init still lets a reader set
    /// another version.
    /// </summary>
    public string SchemaVersion { get; init; } = "melrilix.codex.test-batch-result.v1";

    public required string BatchId { get; init; }

    public required string CaseId { get; init; }

    public required string PlanId { get; init; }

    public required ParameterizationTestPlanScope Scope { get; init; }

    public required string Summary { get; init; }

    public required int ExecutedCount { get; init; }

    public required int PassedCount { get; init; }

    public required int ReviewCount { get; init; }

    public required int FailedCount { get; init; }

    public required bool Accepted { get; init; }

    /// <summary>
    /// Collections default to empty arrays, so consumers can enumerate them without null checks
    /// unless an initializer assigns null.
    /// </summary>
    public IReadOnlyList<ParameterizationBookkeeperTestCaseResult> Results { get; init; } =
        Array.Empty<ParameterizationBookkeeperTestCaseResult>();

    public IReadOnlyList<ParameterizationTestCoverageIssue> CoverageIssues { get; init; } =
        Array.Empty<ParameterizationTestCoverageIssue>();

    public IReadOnlyList<string> EvidenceIds { get; init; } = Array.Empty<string>();
}

public sealed record ParameterizationBookkeeperTestCaseResult(
    string MaskedTestCaseId,
    string ScenarioId,
    string ScenarioName,
    string ExpectedResult,
    string ActualResult,
    ParameterizationBookkeeperTestOutcome Outcome,
    string Explanation);

public sealed record ParameterizationTestCoverageIssue(
    string ScenarioId,
    string Message,
    bool Blocking);

public sealed record ParameterizationRunTrialRequest
{
    public required string SessionToken { get; init; }

    public required string CaseId { get; init; }

    public required string DecisionReceiptId { get; init; }
}

public sealed record ParameterizationTrialExecutionResult
{
    public required bool Accepted { get; init; }

    /// <summary>
    /// These ids are nullable, and nothing here ties their presence to Accepted.
    /// </summary>
    public string? MeasurementId { get; init; }

    public string? BeforeCatalogSetId { get; init; }

    public string? AfterCatalogSetId { get; init; }

    public IReadOnlyList<ParameterizationIssue> Issues { get; init; } =
        Array.Empty<ParameterizationIssue>();
}
