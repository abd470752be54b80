/*
 * Defines where the installation keeps its data: fixed roots for shared data and the registry, a
 * machine-wide program-data root read from the OS at call time, and service-host storage derived
 * from that root. CreateDefaultLayout bundles these roots into an immutable record, and the
 * service-host paths chain through ResolveDefaultProgramDataRootPath.
 */
namespace Minovel.OS.Contracts.Installation;

public static class InstallationWorkspaceConventions
{
    public const string ServiceHostDataDirectoryName = "Minovel OS";

    public const string ProgramDataRootPath = @"%ProgramData%\Minovel";

    public const string SharedDataRootPath = @"C:\Pribelio\Adatmentés";

    public const string RegistryRootPath = @"C:\Pribelio\Nyilvantartas";

    public const string SupportFolderName = "SupportCsomag";

    public static string SupportPackageDirectoryPath => Path.Combine(SharedDataRootPath, SupportFolderName);

    public static InstallationWorkspaceLayout CreateDefaultLayout()
    {
        return new InstallationWorkspaceLayout
        {
            ProgramDataRootPath = ResolveDefaultProgramDataRootPath(),
            RegistryRootPath = RegistryRootPath,
            SharedDataRootPath = SharedDataRootPath,
            SharedDataSubdirectoryNames = SharedDataSubdirectoryNames
        };
    }

    /// <summary>
    /// Uses the CommonApplicationData folder plus "Minovel". If that folder resolves to blank, it
    /// falls back to the unexpanded %ProgramData%\Minovel constant.
    /// </summary>
    public static string ResolveDefaultProgramDataRootPath()
    {
        string commonApplicationDataRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        return string.IsNullOrWhiteSpace(commonApplicationDataRoot)
            ? ProgramDataRootPath
            : Path.Combine(commonApplicationDataRoot, "Minovel");
    }

    public static string ResolveServiceHostDataRootPath()
    {
        // Expansion is needed because the fallback still holds %ProgramData%; if a '%' survives,
        // the variable was undefined and the app's base directory is used instead. With
        // CommonApplicationData at C:\ProgramData this yields C:\ProgramData\Minovel\Minovel OS.
        string dataRoot = Environment.ExpandEnvironmentVariables(ResolveDefaultProgramDataRootPath());
        if (string.IsNullOrWhiteSpace(dataRoot) || dataRoot.Contains('%', StringComparison.Ordinal))
        {
            dataRoot = AppContext.BaseDirectory;
        }

        return Path.Combine(dataRoot, ServiceHostDataDirectoryName);
    }

    public static string ResolveServiceHostLocalStoragePath()
    {
        return Path.Combine(ResolveServiceHostDataRootPath(), "_local");
    }

    /// <summary>
    /// Empty, so layouts built by CreateDefaultLayout list no shared-data subdirectories.
    /// </summary>
    public static IReadOnlyList<string> SharedDataSubdirectoryNames { get; } = Array.Empty<string>();
}

public sealed record InstallationWorkspaceLayout
{
    public required string ProgramDataRootPath { get; init; }

    public required string RegistryRootPath { get; init; }

    public required string SharedDataRootPath { get; init; }

    public IReadOnlyList<string> SharedDataSubdirectoryNames { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Joins each subdirectory name onto the shared root, so a name "X" gives
    /// C:\Pribelio\Adatmentés\X; with no names the result is an empty array.
    /// </summary>
    public IReadOnlyList<string> GetSharedDataDirectoryPaths()
    {
        return SharedDataSubdirectoryNames
            .Select(name => Path.Combine(SharedDataRootPath, name))
            .ToArray();
    }
}
