namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Plan for one Minovel.Business module install.
///
/// This plan is descriptive. The boot path reads these fields for planning
/// only; system mutation is performed later by Minovel.BootStrap through
/// Minovel.Updater.
/// </summary>
public sealed record ModuleInstallPlan
{
    /// <summary>
    /// One of the SupportedModule constants, e.g. "Minovel.Business".
    /// </summary>
    public string TargetModule { get; init; } = string.Empty;

    /// <summary>
    /// Required module version when known. Empty string means "use whatever the
    /// matrix selects for the detected ConfigurationName/Release line".
    /// </summary>
    public string RequiredModuleVersion { get; init; } = string.Empty;

    /// <summary>
    /// Required Minovel.OS version when known. Empty string means "compatible
    /// with the deploying official Minovel.OS line".
    /// </summary>
    public string RequiredOsVersion { get; init; } = string.Empty;

    /// <summary>
    /// True when the supervise flow should install the module on this machine in
    /// addition to runtime-only staging for delegated remote targets.
    /// </summary>
    public bool InstallOnThisMachine { get; init; } = true;
}
