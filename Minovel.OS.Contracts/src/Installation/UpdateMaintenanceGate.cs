namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Folder of the machine-wide lock files that maintenance work holds while it runs.
/// </summary>
public static class UpdateMaintenanceGate
{
    public static string DirectoryPath =>
        Path.Combine(InstallationWorkspaceConventions.ResolveDefaultProgramDataRootPath(), "UpdateMaintenance");
}
