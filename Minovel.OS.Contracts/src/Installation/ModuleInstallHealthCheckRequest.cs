/*
 * Holds the options a health-check run starts with; Parse can set every field except Plan, which
 * stays null unless a caller sets it.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record ModuleInstallHealthCheckRequest
{
    public string ModuleId { get; init; } = "eVAT";

    public string InfinstPath { get; init; } = string.Empty;

    public bool CreateSupportPackageOnFailure { get; init; }

    public bool OutputJson { get; init; }

    public InstallPlan? Plan { get; init; }
}
