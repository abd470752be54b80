namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Stable capability names exposed by the parameterization host.
/// </summary>
public static class ParameterizationCapabilities
{
    /// <summary>
    /// Capability required to read a prepared parameterization case.
    /// </summary>
    public const string Read = "Evat.Parameterization.Read";

    /// <summary>
    /// Capability required to record parameterization decisions and reviews.
    /// </summary>
    public const string Decide = "Evat.Parameterization.Decide";

    /// <summary>
    /// Capability required to execute server trial reconstruction from an EVA-owned specification.
    /// </summary>
    public const string TrialExecute = "Evat.Parameterization.TrialExecute";

    /// <summary>
    /// Complete supported local parameterization capability set.
    /// </summary>
    public static IReadOnlySet<string> Supported { get; } = new HashSet<string>(
        new[]
        {
            Read,
            Decide,
            TrialExecute
        },
        StringComparer.OrdinalIgnoreCase);
}
