namespace Minovel.OS.Contracts.Diagnostics;

/// <summary>
/// Supported site deployment/commissioning profile for NAV testing.
/// </summary>
public sealed record CommissioningDeploymentProfile
{
    public required string ProfileId { get; init; }
    public required string DisplayName { get; init; }
    public string HostMode { get; init; } = string.Empty;
    public string SqlExpectation { get; init; } = string.Empty;
}

/// <summary>
/// Typed local test/evidence package.
/// </summary>
public sealed record CommissioningTestPackageDescriptor
{
    public required string PackageId { get; init; }
    public required string ModuleId { get; init; }
    public required CommissioningTestMilestone Milestone { get; init; }
    public required string DisplayName { get; init; }
    public required string Description { get; init; }
    /// <summary>
    /// An empty list means the package names no supported profile; entries are compared against
    /// CommissioningDeploymentProfile.ProfileId values.
    /// </summary>
    public IReadOnlyList<string> SupportedProfileIds { get; init; } = [];
    /// <summary>
    /// RunsAutomatically and CanRunManually are independent flags, so a package may allow both,
    /// either or neither.
    /// </summary>
    public bool RunsAutomatically { get; init; }
    public bool CanRunManually { get; init; }
}

/// <summary>Normalized local test result for one subcheck inside a package.</summary>
public sealed record CommissioningTestCheckResult
{
    public required string CheckId { get; init; }
    public required string Title { get; init; }
    public required CommissioningTestStatus Status { get; init; }
    public required string Summary { get; init; }
    public string Details { get; init; } = string.Empty;
    public string NextStep { get; init; } = string.Empty;
}

/// <summary>
/// Bounded evidence reference used for a declaration/reporting context.
/// Do not put secrets or full request/response bodies here.
/// </summary>
public sealed record CommissioningDeclarationEvidence
{
    /// <summary>
    /// Identity and tax number fields carry masked values only, in line with the no-secrets rule
    /// above.
    /// </summary>
    public string? MaskedCompanyIdentityKey { get; init; }
    public string? MaskedTaxNumber { get; init; }
    public string? PeriodKey { get; init; }
    public Guid? SubmissionJobId { get; init; }
    public string? WorkflowState { get; init; }
    public string? NavStatus { get; init; }
    public bool ReadinessVerified { get; init; }
    public bool SourceFreshnessVerified { get; init; }
    /// <summary>
    /// The three Verified flags default to false, so evidence that omits them reads as unverified
    /// rather than passed.
    /// </summary>
    public bool NavContentHashVerified { get; init; }
}

/// <summary>
/// Request to run one local commissioning test package.
/// </summary>
public sealed record CommissioningTestRunRequest
{
    /// <summary>
    /// Should match a CommissioningTestPackageDescriptor.PackageId.
    /// </summary>
    public required string PackageId { get; init; }
    public string? Trigger { get; init; }
    public bool Force { get; init; }
    /// <summary>
    /// Null when the run is not tied to a declaration or reporting context.
    /// </summary>
    public CommissioningDeclarationEvidence? DeclarationEvidence { get; init; }
}
