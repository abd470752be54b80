using System.Collections.Generic;
using System.Linq;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Represents one actionable parser or validation finding. Issues intentionally carry
/// source line and section/key context so a GUI can point operators back to the exact
/// definition that needs correction.
/// </summary>
public sealed record InfinstIssue
{
    /// <summary>
    /// Gets the issue severity.
    /// </summary>
    public required InfinstIssueSeverity Severity { get; init; }

    /// <summary>
    /// Gets the one-based source line associated with the issue, or <see langword="null" />
    /// for structural problems that apply to the INI file as a whole.
    /// </summary>
    public int? LineNumber { get; init; }

    /// <summary>
    /// Gets the source section context, or <see langword="null" /> when the issue is outside
    /// the section or refers to the document as a whole.
    /// </summary>
    public string? Section { get; init; }

    /// <summary>
    /// Gets the source key context, or <see langword="null" /> when no single key is involved.
    /// </summary>
    public string? Key { get; init; }

    /// <summary>
    /// Gets a stable diagnostic code suitable for tests, logs, and installer reports.
    /// </summary>
    public required string Code { get; init; }

    /// <summary>
    /// Gets the operator-facing explanation.
    /// </summary>
    public required string Message { get; init; }

    /// <summary>
    /// Creates an error issue.
    /// </summary>
    /// <param name="lineNumber">The one-based source line, or <see langword="null" />.</param>
    /// <param name="section">The source section, or <see langword="null" />.</param>
    /// <param name="key">The source key, or <see langword="null" />.</param>
    /// <param name="code">The stable diagnostic code.</param>
    /// <param name="message">The operator-facing explanation.</param>
    /// <returns>An error <see cref="InfinstIssue"/>.</returns>
    public static InfinstIssue Error(
        int? lineNumber, string? section, string? key, string code, string message)
    {
        // Builds the record directly rather than through a shared helper, so Severity is the only
        // field that differs from Warning; keep the two factories in step when a field is added.
        return new InfinstIssue
        {
            Severity = InfinstIssueSeverity.Error,
            LineNumber = lineNumber,
            Section = section,
            Key = key,
            Code = code,
            Message = message,
        };
    }

    /// <summary>
    /// Creates a warning issue.
    /// </summary>
    /// <param name="lineNumber">The one-based source line, or <see langword="null" />.</param>
    /// <param name="section">The source section, or <see langword="null" />.</param>
    /// <param name="key">The source key, or <see langword="null" />.</param>
    /// <param name="code">The stable diagnostic code.</param>
    /// <param name="message">The operator-facing explanation.</param>
    /// <returns>A warning <see cref="InfinstIssue"/>.</returns>
    public static InfinstIssue Warning(
        int? lineNumber, string? section, string? key, string code, string message)
    {
        // Mirrors Error except for Severity; a warning never makes InfinstParseResult.Succeeded
        // false, so findings that must block installation belong in Error instead.
        return new InfinstIssue
        {
            Severity = InfinstIssueSeverity.Warning,
            LineNumber = lineNumber,
            Section = section,
            Key = key,
            Code = code,
            Message = message,
        };
    }
}

/// <summary>
/// Represents the result of parsing an INFINST.INI source with line diagnostics.
/// The parse result is available even when validation fails so callers can display
/// all actionable issues without losing partial structural context.
/// </summary>
public sealed record InfinstParseResult(
    InstallPlan? Plan,
    IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> Sections,
    IReadOnlyList<InfinstIssue> Issues)
{
    /// <summary>
    /// Gets a value indicating whether parsing and validation completed without error-level issues.
    /// Warnings are advisory and do not make the result unsuccessful.
    /// </summary>
    public bool Succeeded => this.Plan is not null && this.Issues.All(static issue => issue.Severity != InfinstIssueSeverity.Error);
}
