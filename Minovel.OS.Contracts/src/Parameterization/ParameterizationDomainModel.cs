namespace Minovel.OS.Contracts.Parameterization;

/// <summary>Bounded parameterization case summary.</summary>
public sealed record ParameterizationCase
{
    /// <summary>Stable summary schema/version.</summary>
    public string SchemaVersion { get; init; } = ParameterizationContractSchemas.CaseV1;

    /// <summary>Case id.</summary>
    public required string CaseId { get; init; }

    /// <summary>Masked company-like label.</summary>
    public required string MaskedCompanyLabel { get; init; }

    /// <summary>Period key.</summary>
    public required string PeriodKey { get; init; }

    /// <summary>Form code.</summary>
    public required string FormCode { get; init; }

    /// <summary>Workflow state.</summary>
    public required ParameterizationWorkflowState State { get; init; }

    /// <summary>Case fingerprint.</summary>
    public required ParameterizationCaseFingerprint Fingerprint { get; init; }

    /// <summary>Bounded evidence references.</summary>
    public IReadOnlyList<ParameterizationEvidenceReference> Evidence { get; init; } =
        Array.Empty<ParameterizationEvidenceReference>();

    /// <summary>Linked decision receipt id.</summary>
    public string? DecisionReceiptId { get; init; }

    /// <summary>Linked measurement id.</summary>
    public string? MeasurementId { get; init; }

    /// <summary>Linked test-plan id.</summary>
    public string? TestPlanId { get; init; }

    /// <summary>Linked test-batch id.</summary>
    public string? TestBatchId { get; init; }
}

/// <summary>Grouped fingerprint values for a parameterization case.</summary>
public sealed record ParameterizationCaseFingerprint(
    string EvidenceFingerprint,
    string KnowledgePackageFingerprint,
    string PayloadFingerprint,
    string ParameterPackageFingerprint)
{
    /// <summary>Combined bounded fingerprint marker.</summary>
    public string CombinedFingerprint { get; init; } = string.Empty;
}

/// <summary>Bounded evidence reference summary.</summary>
/// <param name="EvidenceId">Bounded evidence id.</param>
/// <param name="Kind">Evidence kind.</param>
/// <param name="ContentHash">Content hash.</param>
/// <param name="ContentSize">Bounded content size.</param>
/// <param name="SchemaVersion">Bounded schema version.</param>
/// <param name="Label">Optional bounded label.</param>
public sealed record ParameterizationEvidenceReference(
    string EvidenceId,
    string Kind,
    string ContentHash,
    long ContentSize,
    string SchemaVersion,
    string? Label);

/// <summary>Request for a parameterization decision card.</summary>
public sealed record ParameterizationDecisionCardRequest
{
    /// <summary>Requester session token.</summary>
    public required string SessionToken { get; init; }

    /// <summary>Case id.</summary>
    public required string CaseId { get; init; }
}
