/*
 * Describes one problem found while checking a plan file: its severity, an optional line, section
 * and key, a code and a message. The two factory methods fill every property and differ only in
 * severity.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InfinstIssue
{
    public required InfinstIssueSeverity Severity { get; init; }
    public int? LineNumber { get; init; }
    public string? Section { get; init; }
    public string? Key { get; init; }
    public required string Code { get; init; }
    public required string Message { get; init; }

    /// <summary>
    /// Location arguments may be null and are stored unchanged, so callers pass only the parts they
    /// know.
    /// </summary>
    public static InfinstIssue Error(int? lineNumber, string? section, string? key, string code, string message)
        => new()
        {
            Severity = InfinstIssueSeverity.Error,
            LineNumber = lineNumber,
            Section = section,
            Key = key,
            Code = code,
            Message = message
        };

    public static InfinstIssue Warning(int? lineNumber, string? section, string? key, string code, string message)
        => new()
        {
            Severity = InfinstIssueSeverity.Warning,
            LineNumber = lineNumber,
            Section = section,
            Key = key,
            Code = code,
            Message = message
        };
}
