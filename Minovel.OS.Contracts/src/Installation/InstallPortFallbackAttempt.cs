/*
 * Describes one probe of a candidate port for an installation purpose: whether it was free and
 * which listeners held it.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallPortFallbackAttempt
{
    public required InstallationPortPurpose Purpose { get; init; }

    public required int Port { get; init; }

    public required InstallPortFallbackAttemptKind Kind { get; init; }

    public bool IsAvailable { get; init; }

    public IReadOnlyList<string> ActiveListeners { get; init; } = [];
}
