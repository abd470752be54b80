/*
 * Pairs the install plan before and after port fallback with the per-purpose resolutions that
 * produced the change.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallPortFallbackResolutionResult
{
    public required InstallPlan OriginalPlan { get; init; }

    public required InstallPlan UpdatedPlan { get; init; }

    public IReadOnlyList<InstallPortFallbackResolution> Resolutions { get; init; } = [];

    /// <summary>
    /// Compares references, not values, so a plan rebuilt with identical contents still counts as
    /// changed.
    /// </summary>
    public bool HasChanges => !ReferenceEquals(OriginalPlan, UpdatedPlan);

    public bool RequiresAdvancedSetup =>
        Resolutions.Any(resolution => resolution.RequiresAdvancedSetup);
}
