namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Munkatárs-nyilvántartási rekord: melyik munkatárs (worker) melyik területhez (territory) tartozik, milyen
/// kisvezér (AssistantDisplayName) viszi a munkát a terület vezetőjével (MatureDisplayName), és hogy az aktuális
/// buildben hív-e LLM-et.
/// </summary>
public sealed record TerritorialWorkerDescriptor
{
    public required string WorkerId { get; init; }
    public required string WorkerRoleId { get; init; }
    public required string TerritoryId { get; init; }
    public required string AssistantDisplayName { get; init; }
    public required string MatureDisplayName { get; init; }
    /// <summary>
    /// Defaults to false when not set.
    /// </summary>
    public bool UsesLlmInCurrentBuild { get; init; }
}

/// <summary>
/// Jóváhagyás a munkamintáért: jóváhagyták-e, ki és mikor.
/// </summary>
public sealed record WorkPatternApproval
{
    /// <summary>
    /// A default instance is unapproved, with an empty approver and no timestamp.
    /// </summary>
    public bool IsApproved { get; init; }
    public string ApprovedBy { get; init; } = string.Empty;
    public DateTimeOffset? ApprovedAtUtc { get; init; }
}

/// <summary>
/// Egy döntési válaszlehetőség, amelyet a felhasználó választhat.
/// </summary>
public sealed record WorkDecisionOption
{
    public required string OptionId { get; init; }
    public required string Label { get; init; }
    public string Summary { get; init; } = string.Empty;
    /// <summary>
    /// Nothing here limits how many options are marked as default.
    /// </summary>
    public bool IsDefault { get; init; }
}

/// <summary>Milyen döntést várunk a felhasználótól, és milyen válaszlehetőségekkel.</summary>
public sealed record WorkDecisionDefinition
{
    public required string DecisionKey { get; init; }
    public required string Prompt { get; init; }
    /// <summary>
    /// Decisions are required unless explicitly set to false.
    /// </summary>
    public bool IsRequired { get; init; } = true;
    /// <summary>
    /// Defaults to an empty list, so callers need not check for null, though a decision may then
    /// have no options.
    /// </summary>
    public IReadOnlyList<WorkDecisionOption> Options { get; init; } = Array.Empty<WorkDecisionOption>();
}
