/*
 * Defines the result statuses and checked areas for module installation health checks; NotUsed is
 * a fourth result beside Passed, Warning and Failed.
 */
namespace Minovel.OS.Contracts.Installation;

public enum ModuleInstallHealthStatus
{
    Passed,
    Warning,
    Failed,
    NotUsed,
}

public enum ModuleInstallHealthCheckArea
{
    Module,
    OsService,
    OsPort,
    Certificate,
    Firewall,
    SqlInstance,
    SqlDatabase,
    Agent,
    Infinst,
    EndToEndConnection,
    SupportPackage,
    Prerequisite,
}
