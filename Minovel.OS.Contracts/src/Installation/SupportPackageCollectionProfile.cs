/*
 * Holds the settings for what a support package collects and how Windows event logs are trimmed.
 * Every Include flag defaults to true except IncludeSecrets, which stays false unless set.
 * Installation logs are not size-limited or trimmed by default, while runtime event logs are
 * trimmed to 14 days.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record SupportPackageCollectionProfile
{
    public bool IncludeEnvironmentSummary { get; init; } = true;

    public bool IncludeInstallerLogs { get; init; } = true;

    public bool IncludeWindowsEventLogs { get; init; } = true;

    public bool IncludeRunningProcesses { get; init; } = true;

    public bool IncludeServices { get; init; } = true;

    public bool IncludeOsServiceStatus { get; init; } = true;

    public bool IncludeSqlConnectivitySummary { get; init; } = true;

    public bool IncludeInfinstRedacted { get; init; } = true;

    public bool IncludeDryRunResult { get; init; } = true;

    public bool IncludeSecrets { get; init; }

    public bool ApplyInstallationSizeLimit { get; init; }

    public bool TrimInstallationWindowsEventLogs { get; init; }

    /// <summary>
    /// Null sets no default age limit for installation event logs.
    /// </summary>
    public int? InstallationMaxWindowsEventLogAgeDays { get; init; }

    public bool TrimRuntimeWindowsEventLogs { get; init; } = true;

    public int RuntimeMaxWindowsEventLogAgeDays { get; init; } = 14;

    /// <summary>
    /// Only these two event logs are named by default; a caller can replace the whole list.
    /// </summary>
    public IReadOnlyList<string> WindowsEventLogNames { get; init; } =
    [
        "Application",
        "System"
    ];

    /// <summary>
    /// Five default name patterns whose values are marked for redaction; assigning a new list
    /// replaces them instead of adding to them.
    /// </summary>
    public IReadOnlyList<string> RedactedValuePatterns { get; init; } =
    [
        "Password",
        "SAPWD",
        "Token",
        "PrivateKey",
        "ConnectionString"
    ];
}
