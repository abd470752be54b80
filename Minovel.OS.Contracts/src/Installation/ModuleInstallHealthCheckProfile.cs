/*
 * Describes the health check as it is offered to users: the PowerShell and configure command
 * names, the default module, which optional features exist, and the lists of check areas and
 * result statuses. Every value is an init default, so a caller can override any of them with an
 * object initializer or a with-expression.
 */
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Installation;

public sealed record ModuleInstallHealthCheckProfile
{
    public string PowerShellCommandName { get; init; } = "Test-MinovelModuleInstall";

    public string ConfigureCommandName { get; init; } = "Minovel.OS.Configure.exe test-install";

    /// <summary>
    /// Set separately from the default of ModuleInstallHealthCheckRequest.ModuleId, so changing one
    /// leaves the other as it is.
    /// </summary>
    public string DefaultModuleId { get; init; } = "eVAT";

    public bool SupportsJsonOutput { get; init; } = true;

    public bool SupportsSupportPackageOnFailure { get; init; } = true;

    public IReadOnlyList<ModuleInstallHealthCheckArea> Areas { get; init; } =
    [
        ModuleInstallHealthCheckArea.Prerequisite,
        ModuleInstallHealthCheckArea.Module,
        ModuleInstallHealthCheckArea.OsService,
        ModuleInstallHealthCheckArea.OsPort,
        ModuleInstallHealthCheckArea.Certificate,
        ModuleInstallHealthCheckArea.Firewall,
        ModuleInstallHealthCheckArea.SqlInstance,
        ModuleInstallHealthCheckArea.SqlDatabase,
        ModuleInstallHealthCheckArea.Agent,
        ModuleInstallHealthCheckArea.Infinst,
        ModuleInstallHealthCheckArea.EndToEndConnection,
        ModuleInstallHealthCheckArea.SupportPackage
    ];

    public IReadOnlyList<ModuleInstallHealthStatus> OutputStatuses { get; init; } =
    [
        ModuleInstallHealthStatus.Passed,
        ModuleInstallHealthStatus.Warning,
        ModuleInstallHealthStatus.Failed,
        ModuleInstallHealthStatus.NotUsed
    ];
}
