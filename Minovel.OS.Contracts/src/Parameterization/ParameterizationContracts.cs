/*
 * Holds known case identifiers, workflow and decision enums, and schema identifiers for the
 * parameterization flow. Every enum here uses a generic JsonStringEnumConverter, so JSON carries
 * member names and renaming a member changes the wire text. The schema constants are versioned
 * strings.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Parameterization;

public static class ParameterizationKnownCases
{
    public const string Gyk95Line31Pilot = "evat-gyk95-line31-pilot";
    /// <summary>
    /// The label contains a non-ASCII letter: it is 7 characters but 8 bytes in UTF-8, which
    /// matters for byte-length checks or fixed-width storage.
    /// </summary>
    public const string MaskedCompanyLabel = "CÉG-001";
    public const string ControlCaseId = "KONTROLL-001";
}

[JsonConverter(typeof(JsonStringEnumConverter<ParameterizationWorkflowState>))]
public enum ParameterizationWorkflowState
{
    Prepared,
    BaselineVerified,
    AwaitingProfessionalDecision,
    DecisionRecorded,
    TestPlanPrepared,
    TestPlanApproved,
    TrialBuilt,
    TrialApplied,
    TrialMeasured,
    TestBatchMeasured,
    Accepted,
    Rejected,
    Cleaned
}

[JsonConverter(typeof(JsonStringEnumConverter<ParameterizationProfessionalDecisionKind>))]
public enum ParameterizationProfessionalDecisionKind
{
    Approve,
    RequestMoreEvidence,
    Reject
}

[JsonConverter(typeof(JsonStringEnumConverter<ParameterizationTestPlanScope>))]
public enum ParameterizationTestPlanScope
{
    Quick,
    Detailed
}

[JsonConverter(typeof(JsonStringEnumConverter<ParameterizationTestPlanState>))]
public enum ParameterizationTestPlanState
{
    Proposed,
    Approved,
    ChangesRequested,
    Rejected
}

[JsonConverter(typeof(JsonStringEnumConverter<ParameterizationMeasurementOutcome>))]
public enum ParameterizationMeasurementOutcome
{
    ImprovedWithoutRegression,
    Unchanged,
    Regressed,
    UntrustedSurface,
    ToolingGap
}

[JsonConverter(typeof(JsonStringEnumConverter<ParameterizationBookkeeperTestOutcome>))]
public enum ParameterizationBookkeeperTestOutcome
{
    Passed,
    NeedsReview,
    Failed
}

public static class ParameterizationContractSchemas
{
    public const string CaseV1 = "melrilix.codex.parameterization-case.v1";
    public const string DecisionCardV1 = "melrilix.codex.decision-card.v1";
    public const string ProfessionalDecisionV1 = "melrilix.codex.professional-decision.v1";
    public const string BookkeeperTestPlanV1 = "melrilix.codex.bookkeeper-test-plan.v1";
    public const string TestPlanApprovalV1 = "melrilix.codex.test-plan-approval.v1";
    public const string TestBatchResultV1 = "melrilix.codex.test-batch-result.v1";
    public const string TrialMeasurementV1 = "melrilix.codex.trial-measurement.v1";
    public const string NamedPipeEnvelopeV1 = "melrilix.parameterization.named-pipe-envelope.v1";
}
