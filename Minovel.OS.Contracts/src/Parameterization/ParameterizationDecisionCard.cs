/*
 * Records that carry one professional decision for a case: a card poses a question with facts,
 * options and criteria, a request records the chosen decision kind with a rationale, and a receipt
 * confirms it with a timestamp. All three carry CaseId and CaseFingerprint, which is what ties a
 * request and its receipt back to the card.
 */
namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Professional decision request.
/// </summary>
public sealed record ParameterizationDecisionCard
{
    /// <summary>
    /// Defaults to a fixed schema identifier unless an initializer sets another.
    /// </summary>
    public string SchemaVersion { get; init; } = "melrilix.codex.decision-card.v1";
    public required string CaseId { get; init; }
    public required string MaskedCompanyLabel { get; init; }
    public required string Title { get; init; }
    public required string Question { get; init; }
    /// <summary>
    /// These lists default to empty collections, so a card built without them yields no items
    /// rather than null.
    /// </summary>
    public IReadOnlyList<ParameterizationDecisionFact> Facts { get; init; } = [];
    public IReadOnlyList<ParameterizationDecisionOption> Options { get; init; } = [];
    public IReadOnlyList<string> AcceptanceCriteria { get; init; } = [];
    public IReadOnlyList<string> EvidenceIds { get; init; } = [];
    public required string CaseFingerprint { get; init; }
    public required bool RationaleRequired { get; init; }
}

/// <summary>
/// Each fact sets an expected value beside the actual one and states what the difference means.
/// </summary>
public sealed record ParameterizationDecisionFact(string Label, string ExpectedValue, string ActualValue, string Meaning);

/// <summary>
/// Each option pairs a decision kind with its label, expected effect and risk.
/// </summary>
public sealed record ParameterizationDecisionOption(
    ParameterizationProfessionalDecisionKind Decision,
    string Label,
    string ExpectedEffect,
    string Risk);

public sealed record ParameterizationRecordDecisionRequest
{
    public required string SessionToken { get; init; }
    public required string CaseId { get; init; }
    public required string CaseFingerprint { get; init; }
    public required ParameterizationProfessionalDecisionKind Decision { get; init; }
    public required string Rationale { get; init; }
}

public sealed record ParameterizationDecisionReceipt
{
    /// <summary>
    /// The default schema identifier differs from the card's, so the two record types can be told
    /// apart.
    /// </summary>
    public string SchemaVersion { get; init; } = "melrilix.codex.professional-decision.v1";
    public required string ReceiptId { get; init; }
    public required string CaseId { get; init; }
    public required string CaseFingerprint { get; init; }
    public required ParameterizationProfessionalDecisionKind Decision { get; init; }
    public required string Rationale { get; init; }
    public required DateTimeOffset DecidedAtUtc { get; init; }
    public required string ReceiptFingerprint { get; init; }
}
