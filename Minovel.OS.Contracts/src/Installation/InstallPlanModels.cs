/*
 * Holds an install plan as nested immutable records, one per configuration area, plus a dictionary
 * of named sections of key-value strings. Every nested record starts with a default instance, so a
 * plan built without initializers has no null members: its strings are empty, its numbers zero and
 * its creation time absent.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record InstallPlan
{
    public InfinstFileInfo File { get; init; } = new();

    public InstallPlanSettings Install { get; init; } = new();

    public ModuleInstallPlan Module { get; init; } = new();

    public OsInstallPlan OS { get; init; } = new();

    public SqlInstallPlan SQL { get; init; } = new();

    public PdfReaderInstallPlan PdfReader { get; init; } = new();

    public FirewallInstallPlan Firewall { get; init; } = new();

    public ConnectivityInstallPlan Connectivity { get; init; } = new();

    public SecurityInstallPlan Security { get; init; } = new();

    public ValidationInstallPlan Validation { get; init; } = new();

    public InfinstSignatureInfo Signature { get; init; } = new();

    /// <summary>
    /// Outer section names are matched without regard to case. The inner dictionaries come from
    /// whoever sets the property, so their key comparison is whatever that caller chose.
    /// </summary>
    public IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> Sections { get; init; } =
        new Dictionary<string, IReadOnlyDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
}

public sealed record InfinstFileInfo
{
    public string FileFormat { get; init; } = string.Empty;

    public int SchemaVersion { get; init; }

    public DateTimeOffset? CreatedAt { get; init; }

    public string GeneratedBy { get; init; } = string.Empty;

    public string EnvironmentId { get; init; } = string.Empty;
}

public sealed record InstallPlanSettings
{
    public string SetupLevel { get; init; } = string.Empty;

    public string InstallMode { get; init; } = string.Empty;

    public string ProfileId { get; init; } = string.Empty;

    public string ApplyMode { get; init; } = string.Empty;

    public string UpdateChannel { get; init; } = string.Empty;

    /// <summary>
    /// Unlike the other settings, strictness defaults to on, so it stays true unless explicitly set
    /// to false.
    /// </summary>
    public bool StrictMode { get; init; } = true;
}
