/*
 * Immutable description of a diagnostic capture package that can be offered for selection,
 * including its capture durations in minutes.
 */
namespace Minovel.OS.Contracts.Diagnostics;

public sealed record DiagnosticCapturePackageDescriptor
{
    public required string PackageId { get; init; }

    public required string ModuleId { get; init; }

    public required string DisplayName { get; init; }

    public required string Description { get; init; }

    /// <summary>
    /// If left unset, a capture defaults to 30 minutes.
    /// </summary>
    public int DefaultDurationMinutes { get; init; } = 30;

    /// <summary>
    /// If left unset, the ceiling is 120 minutes.
    /// </summary>
    public int MaximumDurationMinutes { get; init; } = 120;

    public bool IsDefaultSelected { get; init; }
}
