/*
 * Defines numbered operational log events and the masking rules for values written into logs. Each
 * event pairs a numeric id with its own member name, and All gathers them into one list.
 * ProtectProperty decides how a value is handled from its field name. Field names are normalized
 * first. Tax-number fields are then partly masked, secret-like fields are replaced with
 * RedactedValue, and any other value passes through unchanged.
 */
namespace Minovel.OS.Contracts.Observability;

public readonly record struct OperationalLogEventDefinition(int Id, string Name);

public static class OperationalLogEvents
{
    public static readonly OperationalLogEventDefinition SubmissionStateTransitionApplied = new(5101, nameof(SubmissionStateTransitionApplied));
    public static readonly OperationalLogEventDefinition SubmissionStateRegressionPrevented = new(5102, nameof(SubmissionStateRegressionPrevented));
    public static readonly OperationalLogEventDefinition NavRefreshDiffComputed = new(5201, nameof(NavRefreshDiffComputed));
    public static readonly OperationalLogEventDefinition ProjectionSourceSelected = new(5301, nameof(ProjectionSourceSelected));
    public static readonly OperationalLogEventDefinition AssistantOutcomeProjected = new(5401, nameof(AssistantOutcomeProjected));
    public static readonly OperationalLogEventDefinition UiRefreshRequested = new(5501, nameof(UiRefreshRequested));
    public static readonly OperationalLogEventDefinition UiRefreshCoalesced = new(5502, nameof(UiRefreshCoalesced));
    public static readonly OperationalLogEventDefinition ServiceHostStarted = new(5601, nameof(ServiceHostStarted));
    public static readonly OperationalLogEventDefinition ServiceHostStopping = new(5602, nameof(ServiceHostStopping));
    public static readonly OperationalLogEventDefinition ServiceHostStopped = new(5603, nameof(ServiceHostStopped));
    public static readonly OperationalLogEventDefinition DiagnosticLoggingModeChanged = new(5604, nameof(DiagnosticLoggingModeChanged));
    public static readonly OperationalLogEventDefinition DiagnosticCaptureSessionChanged = new(5605, nameof(DiagnosticCaptureSessionChanged));
    public static readonly OperationalLogEventDefinition SignalRConnectionStateChanged = new(5701, nameof(SignalRConnectionStateChanged));
    public static readonly OperationalLogEventDefinition CompanyContextChanged = new(5801, nameof(CompanyContextChanged));
    public static readonly OperationalLogEventDefinition CompanyStoreLifecycleChanged = new(5802, nameof(CompanyStoreLifecycleChanged));
    public static readonly OperationalLogEventDefinition BackgroundWorkerStateChanged = new(5901, nameof(BackgroundWorkerStateChanged));

    /// <summary>
    /// Filled by hand in declaration order, so an event defined above appears here only if it is
    /// also added to this list.
    /// </summary>
    public static IReadOnlyList<OperationalLogEventDefinition> All { get; } =
    [
        SubmissionStateTransitionApplied,
        SubmissionStateRegressionPrevented,
        NavRefreshDiffComputed,
        ProjectionSourceSelected,
        AssistantOutcomeProjected,
        UiRefreshRequested,
        UiRefreshCoalesced,
        ServiceHostStarted,
        ServiceHostStopping,
        ServiceHostStopped,
        DiagnosticLoggingModeChanged,
        DiagnosticCaptureSessionChanged,
        SignalRConnectionStateChanged,
        CompanyContextChanged,
        CompanyStoreLifecycleChanged,
        BackgroundWorkerStateChanged,
    ];
}

public static class OperationalLogPrivacy
{
    public const string RedactedValue = "***REDACTED***";
    public const string MissingValue = "(missing)";
    /// <summary>
    /// Matched as substrings of the normalized field name, so each hint must be lowercase letters
    /// and digits only or it can never match.
    /// </summary>
    private static readonly string[] SecretFieldHints =
    [
        "password",
        "jelszo",
        "secret",
        "token",
        "credential",
        "connectionstring",
        "encodedpassword",
        "privatekey",
        "clientsecret",
    ];

    /// <summary>
    /// Returns null for a null value, a masked form for tax-number fields, RedactedValue for
    /// secret-like fields, and the value itself otherwise.
    /// </summary>
    public static string? ProtectProperty(string fieldName, string? value)
    {
        // Runs before the null-value check, so a blank field name throws even when the value is
        // null.
        ArgumentException.ThrowIfNullOrWhiteSpace(fieldName);
        if (value is null)
        {
            return null;
        }

        // Drops every character that is not a letter or digit and lowercases the rest, so
        // "Client_Secret" becomes "clientsecret" and matches the "secret" hint.
        var normalizedFieldName = new string(fieldName.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
        // Checked before the secret hints, so a name such as "taxNumberToken" gets masked rather
        // than redacted.
        if (normalizedFieldName.Contains("taxnumber", StringComparison.Ordinal)
            || normalizedFieldName.Contains("adoszam", StringComparison.Ordinal)
            || normalizedFieldName.Contains("vatnumber", StringComparison.Ordinal))
        {
            return MaskTaxNumber(value);
        }

        return SecretFieldHints.Any(hint => normalizedFieldName.Contains(hint, StringComparison.Ordinal))
            ? RedactedValue
            : value;
    }

    /// <summary>
    /// Strips separators and keeps only the first four letters or digits: "12345678-1-42" becomes
    /// "1234***".
    /// </summary>
    public static string MaskTaxNumber(string? taxNumber)
    {
        // Whitespace-only input counts as missing and returns MissingValue, not a mask.
        if (string.IsNullOrWhiteSpace(taxNumber))
        {
            return MissingValue;
        }

        var normalized = new string(taxNumber.Where(char.IsLetterOrDigit).ToArray());
        // Values shorter than four characters reveal nothing and come back as just "***".
        return normalized.Length >= 4
            ? $"{normalized[..4]}***"
            : "***";
    }
}
