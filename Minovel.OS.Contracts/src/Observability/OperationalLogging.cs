/*
 * Holds shared string keys for structured operational logging: one set of decision outcomes and
 * one set of field names. Keeping them as constants lets writers and readers of a log entry use
 * one spelling. Editing a value changes the text that appears wherever that constant is used.
 */
namespace Minovel.OS.Contracts.Observability;

/// <summary>
/// The decision values are PascalCase words, while the field names below are camelCase.
/// </summary>
public static class OperationalLogDecisions
{
    public const string Applied = "Applied";
    public const string Prevented = "Prevented";
    public const string Skipped = "Skipped";
    public const string Deferred = "Deferred";
    public const string Coalesced = "Coalesced";
}

/// <summary>
/// Names ending in Utc, such as observedAtUtc, retryNotBeforeUtc and enabledUntilUtc, mark UTC
/// timestamps, and durationMs marks a duration in milliseconds.
/// </summary>
public static class OperationalLogFieldNames
{
    public const string Operation = "operation";
    public const string CompanyId = "companyId";
    public const string Company = "company";
    public const string PeriodKey = "periodKey";
    public const string CorrelationId = "correlationId";
    public const string RunId = "runId";
    public const string SubmissionJobId = "submissionJobId";
    public const string Source = "source";
    public const string PreviousState = "previousState";
    public const string CandidateState = "candidateState";
    public const string EffectiveState = "effectiveState";
    public const string Decision = "decision";
    public const string ReasonCode = "reasonCode";
    public const string ObservedAtUtc = "observedAtUtc";
    public const string RecordedAtUtc = "recordedAtUtc";
    public const string TaxNumberPrefix = "taxNumberPrefix";
    public const string DurationMs = "durationMs";
    public const string Outcome = "outcome";
    public const string RefreshScope = "refreshScope";
    public const string ChangedCount = "changedCount";
    public const string Component = "component";
    public const string Version = "version";
    public const string Environment = "environment";
    public const string Mode = "mode";
    public const string EnabledUntilUtc = "enabledUntilUtc";
    public const string Trigger = "trigger";
    public const string Phase = "phase";
    public const string ConnectionState = "connectionState";
    public const string ConnectionId = "connectionId";
    public const string StoreId = "storeId";
    public const string Database = "database";
    public const string SchemaVersion = "schemaVersion";
    public const string SchemaAction = "schemaAction";
    public const string RetryNotBeforeUtc = "retryNotBeforeUtc";
    public const string ConsecutiveFailureCount = "consecutiveFailureCount";
    public const string ErrorCode = "errorCode";
}
