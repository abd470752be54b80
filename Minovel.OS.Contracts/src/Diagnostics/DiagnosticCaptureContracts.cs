/*
 * Data shapes for diagnostic capture: a session snapshot, a catalog response pairing the available
 * packages with the current session, and a start request that names packages, an optional duration
 * and a reason.
 */
namespace Minovel.OS.Contracts.Diagnostics;
public sealed record DiagnosticCaptureSessionSnapshot
{
    public required string Mode { get; init; }
    public bool IsEnabled { get; init; }
    public DateTimeOffset CheckedAtUtc { get; init; }
    public DateTimeOffset? EnabledAtUtc { get; init; }
    public DateTimeOffset? EnabledUntilUtc { get; init; }
    public string? RequestedBy { get; init; }
    public string? Reason { get; init; }
    public long Revision { get; init; }
    /// <summary>
    /// Starts as an empty list when no ids are set.
    /// </summary>
    public IReadOnlyList<string> ActivePackageIds { get; init; } = new List<string>();
}
public sealed record DiagnosticCaptureCatalogResponse
{
    public IReadOnlyList<DiagnosticCapturePackageDescriptor> Packages { get; init; } = new List<DiagnosticCapturePackageDescriptor>();
    public required DiagnosticCaptureSessionSnapshot Session { get; init; }
}
public sealed record DiagnosticCaptureStartRequest
{
    public IReadOnlyList<string> SelectedPackageIds { get; init; } = new List<string>();
    /// <summary>
    /// Null leaves the duration unset; no range is checked here.
    /// </summary>
    public int? DurationMinutes { get; init; }
    public string? Reason { get; init; }
}
