/*
 * Summarizes fallback for one port purpose: the starting port, the port chosen (null when none),
 * and every attempt behind the choice.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallPortFallbackResolution
{
    public required InstallationPortPurpose Purpose { get; init; }

    public int? InitialPort { get; init; }

    public int? SelectedPort { get; init; }

    public bool RequiresAdvancedSetup { get; init; }

    public string ExhaustedSetupLevel { get; init; } = string.Empty;

    public IReadOnlyList<InstallPortFallbackAttempt> Attempts { get; init; } = [];
}
