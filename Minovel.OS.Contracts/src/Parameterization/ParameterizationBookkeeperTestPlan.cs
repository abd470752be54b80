namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Тестовый план Bookkeeper: что проверить по подлинному public EDT + runtime
/// Case Parameter Publication provenance, без продуктовой оценки Кода или throughput.
/// </summary>
public sealed record ParameterizationBookkeeperTestPlan
{
    /// <summary>
    /// Schema tag stamped on every plan built through the parameterless constructor; readers can
    /// tell this contract shape apart from later ones by this string.
    /// </summary>
    private const string V1SchemaVersion = "melrilix.codex.bookkeeper-test-plan.v1";

    /// <summary>
    /// Defaults let an object initializer omit Scenarios and SourceEvidenceIds and still get empty
    /// lists rather than null.
    /// </summary>
    public ParameterizationBookkeeperTestPlan()
    {
        SchemaVersion = V1SchemaVersion;
        Scenarios = Array.Empty<ParameterizationBookkeeperTestScenario>();
        SourceEvidenceIds = Array.Empty<string>();
    }

    /// <summary>
    /// Init-only, so an initializer may override the constructor's v1 default when a different
    /// schema version is deserialized.
    /// </summary>
    public string SchemaVersion { get; init; }

    /// <summary>Stable server-created v2 aggregate id. Bookkeeper clients see no storage paths or replay fields.</summary>
    public required string PlanId { get; init; }

    /// <summary>Parameterization CaseId only; no lab, measurement, or Kod task binding.</summary>
    public required string CaseId { get; init; }

    /// <summary>Exact current public Case Parameter Set from a server-stamped EDT snapshot.</summary>
    public required ParameterizationTestPlanScope Scope { get; init; }

    public required string Title { get; init; }

    public required string Purpose { get; init; }

    public required ParameterizationTestPlanState State { get; init; }

    /// <summary>
    /// Empty when no scenarios were supplied; null only if an initializer sets it explicitly.
    /// </summary>
    public IReadOnlyList<ParameterizationBookkeeperTestScenario> Scenarios { get; init; }

    public IReadOnlyList<string> SourceEvidenceIds { get; init; }

    /// <summary>Ordinary v2 projection carries a new/non-empty fingerprint but never exposes request-body replay JSON.</summary>
    public required string PlanFingerprint { get; init; }

    public required DateTimeOffset CreatedAtUtc { get; init; }
}

public sealed record ParameterizationBookkeeperTestScenario
{
    /// <summary>
    /// Positional constructor with a matching Deconstruct, so a scenario can be built or taken
    /// apart in one step in declared order.
    /// </summary>
    public ParameterizationBookkeeperTestScenario(string ScenarioId, string Name, string WhatWeCheck, string ExpectedResult, int MinimumExamples, int MaximumExamples, bool Required)
    {
        this.ScenarioId = ScenarioId;
        this.Name = Name;
        this.WhatWeCheck = WhatWeCheck;
        this.ExpectedResult = ExpectedResult;
        this.MinimumExamples = MinimumExamples;
        this.MaximumExamples = MaximumExamples;
        this.Required = Required;
    }

    public string ScenarioId { get; init; }

    public string Name { get; init; }

    public string WhatWeCheck { get; init; }

    public string ExpectedResult { get; init; }

    /// <summary>
    /// Paired with MaximumExamples; the type does not check that the minimum stays at or below the
    /// maximum.
    /// </summary>
    public int MinimumExamples { get; init; }

    public int MaximumExamples { get; init; }

    public bool Required { get; init; }

    /// <summary>
    /// Output order matches the constructor parameters, so positional patterns and tuple
    /// deconstruction line up with it.
    /// </summary>
    public void Deconstruct(out string scenarioId, out string name, out string whatWeCheck, out string expectedResult, out int minimumExamples, out int maximumExamples, out bool required)
    {
        scenarioId = ScenarioId;
        name = Name;
        whatWeCheck = WhatWeCheck;
        expectedResult = ExpectedResult;
        minimumExamples = MinimumExamples;
        maximumExamples = MaximumExamples;
        required = Required;
    }
}
