/*
 * Records describing the outcome of an installation dry run: a result holding the chosen module,
 * setup level, modes, status, indicator, whether install can start or run unattended, the
 * execution plan, and lists of facts and findings. Create marks each fact it builds with a green
 * check. Warning and Blocking set a finding's severity and derive its indicator from that severity
 * through InstallDryRunIndicators.ForFindingSeverity, so the two agree. A finding turns its
 * recommended setup level into a display name each time it is read.
 */
namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Result of checking whether installation can proceed without changing the system.
/// </summary>
public sealed record InstallDryRunResult
{
    public string TargetModule { get; init; } = string.Empty;

    public string SetupLevel { get; init; } = string.Empty;

    public string SetupLevelDisplayName { get; init; } = string.Empty;

    public string InstallMode { get; init; } = string.Empty;

    public string ProfileId { get; init; } = string.Empty;

    public string ApplyMode { get; init; } = string.Empty;

    public required InstallDryRunStatus Status { get; init; }

    public required InstallDryRunIndicator Indicator { get; init; }

    public bool CanStartInstall { get; init; }

    public bool CanRunUnattended { get; init; }

    public string Summary { get; init; } = string.Empty;

    public required InstallExecutionPlan ExecutionPlan { get; init; }

    /// <summary>
    /// An initializer that omits these lists leaves them as empty arrays rather than null.
    /// </summary>
    public IReadOnlyList<InstallDryRunFact> Facts { get; init; } = Array.Empty<InstallDryRunFact>();

    public IReadOnlyList<InstallDryRunFinding> Findings { get; init; } = Array.Empty<InstallDryRunFinding>();
}

/// <summary>
/// User-friendly fact about the dry run.
/// </summary>
public sealed record InstallDryRunFact
{
    public required string Id { get; init; }

    public required string Label { get; init; }

    public required string Value { get; init; }

    public required InstallDryRunFactCategory Category { get; init; }

    /// <summary>
    /// Not required, so an object initializer that omits it leaves the enum's default value.
    /// </summary>
    public InstallDryRunIndicator Indicator { get; init; }

    public static InstallDryRunFact Create(string id, string label, string value, InstallDryRunFactCategory category)
    {
        // The indicator is fixed to GreenCheck whatever the category.
        return new InstallDryRunFact
        {
            Id = id,
            Label = label,
            Value = value,
            Category = category,
            Indicator = InstallDryRunIndicator.GreenCheck
        };
    }
}

/// <summary>
/// Warning or blocking issue found before install step execution.
/// </summary>
public sealed record InstallDryRunFinding
{
    public required InstallDryRunFindingSeverity Severity { get; init; }

    public required InstallDryRunIndicator Indicator { get; init; }

    public required string Code { get; init; }

    public required string Message { get; init; }

    public string RelatedStepId { get; init; } = string.Empty;

    public string RecommendedSetupLevel { get; init; } = string.Empty;

    public string RecommendedSetupLevelDisplayName
    {
        // Blank or whitespace-only levels, such as "  ", yield an empty string without calling
        // GetDisplayName.
        get => string.IsNullOrWhiteSpace(RecommendedSetupLevel)
            ? string.Empty
            : InstallSetupLevels.GetDisplayName(RecommendedSetupLevel);
    }

    public string RecommendedAction { get; init; } = string.Empty;

    public static InstallDryRunFinding Warning(
        string code,
        string message,
        string relatedStepId,
        string recommendedSetupLevel = "",
        string recommendedAction = "")
    {
        // The indicator is looked up from the same severity assigned above, so both always agree
        // for findings built here.
        return new InstallDryRunFinding
        {
            Severity = InstallDryRunFindingSeverity.Warning,
            Indicator = InstallDryRunIndicators.ForFindingSeverity(InstallDryRunFindingSeverity.Warning),
            Code = code,
            Message = message,
            RelatedStepId = relatedStepId,
            RecommendedSetupLevel = recommendedSetupLevel,
            RecommendedAction = recommendedAction
        };
    }

    public static InstallDryRunFinding Blocking(
        string code,
        string message,
        string relatedStepId,
        string recommendedSetupLevel = "",
        string recommendedAction = "")
    {
        // Same shape as Warning; only the severity passed for both fields differs.
        return new InstallDryRunFinding
        {
            Severity = InstallDryRunFindingSeverity.Blocking,
            Indicator = InstallDryRunIndicators.ForFindingSeverity(InstallDryRunFindingSeverity.Blocking),
            Code = code,
            Message = message,
            RelatedStepId = relatedStepId,
            RecommendedSetupLevel = recommendedSetupLevel,
            RecommendedAction = recommendedAction
        };
    }
}
